/*
 * Nine named device groups, numbered 0 to 8 in declaration order.
 */
namespace SelfUI.Enums
{
    public enum GROUP_TYPES
    {
        ADMIN,
        VELVALIN,
        MOBESE,
        KUVETY,
        IRAK,
        CEZAYIR,
        TURKMENISTAN,
        TRVISA,
        FOTOMATIK
    }
}
