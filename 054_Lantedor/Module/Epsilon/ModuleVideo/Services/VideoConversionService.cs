// The module's video conversion service, which the checkout names and does not hold: written from its callers.
// So far the members its callers name on the class itself: the ASF profiles the conversion settings offer (the
// media engine's, see stubs/MediaEngine) and a conversion state's text, which is the conversion's own.
using System.Collections.Generic;
using Lantedor.Epsilon.ModuleVideo.Conversion;
using Lantedor.Media.Conversion.Asf;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Epsilon.ModuleVideo.Services
{
    public class VideoConversionService
    {
        public static IEnumerable<AsfProfile> GetAsfProfiles()
        {
            return AsfProfiles.Profiles;
        }

        public static string GetVideoConversionStateString(VideoConversionState state)
        {
            return VideoFileConversion.GetVideoConversionStateString(state);
        }
    }
}
