/*
 * A generic dictionary whose every access runs under one ReaderWriterLockSlim, so reads run side
 * by side and writes are exclusive. Each member takes the lock itself, does one operation on the
 * inner Dictionary and releases it. Keys, Values and enumeration return lists copied under the
 * lock, so later changes never reach a caller's copy. Helpers such as MergeSafe and the
 * KeyValuePair Add call other public members instead of locking again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnitDriverBase
{
    /// <summary>
    /// A dictionary behind one reader/writer lock. Keys and Values are copies taken under the
    /// lock, so they can be walked while other threads change the dictionary.
    /// </summary>
    public class ThreadSafeDictionary<TKey, TValue> : IThreadSafeDictionary<TKey, TValue>
    {
        /// <summary>
        /// Touched only inside a ReadOnlyLock or WriteLock on m_dictionaryLock.
        /// </summary>
        private readonly Dictionary<TKey, TValue> m_dict;

        public ThreadSafeDictionary() : this(null) { }

        /// <summary>Keys compared by <paramref name="comparer"/> (the default comparer when null).</summary>
        public ThreadSafeDictionary(IEqualityComparer<TKey> comparer)
        {
            // Dictionary treats a null comparer as the default equality comparer for TKey.
            m_dict = new Dictionary<TKey, TValue>(comparer);
        }
        /// <summary>
        /// Requested with NoRecursion, so no member may call another locking member while it holds
        /// this lock. The delegating members call out before they lock anything.
        /// </summary>
        private readonly ReaderWriterLockSlim m_dictionaryLock = Locks.GetLockInstance(LockRecursionPolicy.NoRecursion);

        public TValue this[TKey key]
        {
            // The getter keeps Dictionary's behaviour and throws KeyNotFoundException for a
            // missing key. Use TryGetValue to avoid the exception.
            get { using (new ReadOnlyLock(m_dictionaryLock)) { return m_dict[key]; } }
            set { using (new WriteLock(m_dictionaryLock)) { m_dict[key] = value; } }
        }

        public ICollection<TKey> Keys
        {
            // ToList copies the keys while the read lock is held. The returned list is independent
            // and can be changed or walked freely.
            get { using (new ReadOnlyLock(m_dictionaryLock)) { return m_dict.Keys.ToList(); } }
        }

        public ICollection<TValue> Values
        {
            get { using (new ReadOnlyLock(m_dictionaryLock)) { return m_dict.Values.ToList(); } }
        }

        public int Count
        {
            get { using (new ReadOnlyLock(m_dictionaryLock)) { return m_dict.Count; } }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(TKey key, TValue value)
        {
            // A duplicate key throws ArgumentException from the inner Dictionary, and the
            // dictionary is left unchanged.
            using (new WriteLock(m_dictionaryLock)) { m_dict.Add(key, value); }
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        public void Clear()
        {
            using (new WriteLock(m_dictionaryLock)) { m_dict.Clear(); }
        }

        /// <summary>
        /// Matches only when the key exists and its value equals item.Value under the default
        /// comparer for TValue.
        /// </summary>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            using (new ReadOnlyLock(m_dictionaryLock)) { return ((ICollection<KeyValuePair<TKey, TValue>>)m_dict).Contains(item); }
        }

        public bool ContainsKey(TKey key)
        {
            using (new ReadOnlyLock(m_dictionaryLock)) { return m_dict.ContainsKey(key); }
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            using (new ReadOnlyLock(m_dictionaryLock)) { ((ICollection<KeyValuePair<TKey, TValue>>)m_dict).CopyTo(array, arrayIndex); }
        }

        public bool Remove(TKey key)
        {
            using (new WriteLock(m_dictionaryLock)) { return m_dict.Remove(key); }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes the entry only when both key and value match.
            using (new WriteLock(m_dictionaryLock)) { return ((ICollection<KeyValuePair<TKey, TValue>>)m_dict).Remove(item); }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            using (new ReadOnlyLock(m_dictionaryLock)) { return m_dict.TryGetValue(key, out value); }
        }

        /// <summary>
        /// Inserts the value, or replaces the one the key holds.
        /// </summary>
        public void MergeSafe(TKey key, TValue newValue)
        {
            // Goes through the indexer's setter, so an existing key is overwritten instead of
            // throwing as Add would.
            this[key] = newValue;
        }

        public void RemoveSafe(TKey key)
        {
            // Whether the key was present is thrown away, so a missing key is not an error.
            Remove(key);
        }

        /// <summary>
        /// Walks a copy taken under the lock.
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // The copy is made under the read lock and then walked after the lock is released.
            // Entries added or removed during a foreach are not seen.
            using (new ReadOnlyLock(m_dictionaryLock)) { return m_dict.ToList().GetEnumerator(); }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
