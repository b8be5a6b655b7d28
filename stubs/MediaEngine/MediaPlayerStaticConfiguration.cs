// Stand-in for the media engine's process-wide settings (044's engine, not in the checkout).
namespace Lantedor.Media
{
    /// <summary>The media engine's settings for every player of the process: the stand-in renders in the client's own
    /// process and draws no overlays, so the overlays of a file cannot be toggled.</summary>
    public sealed class MediaPlayerStaticConfiguration
    {
        public static MediaPlayerStaticConfiguration Default { get; } = new MediaPlayerStaticConfiguration();

        /// <summary>True when the players render in a process of their own (the tile then shows an external view).</summary>
        public bool RendersOutOfProcess { get; set; }

        /// <summary>True when a file's overlays can be shown or hidden with no server connection.</summary>
        public bool CanToggleOverlayOffline { get; set; }

        /// <summary>When the players' video is degraded to spare the processor.</summary>
        public VideoDegradationModeConfiguration VideoDegradationMode { get; } = new VideoDegradationModeConfiguration();
    }

    /// <summary>
    /// The processor load (percent) over which the players' video is degraded, and how long, in seconds, the load must
    /// last first. The stand-in's values: 90 percent for 10 seconds (the engine's own are not in the checkout).
    /// </summary>
    public sealed class VideoDegradationModeConfiguration
    {
        public int Cputhreshold { get; set; } = 90;

        public int Hysterisis { get; set; } = 10;
    }
}
