// Written from its callers in 054 ([FeatureAvailability] on the video commands). The ids are the client's
// feature ids of the same features (FeaturesGuid): the video feature, which the module's other commands name
// by its literal id, the protection of video and audio; licence and privileges gate them on top.
using Lantedor.Sentinel.Common.Config;

namespace Lantedor.Epsilon.ModuleVideo
{
    public static class VideoFeature
    {
        public const string DetachedVideo = FeaturesGuid.OMNICAST;
        public const string UnprotectVideo = FeaturesGuid.PROTECT_VIDEO;
        public const string Microphones = FeaturesGuid.AUDIO;
    }
}
