/*
 * An immutable picture size with value equality on width and height; Zero is 0x0.
 */
using System;

namespace Lantedor.VideoSurveillance.Common
{
    /// <summary>The size of a picture in pixels.</summary>
    public struct Resolution : IEquatable<Resolution>
    {
        public static readonly Resolution Zero = new Resolution(0, 0);

        public Resolution(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public bool Equals(Resolution other) => Width == other.Width && Height == other.Height;

        public override bool Equals(object obj) => obj is Resolution other && Equals(other);

        /// <summary>
        /// Multiplying before the XOR keeps swapped sizes apart: 2x3 hashes to 793, while 3x2
        /// hashes to 1189.
        /// </summary>
        public override int GetHashCode() => Width * 397 ^ Height;

        public static bool operator ==(Resolution left, Resolution right) => left.Equals(right);

        public static bool operator !=(Resolution left, Resolution right) => !left.Equals(right);

        /// <summary>
        /// For example, 1920 by 1080 prints as "1920x1080".
        /// </summary>
        public override string ToString() => Width + "x" + Height;
    }
}
