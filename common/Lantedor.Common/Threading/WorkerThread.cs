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

        /// <summary>An action pushed to the thread threw; the thread goes on with the next one.</summary>
        public event EventHandler<ExceptionEventArgs> UnhandledException;

        /// <summary>The actions waiting to run.</summary>
        public int QueueCount
        {
            get { lock (m_actions) return m_actions.Count; }
        }

        /// <summary>Whether the caller runs on this worker thread.</summary>
        public bool IsSameThread
        {
            get { return Thread.CurrentThread == m_thread; }
        }

        public void QueueWorkItem(Action action)
        {
            Push(action);
        }

        public void QueueWorkItem<T>(Action<T> action, T arg)
        {
            Push(() => action(arg));
        }

        public void QueueWorkItem<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            Push(() => action(arg1, arg2));
        }

        /// <summary>Queues the action; <see cref="EndWorkItem"/> waits for it and throws what it threw.</summary>
        public IAsyncResult BeginWorkItem(Action action, AsyncCallback callback = null, object state = null)
        {
            var result = new AsyncResult(callback, state);
            Push(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    result.Complete(ex);
                    return;
                }
                result.Complete(null);
            });
            return result;
        }

        public void EndWorkItem(IAsyncResult asyncResult)
        {
            ((AsyncResult)asyncResult).EndInvoke();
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
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    var handler = UnhandledException;
                    if (handler == null)
                        throw;
                    handler(this, new ExceptionEventArgs(ex));
                }
            }
        }

        /// <summary>The thread that runs the actions.</summary>
        internal Thread Thread
        {
            get { return m_thread; }
        }
    }
}
