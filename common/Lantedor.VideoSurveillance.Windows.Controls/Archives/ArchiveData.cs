// Written from its callers in 054 (the camera widgets and tile controls play the archive the quick archive browser
// picked, over its time range).
using System;

namespace Lantedor.VideoSurveillance.Windows.Controls.Archives
{
    /// <summary>A recorded stretch of a camera's video, as the quick archive browser lists it.</summary>
    public class ArchiveData
    {
        public DateTime StartTimeUtc { get; set; }

        public DateTime EndTimeUtc { get; set; }
    }
}
