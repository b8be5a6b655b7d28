// Written from its callers in 054 (the motion detection page adds a schedule's detection with one zone; the zone
// configuration shows a zone's thresholds in blocks, as the video motion view counts them).
using System.Collections;
using System.Linq;
using Lantedor.Synergis.Common.Interfaces.Video;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    /// <summary>A motion zone as the encoder's motion detection settings keep it.</summary>
    public class MotionDetectionZoneXml : IMotionDetectionZone
    {
        public MotionDetectionZoneXml()
        {
            Map = new BitArray(0);
        }

        /// <summary>A copy of the zone, its blocks included.</summary>
        public MotionDetectionZoneXml(IMotionDetectionZone zone)
        {
            Map = new BitArray(zone.Map ?? new BitArray(0));
            MapWidth = zone.MapWidth;
            MapHeight = zone.MapHeight;
            MacroBlockWidth = zone.MacroBlockWidth;
            MacroBlockHeight = zone.MacroBlockHeight;
            MotionOnThreshold = zone.MotionOnThreshold;
            MotionOffThreshold = zone.MotionOffThreshold;
            Sensitivity = zone.Sensitivity;
            MotionOnEvent = zone.MotionOnEvent;
            MotionOffEvent = zone.MotionOffEvent;
        }

        public BitArray Map { get; set; }
        public uint MapWidth { get; set; }
        public uint MapHeight { get; set; }
        public uint MacroBlockWidth { get; set; }
        public uint MacroBlockHeight { get; set; }
        public double MotionOnThreshold { get; set; }
        public double MotionOffThreshold { get; set; }
        public uint Sensitivity { get; set; }
        public uint MotionOnEvent { get; set; }
        public uint MotionOffEvent { get; set; }

        /// <summary>The blocks with motion a threshold (a percentage of the zone's blocks) stands for in the zone's map.</summary>
        public static double GetMotionThresholdInBlocks(double threshold, BitArray map)
        {
            int blocks = map == null ? 0 : map.Cast<bool>().Count(block => block);
            return threshold / 100 * blocks;
        }
    }
}
