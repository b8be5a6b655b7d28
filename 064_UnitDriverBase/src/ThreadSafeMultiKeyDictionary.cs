using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;

namespace UnitDriverBase
{
    /// <summary>
    /// A thread-safe multikey dictionary meant to search a dictionary by a main key or an alternate key.
    /// </summary>
    [Serializable]
    public class ThreadSafeMultiKeyDictionary<TKeyMain, TKeyAlternate, TValue>
    {
        /// <summary>
        /// Both maps share the same value objects. The LinkedDictionaries views below wrap these
        /// same instances, so writes made through Main or Alternate land here too.
        /// </summary>
        IDictionary<TKeyMain, TValue> m_dictMain;
        IDictionary<TKeyAlternate, TValue> m_dictAlternate;

        readonly LinkedDictionaries<TKeyMain, TValue, TKeyAlternate> m_main;
        readonly LinkedDictionaries<TKeyAlternate, TValue, TKeyMain> m_alternate;

        [NonSerialized]
        ReaderWriterLockSlim m_dictionaryLock = Locks.GetLockInstance(LockRecursionPolicy.NoRecursion);

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // A new shared lock, handed to both views as the constructor does.
            m_dictionaryLock = Locks.GetLockInstance(LockRecursionPolicy.NoRecursion);
            m_main.m_dictionaryLock = m_dictionaryLock;
            m_alternate.m_dictionaryLock = m_dictionaryLock;
        }

        /// <summary>
        /// Multi key dictionary instance.
        /// </summary>
        /// <param name="keyToAlternate">Conversion function from main key to alternate key.</param>
        /// <param name="alternateToKey">Conversion function from alternate key to main key.</param>
        /// <param name="comparer">Main key comparer.</param>
        /// <param name="alternateComparer">Alternate key comparer.</param>
        public ThreadSafeMultiKeyDictionary(
            LinkedDictionaries<TKeyMain, TValue, TKeyAlternate>.KeyConversionDelegate keyToAlternate,
            LinkedDictionaries<TKeyAlternate, TValue, TKeyMain>.KeyConversionDelegate alternateToKey,
            IEqualityComparer<TKeyMain> comparer = null, IEqualityComparer<TKeyAlternate> alternateComparer = null)
        {
            if (comparer != null)
                m_dictMain = new Dictionary<TKeyMain, TValue>(comparer);
            else
                m_dictMain = new Dictionary<TKeyMain, TValue>();

            if (alternateComparer != null)
                m_dictAlternate = new Dictionary<TKeyAlternate, TValue>(alternateComparer);
            else
                m_dictAlternate = new Dictionary<TKeyAlternate, TValue>();

            // Both views get the shared lock. Because the lock is non-recursive, the views must
            // never be called while this class already holds it.
            m_main = new LinkedDictionaries<TKeyMain, TValue, TKeyAlternate>(
                m_dictMain, m_dictAlternate, m_dictionaryLock, keyToAlternate);

            m_alternate = new LinkedDictionaries<TKeyAlternate, TValue, TKeyMain>(
                m_dictAlternate, m_dictMain, m_dictionaryLock, alternateToKey);
        }

        /// <summary>
        /// Dictionary of main keys.
        /// </summary>
        public LinkedDictionaries<TKeyMain, TValue, TKeyAlternate> Main
        {
            get { return m_main; }
        }

        /// <summary>
        /// Dictionary of alternate keys.
        /// </summary>
        public LinkedDictionaries<TKeyAlternate, TValue, TKeyMain> Alternate
        {
            get { return m_alternate; }
        }

        /// <summary>
        /// Add to dictionaries.
        /// </summary>
        /// <param name="mainKey">Main key.</param>
        /// <param name="alternateKey">Alternate key.</param>
        /// <param name="value">Value.</param>
        public void Add(TKeyMain mainKey, TKeyAlternate alternateKey, TValue value)
        {
            // A duplicate alternate key throws after the main entry is taken back out, keeping the
            // two maps in step.
            using (new WriteLock(m_dictionaryLock))
            {
                m_dictMain.Add(mainKey, value);
                try
                {
                    m_dictAlternate.Add(alternateKey, value);
                }
                catch
                {
                    m_dictMain.Remove(mainKey);
                    throw;
                }
            }
        }

        /// <summary>
        /// Removes from dictionaries
        /// </summary>
        /// <param name="mainKey">Main key.</param>
        /// <param name="alternateKey">Alternate key.</param>
        /// <returns>True, if success</returns>
        public bool Remove(TKeyMain mainKey, TKeyAlternate alternateKey)
        {
            bool result = false;
            using (new WriteLock(m_dictionaryLock))
            {
                // Both removals always run. The result is true only when both keys were found.
                result = m_dictMain.Remove(mainKey);
                result &= m_dictAlternate.Remove(alternateKey);
            }
            return result;
        }

    }
}
