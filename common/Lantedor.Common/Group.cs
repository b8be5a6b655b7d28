/*
 * A two-item key with value equality: Equals compares each item with its type's default comparer,
 * so null items are allowed and match only null, and GetHashCode folds the two hashes as h1 * 31 +
 * h2.
 */
using System;
using System.Collections.Generic;

namespace Lantedor
{
    /// <summary>Two values grouped into one key, equal when both values are.</summary>
    public class Group<T1, T2> : IEquatable<Group<T1, T2>>
    {
        public Group(T1 item1, T2 item2)
        {
            Item1 = item1;
            Item2 = item2;
        }

        public T1 Item1 { get; private set; }
        public T2 Item2 { get; private set; }

        public bool Equals(Group<T1, T2> other)
        {
            return other != null && EqualityComparer<T1>.Default.Equals(Item1, other.Item1) && EqualityComparer<T2>.Default.Equals(Item2, other.Item2);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Group<T1, T2>);
        }

        public override int GetHashCode()
        {
            // E.g. (1, 2) gives 1 * 31 + 2 = 33, and (0, 33) also gives 33, so such a collision is
            // settled by Equals.
            return EqualityComparer<T1>.Default.GetHashCode(Item1) * 31 + EqualityComparer<T2>.Default.GetHashCode(Item2);
        }

        public override string ToString()
        {
            return "(" + Item1 + ", " + Item2 + ")";
        }
    }
}
