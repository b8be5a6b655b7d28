/*
 * Holds key-to-value entries stamped with a time, plus a sorted index from each timestamp to the
 * keys stamped with it so the earliest entries can be found. Every change returns a new instance
 * built from immutable collections and leaves the old one as it was. SetItem and Remove keep the
 * two maps in step: a key appears only in the set for its current timestamp, and a timestamp whose
 * set empties is dropped from the index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Immutable;
using System.Linq.Expressions;

namespace Lantedor.AccessControl.Utils
{
    public class TimestampedImmutableDictionary<TKey, TValue>
    {
        private ImmutableSortedDictionary<DateTime, ImmutableHashSet<TKey>> m_timestampToKeys { get; }
        private ImmutableDictionary<TKey, Tuple<DateTime, TValue>> m_store { get; }

        public static TimestampedImmutableDictionary<TKey, TValue> Empty = new TimestampedImmutableDictionary<TKey, TValue>(
            ImmutableSortedDictionary<DateTime, ImmutableHashSet<TKey>>.Empty,
            ImmutableDictionary<TKey, Tuple<DateTime, TValue>>.Empty);

        private TimestampedImmutableDictionary(
            ImmutableSortedDictionary<DateTime, ImmutableHashSet<TKey>> timestampToKeys,
            ImmutableDictionary<TKey, Tuple<DateTime, TValue>> store)
        {
            m_timestampToKeys = timestampToKeys;
            m_store = store;
        }

        /// <summary>
        /// With key k alone at t1, SetItem(k, v, t2) drops t1 from the index and maps t2 to a set
        /// holding k; setting k again at the same timestamp removes and re-adds it, leaving the
        /// index unchanged.
        /// </summary>
        public TimestampedImmutableDictionary<TKey, TValue> SetItem(TKey key, TValue value, DateTime timestamp)
        { 
            var newTimestampToKeysMapping = this.m_timestampToKeys;
            var newStore = this.m_store;

            if (this.m_store.TryGetValue(key, out var oldValueTimeStampTuple) &&
                this.m_timestampToKeys.TryGetValue(oldValueTimeStampTuple.Item1, out var oldKeySet))
            {
                var newSet = oldKeySet.Remove(key);
                if (newSet.Count < 1)
                {
                    newTimestampToKeysMapping = newTimestampToKeysMapping.Remove(oldValueTimeStampTuple.Item1);
                }
                else
                {
                    newTimestampToKeysMapping = newTimestampToKeysMapping
                        .SetItem(oldValueTimeStampTuple.Item1, newSet);
                }
            }

            newStore = newStore.SetItem(key, Tuple.Create(timestamp, value));

            if (!newTimestampToKeysMapping.TryGetValue(timestamp, out var timestampKeySet))
            {
                timestampKeySet = ImmutableHashSet<TKey>.Empty;
            }

            timestampKeySet = timestampKeySet.Add(key);
            newTimestampToKeysMapping = newTimestampToKeysMapping.SetItem(timestamp, timestampKeySet);

            return new TimestampedImmutableDictionary<TKey, TValue>(
                newTimestampToKeysMapping,
                newStore);
        }

        /// <summary>
        /// Removing a key that is absent leaves both maps with the same contents.
        /// </summary>
        public TimestampedImmutableDictionary<TKey, TValue> Remove(TKey key)
        {
            var newTimestampToKeysMapping = this.m_timestampToKeys;
            var newStore = this.m_store;

            if (this.m_store.TryGetValue(key, out var oldValueTimeStampTuple) &&
                this.m_timestampToKeys.TryGetValue(oldValueTimeStampTuple.Item1, out var oldKeySet))
            {
                var newSet = oldKeySet.Remove(key);
                if (newSet.Count < 1)
                {
                    newTimestampToKeysMapping = newTimestampToKeysMapping.Remove(oldValueTimeStampTuple.Item1);
                }
                else
                {
                    newTimestampToKeysMapping = newTimestampToKeysMapping
                        .SetItem(oldValueTimeStampTuple.Item1, newSet);
                }
            }

            newStore = newStore.Remove(key);

            return new TimestampedImmutableDictionary<TKey, TValue>(
                newTimestampToKeysMapping,
                newStore);
        }

        public ImmutableDictionary<TKey, Tuple<DateTime, TValue>> Dictionary => m_store;

        /// <summary>
        /// Returns the earliest timestamp and its keys, because the sorted dictionary orders its
        /// keys ascending; on an empty instance First throws InvalidOperationException.
        /// </summary>
        public Tuple<DateTime, ImmutableHashSet<TKey>> Min()
        {
            var smallestTimeStamp = m_timestampToKeys.Keys.First();
            return Tuple.Create(smallestTimeStamp, m_timestampToKeys[smallestTimeStamp]);
        }
    }
}
