using System;
using Lantedor.AccessControl.UnitManagement.UnitConnection;

namespace Lantedor.AccessControl.AccessManager.Strategies
{
    /// <summary>
    /// Tries to reconnect at a constant rate
    /// </summary>
    public class ConstantReconnectionAttemptStrategy : IUnitReconnectionScheduleStrategy
    {
        /// <summary>
        /// Time between attempts to reconnect to a unit according to this strategy
        /// </summary>
        public TimeSpan ReconnectionFrequency { get; }

        /// <summary>
        /// Inject configured value
        /// </summary>
        public ConstantReconnectionAttemptStrategy(TimeSpan defaultReconnectionInterval)
        {
            // The same interval is used for every attempt, with no backoff.
            ReconnectionFrequency = defaultReconnectionInterval;
        }
    }
}
