using System.Collections.Generic;

namespace UnitDriverBase.Helpers
{
    /// <summary>
    /// Useful Methods to simplify Dictionnary usage
    /// </summary>
    public static class ContainerExtension
    {
        /// <summary>
        /// Update a dictionnary.
        ///  If the Key exist the Dictionnary[Key] will be the new Value,
        ///  else the Dictionnary will receive a new Key,Value Entry
        /// </summary>
        public static void UpdateOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue val)
        {
            // Same result as the indexer setter; Add alone would throw on an existing key.
            if (dict.ContainsKey(key))
            {
                dict[key] = val;
            }
            else
            {
                dict.Add(key, val);
            }
        }
    }

}
