// Written from its callers in 054 ([FeatureAvailability] on the playback, tailing and speaker commands).
using Lantedor.Sentinel.Common.Config;

namespace Lantedor.Synergis.Windows.Data.FeatureManager
{
    /// <summary>
    /// Features the video module's commands are gated on. Playback is a right of the video licence, so the
    /// two playback features are the video licence's feature: FeaturesAvailabilityHelper checks it against
    /// the system's licence (OmnicastFeaturesEnabled).
    /// </summary>
    public static class FeatureAvailabilityGuids
    {
        public const string HasLicenseAllowVideoPlayback = FeaturesGuid.OMNICAST_LICENSE;
        public const string HasLicenseAutomaticConsolePlayback = FeaturesGuid.OMNICAST_LICENSE;
        /// <summary>A stored toggle: the speaker output of the client.</summary>
        public const string SpeakerOutputEnabled = "6c1f2b3a-54d7-4e8b-9a0c-1d2e3f405162";
    }
}
