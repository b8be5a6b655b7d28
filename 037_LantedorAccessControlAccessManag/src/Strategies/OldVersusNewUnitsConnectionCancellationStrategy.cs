using System;
using System.Threading;
using Lantedor.AccessControl.UnitManagement;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;

namespace Lantedor.AccessControl.AccessManager.Strategies
{
    /// <summary>
    /// Default strategy to determine when to time out connecting to the server.
    /// </summary>
    public class OldVersusNewUnitsConnectionCancellationStrategy : IUnitConnectionDurationStrategy
    {
        private readonly TimeSpan m_maximumConnectionTimeNewUnits;
        private readonly TimeSpan m_maximumConnectionTimeExistingUnits;
        
        /// <summary>
        /// Constructs a new instance of <see cref="OldVersusNewUnitsConnectionCancellationStrategy"/>.
        /// </summary>
        /// <param name="maximumConnectionTimeExistingUnits">The maximum amount of time to keep a connection open to an existing unit</param>
        /// <param name="maximumConnectionTimeNewUnits">The amount of time to keep a new connection for a unit that produces no events</param>
        public OldVersusNewUnitsConnectionCancellationStrategy(TimeSpan maximumConnectionTimeExistingUnits, TimeSpan maximumConnectionTimeNewUnits)
        {
            m_maximumConnectionTimeExistingUnits = maximumConnectionTimeExistingUnits;
            m_maximumConnectionTimeNewUnits = maximumConnectionTimeNewUnits;
        }

        #region IUnitConnectionDurationStrategy implementation
        /// <summary>
        /// Gets the cancellation token to apply a time out policy to a given connection.
        /// </summary>
        /// <param name="unitGuid">The unit GUID, empty for a new unit</param>
        /// <param name="info">The connection information</param>
        /// <returns>A token source cancelled once the maximum connection time has elapsed</returns>
        public CancellationTokenSource GetCancellationToken(Guid unitGuid, IUnitConnectionInfo info)
        {
            // Guid.Empty marks a unit not yet known, which gets the new-unit limit. The connection
            // info does not affect the timeout.
            bool isNewUnit = unitGuid == Guid.Empty;
            var tokenSource = new CancellationTokenSource();
            // The countdown starts at this call. CancelAfter throws for spans below -1 ms or above
            // int.MaxValue ms. The caller owns the returned source.
            tokenSource.CancelAfter(isNewUnit ? m_maximumConnectionTimeNewUnits : m_maximumConnectionTimeExistingUnits);
            return tokenSource;
        }
        #endregion
    }
}
