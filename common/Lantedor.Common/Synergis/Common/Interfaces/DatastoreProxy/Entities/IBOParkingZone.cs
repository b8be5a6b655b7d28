// Written from its callers in 045 (a parking zone, managed by one LPR role) and 050 (its cameras).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOParkingZone : IBOParkingDiagnostic
    {
        /// <summary>The LPR role that manages the zone.</summary>
        Guid LprManager { get; }
        bool Running { get; }
        uint Capacity { get; }
        TimeZoneInfo TimeZone { get; }
        /// <summary>The longest a session may last; zero: no limit.</summary>
        TimeSpan MaxInventoryDuration { get; }
        /// <summary>The zone's parking rules, in their order.</summary>
        IList<Guid> ParkingZoneRules { get; }
        /// <summary>The hotlist that in-violation plates are written to; empty: none.</summary>
        Guid Hotlist { get; }

        /// <summary>What the camera that read a plate is to the zone, given the direction the vehicle moved in.</summary>
        ParkingCameraPosition GetCameraDirectionForRead(Guid deviceId, ParkingCameraRelativeMotion relativeMotion);

        void SetRunningState(DateTime timestampUtc, RunningState runningState);

        void SendOccupancyNotification(int vehicles, int violations, int enforcedVehicles, DateTime timestampUtc);

        void AddCamera(Guid camera);

        void RemoveCamera(Guid camera);
    }
}
