/*
 * Declares the P/Invoke entry points of the native EKUSB.dll library and the callback type it
 * invokes. Each function returns a uint status code. Ref parameters are passed by address so the
 * native side can fill them, and nint parameters are raw pointers whose memory the caller owns.
 * The model structs cross the boundary in the sequential layout their field order defines.
 */
using Printer305Lib.Models;
using System;
using System.Runtime.InteropServices;

namespace Printer305Lib.Interops
{
    public static class EKUSB
    {
        [DllImport("EKUSB.dll")]
        public static extern void EKInit();

        [DllImport("EKUSB.dll")]
        public static extern uint EKSearchPrinters(ref EKIDinfo pIDInfo, int infoSize, ref int pSizeNeeded, ref int pinfoNum);

        [DllImport("EKUSB.dll")]
        public static extern uint EKCheckPrinter(nint pStInfo, EKIDinfo pIDInfo);

        [DllImport("EKUSB.dll")]
        public static extern uint EKSendImagePrint(ref EKPrinterParams setP, ref EKBandImageParams pBandImage, ref EKImageEffectParams piep, bool memClear, PFNACBfunc pfncb, int nJid, ref EKIDinfo pIDInfo);

        [DllImport("EKUSB.dll")]
        public static extern uint EKCheckPaperRemain(nint pPaperRemain, EKIDinfo pIDInfo);

        [DllImport("EKUSB.dll")]
        public static extern uint EKGetTotalPrintCount(ref uint pdwCount, EKIDinfo pIDInfo);

        [DllImport("EKUSB.dll")]
        public static extern uint EKGetFWInfo(nint pFWInfo, EKIDinfo pIDInfo);

        [DllImport("EKUSB.dll")]
        public static extern uint EKGetMediaType(nint pMType, EKIDinfo pIDInfo);

        [DllImport("EKUSB.dll")]
        public static extern uint EKGetErrorHistory(EKErrorHistory pHistory, EKIDinfo pIDInfo);

        [DllImport("EKUSB.dll")]
        public static extern uint EKPrintOutorClear(short printOutflag, EKIDinfo pIDInfo);

        [DllImport("EKUSB.dll")]
        public static extern uint EKCheckInkSkip(nint pInkSkip, EKIDinfo pIDInfo);

        [DllImport("EKUSB.dll")]
        public static extern uint EKInkSkip(EKIDinfo pIDInfo);

        [DllImport("EKUSB.dll")]
        public static extern uint EKPreHeat(EKIDinfo pIDInfo);
    }
    /// <summary>
    /// Uses stdcall for calls made from native code. The caller must keep the delegate instance
    /// referenced for as long as native code may invoke it, or the garbage collector can reclaim
    /// it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void PFNACBfunc(int dwErr, short PrintFlag, short PrintUsbNo, int nJid, int CopyNumber);
}
