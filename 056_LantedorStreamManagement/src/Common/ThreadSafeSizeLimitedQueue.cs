/*
 * Keeps at most a fixed number of items in first-in first-out order and drops the oldest when a
 * new one arrives at capacity. One private lock guards every member. After Dispose the queue is
 * emptied, and later adds and clears are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.StreamManagement.Common
{
    internal sealed class ThreadSafeSizeLimitedQueue<T> : IEnumerable<T>, IDisposable
    {
        #region Public Methods

        public ThreadSafeSizeLimitedQueue(int sizeLimit)
        {
            // A limit below 1 is rejected, so the capacity check in Enqueue always leaves room for
            // at least one item.
            if (sizeLimit < 1)
                throw new ArgumentOutOfRangeException("sizeLimit", "the size limit should be greater than 0");

            m_sizeLimit = sizeLimit;
            m_internalqueue = new Queue<T>(m_sizeLimit);
            m_internalQueueLock = new object();
        }

        public void Dispose()
        {
            lock (m_internalQueueLock)
            {
                m_internalqueue.Clear();
                m_isDiposed = true;
            }
        }

        public void Clear()
        {
            lock (m_internalQueueLock)
            {
                if (m_isDiposed)
                    return;

                m_internalqueue.Clear();
            }
        }

        public void Enqueue(T item)
        {
            lock (m_internalQueueLock)
            {
                if (m_isDiposed)
                {
                    return;
                }

                // At capacity the oldest item goes first. For example, with a limit of 3 holding
                // a, b, c, Enqueue(d) leaves b, c, d. The nested lock is taken again by the same
                // thread, which Monitor allows.
                if (m_internalqueue.Count == m_sizeLimit)
                {
                    lock (m_internalQueueLock)
                    {
                        m_internalqueue.Dequeue();
                    }
                }

                m_internalqueue.Enqueue(item);
            }
        }
        #endregion

        #region Private Members

        private readonly Queue<T> m_internalqueue;
        private readonly object m_internalQueueLock;
        private readonly int m_sizeLimit;
        private bool m_isDiposed;

        #endregion

        public int Count
        {
            get
            {
                lock (m_internalQueueLock)
                {
                    return m_internalqueue.Count;
                }
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            List<T> snapshot;
            lock (m_internalQueueLock)
            {
                // A disposed queue enumerates as empty.
                if (m_isDiposed)
                {
                    yield break;
                }

                // The iteration walks a copy, so callers never enumerate the live queue; the lock
                // is released before the first item is yielded.
                snapshot = m_internalqueue.ToList();
            }

            foreach (var item in snapshot)
            {
                yield return item;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }


    }
}
