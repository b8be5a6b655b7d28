// Written from its callers (047's map items, clustering, smart-click): a geographic point (null where the code has none yet). Built into
// 047: a Lantedor.Geometry namespace in the shared assemblies would hide WPF's Geometry from Lantedor.* code.
using System;
using System.Globalization;

namespace Lantedor.Geometry
{
    public class Coordinate : IEquatable<Coordinate>
    {
        public static readonly Coordinate Empty = new Coordinate();

        public Coordinate()
        {
        }

        public Coordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public bool Equals(Coordinate other)
        {
            return !ReferenceEquals(other, null) && Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Coordinate);
        }

        public override int GetHashCode()
        {
            return Latitude.GetHashCode() ^ (Longitude.GetHashCode() * 397);
        }

        public static bool operator ==(Coordinate a, Coordinate b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(Coordinate a, Coordinate b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", Latitude, Longitude);
        }
    }
}
