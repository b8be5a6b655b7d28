// Written from its callers in 051: the RTP packets of one frame, in order.
using System;
using System.Collections.Generic;
using Lantedor.Memory;

namespace Lantedor.Net.Streaming.Rtp
{
    public class RtpFrame : List<RtpPacket>, IDisposable
    {
        public RtpFrame(IBufferPool bufferPool)
        {
            BufferPool = bufferPool;
        }

        public RtpFrame(IBufferPool bufferPool, IEnumerable<RtpPacket> packets) : this(bufferPool)
        {
            AddRange(packets);
        }

        public IBufferPool BufferPool { get; }

        public void Dispose()
        {
            foreach (var packet in this)
                packet.Dispose();
            Clear();
        }
    }
}
