/*
 * Small time and collection helpers: the later or earlier of two DateTimes, a TimeSpan's absolute
 * length, and merging pairs into a sorted dictionary without overwriting.
 */
using System;
using System.Collections.Generic;

namespace Lantedor.Utils
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// A tie returns a; the comparison uses ticks only and ignores DateTimeKind.
        /// </summary>
        public static DateTime Max(DateTime a, DateTime b) { return a >= b ? a : b; }
        public static DateTime Min(DateTime a, DateTime b) { return a <= b ? a : b; }
    }

    public static class TimeSpanExtensions
    {
        public static TimeSpan AbsoluteValue(this TimeSpan span) { return span.Duration(); }
    }

    public static class SortedDictionaryHelper
    {
        /// <summary>Adds the pairs to <paramref name="target"/>, keeping the first value of a key given twice.</summary>
        public static void SafeCopyFrom<TKey, TValue>(SortedDictionary<TKey, TValue> target, IEnumerable<KeyValuePair<TKey, TValue>> source)
        {
            foreach (var pair in source)
            {
                // An existing key, whether it was already in target or came earlier from source,
                // keeps its first value instead of making Add throw.
                if (!target.ContainsKey(pair.Key))
                {
                    target.Add(pair.Key, pair.Value);
                }
            }
        }
    }

}
