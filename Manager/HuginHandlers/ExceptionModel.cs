/*
 * Holds exception text in a single settable Exception string property.
 */
namespace Manager.HuginHandlers
{
    public class ExceptionModel
    {
        public string Exception { get; set; }
    }
}
