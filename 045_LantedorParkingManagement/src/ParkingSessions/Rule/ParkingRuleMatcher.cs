using Lantedor.LicensePlateManagement.Core.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.ParkingManagement.Proxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Linq;

namespace Lantedor.ParkingManagement.ParkingSessions.Rule
{
    /// <summary>
    /// Class to determine which <see cref="IBOParkingZoneRule"/> to match with a <see cref="IParkingSession"/>
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public class ParkingRuleMatcher : IParkingRuleMatcher
    {
        #region Fields
        private readonly IInstanceLogger m_logger;
        private readonly IParkingManagementProxy m_pmProxy;
        private bool m_disposed;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ParkingRuleMatcher" /> class.
        /// </summary>
        public ParkingRuleMatcher(IParkingManagementProxy pmProxy)
        {
            m_logger = LoggerFactory.Build(this);
            m_pmProxy = pmProxy;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Get the the parking rule information from the proxy
        /// </summary>
        /// <param name="parkingZoneId"></param>
        /// <param name="plateNumber"></param>
        /// <returns></returns>
        public IBOParkingZoneRule Match(Guid parkingZoneId, string plateNumber)
        {
            //Get zone from zone id
            var parkingZone = m_pmProxy.GetOwnedParkingZone(parkingZoneId);
            if (parkingZone == null)
            {
                m_logger.Warning?.Trace($"Parking zone [{parkingZoneId}] does not exist or is not managed by the current agent");
                return null;
            }

            //Get first available rule.
            if (!parkingZone.ParkingZoneRules.Any())
            {
                m_logger.Warning?.Trace($"Parking zone[{parkingZone.Name}:{parkingZone.EntityGuid}] has no parking zone rule.");
                return null;
            }

            // Only the zone's first rule is used; any other rules are ignored.
            var parkingRuleGuid = parkingZone.ParkingZoneRules.FirstOrDefault();
            // The zone lists rule ids, so the rule object is fetched separately, and a stale id
            // results in null.
            var parkingRule = m_pmProxy.GetParkingZoneRule(parkingRuleGuid);
            if (parkingRule == null)
            {
                m_logger.Warning?.Trace($"Parking zone rule [{parkingRuleGuid}] not found by the proxy");
                return null;
            }

            m_logger.Debug?.Trace($"Parking zone [{parkingZoneId}] match with Parking zone rule [{parkingRule.Name}:{parkingRule.EntityGuid}]");

            return parkingRule;
        }

        /// <summary>
        /// Dispose the instance
        /// </summary>
        public void Dispose()
        {
            if (m_disposed)
            {
                return;
            }

            m_disposed = true;
            m_logger.Dispose();
        }

        #endregion
    }
}
