using System;

namespace Lantedor.ParkingManagement.Helper
{
    /// <summary>
    /// Action expiration timer
    /// </summary>
    public interface IExpirationTimer : IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether this instance is started.
        /// </summary>
        bool IsStarted { get; }
        
        /// <summary>
        /// Starts the timer.
        /// </summary>
        /// <param name="expirationUtc">The expiration UTC.</param>
        /// <param name="expirationCallback">The expiration callback.</param>
        void Start(DateTime expirationUtc, Action expirationCallback);

        /// <summary>
        /// Starts the timer.
        /// </summary>
        /// <param name="expirationDelay">The expiration delay.</param>
        /// <param name="expirationCallback">The expiration callback.</param>
        void Start(TimeSpan expirationDelay, Action expirationCallback);

        /// <summary>
        /// Stop the timer.
        /// </summary>
        void Stop();
    }
}
