using System;
using System.Collections.Generic;

namespace Lantedor
{
    /// <summary>
    /// Compares GUIDs by value, hashing all sixteen bytes so that GUIDs that differ only in their
    /// last bytes (as sequential ones do) still spread over a dictionary's buckets.
    /// </summary>
    public sealed class FairGuidComparer : IEqualityComparer<Guid>
    {
        public static readonly FairGuidComparer Default = new FairGuidComparer();

        public bool Equals(Guid x, Guid y)
        {
            return x == y;
        }

        public int GetHashCode(Guid obj)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (var b in obj.ToByteArray())
                    hash = (hash ^ b) * 16777619;
                return hash;
            }
        }
    }
}
