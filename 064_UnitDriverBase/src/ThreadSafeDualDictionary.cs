using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;

namespace UnitDriverBase
{
    /// <summary>
    /// Represents a collection of key/value pairs that are accessible by the key and value in the collection that is thread safe for read/write.
    /// </summary>
    [Serializable]
    public class ThreadSafeDualDictionary<TKey, UKey>
    {
        /// <summary>
        /// Both maps must always hold the same pairs, one mapped each way. Every write below
        /// changes both inside a single write lock.
        /// </summary>
        readonly Dictionary<TKey, UKey> m_first;
        readonly Dictionary<UKey, TKey> m_second;
        [NonSerialized]
        private ReaderWriterLockSlim dictionaryLock = Locks.GetLockInstance(LockRecursionPolicy.NoRecursion);

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            dictionaryLock = Locks.GetLockInstance(LockRecursionPolicy.NoRecursion);
        }

        #region Construction

        /// <summary>
        /// ThreadSafeDualDictionary constructor
        /// </summary>
        public ThreadSafeDualDictionary(IEqualityComparer<TKey> firstComparer = null, IEqualityComparer<UKey> secondComparer = null)
        {
            m_first = firstComparer == null ? new Dictionary<TKey, UKey>() : new Dictionary<TKey, UKey>(firstComparer);
            m_second = secondComparer == null ? new Dictionary<UKey, TKey>() : new Dictionary<UKey, TKey>(secondComparer);
        }

        #endregion

        #region Add

        /// <summary>
        /// Add to the dictionary with a first key and a second key
        /// </summary>
        public virtual void Add(TKey firstKey, UKey secondKey)
        {
            // Adding a first key or second key that is already present throws. A throw from the
            // second Add takes the pair back out of the first map.
            using (new WriteLock(dictionaryLock))
            {
                m_first.Add(firstKey, secondKey);
                try
                {
                    m_second.Add(secondKey, firstKey);
                }
                catch
                {
                    m_first.Remove(firstKey);
                    throw;
                }
            }
        }

        /// <summary>
        /// Add to the dictionary with a first key and a second key
        /// </summary>
        public virtual void Add(UKey secondKey, TKey firstKey)
        {
            // This overload lets a caller pass the keys in either order. It cannot be picked when
            // TKey and UKey are the same type, because the two overloads would be ambiguous.
            Add(firstKey, secondKey);
        }

        #endregion

        #region Remove

        /// <summary>
        /// Remove from the first key
        /// </summary>
        public virtual bool Remove(TKey key)
        {
            using (new WriteLock(dictionaryLock))
            {
                bool result = false;
                UKey val;
                // A missing key returns false and changes nothing.
                if (m_first.TryGetValue(key, out val))
                {
                    result = m_first.Remove(key);
                    // The result is true only when both sides were removed.
                    result &= m_second.Remove(val);
                }
                return result;
            }
        }

        /// <summary>
        /// Remove from the second key
        /// </summary>
        public virtual bool Remove(UKey key)
        {
            using (new WriteLock(dictionaryLock))
            {
                bool result = false;
                TKey val;
                if (m_second.TryGetValue(key, out val))
                {
                    result = m_second.Remove(key);
                    result &= m_first.Remove(val);
                }
                return result;
            }
        }

        #endregion

        #region ContainsKey

        /// <summary>
        /// Check if the dictionary contains the first key
        /// </summary>
        public virtual bool ContainsKey(TKey key)
        {
            using (new ReadOnlyLock(dictionaryLock))
            {
                return m_first.ContainsKey(key);
            }
        }

        /// <summary>
        /// Check if the dictionary contains the second key
        /// </summary>
        public virtual bool ContainsKey(UKey key)
        {
            using (new ReadOnlyLock(dictionaryLock))
            {
                return m_second.ContainsKey(key);
            }
        }

        #endregion

        #region TryGetValue

        /// <summary>
        /// Try to get the value on the first key
        /// </summary>
        public virtual bool TryGetValue(TKey key, out UKey otherKey)
        {
            using (new ReadOnlyLock(dictionaryLock))
            {
                return m_first.TryGetValue(key, out otherKey);
            }
        }

        /// <summary>
        /// Try to get the value on the second key
        /// </summary>
        public virtual bool TryGetValue(UKey key, out TKey otherKey)
        {
            using (new ReadOnlyLock(dictionaryLock))
            {
                return m_second.TryGetValue(key, out otherKey);
            }
        }

        #endregion

        #region Default Accessor

        /// <summary>
        /// First key accessor.
        /// </summary>
        public virtual UKey this[TKey key]
        {
            get
            {
                using (new ReadOnlyLock(dictionaryLock))
                {
                    return m_first[key];
                }
            }
            set
            {
                using (new WriteLock(dictionaryLock))
                {
                    // Overwriting an existing first key removes its old second key from the
                    // reverse map.
                    UKey oldValue;
                    if (m_first.TryGetValue(key, out oldValue))
                        m_second.Remove(oldValue);
                    m_first[key] = value;
                    m_second[value] = key;
                }
            }
        }
        /// <summary>
        /// Second key accessor.
        /// </summary>
        public virtual TKey this[UKey key]
        {
            get
            {
                using (new ReadOnlyLock(dictionaryLock))
                {
                    return m_second[key];
                }
            }
            set
            {
                using (new WriteLock(dictionaryLock))
                {
                    // This mirrors the first-key setter, and removes the old first key from the
                    // forward map in the same way.
                    TKey oldValue;
                    if (m_second.TryGetValue(key, out oldValue))
                        m_first.Remove(oldValue);
                    m_first[value] = key;
                    m_second[key] = value;
                }
            }
        }

        #endregion

        #region Clear

        /// <summary>
        /// Clear the dictionary.
        /// </summary>
        public virtual void Clear()
        {
            using (new WriteLock(dictionaryLock))
            {
                m_first.Clear();
                m_second.Clear();
            }
        }

        #endregion

        #region Count

        public virtual int Count
        {
            get 
            {
                using (new ReadOnlyLock(dictionaryLock))
                {
                    // This counts the first map, which matches the second map only while the two
                    // are kept in step.
                    return m_first.Count;
                }
            }
        }

        #endregion
    }
}
