// The platform's concurrency helpers that only the Media Gateway calls, written from its calls.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Lantedor.Concurrency
{
    /// <summary>
    /// A continuation a callflow yields to wait for a value: <see cref="Callback"/> gives it (or
    /// <see cref="CallbackException"/> set before it, an error); <see cref="Cancel"/> ends the wait empty.
    /// </summary>
    public class Continuation<T> : IContinuation
    {
        private readonly object m_lock = new object();
        private Action m_resume;

        public T Value { get; private set; }
        public bool CallbackCalled { get; private set; }
        public bool IsCancelled { get; private set; }
        public Exception CallbackException { get; set; }

        public void Callback(T value)
        {
            Complete(value, false);
        }

        public void Cancel()
        {
            Complete(default(T), true);
        }

        private void Complete(T value, bool cancelled)
        {
            Action resume;
            lock (m_lock)
            {
                if (CallbackCalled)
                    return;
                Value = value;
                IsCancelled = cancelled;
                CallbackCalled = true;
                resume = m_resume;
                m_resume = null;
            }
            resume?.Invoke();
        }

        void IContinuation.Schedule(Action resume)
        {
            lock (m_lock)
            {
                if (!CallbackCalled)
                {
                    m_resume = resume;
                    return;
                }
            }
            resume();
        }
    }

    /// <summary>A queue whose Dequeue gives a continuation: completed at once when an item waits, else by the next Enqueue.</summary>
    public class CallflowQueue<T>
    {
        private readonly Queue<T> m_items = new Queue<T>();
        private readonly Queue<Continuation<T>> m_waiting = new Queue<Continuation<T>>();

        public int Count
        {
            get { lock (m_items) return m_items.Count; }
        }

        public void Enqueue(T item)
        {
            Continuation<T> waiting = null;
            lock (m_items)
            {
                if (m_waiting.Count > 0)
                    waiting = m_waiting.Dequeue();
                else
                    m_items.Enqueue(item);
            }
            waiting?.Callback(item);
        }

        public Continuation<T> Dequeue()
        {
            var continuation = new Continuation<T>();
            lock (m_items)
            {
                if (m_items.Count == 0)
                {
                    m_waiting.Enqueue(continuation);
                    return continuation;
                }
                continuation.Callback(m_items.Dequeue());
            }
            return continuation;
        }

        /// <summary>Drops the queued items and cancels the waiting continuations.</summary>
        public void ClearAndCancelWaitingContinuations()
        {
            List<Continuation<T>> waiting;
            lock (m_items)
            {
                m_items.Clear();
                waiting = new List<Continuation<T>>(m_waiting);
                m_waiting.Clear();
            }
            waiting.ForEach(w => w.Cancel());
        }
    }
}

namespace Lantedor.Concurrency.Tasks
{
    public sealed class AsyncManualResetEvent : IDisposable
    {
        private volatile TaskCompletionSource<bool> m_tcs = new TaskCompletionSource<bool>();

        public AsyncManualResetEvent(bool set)
        {
            if (set)
                m_tcs.TrySetResult(true);
        }

        public void Set() => m_tcs.TrySetResult(true);

        public void Dispose()
        {
        }

        /// <summary>True once set; false when the token is cancelled first.</summary>
        public async Task<bool> WaitAsync(CancellationToken cancellationToken)
        {
            var task = m_tcs.Task;
            if (task.IsCompleted)
                return true;
            var cancelled = new TaskCompletionSource<bool>();
            using (cancellationToken.Register(() => cancelled.TrySetResult(false)))
                return await await Task.WhenAny(task, cancelled.Task).ConfigureAwait(false);
        }
    }

    /// <summary>A counting semaphore whose slots are taken as disposable holders.</summary>
    public sealed class AsyncSemaphore
    {
        private readonly SemaphoreSlim m_semaphore;

        public AsyncSemaphore(int count)
        {
            m_semaphore = new SemaphoreSlim(count, count);
        }

        public async Task<IDisposable> TakeOneAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            await m_semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
            return new Holder(m_semaphore);
        }

        /// <summary>A slot when one is free at once, else null.</summary>
        public async Task<IDisposable> TryTakeOneAsync()
        {
            return await m_semaphore.WaitAsync(0).ConfigureAwait(false) ? new Holder(m_semaphore) : null;
        }

        private sealed class Holder : IDisposable
        {
            private SemaphoreSlim m_semaphore;

            public Holder(SemaphoreSlim semaphore)
            {
                m_semaphore = semaphore;
            }

            public void Dispose() => Interlocked.Exchange(ref m_semaphore, null)?.Release();
        }
    }
}

namespace Lantedor.Threading
{
    public sealed class ScheduledWorkHandle
    {
        private readonly Timer m_timer;

        internal ScheduledWorkHandle(Action work, int milliseconds)
        {
            m_timer = new Timer(_ => work(), null, milliseconds, Timeout.Infinite);
        }

        public void Cancel() => m_timer.Dispose();
    }

    public static class GlobalWorkScheduler
    {
        /// <summary>Runs the work once on the thread pool after the delay, unless cancelled first.</summary>
        public static ScheduledWorkHandle QueueWorkItem(Action work, int milliseconds) => new ScheduledWorkHandle(work, milliseconds);
    }
}

namespace Lantedor.Utils
{
    /// <summary>Lets through at most one call a period; <c>startAllowed</c> says whether the first call passes.</summary>
    public sealed class Throttler
    {
        private readonly TimeSpan m_period;
        private DateTime m_last;

        public Throttler(TimeSpan period, bool startAllowed)
        {
            m_period = period;
            m_last = startAllowed ? DateTime.MinValue : DateTime.UtcNow;
        }

        public bool IsAllowed()
        {
            lock (this)
            {
                var now = DateTime.UtcNow;
                if (now - m_last < m_period)
                    return false;
                m_last = now;
                return true;
            }
        }
    }
}
