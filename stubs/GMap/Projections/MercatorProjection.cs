// Stand-in for GMap.NET's spherical Mercator projection (256-pixel tiles), written from the
// projection's arithmetic: latitudes are clipped to the square map's ±85.05112878°.
namespace GMap.NET.Projections
{
    using System;

    public class MercatorProjection : PureProjection
    {
        public static readonly MercatorProjection Instance = new MercatorProjection();

        public const double MinLatitude = -85.05112878;
        public const double MaxLatitude = 85.05112878;
        public const double MinLongitude = -180;
        public const double MaxLongitude = 180;

        private static readonly GSize s_tileSize = new GSize(256, 256);

        public override GSize TileSize
        {
            get { return s_tileSize; }
        }

        public override GPoint FromLatLngToPixel(double lat, double lng, int zoom)
        {
            lat = Clip(lat, MinLatitude, MaxLatitude);
            lng = Clip(lng, MinLongitude, MaxLongitude);

            double x = (lng + 180) / 360;
            double sinLatitude = Math.Sin(lat * Math.PI / 180);
            double y = 0.5 - Math.Log((1 + sinLatitude) / (1 - sinLatitude)) / (4 * Math.PI);

            GSize size = GetTileMatrixSizePixel(zoom);
            return new GPoint(
                (long)Clip(x * size.Width + 0.5, 0, size.Width - 1),
                (long)Clip(y * size.Height + 0.5, 0, size.Height - 1));
        }

        public override PointLatLng FromPixelToLatLng(long x, long y, int zoom)
        {
            GSize size = GetTileMatrixSizePixel(zoom);
            double xx = Clip(x, 0, size.Width - 1) / size.Width - 0.5;
            double yy = 0.5 - Clip(y, 0, size.Height - 1) / size.Height;

            return new PointLatLng(
                90 - 360 * Math.Atan(Math.Exp(-yy * 2 * Math.PI)) / Math.PI,
                360 * xx);
        }
    }
}
