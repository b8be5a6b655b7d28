using System;
using System.Collections.Generic;
using System.Threading;

namespace UnitDriverBase
{
    /// <summary>
    /// Linked thread-safe dictionaries.
    /// This implementation assumes that the parameter dictionaries are thread-safe.
    /// </summary>
    /// <typeparam name="TKey">Key type.</typeparam>
    /// <typeparam name="TValue">Value type.</typeparam>
    /// <typeparam name="TLinkedKey">Linked dictionary contains keys of this type.</typeparam>
    [Serializable]
    public class LinkedDictionaries<TKey, TValue, TLinkedKey> : IDictionary<TKey, TValue>, IThreadSafeDictionary<TKey, TValue>
    {
        #region Nested Class

        /// <summary>
        /// Delegate type to do a linked key conversion
        /// </summary>
        /// <param name="mainKey">The main key.</param>
        /// <param name="valueForKey">The value associated to key.</param>
        public delegate TLinkedKey KeyConversionDelegate(TKey mainKey, TValue valueForKey);

        #endregion

        /// <summary>
        /// These maps can be shared with other instances, so every access goes through the lock
        /// passed in.
        /// </summary>
        private IDictionary<TKey, TValue> m_dict;
        private IDictionary<TLinkedKey, TValue> m_dictLinked;
        private KeyConversionDelegate m_convertKey;

        [NonSerialized] internal ReaderWriterLockSlim m_dictionaryLock;

        public LinkedDictionaries(IDictionary<TKey, TValue> mainDictionary,
                                  IDictionary<TLinkedKey, TValue> linkedDictionary,
                                  ReaderWriterLockSlim dictionaryLock,
                                  KeyConversionDelegate convertKey)
        {
            m_dict = mainDictionary;
            m_dictLinked = linkedDictionary;
            m_dictionaryLock = dictionaryLock;
            m_convertKey = convertKey;
        }

        #region IDictionary<TKey,TValue> Members

        /// <summary>
        /// Adds an item with a pair key/value
        /// </summary>
        public virtual void Add(TKey key, TValue value)
        {
            using (new WriteLock(m_dictionaryLock))
            {
                m_dict.Add(key, value);

                //add pair to linked dictionary
                if (null != m_convertKey)
                {
                    m_dictLinked.Add(m_convertKey(key, value), value);
                }
            }
        }

        /// <summary>
        /// Adds an item with a pair key/value
        /// </summary>
        public virtual void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        /// <summary>
        /// Removes an item by key
        /// </summary>
        public virtual bool Remove(TKey key)
        {
            using (new WriteLock(m_dictionaryLock))
            {
                return RemoveWithConversion(key);
            }
        }

        public virtual bool ContainsKey(TKey key)
        {
            using (new ReadOnlyLock(m_dictionaryLock))
            {
                return m_dict.ContainsKey(key);
            }
        }

        // disable warning about Obsolete.
#pragma warning disable 618
        /// <remarks>
        /// This method must return a dictionary snapshot or its reference would be used outside the lock.
        /// Will create a copy of keys in a separate collection.
        /// </remarks>

        public virtual ICollection<TKey> Keys
        {
            get
            {
                using (new ReadOnlyLock(m_dictionaryLock))
                {
                    // This returns a copy so callers can walk the keys after the lock is released.
                    return new List<TKey>(m_dict.Keys);
                }
            }
        }

        /// <remarks>
        /// This method must return a dictionary snapshot or its reference would be used outside the lock.
        /// Will create a copy of values in a separate collection.
        /// </remarks>
        public virtual ICollection<TValue> Values
        {
            get
            {
                using (new ReadOnlyLock(m_dictionaryLock))
                {
                    return new List<TValue>(m_dict.Values);
                }
            }
        }
        #pragma warning restore 618

        public bool TryGetValue(TKey key, out TValue value)
        {
            using (new ReadOnlyLock(m_dictionaryLock))
            {
                return m_dict.TryGetValue(key, out value);
            }
        }

        public TValue this[TKey key]
        {
            get
            {
                using (new ReadOnlyLock(m_dictionaryLock))
                {
                    return m_dict[key];
                }
            }
            set
            {
                using (new WriteLock(m_dictionaryLock))
                {
                    TValue oldValue;
                    if (null != m_convertKey && m_dict.TryGetValue(key, out oldValue))
                    {
                        m_dictLinked.Remove(m_convertKey(key, oldValue));
                    }
                    m_dict[key] = value;

                    //add pair to linked dictionary
                    if (null != m_convertKey)
                    {
                        // When a key is overwritten, the linked entry made from its old value is
                        // removed above, before the new converted key is written.
                        m_dictLinked[m_convertKey(key, value)] = value;
                    }
                }
            }
        }

        #endregion

        #region ICollection<KeyValuePair<TKey,TValue>> Members

        public void Clear()
        {
            using (new WriteLock(m_dictionaryLock))
            {
                m_dict.Clear();

                // clear the linked dictionary
                m_dictLinked.Clear();

            }
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            using (new ReadOnlyLock(m_dictionaryLock))
            {
                return m_dict.Contains(item);
            }
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            using (new ReadOnlyLock(m_dictionaryLock))
            {
                m_dict.CopyTo(array, arrayIndex);
            }
        }

        public int Count
        {
            get
            {
                using (new ReadOnlyLock(m_dictionaryLock))
                {
                    return m_dict.Count;
                }
            }
        }

        public bool IsReadOnly
        {
            get
            {
                using (new ReadOnlyLock(m_dictionaryLock))
                {
                    return m_dict.IsReadOnly;
                }
            }
        }


        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            return Remove(item.Key);
        }
        #endregion

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members

        //Threadsafe enumeration isn't possible outside of the lock, 
        //need a different implementation of enumerator - foreach over Keys instead and lock internally
        public System.Collections.Generic.IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Any foreach over this object throws, so walk Keys or Values instead.
            throw new NotSupportedException("Cannot enumerate a threadsafe dictionary.  Instead, enumerate the keys or values collection");
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            throw new NotSupportedException("Cannot enumerate a threadsafe dictionary.  Instead, enumerate the keys or values collection");
        }

        #endregion

        public void MergeSafe(TKey key, TValue newValue)
        {
            using (new WriteLock(m_dictionaryLock))
            {
                // The old pair is dropped before the new value goes in, so the converted key is
                // worked out again from the new value.
                RemoveWithConversion(key);
                m_dict.Add(key, newValue);

                //add pair to linked dictionary
                if(null != m_convertKey) m_dictLinked.Add(m_convertKey(key, newValue), newValue);
            }
        }

        public void RemoveSafe(TKey key)
        {
            using (new ReadLock(m_dictionaryLock))
            {
                if (m_dict.ContainsKey(key))
                {
                    using (new WriteLock(m_dictionaryLock))
                    {
                        RemoveWithConversion(key);
                    }
                }
            }
        }

        private bool RemoveWithConversion(TKey key)
        {
            bool result = false;
            TValue value;

            if (m_dict.TryGetValue(key, out value))
            {
                result = m_dict.Remove(key);
                if (m_convertKey != null)
                {
                    // The linked key is made from the stored value, so conversion has to use the
                    // value as it was at insertion time.
                    m_dictLinked.Remove(m_convertKey(key, value));
                }
            }
            return result;
        }
    }
}
