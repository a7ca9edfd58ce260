/*
 * Four int edges of a rectangle; Ek305 sets right and bottom.
 */
namespace Printer305Lib.Models
{
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
