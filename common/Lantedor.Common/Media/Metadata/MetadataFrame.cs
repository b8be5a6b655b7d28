// Written from its callers in 051 (moved here from the media engine stand-in, as the platform's
// key frames build it): a metadata frame as bytes to packetize, with its time.
using System;

namespace Lantedor.Media.Metadata
{
    /// <summary>A metadata frame (such as an encryption key frame) as bytes to packetize.</summary>
    public class MetadataFrame
    {
        public MetadataFrame(byte[] data)
        {
            Data = data;
        }

        public MetadataFrame(byte[] data, DateTime frameTime, uint rtpTimestamp)
            : this(data)
        {
            FrameTime = frameTime;
            RtpTimestamp = rtpTimestamp;
        }

        public DateTime FrameTime { get; }
        public uint RtpTimestamp { get; }

        public byte[] Data { get; }
    }
}
