/*
 * Result of a camera operation: success flag, message, optional payload.
 */
namespace Manager.CameraHandlers
{
    public class CameraHandlerResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }
    }
}
