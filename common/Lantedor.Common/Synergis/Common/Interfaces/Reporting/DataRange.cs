// Written from its callers in 049 (date criteria of the search and report filters).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Reporting
{
    /// <summary>A range of values from <see cref="Start"/> to <see cref="End"/>, both included.</summary>
    public class DataRange<T> where T : IComparable<T>
    {
        public DataRange(T start, T end)
        {
            Start = start;
            End = end;
        }

        public T Start { get; private set; }

        public T End { get; private set; }
    }
}
