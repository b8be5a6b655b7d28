// Written from its callers (047's smart-click, field-of-view adorner, map items): distances,
// rotations and the logical plane of geographic points.
using System;
using System.Windows;
using Lantedor.Geometry;

namespace Lantedor.Mapping.Interface.Utils
{
    public static class GeoTools
    {
        /// <summary>The mean earth radius, in meters.</summary>
        private const double EarthRadius = 6371008.8;

        /// <summary>The great-circle distance between two points, in meters.</summary>
        public static double GetDistanceInMeters(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            double lat1 = ToRadians(latitude1);
            double lat2 = ToRadians(latitude2);
            double dLat = lat2 - lat1;
            double dLon = ToRadians(longitude2 - longitude1);

            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * EarthRadius * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        /// <summary>
        /// Whether two points of a map that is not geolocalized are within a distance, in meters: the
        /// pixel distance between them times the engine's meters per pixel.
        /// </summary>
        public static bool IsCoordinateInRange(Coordinate coordinate1, Coordinate coordinate2, double maxDistance, IMapEngine mapEngine)
        {
            Point? p1 = mapEngine.CoordinateToPixel(coordinate1);
            Point? p2 = mapEngine.CoordinateToPixel(coordinate2);
            if (!p1.HasValue || !p2.HasValue)
            {
                return false;
            }

            return (p1.Value - p2.Value).Length * mapEngine.GetScale() <= maxDistance;
        }

        /// <summary>
        /// A point turned around a centre by an angle in degrees, clockwise on the screen (y down), as
        /// a rotate transform does.
        /// </summary>
        public static Point GetRotatedPoint(Point point, Point center, double angle)
        {
            double radians = ToRadians(angle);
            double cos = Math.Cos(radians);
            double sin = Math.Sin(radians);
            double dx = point.X - center.X;
            double dy = point.Y - center.Y;

            return new Point(center.X + dx * cos - dy * sin, center.Y + dx * sin + dy * cos);
        }

        /// <summary>
        /// The Mercator plane position of a point, 0..1 on each axis: x grows eastward from -180°,
        /// y southward from the top of the square map.
        /// </summary>
        public static Point GeographicToLogical(double latitude, double longitude)
        {
            double sinLatitude = Math.Sin(ToRadians(latitude));
            return new Point(
                (longitude + 180) / 360,
                0.5 - Math.Log((1 + sinLatitude) / (1 - sinLatitude)) / (4 * Math.PI));
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
