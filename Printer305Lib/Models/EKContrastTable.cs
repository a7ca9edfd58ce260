/*
 * Three channel arrays, each marshalled inline as 256 one-byte entries, 768 bytes in all. Arrays
 * should be created with exactly 256 elements to match.
 */
using System.Runtime.InteropServices;

namespace Printer305Lib.Models
{
    public struct EKContrastTable
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256, ArraySubType = UnmanagedType.I1)]
        public byte[] r;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256, ArraySubType = UnmanagedType.I1)]
        public byte[] g;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256, ArraySubType = UnmanagedType.I1)]
        public byte[] b;
    }
}
