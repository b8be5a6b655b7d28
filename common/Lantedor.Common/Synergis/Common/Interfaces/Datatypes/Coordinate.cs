// Written from its callers in 054 (the snapshot's audit metadata carries the camera's location, written as GPS tags
// unless it is the default one). 047 keeps its map coordinate in its own Lantedor.Geometry namespace, which the shared
// assemblies cannot hold (it would hide WPF's Geometry from Lantedor.* code).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Datatypes
{
    /// <summary>A geographic point, in degrees; equal to another of the same latitude and longitude.</summary>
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

        public static bool operator ==(Coordinate left, Coordinate right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(Coordinate left, Coordinate right)
        {
            return !(left == right);
        }
    }
}
