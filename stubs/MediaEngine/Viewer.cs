// Stand-in for the media engine (see MediaPlayerProxy.cs): the player's event arguments, settings and
// helper types that 054's video viewer names, written from its callers.
namespace Lantedor.Media
{
    /// <summary>
    /// Stand-in for the engine's PTZ coordinates manager: it would send a camera's PTZ commands and positions through
    /// the camera's PTZ stream and receive the positions the camera reports. Here it keeps the camera, the parameters
    /// and the last command given; no camera answers, so no position is received and the PTZ never moves.
    /// </summary>
    public class PtzCoordinatesManager : System.IDisposable
    {
        private readonly System.Collections.Generic.Dictionary<string, object> m_parameters = new System.Collections.Generic.Dictionary<string, object>();

        public PtzCoordinatesManager(System.Windows.Threading.Dispatcher dispatcher)
        {
            Dispatcher = dispatcher;
        }

        public event System.EventHandler<Events.PtzCoordinatesEventArgs> CoordinatesReceived;
        public event System.EventHandler<Events.PtzCoordinatesEventArgs> PtzStarted;
        public event System.EventHandler<Events.PtzCoordinatesEventArgs> PtzStopped;

        /// <summary>The dispatcher the events would be raised on (null: any thread).</summary>
        public System.Windows.Threading.Dispatcher Dispatcher { get; }

        public System.Guid Camera { get; private set; }

        public string StreamUrl { get; private set; }

        public Events.ReceivingMode ReceivingMode { get; private set; }

        /// <summary>True while the camera is not moving (always, here).</summary>
        public bool IsPtzStopped => true;

        /// <summary>The last command given (absolute or relative coordinates, or a PTZ command and its arguments).</summary>
        public object LastCommand { get; private set; }

        public void Initialize(System.Guid camera, string streamUrl, Events.ReceivingMode receivingMode, string cameraName, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy)
        {
            Camera = camera;
            StreamUrl = streamUrl;
            ReceivingMode = receivingMode;
        }

        public void ConfigureAdditionalParameter(string name, object value)
        {
            m_parameters[name] = value;
        }

        public void SetCoordinates(Lantedor.Sentinel.Common.Config.Enumerations.PtzCoordinatesType type, double pan, double tilt, double zoom)
        {
            LastCommand = System.Tuple.Create(type, pan, tilt, zoom);
        }

        public void ControlPtz(Lantedor.Synergis.Common.Enumerations.PtzCommandType command, int arg1, int arg2)
        {
            LastCommand = System.Tuple.Create(command, arg1, arg2);
        }

        public void Dispose()
        {
            CoordinatesReceived = PtzStarted = PtzStopped = null;
        }

        /// <summary>A manager whose events are raised on any thread (054's CCTV keyboard service).</summary>
        public PtzCoordinatesManager()
            : this(null)
        {
        }

        /// <summary>Moves the camera to the coordinates whose kind 056's type names (054's PTZ coordinates dialog): the kinds alike by number.</summary>
        public void SetCoordinates(Lantedor.StreamManagement.PtzCoordinates.PtzCoordinatesType type, double pan, double tilt, double zoom)
        {
            SetCoordinates((Lantedor.Sentinel.Common.Config.Enumerations.PtzCoordinatesType)(int)type, pan, tilt, zoom);
        }
    }
}

namespace Lantedor.Media.Encryption
{
    public class ProgressUpdateEventArgs : System.EventArgs
    {
        public ProgressUpdateEventArgs(int progressPercentage)
        {
            ProgressPercentage = progressPercentage;
        }

        public int ProgressPercentage { get; }
    }
}

namespace Lantedor.Media.Audio
{
    /// <summary>Plays a camera's audio without its video (an analog monitor's camera); the stand-in decodes no audio.</summary>
    public class StandAloneAudioPlayerProxy : System.IDisposable
    {
        public StandAloneAudioPlayerProxy(MediaPlayerConfiguration configuration)
        {
            Configuration = configuration;
        }

        public MediaPlayerConfiguration Configuration { get; }

        public void Dispose()
        {
        }
    }
}

namespace Lantedor.Media.Events
{
    /// <summary>The motion blocks the engine's detector found in a picture.</summary>
    public class MotionMapEventArgs : System.EventArgs
    {
        public MotionMapEventArgs(Lantedor.Synergis.Common.Interfaces.Video.EventArgs.MotionMap motionMap)
        {
            MotionMap = motionMap;
        }

        public Lantedor.Synergis.Common.Interfaces.Video.EventArgs.MotionMap MotionMap { get; }
    }

    public class BitRateRefreshedEventArgs : System.EventArgs
    {
        public BitRateRefreshedEventArgs(Lantedor.Network.BitRate bitRate)
        {
            BitRate = bitRate;
        }

        public Lantedor.Network.BitRate BitRate { get; }
    }

    public class BlockCameraUpdatedEventArgs : System.EventArgs
    {
        public BlockCameraUpdatedEventArgs(Lantedor.Media.BlockingCamera.MediaBlockingConfiguration configuration)
        {
            Configuration = configuration;
        }

        public Lantedor.Media.BlockingCamera.MediaBlockingConfiguration Configuration { get; }
    }

    public class EncodingTypeChangedEventArgs : System.EventArgs
    {
        public EncodingTypeChangedEventArgs(Lantedor.VideoSurveillance.Common.Enumerations.EncodingType encodingType)
        {
            EncodingType = encodingType;
        }

        public Lantedor.VideoSurveillance.Common.Enumerations.EncodingType EncodingType { get; }
    }

    public class FrameRateRefreshedEventArgs : System.EventArgs
    {
        public FrameRateRefreshedEventArgs(double renderingRate)
        {
            RenderingRate = renderingRate;
        }

        public double RenderingRate { get; }
    }

    /// <summary>What the dewarper changed in the picture: one of the three kinds below.</summary>
    public class ImageTransformationInfoEventArgs : System.EventArgs
    {
    }

    /// <summary>The outline of the dewarped zone, as vertices in picture pixels.</summary>
    public class DewarpedZoneChangedEventArgs : ImageTransformationInfoEventArgs
    {
        public int DewarpedZoneVertexNumber { get; set; }

        public int[] DewarpedZoneVertexX { get; set; }

        public int[] DewarpedZoneVertexY { get; set; }
    }

    /// <summary>The fisheye circle that can be dewarped, as ratios of the picture.</summary>
    public class DewarpableZoneChangedEventArgs : ImageTransformationInfoEventArgs
    {
        public double DewarpableZoneCenterRatioX { get; set; }

        public double DewarpableZoneCenterRatioY { get; set; }

        public double DewarpableZoneRadiusRatioX { get; set; }

        public double DewarpableZoneRadiusRatioY { get; set; }
    }

    /// <summary>Where the dewarped view looks.</summary>
    public class DewarpedPositionChangedEventArgs : ImageTransformationInfoEventArgs
    {
        public double Pan { get; set; }

        public double Tilt { get; set; }

        public double Zoom { get; set; }
    }

    public class IpSourceConflictDetectedEventArgs : System.EventArgs
    {
        public IpSourceConflictDetectedEventArgs(System.Collections.Generic.IEnumerable<System.Net.IPEndPoint> streamSources)
        {
            StreamSources = streamSources;
        }

        public System.Collections.Generic.IEnumerable<System.Net.IPEndPoint> StreamSources { get; }
    }

    public class IpSourceRefreshedEventArgs : System.EventArgs
    {
        public IpSourceRefreshedEventArgs(System.Net.IPEndPoint ipSource)
        {
            IpSource = ipSource;
        }

        public System.Net.IPEndPoint IpSource { get; }
    }

    public class LensDiscoveredEventArgs : System.EventArgs
    {
        public LensDiscoveredEventArgs(Lantedor.VideoSurveillance.Common.ILens lens)
        {
            Lens = lens;
        }

        public Lantedor.VideoSurveillance.Common.ILens Lens { get; }
    }

    public class LivePlaybackToggleEventArgs : System.EventArgs
    {
        public LivePlaybackToggleEventArgs(bool isPlayingLiveStream)
        {
            IsPlayingLiveStream = isPlayingLiveStream;
        }

        public bool IsPlayingLiveStream { get; }
    }

    public class LoopingModeChangeEventArgs : System.EventArgs
    {
        public LoopingModeChangeEventArgs(bool isLoopActive, Lantedor.IDateTimeRange range)
        {
            IsLoopActive = isLoopActive;
            Range = range;
        }

        public bool IsLoopActive { get; }

        public Lantedor.IDateTimeRange Range { get; }
    }

    public class PlaybackBufferEventArgs : System.EventArgs
    {
    }

    public class QualityChangeEventArgs : System.EventArgs
    {
        public QualityChangeEventArgs(bool isQualityDegraded)
        {
            IsQualityDegraded = isQualityDegraded;
        }

        public bool IsQualityDegraded { get; }
    }

    public class RtpPacketsLostRefreshedEventArgs : System.EventArgs
    {
        public RtpPacketsLostRefreshedEventArgs(long rtpPacketsLost)
        {
            RtpPacketsLost = rtpPacketsLost;
        }

        public long RtpPacketsLost { get; }
    }

    public class TimelineRangeChangeEventArgs : System.EventArgs
    {
        public TimelineRangeChangeEventArgs(Lantedor.IDateTimeRange range)
        {
            Range = range;
        }

        public Lantedor.IDateTimeRange Range { get; }
    }

    public class UsageWarningEventArgs : System.EventArgs
    {
        public UsageWarningEventArgs(WarningType warning)
        {
            Warning = warning;
        }

        public WarningType Warning { get; }
    }

    public class VideoDimensionRefreshedEventArgs : System.EventArgs
    {
        public VideoDimensionRefreshedEventArgs(Lantedor.VideoSurveillance.Common.Resolution renderingDimensions, Lantedor.VideoSurveillance.Common.Resolution streamDimensions, Lantedor.VideoSurveillance.Common.Resolution transformedDimensions)
        {
            RenderingDimensions = renderingDimensions;
            StreamDimensions = streamDimensions;
            TransformedDimensions = transformedDimensions;
        }

        public Lantedor.VideoSurveillance.Common.Resolution RenderingDimensions { get; }

        public Lantedor.VideoSurveillance.Common.Resolution StreamDimensions { get; }

        public Lantedor.VideoSurveillance.Common.Resolution TransformedDimensions { get; }
    }

    public class EncryptionStateChangedEventArgs : System.EventArgs
    {
        public EncryptionStateChangedEventArgs(bool isEncrypted, bool isEncryptedOnUnit)
        {
            IsEncrypted = isEncrypted;
            IsEncryptedOnUnit = isEncryptedOnUnit;
        }

        public bool IsEncrypted { get; }

        public bool IsEncryptedOnUnit { get; }
    }

    /// <summary>How a PTZ coordinates manager receives the camera's positions.</summary>
    public enum ReceivingMode
    {
        None,
        ViaProbe,
        QueryFromArchiver,
        Multiplex,
    }

    /// <summary>Why the engine warns that a stream's usage could not be met.</summary>
    public enum WarningType
    {
        NoPrioritization,
        NotEnoughCompression,
        NotEnoughCompressionStream,
        ConflictWithOtherClient,
        NotEnoughArchiverResource,
        LowBandwidth,
    }

    /// <summary>The next prepared video renders its first picture (or failed to).</summary>
    public class InitializedComponentReadyEventArgs : System.EventArgs
    {
        public InitializedComponentReadyEventArgs(MediaComponentConfiguration configuration, bool success)
        {
            Configuration = configuration;
            Success = success;
        }

        /// <summary>The configuration the prepared video was initialized with.</summary>
        public MediaComponentConfiguration Configuration { get; }

        public bool Success { get; }
    }

    /// <summary>A media component's configuration, as a prepared video hands it back: the player's own configuration inside.</summary>
    public class MediaComponentConfiguration
    {
        private readonly object m_contextSpecific;

        public MediaComponentConfiguration(object contextSpecific)
        {
            m_contextSpecific = contextSpecific;
        }

        /// <summary>The configuration of the component's kind (a player's MediaPlayerConfiguration); null when it is of another.</summary>
        public T ContextSpecificAs<T>() where T : class
        {
            return m_contextSpecific as T;
        }
    }

    /// <summary>A playback source (an archiver or a redundant archive) came or went.</summary>
    public class PlaybackSourceChangeEventArgs : System.EventArgs
    {
        public PlaybackSourceChangeEventArgs(System.Collections.Generic.List<Lantedor.Media.PlaybackSourceSelection> playbackSources)
        {
            PlaybackSources = playbackSources;
        }

        public System.Collections.Generic.List<Lantedor.Media.PlaybackSourceSelection> PlaybackSources { get; }
    }
}

namespace Lantedor.Media.Core
{
    /// <summary>A playback clock players share to play in step: nothing to hold here (see MediaPlayerProxy.Player.cs).</summary>
    public class MediaCore : System.IDisposable
    {
        private readonly System.Collections.Generic.List<MediaPlayerProxy> m_players = new System.Collections.Generic.List<MediaPlayerProxy>();

        /// <summary>A player plays in step with the core's others from now on.</summary>
        internal void Add(MediaPlayerProxy player)
        {
            lock (m_players)
            {
                if (!m_players.Contains(player))
                    m_players.Add(player);
            }
        }

        internal void Remove(MediaPlayerProxy player)
        {
            lock (m_players)
                m_players.Remove(player);
        }

        /// <summary>True when every player of the core can do it (a core with no player can do nothing).</summary>
        public bool IsCapabilitySupportedByAll(PlaybackCapabilities capability)
        {
            lock (m_players)
                return m_players.Count > 0 && m_players.TrueForAll(player => (player.PlaybackCapabilities & capability) == capability);
        }

        public void MediaCoreStatus()
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>The engine's diagnostic overlay on the video.</summary>
    public enum DebugOverlayType
    {
        None,
        Statistics,
        PlaybackTimeLine,
    }

    /// <summary>How the player moves through the recorded sequences.</summary>
    public enum SequencePositioning
    {
        Archive,
        PlaybackFiles,
    }

    public class PlaybackRangeInfo
    {
    }

    public interface IViewWindow
    {
    }

    public enum FeatureCapabilities
    {
        // Named by 054.
        ErrorDescription,
        LiveCaching,
        SetViewWindow,
        Snapshot,
    }

    public enum PlaybackCapabilities
    {
        // Named by 054.
        PlayNextFrame,
        PlayPositiveSmoothReverse,
        PlayPreviousFrame,
        Synchronizable,
    }

    /// <summary>The engine's motion detector settings for a player (the stand-in detects no motion).</summary>
    public class MotionDetectionConfiguration
    {
        public MotionDetectionConfiguration()
        {
        }

        public MotionDetectionConfiguration(MotionDetectionConfiguration other)
        {
            Sensitivity = other.Sensitivity;
            MotionDetectorMode = other.MotionDetectorMode;
            H264ChromaWeight = other.H264ChromaWeight;
            H264IntraWeight = other.H264IntraWeight;
            H264LumaWeight = other.H264LumaWeight;
            H264VectorWeight = other.H264VectorWeight;
        }

        public uint Sensitivity { get; set; }

        public Lantedor.VideoSurveillance.Common.Definitions.CameraMotionDetectionMode MotionDetectorMode { get; set; }

        public uint H264ChromaWeight { get; set; }

        public uint H264IntraWeight { get; set; }

        public uint H264LumaWeight { get; set; }

        public uint H264VectorWeight { get; set; }
    }

    public interface IRtpPacketStatusProvider
    {
    }
}

namespace Lantedor.Media.Rendering.Engine
{
    /// <summary>
    /// Stand-in for the engine's compositor of the views a viewer shows: it would render the player's pictures into the
    /// element given. The stand-in renders nothing (see MediaPlayerProxy.cs); it keeps the element.
    /// </summary>
    public class ViewboxCompositor : System.IDisposable
    {
        public ViewboxCompositor(object container)
        {
            Container = container;
        }

        public object Container { get; private set; }

        public void Dispose()
        {
            Container = null;
        }
    }
}

namespace Lantedor.Codec
{
    public enum VideoEncodingType
    {
        // Named by 054.
        Default,
    }
}

namespace Lantedor.Video.IO.FileVersions
{
    /// <summary>A file of a format version the reader does not read (Unknown when the version could not be read).</summary>
    public class UnsupportedVersionException : System.Exception
    {
        public UnsupportedVersionException(ArchiveFileVersion version)
            : base("Unsupported archive file version " + version)
        {
            Version = version;
        }

        public ArchiveFileVersion Version { get; }
    }

    /// <summary>The format versions of archive files (the names 054 uses; the stand-in's numbers).</summary>
    public enum ArchiveFileVersion
    {
        Unknown,
    }
}
