/*
 * Printer status codes 0 to 3, from PStatus_Ready through PStatus_FeedandCut.
 */
namespace Printer305Lib.Enums
{
    public enum StatusCode
    {
        PStatus_Ready = 0,
        PStatus_Printing = 1,
        PStatus_MechaInit = 2,
        PStatus_FeedandCut = 3
    }
}
