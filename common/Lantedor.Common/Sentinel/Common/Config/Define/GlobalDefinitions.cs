// Written from its callers in 054 (which files a video tile plays).
using System.Collections.Generic;

namespace Lantedor.Sentinel.Common.Config.Define
{
    public static class GlobalDefinitions
    {
        /// <summary>The extensions (lower case, with the dot) of the files a video tile plays: the platform's video files and media archives.</summary>
        public static readonly ICollection<string> PlayableMediaExtensions = new HashSet<string> { ".g64", ".g64x" };

        /// <summary>
        /// The help file of the application in the culture: "Help\{culture}\{application}.chm" beside the program (this
        /// platform's own layout; the product's is not in the checkout).
        /// </summary>
        public static string RetrieveHelpFilePath(Lantedor.Synergis.Common.Enumerations.ApplicationType application, System.Globalization.CultureInfo culture)
        {
            return System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Help", culture.Name, application + ".chm");
        }
    }
}
