// Written from its callers in 051: update a concurrent dictionary's value from the value alone.
using System;
using System.Collections.Concurrent;

namespace Lantedor.Concurrency
{
    public static class ConcurrentDictionaryExtensions
    {
        /// <summary>Adds the value under the key, or replaces the value there by what the update makes of it.</summary>
        public static TValue AddOrUpdate<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, TKey key, TValue addValue, Func<TValue, TValue> update)
        {
            return dictionary.AddOrUpdate(key, addValue, (k, old) => update(old));
        }
    }
}
