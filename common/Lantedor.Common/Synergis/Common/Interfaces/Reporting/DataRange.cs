// Written from its callers in 049 (date criteria of the search and report filters).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Reporting
{
    /// <summary>A range of values from <see cref="Start"/> to <see cref="End"/>, both included unless the range says otherwise.</summary>
    public class DataRange<T> where T : IComparable<T>
    {
        public DataRange(T start, T end)
        {
            Start = start;
            End = end;
        }

        /// <summary>A range whose bounds each hold their value (Inclusive) or not.</summary>
        public DataRange(T start, Lantedor.FieldRangeType startType, T end, Lantedor.FieldRangeType endType)
            : this(start, end)
        {
            LowerType = startType;
            UpperType = endType;
        }

        public DataRange(T start, bool startInclusive, T end, bool endInclusive)
            : this(start, startInclusive ? Lantedor.FieldRangeType.Inclusive : Lantedor.FieldRangeType.Exclusive,
                   end, endInclusive ? Lantedor.FieldRangeType.Inclusive : Lantedor.FieldRangeType.Exclusive)
        {
        }

        public T Start { get; private set; }

        public T End { get; private set; }

        /// <summary>The start, as bounds are named where the range may leave them out.</summary>
        public T LowerBound { get { return Start; } }

        public T UpperBound { get { return End; } }

        public Lantedor.FieldRangeType LowerType { get; private set; }

        public Lantedor.FieldRangeType UpperType { get; private set; }
    }
}
