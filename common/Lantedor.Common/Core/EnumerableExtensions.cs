// Written from its callers in 049 (EntityBrowserLoggedOnUsersView walks sets with ForEach).
using System;
using System.Collections.Generic;

namespace Lantedor
{
    /// <summary>
    /// Helpers on sequences.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Calls the action on each element, in order. A List keeps its own ForEach.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            foreach (T item in source)
            {
                action(item);
            }
        }
    }
}
