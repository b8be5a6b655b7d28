namespace Lantedor.Net.Streaming.Rtsp
{
    /// <summary>What kept an RTSP request from getting an answer.</summary>
    public enum RtspConnectionError
    {
        Success,
        ConnectionFailed,
        Timeout,
        ServerError,
        // The name 051's importers compare against: no error.
        None = Success
    }
}
