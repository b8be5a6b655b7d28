// Written from its callers in 054 (the PTZ widget lists a camera's presets, patterns, preset tours and auxiliaries
// by number and name, and renames them).
using System;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    /// <summary>A numbered PTZ item of a camera (preset, pattern, preset tour, auxiliary) and its name.</summary>
    [Serializable]
    public class XmlPtzNameAndId
    {
        /// <summary>The item's number on the camera.</summary>
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
