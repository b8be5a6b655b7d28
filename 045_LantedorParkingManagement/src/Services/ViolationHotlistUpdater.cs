namespace Lantedor.ParkingManagement.Services
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Linq;

    using Lantedor.Diagnostics.Logging;
    using Lantedor.LicensePlateManagement.Core.Diagnostics;
    using Lantedor.ParkingManagement.Extensions;
    using Lantedor.ParkingManagement.ParkingZone;
    using Lantedor.ParkingManagement.ParkingSessions.StateMachine;
    using Lantedor.ParkingManagement.Proxy;

    /// <summary>
    /// Every minute, writes the in-violation vehicles of each running hotlist to that hotlist's
    /// content file.
    /// </summary>
    public class ViolationHotlistUpdater : IViolationHotlistUpdater
    {
        /// <summary>
        /// Default time before updating the hotlists.
        /// </summary>
        private static readonly TimeSpan UpdateHotlistsDelay = TimeSpan.FromSeconds(60.0);

        /// <summary>
        /// The tick delay to use when immediate execution is needed.
        /// </summary>
        private static readonly TimeSpan ImmediateTickDelay = TimeSpan.FromMilliseconds(10.0);

        /// <summary>
        /// The update hotlists timer.
        /// </summary>
        private readonly Timer m_updateHotlistsTimer;

        /// <summary>
        /// A value indicating whether the object has been disposed.
        /// </summary>
        private bool m_isDisposed;

        /// <summary>
        /// Date of last update
        /// </summary>
        private DateTime m_lastUpdateHotlists;

        /// <summary>
        /// The logger.
        /// </summary>
        private readonly ILogger m_logger;

        /// <summary>
        /// Privat eparking management instance.
        /// </summary>
        private readonly IParkingsManager m_parkingManager;

        /// <summary>
        /// The parking management proxy.
        /// </summary>
        private readonly IParkingManagementProxy m_pmProxy;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViolationHotlistUpdater"/> class.
        /// </summary>
        /// <param name="pmProxy">The parking management proxy.</param>
        /// <param name="parkingManager">Parkings manager instance.</param>
        public ViolationHotlistUpdater(IParkingManagementProxy pmProxy, IParkingsManager parkingManager)
        {
            this.m_pmProxy = pmProxy;
            this.m_parkingManager = parkingManager;
            this.m_logger = LoggerFactory.Build(this);
            // The timer stays idle until Start is called.
            this.m_updateHotlistsTimer = new Timer(this.OnUpdateHotlistsTimerTick);
        }

        /// <summary>
        /// Dispose instance
        /// </summary>
        public void Dispose()
        {
            if (m_isDisposed)
            {
                return;
            }

            m_isDisposed = true;
            m_updateHotlistsTimer.Dispose();
            m_logger.Dispose();
        }

        /// <summary>
        /// Called when [update hotlists timer tick].
        /// /// </summary>
        /// <param name="state">The source of the event.</param>
        private void OnUpdateHotlistsTimerTick(object state)
        {
            if (m_isDisposed)
            {
                return;
            }

            // Recorded before the update, so the next delay counts from the start of this run
            // rather than from its end.
            m_lastUpdateHotlists = DateTime.UtcNow;
            // Stops the periodic schedule that Start set, so a slow update cannot overlap another
            // tick. ReinitiateTimer then rearms the timer as a one-shot.
            m_updateHotlistsTimer.Change(Timeout.Infinite, Timeout.Infinite);
            try
            {
                this.UpdateHotlists();
            }
            catch (Exception ex)
            {
                m_logger.TraceError("Can't update hotlists : {0}", ex.Message);
            }

            this.ReinitiateTimer();
        }

        /// <inheritdoc cref="IViolationHotlistUpdater.Start"/>
        public void Start()
        {
            this.m_updateHotlistsTimer.Change(UpdateHotlistsDelay, UpdateHotlistsDelay);
        }

        /// <summary>
        /// Updates the timer delay for the next tick.
        /// </summary>
        private void ReinitiateTimer()
        {
            // The elapsed time includes how long UpdateHotlists took, so the period stays close to
            // 60 seconds from start to start.
            var elapsedTimeSinceLastUpdate = DateTime.UtcNow.Subtract(m_lastUpdateHotlists);
            try
            {
                if (m_isDisposed)
                {
                    return;
                }

                // When an update took longer than the delay, the next run starts almost at once
                // (after 10 ms) instead of waiting again.
                if (elapsedTimeSinceLastUpdate > UpdateHotlistsDelay)
                {
                    this.m_updateHotlistsTimer.Change(ImmediateTickDelay, TimeSpan.Zero);
                }
                else
                {
                    // For example, an update that took 12 seconds leaves 48 seconds until the next
                    // tick.
                    this.m_updateHotlistsTimer.Change(UpdateHotlistsDelay.Subtract(elapsedTimeSinceLastUpdate), TimeSpan.Zero);
                }
            }
            catch (ObjectDisposedException)
            {
                // Catch when we just disposed the timer.
            }
        }

        /// <summary>
        /// Update the parking zone hotlists
        /// </summary>
        private void UpdateHotlists()
        {
            // Operators that share a hotlist are grouped so each file is written once, holding the
            // lines for all their zones.
            var hotlistEntities = this.m_parkingManager.ParkingOperators.GroupBy(pl => pl.ParkingZone.Hotlist);
            foreach (var parkingOperatorGroup in hotlistEntities)
            {
                // Do not try to get the group with Guid.Empty - we have some discreprancies on our data sometimes.
                if (parkingOperatorGroup.Key == Guid.Empty)
                {
                    continue;
                }

                var hotlist = m_pmProxy.GetHotlist(parkingOperatorGroup.Key);
                // Hotlists that are missing or not running are left untouched.
                if (hotlist == null || hotlist.RunningState != Lantedor.Synergis.Common.Enumerations.RunningState.Running)
                {
                    continue;
                }

                try
                {
                    m_logger.TraceInformation("Update in-lot violations in hotlist : {0}", hotlist.Name);

                    // The file is overwritten, not appended, so it holds only the vehicles
                    // currently in violation. A failure partway leaves a partial file, and the
                    // next hotlist is still processed.
                    using (var writer = new StreamWriter(hotlist.ContentFilePath))
                    {
                        foreach (var parkingOperator in parkingOperatorGroup)
                        {
                            var vehicles = parkingOperator.ParkingSessions
                                .Where(p => (p.StateMachine.CurrentState == SessionState.InViolation))
                                .Select(p => p.EntryVehicle);

                            foreach (var vehicle in vehicles)
                            {
                                // Each line is written as zone name;plate state;plate number.
                                writer.WriteLine("{0};{1};{2}", parkingOperator.ParkingZone.Name, vehicle.PlateState, vehicle.PlateNumber);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    m_logger.TraceError("Can't update hotlist {0} : {1}", hotlist.Name, ex.Message);
                }
            }
        }
    }
}
