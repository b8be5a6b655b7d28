// Part of the media engine stand-in (see MediaPlayerProxy.cs): the player's configuration.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Media
{
    /// <summary>Settings every player of the process shares.</summary>
    public static class GlobalMediaConfiguration
    {
        public static TimeSpan AntijitterBufferLength { get; set; } = TimeSpan.FromMilliseconds(300);
        public static Lantedor.DataRange<int> UnicastPortAllocations { get; set; }
        private static string s_cacheRootLocation;

        static GlobalMediaConfiguration()
        {
            CacheRootLocation = Path.Combine(Path.GetTempPath(), "MediaCache");
        }

        /// <summary>The players' cache folder; the engine creates it when it is set.</summary>
        public static string CacheRootLocation
        {
            get { return s_cacheRootLocation; }
            set
            {
                System.IO.Directory.CreateDirectory(value);
                s_cacheRootLocation = value;
            }
        }
        public static bool ClearCacheAtStartup { get; set; }
        public static bool DisplayOverlaysAtDiscovery { get; set; } = true;
        /// <summary>The kind of source a player asks for recorded video first (the archiver that records the camera, unless set).</summary>
        public static PlaybackSourceType PrioritizedPlaybackSourceType { get; set; } = PlaybackSourceType.ArchiverIn;
        /// <summary>Megabytes.</summary>
        public static long MaximumCacheSize { get; set; }
    }

    /// <summary>How players put RTP packets together into frames.</summary>
    public sealed class RtpFrameBuilderConfiguration
    {
        public static RtpFrameBuilderConfiguration Default { get; } = new RtpFrameBuilderConfiguration();

        /// <summary>A frame with a missing packet is dropped rather than handed on.</summary>
        public bool DropIncompleteFrames { get; set; }
    }

    /// <summary>The cleanup of the players' cache folder, started with the first player.</summary>
    public static class CacheCleanerStarter
    {
        private static System.Threading.Timer s_timer;

        /// <summary>Starts deleting, every cleanup interval, the oldest files of the cache beyond its maximum size.</summary>
        internal static void Start()
        {
            lock (typeof(CacheCleanerStarter))
            {
                if (s_timer != null)
                    return;
                var interval = TimeSpan.FromSeconds(Math.Max(1, PlaybackCacheConfiguration.Default.CleanupIntervalInSeconds));
                s_timer = new System.Threading.Timer(_ => Clean(), null, interval, interval);
            }
        }

        public static void Stop()
        {
            lock (typeof(CacheCleanerStarter))
            {
                s_timer?.Dispose();
                s_timer = null;
            }
        }

        private static void Clean()
        {
            try
            {
                var directory = new DirectoryInfo(GlobalMediaConfiguration.CacheRootLocation);
                if (!directory.Exists || GlobalMediaConfiguration.MaximumCacheSize <= 0)
                    return;
                var files = directory.GetFiles("*", SearchOption.AllDirectories);
                long size = 0;
                foreach (var file in System.Linq.Enumerable.OrderByDescending(files, f => f.LastWriteTimeUtc))
                {
                    size += file.Length;
                    if (size > GlobalMediaConfiguration.MaximumCacheSize * 1024 * 1024)
                        file.Delete();
                }
            }
            catch (IOException)
            {
                // A file in use stays until the next cleanup.
            }
        }
    }

    public sealed class PlaybackCacheConfiguration
    {
        public static PlaybackCacheConfiguration Default { get; } = new PlaybackCacheConfiguration();

        public int CleanupIntervalInSeconds { get; set; } = 30;
    }

    /// <summary>Who uses a media component: the server's retransmission (RTP as received) or the SDK server (transcoded frames).</summary>
    public enum MediaComponentUsage
    {
        AvSecurityCenter,
        VideoSdkServer,
        // Named by 054.
        LocalWindow,
        None,
    }

    /// <summary>What the player does with the frames it receives.</summary>
    public abstract class PipelineConfiguration
    {
    }

    /// <summary>Frames are handed on as RTP packets, as received.</summary>
    public class DecodingPipelineConfiguration : PipelineConfiguration
    {
        public bool IsLiveRetransmission { get; set; }

        // Named by 054's video viewer: how its frames are decoded and on which screen.
        public bool IsDeinterlacingEnabled { get; set; }

        public IntPtr Hwnd { get; set; }
    }

    /// <summary>Frames are handed on encoded as the parameters say.</summary>
    public class TranscodingPipelineConfiguration : PipelineConfiguration
    {
        public TranscodingPipelineConfiguration(EncodingParameters encodingParameters)
        {
            EncodingParameters = encodingParameters;
        }

        public EncodingParameters EncodingParameters { get; }
        public bool DropIncompleteFrames { get; set; }
        public int EncodedFrameCapacity { get; set; }
    }

    /// <summary>An encoding the client takes, with the largest resolution it wants (null: as received).</summary>
    public class SupportedEncoding
    {
        public SupportedEncoding(EncodingType encodingType, Resolution? maximumResolution)
        {
            EncodingType = encodingType;
            MaximumResolution = maximumResolution;
        }

        public EncodingType EncodingType { get; }
        public Resolution? MaximumResolution { get; }

        public override string ToString() => EncodingType + (MaximumResolution.HasValue ? "@" + MaximumResolution.Value : string.Empty);
    }

    public class EncodingParameters
    {
        public EncodingParameters(SupportedEncoding[] supportedEncodings)
        {
            SupportedEncodings = supportedEncodings;
        }

        public SupportedEncoding[] SupportedEncodings { get; }
        public TimeSpan MinimumFrameUpdateRate { get; set; }
        public bool UseIntelMediaSdk { get; set; }

        public override string ToString() => string.Join(", ", (object[])SupportedEncodings) + " every " + MinimumFrameUpdateRate;
    }

    /// <summary>Plays a recorded file instead of the camera's streams (all its collections, or the one given).</summary>
    public class G64FileFilter
    {
        public G64FileFilter(Lantedor.Platform.Interfaces.Video.IVideoFile file)
        {
            File = file;
        }

        /// <summary>
        /// The first commit also passes the file with what the engine's own filter takes besides (null and empty
        /// values at each call: decryption and source choices, which the stand-in does not read).
        /// </summary>
        public G64FileFilter(Lantedor.Platform.Interfaces.Video.IVideoFile file, object decryption)
            : this(file)
        {
        }

        public G64FileFilter(Lantedor.Platform.Interfaces.Video.IVideoFile file, object decryption, Guid collection, object source, Guid encoder)
            : this(file)
        {
            Collection = collection;
        }

        public Lantedor.Platform.Interfaces.Video.IVideoFile File { get; }

        /// <summary>The collection (camera) of a multi-camera archive to play; Guid.Empty for all.</summary>
        public Guid Collection { get; private set; }

        /// <summary>The stand-in engine decodes no audio, so a file never offers it.</summary>
        public bool HasAudio => false;

        /// <summary>The same file, narrowed to one collection.</summary>
        public G64FileFilter WithCollection(Guid collection)
        {
            return new G64FileFilter(File) { Collection = collection };
        }
    }

    /// <summary>What a prepared video's configuration tells of the player it was made for (054's viewer matches prepared contents by it).</summary>
    public interface IMediaPlayerConfiguration
    {
        Guid EntityGuid { get; }
        G64FileFilter FileFilter { get; }
    }

    public class MediaPlayerConfiguration : IMediaPlayerConfiguration
    {
        public MediaPlayerConfiguration(PipelineConfiguration pipelineConfiguration, Guid cameraId, IDatastoreProxy proxy)
        {
            PipelineConfiguration = pipelineConfiguration;
            CameraId = cameraId;
            Proxy = proxy;
        }

        /// <summary>A player that renders through the given engine factory (null: the default one).</summary>
        public MediaPlayerConfiguration(PipelineConfiguration pipelineConfiguration, Guid cameraId, IDatastoreProxy proxy,
            Lantedor.Media.Rendering.Engine.Factory.IRenderingEngineFactory specificRenderingEngineFactory)
            : this(pipelineConfiguration, cameraId, proxy)
        {
            SpecificRenderingEngineFactory = specificRenderingEngineFactory;
        }

        /// <summary>A player of a file (FileFilter), with no camera.</summary>
        public MediaPlayerConfiguration(PipelineConfiguration pipelineConfiguration)
            : this(pipelineConfiguration, Guid.Empty, null)
        {
        }

        public PipelineConfiguration PipelineConfiguration { get; }
        public Guid CameraId { get; }
        public IDatastoreProxy Proxy { get; }
        public bool AllowSharedPlayback { get; set; }
        public bool IsSmoothReversePlaybackEnabled { get; set; }
        public Events.NetworkTransport NetworkTransport { get; set; }
        public PhysicalAddress NetworkAdapterBinding { get; set; }
        public IEnumerable<PlaybackSourceSelection> PlaybackVideoSources { get; set; }
        public Lantedor.Synergis.Common.Enumerations.StreamUsage StreamUsage { get; set; }
        public MediaComponentUsage Usage { get; set; }
        public Lantedor.Media.Rendering.Engine.Factory.IRenderingEngineFactory SpecificRenderingEngineFactory { get; set; }
        public TimeSpan ArchiveViewingLimitation { get; set; }
        public TimeSpan StreamStatisticsRefreshInterval { get; set; }
        public CameraStreams Streams { get; } = new CameraStreams();
        public Dictionary<string, object> AdditionalParameters { get; } = new Dictionary<string, object>();
        public G64FileFilter FileFilter { get; set; }

        // Named by 054's video viewer: how the player's video is laid out in its tile.
        public bool IsPartOfSequence { get; set; }

        public bool StretchVideoToTile { get; set; }

        public Lantedor.Media.Rendering.Engine.ViewboxCompositor Compositor { get; set; }

        /// <summary>The entity the player shows (054's viewer tells prepared videos apart by it): the camera.</summary>
        public Guid EntityGuid => CameraId;

        /// <summary>The part of the picture the player must show whatever the user does (a user without digital zoom); null for none.</summary>
        public RelativeViewWindow EnforcedViewWindow { get; set; }
    }

    /// <summary>A part of the picture in fractions of it, or a digital PTZ position, with the lens's viewing mode.</summary>
    public class RelativeViewWindow
    {
        public RelativeViewWindow(System.Windows.Rect? viewWindow, Lantedor.Codec.Dewarping.LensProperties.ViewingMode viewingMode, Lantedor.Media.Video.Decoding.DigitalPtzCoordinates digitalPtz, bool isCausedByUserInput)
        {
            ViewWindow = viewWindow;
            ViewingMode = viewingMode;
            DigitalPtz = digitalPtz;
            IsCausedByUserInput = isCausedByUserInput;
        }

        public System.Windows.Rect? ViewWindow { get; }

        public Lantedor.Codec.Dewarping.LensProperties.ViewingMode ViewingMode { get; }

        public Lantedor.Media.Video.Decoding.DigitalPtzCoordinates DigitalPtz { get; }

        public bool IsCausedByUserInput { get; }
    }

    /// <summary>A part of the picture in its pixels (the picture's width and height given), or a digital PTZ position, with the lens's viewing mode.</summary>
    public class AbsoluteViewWindow : Lantedor.Media.Core.IViewWindow
    {
        public AbsoluteViewWindow(System.Windows.Rect viewWindow, int width, int height, Lantedor.Codec.Dewarping.LensProperties.ViewingMode viewingMode,
            Lantedor.Media.Video.Decoding.DigitalPtzCoordinates digitalPtz, bool isCausedByUserInput)
        {
            ViewWindow = viewWindow;
            Width = width;
            Height = height;
            ViewingMode = viewingMode;
            DigitalPtz = digitalPtz;
            IsCausedByUserInput = isCausedByUserInput;
        }

        public System.Windows.Rect ViewWindow { get; }

        public int Width { get; }

        public int Height { get; }

        public Lantedor.Codec.Dewarping.LensProperties.ViewingMode ViewingMode { get; }

        public Lantedor.Media.Video.Decoding.DigitalPtzCoordinates DigitalPtz { get; }

        public bool IsCausedByUserInput { get; }
    }

    /// <summary>The media router that relays the camera's streams could not be reached.</summary>
    public class MediaRouterUnAvailableException : Exception
    {
        public MediaRouterUnAvailableException(string message) : base(message)
        {
        }
    }

    /// <summary>The media engine could not be set up, or was used before it was.</summary>
    public class MediaComponentInitializationException : Exception
    {
        public MediaComponentInitializationException(string message) : base(message)
        {
        }
    }
}

namespace Lantedor.Media.Events
{
    /// <summary>How the player receives the streams (the names 044 and 054 use; their order is the stand-in's).</summary>
    public enum NetworkTransport
    {
        UdpUnicast,
        UdpMulticast,
        Tcp,
        // Named by 054.
        AnyUnicast,
        TCP,
    }
}

namespace Lantedor.Media
{
    /// <summary>The names of the additional parameters a player or PTZ coordinates manager takes (ConfigureAdditionalParameter).</summary>
    public enum MediaPlayerConfigurationParam
    {
        /// <summary>The application the requests are made for.</summary>
        ApplicationGuid,
        /// <summary>The user's application the requests are made from.</summary>
        UserApplicationGuid,
    }
}
