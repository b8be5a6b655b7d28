/*
 * Keeps items in three first-in-first-out queues keyed by QueuePriorities. Dequeue hands out
 * Expedite items before Standard ones and Standard before Low, in insertion order within each
 * priority. A running count tracks the total across all three queues, and every member works under
 * one lock.
 */
namespace Lantedor.Platform.Maps.Tiles
{
    using System.Collections.Generic;

    public class PriorityQueue<T>
    {
        #region Members

        /// <summary>
        /// Static, so one lock is shared by every PriorityQueue with the same T, not just this
        /// instance.
        /// </summary>
        private static readonly object m_sync = new object();

        private Dictionary<QueuePriorities, Queue<T>> m_priorityQueue;

        private int m_queueSize;

        #endregion

        #region Properties

        public int Count
        {
            get
            {
                lock (m_sync)
                {
                    return m_queueSize;
                }
            }
        }

        #endregion

        #region Constructor

        public PriorityQueue()
        {
            m_priorityQueue = new Dictionary<QueuePriorities, Queue<T>>();

            m_priorityQueue.Add(QueuePriorities.Expedite, new Queue<T>());
            m_priorityQueue.Add(QueuePriorities.Standard, new Queue<T>());
            m_priorityQueue.Add(QueuePriorities.Low, new Queue<T>());
        }

        #endregion

        /// <summary>
        /// Returns object, so callers cast back to T. When all three queues are empty, the Low
        /// queue's Dequeue throws InvalidOperationException.
        /// </summary>
        public object Dequeue()
        {
            lock (m_sync)
            {
                if (m_priorityQueue[QueuePriorities.Expedite].Count > 0)
                {
                    m_queueSize--;
                    return m_priorityQueue[QueuePriorities.Expedite].Dequeue();
                }

                if (m_priorityQueue[QueuePriorities.Standard].Count > 0)
                {
                    m_queueSize--;
                    return m_priorityQueue[QueuePriorities.Standard].Dequeue();
                }

                // Reached only once Expedite and Standard are empty; the guard keeps the count
                // from going negative when Low is empty too. IsEmpty takes the lock again, which
                // Monitor allows on the same thread.
                if(!IsEmpty())
                {
                    m_queueSize--;
                }

                return m_priorityQueue[QueuePriorities.Low].Dequeue();
            }
        }

        public void Enqueue(QueuePriorities priority, T item)
        {
            lock (m_sync)
            {
                m_queueSize++;
                // Only the three priorities added in the constructor have queues, so any other
                // value throws KeyNotFoundException.
                m_priorityQueue[priority].Enqueue(item);
            }
        }

        public bool IsEmpty()
        {
            lock (m_sync)
            {
                return m_queueSize == 0;
            }
        }
    }
}
