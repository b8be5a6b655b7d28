using System;

namespace Lantedor.Net.Streaming.Rtsp
{
    /// <summary>One RTSP connection of a peer: told when it closes (with the failure that closed it, if any).</summary>
    public abstract class RtspConnection
    {
        public event EventHandler<EventArgs<Exception>> Closed;

        protected void OnClosed(Exception error)
        {
            Closed?.Invoke(this, new EventArgs<Exception>(error));
        }
    }
}
