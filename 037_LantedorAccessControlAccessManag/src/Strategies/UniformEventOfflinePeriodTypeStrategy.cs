using System;
using Lantedor.AccessControl.AccessManager.Config;
using Lantedor.AccessControl.Domain.Interfaces;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.AccessControl.AccessManager.Strategies
{
    /// <summary>
    /// Offline period semantic strategy that does not take into account the type of event.
    /// </summary>
    public class UniformEventOfflinePeriodTypeStrategy : IOfflinePeriodStrategy
    {
        private readonly TimeSpan m_gracePeriod;
        private readonly TimeSpan m_offlineAlarmPeriod;

        /// <summary>
        /// Construct a uniforme strategy based on the access control configuration.
        /// </summary>
        /// <param name="config">The access control configuration object</param>
        public UniformEventOfflinePeriodTypeStrategy(AccessControlOfflineSyncConfig config)
        {
            m_gracePeriod = config.GracePeriod;
            m_offlineAlarmPeriod = config.OfflineAlarmPeriod;
        }

        /// <summary>
        /// The offline period type for the given event, independent from the type of the event.
        /// </summary>
        /// <param name="eventTimestampUtc">The time of the event</param>
        /// <param name="currentTimeUtc">The offline log starting time</param>
        /// <param name="eventType">The event type</param>
        /// <returns>The period type for the event or provided parameters</returns>
        public OfflinePeriodType GetOfflinePeriodType(DateTime eventTimestampUtc, DateTime currentTimeUtc, EventType? eventType)
        {
            DateTime timestamp = eventTimestampUtc;
            // The event type is ignored, so every event uses the same two thresholds.
            TimeSpan singleOfflineAlarmThreshold = m_offlineAlarmPeriod;
            return ComputeOfflinePeriodType(timestamp, m_gracePeriod, singleOfflineAlarmThreshold, currentTimeUtc);
        }

        private static OfflinePeriodType ComputeOfflinePeriodType(DateTime timestamp, TimeSpan offlineGracePeriodThreshold, TimeSpan offlineAlarmPeriodThreshold, DateTime onDeviceExtensionOfflineLogStart)
        {
            // With both thresholds zero, every event is Normal, even one stamped after the log
            // start.
            if (offlineAlarmPeriodThreshold == TimeSpan.Zero && offlineGracePeriodThreshold == TimeSpan.Zero)
            {
                // Quirk for legacy cmp
                return OfflinePeriodType.Normal;
            }

            // A zero alarm period collapses onto the grace period, which leaves no Alarm band.
            if (offlineAlarmPeriodThreshold == TimeSpan.Zero)
            {
                offlineAlarmPeriodThreshold = offlineGracePeriodThreshold;
            }

            // This is the event's age at the log start. Events at or after the log start are
            // History.
            TimeSpan offlineDuration = onDeviceExtensionOfflineLogStart.Subtract(timestamp);
            if (offlineDuration <= TimeSpan.Zero)
            {
                return OfflinePeriodType.History;
            }
            OfflinePeriodType periodType = OfflinePeriodType.Normal;
            // With a 5-minute grace and a 30-minute alarm, ages of 3, 20 and 40 minutes give
            // Debounce, Alarm and Normal. If grace is at least alarm, ages past alarm are Normal
            // and the rest are Debounce.
            if (offlineDuration > offlineAlarmPeriodThreshold)
            {
                periodType = OfflinePeriodType.Normal;
            }
            else if (offlineDuration <= offlineGracePeriodThreshold)
            {
                periodType = OfflinePeriodType.Debounce;
            }
            else if (offlineDuration <= offlineAlarmPeriodThreshold)
            {
                periodType = OfflinePeriodType.Alarm;
            }
            return periodType;
        }
    }
}
