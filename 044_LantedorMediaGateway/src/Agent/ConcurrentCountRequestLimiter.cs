using System;
using System.Diagnostics;
using System.Threading.Tasks;

using Lantedor.Platform;
using Lantedor.Platform.Common.Logging;
using System.Collections.Concurrent;

using Lantedor.Concurrency;
using Lantedor.Concurrency.Tasks;
using Lantedor.Threading.Tasks;
using Lantedor.Utils.Cryptography;
using Lantedor.Utils.FileSystem;
using Lantedor.Media.Gateway.Video;
using Lantedor.VideoSurveillance.Common;
using IO = Lantedor.Utils.FileSystem;
using EventLog = Lantedor.Platform.Common.Logging.EventLog;
using NetDataContract = Lantedor.Media.Gateway.Controllers.Api;
using Lantedor.Media.Gateway.Streaming;
using Lantedor.Media.Gateway.Video.Stream;
using Lantedor.Media.Streaming;
using System.Threading;

namespace Lantedor.Media.Gateway.Agent
{
    /// <summary>
    /// Throttles/denies request when there are too many requests.
    /// </summary>
    public class ConcurrentCountRequestLimiter : IRequestLimiter
    {
        /// <summary>
        /// Count above which requests are refused outright; the semaphore size sets the lower
        /// throttle count.
        /// </summary>
        private readonly int m_denyLimit;
        private readonly AsyncSemaphore m_semaphore;
        /// <summary>
        /// Counts admitted requests, whether they are holding a semaphore slot or waiting for one.
        /// Changed only through Interlocked.
        /// </summary>
        private int m_activeRequestCount;
        private readonly TimeSpan m_timeout;

        /// <summary>
        /// Creates a limiter with the given throttle and deny limits.
        /// </summary>
        /// <param name="throttleLimit">Limit beyond which requests are throttled.</param>
        /// <param name="denyLimit">Limit beyond which requests are denied.</param>
        /// <param name="timeout">Maximum time a throttled request waits for its turn.</param>
        public ConcurrentCountRequestLimiter(int throttleLimit, int denyLimit, TimeSpan timeout)
        {
            // Requests up to throttleLimit run at once; the ones after that wait for a slot, up to
            // denyLimit in total.
            m_semaphore = new AsyncSemaphore(throttleLimit);
            m_denyLimit = denyLimit;
            m_timeout = timeout;
        }


        /// <inheritdoc />
        public async Task<IDisposable> TakeOneAsync(Func<Task> requestThrottledCallback, Func<Task> requestDeniedCallback, CancellationToken cancellationToken = default(CancellationToken))
        {
            // We exceeded the limit for concurrent requests.
            // Deny request
            if (Interlocked.Increment(ref m_activeRequestCount) > m_denyLimit)
            {
                // Undo the increment at once, so a refused request never holds a place in the
                // count.
                Interlocked.Decrement(ref m_activeRequestCount);
                try
                {
                    // A failing callback must not stop the refusal, so its exception is swallowed
                    // and the denial exception is still thrown.
                    await requestDeniedCallback();
                }
                catch (Exception)
                {
                    // Do not prevent denying request.
                }

                throw new ApplicationException("Too many concurrent requests. Request was denied.");
            }

            // Try for a free slot without waiting first, so the throttle callback fires only for
            // requests that really have to wait.
            var semaphoreHolder = await m_semaphore.TryTakeOneAsync();

            // If immediately, successfuly took one, return immediately.
            if (semaphoreHolder != null)
            {
                // Disposing the holder releases both the count and the slot. It must be disposed
                // exactly once, or the count drifts.
                return new CallbackOnDispose(
                        () =>
                        {
                            Interlocked.Decrement(ref m_activeRequestCount);
                            semaphoreHolder.Dispose();
                        });
            }

            // Throttle request
            try
            {
                // Tells the caller the request is queued before it waits, which may take up to the
                // full timeout.
                await requestThrottledCallback();
            }
            catch (Exception)
            {
                // Do not prevent throtlling of request;
            }

            var wait = m_semaphore.TakeOneAsync(cancellationToken);
            try
            {
                // Waits for a slot, bounded by both cancellation and m_timeout.
                semaphoreHolder = await wait.TimeoutAfter(m_timeout);
            }
            catch
            {
                // On timeout or cancellation the count is given back before the error is passed
                // on, and a slot the abandoned wait takes later is given back too.
                Interlocked.Decrement(ref m_activeRequestCount);
                wait.ContinueWith(t => t.Result.Dispose(), TaskContinuationOptions.OnlyOnRanToCompletion);
                throw;
            }

            return new CallbackOnDispose(
                    () =>
                    {
                        Interlocked.Decrement(ref m_activeRequestCount);
                        semaphoreHolder.Dispose();
                    });
        }


        /// <summary>
        /// Helper type to execute a callback when disposed.
        /// </summary>
        private class CallbackOnDispose : IDisposable
        {
            private readonly Action m_callback;

            public CallbackOnDispose(Action callback)
            {
                m_callback = callback;
            }

            /// <summary>
            /// Runs the callback on every call, with no guard against a second call.
            /// </summary>
            public void Dispose()
            {
                m_callback();
            }
        }
    }
}
