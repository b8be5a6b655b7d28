// Written from its callers (047's clustering, map items, views): a geographic box, its top-left the
// north-west corner and its bottom-right the south-east one.
using System;
using Lantedor.Geometry;

namespace Lantedor.Mapping.Interface
{
    public struct LatLngRectangle : IEquatable<LatLngRectangle>
    {
        /// <summary>
        /// Both corners of the default struct are null, so they read as Coordinate.Empty.
        /// </summary>
        public static readonly LatLngRectangle Empty = new LatLngRectangle();

        public LatLngRectangle(Coordinate topLeft, Coordinate bottomRight)
        {
            m_topLeft = topLeft;
            m_bottomRight = bottomRight;
        }

        /// <summary>
        /// Edges are given as north, west, south, east. For example, (46, -74, 45, -73) gives
        /// top-left (46, -74) and bottom-right (45, -73).
        /// </summary>
        public LatLngRectangle(double north, double west, double south, double east)
            : this(new Coordinate(north, west), new Coordinate(south, east))
        {
        }

        private Coordinate m_topLeft;
        private Coordinate m_bottomRight;

        public Coordinate TopLeft
        {
            // Null-coalescing keeps a default-constructed box usable: its corners read as
            // Coordinate.Empty instead of null.
            get { return m_topLeft ?? Coordinate.Empty; }
            set { m_topLeft = value; }
        }

        public Coordinate BottomRight
        {
            get { return m_bottomRight ?? Coordinate.Empty; }
            set { m_bottomRight = value; }
        }

        /// <summary>The span of longitudes.</summary>
        public double Width
        {
            // East minus west; for the box (46, -74, 45, -73) this is -73 - (-74) = 1 degree.
            get { return BottomRight.Longitude - TopLeft.Longitude; }
        }

        /// <summary>The span of latitudes.</summary>
        public double Height
        {
            // North minus south, which is positive while the top-left corner is the northern one:
            // 46 - 45 = 1.
            get { return TopLeft.Latitude - BottomRight.Latitude; }
        }

        public bool Contains(double latitude, double longitude)
        {
            return Contains(new Coordinate(latitude, longitude));
        }

        public static bool operator ==(LatLngRectangle a, LatLngRectangle b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(LatLngRectangle a, LatLngRectangle b)
        {
            return !a.Equals(b);
        }

        public bool Contains(Coordinate coordinate)
        {
            // All four bounds are inclusive, so a point on an edge, such as (45, -73.5) for the
            // box above, counts as inside.
            return coordinate.Latitude <= TopLeft.Latitude && coordinate.Latitude >= BottomRight.Latitude
                && coordinate.Longitude >= TopLeft.Longitude && coordinate.Longitude <= BottomRight.Longitude;
        }

        /// <summary>Whether the two boxes share a point (touching edges count).</summary>
        public bool IntersectWith(LatLngRectangle other)
        {
            // The boxes are apart only when one lies wholly east, west, south or north of the
            // other. Each test compares one box's far edge with the other's near edge.
            return other.TopLeft.Longitude <= BottomRight.Longitude && other.BottomRight.Longitude >= TopLeft.Longitude
                && other.BottomRight.Latitude <= TopLeft.Latitude && other.TopLeft.Latitude >= BottomRight.Latitude;
        }

        public bool Equals(LatLngRectangle other)
        {
            // Equality rests on Coordinate.Equals for both corners, so two default boxes compare
            // equal.
            return TopLeft.Equals(other.TopLeft) && BottomRight.Equals(other.BottomRight);
        }

        public override bool Equals(object obj)
        {
            return obj is LatLngRectangle && Equals((LatLngRectangle)obj);
        }

        public override int GetHashCode()
        {
            // Multiplying by 397 before the XOR keeps a box and its corner-swapped twin from
            // hashing alike.
            return TopLeft.GetHashCode() ^ (BottomRight.GetHashCode() * 397);
        }

        public override string ToString()
        {
            // Prints the top-left corner, a semicolon, then the bottom-right corner, each in
            // Coordinate's own format.
            return TopLeft + ";" + BottomRight;
        }
    }
}
