namespace Lantedor.Net.Streaming.Rtsp
{
    /// <summary>What kept an RTSP request from getting an answer.</summary>
    public enum RtspConnectionError
    {
        Success,
        ConnectionFailed,
        Timeout,
        ServerError
    }
}
