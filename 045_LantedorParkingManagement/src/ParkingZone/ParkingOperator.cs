/*
 * Tracks the live parking sessions of one parking zone and turns license plate reads into session
 * activity. An entry read builds and starts a new session, an exit read is matched to a tracked
 * session by plate and passed to its state machine, and a session's completion event removes it
 * from the list. The session list is an immutable list swapped under a lock, so statistics,
 * matching and enforcement enumerate a snapshot without locking. A one-second timer publishes
 * occupancy whenever it changes. Capacity threshold checks run after sessions are added or removed
 * and when the threshold setting changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.LicensePlateManagement.Core.Diagnostics;
using Lantedor.ParkingManagement.Configuration;
using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.ParkingManagement.Extensions;
using Lantedor.ParkingManagement.Helper;
using Lantedor.ParkingManagement.Matching;
using Lantedor.ParkingManagement.Models;
using Lantedor.ParkingManagement.ParkingSessions;
using Lantedor.ParkingManagement.ParkingSessions.Factory;
using Lantedor.ParkingManagement.ParkingSessions.StateMachine;
using Lantedor.ParkingManagement.Services;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Diagnostics.Logging;
using Lantedor.Threading.Tasks;

namespace Lantedor.ParkingManagement.ParkingZone
{
    /// <summary>
    /// Represents a <see cref="IParkingOperator"/>
    /// </summary>
    public class ParkingOperator : IParkingOperator
    {
        #region Fields

        /// <summary>
        /// Guards reading and updating m_lastCapacityEventInfo, so a capacity check and a threshold
        /// reset triggered by configuration do not interleave.
        /// </summary>
        private readonly Object m_capacityThresholdLock = new Object();
        private readonly IConfigurationManager m_configurationManager;
        private readonly IDatabaseService m_databaseService;
        private readonly IParkingZoneEventsService m_eventService;
        private readonly CapacityEventHistory m_lastCapacityEventInfo;
        private readonly ILevenshteinDistanceMatcher m_levenshteinMatcher;
        private readonly IInstanceLogger m_logger;
        private readonly Timer m_occupancyTimer;
        /// <summary>
        /// Held only while swapping m_parkingSessions; writers build a new immutable list, so a
        /// concurrent add and remove cannot lose each other's change.
        /// </summary>
        private readonly Object m_parkingSessionLock = new Object();
        private readonly IParkingSessionFactory m_parkingSessionFactory;
        private bool m_isDisposed;
        /// <summary>
        /// Starts null, so the first timer tick always publishes occupancy.
        /// </summary>
        private ParkingStatistic m_lastOccupancy;
        private ImmutableList<IParkingSession> m_parkingSessions = ImmutableList<IParkingSession>.Empty;

        /// <summary>
        /// Delay (in millisecond) between occupancy verification.
        /// </summary>
        public const int OccupancyTimerInterval = 1000;

        #endregion

        #region Properties
        /// <summary>
        /// Gets the parking sessions
        /// </summary>
        public IEnumerable<IParkingSession> ParkingSessions => m_parkingSessions;

        /// <summary>
        /// Gets the parking zone .
        /// </summary>
        public IBOParkingZone ParkingZone { get; }

        /// <summary>
        /// Counts the snapshot current at the call, which holds every session added and not yet
        /// removed by its completion event.
        /// </summary>
        private int ActiveSessionsCount => ParkingSessions.Count();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ParkingOperator"/> class.
        /// </summary>
        /// <param name="parkingZone">The parking zone.</param>
        /// <param name="matcher">The matcher.</param>
        /// <param name="parkingSessionFactory">The parking session factory.</param>
        /// <param name="eventService">The event service.</param>
        /// <param name="databaseService">The database service.</param>
        /// <param name="configurationManager">The configuration manager.</param>
        public ParkingOperator(
            IBOParkingZone parkingZone,
            ILevenshteinDistanceMatcher matcher,
            IParkingSessionFactory parkingSessionFactory,
            IParkingZoneEventsService eventService,
            IDatabaseService databaseService,
            IConfigurationManager configurationManager)
        {
            m_logger = LoggerFactory.Build(this);

            ParkingZone = parkingZone;
            m_levenshteinMatcher = matcher;
            m_parkingSessionFactory = parkingSessionFactory;
            m_eventService = eventService;
            m_databaseService = databaseService;
            m_lastCapacityEventInfo = new CapacityEventHistory();
            m_configurationManager = configurationManager;
            // Removed again in Dispose; only changes to the threshold percentage are acted on.
            m_configurationManager.PropertyChanged += OnConfigurationChanged;
            m_occupancyTimer = new Timer(OnOccupancyTimerTick);
            // First tick comes after one second; the handler itself stops and rearms the timer
            // around its work.
            m_occupancyTimer.Change(OccupancyTimerInterval, OccupancyTimerInterval);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Unhandled all event and dispose this instance
        /// </summary>
        public void Dispose()
        {
            if (m_isDisposed)
            {
                return;
            }

            m_isDisposed = true;

            m_configurationManager.PropertyChanged -= OnConfigurationChanged;
            m_occupancyTimer.Dispose();

            // Disposes each session in the snapshot taken at this point.
            ParkingSessions.ForEach(p => { p.Dispose(); });

            m_logger.Dispose();
        }

        #endregion

        #region Private methods

        private void OnConfigurationChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IConfigurationManager.CapacityThresholdPercentage))
            {
                return;
            }

            lock (m_capacityThresholdLock)
            {
                // The history is reset before the check below runs, so the check that follows is
                // evaluated against the new percentage.
                m_lastCapacityEventInfo.ResetHasRaisedEvent();
            }

            CheckMaxCapacity();
        }

        private void OnOccupancyTimerTick(object state)
        {
            // Stops the timer for the length of this handler so a slow tick cannot overlap the
            // next one.
            m_occupancyTimer.Change(Timeout.Infinite, Timeout.Infinite);

            try
            {
                var occupancy = GetStatistics();
                // Relies on ParkingStatistic equality; a notification goes out only when the new
                // statistics differ from the last published ones.
                if (!Equals(occupancy, m_lastOccupancy))
                {
                    m_lastOccupancy = occupancy;
                    m_eventService.RaiseOccupancyNotification(
                        occupancy.Id,
                        occupancy.VehiclesTotal,
                        occupancy.VehiclesWithInLotViolation,
                        occupancy.VehiclesEnforced,
                        DateTime.UtcNow);
                }
            }
            catch (Exception exception)
            {
                m_logger.Error?.Trace("Unexpected exception in OnOccupancyTimerTick", exception);
            }
            finally
            {
                // The timer is not rearmed once Dispose has run, since it is disposed by then.
                if (!m_isDisposed)
                {
                    m_occupancyTimer.Change(OccupancyTimerInterval, OccupancyTimerInterval);
                }
            }
        }

        /// <summary>
        /// Handler for a session's ParkingSessionCompleted event; e.Data carries the session id,
        /// and an id not in the current list is ignored.
        /// </summary>
        private void OnParkingSessionCompleted(object sender, EventArgs<Guid> e)
        {
            var parkingSession = ParkingSessions.FirstOrDefault(p => p.Id == e.Data);
            if (parkingSession != null)
            {
                m_logger.Info?.Trace($"Parking session completed for {parkingSession}. Session removed from the list.");
                lock (m_parkingSessionLock)
                {
                    m_parkingSessions = m_parkingSessions.Remove(parkingSession);
                }
                // Unsubscribing leaves no operator handler on the finished session's state
                // machine; the capacity check then sees the reduced count.
                parkingSession.StateMachine.ParkingSessionCompleted -= OnParkingSessionCompleted;

                CheckMaxCapacity();
            }
        }

        /// <summary>
        /// Enforces violation for a list of parking sessions
        /// </summary>
        /// <param name="sessionIds">Sessions to enforce</param>
        public Task EnforceViolationsAsync(ICollection<Guid> sessionIds)
        {
            Guard.ArgumentNotNull(sessionIds, nameof(sessionIds));

            m_logger.Info?.Trace($"Attempting to enforce {sessionIds.Count} violations for {ParkingZone.Name}");

            // Only sessions that are tracked, listed in sessionIds and currently InViolation are
            // enforced; every other id, including unknown ones, is logged as skipped below.
            var sessionsToEnforce = ParkingSessions.Where(
                s => sessionIds.Contains(s.Id) &&
                     s.StateMachine.CurrentState == SessionState.InViolation).ToList();

            sessionIds.Except(sessionsToEnforce.Select(s => s.Id))
                .ForEach(
                    id =>
                    {
                        m_logger.Info?.Trace(
                            $"Skipping enforcement for session {id}. Not in violation or is completed");
                    });

            // All enforcements run concurrently; with nothing to enforce, Task.WhenAll with no
            // tasks returns an already completed task.
            return sessionsToEnforce.Any()
                ? Task.WhenAll(sessionsToEnforce.Select(s => s.StateMachine.TriggerViolationEnforcedAsync()))
                : Task.WhenAll();
        }

        /// <summary>
        /// Gets the current parking statistics.
        /// </summary>
        public ParkingStatistic GetStatistics()
        {
            // Capacity is cast to int; each count enumerates the list current at the moment it
            // runs, so a change between them is reflected in the later counts only.
            return new ParkingStatistic
            {
                Capacity = (int)ParkingZone.Capacity,
                Id = ParkingZone.EntityGuid,
                Name = ParkingZone.Name,
                VehiclesTotal = ActiveSessionsCount,
                VehiclesWithInLotViolation = ParkingSessions.Count(p => p.StateMachine.CurrentState == SessionState.InViolation),
                VehiclesEnforced = ParkingSessions.Count(p => p.StateMachine.CurrentState == SessionState.Enforced)
            };
        }

        /// <summary>
        /// Processes the read event asynchronous.
        /// </summary>
        /// <param name="readEvent">The read event.</param>
        /// <param name="isEntrance">if set to <c>true</c> [is entrance].</param>
        public async Task ProcessReadEventAsync(LprReadEvent readEvent, bool isEntrance)
        {
            // Any exception from conversion, entry or exit handling is logged and not rethrown, so
            // callers do not see processing failures.
            try
            {
                m_logger.Info?.Trace(
                    $"Processing read: {readEvent.Timestamp} - {readEvent.Plate?.Value ?? "Unknown"} ({readEvent.InternalId}) - {(isEntrance ? "Entering" : "Exiting")}");

                var vehicle = readEvent.ToVehicle();
                if (isEntrance)
                {
                    ProcessEntryVehicle(vehicle);
                }
                else
                {
                    await ProcessExitVehicleAsync(vehicle);
                }
            }
            catch (Exception exception)
            {
                m_logger.Error?.Trace(
                    exception,
                    "Exception occurred processing the new entry or exit read");
            }
        }

        /// <summary>
        /// Empty the inventory
        /// </summary>
        public async Task ResetInventoryAsync()
        {
            var parkingZoneId = ParkingZone.EntityGuid;
            var eventTimestamp = DateTime.UtcNow;
            m_logger.Info?.Trace($"Resetting parking zone inventory for {ParkingZone.Name}");

            // Every tracked session gets an inventory reset trigger concurrently; the zone reset
            // event is built after all finish but carries the timestamp taken before them.
            await Task.WhenAll(ParkingSessions.Select(s => s.StateMachine.TriggerInventoryResetAsync()));

            var parkingZoneEvent = m_eventService.BuildParkingZoneInventoryResetEvent(parkingZoneId, eventTimestamp);
            await RaiseAndSaveParkingZoneEventAsync(parkingZoneEvent);
        }

        /// <summary>
        /// Restores parking sessions from the database.
        /// </summary>
        public void Restore(IList<IParkingSession> parkingSessions)
        {
            Guard.ArgumentNotNull(parkingSessions, nameof(parkingSessions));

            // The whole list is validated before anything is added, so one session from another
            // zone rejects the entire restore with nothing added.
            if (parkingSessions.ToList().Any(p => p.ParkingZoneId != ParkingZone.EntityGuid))
            {
                throw new System.InvalidOperationException("Trying to restore session not owned by the parking zone");
            }

            parkingSessions.ForEach(
                p =>
                {
                    // Capacity checks are skipped while restoring, so reloading sessions does not
                    // raise a threshold event.
                    AddParkingSession(p, false);
                });
        }

        public override string ToString()
        {
            var parkingStatistics = GetStatistics();

            return $"{parkingStatistics.Name}: Occupancy: {parkingStatistics.VehiclesTotal}/{parkingStatistics.Capacity}, " +
                   $"Violations: {parkingStatistics.VehiclesWithInLotViolation}, {m_lastCapacityEventInfo}";
        }

        #endregion

        #region Parking session methods

        /// <summary>
        /// Subscribes to completion before adding and starting the session, and adds before
        /// StartOrResume, so a session that completes during start is still found and removed by
        /// the handler.
        /// </summary>
        private void AddParkingSession(IParkingSession parkingSession, bool checkMaxCapacity)
        {
            parkingSession.StateMachine.ParkingSessionCompleted += OnParkingSessionCompleted;
            lock (m_parkingSessionLock)
            {
                m_parkingSessions = m_parkingSessions.Add(parkingSession);
            }
            parkingSession.StateMachine.StartOrResume();
            if (checkMaxCapacity)
            {
                CheckMaxCapacity();
            }

            m_logger.Info?.Trace($"Session started : {parkingSession}");
        }

        private void CheckMaxCapacity()
        {
            bool raiseEvent;
            var vehicleCount = ActiveSessionsCount;
            var percentage = m_configurationManager.CapacityThresholdPercentage;
            var parkingCapacity = ParkingZone.Capacity;

            lock (m_capacityThresholdLock)
            {
                // Compares in scaled integer form instead of dividing: with capacity 200 and 80
                // percent, 160 vehicles gives 16000 >= 16000 and reaches the threshold, while 159
                // gives 15900 and does not.
                var hasReachedThreshold = vehicleCount * 100 >= parkingCapacity * percentage;

                // An event is raised only when the threshold is reached and the history reports
                // none already raised for the current capacity; the history is updated with this
                // result under the same lock.
                raiseEvent = !m_lastCapacityEventInfo.HasRaiseEvent(parkingCapacity) && hasReachedThreshold;

                m_lastCapacityEventInfo.SetHasRaisedEvent(hasReachedThreshold, parkingCapacity);
            }

            if (raiseEvent)
            {
                m_logger.Info?.Trace(
                    $"{percentage}% capacity threshold reached for {ParkingZone.Name} (vehicles: {vehicleCount} capacity: {parkingCapacity})");

                var parkingZoneEvent = m_eventService.BuildCapacityThresholdEvent(
                    ParkingZone.EntityGuid,
                    DateTime.UtcNow,
                    vehicleCount,
                    (int)parkingCapacity,
                    percentage);
                // The save and notification are not awaited, so CheckMaxCapacity returns before
                // the database write finishes.
                TaskEx.FireAndForget(RaiseAndSaveParkingZoneEventAsync(parkingZoneEvent));
            }
        }

        private void ProcessEntryVehicle(Vehicle entry)
        {
            // Matches on the exact entry plate; a matching session gets a re-entry trigger, and a
            // new session is still built and added for this entry afterwards.
            var restarted = ParkingSessions.FirstOrDefault(p => p.EntryVehicle.PlateNumber == entry.PlateNumber);
            if (restarted != null)
            {
                m_logger.Info?.Trace($"Second entry for Vehicle {entry.PlateNumber}. Replacing previous entry.");
                restarted.StateMachine.TriggerVehicleReentry(entry);
            }

            // The true flag goes with an entry vehicle; ProcessExitVehicleAsync passes false when
            // building a session from an exit with no match.
            var parkingSession = m_parkingSessionFactory.Build(ParkingZone, entry, true);
            AddParkingSession(parkingSession, true);
        }

        private async Task ProcessExitVehicleAsync(Vehicle exit)
        {
            // Try to match the plate in the lpr event with the plate in the list
            var matchingSession = await m_levenshteinMatcher.MatchAsync(ParkingSessions, exit.PlateNumber);
            // The matcher compares the exit plate against the tracked sessions by Levenshtein
            // distance, so a plate read that differs slightly can still find its session; null
            // means no session matched.
            if (matchingSession != null)
            {
                matchingSession.StateMachine.TriggerVehicleExited(exit);
            }
            else
            {
                // If the vehicle is not found, it is unknown, simply start the session with no entry
                // When it exits, it will be unknown
                m_logger.Info?.Trace($"Unknown Vehicle exit the parking : {exit}");
                // This exit-only session is started but neither added to m_parkingSessions nor
                // subscribed for completion, so it never counts toward occupancy or capacity.
                var parkingSession = m_parkingSessionFactory.Build(ParkingZone, exit, false);
                parkingSession.StateMachine.StartOrResume();
            }
        }

        #endregion

        #region Hardware Event and Database methods

        /// <summary>
        /// Null events are ignored; the event is raised only after a successful save, carrying the
        /// database id, while a failed save is logged and nothing is raised.
        /// </summary>
        private async Task RaiseAndSaveParkingZoneEventAsync(ParkingZoneEvent parkingZoneEvent)
        {
            if (parkingZoneEvent != null)
            {
                // Save the event in the Lantedor.ParkingManagement database, since it is being generated by the llpr in a client application
                var e = await m_databaseService.CreateParkingZoneEventAsync(parkingZoneEvent);
                if (e != null)
                {
                    // Let's assigned the parking zone event to the newly created parking zone event
                    parkingZoneEvent.Id = e.Id;

                    m_eventService.RaiseParkingZoneEvent(parkingZoneEvent);
                }
                else
                {
                    m_logger.Error?.Trace($"Parking event creation failed. Parking zone: {ParkingZone.Name}");
                }
            }
        }

        #endregion
    }
}
