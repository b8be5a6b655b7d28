// Written from its callers in 054 (which files a video tile plays).
using System.Collections.Generic;

namespace Lantedor.Sentinel.Common.Config.Define
{
    public static class GlobalDefinitions
    {
        /// <summary>The extensions (lower case, with the dot) of the files a video tile plays: the platform's video files and media archives.</summary>
        public static readonly ICollection<string> PlayableMediaExtensions = new HashSet<string> { ".g64", ".g64x" };
    }
}
