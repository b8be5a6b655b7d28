/*
 * Event data carrying the identifier of one ended session, set once at construction and read
 * through Session.
 */
using System;

namespace Lantedor.Net.Streaming.Rtsp.Server
{
    /// <summary>A session whose client connection closed.</summary>
    public class RtspStreamEndArgs : EventArgs
    {
        public RtspStreamEndArgs(string session)
        {
            Session = session;
        }

        public string Session { get; private set; }
    }
}
