/*
 * Builds session and zone events and raises them, along with occupancy notifications, through a
 * disposable service.
 */
using System;
using Lantedor.ParkingManagement.ParkingSessions;
using Lantedor.ParkingManagement.ParkingSessions.StateMachine;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.ParkingManagement.Services
{
    public interface IParkingZoneEventsService : IDisposable
    {
        /// <summary>
        /// The expiration and xmlAttribute parameters are optional and default to null, which
        /// matches the nullable expiration in ITransitionWorkflow.ProcessAsync.
        /// </summary>
        ParkingSessionEvent BuildSessionEvent(
            IParkingSession parkingSession,
            SessionState state,
            SessionTrigger trigger,
            DateTime timestampUtc,
            DateTime? expirationUtc = null,
            string xmlAttribute = null);

        ParkingZoneEvent BuildParkingZoneInventoryResetEvent(Guid parkingZoneId, DateTime timestampUtc);

        /// <summary>
        /// Takes the active session count, the capacity and the threshold as plain integers,
        /// alongside the zone id and a UTC timestamp.
        /// </summary>
        ParkingZoneEvent BuildCapacityThresholdEvent(Guid parkingZoneId, DateTime timestampUtc, int activeSessions, int capacity, int capacityThreshold);

        void RaiseParkingZoneEvent(ParkingZoneEvent parkingZoneEvent);

        void RaiseOccupancyNotification(Guid parkingZoneId, int vehicleCount, int violationCount, int enforcedVehiclesCount, DateTime timestamp);
    }
}
