// Written from its callers in 054 (which files a video tile plays).
using System.Collections.Generic;

namespace Lantedor.Sentinel.Common.Config.Define
{
    public static class GlobalDefinitions
    {
        /// <summary>The extensions (lower case, with the dot) of the files a video tile plays: the platform's video files and media archives.</summary>
        public static readonly ICollection<string> PlayableMediaExtensions = new HashSet<string> { ".g64", ".g64x" };

        /// <summary>
        /// The characters a user's name may not hold (039's entity info page refuses a user's name with one and lists them). The
        /// platform's own list is not in the checkout: these are the characters Windows refuses in an account name.
        /// </summary>
        public static readonly char[] InvalidUserNameCharacters = { '"', '/', '\\', '[', ']', ':', ';', '|', '=', ',', '+', '*', '?', '<', '>' };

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
