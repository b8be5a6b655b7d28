// Part of the media engine stand-in: what 051's media file import and test archive generation
// call of the engine — the media file reader, the RTP packetizers and frame builder, the video
// generators. The engine's codecs and its archive format are not rebuilt: files here are the
// stand-in's G64 layout (see Export.cs: "G64S", then each frame's UTC ticks, length and bytes;
// its writer with the file's header and its readers are in common/Lantedor.Common/Video/IO,
// beside ArchiveFile, which 052 and 056 call too), the reader reads that layout, a packetizer cuts a frame into RTP
// packets of at most 1400 bytes, the builder joins packets into frames at the marker bit, and the
// generators write frames of a counter's bytes at the frame rate asked for (through the
// archive file writer, with the file's header).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Media.Events;
using Lantedor.Memory;
using Lantedor.Net.Streaming.Rtp;
using Lantedor.Video.IO;
using Lantedor.Video.IO.Helpers;

namespace Lantedor.Video.IO
{
    public class VideoRotation
    {
        public VideoRotation(int angle)
        {
            Angle = angle;
        }

        public int Angle { get; }
    }
}

namespace Lantedor.Media.Events
{
    /// <summary>A frame read from a media file.</summary>
    public class MediaFrameReceivedEventArgs : EventArgs
    {
        public MediaFrameReceivedEventArgs(byte[] frameData, DateTime frameTime, DateTime frameDecodeTime)
        {
            FrameData = frameData;
            FrameTime = frameTime;
            FrameDecodeTime = frameDecodeTime;
        }

        public byte[] FrameData { get; }
        public DateTime FrameTime { get; }
        public DateTime FrameDecodeTime { get; }
    }
}

namespace Lantedor.Media.Readers
{
    /// <summary>Reads a video file of the stand-in's G64 layout: one video stream (MJPEG), no audio.</summary>
    public sealed class VideoFileReader : IDisposable
    {
        private List<KeyValuePair<DateTime, byte[]>> m_frames = new List<KeyValuePair<DateTime, byte[]>>();
        private int m_next;

        public event EventHandler<MediaFrameReceivedEventArgs> VideoFrameReceived;
        public event EventHandler<MediaFrameReceivedEventArgs> AudioFrameReceived;

        /// <summary>False when the file is missing or not of that layout.</summary>
        public bool OpenFile(string path)
        {
            if (!File.Exists(path))
                return false;
            try
            {
                m_frames = Lantedor.Media.Export.G64File.Read(path);
                m_next = 0;
                return true;
            }
            catch (InvalidDataException)
            {
                return false;
            }
        }

        public bool IsVideoStreamPresent() => m_frames.Count > 0;
        public bool IsAudioStreamPresent() => false;
        public DateTime GetVideoUTCCreationTime() => m_frames.Count > 0 ? m_frames[0].Key : DateTime.MinValue;
        public TimeSpan GetVideoDuration() => m_frames.Count > 1 ? m_frames[m_frames.Count - 1].Key - m_frames[0].Key : TimeSpan.Zero;
        public DateTime GetAudioUTCCreationTime() => DateTime.MinValue;
        public TimeSpan GetAudioDuration() => TimeSpan.Zero;
        public Guid GetVideoMediaType() => Lantedor.Sentinel.Common.Config.Enumerations.StreamingType.Mjpeg;
        public Guid GetAudioMediaType() => Guid.Empty;
        public int GetVideoWidth() => 0;
        public int GetVideoHeight() => 0;
        public int GetVideoPixelFormat() => 0;
        public int GetVideoRotationAngle() => 0;
        public int GetVideoRtpClock() => 90000;
        public int GetAudioRtpClock() => 8000;
        public int GetAudioChannelCount() => 0;
        public string GetAudioSDP() => string.Empty;

        /// <summary>Hands the next frame to VideoFrameReceived; false at the end.</summary>
        public bool ReadNextFrame()
        {
            if (m_next >= m_frames.Count)
                return false;
            var frame = m_frames[m_next++];
            VideoFrameReceived?.Invoke(this, new MediaFrameReceivedEventArgs(frame.Value, frame.Key, frame.Key));
            return true;
        }

        public void Dispose()
        {
            m_frames.Clear();
        }
    }
}

namespace Lantedor.Media.Packetizers
{
    public abstract class RtpPacketizerBase : IDisposable
    {
        public const int MaximumPayload = 1400;
        private IBufferPool m_pool;
        private ushort m_sequence;
        private RtpTimeComputer m_clock;
        private int m_payloadType;

        public event EventHandler<RtpPacketReceivedEventArgs> RtpPacketReceived;

        public string Sdp { get; private set; }
        public VideoRotation Rotation { get; private set; }

        public bool OpenRTPOutput(Guid mediaType, int clockRate, IBufferPool pool)
        {
            m_pool = pool;
            m_clock = new RtpTimeComputer(clockRate);
            m_payloadType = Lantedor.Net.Streaming.Rtp.PayloadTypeHelper.GetPayloadType(mediaType);
            return true;
        }

        /// <summary>Opens the output for a stream that starts at the date, with its own buffers (051's media file import).</summary>
        public bool OpenRTPOutput(Guid mediaType, DateTime startDate, long rtpClock, int width, int height, int pixelFormat)
        {
            return OpenRTPOutput(mediaType, (int)rtpClock, new MemoryBufferPool("RtpPacketizer"));
        }

        public void SetSDP(string sdp) => Sdp = sdp;
        public void SetVideoRotation(VideoRotation rotation) => Rotation = rotation;

        /// <summary>Cuts the frame into packets (the last one marked) and hands each on.</summary>
        public bool WriteRawFrame(byte[] data, DateTime frameTime, DateTime decodeTime)
        {
            if (m_pool == null || data == null)
                return false;
            var timestamp = m_clock.ComputeRtspTimeStamp(frameTime);
            var size = PacketPayloadSize(data.Length);
            for (int offset = 0; offset < data.Length || offset == 0; offset += size)
            {
                var count = Math.Min(size, data.Length - offset);
                var last = offset + count >= data.Length;
                var packet = RtpPacket.Create(m_pool, m_payloadType, last, m_sequence++, timestamp, 0, data, offset, count, frameTime);
                RtpPacketReceived?.Invoke(this, new RtpPacketReceivedEventArgs(packet));
                if (last)
                    break;
            }
            return true;
        }

        protected abstract int PacketPayloadSize(int frameSize);

        public void EndWriteOutput()
        {
        }

        public void Dispose()
        {
            RtpPacketReceived = null;
        }
    }

    public class RtpPacketizer : RtpPacketizerBase
    {
        protected override int PacketPayloadSize(int frameSize) => MaximumPayload;
    }

    /// <summary>H.264 frames cut like the others (the stand-in does not split NAL units).</summary>
    public class H264RtpPacketizer : RtpPacketizerBase
    {
        protected override int PacketPayloadSize(int frameSize) => MaximumPayload;
    }

    /// <summary>One packet a frame, whatever its size.</summary>
    public class DumbRtpPacketizer : RtpPacketizerBase
    {
        protected override int PacketPayloadSize(int frameSize) => Math.Max(1, frameSize);
    }

    /// <summary>Joins RTP packets into frames: a frame ends at a marked packet (or a new timestamp).</summary>
    public sealed class RtpFrameBuilder : IDisposable
    {
        private readonly IBufferPool m_pool;
        private readonly List<RtpPacket> m_pending = new List<RtpPacket>();

        public RtpFrameBuilder(IBufferPool pool, bool keyFrameOnFirst)
        {
            m_pool = pool;
            KeyFrameOnFirst = keyFrameOnFirst;
        }

        public bool KeyFrameOnFirst { get; }
        public Guid MediaType { get; private set; }
        public int PayloadType { get; private set; }
        public int FramesBuilt { get; private set; }

        public event EventHandler<RtpFrameReceivedEventArgs> RtpFrameReceived;

        public void UpdateFrameBuilder(Guid mediaType) => MediaType = mediaType;
        public void UpdateFrameBuilder(int payloadType) => PayloadType = payloadType;

        public void Add(RtpPacket packet)
        {
            if (m_pending.Count > 0 && m_pending[0].Timestamp != packet.Timestamp)
                Flush();
            m_pending.Add(packet);
            if (packet.Marker)
                Flush();
        }

        public void Flush()
        {
            if (m_pending.Count == 0)
                return;
            var frame = new RtpFrame(m_pool, m_pending);
            m_pending.Clear();
            var keyFrame = KeyFrameOnFirst && FramesBuilt == 0 || MediaType == Lantedor.Sentinel.Common.Config.Enumerations.StreamingType.Mjpeg;
            FramesBuilt++;
            RtpFrameReceived?.Invoke(this, new RtpFrameReceivedEventArgs(frame, keyFrame));
        }

        public void Dispose()
        {
            foreach (var packet in m_pending)
                packet.Dispose();
            m_pending.Clear();
        }
    }
}

namespace Lantedor.Media.Metadata
{
    /// <summary>Cuts a metadata frame into RTP packets (payload type 98, at most 1400 bytes each, the last marked), numbered on from the index.</summary>
    public sealed class MetadataFramePacketizer
    {
        private readonly IBufferPool m_pool;
        private ushort m_sequence;

        public MetadataFramePacketizer(IBufferPool pool, string name, ushort sequenceIndex)
        {
            m_pool = pool;
            Name = name;
            m_sequence = sequenceIndex;
        }

        public string Name { get; }

        public event EventHandler<RtpPacketReceivedEventArgs> DataPacketReady;

        public void Packetize(MetadataFrame frame)
        {
            var data = frame.Data ?? new byte[0];
            for (int offset = 0; offset < data.Length || offset == 0; offset += Lantedor.Media.Packetizers.RtpPacketizerBase.MaximumPayload)
            {
                var count = Math.Min(Lantedor.Media.Packetizers.RtpPacketizerBase.MaximumPayload, data.Length - offset);
                var last = offset + count >= data.Length;
                DataPacketReady?.Invoke(this, new RtpPacketReceivedEventArgs(RtpPacket.Create(m_pool, 98, last, m_sequence++, frame.RtpTimestamp, 0, data, offset, count, frame.FrameTime)));
                if (last)
                    break;
            }
        }
    }
}

namespace Lantedor.VideoGeneration
{
    public enum VideoScenario
    {
        Archiving,
    }

    /// <summary>A generated file: where it goes, its frame rate and bit rate, the sequences it holds.</summary>
    public class VideoFileParameters
    {
        private readonly List<KeyValuePair<string, DateTimeRange>> m_sequences = new List<KeyValuePair<string, DateTimeRange>>();

        public VideoFileParameters(VideoScenario scenario, int frameRate, int bitRate, string folder, G64FileInfo fileInfo)
        {
            Scenario = scenario;
            FrameRate = frameRate;
            BitRate = bitRate;
            Folder = folder;
            FileInfo = fileInfo;
        }

        public VideoScenario Scenario { get; }
        public int FrameRate { get; }
        public int BitRate { get; }
        public string Folder { get; }
        public G64FileInfo FileInfo { get; }
        public IReadOnlyList<KeyValuePair<string, DateTimeRange>> Sequences => m_sequences;

        public void AddSequence(string filePath, DateTimeRange sequence)
        {
            m_sequences.Add(new KeyValuePair<string, DateTimeRange>(filePath, sequence));
        }
    }

    /// <summary>Writes the files of the parameters: for each sequence, a frame every 1/frame rate second of it.</summary>
    public sealed class VideoFileGenerator
    {
        public IAsyncResult BeginGenerateFile(VideoFileParameters parameters, AsyncCallback callback, object state)
        {
            var result = new AsyncResult<int>(callback, state);
            Task.Run(() =>
            {
                try
                {
                    result.Complete(Generate(parameters));
                }
                catch (Exception ex)
                {
                    result.Complete(ex);
                }
            });
            return result;
        }

        /// <summary>The number of frames written.</summary>
        public int EndGenerateFile(IAsyncResult result)
        {
            return ((AsyncResult<int>)result).EndInvoke();
        }

        public static int Generate(VideoFileParameters parameters)
        {
            var frames = 0;
            var step = TimeSpan.FromSeconds(1.0 / Math.Max(1, parameters.FrameRate));
            var frameSize = Math.Max(1, parameters.BitRate / 8 / Math.Max(1, parameters.FrameRate));
            foreach (var file in parameters.Sequences.GroupBy(s => s.Key))
            {
                using (var writer = new G64FileWriter(file.Key, parameters.FileInfo))
                {
                    foreach (var sequence in file.Select(s => s.Value))
                    {
                        for (var time = sequence.StartTime; time < sequence.EndTime; time += step)
                        {
                            writer.AddFrame(time, Enumerable.Repeat((byte)(frames & 0xFF), frameSize).ToArray());
                            frames++;
                        }
                    }
                }
            }
            return frames;
        }
    }

    /// <summary>Makes the RTP packets of generated JPEG frames.</summary>
    public sealed class JpegGenerator : IDisposable
    {
        private readonly IBufferPool m_pool;
        private readonly RtpTimeComputer m_clock;

        public JpegGenerator(IBufferPool pool, RtpTimeComputer clock)
        {
            m_pool = pool;
            m_clock = clock;
        }

        /// <summary>The picture as JPEG, in RTP packets (payload type 26) of at most 1400 bytes, numbered from the index.</summary>
        public List<RtpPacket> GetJpegFrameFromBitmap(DateTime frameTime, System.Drawing.Bitmap bitmap, ushort sequenceIndex)
        {
            byte[] jpeg;
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                jpeg = stream.ToArray();
            }
            var timestamp = m_clock.ComputeRtspTimeStamp(frameTime);
            var packets = new List<RtpPacket>();
            for (int offset = 0; offset < jpeg.Length; offset += Lantedor.Media.Packetizers.RtpPacketizerBase.MaximumPayload)
            {
                var count = Math.Min(Lantedor.Media.Packetizers.RtpPacketizerBase.MaximumPayload, jpeg.Length - offset);
                packets.Add(RtpPacket.Create(m_pool, 26, offset + count >= jpeg.Length, sequenceIndex++, timestamp, 0, jpeg, offset, count, frameTime));
            }
            return packets;
        }

        public void Dispose()
        {
        }
    }
}

namespace Lantedor.VideoGeneration.Scenarios
{
    /// <summary>
    /// The pictures of a generated camera: a clock face showing each frame's time, drawn at a size
    /// that the bit rate and frame rate allow (at most one picture per frame of the duration).
    /// </summary>
    public sealed class AnalogClockScenario
    {
        private readonly int m_size;
        private readonly long m_maximumFrames;
        private long m_frames;

        public AnalogClockScenario(int bitRate, int frameRate, TimeSpan duration)
        {
            // About one bit per pixel of JPEG: the side of a square picture of bitRate / frameRate bits.
            m_size = Math.Max(64, Math.Min(640, (int)Math.Sqrt(Math.Max(1, bitRate / Math.Max(1, frameRate)))));
            m_maximumFrames = Math.Max(1, (long)Math.Ceiling(duration.TotalSeconds * Math.Max(1, frameRate)));
        }

        public bool TryGetNextFrame(DateTime frameTime, out System.Drawing.Bitmap bitmap)
        {
            bitmap = null;
            if (m_frames >= m_maximumFrames)
                return false;
            m_frames++;
            bitmap = new System.Drawing.Bitmap(m_size, m_size);
            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                graphics.Clear(System.Drawing.Color.White);
                var centre = m_size / 2f;
                graphics.DrawEllipse(System.Drawing.Pens.Black, 2, 2, m_size - 4, m_size - 4);
                var time = frameTime.ToLocalTime().TimeOfDay;
                Hand(graphics, centre, (time.TotalHours % 12) / 12, 0.5f);
                Hand(graphics, centre, (time.TotalMinutes % 60) / 60, 0.75f);
                Hand(graphics, centre, (time.TotalSeconds % 60) / 60, 0.9f);
            }
            return true;
        }

        private static void Hand(System.Drawing.Graphics graphics, float centre, double turn, float length)
        {
            var angle = turn * 2 * Math.PI;
            graphics.DrawLine(System.Drawing.Pens.Black, centre, centre,
                centre + (float)(Math.Sin(angle) * centre * length), centre - (float)(Math.Cos(angle) * centre * length));
        }
    }
}
