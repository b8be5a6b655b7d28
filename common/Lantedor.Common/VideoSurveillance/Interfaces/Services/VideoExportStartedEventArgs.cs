// Written from its callers in 054 (the export service says which file it started writing; the vault and the export
// dialog follow it).
using System;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>An export has started writing a file.</summary>
    public class VideoExportStartedEventArgs : EventArgs
    {
        public VideoExportStartedEventArgs(string filePath)
        {
            FilePath = filePath;
        }

        /// <summary>The file being written.</summary>
        public string FilePath { get; }
    }
}
