// Written from its callers (PolyLineVisual, SymbolVisual): a point of a KML placemark.
namespace Lantedor.Mapping.Interface
{
    public class MapPoint
    {
        public MapPoint(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public bool HasSameCoordinate(MapPoint other)
        {
            return other != null && Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude);
        }
    }
}
