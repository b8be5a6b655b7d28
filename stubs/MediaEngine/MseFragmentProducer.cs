// Part of the media stack the engine stand-in carries (see MediaPlayerProxy.cs): cuts the encoded
// frames of a stream into the fragmented MP4 that browsers' Media Source Extensions take, one movie
// fragment per frame, after an initialization segment. It takes the pictures this engine hands on
// (JPEG); another coding is refused.
using System;
using System.IO;
using Lantedor.Media.Activities;
using Lantedor.Serialization.Memory;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Video.IO.MP4
{
    public sealed class MseFragmentProducer : IDisposable
    {
        private static readonly TimeSpan DefaultFrameDuration = TimeSpan.FromMilliseconds(100);
        private readonly string m_name;
        private Resolution m_resolution = Resolution.Zero;
        private byte[] m_pending;
        private DateTime m_pendingTime;
        private int m_pendingSequenceId;
        private DateTime? m_firstFrameTime;
        private ulong m_decodeTime;
        private uint m_fragmentNumber;

        public MseFragmentProducer(string name)
        {
            m_name = name;
        }

        /// <summary>Takes a frame; gives the fragment of the frame before it, or null for the first.</summary>
        /// <exception cref="NotSupportedException">The frame is not JPEG.</exception>
        public Mp4Fragment ProcessData(EncodedFrame frame, int sequenceId)
        {
            if (frame.EncodingInfo == null || frame.EncodingInfo.EncodingType != EncodingType.JPEG)
                throw new NotSupportedException($"{m_name}: {frame.EncodingInfo?.EncodingType} frames cannot be cut into MP4 fragments here.");
            var picture = new byte[frame.Buffer.DataSize];
            Buffer.BlockCopy(frame.Buffer.Data, frame.Buffer.DataOffset, picture, 0, picture.Length);
            if (m_resolution == Resolution.Zero)
                m_resolution = (frame.EncodingInfo.PayloadAnalysis as VideoPayloadAnalysis)?.Resolution ?? Lantedor.Media.MediaPlayerProxy.ReadResolution(picture);
            var fragment = m_pending == null ? null : Fragment(frame.Timestamp - m_pendingTime);
            m_pending = picture;
            m_pendingTime = frame.Timestamp;
            m_pendingSequenceId = sequenceId;
            return fragment;
        }

        /// <summary>Ends the sequence: the frame held back goes out with the duration a frame has at the speed.</summary>
        public Mp4Fragment SignalSequenceChange(PlaySpeed speed)
        {
            if (m_pending == null)
                return null;
            var fragment = Fragment(TimeSpan.FromTicks((long)(DefaultFrameDuration.Ticks / Math.Abs(speed.RealSpeedValue))));
            m_pending = null;
            return fragment;
        }

        /// <summary>The initialization segment, once a frame has given the picture size; else null.</summary>
        public Stream GetInitialization()
        {
            if (m_resolution == Resolution.Zero)
                return null;
            var w = m_resolution.Width;
            var h = m_resolution.Height;
            var stbl = Mp4Boxes.Box("stbl", Mp4Boxes.Stsd(w, h),
                Mp4Boxes.FullBox("stts", 0, 0, Mp4Boxes.UInt32s(0)), Mp4Boxes.FullBox("stsc", 0, 0, Mp4Boxes.UInt32s(0)),
                Mp4Boxes.FullBox("stsz", 0, 0, Mp4Boxes.UInt32s(0, 0)), Mp4Boxes.FullBox("stco", 0, 0, Mp4Boxes.UInt32s(0)));
            var minf = Mp4Boxes.Box("minf", Mp4Boxes.FullBox("vmhd", 0, 1, Mp4Boxes.Zeros(8)), Mp4Boxes.Dinf(), stbl);
            var trak = Mp4Boxes.Box("trak", Mp4Boxes.Tkhd(0, w, h), Mp4Boxes.Box("mdia", Mp4Boxes.Mdhd(0), Mp4Boxes.Hdlr(), minf));
            var mvex = Mp4Boxes.Box("mvex", Mp4Boxes.FullBox("trex", 0, 0, Mp4Boxes.UInt32s(1, 1, 0, 0, 0)));
            var stream = new PooledMemoryStream();
            var bytes = Mp4Boxes.Concat(Mp4Boxes.Ftyp("iso5", "iso5", "mp41", "dash"), Mp4Boxes.Box("moov", Mp4Boxes.Mvhd(0), trak, mvex));
            stream.Write(bytes, 0, bytes.Length);
            stream.Position = 0;
            return stream;
        }

        private Mp4Fragment Fragment(TimeSpan duration)
        {
            if (duration <= TimeSpan.Zero)
                duration = DefaultFrameDuration;
            var sampleDuration = (uint)Math.Max(1, duration.TotalSeconds * Mp4Boxes.TimeScale);
            if (!m_firstFrameTime.HasValue)
                m_firstFrameTime = m_pendingTime;
            var mediaTime = (ulong)Math.Max(0, (m_pendingTime - m_firstFrameTime.Value).TotalSeconds * Mp4Boxes.TimeScale);
            var number = ++m_fragmentNumber;
            // trun: sample count, data offset, then duration, size and flags of the one sample.
            byte[] Moof(uint dataOffset) => Mp4Boxes.Box("moof",
                Mp4Boxes.FullBox("mfhd", 0, 0, Mp4Boxes.UInt32s(number)),
                Mp4Boxes.Box("traf",
                    Mp4Boxes.FullBox("tfhd", 0, 0x020000, Mp4Boxes.UInt32s(1)),
                    Mp4Boxes.FullBox("tfdt", 1, 0, Mp4Boxes.UInt64(m_decodeTime)),
                    Mp4Boxes.FullBox("trun", 0, 0x000701, Mp4Boxes.UInt32s(1, dataOffset, sampleDuration, (uint)m_pending.Length, 0x02000000))));
            var moofLength = Moof(0).Length;
            var moof = Moof((uint)(moofLength + 8));
            var stream = new PooledMemoryStream();
            var mdat = Mp4Boxes.Box("mdat", m_pending);
            stream.Write(moof, 0, moof.Length);
            stream.Write(mdat, 0, mdat.Length);
            stream.Position = 0;
            var fragment = new Mp4Fragment(number, stream, m_pendingTime, duration, m_decodeTime, mediaTime, m_pendingSequenceId, false, true);
            m_decodeTime += sampleDuration;
            return fragment;
        }

        public void Dispose()
        {
            m_pending = null;
        }
    }
}
