// Written from its callers in 054 (the camera's tailing configuration: the zones drawn over its video and the size of
// the panel they were drawn on).
using System.Collections.Generic;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public class VisualTrackingXml
    {
        public List<TrackingZoneXml> TrackingZones { get; set; } = new List<TrackingZoneXml>();

        public double OriginalCanvasWidth { get; set; }

        public double OriginalCanvasHeight { get; set; }
    }
}
