/*
 * Printer ID values, with -1 reserved for PRN_NotSupported.
 */
namespace Printer305Lib.Enums
{
    public enum PrinterName
    {
        PRN_NotSupported = -1,
        PRN_FirstPrinterID = 1,
        PRN_EK305 = 3100
    }
}
