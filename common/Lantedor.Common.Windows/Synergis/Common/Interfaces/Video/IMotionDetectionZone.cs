// Written from its callers in 054 (the motion view): a camera's motion detection zone, its mask of blocks and the
// share of its blocks (in percent) that turns motion on and off. Edited by the motion zone configuration.
using System.Collections;

namespace Lantedor.Synergis.Common.Interfaces.Video
{
    public interface IMotionDetectionZone
    {
        BitArray Map { get; set; }

        uint MapWidth { get; set; }

        uint MapHeight { get; set; }

        double MotionOnThreshold { get; set; }

        double MotionOffThreshold { get; set; }
    }
}
