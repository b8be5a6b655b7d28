/*
 * Converts between pixel positions in a zoom level's tile matrix and latitude/longitude using
 * spherical Mercator formulas. It overrides both conversions of GMap.NET's MercatorProjection and
 * clamps neither the inputs nor the results to the matrix or to latitude limits. Both directions
 * size the matrix through GetTileMatrixSizePixel(zoom), and Instance offers one shared object.
 */
namespace Lantedor.Platform.Maps.Tiles
{
    using GMap.NET;
    using GMap.NET.Projections;
    using System;

    public sealed class NonRestrictedMercatorProjection : MercatorProjection
    {
        #region Constructor

        public NonRestrictedMercatorProjection()
        {
        }

        #endregion

        public static readonly NonRestrictedMercatorProjection Instance = new NonRestrictedMercatorProjection();

        public override PointLatLng FromPixelToLatLng(long x, long y, int zoom)
        {
            var latLng = PointLatLng.Empty;

            var totalSize = GetTileMatrixSizePixel(zoom);

            var newWidth = (double)totalSize.Width;
            var newHeight = (double)totalSize.Height;

            // Maps the matrix onto -0.5..0.5 with y flipped so up is positive; a pixel outside the
            // matrix falls outside that range.
            var floatX = (x / newWidth) - 0.5;
            var floatY = 0.5 - (y / newHeight);

            // Inverse Mercator: floatY 0 gives atan(1) = π/4, so 90 - 90 = 0 degrees; floatY 0.5
            // gives about 85.05 degrees.
            latLng.Lat = 90 - (360 * Math.Atan(Math.Exp((-floatY) * 2 * Math.PI)) / Math.PI);

            // x at 0 gives -180 and x at the matrix width gives 180.
            latLng.Lng = 360 * floatX;

            return latLng;
        }

        public override GPoint FromLatLngToPixel(double lat, double lng, int zoom)
        {
            var ret = GPoint.Empty;

            // 12.566... is 4π. Latitude 0, longitude 0 maps to the centre
            // pixel. Adding 0.5 rounds non-negative values to the nearest pixel.
            var fractionX = (lng + 180.0) / 360.0;
            var sinLatitude = Math.Sin((lat * Math.PI) / 180.0);
            var fractionY = 0.5 - (Math.Log((1.0 + sinLatitude) / (1.0 - sinLatitude)) / 12.566370614359172);

            var sz = GetTileMatrixSizePixel(zoom);

            var matrixWidth = sz.Width;
            var matrixHeight = sz.Height;

            ret.X = (long)(fractionX * matrixWidth + 0.5);
            ret.Y = (long)(fractionY * matrixHeight + 0.5);

            return ret;
        }
    }
}
