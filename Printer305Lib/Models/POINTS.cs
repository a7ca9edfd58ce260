/*
 * Two 16-bit coordinates; Ek305 stores the print width and height here.
 */
namespace Printer305Lib.Models
{
    public struct POINTS
    {
        public short x;
        public short y;
    }
}
