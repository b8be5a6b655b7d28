using System;
using System.Collections.Generic;
using System.Threading;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.Threading
{
    /// <summary>
    /// A named pool of a fixed number of threads of its own that run the delegates queued to it, in
    /// queue order. An exception that escapes a delegate is logged and the thread goes on.
    /// </summary>
    public sealed class TLantedorThreadPool : IDisposable
    {
        private static readonly ILogger s_logger = GlobalLogManager.GetClassLogger(typeof(TLantedorThreadPool));
        private readonly Queue<Action> m_queue = new Queue<Action>();
        private readonly string m_name;
        private readonly int m_size;
        private bool m_disposed;

        public TLantedorThreadPool(string name, int size, ThreadPriority priority, bool isBackground)
        {
            m_name = name;
            m_size = size;
            for (int i = 0; i < size; i++)
                new Thread(Loop) { Name = name + "#" + i, Priority = priority, IsBackground = isBackground }.Start();
        }

        public void QueueDelegate(Action action)
        {
            lock (m_queue)
            {
                if (m_disposed)
                    throw new ObjectDisposedException(m_name);
                m_queue.Enqueue(action);
                Monitor.Pulse(m_queue);
            }
        }

        /// <summary>Stops the threads once the delegates already queued have run.</summary>
        public void Dispose()
        {
            lock (m_queue)
            {
                m_disposed = true;
                Monitor.PulseAll(m_queue);
            }
        }

        public override string ToString()
        {
            return string.Format("{0} ({1} threads)", m_name, m_size);
        }

        private void Loop()
        {
            while (true)
            {
                Action action;
                lock (m_queue)
                {
                    while (m_queue.Count == 0 && !m_disposed)
                        Monitor.Wait(m_queue);
                    if (m_queue.Count == 0)
                        return;
                    action = m_queue.Dequeue();
                }
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    s_logger.TraceWarning(ex, "Unhandled exception in thread pool {0}", m_name);
                }
            }
        }
    }
}
