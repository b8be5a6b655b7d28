// Stand-in for GMap.NET's point and size values (pixel points, sizes, geographic points).
namespace GMap.NET
{
    public struct GPoint
    {
        public static readonly GPoint Empty = new GPoint();

        public GPoint(long x, long y)
        {
            X = x;
            Y = y;
        }

        public long X { get; set; }
        public long Y { get; set; }

        public override string ToString()
        {
            return "{X=" + X + ",Y=" + Y + "}";
        }
    }

    public struct GSize
    {
        public static readonly GSize Empty = new GSize();

        public GSize(long width, long height)
        {
            Width = width;
            Height = height;
        }

        public long Width { get; set; }
        public long Height { get; set; }
    }

    public struct PointLatLng
    {
        public static readonly PointLatLng Empty = new PointLatLng();

        public PointLatLng(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; set; }
        public double Lng { get; set; }

        public override string ToString()
        {
            return "{Lat=" + Lat + ",Lng=" + Lng + "}";
        }
    }
}
