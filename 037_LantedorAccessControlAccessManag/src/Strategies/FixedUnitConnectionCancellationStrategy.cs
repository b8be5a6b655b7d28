using System;
using System.Threading;
using Lantedor.AccessControl.UnitManagement;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;

namespace Lantedor.AccessControl.AccessManager.Strategies
{
    /// <summary>
    /// A strategy that cancels a unit connection after a fixed duration
    /// </summary>
    public class FixedUnitConnectionCancellationStrategy : IUnitConnectionDurationStrategy
    {
        private readonly TimeSpan m_maximumDuration;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="maximumDuration">Maximum duration allowed for a unit to connect</param>
        public FixedUnitConnectionCancellationStrategy(TimeSpan maximumDuration)
        {
            // This fixed duration applies to every unit; unitGuid and info are ignored.
            m_maximumDuration = maximumDuration;
        }


        /// <summary>
        /// <see cref="IUnitConnectionDurationStrategy.GetCancellationToken"/>
        /// </summary>
        public CancellationTokenSource GetCancellationToken(Guid unitGuid, IUnitConnectionInfo info)
        {
            var cancelToken = new CancellationTokenSource();
            // The timer starts here, so the duration counts from creation. The caller owns the
            // source and should dispose of it.
            cancelToken.CancelAfter(m_maximumDuration);
            return cancelToken;
        }
    }
}
