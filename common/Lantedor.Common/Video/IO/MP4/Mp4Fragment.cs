using System;
using System.IO;

namespace Lantedor.Video.IO.MP4
{
    /// <summary>A piece of a fragmented MP4 stream (a movie fragment, or the initialization segment) and what it covers.</summary>
    public class Mp4Fragment
    {
        public Mp4Fragment(uint id, Stream stream, DateTime frameTime, TimeSpan duration, ulong baseDecodeTime, ulong mediaTime, int sequenceId, bool isFrameHidden, bool isKeyFrame)
        {
            Id = id;
            Stream = stream;
            FrameTime = frameTime;
            Duration = duration;
            BaseDecodeTime = baseDecodeTime;
            MediaTime = mediaTime;
            SequenceId = sequenceId;
            IsFrameHidden = isFrameHidden;
            IsKeyFrame = isKeyFrame;
        }

        /// <summary>The fragment's sequence number.</summary>
        public uint Id { get; }
        public Stream Stream { get; }
        /// <summary>The time of its first frame.</summary>
        public DateTime FrameTime { get; }
        public TimeSpan Duration { get; }
        /// <summary>The decode time of its first sample, in 90 kHz units.</summary>
        public ulong BaseDecodeTime { get; }
        /// <summary>Its first frame's time since the stream's first frame, in 90 kHz units.</summary>
        public ulong MediaTime { get; }
        public int SequenceId { get; }
        public bool IsFrameHidden { get; }
        public bool IsKeyFrame { get; }
    }
}
