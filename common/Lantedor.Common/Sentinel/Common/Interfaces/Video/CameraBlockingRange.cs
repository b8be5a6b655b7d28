// Written from its callers in 054: the video viewer lists the blocking ranges the user may not see (from the engine's
// blocking configuration); the tile content reads them to block again or to tell whether its time is blocked.
using System;

namespace Lantedor.Sentinel.Common.Interfaces.Video
{
    /// <summary>A range of a camera's video blocked at a level.</summary>
    public class CameraBlockingRange
    {
        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public int BlockLevel { get; set; }
    }
}
