/*
 * Adds MergeSafe and RemoveSafe, two keyed operations beyond IDictionary, whose thread safety each
 * implementation provides.
 */
using System.Collections.Generic;

namespace UnitDriverBase
{
    public interface IThreadSafeDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        void MergeSafe(TKey key, TValue newValue);
        void RemoveSafe(TKey key);
    }
}
