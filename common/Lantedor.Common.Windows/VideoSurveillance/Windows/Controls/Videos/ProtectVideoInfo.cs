// Written from its callers in 054 (a video tile's protect video command): a range of a camera's video to protect from
// deletion, with a description.
using System;

namespace Lantedor.VideoSurveillance.Windows.Controls.Videos
{
    public class ProtectVideoInfo
    {
        public ProtectVideoInfo(DateTime startTime, DateTime stopTime, Guid camera, string description)
        {
            StartTime = startTime;
            StopTime = stopTime;
            Camera = camera;
            Description = description;
        }

        /// <summary>The start of the range (UTC).</summary>
        public DateTime StartTime { get; set; }

        /// <summary>The end of the range (UTC).</summary>
        public DateTime StopTime { get; set; }

        public Guid Camera { get; }

        public string Description { get; set; }
    }
}
