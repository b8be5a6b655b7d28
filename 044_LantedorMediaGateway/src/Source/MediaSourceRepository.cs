/*
 * Caches media sources by camera, stream usage, user and format, so requests with the same key
 * share one source. Each entry is a Lazy wrapping the creation task: concurrent callers await one
 * creation, and the factory runs outside the lock. A cached entry gets a cleanup task that waits
 * the timeout, then removes the entry and disposes its source unless the entry was replaced or
 * removed meanwhile. DisposeAsync cancels those waits, which makes every pending cleanup run at
 * once, and awaits them.
 */
using Lantedor.Concurrency.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Gateway.Agent;
using Lantedor.Media.Gateway.Role;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Lantedor.Media.Gateway.Source
{
    /// <summary>
    /// Define the repository of media sources.
    /// </summary>
    internal class MediaSourceRepository
    {
        /// <summary>
        /// The Lazy runs the factory at most once per entry, and its Task lets every caller sharing
        /// the entry await the same creation.
        /// </summary>
        private readonly Dictionary<InputStreamIdentifier, Lazy<Task<IMediaSource>>> m_mediaSources = new Dictionary<InputStreamIdentifier, Lazy<Task<IMediaSource>>>();
        /// <summary>
        /// Guards m_mediaSources and m_cleanupTasks; it is never held while a source is being
        /// created.
        /// </summary>
        private readonly AsyncLock m_syncRoot = new AsyncLock();
        private readonly IInstanceLogger m_logger;
        private readonly TimeSpan m_unusedSessionTimeout;
        /// <summary>
        /// Cancelled by DisposeAsync to cut short every pending cleanup delay.
        /// </summary>
        private readonly CancellationTokenSource m_cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Running cleanup tasks, kept so DisposeAsync can await them; ClearUnusedTask drops each
        /// one when it finishes.
        /// </summary>
        private readonly List<Task> m_cleanupTasks = new List<Task>();

        /// <summary>
        /// Instantiate a new instance of <see cref="MediaSourceRepository"/>.
        /// </summary>
        /// <param name="unusedSessionTimeout">
        /// Specify the period of time a source with no requests on it will wait before being destroyed.
        ///  if null, the role configuration InternalSessionTimeout will be used.
        /// if negative, every source will stay forever.
        /// </param>
        public MediaSourceRepository(TimeSpan? unusedSessionTimeout = null)
        {
            // InternalSessionTimeout is read as a number of seconds.
            m_unusedSessionTimeout = unusedSessionTimeout ?? TimeSpan.FromSeconds(RoleStaticConfiguration.Instance.InternalSessionTimeout);
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
        }

        public async Task DisposeAsync()
        {
            var tasks = new List<Task>();
            // The tasks are copied under the lock and awaited after it is released, because each
            // cleanup task must take the lock itself before it can finish.
            using (await m_syncRoot.LockAsync())
            {
                tasks.AddRange(m_cleanupTasks);
            }
            m_cancellationTokenSource.Cancel();
            m_cancellationTokenSource.Dispose();

            await Task.WhenAll(tasks);
            // The lock is disposed only after every copied cleanup task has finished with it.
            m_syncRoot.Dispose();

            m_logger.Dispose();
        }

        public async Task<IMediaSource> GetOrCreateMediaSourceAsync(StreamRequest request, Func<Task<IMediaSource>> mediaSourceFactory, bool keepInRepository)
        {
            // The key uses only these four fields; requests that differ in anything else share a
            // source.
            var id = new InputStreamIdentifier(request.CameraId, request.StreamUsage, request.UserGuid, request.Format);
            Lazy<Task<IMediaSource>> newSource;
            using (await m_syncRoot.LockAsync())
            {
                if (m_mediaSources.TryGetValue(id, out newSource))
                {
                    // A caller that does not keep the source takes the cached one and removes it,
                    // so later callers create a new source, and the entry's cleanup task no longer
                    // finds it to dispose.
                    if (!keepInRepository)
                    {
                        m_logger.TraceDebug("Get > Reuse of a media source {0}. It has been removed", id);
                        m_mediaSources.Remove(id);
                    }
                    else
                    {
                        m_logger.TraceDebug("Get > Reuse of a media source {0} ", id);
                    }
                }

                // TryGetValue sets newSource to null when no entry exists.
                if (newSource == null)
                {
                    m_logger.TraceDebug("Get > Cannot find a media source. A new one will be created for {0}", id);
                    // The lambda defers the factory call until Value is first read, which happens
                    // after the lock is released.
                    newSource = new Lazy<Task<IMediaSource>>(() => mediaSourceFactory());
                    // An uncached source gets no cleanup task; the repository never disposes it.
                    if (keepInRepository)
                    {
                        m_mediaSources.Add(id, newSource);
                        // The timeout counts from creation and is not restarted when the entry is
                        // reused.
                        var task = DisposeSourceWhenUnused(id, newSource);
                        m_cleanupTasks.Add(task);
                        // The continuation removes the finished task from the list and is not
                        // awaited here.
                        task.ContinueWith(async t => await ClearUnusedTask(t)).FireAndForget();
                    }
                }
            }

            // Outside the lock, every caller of this entry awaits the same creation and sees the
            // same result or exception; a failed creation stays cached until cleanup removes the
            // entry.
            return await newSource.Value;
        }

        private async Task ClearUnusedTask(Task completedCleanupTask)
        {
            using (await m_syncRoot.LockAsync())
            {
                m_cleanupTasks.Remove(completedCleanupTask);
            }
        }

        private async Task DisposeSourceWhenUnused(InputStreamIdentifier identifier, Lazy<Task<IMediaSource>> source)
        {
            try
            {
                m_logger.TraceDebug("Get > Preserving media source for {0} seconds for further usages. ", m_unusedSessionTimeout);
                try
                {
                    // A TimeSpan of -1 ms waits until cancelled; other negative values make
                    // Task.Delay throw ArgumentOutOfRangeException, which the outer catch logs,
                    // leaving the entry in place.
                    await Task.Delay(m_unusedSessionTimeout, m_cancellationTokenSource.Token);
                }
                catch (TaskCanceledException)
                {
                }

                Lazy<Task<IMediaSource>> mediaSource;
                using (await m_syncRoot.LockAsync())
                {
                    if (m_mediaSources.TryGetValue(identifier, out mediaSource))
                    {
                        // Reference check: the entry may have been removed and replaced by a newer
                        // source for the same key, which has its own cleanup task.
                        if (mediaSource == source)
                        {
                            m_logger.Debug?.Trace("{0} media source was unused for {1:F2}s. We dispose it.", identifier, m_unusedSessionTimeout.TotalSeconds);
                            m_mediaSources.Remove(identifier);
                        }
                        else
                        {
                            m_logger.Debug?.Trace("{0} media source seemed to be unused but it seems to be for a different stream request. We will do nothing about it.", identifier);
                            // Clearing the local stops the newer source from being disposed below.
                            mediaSource = null;
                        }
                    }
                    else
                    {
                        m_logger.Debug?.Trace("No unused media source found for {0}.", identifier);
                    }
                }

                // A Lazy never read has started no creation, so there is nothing to dispose;
                // awaiting Value rethrows a creation failure.
                if (mediaSource != null && mediaSource.IsValueCreated)
                {
                    var source2 = await mediaSource.Value;
                    await source2.DisposeAsync();
                }
            }
            catch (Exception ex)
            {
                // Every failure is logged here, so this task never faults and DisposeAsync's
                // WhenAll will not throw because of it.
                m_logger.TraceWarning(ex, "Error while disposing unused media source...");
            }
        }


        /// <summary>
        /// Drops the cached entry without disposing its source, and returns false when no entry
        /// matches; the entry's cleanup task will then find nothing to dispose.
        /// </summary>
        public async Task<bool> Remove(StreamRequest request)
        {
            var id = new InputStreamIdentifier(request.CameraId, request.StreamUsage, request.UserGuid, request.Format);

            using (await m_syncRoot.LockAsync())
            {
                m_logger.Debug?.Trace("Get > Removing {0} ", id);

                return m_mediaSources.Remove(id);
            }
        }
    }
}
