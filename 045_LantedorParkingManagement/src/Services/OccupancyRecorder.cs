namespace Lantedor.ParkingManagement.Services
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Lantedor.Diagnostics.Logging;
    using Lantedor.LicensePlateManagement.Core.Diagnostics;
    using Lantedor.ParkingManagement.Database.Domain.Model;
    using Lantedor.ParkingManagement.Exports;
    using Lantedor.ParkingManagement.Models;
    using Lantedor.ParkingManagement.ParkingZone;
    using Lantedor.ParkingManagement.Proxy;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Threading.Tasks;

    /// <summary>
    /// Records each owned zone's occupancy once a minute, on the minute, to the database and, when
    /// active, to the occupancy export.
    /// </summary>
    public class OccupancyRecorder : IOccupancyRecorder
    {
        /// <summary>
        /// The database service.
        /// </summary>
        private readonly IDatabaseService m_databaseService;

        /// <summary>
        /// The export manager
        /// </summary>
        private readonly IParkingExportManager m_exportManager;

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger m_logger;

        /// <summary>
        /// The manager.
        /// </summary>
        private readonly IParkingsManager m_parkingsManager;

        /// <summary>
        /// The pm proxy
        /// </summary>
        private readonly IParkingManagementProxy m_pmProxy;

        /// <summary>
        /// The recorder timer
        /// </summary>
        private readonly Timer m_recorderTimer;

        /// <summary>
        /// Gets a value indicating whether the object has been disposed.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="OccupancyRecorder"/> class.
        /// </summary>
        /// <param name="parkingsManager">The parkings manager.</param>
        /// <param name="pmProxy">The PM proxy.</param>
        /// <param name="databaseService">Database service</param>
        /// <param name="exportManager">The export manager.</param>
        public OccupancyRecorder(IParkingsManager parkingsManager, IParkingManagementProxy pmProxy, IDatabaseService databaseService, IParkingExportManager exportManager)
        {
            this.m_parkingsManager = parkingsManager;
            this.m_databaseService = databaseService;
            this.m_exportManager = exportManager;
            this.m_logger = LoggerFactory.Build(this);
            this.m_pmProxy = pmProxy;
            // The timer starts with no schedule. Start arms it, and each tick rearms it as a
            // one-shot timer.
            this.m_recorderTimer = new Timer(OnRecordOccupancyTimerTick);
        }

        /// <inheritdoc cref="IDisposable.Dispose()"/>
        public void Dispose()
        {
            if (m_disposed)
            {
                return;
            }

            m_disposed = true;
            this.m_recorderTimer.Dispose();
            this.m_logger.Dispose();
        }

        /// <summary>
        /// Handles the timer tick and calls the Recording of the occupancies.
        /// </summary>
        /// <param name="state">The State.</param>
        private void OnRecordOccupancyTimerTick(object state)
        {
            m_logger.TraceDebug("Enter OnRecordOccupancyTimerTick: " + DateTime.UtcNow);
            try
            {
                // The task is not awaited, so the catch below sees only synchronous failures from
                // starting it. Errors thrown after the first await are handled by FireAndForget.
                // Rearming does not wait for the recording to finish, so a run longer than a
                // minute can overlap the next one.
                RecordOccupancyAsync().FireAndForget();
            }
            catch (Exception e)
            {
                m_logger.TraceError(e, "RecordOccupancyTimer unexpected exception");
            }
            finally
            {
                // Runs even when recording fails to start, so the schedule keeps going.
                ReinitiateTimer();
            }
        }

        /// <inheritdoc cref="IOccupancyRecorder.Start"/>
        public void Start()
        {
            this.ReinitiateTimer();
        }

        /// <summary>
        /// Records the occupancies for all parkings zones.
        /// </summary>
        private async Task RecordOccupancyAsync()
        {
            var recordTimestamp = DateTime.UtcNow;

            // Remove seconds and milliseconds from it.
            recordTimestamp = new DateTime(recordTimestamp.Ticks - (recordTimestamp.Ticks % TimeSpan.TicksPerMinute), recordTimestamp.Kind);

            var parkingStatistics = m_parkingsManager.GetParkingsStatistics().ToList();

            foreach (var stat in parkingStatistics)
            {
                // Zones not owned here are skipped for the database but are still passed to the
                // export below.
                var parkingZone = this.m_pmProxy.GetOwnedParkingZone(stat.Id);
                if (parkingZone != null)
                {
                    var occupancy = new Occupancy
                    {
                        Capacity = stat.Capacity,
                        ZoneId = stat.Id,
                        TimestampUtc = recordTimestamp,
                        Timestamp = TimeZoneInfo.ConvertTimeFromUtc(recordTimestamp, TimeZoneInfo.FindSystemTimeZoneById(parkingZone.TimeZone.Id)),
                        TimeZoneId = parkingZone.TimeZone.Id,
                        Vehicles = stat.VehiclesTotal,
                        Violations = stat.VehiclesWithInLotViolation,
                        ViolationsEnforced = stat.VehiclesEnforced
                    };
                    // Inserts run one after another. A failure stops the remaining zones and the
                    // export for this tick.
                    await this.m_databaseService.CreateOccupancyAsync(occupancy);
                }
            }

            // Set timestamp for export
            parkingStatistics.ForEach(stat => stat.TimestampUtc = recordTimestamp);

            if (this.m_exportManager.IsOccupancyExportActive)
            {
                await this.m_exportManager.ExportOccupancyAsync(parkingStatistics);
            }
        }

        /// <summary>
        /// Updates the tick delay.
        /// </summary>
        private void ReinitiateTimer()
        {
            // Avoids rearming after Dispose, and the catch below covers a Dispose that races this
            // check.
            if (m_disposed) 
            {
                return;
            }

            // The delay runs to the next minute boundary, for example 60 - 42 = 18 seconds. At
            // second 0 it waits a full 60 seconds. A zero period makes the timer fire once.
            var seconds = 60 - DateTime.UtcNow.Second;

            try
            {
                this.m_recorderTimer.Change(TimeSpan.FromSeconds(seconds), TimeSpan.Zero);
            }
            catch (ObjectDisposedException)
            {
                // Catch when we just disposed the timer.
            }
        }
    }
}
