// Written from its caller (PolyLineVisual): a KML polygon, its outer ring and its holes.
using System.Collections.Generic;

namespace Lantedor.Mapping.Interface
{
    public class MapPolygon : MapMarker
    {
        public List<MapPoint> MapPoints { get; } = new List<MapPoint>();

        public List<List<MapPoint>> MapInnerPoints { get; } = new List<List<MapPoint>>();

        public double? OutlineWidth { get; set; }

        public uint? OutlineColor { get; set; }

        public uint? FillColor { get; set; }
    }
}
