// Written from its callers (TilesMapProvider): the projection of a map that is not geolocalized, an
// image cut into the tile pyramid of its maximum zoom. Its coordinates are linear over the image:
// longitude -180..180 left to right, latitude 90..-90 top to bottom.
using GMap.NET;

namespace Lantedor.Platform.Maps.Tiles
{
    public sealed class ImageProjection : PureProjection
    {
        private static readonly GSize s_tileSize = new GSize(256, 256);
        private readonly int m_maxZoom;

        public ImageProjection(int maxZoom)
        {
            m_maxZoom = maxZoom;
        }

        public override GSize TileSize
        {
            get { return s_tileSize; }
        }

        public int MaxZoom
        {
            get { return m_maxZoom; }
        }

        public override GPoint FromLatLngToPixel(double lat, double lng, int zoom)
        {
            GSize size = GetTileMatrixSizePixel(zoom);
            return new GPoint((long)((lng + 180) / 360 * size.Width + 0.5), (long)((90 - lat) / 180 * size.Height + 0.5));
        }

        public override PointLatLng FromPixelToLatLng(long x, long y, int zoom)
        {
            GSize size = GetTileMatrixSizePixel(zoom);
            return new PointLatLng(90 - 180.0 * y / size.Height, 360.0 * x / size.Width - 180);
        }
    }
}
