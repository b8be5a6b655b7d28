// Written from its callers in 048 (Tile) and 054: counts the live instances of the types that register.
using System;
using System.Collections.Generic;

namespace Lantedor.Diagnostics
{
    /// <summary>Counts live instances by type, to find leaks.</summary>
    public static class MemoryProfiler
    {
        private static readonly Dictionary<Type, int> s_counts = new Dictionary<Type, int>();

        public static void AddInstance(object instance)
        {
            lock (s_counts)
            {
                int count;
                s_counts.TryGetValue(instance.GetType(), out count);
                s_counts[instance.GetType()] = count + 1;
            }
        }

        public static void RemoveInstance(object instance)
        {
            lock (s_counts)
            {
                int count;
                if (s_counts.TryGetValue(instance.GetType(), out count))
                    s_counts[instance.GetType()] = count - 1;
            }
        }

    }
}
