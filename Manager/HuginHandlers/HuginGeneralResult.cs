/*
 * Carries a success flag and a message describing an operation's outcome.
 */
namespace Manager.HuginHandlers
{
    public class HuginGeneralResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
