/*
 * Wraps another IThreadPool and keeps a set of the work items currently executing on it. Each
 * queued item is wrapped so that it adds itself to m_running when it starts and removes itself
 * when it ends, whether it returns or throws. Items still waiting in the wrapped pool are not yet
 * in the set.
 */
using Lantedor.AccessControl.Tools;
using Lantedor.Diagnostics.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lantedor.AccessControl.AccessManager.Tools
{
    /// <summary>
    /// A thread pool wrapper that keeps track of work items that are in progress or in the queue.
    /// </summary>
    internal class SetOfWorkItemsInstrumentedThreadPool : IThreadPool, IThreadPoolWrappingOtherResource
    {
        readonly IThreadPool m_wrappedThreadPool;

        /// <summary>
        /// Used as a concurrent set, so the bool value carries nothing. Entries are added and
        /// removed from the pool threads that run the items.
        /// </summary>
        ConcurrentDictionary<Running, bool> m_running = new ConcurrentDictionary<Running, bool>();

        public object UnderlyingResourceIdentity => m_wrappedThreadPool;

        /// <summary>The work items run on the wrapped pool, which sees what escapes them.</summary>
        public event Action<Exception> UnhandledException
        {
            add { m_wrappedThreadPool.UnhandledException += value; }
            remove { m_wrappedThreadPool.UnhandledException -= value; }
        }

        public SetOfWorkItemsInstrumentedThreadPool(IThreadPool wrappedThreadPool)
        {
            m_wrappedThreadPool = wrappedThreadPool;
        }

        public void QueueWorkItem(Action work)
        {
            var s = new Running() { Work = work };

            m_wrappedThreadPool.QueueWorkItem(() =>
            {
                m_running.TryAdd(s, true);
                try
                {
                    s.StartedUtc = DateTime.UtcNow;
                    work();
                }
                finally
                {
                    m_running.TryRemove(s, out var _);
                }
            });
        }

        public void QueueWorkItem(Func<Task> work)
        {
            var s = new Running() { Work = work };

            // The entry is removed only after the awaited task finishes, so it covers the
            // asynchronous part of the work too.
            m_wrappedThreadPool.QueueWorkItem(async () =>
            {
                m_running.TryAdd(s, true);
                try
                {
                    s.StartedUtc = DateTime.UtcNow;
                    await work();
                }
                finally
                {
                    m_running.TryRemove(s, out var _);
                }
            });
        }

        /// <summary>
        /// Equality and hashing go by a fresh Guid, so queuing the same delegate twice gives two
        /// distinct entries that never remove each other.
        /// </summary>
        class Running
        {
            public object Work { get; set; }
            public DateTime StartedUtc { get; set; }
            public Guid Id { get; } = Guid.NewGuid();

            public override int GetHashCode() => Id.GetHashCode();

            public override bool Equals(object obj) => (obj as Running)?.Id == Id;
        }
    }
}
