// Stand-in for GMap.NET's projection base: lat/lng to pixels at a zoom level over a square tile matrix.
namespace GMap.NET
{
    using System;

    public abstract class PureProjection
    {
        public abstract GSize TileSize { get; }

        public abstract GPoint FromLatLngToPixel(double lat, double lng, int zoom);

        public abstract PointLatLng FromPixelToLatLng(long x, long y, int zoom);

        public GPoint FromLatLngToPixel(PointLatLng p, int zoom)
        {
            return FromLatLngToPixel(p.Lat, p.Lng, zoom);
        }

        public PointLatLng FromPixelToLatLng(GPoint p, int zoom)
        {
            return FromPixelToLatLng(p.X, p.Y, zoom);
        }

        /// <summary>The tile holding a pixel.</summary>
        public virtual GPoint FromPixelToTileXY(GPoint p)
        {
            return new GPoint(p.X / TileSize.Width, p.Y / TileSize.Height);
        }

        /// <summary>The top-left pixel of a tile.</summary>
        public virtual GPoint FromTileXYToPixel(GPoint p)
        {
            return new GPoint(p.X * TileSize.Width, p.Y * TileSize.Height);
        }

        /// <summary>The largest tile index along each axis: 2^zoom - 1.</summary>
        public virtual GSize GetTileMatrixMaxXY(int zoom)
        {
            long xy = (1L << zoom) - 1;
            return new GSize(xy, xy);
        }

        /// <summary>The size in pixels of the whole map at a zoom level.</summary>
        public virtual GSize GetTileMatrixSizePixel(int zoom)
        {
            GSize max = GetTileMatrixMaxXY(zoom);
            return new GSize((max.Width + 1) * TileSize.Width, (max.Height + 1) * TileSize.Height);
        }

        protected static double Clip(double n, double minValue, double maxValue)
        {
            return Math.Min(Math.Max(n, minValue), maxValue);
        }
    }
}
