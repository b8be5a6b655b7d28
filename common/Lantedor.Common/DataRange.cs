// Written from its callers in 046 (report time ranges).
using System;

namespace Lantedor
{
    /// <summary>A range from <see cref="LowerBound"/> to <see cref="UpperBound"/>; unset while both stand at the type's default.</summary>
    [Serializable]
    public class DataRange<T> where T : IComparable<T>
    {
        public DataRange()
        {
        }

        public DataRange(T lowerBound, T upperBound)
        {
            LowerBound = lowerBound;
            UpperBound = upperBound;
        }

        /// <summary>A range whose bounds each hold their value (Inclusive) or not.</summary>
        public DataRange(T lowerBound, FieldRangeType lowerType, T upperBound, FieldRangeType upperType)
            : this(lowerBound, upperBound)
        {
            LowerType = lowerType;
            UpperType = upperType;
        }

        public DataRange(T lowerBound, bool lowerInclusive, T upperBound, bool upperInclusive)
            : this(lowerBound, lowerInclusive ? FieldRangeType.Inclusive : FieldRangeType.Exclusive,
                   upperBound, upperInclusive ? FieldRangeType.Inclusive : FieldRangeType.Exclusive)
        {
        }

        public FieldRangeType LowerType { get; set; }

        public FieldRangeType UpperType { get; set; }

        public T LowerBound { get; set; }

        public T UpperBound { get; set; }

        public bool IsSet => !Equals(LowerBound, default(T)) || !Equals(UpperBound, default(T));
    }
}
