/*
 * A SemaphoreSlim with one slot acts as the lock. LockAsync waits asynchronously and Lock blocks;
 * either returns a releaser whose Dispose frees the slot at most once. Disposing the lock disposes
 * the semaphore.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Lantedor.Concurrency.Tasks
{
    /// <summary>A mutual-exclusion lock that is awaited instead of blocking: <c>using (await l.LockAsync())</c>.</summary>
    public sealed class AsyncLock : IDisposable
    {
        private readonly SemaphoreSlim m_semaphore = new SemaphoreSlim(1, 1);

        public AsyncLock()
        {
        }

        /// <param name="name">What the lock guards, for traces.</param>
        public AsyncLock(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>True while someone holds the lock.</summary>
        public bool IsLockTaken { get { return m_semaphore.CurrentCount == 0; } }

        public async Task<IDisposable> LockAsync()
        {
            // ConfigureAwait(false) lets the holder continue on any thread rather than the
            // caller's captured context.
            await m_semaphore.WaitAsync().ConfigureAwait(false);
            return new Releaser(m_semaphore);
        }

        public IDisposable Lock()
        {
            m_semaphore.Wait();
            return new Releaser(m_semaphore);
        }

        public void Dispose()
        {
            m_semaphore.Dispose();
        }

        private sealed class Releaser : IDisposable
        {
            private SemaphoreSlim m_semaphore;

            public Releaser(SemaphoreSlim semaphore)
            {
                m_semaphore = semaphore;
            }

            public void Dispose()
            {
                // Exchange clears the field atomically, so a second Dispose of the same releaser
                // finds null. Without it, a second release could let a second holder in, or
                // overflow the single slot.
                var semaphore = Interlocked.Exchange(ref m_semaphore, null);
                if (semaphore != null)
                {
                    // The lock may have been disposed before its holder finished; freeing the slot
                    // is then skipped.
                    try { semaphore.Release(); }
                    catch (ObjectDisposedException) { }
                }
            }
        }
    }
}
