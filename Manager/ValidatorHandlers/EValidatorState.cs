/*
 * Two-valued state with explicit values: IDLE is 0 and BUSY is 1.
 */
namespace Manager.ValidatorHandlers
{
    public enum EValidatorState
    {
        IDLE = 0,
        BUSY = 1
    }
}
