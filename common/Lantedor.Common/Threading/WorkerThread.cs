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

        public void QueueWorkItem(Action action)
        {
            Push(action);
        }

        /// <summary>Queues the last action; once it has run, nothing more is accepted.</summary>
        public void QueueFinalWorkItem(Action action)
        {
            Push(() =>
            {
                action();
                lock (m_actions)
                    m_disposed = true;
            });
        }

        /// <summary>Runs the action on the thread; <see cref="EndWorkItem"/> waits for it and throws its exception.</summary>
        public IAsyncResult BeginWorkItem(Action action, AsyncCallback callback, object state)
        {
            var result = new AsyncResult(callback, state);
            Push(() =>
            {
                try
                {
                    action();
                    result.Complete((object)null);
                }
                catch (Exception e)
                {
                    result.Complete(e);
                }
            });
            return result;
        }

        public void EndWorkItem(IAsyncResult asyncResult)
        {
            ((AsyncResult)asyncResult).EndInvoke();
        }

        /// <summary><c>await worker</c> goes on on the worker's thread (at once when already on it).</summary>
        public WorkerThreadAwaiter GetAwaiter()
        {
            return new WorkerThreadAwaiter(this);
        }

        public struct WorkerThreadAwaiter : System.Runtime.CompilerServices.INotifyCompletion
        {
            private readonly WorkerThread m_worker;

            internal WorkerThreadAwaiter(WorkerThread worker)
            {
                m_worker = worker;
            }

            public bool IsCompleted => Thread.CurrentThread == m_worker.m_thread;

            public void OnCompleted(Action continuation) => m_worker.Push(continuation);

            public void GetResult()
            {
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
