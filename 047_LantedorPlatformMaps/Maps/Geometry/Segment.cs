// Written from its callers (047's smart-click): a line segment between two points (X longitude,
// Y latitude), for obstacle checks and aiming.
using System;
using System.Windows;

namespace Lantedor.Geometry
{
    public sealed class Segment
    {
        public Segment(Point pointA, Point pointB)
        {
            PointA = pointA;
            PointB = pointB;
        }

        public Point PointA { get; private set; }

        public Point PointB { get; private set; }

        /// <summary>Whether the two segments cross or touch.</summary>
        public bool Intersect(Segment other)
        {
            double d1 = Cross(other.PointA, other.PointB, PointA);
            double d2 = Cross(other.PointA, other.PointB, PointB);
            double d3 = Cross(PointA, PointB, other.PointA);
            double d4 = Cross(PointA, PointB, other.PointB);

            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
            {
                return true;
            }

            return (d1 == 0 && OnSegment(other.PointA, other.PointB, PointA))
                || (d2 == 0 && OnSegment(other.PointA, other.PointB, PointB))
                || (d3 == 0 && OnSegment(PointA, PointB, other.PointA))
                || (d4 == 0 && OnSegment(PointA, PointB, other.PointB));
        }

        /// <summary>
        /// The heading from A to B in degrees, clockwise from the vertical axis (north): 0 up, 90 right,
        /// in the range 0..360.
        /// </summary>
        public double GetRotationFromVerticalAxis()
        {
            double degrees = Math.Atan2(PointB.X - PointA.X, PointB.Y - PointA.Y) * 180 / Math.PI;
            return degrees < 0 ? degrees + 360 : degrees;
        }

        private static double Cross(Point a, Point b, Point c)
        {
            return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
        }

        private static bool OnSegment(Point a, Point b, Point c)
        {
            return Math.Min(a.X, b.X) <= c.X && c.X <= Math.Max(a.X, b.X) && Math.Min(a.Y, b.Y) <= c.Y && c.Y <= Math.Max(a.Y, b.Y);
        }
    }
}
