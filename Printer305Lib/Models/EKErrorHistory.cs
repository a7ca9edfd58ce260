/*
 * An empty value type: it declares no fields and holds no data.
 */
namespace Printer305Lib.Models
{
    public struct EKErrorHistory
    {
    }
}
