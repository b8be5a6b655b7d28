// Written from its callers in 054 (the video viewer lists the ranges of its blocking configuration that hide
// video from the user; the video content checks and unblocks them): one range of blocked video of a camera.
using System;

namespace Lantedor.Sentinel.Common.Interfaces.Video
{
    public class CameraBlockingRange
    {
        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        /// <summary>The blocking level: users under it do not see the range.</summary>
        public int BlockLevel { get; set; }
    }
}
