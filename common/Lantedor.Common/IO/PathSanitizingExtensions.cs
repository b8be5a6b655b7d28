// Written from its callers in 051: a name made usable as a file or folder name (the archiver's
// role name in its disk paths and log names).
using System.IO;
using System.Linq;

namespace Lantedor.IO
{
    public static class PathSanitizingExtensions
    {
        /// <summary>
        /// The text with each character a file name cannot hold (and, unless told otherwise, each
        /// space) replaced by the replacement; null gives an empty text.
        /// </summary>
        public static string SanitizeAll(this string text, string replacement = "_", bool replaceSpaces = true)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
            var result = new System.Text.StringBuilder(text.Length);
            foreach (var c in text)
            {
                if (invalid.Contains(c) || replaceSpaces && c == ' ')
                    result.Append(replacement);
                else
                    result.Append(c);
            }
            return result.ToString();
        }
    }
}
