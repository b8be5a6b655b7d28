/*
 * Records a parking session's state transition: ProcessAsync builds a session event from the
 * transition details and saves it through the database service. It then raises the event as a
 * parking zone notification carrying the saved id, appends the saved record to the session's event
 * list and, when exports are active for the destination state, exports the session. A semaphore
 * caps how many transitions are in progress at once across all sessions handled by this instance.
 * Dispose releases the logger and that semaphore once.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.LicensePlateManagement.Core.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.ParkingManagement.ParkingSessions.StateMachine;
using Lantedor.ParkingManagement.Services;
using Lantedor.Synergis.Routables.Events;
using Event = Lantedor.ParkingManagement.Database.Domain.Model.Event;
using Lantedor.ParkingManagement.Exports;

namespace Lantedor.ParkingManagement.ParkingSessions
{
    /// <summary>
    /// Logs the state change of a parking sessions.
    /// </summary>
    internal class TransitionWorkflow : ITransitionWorkflow
    {
        private readonly IDatabaseService m_databaseService;
        private readonly IParkingExportManager m_exportManager;
        private readonly IInstanceLogger m_logger;
        private readonly IParkingZoneEventsService m_parkingZoneEventsService;
        private bool m_isDisposed;

        /// <summary>
        /// Allows at most 20 concurrent ProcessAsync calls; a 21st caller waits asynchronously
        /// until a running call releases its slot in the finally block.
        /// </summary>
        private readonly SemaphoreSlim m_throttler = new SemaphoreSlim(20, 20);

        public TransitionWorkflow(
            IDatabaseService databaseService,
            IParkingZoneEventsService parkingZoneEventsService,
            IParkingExportManager exportManager)
        {
            m_logger = LoggerFactory.Build(this);
            m_databaseService = databaseService;
            m_parkingZoneEventsService = parkingZoneEventsService;
            m_exportManager = exportManager;
        }

        /// <summary>
        /// Unhandled all event of Session and dispose this instance
        /// </summary>
        public void Dispose()
        {
            if (m_isDisposed)
            {
                return;
            }

            m_isDisposed = true;
            m_logger.Dispose();
            m_throttler.Dispose();
        }

        /// <summary>
        /// Processes transitions from the current state to another state.
        /// </summary>
        public async Task<Event> ProcessAsync(
            IParkingSession session,
            SessionState destination,
            SessionTrigger trigger,
            DateTime timestampUtc,
            DateTime? expirationUtc,
            string xmlAttribute)
        {
            try
            {
                // Every later step, including the database write and the export, runs while
                // holding a slot, so the limit also bounds concurrent database and export work.
                await m_throttler.WaitAsync();
                m_logger.Debug?.Trace(
                    $"Processing transition {trigger}:{destination} for session: {session.IdentityPlateNumber}");

                var parkingSessionEvent = m_parkingZoneEventsService.BuildSessionEvent(
                    session,
                    destination,
                    trigger,
                    timestampUtc,
                    expirationUtc,
                    xmlAttribute);

                // Generated session event could be null
                if (parkingSessionEvent == null)
                {
                    return null;
                }

                // Save the event
                var parkingDbEvent = await m_databaseService.CreateParkingSessionEventAsync(parkingSessionEvent);
                // A failed save ends processing here: the event is neither raised nor added to the
                // session, and the caller gets null, just as when no event was built.
                if (parkingDbEvent == null)
                {
                    return null;
                }

                // Raise the event through the notification
                parkingSessionEvent.Id = parkingDbEvent.Id;
                // The notification goes out only after the database id has been copied onto the
                // event, so listeners see the same id as the stored record.
                m_parkingZoneEventsService.RaiseParkingZoneEvent(parkingSessionEvent);

                // Add it to the list of the event to be used by the xml export manager
                session.Events.Add(parkingDbEvent);

                // The saved event is already in session.Events when the export is requested, so
                // the export is asked for after the session's event list includes this transition.
                if (m_exportManager.IsSessionExportActive(destination))
                {
                    await m_exportManager.ExportSessionEventAsync(session, destination);
                }

                return parkingDbEvent;
            }
            finally
            {
                m_throttler.Release();
            }
        }
    }
}
