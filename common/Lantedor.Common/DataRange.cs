// Written from its callers in 046 (report time ranges).
using System;

namespace Lantedor
{
    /// <summary>A range from <see cref="LowerBound"/> to <see cref="UpperBound"/>; unset while both stand at the type's default.</summary>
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

        public T LowerBound { get; set; }

        public T UpperBound { get; set; }

        public bool IsSet => !Equals(LowerBound, default(T)) || !Equals(UpperBound, default(T));
    }
}
