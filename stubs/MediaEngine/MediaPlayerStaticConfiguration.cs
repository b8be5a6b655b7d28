// Stand-in for the media engine's static configuration, written from its callers in 054 (the quality calibration's
// degradation window and CPU threshold, the tile viewer's external view and overlay toggling). The engine's
// configured values are not in the checkout: the stand-in's own, and it renders in the process.
namespace Lantedor.Media
{
    public sealed class MediaPlayerStaticConfiguration
    {
        public static MediaPlayerStaticConfiguration Default { get; } = new MediaPlayerStaticConfiguration();

        /// <summary>How the players degrade video when the machine is overloaded.</summary>
        public VideoDegradationModeConfiguration VideoDegradationMode { get; } = new VideoDegradationModeConfiguration();

        /// <summary>False: the stand-in renders video in the client's process.</summary>
        public bool RendersOutOfProcess => false;

        /// <summary>True: the overlays of a camera can be turned off while it is offline.</summary>
        public bool CanToggleOverlayOffline => true;

        public sealed class VideoDegradationModeConfiguration
        {
            /// <summary>The seconds between two changes of quality.</summary>
            public int Hysterisis { get; set; } = 10;

            /// <summary>The processor use, in percent, from which quality is compromised.</summary>
            public int Cputhreshold { get; set; } = 80;
        }
    }
}
