// Written from its caller (PolyLineVisual): a KML line string.
using System.Collections.Generic;

namespace Lantedor.Mapping.Interface
{
    public class MapLine : MapMarker
    {
        public List<MapPoint> MapPoints { get; } = new List<MapPoint>();

        public double? Width { get; set; }

        public uint? Color { get; set; }
    }
}
