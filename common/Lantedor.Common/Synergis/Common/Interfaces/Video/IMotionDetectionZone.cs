// Written from its callers in 054 (the motion zone configuration edits a zone's blocks, thresholds, sensitivity and
// events; the video motion view counts the blocks with motion in each zone). Without WPF types: the encoder's
// motion detection settings (IMotionDetection) list their zones.
using System.Collections;

namespace Lantedor.Synergis.Common.Interfaces.Video
{
    /// <summary>A motion zone of a camera: the blocks of the image it covers and when motion in it counts.</summary>
    public interface IMotionDetectionZone
    {
        /// <summary>The blocks the zone covers, row by row (MapWidth blocks a row).</summary>
        BitArray Map { get; set; }
        uint MapWidth { get; set; }
        uint MapHeight { get; set; }
        uint MacroBlockWidth { get; set; }
        uint MacroBlockHeight { get; set; }
        /// <summary>The share of the zone's blocks with motion from which motion is on, and under which it is off.</summary>
        double MotionOnThreshold { get; set; }
        double MotionOffThreshold { get; set; }
        uint Sensitivity { get; set; }
        /// <summary>The custom events raised when motion starts and stops in the zone.</summary>
        uint MotionOnEvent { get; set; }
        uint MotionOffEvent { get; set; }
    }
}
