using System;

namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    /// <summary>One RTSP exchange kept for the status pages: what happened and when.</summary>
    public interface IRtspEvent
    {
        string Message { get; }
        DateTime TimeStamp { get; }
        string EventName { get; }
    }
}
