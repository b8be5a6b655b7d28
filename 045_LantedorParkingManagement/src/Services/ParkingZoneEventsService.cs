/*
 * Builds parking zone events and session events for zones that the proxy returns as owned. Each
 * event gets the zone's time zone and a local timestamp converted from UTC. The builders return
 * null when the zone lookup fails, so callers must handle a null event. Raising a zone event
 * passes it through the filter list first, and only events that no filter rejects reach the proxy.
 * Occupancy notifications skip the filters.
 */
namespace Lantedor.ParkingManagement.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Lantedor.Diagnostics.Logging;
    using Lantedor.LicensePlateManagement.Core.Diagnostics;
    using Lantedor.LicensePlateManagement.DataSet;
    using Lantedor.Synergis.Routables.Events;
    using Lantedor.ParkingManagement.ParkingSessions.Factory;
    using Lantedor.ParkingManagement.ParkingSessions.StateMachine;
    using Lantedor.ParkingManagement.Proxy;
    using Lantedor.ParkingManagement.Events;
    using Lantedor.ParkingManagement.ParkingSessions;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

    public class ParkingZoneEventsService : IParkingZoneEventsService
    {
        /// <summary>
        /// The session event factory.
        /// </summary>
        private readonly IParkingSessionEventFactory m_parkingSessionEventFactory;

        /// <summary>
        /// The parking management proxy.
        /// </summary>
        private readonly IParkingManagementProxy m_pmProxy;

        /// <summary>
        /// The read repository
        /// </summary>
        private readonly IReadRepository m_readRepository;

        /// <summary>
        /// The logger
        /// </summary>
        private readonly IInstanceLogger m_logger;

        /// <summary>
        /// The events fillters.
        /// </summary>
        private readonly IList<IParkingZoneEventFilter> m_eventFilters;

        /// <summary>
        /// Gets a value indicating whether the object has been disposed.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParkingZoneEventsService"/> class.
        /// </summary>
        /// <param name="parkingSessionEventFactory">The parking Session Event Factory Instance.</param>
        /// <param name="pmProxy">The Parking Management Proxy Instance</param>
        /// <param name="readRepository">The read repository instance</param>
        public ParkingZoneEventsService(IParkingSessionEventFactory parkingSessionEventFactory, IParkingManagementProxy pmProxy, IReadRepository readRepository)
        {
            // The service creates the logger itself and disposes it in Dispose.
            m_logger = LoggerFactory.Build(this);
            m_pmProxy = pmProxy;
            m_readRepository = readRepository;
            m_parkingSessionEventFactory = parkingSessionEventFactory;
            // RaiseParkingZoneEvent checks the filters in list order. The first filter that
            // rejects an event blocks it. Only the real-time filter is registered here.
            m_eventFilters = new List<IParkingZoneEventFilter>
            {
                new RealTimeEventFilter(),
            };
        }

        /// <inheritdoc cref="IParkingZoneEventsService.BuildParkingZoneInventoryResetEvent(Guid, DateTime)"/>
        public ParkingZoneEvent BuildParkingZoneInventoryResetEvent(Guid parkingZoneId, DateTime timestampUtc)
        {
            // Returns null when the proxy does not return the zone as owned.
            return this.BuildBaseParkingZoneEvent<ParkingZoneInventoryResetEvent>(parkingZoneId, timestampUtc);
        }

        /// <inheritdoc cref="IParkingZoneEventsService.BuildCapacityThresholdEvent(Guid, DateTime, int, int, int)"/>
        public ParkingZoneEvent BuildCapacityThresholdEvent(Guid parkingZoneId, DateTime timestampUtc, int vehicles, int capacity, int capacityThreshold)
        {
            var parkingZoneCapacityThresholdEvent = this.BuildBaseParkingZoneEvent<ParkingZoneCapacityThresholdEvent>(parkingZoneId, timestampUtc);
            // The base builder returns null for unknown zones, so the threshold fields are set
            // only on a built event.
            if (parkingZoneCapacityThresholdEvent != null)
            {
                parkingZoneCapacityThresholdEvent.Vehicles = vehicles;
                parkingZoneCapacityThresholdEvent.Capacity = capacity;
                parkingZoneCapacityThresholdEvent.CapacityThreshold = capacityThreshold;
            }

            return parkingZoneCapacityThresholdEvent;
        }

        /// <inheritdoc cref="IParkingZoneEventsService.BuildSessionEvent( IParkingSession, SessionState, SessionTrigger, DateTime, DateTime?, string)"/>
        public ParkingSessionEvent BuildSessionEvent(IParkingSession parkingSession, SessionState state, SessionTrigger trigger, DateTime timestampUtc, DateTime? expirationUtc = null, string xmlAttribute = null)
        {
            Guard.ArgumentNotNull(parkingSession, nameof(parkingSession));

            var parkingZone = m_pmProxy.GetOwnedParkingZone(parkingSession.ParkingZoneId);
            // An unowned or unknown zone is traced at info level only, and no event is built.
            if (parkingZone == null)
            {
                m_logger.Info?.Trace($"Parking zone '{parkingSession.ParkingZoneId}' not found");
                return null;
            }

            // Read fields come from the latest stage present: the reentry read, else the exit
            // read, else the entry read. A session with entry and exit reads but no reentry uses
            // the exit read.
            var header = parkingSession.ReentryVehicle ?? parkingSession.ExitVehicle ?? parkingSession.EntryVehicle;

            // The factory chooses the concrete event object from the state and trigger pair. The
            // shared fields are then filled in below.
            var parkingSessionEvent = this.m_parkingSessionEventFactory.Build(state, trigger);
            parkingSessionEvent.SessionId = parkingSession.Id;
            // The zone id is taken from the resolved zone's EntityGuid, not from the session.
            parkingSessionEvent.ParkingZoneId = parkingZone.EntityGuid;
            parkingSessionEvent.SourceTimeZone = parkingZone.TimeZone;
            parkingSessionEvent.Timestamp = timestampUtc;
            // Conversion uses the zone's time zone id. FindSystemTimeZoneById throws when the host
            // does not know that id. Example: 12:00 UTC in a zone fixed at UTC-5 gives 07:00
            // local.
            parkingSessionEvent.TimestampLocal = TimeZoneInfo.ConvertTimeFromUtc(timestampUtc, TimeZoneInfo.FindSystemTimeZoneById(parkingSessionEvent.SourceTimeZone.Id));
            parkingSessionEvent.ReadId = header.Id;
            parkingSessionEvent.InternalReadId = header.InternalId;
            parkingSessionEvent.DeviceId = header.DeviceId;
            parkingSessionEvent.ReadTimestamp = header.TimestampUtc;
            parkingSessionEvent.PlateNumber = header.PlateNumber;
            parkingSessionEvent.PlateState = header.PlateState;
            parkingSessionEvent.InternalReadId = header.InternalId;
            parkingSessionEvent.ExpirationTimestamp = expirationUtc;
            parkingSessionEvent.AttributesXml = xmlAttribute;
            // A session without a rule gets Guid.Empty as its rule id.
            parkingSessionEvent.ParkingZoneRuleId = parkingSession.Rule?.ParkingZoneRuleId ?? Guid.Empty;

            return parkingSessionEvent;
        }

        /// <inheritdoc cref="IParkingZoneEventsService.RaiseParkingZoneEvent(ParkingZoneEvent)"/>
        public void RaiseParkingZoneEvent(ParkingZoneEvent parkingZoneEvent)
        {
            // FirstOrDefault stops at the first rejecting filter, so later filters are not asked
            // once one matches.
            var filteredOutBy = this.m_eventFilters.FirstOrDefault(f => f.IsFilteredOut(parkingZoneEvent));

            if (filteredOutBy != null)
            {
                // A rejected event is never forwarded. Its reason is traced only when the Debug
                // tracer is non-null.
                m_logger.Debug?.Trace(filteredOutBy.GetFilteredOutReason(parkingZoneEvent));
            }
            else
            {
                m_pmProxy.RaiseParkingZoneEvent(parkingZoneEvent);
            }
        }

        /// <inheritdoc cref="IParkingZoneEventsService.RaiseOccupancyNotification(Guid, int, int, int, DateTime)"/>
        public void RaiseOccupancyNotification(Guid parkingZoneId, int vehicleCount, int violationCount, int enforcedCount, DateTime timestamp)
        {
            // Forwarded directly to the proxy, with no filter check and no zone lookup.
            this.m_pmProxy.RaiseOccupancyNotification(parkingZoneId, vehicleCount, violationCount, enforcedCount, timestamp);
        }

        /// <summary>
        /// Builds the base parking zone event.
        /// </summary>
        /// <typeparam name="TParkingZoneEvent">The type of event</typeparam>
        /// <param name="parkingZoneId">The parking zone ID.</param>
        /// <param name="timestampUtc">The timestamp UTC.</param>
        /// <returns>The Built parking zone event.</returns>
        private TParkingZoneEvent BuildBaseParkingZoneEvent<TParkingZoneEvent>(Guid parkingZoneId, DateTime timestampUtc)
            where TParkingZoneEvent : ParkingZoneEvent, new()
        {
            // Same owned-zone lookup as BuildSessionEvent. A miss logs at info level and yields
            // null.
            var parkingZone = this.m_pmProxy.GetOwnedParkingZone(parkingZoneId);
            if (parkingZone == null)
            {
                this.m_logger.Info?.Trace($"Parking zone '{parkingZoneId}' not found");
                return null;
            }

            // The new() constraint lets one method create any concrete zone event type.
            // Type-specific fields are left for the caller to set, as BuildCapacityThresholdEvent
            // does.
            var parkingZoneEvent = new TParkingZoneEvent
            {
                ParkingZoneId = parkingZoneId,
                SourceTimeZone = parkingZone.TimeZone,
                Timestamp = timestampUtc,
                TimestampLocal = TimeZoneInfo.ConvertTimeFromUtc(timestampUtc, TimeZoneInfo.FindSystemTimeZoneById(parkingZone.TimeZone.Id)),
            };

            return parkingZoneEvent;
        }

        /// <inheritdoc cref="IDisposable.Dispose()"/>
        public void Dispose()
        {
            // Repeated Dispose calls return here, so the logger is disposed only once.
            if (m_disposed)
            {
                return;
            }

            m_disposed = true;
            m_logger.Dispose();
        }
    }
}
