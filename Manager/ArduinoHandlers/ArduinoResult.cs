/*
 * Result of an Arduino operation: success flag, message and found port.
 */
namespace Manager.ArduinoHandlers
{
    public class ArduinoResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public string Port { get; set; }
    }
}
