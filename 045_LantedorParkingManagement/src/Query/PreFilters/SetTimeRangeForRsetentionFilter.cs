/*
 * Stamps each query with a retention cutoff: the current UTC time minus the configured
 * parking-zone data retention period. The value is read from configuration and computed anew on
 * every Adjust call, so a configuration change applies to the next query built. A null query is
 * ignored.
 */
using System;

using Lantedor.ParkingManagement.Configuration;
using Lantedor.ParkingManagement.Database.Domain.Repository;

namespace Lantedor.ParkingManagement.Query.PreFilters
{
    public class SetTimeRangeForRsetentionFilter : IParkingQueryModification
    {
        private readonly IConfigurationManager m_configurationManager;

        #region Construction

        /// <summary>
        /// Create a new instance of <see cref="SetTimeRangeForRsetentionFilter"/>.
        /// </summary>
        public SetTimeRangeForRsetentionFilter(IConfigurationManager configurationManager)
        {
            if (configurationManager == null)
                throw new ArgumentNullException(nameof(configurationManager));

            m_configurationManager = configurationManager;
        }

        #endregion

        public void Adjust(ParkingReportQuery queryToAdjust)
        {
            if (queryToAdjust == null)
                return;

            // The period is read on each call rather than cached in the constructor.
            var retentionPeriod = m_configurationManager.DataRetentionConfig.ParkingZoneDataRetention;

            // With a 30-day retention period, the cutoff lands 30 days before the moment of the
            // call.
            queryToAdjust.RetentionCutoff = DateTime.UtcNow - retentionPeriod;
        }
    }
}
