/*
 * Mutable record of one time span from a source, with data type, frame rate, input id and
 * protection flag. Ordering uses Start alone, while equality and hashing use Start and End
 * together, ignoring every other property.
 */
using System;

namespace GarvoNo
{
    sealed class Sequence : ISequence, IComparable<ISequence>, IEquatable<ISequence>
    {
        public string DataType { get; set; }
        public DateTime End { get; set; }
        public int Fps { get; set; }

        public int InputId { get; set; }

        public bool IsProtected { get; set; }

        public string SourceName { get; set; }

        public DateTime Start { get; set;  }

        public Sequence()
        {
        }

        /// <summary>
        /// Copies all seven properties. A null toCopy throws NullReferenceException.
        /// </summary>
        internal Sequence(ISequence toCopy)
        {
            this.DataType = toCopy.DataType;
            this.End = toCopy.End;
            this.Fps = toCopy.Fps;
            this.InputId = toCopy.InputId;
            this.IsProtected = toCopy.IsProtected;
            this.SourceName = toCopy.SourceName;
            this.Start = toCopy.Start;
        }

        /// <summary>
        /// Two sequences with the same Start but different End compare as 0 yet are not Equal.
        /// </summary>
        public int CompareTo(ISequence other)
        {
            return this.Start.CompareTo(other.Start);
        }

        public bool Equals(ISequence other)
        {
            if (other == null)
            {
                return false;
            }
            // SourceName, InputId and the other fields are ignored, so identical spans from
            // different inputs count as equal.
            return (this.Start == other.Start && this.End == other.End);
        }

        public override bool Equals(Object obj)
        {
            if (obj is ISequence other)
            {
                return Equals(other);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Uses the same two fields as Equals, keeping hashing consistent. When Start equals
            // End, the XOR is 0.
            return this.Start.GetHashCode() ^ this.End.GetHashCode();
        }


        public override string ToString()
        {
            // The "g" format uses the current culture's short date and short time, so seconds are
            // omitted.
            return string.Format("{0}: {1} ==> {2}", this.SourceName, Start.ToString("g"), End.ToString("g"));
        }
    }
}
