// Written from its callers in 054 (the video motion view raises it for each motion map; the zone configuration's
// test shows each zone's motion).
using System.Collections;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.Video
{
    /// <summary>The blocks with motion in a frame, the count in each zone, and the zones whose motion is on.</summary>
    public class MotionDetectedEventArgs : System.EventArgs
    {
        public MotionDetectedEventArgs(BitArray motionBlocks, IDictionary<IMotionDetectionZone, int> motionZonesBlockCount, IList<IMotionDetectionZone> activeZones, int totalMotionBlockCount)
        {
            MotionBlocks = motionBlocks;
            MotionZonesBlockCount = motionZonesBlockCount;
            ActiveZones = activeZones;
            TotalMotionBlockCount = totalMotionBlockCount;
        }

        public BitArray MotionBlocks { get; }
        public IDictionary<IMotionDetectionZone, int> MotionZonesBlockCount { get; }
        public IList<IMotionDetectionZone> ActiveZones { get; }
        public int TotalMotionBlockCount { get; }
    }
}
