// Moved from the media engine stand-in (stubs/MediaEngine): one frame handed to an archive file
// writer (see G64FileWriter).
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Net.Streaming.Rtp;

namespace Lantedor.Video.IO
{
    /// <summary>One frame to write: its RTP packets and time.</summary>
    public sealed class G64FrameInfo : IDisposable
    {
        public G64FrameInfo(RtpFrame frame)
        {
            Frame = frame;
            FrameTime = frame.Count > 0 ? frame[0].Buffer.FrameTime : DateTime.MinValue;
        }

        public G64FrameInfo(IEnumerable<RtpPacket> packets) : this(new RtpFrame(null, packets))
        {
        }

        public RtpFrame Frame { get; }
        public DateTime FrameTime { get; set; }
        public bool KeyFrame { get; set; }
        public VideoCompressionType CompressionType { get; set; }
        /// <summary>A frame with no payload that only marks a time (the writer writes it with no bytes).</summary>
        public bool IsEmpty { get; set; }

        /// <summary>Drops what a database time cannot hold (below the millisecond).</summary>
        public void AdjustFrameTimeToSqlTime()
        {
            FrameTime = new DateTime(FrameTime.Ticks - FrameTime.Ticks % TimeSpan.TicksPerMillisecond, FrameTime.Kind);
        }

        /// <summary>The frame's payload: the packets' payloads in order.</summary>
        public byte[] Payload()
        {
            return Frame.SelectMany(p => p.Buffer.Data.Skip(p.PayloadOffset).Take(p.PayloadSize)).ToArray();
        }

        public void Dispose()
        {
            Frame.Dispose();
        }
    }
}
