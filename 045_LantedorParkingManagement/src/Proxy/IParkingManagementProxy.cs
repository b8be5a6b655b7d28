using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.ParkingManagement.Proxy
{
    /// <summary>
    /// Provides access to your plugin's configuration while encapsulating the details of the Core Platform framework.
    /// Similar to the Core Platform's IPlatformHandler, it is created and exposed to the core module implementation.
    /// Entities and commonly needed platform data, such as parking zone configuration, rules, hotlists, should be
    /// provided by this interface.
    /// This interface can also use interfaces passed in its constructor, in the plugin constructor, as needed to
    /// access or modify the commonly required data in your plugin.
    /// Core settings, such as the interval of recorded inventory, and event aggregation are examples
    /// of the type of settings that should be accessible through this platform handler.
    /// </summary>
    public interface IParkingManagementProxy : IDisposable
    {
        event EventHandler<ParkingEntityUpdatedEventArgs> ParkingZoneRunningStateChanged;

        event EventHandler<ParkingEntityUpdatedEventArgs> ParkingZoneAdded;

        event EventHandler<ParkingEntityUpdatedEventArgs> ParkingZoneRemoved;

        event EventHandler PbpPermitsChanged;

        /// <summary>
        /// Only the zones owned by this role.
        /// </summary>
        IEnumerable<IBOParkingZone> OwnedParkingZones { get; }

        /// <summary>
        /// Lookup methods for platform entities by id.
        /// </summary>
        IBOLprHotlistRule GetHotlist(Guid hotlistGuid);

        IBORole GetOwningRole();

        IBOParkingZone GetOwnedParkingZone(Guid parkingZoneGuid);

        bool EntityExist(Guid entityGuid);

        IBOParkingZoneRule GetParkingZoneRule(Guid parkingZoneRuleGuid);

        /// <summary>
        /// Permit ids that PbpPermitsChanged signals have changed.
        /// </summary>
        IEnumerable<Guid> GetPbPPermits();

        void RaiseParkingZoneEvent(ParkingZoneEvent parkingZoneEvent);

        /// <summary>
        /// Sends the current counts of vehicles, violations and enforced vehicles for one zone.
        /// </summary>
        void RaiseOccupancyNotification(Guid parkingZoneId, int vehicles, int violations, int enforcedVehicles, DateTime updateTimestamp);

        void LogParkingZoneActivityTrail(
            Guid parkingZone,
            Guid initiatorId,
            ActivityType activityType,
            int descriptionResourceId);

        /// <summary>
        /// Applies one running state to every owned zone at once.
        /// </summary>
        void ForceParkingZoneStates(RunningState runningState);

        void RefreshEntityStates();

        Guid RoleId { get; }

        Guid CurrentUserGuid { get; }

        /// <summary>
        /// When false, pay-by-plate checks are not available.
        /// </summary>
        bool SupportPayByPlateSync { get; }
    }
}
