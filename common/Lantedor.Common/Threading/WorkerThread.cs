using System;
using System.Collections.Generic;
using System.Threading;

namespace Lantedor.Threading
{
    /// <summary>A background thread of its own that runs the actions pushed to it, one at a time, in order.</summary>
    public sealed class WorkerThread : IDisposable
    {
        private readonly Queue<Action> m_actions = new Queue<Action>();
        private readonly Thread m_thread;
        private bool m_disposed;

        public WorkerThread(string name)
        {
            m_thread = new Thread(Loop) { Name = name, IsBackground = true };
            m_thread.Start();
        }

        public void Push(Action action)
        {
            lock (m_actions)
            {
                if (m_disposed)
                    throw new ObjectDisposedException(m_thread.Name);
                m_actions.Enqueue(action);
                Monitor.Pulse(m_actions);
            }
        }

        /// <summary>Stops the thread once the actions already pushed have run.</summary>
        public void Dispose()
        {
            lock (m_actions)
            {
                m_disposed = true;
                Monitor.Pulse(m_actions);
            }
        }

        private void Loop()
        {
            while (true)
            {
                Action action;
                lock (m_actions)
                {
                    while (m_actions.Count == 0 && !m_disposed)
                        Monitor.Wait(m_actions);
                    if (m_actions.Count == 0)
                        return;
                    action = m_actions.Dequeue();
                }
                action();
            }
        }
    }
}
