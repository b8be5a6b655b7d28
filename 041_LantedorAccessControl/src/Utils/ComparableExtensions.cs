/*
 * Hashing and comparison helpers that treat null as a value: null hashes to 0, and two null
 * sequences compare equal. Sequence hashes fold element hashes left to right as sum*397 XOR next.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.AccessControl.Utils
{
    public static class ComparableExtensions
    {
        public static int NullSafeGetHashCode(this object obj)
        {
            if (obj == null)
            {
                return 0;
            }
            else
            {
                return obj.GetHashCode();
            }
        }

        /// <summary>
        /// Example: element hashes 1 and 2 give (0*397^1)*397^2 = 397^2 = 399. Each element is
        /// dereferenced, so none may be null. Instance GetHashCode() wins over this extension, so
        /// it is reached with explicit type arguments or a static call.
        /// </summary>
        public static int GetHashCode<T>(this IEnumerable<T> enumerable)
        {
            if (enumerable == null)
            {
                return 0;
            }
            var sum = 0;
            foreach (var elem in enumerable)
            {
                sum = (sum * 397) ^ elem.GetHashCode();
            }
            return sum;
        }

        public static int GetHashCode<T1, T2>(this Tuple<T1, T2> tuple)
        {
            if (tuple == null)
            {
                return 0;
            }

            // Multiplication binds tighter than XOR, so this is Item1's hash * 397 ^ Item2's hash,
            // the same as hashing the two items as a sequence.
            return (0 * 397 ^ tuple.Item1.GetHashCode()) * 397 ^ tuple.Item2.GetHashCode();
        }

        public static int GetHashCode<T1, T2>(this IEnumerable<Tuple<T1, T2>> tuples)
        {
            if (tuples == null)
            {
                return 0;
            }
            int sum = 0;
            foreach (var tuple in tuples)
            {
                sum = (sum * 397) ^ GetHashCode<T1, T2>(tuple);
            }
            return sum;
        }

        public static bool NullSafeSequenceEquals<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            if (first == null && second == null)
            {
                return true;
            }
            else if (first == null)
            {
                return false;
            }
            else if (second == null)
            {
                return false;
            }
            else if (ReferenceEquals(first, second))
            {
                // Same reference is equal without enumerating; otherwise elements are compared in
                // order with default equality.
                return true;
            }
            else
            {
                return first.SequenceEqual(second);
            }
        }
    }
}
