/*
 * Adds a dictionary lookup that returns the stored value, or the given default (the type's default
 * if omitted) when the key is missing.
 */
using System.Collections.Generic;

namespace Lantedor.IntrusionDetection.Module
{
    static class ExtensionMethods
    {
        public static TVal ValueOrDefault<TKey, TVal>(this IDictionary<TKey, TVal> dict, TKey key, TVal defaultValue = default(TVal))
        {
            TVal result;
            return dict.TryGetValue(key, out result) ? result : defaultValue;
        }
    }
}
