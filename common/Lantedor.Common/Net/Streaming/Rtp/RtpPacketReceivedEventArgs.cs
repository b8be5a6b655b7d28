// Written from its callers in 051.
using System;

namespace Lantedor.Net.Streaming.Rtp
{
    /// <summary>
    /// Hands one received RTP packet, and the pooled buffer it holds, to subscribers.
    /// </summary>
    public class RtpPacketReceivedEventArgs : EventArgs
    {
        public RtpPacketReceivedEventArgs(RtpPacket rtpPacket)
        {
            RtpPacket = rtpPacket;
        }

        public RtpPacket RtpPacket { get; }
    }
}
