// Written from its callers (GeographicMapCanvas, MapHost, the diagnostic control): the points tying an
// image map to the earth (two image corners and their coordinates); valid once they are apart.
using Lantedor.Geometry;

namespace Lantedor.Mapping.Interface
{
    public class GeoReference
    {
        public Coordinate TopLeft { get; set; }

        public Coordinate BottomRight { get; set; }

        public bool IsValid => TopLeft.Latitude != BottomRight.Latitude && TopLeft.Longitude != BottomRight.Longitude;

        public override string ToString()
        {
            return TopLeft + " - " + BottomRight;
        }
    }
}
