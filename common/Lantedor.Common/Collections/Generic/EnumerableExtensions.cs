// Written from its callers in 051: the element with the largest key, and a sequence cut into batches.
using System;
using System.Collections.Generic;

namespace Lantedor.Collections.Generic
{
    public static class EnumerableExtensions
    {
        /// <summary>The first element whose key is the largest; throws on an empty sequence.</summary>
        public static T MaxBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> selector)
        {
            var comparer = Comparer<TKey>.Default;
            using (var e = source.GetEnumerator())
            {
                if (!e.MoveNext())
                    throw new InvalidOperationException("Sequence contains no elements");
                var max = e.Current;
                var maxKey = selector(max);
                while (e.MoveNext())
                {
                    var key = selector(e.Current);
                    if (comparer.Compare(key, maxKey) > 0)
                    {
                        max = e.Current;
                        maxKey = key;
                    }
                }
                return max;
            }
        }

        /// <summary>The sequence in lists of at most <paramref name="size"/> elements, in order.</summary>
        public static IEnumerable<List<T>> Batch<T>(this IEnumerable<T> source, int size)
        {
            var batch = new List<T>(size);
            foreach (var item in source)
            {
                batch.Add(item);
                if (batch.Count == size)
                {
                    yield return batch;
                    batch = new List<T>(size);
                }
            }
            if (batch.Count > 0)
                yield return batch;
        }
    }
}
