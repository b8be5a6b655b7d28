// Written from its caller in 054 (the thumbnail service queues its retrievals and cache work to one thread): a named
// background thread that hands the messages queued since its last turn, together and in order, to its handler.
using System;
using System.Collections;
using System.Threading;

namespace Lantedor.Synergis.Common.Configuration
{
    public class TQueueMsgThread : IDisposable
    {
        private readonly object m_lock = new object();
        private readonly Queue m_pending = new Queue();
        private readonly Action<Queue, object> m_handler;
        private readonly object m_state;
        private readonly Thread m_thread;
        private bool m_isStopping;

        /// <param name="name">The thread's name.</param>
        /// <param name="handler">Called on the thread with the messages queued (and the state).</param>
        /// <param name="state">Handed to the handler with each batch.</param>
        public TQueueMsgThread(string name, Action<Queue, object> handler, object state)
        {
            m_handler = handler;
            m_state = state;
            m_thread = new Thread(Run) { Name = name, IsBackground = true };
            m_thread.Start();
        }

        /// <summary>Queues a message for the thread; ignored once the thread is stopping.</summary>
        public void QueueMessage(object message)
        {
            lock (m_lock)
            {
                if (m_isStopping)
                    return;
                m_pending.Enqueue(message);
                Monitor.Pulse(m_lock);
            }
        }

        public void Dispose()
        {
            Dispose(Timeout.Infinite);
        }

        /// <summary>Stops the thread once the messages queued are handled; false when it did not end within the timeout (ms).</summary>
        public bool Dispose(int timeout)
        {
            lock (m_lock)
            {
                m_isStopping = true;
                Monitor.Pulse(m_lock);
            }
            return Thread.CurrentThread == m_thread || m_thread.Join(timeout);
        }

        private void Run()
        {
            while (true)
            {
                Queue batch;
                lock (m_lock)
                {
                    while (m_pending.Count == 0 && !m_isStopping)
                        Monitor.Wait(m_lock);
                    if (m_pending.Count == 0)
                        return;
                    batch = new Queue(m_pending);
                    m_pending.Clear();
                }
                m_handler(batch, m_state);
            }
        }
    }
}
