// Written from its callers in 054 (the camera widget lists a camera's digital zoom presets; the video content zooms to
// the one the command carries).
using System;
using System.Windows;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    /// <summary>A named region of a camera's picture to zoom to, relative to the picture (0 to 1 on each side).</summary>
    [Serializable]
    public class DigitalZoomPreset : Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IDigitalZoomPreset
    {
        public string Name { get; set; }

        public Rect RelativeViewBox { get; set; }
    }
}
