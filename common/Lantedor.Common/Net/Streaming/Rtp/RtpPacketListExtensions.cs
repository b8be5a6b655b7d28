// Written from its callers in 051 (the encrypted test archive): a frame's packets as a list.
using System.Collections.Generic;

namespace Lantedor.Net.Streaming.Rtp
{
    public static class RtpPacketListExtensions
    {
        /// <summary>Puts the packet at that place of the frame's packets.</summary>
        public static void AddPacket(this List<RtpPacket> packets, RtpPacket packet, int index)
        {
            packets.Insert(index, packet);
        }
    }
}
