// Written from its callers in 054 (the camera widgets and tile controls seek to what the quick archive browser picked).
using System;

namespace Lantedor.VideoSurveillance.Windows.Controls.Archives
{
    /// <summary>The archive picked in the quick archive browser, and the time picked in it.</summary>
    public class QuickArchiveBrowserSelectionChangedEventArgs : EventArgs
    {
        public QuickArchiveBrowserSelectionChangedEventArgs(ArchiveData archiveData, DateTime seekTime)
        {
            ArchiveData = archiveData;
            SeekTime = seekTime;
        }

        public ArchiveData ArchiveData { get; }

        /// <summary>The time picked within the archive; DateTime.MinValue for its start.</summary>
        public DateTime SeekTime { get; }
    }
}
