using System;
using System.Threading;

namespace Lantedor
{
    /// <summary>
    /// An operation result in the Begin/End pattern: completed once with a value or an error,
    /// which <see cref="EndInvoke"/> returns or rethrows after waiting for completion.
    /// </summary>
    public class AsyncResult<T> : IAsyncResult
    {
        private readonly AsyncCallback m_callback;
        private readonly ManualResetEvent m_completed = new ManualResetEvent(false);
        private int m_isCompleted;
        private T m_result;
        private Exception m_exception;

        public AsyncResult(AsyncCallback callback, object state)
        {
            m_callback = callback;
            AsyncState = state;
        }

        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return m_completed; } }
        public bool CompletedSynchronously { get; private set; }
        public bool IsCompleted { get { return Volatile.Read(ref m_isCompleted) != 0; } }

        public void Complete(T result, bool completedSynchronously = false)
        {
            m_result = result;
            SetCompleted(completedSynchronously);
        }

        public void Complete(Exception exception, bool completedSynchronously = false)
        {
            m_exception = exception;
            SetCompleted(completedSynchronously);
        }

        /// <summary>The value it completed with (the default until then), without waiting or rethrowing.</summary>
        public T Result { get { return m_result; } }

        /// <summary>Waits for completion, then returns the value or rethrows the error.</summary>
        public T EndInvoke()
        {
            if (!IsCompleted) m_completed.WaitOne();
            if (m_exception != null) throw m_exception;
            return m_result;
        }

        private void SetCompleted(bool completedSynchronously)
        {
            if (Interlocked.Exchange(ref m_isCompleted, 1) != 0)
            {
                throw new InvalidOperationException("The operation was already completed.");
            }
            CompletedSynchronously = completedSynchronously;
            m_completed.Set();
            m_callback?.Invoke(this);
        }

        /// <summary>Completes with the value (054 completes at once with null: no value, no error).</summary>
        public void Complete(T result)
        {
            Complete(result, false);
        }
    }

    /// <summary>
    /// An operation result in the Begin/End pattern that carries no value: completed once, with
    /// null on success or with the error.
    /// </summary>
    public class AsyncResult : AsyncResult<object>
    {
        public AsyncResult()
            : base(null, null)
        {
        }

        public AsyncResult(AsyncCallback callback, object state)
            : base(callback, state)
        {
        }
    }

    public static class ReaderWriterLockSlimExtensions
    {
        /// <summary>Takes the read lock until the returned object is disposed.</summary>
        public static IDisposable ReadLock(this ReaderWriterLockSlim rwLock)
        {
            rwLock.EnterReadLock();
            return new Releaser(rwLock.ExitReadLock);
        }

        /// <summary>Takes the write lock until the returned object is disposed.</summary>
        public static IDisposable WriteLock(this ReaderWriterLockSlim rwLock)
        {
            rwLock.EnterWriteLock();
            return new Releaser(rwLock.ExitWriteLock);
        }

        private sealed class Releaser : IDisposable
        {
            private Action m_release;

            public Releaser(Action release)
            {
                m_release = release;
            }

            public void Dispose()
            {
                Interlocked.Exchange(ref m_release, null)?.Invoke();
            }
        }
    }
}
