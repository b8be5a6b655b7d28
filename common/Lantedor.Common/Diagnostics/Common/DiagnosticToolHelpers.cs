// Written from its callers in 051: the folder copies of a diagnostic tool's steps.
using System;
using System.IO;

namespace Lantedor.Diagnostics.Common
{
    public static class DiagnosticToolHelpers
    {
        /// <summary>Copies the files of the folder and its subfolders written since the given UTC time.</summary>
        public static void CopyDirectory(string source, string destination, bool overwrite, DateTime sinceUtc)
        {
            Copy(source, destination, "*", overwrite, sinceUtc);
        }

        public static void CopyDirectoryRecursively(string source, string destination, string pattern, bool overwrite)
        {
            // MinValue as the since-time lets every file pass the age check, so each file that
            // matches the pattern is copied.
            Copy(source, destination, pattern, overwrite, DateTime.MinValue);
        }

        private static void Copy(string source, string destination, string pattern, bool overwrite, DateTime sinceUtc)
        {
            if (!System.IO.Directory.Exists(source))
            {
                throw new DirectoryNotFoundException(source);
            }
            foreach (var file in System.IO.Directory.GetFiles(source, pattern, SearchOption.AllDirectories))
            {
                // Files whose last write is older than sinceUtc are skipped: with sinceUtc at
                // 09:00, a file last written at 08:59 is left out.
                if (File.GetLastWriteTimeUtc(file) < sinceUtc)
                {
                    continue;
                }
                // The file's path keeps what follows the source prefix, with leading separators
                // trimmed, so source\a\b.log lands at destination\a\b.log.
                var target = Path.Combine(destination, file.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                // File.Copy needs the target folder to exist, so it is created first.
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(target));
                // With overwrite false, an existing target file makes File.Copy throw.
                File.Copy(file, target, overwrite);
            }
        }
    }
}
