// Written from its callers (MapHost, GeographicMapCanvas, the map entity): the default view of a map:
// its centre, its scale and the area in view.
using Lantedor.Geometry;
using Lantedor.Mapping.Interface;

namespace Lantedor.Mapping.Controls
{
    public class MapViewXml
    {
        public MapViewXml()
        {
        }

        public MapViewXml(Coordinate center, double scaleFactor, LatLngRectangle viewArea)
        {
            Center = center;
            ScaleFactor = scaleFactor;
            ViewArea = viewArea;
        }

        public Coordinate Center { get; set; }

        public double ScaleFactor { get; set; }

        public LatLngRectangle ViewArea { get; set; }
    }
}
