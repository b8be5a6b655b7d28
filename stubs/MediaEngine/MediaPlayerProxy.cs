// Stand-in for the platform's media engine: the player that pulls a camera's stream and hands on
// its frames, as RTP packets or as encoded pictures. The engine itself (network readers, decoders,
// encoders, the playback cache) is not in the checkout and is not rebuilt: this player reads the
// camera's video stream address from the player configuration, which here names a clip file (a
// run of JPEG pictures, such as a test makes), and plays its pictures at 10 a second: live with
// the current time, and in playback from the seek time on, at the play speed, the clip looping as
// the camera's archive. Pictures go out as RFC 2435 RTP packets (through the JPEG packetizer the
// drivers use) for the decoding pipeline, and as JPEG encoded frames for the transcoding one.
// A camera whose stream cannot be read leaves the player in NoVideo with its error details.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Activities;
using Lantedor.Media.Events;
using Lantedor.Memory;
using Lantedor.Net.Streaming.Sdp;
using Lantedor.Net.Streaming.Sdp.Media;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Common.Enumerations;
using UnitDriverBase;
using UnitDriverCommon;

namespace Lantedor.Media
{
    public partial class MediaPlayerProxy
    {
        /// <summary>Pictures a second of every clip.</summary>
        public const int FramesPerSecond = 10;

        private static readonly TimeSpan FrameInterval = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / FramesPerSecond);
        private readonly object m_lock = new object();
        private readonly string m_name;
        private readonly IBufferPool m_bufferPool = new MemoryBufferPool("MediaPlayerProxy");
        private MediaPlayerConfiguration m_configuration;
        private List<byte[]> m_pictures = new List<byte[]>();
        private JPEGPacketizer.JPEGPacketizer m_packetizer;
        private readonly PacketCollector m_collector = new PacketCollector();
        private Timer m_timer;
        private bool m_live;
        private bool m_running;
        private DateTime m_position;
        private DateTime? m_rangeEnd;
        private DateTime? m_loopStart, m_loopEnd;
        private Generation m_generation = Generation.Live;
        private int m_sequenceId;
        private long m_frameCount;
        private long m_byteCount;
        private DateTime m_statisticsStart = DateTime.UtcNow;
        private EncodingParameters m_encodingParameters;
        private PlayerState m_state = PlayerState.Stopped;
        private StreamingConnectionStatus m_streamingStatus = StreamingConnectionStatus.Disconnected;

        public MediaPlayerProxy(bool isVisible, bool hasAudio, string name)
        {
            m_name = name;
        }

        public event EventHandler<FrameReceivedEventArgs> FrameReceived;
        public event EventHandler<SdpChangeEventArgs> SdpChange;
        public event EventHandler<PlayerStateChangedEventArgs> PlayerStateChanged;
        public event EventHandler<StreamingConnectionStatusChangeEventArgs> StreamingStatusChange;
        public event EventHandler<PlaySpeedChangeEventArgs> PlaySpeedChange;
        public event EventHandler<UnhandledExceptionEventArgs> UnhandledException;
        public event EventHandler<BufferingProgressChangedEventArgs> BufferingProgressChanged;
        public event EventHandler TimelineInvalidated;
        public event EventHandler<PlaybackSequenceListRetrievedEventArgs> PlaybackSequenceListRetrieved;

        public bool IsEngineInitialized { get; private set; }
        public bool IsDisposed { get; private set; }
        public PlaySpeed PlaySpeed { get; set; } = PlaySpeed.Normal;
        public ErrorDetails ErrorDetails { get; private set; }
        public EncodingType EncodingType => EncodingType.JPEG;
        public Resolution StreamDimension { get; private set; }
        public double FrameRate => m_running ? FramesPerSecond * Math.Abs(PlaySpeed.RealSpeedValue) : 0;
        public NetworkTransport NetworkTransport => m_configuration?.NetworkTransport ?? NetworkTransport.UdpUnicast;
        public long RtpPacketsLost => 0;
        public DateTime LastRenderedFrameTime { get; private set; }
        public StreamingConnectionStatus StreamingConnectionStatus => m_streamingStatus;
        public PlayerState State => m_state;

        /// <summary>Bits a second sent since the player started.</summary>
        public double BitRate
        {
            get
            {
                var seconds = (DateTime.UtcNow - m_statisticsStart).TotalSeconds;
                return seconds <= 0 ? 0 : Interlocked.Read(ref m_byteCount) * 8 / seconds;
            }
        }

        /// <summary>The last PTZ command given to the camera through this player.</summary>
        public Tuple<PtzCommandType, int, int> LastPtzCommand { get; private set; }

        /// <summary>Reads the camera's clip; the player is usable from then on, even when the clip is missing (it then reports NoVideo).</summary>
        public Task InitializeAsync(MediaPlayerConfiguration configuration)
        {
            m_configuration = configuration;
            var address = configuration.FileFilter != null
                ? configuration.FileFilter.File.FilePath
                : configuration.Streams.Get(StreamingType.Video, StreamingMode.Unknown).FirstOrDefault();
            try
            {
                m_pictures = ReadClip(address);
                if (m_pictures.Count == 0)
                    throw new InvalidDataException("The clip holds no JPEG picture.");
                StreamDimension = ReadResolution(m_pictures[0]);
            }
            catch (Exception e)
            {
                ErrorDetails = new ErrorDetails(ErrorCode.StreamNotFound, $"Cannot read the stream of camera {configuration.CameraId} at {address ?? "(none)"}: {e.Message}");
                GlobalLogManager.GetClassLogger(typeof(MediaPlayerProxy)).TraceWarning(ErrorDetails.Details);
            }
            if (configuration.PipelineConfiguration is TranscodingPipelineConfiguration transcoding)
                m_encodingParameters = transcoding.EncodingParameters;
            CacheCleanerStarter.Start();
            m_packetizer = new JPEGPacketizer.JPEGPacketizer();
            m_packetizer.SetForwarder(m_collector);
            IsEngineInitialized = true;
            return Task.FromResult(true);
        }

        public void PreloadLiveStream()
        {
            m_live = true;
            m_generation = Generation.Live;
            Preload();
        }

        public void PreloadPlaybackStream(DateTime start, PlaySpeed speed, Generation generation)
        {
            m_live = false;
            m_position = start;
            PlaySpeed = speed;
            m_generation = generation ?? Generation.None;
            Preload();
        }

        private void Preload()
        {
            SetState(PlayerState.Buffering);
            if (!CheckPlayable())
                return;
            SetStreamingStatus(StreamingConnectionStatus.Connected);
            var sdp = SessionDescriptor.Build(m_name, IPAddress.Loopback);
            var media = new MediaDescriptor { Media = Lantedor.Net.Streaming.Sdp.Media.MediaType.Video, Port = 0, Protocol = "RTP/AVP" };
            media.PayloadFormats.Add(26);
            media.Attributes["rtpmap"] = "26 JPEG/90000";
            media.Attributes["control"] = "trackID=1";
            sdp.Media.Add(media);
            SdpChange?.Invoke(this, new SdpChangeEventArgs(sdp));
        }

        public void PlayLive()
        {
            m_live = true;
            m_generation = Generation.Live;
            if (m_state == PlayerState.Stopped || m_state == PlayerState.Buffering)
                Preload();
            Start();
        }

        public void SetSpecificPlaybackRange(IDateTimeRange range)
        {
            m_rangeEnd = range?.EndTime;
        }

        public void SeekWithGeneration(DateTime time, PlaySpeed speed, Generation generation)
        {
            lock (m_lock)
            {
                m_live = false;
                m_position = time;
                m_generation = generation ?? m_generation;
                m_sequenceId++;
            }
            SetPlaySpeed(speed, generation);
        }

        public void Resume()
        {
            if (m_state == PlayerState.Stopped)
                Preload();
            Start();
        }

        public void Pause()
        {
            StopTimer();
            SetState(PlayerState.Paused);
        }

        public void PlayNextFrame()
        {
            Pause();
            Step(true);
        }

        public void PlayPreviousFrame()
        {
            Pause();
            Step(false);
        }

        public void SetPlaySpeed(PlaySpeed speed, Generation generation)
        {
            if (speed == null)
                return;
            var changed = speed != PlaySpeed;
            PlaySpeed = speed;
            if (generation != null)
                m_generation = generation;
            if (changed)
                PlaySpeedChange?.Invoke(this, new PlaySpeedChangeEventArgs(speed));
        }

        public void SetLoopRange(DateTime start, DateTime end)
        {
            m_loopStart = start;
            m_loopEnd = end;
        }

        public void RemoveLoop()
        {
            m_loopStart = m_loopEnd = null;
        }

        /// <summary>Answers with the recorded sequences in the range: the clip loops, so the whole range is one sequence.</summary>
        public void SetTimeLineRange(DateTime start, DateTime end)
        {
            var sequences = new List<IDateTimeRange>();
            if (m_pictures.Count > 0 && end > start)
                sequences.Add(new DateTimeRange(start, end));
            Task.Run(() => PlaybackSequenceListRetrieved?.Invoke(this, new PlaybackSequenceListRetrievedEventArgs(sequences, false)));
        }

        public Task SetTranscodingParametersAsync(EncodingParameters parameters)
        {
            m_encodingParameters = parameters;
            return Task.FromResult(true);
        }

        public void ControlPtz(PtzCommandType command, int arg1, int arg2)
        {
            LastPtzCommand = Tuple.Create(command, arg1, arg2);
            GlobalLogManager.GetClassLogger(typeof(MediaPlayerProxy)).TraceInformation($"PTZ {command} {arg1} {arg2} to camera {m_configuration?.CameraId}");
        }

        public Task DisposeAsync()
        {
            StopTimer();
            IsDisposed = true;
            m_packetizer?.Dispose();
            SetState(PlayerState.Stopped);
            return Task.FromResult(true);
        }

        private bool CheckPlayable()
        {
            if (m_pictures.Count > 0)
                return true;
            SetState(PlayerState.NoVideo);
            return false;
        }

        private void Start()
        {
            if (!CheckPlayable())
                return;
            lock (m_lock)
            {
                if (m_running)
                    return;
                m_running = true;
                var interval = TimeSpan.FromTicks((long)(FrameInterval.Ticks / Math.Abs(PlaySpeed.RealSpeedValue)));
                m_timer = new Timer(_ => Step(PlaySpeed.IsForward), null, TimeSpan.Zero, interval);
            }
            SetState(PlayerState.Playing);
        }

        private void StopTimer()
        {
            lock (m_lock)
            {
                m_running = false;
                m_timer?.Dispose();
                m_timer = null;
            }
        }

        /// <summary>Hands on the picture at the current position and moves one picture on (or back).</summary>
        private void Step(bool forward)
        {
            if (m_pictures.Count == 0 || IsDisposed)
                return;
            DateTime time;
            lock (m_lock)
            {
                if (m_live)
                    time = DateTime.UtcNow;
                else
                {
                    time = m_position;
                    if (m_rangeEnd.HasValue && time > m_rangeEnd.Value)
                    {
                        m_running = false;
                        m_timer?.Dispose();
                        m_timer = null;
                        ThreadPool.QueueUserWorkItem(_ => SetState(PlayerState.EndReached));
                        return;
                    }
                    m_position = forward ? m_position + FrameInterval : m_position - FrameInterval;
                    if (m_loopStart.HasValue && m_loopEnd.HasValue && (m_position > m_loopEnd.Value || m_position < m_loopStart.Value))
                        m_position = forward ? m_loopStart.Value : m_loopEnd.Value;
                }
            }
            try
            {
                var index = (int)((time.Ticks / FrameInterval.Ticks) % m_pictures.Count);
                Deliver(m_pictures[index], time);
            }
            catch (Exception e)
            {
                UnhandledException?.Invoke(this, new UnhandledExceptionEventArgs(e, false));
            }
        }

        private void Deliver(byte[] picture, DateTime time)
        {
            ReferenceCountedBase data;
            if (m_configuration.PipelineConfiguration is TranscodingPipelineConfiguration)
            {
                if (m_encodingParameters != null && !m_encodingParameters.SupportedEncodings.Any(e => e.EncodingType == EncodingType.JPEG))
                {
                    StopTimer();
                    ErrorDetails = new ErrorDetails(ErrorCode.UnsupportedEncoding, "The stream is JPEG and no JPEG output was asked for.");
                    SetState(PlayerState.UnhandledError);
                    return;
                }
                var buffer = m_bufferPool.GetBuffer(picture.Length, m_name);
                Buffer.BlockCopy(picture, 0, buffer.Data, buffer.DataOffset, picture.Length);
                buffer.FrameTime = time;
                var info = new EncodingInfo(EncodingType.JPEG, new VideoPayloadAnalysis(StreamDimension, true));
                data = new WrappedEncodedFrame(new EncodedFrame(buffer, time, info), m_generation, m_sequenceId);
            }
            else
            {
                List<RtpPacket> packets;
                lock (m_collector)
                {
                    m_packetizer.Packetize(picture, picture.Length);
                    packets = m_collector.Take();
                }
                if (packets.Count == 0)
                    return;
                data = new RtpFrameData(packets, time);
            }
            Interlocked.Add(ref m_byteCount, picture.Length);
            Interlocked.Increment(ref m_frameCount);
            LastRenderedFrameTime = time;
            try
            {
                FrameReceived?.Invoke(this, new FrameReceivedEventArgs(data, FrameKind.I, time));
            }
            finally
            {
                data.Release();
            }
        }

        private void SetState(PlayerState state)
        {
            PlayerState previous;
            lock (m_lock)
            {
                previous = m_state;
                if (previous == state)
                    return;
                m_state = state;
            }
            PlayerStateChanged?.Invoke(this, new PlayerStateChangedEventArgs(previous, state));
        }

        private void SetStreamingStatus(StreamingConnectionStatus status)
        {
            if (m_streamingStatus == status)
                return;
            m_streamingStatus = status;
            StreamingStatusChange?.Invoke(this, new StreamingConnectionStatusChangeEventArgs(status));
        }

        /// <summary>The JPEG pictures of a clip file (a path or a file: URI): each runs from a start-of-image to its end-of-image marker.</summary>
        public static List<byte[]> ReadClip(string address)
        {
            if (string.IsNullOrEmpty(address))
                throw new FileNotFoundException("The camera has no video stream.");
            var path = address.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(address).LocalPath : address;
            var bytes = File.ReadAllBytes(path);
            var pictures = new List<byte[]>();
            int start = -1;
            for (int i = 0; i + 1 < bytes.Length; i++)
            {
                if (bytes[i] != 0xFF)
                    continue;
                if (bytes[i + 1] == 0xD8 && start < 0)
                    start = i;
                else if (bytes[i + 1] == 0xD9 && start >= 0)
                {
                    var picture = new byte[i + 2 - start];
                    Buffer.BlockCopy(bytes, start, picture, 0, picture.Length);
                    pictures.Add(picture);
                    start = -1;
                }
            }
            return pictures;
        }

        /// <summary>The size a JPEG's start-of-frame marker gives.</summary>
        public static Resolution ReadResolution(byte[] jpeg)
        {
            for (int i = 2; i + 8 < jpeg.Length;)
            {
                if (jpeg[i] != 0xFF)
                    break;
                var marker = jpeg[i + 1];
                var length = jpeg[i + 2] << 8 | jpeg[i + 3];
                if (marker >= 0xC0 && marker <= 0xC3)
                    return new Resolution(jpeg[i + 7] << 8 | jpeg[i + 8], jpeg[i + 5] << 8 | jpeg[i + 6]);
                i += 2 + length;
            }
            return Resolution.Zero;
        }

        /// <summary>Takes the RTP packets the packetizer sends for one picture.</summary>
        private sealed class PacketCollector : IStreamForwarder
        {
            private List<RtpPacket> m_packets = new List<RtpPacket>();

            public List<RtpPacket> Take()
            {
                var packets = m_packets;
                m_packets = new List<RtpPacket>();
                return packets;
            }

            public void Send(IBuffer buffer) => m_packets.Add(new RtpPacket(buffer));
            public bool Connect() => true;
            public bool IsConnected() => true;
            public bool Reconnect() => true;
            public bool Close() => true;
            public bool SetConfig(ParamValuePairContainer paramValuePairContainer) => true;
        }
    }
}
