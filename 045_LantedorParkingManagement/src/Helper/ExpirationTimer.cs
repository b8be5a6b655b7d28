using System;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Threading.Tasks;

namespace Lantedor.ParkingManagement.Helper
{
    /// <summary>
    /// A customized timer with full background tasks based expiration.
    /// </summary>
    public class ExpirationTimer : IExpirationTimer
    {
        #region Fields

        private CancellationTokenSource m_cancellationTokenSource;

        private bool m_disposed;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Gets a value indicating whether this instance is started.
        /// </summary>
        /// <value><c>true</c> if this instance is started; otherwise, <c>false</c>.</value>
        public bool IsStarted { get; private set; }

        /// <summary>
        /// Provides a typical Dispose() implementation that can control if the Dispose method is called multiple
        /// times.
        /// </summary>
        public void Dispose()
        {
            // Dispose is idempotent; repeated calls return at once.
            if (m_disposed)
            {
                return;
            }

            m_disposed = true;
            Stop();
        }

        /// <summary>
        /// Starts the specified time span.
        /// </summary>
        /// <param name="expirationUtc">The expiration UTC.</param>
        /// <param name="expirationCallback">The expiration callback.</param>
        public void Start(DateTime expirationUtc, Action expirationCallback)
        {
            // Local or unspecified times would skew the delay computed against UtcNow, so they are
            // rejected.
            if (expirationUtc.Kind != DateTimeKind.Utc)
            {
                throw new ArgumentException("DateTimeKind must be DateTimeKind.Utc", nameof(expirationUtc));
            }

            Start(expirationUtc - DateTime.UtcNow, expirationCallback);
        }

        /// <summary>
        /// Starts the specified expiration delay.
        /// </summary>
        /// <param name="expirationDelay">The expiration delay.</param>
        /// <param name="expirationCallback">The expiration callback.</param>
        public void Start(TimeSpan expirationDelay, Action expirationCallback)
        {
            // Handle the case where two Start operations occur in parallel. This prevents potential race condition
            // where the timer runs without control of the cancellation token.
            if (IsStarted)
            {
                Stop();

                // Wait until timer is stopped
                while (IsStarted)
                {
                    // The returned task is not awaited, so this loop spins until the background
                    // task's finally block clears IsStarted.
                    Task.Delay(1);
                }
            }

            // If the expiration delay is already passed, just fire the callback.
            if (expirationDelay <= TimeSpan.Zero)
            {
                // A delay of zero or less fires the callback on the thread pool without starting a
                // timer or setting IsStarted.
                Task.Run(expirationCallback).FireAndForget();
                return;
            }

            // A fresh token source is needed for each run because the previous one is disposed in
            // the finally block.
            var cancellationTokenSource = new CancellationTokenSource();
            m_cancellationTokenSource = cancellationTokenSource;
            IsStarted = true;

            Task.Run(
                async () =>
                    {
                        try
                        {
                            // TimeSpan.TotalMilliseconds is stored as double. We'll use that.
                            // Task.Delay expects an int.
                            // What we're doing is doing smaller delays until totalMilliseconds = 0.
                            long totalMilliseconds = (long)expirationDelay.TotalMilliseconds;

                            while (totalMilliseconds > 0)
                            {
                                // Task.Delay accepts at most int.MaxValue milliseconds (about 24.8
                                // days), so longer delays are split into chunks; for example, 30
                                // days is one full chunk plus the remainder.
                                int msCurrent = (int)Math.Min(totalMilliseconds, int.MaxValue);
                                await Task.Delay(msCurrent, m_cancellationTokenSource.Token);
                                totalMilliseconds -= msCurrent;
                            }

                            // Cancelling during the last chunk throws OperationCanceledException
                            // from Task.Delay, and the callback is skipped in that case.
                            if (!m_cancellationTokenSource.IsCancellationRequested)
                            {
                                Task.Run(expirationCallback).FireAndForget();
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            // This occurs when the task is running for a TimeSpan that is over the long.MaxValue ms.
                            // Though this isn't expected to occurs, just catch the exception and drop the task.
                        }
                        finally
                        {
                            // Clearing IsStarted here is what ends the wait loop in a concurrent
                            // Start.
                            IsStarted = false;
                            cancellationTokenSource.Dispose();
                        }
                    });
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        public void Stop()
        {
            // Cancel the delay operation
            if (IsStarted)
            {
                // Only a running timer has a live token source to cancel; Stop when idle does
                // nothing.
                m_cancellationTokenSource.Cancel();
            }
        }

        #endregion
    }
}
