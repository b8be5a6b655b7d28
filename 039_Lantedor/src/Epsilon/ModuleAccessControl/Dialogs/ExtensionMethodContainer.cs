/*
 * Adds a RemoveAll to any ICollection that removes each element the predicate matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    public static class ExtensionMethodContainer
    {
        public static void RemoveAll<T>(this ICollection<T> collection, Func<T, bool> predicate)
        {
            for (int i = 0; i < collection.Count; i++)
            {
                T value = collection.ElementAt(i);
                if (predicate(value))
                {
                    collection.Remove(value);
                    // Steps back because removal shifts later elements down, so the element now at
                    // index i is tested next.
                    i--;
                }
            }
        }
    }
}
