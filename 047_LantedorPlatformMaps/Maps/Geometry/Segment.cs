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
        public double GetLength()
        {
            return (PointB - PointA).Length;
        }

        /// <summary>Turns the segment around its first point by the angle, in degrees (clockwise on screen).</summary>
        public void Rotate(double angle)
        {
            double radians = angle * Math.PI / 180;
            double dx = PointB.X - PointA.X, dy = PointB.Y - PointA.Y;
            PointB = new Point(PointA.X + dx * Math.Cos(radians) - dy * Math.Sin(radians), PointA.Y + dx * Math.Sin(radians) + dy * Math.Cos(radians));
        }

        /// <summary>The point where the two segments cross; false when they do not.</summary>
        public bool GetIntersectionPoint(Segment other, out Point intersection)
        {
            intersection = new Point();
            double rx = PointB.X - PointA.X, ry = PointB.Y - PointA.Y;
            double sx = other.PointB.X - other.PointA.X, sy = other.PointB.Y - other.PointA.Y;
            double denominator = rx * sy - ry * sx;
            if (denominator == 0)
            {
                return false;
            }
            double qpx = other.PointA.X - PointA.X, qpy = other.PointA.Y - PointA.Y;
            double t = (qpx * sy - qpy * sx) / denominator;
            double u = (qpx * ry - qpy * rx) / denominator;
            if (t < 0 || t > 1 || u < 0 || u > 1)
            {
                return false;
            }
            intersection = new Point(PointA.X + t * rx, PointA.Y + t * ry);
            return true;
        }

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
