// Stand-in for the media engine (see MediaPlayerProxy.cs): the player's event arguments, settings and
// helper types that 054's video viewer names, written from its callers.
namespace Lantedor.Media
{
    public class PtzCoordinatesManager
    {
    }
}

namespace Lantedor.Media.Encryption
{
    public class ProgressUpdateEventArgs : System.EventArgs
    {
    }
}

namespace Lantedor.Media.Readers
{
    public class MediaReader
    {
    }
}

namespace Lantedor.Media.Audio
{
    public class StandAloneAudioPlayerProxy
    {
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
    }

    public class BlockCameraUpdatedEventArgs : System.EventArgs
    {
    }

    public class EncodingTypeChangedEventArgs : System.EventArgs
    {
    }

    public class FrameRateRefreshedEventArgs : System.EventArgs
    {
    }

    public class ImageTransformationInfoEventArgs : System.EventArgs
    {
    }

    public class IpSourceConflictDetectedEventArgs : System.EventArgs
    {
    }

    public class IpSourceRefreshedEventArgs : System.EventArgs
    {
    }

    public class LensDiscoveredEventArgs : System.EventArgs
    {
    }

    public class LivePlaybackToggleEventArgs : System.EventArgs
    {
    }

    public class LoopingModeChangeEventArgs : System.EventArgs
    {
    }

    public class PlaybackBufferEventArgs : System.EventArgs
    {
    }

    public class QualityChangeEventArgs : System.EventArgs
    {
    }

    public class RtpPacketsLostRefreshedEventArgs : System.EventArgs
    {
    }

    public class TimelineRangeChangeEventArgs : System.EventArgs
    {
    }

    public class UsageWarningEventArgs : System.EventArgs
    {
    }

    public class VideoDimensionRefreshedEventArgs : System.EventArgs
    {
    }

    public class EncryptionStateChangedEventArgs : System.EventArgs
    {
    }

    /// <summary>The next prepared video renders its first picture.</summary>
    public class InitializedComponentReadyEventArgs : System.EventArgs
    {
    }

    /// <summary>A playback source (an archiver or a redundant archive) came or went.</summary>
    public class PlaybackSourceChangeEventArgs : System.EventArgs
    {
    }
}

namespace Lantedor.Media.Core
{
    /// <summary>A playback clock players share to play in step: nothing to hold here (see MediaPlayerProxy.Player.cs).</summary>
    public class MediaCore : System.IDisposable
    {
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

    public class StreamCollection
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

    public class MotionDetectionConfiguration
    {
    }

    public enum OverlayDisplayMode
    {
        // Named by 054.
        EventHighlight,
        FadeIn,
        FadeOut,
        Grid,
    }

    public interface IRtpPacketStatusProvider
    {
    }
}

namespace Lantedor.Media.BlockingCamera
{
    public class CameraBlockingRange
    {
    }
}

namespace Lantedor.Media.Rendering.Engine
{
    public class ViewboxCompositor
    {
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
    public class UnsupportedVersionException : System.Exception
    {
    }
}

namespace Lantedor.Codec.Dewarping.LensProperties
{
    public interface ILensConfiguration
    {
    }

    public enum ViewingMode
    {
    }
}

