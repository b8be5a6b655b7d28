/*
 * Works out how long to delay a unit's offline synchronization: a debounce period chosen by
 * extension type and operation type, or the time left in a startup backoff window if that is
 * longer. The window starts at the subsystem's first unit connection (or now, if that is unset)
 * and grows as more units wait inside it. Waiting units are tracked in a static set shared by all
 * instances and guarded by locking on the set itself.
 */
using System;
using System.Collections.Generic;
using Lantedor.AccessControl.AccessManager.Config;
using Lantedor.AccessControl.Domain.Entities;
using Lantedor.AccessControl.UnitManagement;
using Lantedor.AccessControl.UnitManagement.Services;
using Lantedor.Diagnostics.Logging;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.AccessControl.AccessManager.Strategies
{
    public class OfflineSynchronizationPushbackFromConfigurationStrategy : UnitOfflineSynchronizationSchedulerService.IOfflineSynchronizationPushbackStrategy
    {
        private const int SmartCmpExtensionType = 8;

        /// <summary>
        /// Holds the units that asked while the backoff window was open; a unit is removed only
        /// when it asks again after the window has closed.
        /// </summary>
        static readonly HashSet<Guid> waitingForBackoff = new HashSet<Guid>();
        private readonly ILogger Logger;

        private readonly TimeSpan m_backoff;
        private readonly AccessControlOfflineSyncConfig m_config;

        public OfflineSynchronizationPushbackFromConfigurationStrategy(AccessControlOfflineSyncConfig config)
        {
            m_config = config;
            m_backoff = config.Backoff;
            Logger = GlobalLogManager.GetClassLogger(typeof(OfflineSynchronizationPushbackFromConfigurationStrategy));
        }


        public TimeSpan PushbackForType(Unit unit, DateTime tsUtc, OfflineSynchronizationOperationType type)
        {
            TimeSpan debouncePeriod = unit.Configuration.ExtensionType == SmartCmpExtensionType ? m_config.SMCDebounce : m_config.Debounce;
            TimeSpan antipassbackDebouncePeriod = m_config.ExemptAntipassbackDebounce;
            DateTime backedOff = EarliestAdmissibleSynchronization(unit);
            // Negative once the window has closed, so the debounce period is then always returned.
            TimeSpan backoffSpan = backedOff - DateTime.UtcNow;

            // Anticipated operations use the antipassback debounce; every other type uses the
            // extension-based debounce.
            TimeSpan appliedPeriod = (type == OfflineSynchronizationOperationType.Anticipated) ? antipassbackDebouncePeriod : debouncePeriod;
            if (appliedPeriod < backoffSpan)
            {
                Logger.TraceInformation("Waiting until backoff: pushed back until {0} ({1} seconds)", backedOff, backoffSpan.TotalSeconds);
                return backoffSpan;
            }
            return appliedPeriod;
        }

        private DateTime EarliestAdmissibleSynchronization(Unit unit)
        {
            DateTime backedOffSync = (Subsystem.FirstUnitConnectionUtc ?? DateTime.UtcNow) + m_backoff;
            if (DateTime.UtcNow < backedOffSync)
            {
                int counter;
                lock (waitingForBackoff)
                {
                    // Read before adding; a unit already in the set counts itself, and adding it
                    // again does not change the count.
                    counter = waitingForBackoff.Count;
                    waitingForBackoff.Add(unit.EntityGuid);
                }
                /* Each full group of ten units already waiting adds a third of the backoff. */
                double ratio = (counter / 10) * 0.33;
                // Example: 25 units already waiting gives 25 / 10 = 2 in integer division, so
                // 0.66; with a 10-minute backoff this adds about 6.6 minutes.
                backedOffSync += TimeSpan.FromMilliseconds(ratio * m_backoff.TotalMilliseconds);
            }
            else
            {
                lock (waitingForBackoff)
                {
                    waitingForBackoff.Remove(unit.EntityGuid);
                }
            }
            return backedOffSync;
        }
    }
}
