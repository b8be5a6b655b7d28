// Written from its callers: 040's area presence report (one presence entry per cardholder, found by guid).
using System.Collections.Generic;

namespace Lantedor.Collections.Generic
{
    /// <summary>A typed hash table: values found by key.</summary>
    public class HashTable<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
