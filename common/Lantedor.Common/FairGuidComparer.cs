using System;
using System.Collections.Generic;

namespace Lantedor
{
    /// <summary>Compares GUIDs by value with a hash taken from all sixteen bytes.</summary>
    public sealed class FairGuidComparer : IEqualityComparer<Guid>
    {
        public static readonly FairGuidComparer Default = new FairGuidComparer();

        public bool Equals(Guid x, Guid y)
        {
            return x == y;
        }

        public int GetHashCode(Guid obj)
        {
            var bytes = obj.ToByteArray();
            int hash = 17;
            foreach (var b in bytes)
                hash = hash * 31 + b;
            return hash;
        }
    }
}
