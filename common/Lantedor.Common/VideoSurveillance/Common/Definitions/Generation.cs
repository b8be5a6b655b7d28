using System;

namespace Lantedor.VideoSurveillance.Common.Definitions
{
    /// <summary>
    /// The number a client gives each seek or speed change of a stream, carried by the frames the
    /// change produces so that frames of an older request can be told apart. Serialized as its
    /// number: 0 is none (never a valid request) and -1 is the live stream.
    /// </summary>
    public sealed class Generation : IEquatable<Generation>
    {
        public static readonly Generation None = new Generation(0);
        public static readonly Generation Live = new Generation(-1);

        private readonly int m_value;

        private Generation(int value)
        {
            m_value = value;
        }

        public static Generation Deserialize(int value)
        {
            return value == 0 ? None : value == -1 ? Live : new Generation(value);
        }

        public int Serialize() => m_value;

        public bool Equals(Generation other) => !ReferenceEquals(other, null) && other.m_value == m_value;

        public override bool Equals(object obj) => Equals(obj as Generation);

        public override int GetHashCode() => m_value;

        public static bool operator ==(Generation left, Generation right) => ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);

        public static bool operator !=(Generation left, Generation right) => !(left == right);

        public override string ToString() => this == Live ? "Live" : m_value.ToString();
    }
}
