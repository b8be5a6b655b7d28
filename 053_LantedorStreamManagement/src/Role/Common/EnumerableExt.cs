using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.StreamManagement.Role.Common
{
    public static class EnumerableExt
    {
        /// <summary>
        /// Duplicates collapse under the default equality comparer.
        /// </summary>
        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source)
        {
            return new HashSet<T>(source);
        }

        public static HashSet<TDest> ToHashSet<TSource, TDest>(this IEnumerable<TSource> source, Func<TSource, TDest> idSelector)
        {
            return new HashSet<TDest>(source.Select(idSelector));
        }

        /// <summary>
        /// For a non-empty source the sequence never ends, so callers must bound it, e.g. with Take. The source is
        /// enumerated anew on each pass.
        /// </summary>
        public static IEnumerable<T> Loop<T>(this IEnumerable<T> source)
        {
            while (true)
            {
                bool any = false;
                IEnumerator<T> sourceEnumerator = source.GetEnumerator();
                while (sourceEnumerator.MoveNext())
                {
                    any = true;
                    yield return sourceEnumerator.Current;
                }
                if (!any)
                {
                    yield break;
                }
            }
        }
    }
}
