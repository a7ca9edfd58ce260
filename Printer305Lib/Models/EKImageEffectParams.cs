/*
 * Image-effect settings passed by reference to EKSendImagePrint. Field order fixes the native
 * layout, and the nint fields are raw pointers the caller keeps valid during the call.
 */
using System;

namespace Printer305Lib.Models
{
    public struct EKImageEffectParams
    {
        public int ver;
        public short ColorTabel;
        public short DLLColorTabel;
        public short ContrastTabel;
        public nint pContTbl;
        public short sharpness0;
        public nint pSharpnessTbl;
        public short sharpness1;
        public short gamma;
        public short printMode;
        public short linesharpness;
        public nint pGammaTbl;
        public short overcoatMode;
    }
}
