/*
 * Passed by reference to EKSendImagePrint; baseAddr is a raw pointer.
 */
using System;

namespace Printer305Lib.Models
{
    public struct EKBandImageParams
    {
        public nint baseAddr;
        public int rowBytes;
        public RECT bounds;
    }
}
