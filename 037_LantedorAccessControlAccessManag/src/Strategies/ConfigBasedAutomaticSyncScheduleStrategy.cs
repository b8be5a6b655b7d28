using System;
using Lantedor.AccessControl.AccessManager.Config;
using Lantedor.AccessControl.Domain.Entities;
using Lantedor.AccessControl.UnitManagement.Services;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.AccessControl.AccessManager.Strategies
{
    /// <summary>
    /// Plans the automatic offline synchronization of a unit at the preferred local time of day,
    /// around halfway to its offline expiration.
    /// </summary>
    public class ConfigBasedAutomaticSyncScheduleStrategy : UnitOfflineSynchronizationSchedulerService.IAutomaticSyncScheduleStrategy
    {
        private readonly int m_preferredHour;
        private readonly int m_preferredMinute;

        /// <summary>
        /// Construct the strategy with two initial values: preferred hours and preferred minute.
        /// </summary>
        /// <param name="preferredHour">Preferred hour to perform the offline synchronization</param>
        /// <param name="preferredMinute">Preferred minute to perform the offline synchronization</param>
        public ConfigBasedAutomaticSyncScheduleStrategy(int preferredHour, int preferredMinute)
        {
            m_preferredHour = preferredHour;
            m_preferredMinute = preferredMinute;
        }

        /// <summary>
        /// Construct the strategy from the configuration of AC
        /// </summary>
        /// <param name="config">The configuration object</param>
        public ConfigBasedAutomaticSyncScheduleStrategy(AccessControlOfflineSyncConfig config) :
            this(config.PreferredSynchronizationTime.Hours, config.PreferredSynchronizationTime.Minutes)
        {
        }

        /// <summary>
        /// Accessor to the preferred hour
        /// </summary>
        public int PreferredHour { get { return m_preferredHour; } }

        /// <summary>
        /// Accessor to the preferred minute
        /// </summary>
        public int PreferredMinute { get { return m_preferredMinute; } }

        /// <summary>
        /// Decide when a unit needs to be offline synchronized.
        /// </summary>
        /// <param name="unit">The unit</param>
        /// <param name="nowUtc">Now</param>
        /// <returns>The time (UTC) to perform the offline synchronization</returns>
        public DateTime? PlannedSynchronizationTime(Unit unit, DateTime nowUtc)
        {
            Guard.ArgumentNotNull(unit, "unit");
            Guard.NotNull(unit.Configuration, "unit.Config");
            // A null result means no synchronization is planned. This happens for non-automatic
            // units, units whose expiration is the minimum or maximum date, and units already
            // synchronizing.
            if (unit.Configuration.SynchronizationMode != OfflineSynchronizationMode.Automatic)
            {
                return null;
            }

            var offlineSynchronizationExpiration = unit.State.OfflineSyncExpiration;
            var offlineExpirationOfLatestSyncOrNow = unit.State.LastSyncUpdateUtc ?? nowUtc;
            if (offlineSynchronizationExpiration.Equals(DateTime.MinValue) || offlineSynchronizationExpiration.Equals(DateTime.MaxValue))
            {
                return null;
            }
            if (unit.State.IsSynchronizing)
            {
                return null;
            }

            // The tick difference is halved before it is added back. Example: last sync at
            // midnight with expiration ten days later puts the midpoint five days after that
            // midnight.
            var timeAvailableForSynchronizationTicks = (offlineSynchronizationExpiration.Ticks - offlineExpirationOfLatestSyncOrNow.Ticks) / 2;
            var timeAvailableForSynchronization = new TimeSpan(timeAvailableForSynchronizationTicks);
            var plannedServiceVerificationUtc = offlineExpirationOfLatestSyncOrNow + timeAvailableForSynchronization;

            // We need to check if we are before or after an eventual re-sync setting.
            // We move the planned service date to today if we still need to verify the unit configuration.
            var localExpiration = unit.ToLocalTime(plannedServiceVerificationUtc);
            var minimal = PreferredHour;
            var minimum = PreferredMinute;
            // Keeps the midpoint's local date but uses the preferred hour and minute. For example,
            // a midpoint at 15:40 with a preferred 02:30 becomes 02:30 on that date.
            var plannedServiceVerificationTimelocalTime = new DateTime(localExpiration.Year, localExpiration.Month, localExpiration.Day, minimal, minimum, 0);
            var plannedServiceVerificationUtcThisDay = unit.ToUniversalTime(plannedServiceVerificationTimelocalTime);

            // The preferred time on that date wins only while it is still ahead of now. Otherwise
            // the midpoint itself is returned.
            if (nowUtc <= plannedServiceVerificationUtcThisDay)
            {
                plannedServiceVerificationUtc = plannedServiceVerificationUtcThisDay;
            }
            return plannedServiceVerificationUtc;
        }
    }
}
