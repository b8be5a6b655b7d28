// Members of the Directory's entities that the access-control client module (039) reads and writes: its door
// commands (unlock, override of the unlock schedule) and the door and area contents.
using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.AccessManager;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public partial interface IBODoor
    {
        /// <summary>The access-control unit that controls the door; empty for none.</summary>
        Guid MainUnit { get; set; }

        /// <summary>True when the door's unit opens it even while the unit is offline.</summary>
        bool SupportsOfflineOpenDoor { get; }

        /// <summary>Asks the door's owner to unlock it once (a manual unlock), in the event transaction given.</summary>
        void ForceOpenDoor(int transaction);

        /// <summary>Replaces the door's behavior of that type.</summary>
        void UpdateBehavior(DoorBehavior behavior);

        /// <summary>What the door does when it is forced open, or held open too long (events, reader buzzer).</summary>
        DoorForcedBehavior DoorForcedBehavior { get; set; }
        DoorHeldBehavior DoorHeldBehavior { get; set; }

        // The door's timing (seconds) and masking settings, as its property page edits them.
        uint NormalGrantTime { get; set; }
        uint ExtendedGrantTime { get; set; }
        uint EntrySensorStandardGrantTime { get; set; }
        uint EntrySensorExtendedGrantTime { get; set; }
        uint RexHoldOffAfterClosedDelay { get; set; }
        uint RexHoldOffAfterGrantDelay { get; set; }
        uint MaximumDelayBetweenSwipes { get; set; }
        uint DoorRelockDelay { get; set; }
        bool RexHoldoffWhileOpened { get; set; }
        bool DoorRelockOnClose { get; set; }
        bool MaskAccessWhenUnlockedBySchedule { get; set; }
        bool MaskDoorOpenTooLongWhenUnlockedBySchedule { get; set; }
    }

    public partial interface IBODevice
    {
        /// <summary>True when the device is kept out of the unit's configuration.</summary>
        bool IsDisabled { get; set; }
    }

    public partial interface IBOArea
    {
        /// <summary>Overrides the unlock schedule of every door of the area; null ends the override.</summary>
        void OverrideDoorSchedule(IDoorAutoUnlockOverride schedule);
    }

    public partial interface IBOAccessPoint
    {
        /// <summary>Grants the access rule (or the cardholder) on the access point; false when it already was.</summary>
        bool AddRule(Guid rule);
        bool RemoveRule(Guid rule);
        bool AddCardholder(Guid cardholder);
        bool RemoveCardholder(Guid cardholder);

        /// <summary>The cameras attached to the access point, with the PTZ command each runs on an event there.</summary>
        System.Collections.Generic.List<ICameraPtzCommand> AttachedCameras { get; set; }
    }
}
