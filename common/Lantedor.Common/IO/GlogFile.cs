// Written from its caller in 054 (the video message display keeps the exception it shows in a file the user can send).
using System;
using System.IO;

namespace Lantedor.IO
{
    /// <summary>Writes an exception to a log file of its own.</summary>
    public static class GlogFile
    {
        /// <summary>Writes the exception's full text to a new file in the temporary folder's "glog" folder and returns its path.</summary>
        public static string Write(Exception exception)
        {
            string folder = Path.Combine(Path.GetTempPath(), "glog");
            System.IO.Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".glog");
            File.WriteAllText(file, exception == null ? string.Empty : exception.ToString());
            return file;
        }
    }
}
