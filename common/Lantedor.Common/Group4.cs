/*
 * The four-item form of the Group key: two groups are equal only when all four items match by
 * their types' default comparers, and the hash folds the items left to right, multiplying by 31
 * before adding each next one.
 */
using System;
using System.Collections.Generic;

namespace Lantedor
{
    /// <summary>Four values grouped into one key, equal when all their values are.</summary>
    public class Group<T1, T2, T3, T4> : IEquatable<Group<T1, T2, T3, T4>>
    {
        public Group(T1 item1, T2 item2, T3 item3, T4 item4)
        {
            Item1 = item1;
            Item2 = item2;
            Item3 = item3;
            Item4 = item4;
        }

        public T1 Item1 { get; private set; }
        public T2 Item2 { get; private set; }
        public T3 Item3 { get; private set; }
        public T4 Item4 { get; private set; }

        public bool Equals(Group<T1, T2, T3, T4> other)
        {
            return other != null && EqualityComparer<T1>.Default.Equals(Item1, other.Item1) && EqualityComparer<T2>.Default.Equals(Item2, other.Item2)
                && EqualityComparer<T3>.Default.Equals(Item3, other.Item3) && EqualityComparer<T4>.Default.Equals(Item4, other.Item4);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Group<T1, T2, T3, T4>);
        }

        public override int GetHashCode()
        {
            // E.g. (1, 2, 3, 4): start at 1, then 1 * 31 + 2 = 33, then 33 * 31 + 3 = 1026, then
            // 1026 * 31 + 4 = 31810.
            int hash = EqualityComparer<T1>.Default.GetHashCode(Item1);
            hash = hash * 31 + EqualityComparer<T2>.Default.GetHashCode(Item2);
            hash = hash * 31 + EqualityComparer<T3>.Default.GetHashCode(Item3);
            return hash * 31 + EqualityComparer<T4>.Default.GetHashCode(Item4);
        }

        public override string ToString()
        {
            return "(" + Item1 + ", " + Item2 + ", " + Item3 + ", " + Item4 + ")";
        }
    }
}
