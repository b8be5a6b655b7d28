// Members of the Directory's entities that the access-control client module (039) reads and writes: its door
// commands (unlock, override of the unlock schedule) and the door and area contents.
using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.AccessManager;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    // A door is a group of access points (its sides, lock and sensors), as 039's door tabs and wizard hold it.
    public partial interface IBODoor : IBOAccessPointGroup
    {
        /// <summary>The access-control unit that controls the door; empty for none.</summary>
        Guid MainUnit { get; set; }

        /// <summary>True when the door's unit opens it even while the unit is offline.</summary>
        bool SupportsOfflineOpenDoor { get; }

        /// <summary>Asks the door's owner to unlock it once (a manual unlock), in the event transaction given.</summary>
        void ForceOpenDoor(int transaction);

        /// <summary>Replaces the door's behavior of that type.</summary>
        void UpdateBehavior(DoorBehavior behavior);
        /// <summary>The same, for a behavior its callers hold as an IBehavior (039's contextual actions and door page).</summary>
        void UpdateBehavior(IBehavior behavior);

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

        // Read and written by 039's door tabs.
        /// <summary>The schedules during which the door is unlocked.</summary>
        System.Collections.Generic.List<Guid> UnlockingCoverages { get; set; }
        /// <summary>The schedules during which it stays locked whatever its unlock schedules say.</summary>
        System.Collections.Generic.List<Guid> UnlockingExceptionsCoverages { get; set; }
        /// <summary>The reader devices of the door's access points.</summary>
        System.Collections.Generic.IEnumerable<IBODevice> Readers { get; }
    }

    public partial interface IBODevice
    {
        /// <summary>True when the device is kept out of the unit's configuration.</summary>
        bool IsDisabled { get; set; }

        // Read and written by 039's reader settings, door hardware page and unit swappers.
        Lantedor.Sentinel.Common.Config.Enumerations.DeviceReaderType ReaderType { get; set; }
        /// <summary>The access points the device is the device of.</summary>
        System.Collections.Generic.IEnumerable<Guid> AccessPoint { get; }

        // A reader's settings, as 039's door tabs edit them.
        /// <summary>What the reader asks for (a card, a PIN, or both).</summary>
        Lantedor.Sentinel.Common.Config.Enumerations.DeviceReaderMode ReaderMode { get; set; }
        /// <summary>The schedule during which the reader asks for a card and a PIN; empty for none.</summary>
        Guid CardKeypadCoverage { get; set; }
        /// <summary>The seconds the reader waits for the PIN after the card.</summary>
        int CardKeypadTimeout { get; set; }

        // Called by 039's device editors.
        /// <summary>Sends the device's enabled or disabled state to its unit.</summary>
        void SetDeviceState(bool isDisabled);

        // Called by 039's peripherals page (an output's active and normal buttons).
        /// <summary>Runs the output behavior given on the output (the TriggerOutput action its unit's Access Manager carries out).</summary>
        void TriggerOutput(Guid outputBehavior);
    }

    public partial interface IBOArea
    {
        /// <summary>Overrides the unlock schedule of every door of the area; null ends the override.</summary>
        void OverrideDoorSchedule(IDoorAutoUnlockOverride schedule);

        // Read and written by 039's area pages and the unit swapper.
        /// <summary>True when the area is an access-controlled area (it has doors or counts people).</summary>
        bool AccessControlSupport { get; }
        bool PeopleCountEnabled { get; }
        bool IsImportedFromExternalSystem { get; }

        /// <summary>The area's behavior of that type (its interlock); null when it has none.</summary>
        IBehavior GetBehavior(BehaviorType type);
        /// <summary>Replaces the area's behavior of that type.</summary>
        void UpdateBehavior(IBehavior behavior);

        AntipassbackMode AntipassbackMode { get; set; }
        bool AntipassbackStrict { get; set; }
        /// <summary>In seconds.</summary>
        int AntipassbackTimeout { get; set; }
        Guid AntipassbackSchedule { get; set; }

        TimeSpan FirstInRuleUnlockScheduleOffset { get; set; }
        bool FirstInRuleForAccessRulesEnabled { get; set; }
        bool FirstInRuleForUnlockSchedulesEnabled { get; set; }
        Guid FirstInRuleForAccessRulesApplySchedule { get; set; }
        /// <summary>The cardholders and groups whose access does not wait for the first supervisor.</summary>
        System.Collections.Generic.List<Guid> FirstInRuleBypassList { get; set; }
        System.Collections.Generic.List<Guid> FirstInRuleSupervisors { get; set; }

        bool EnforceVisitorEscortRules { get; set; }
        bool InheritEnforceVisitorEscortRules { get; set; }
        /// <summary>The rule in force when the area inherits it: the nearest parent's that does not; null at the top.</summary>
        bool? GetEnforceVisitorEscortInherited();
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

        // Read and written by 039's elevator tabs (a floor's schedules and rules, its tracking input and push button).
        /// <summary>The schedules during which the access point is unlocked.</summary>
        System.Collections.Generic.List<Guid> UnlockingCoverages { get; set; }
        /// <summary>The schedules during which it stays locked whatever its unlock schedules say.</summary>
        System.Collections.Generic.List<Guid> UnlockingExceptionsCoverages { get; set; }
        /// <summary>The access rules granted on the access point.</summary>
        System.Collections.Generic.List<Guid> AccessPointRule { get; }
        /// <summary>The input access point tied to this one (a floor's tracking input); empty for none.</summary>
        Guid InputAccessPoint { get; set; }
        /// <summary>The output access point tied to this one (a floor's push button); empty for none.</summary>
        Guid OutputAccessPoint { get; set; }

        // Read by 039's access diagnostics and authorized cardholder and location pages.
        /// <summary>The time zone of the unit the access point is on; null when it is not known.</summary>
        TimeZoneInfo TimeZone { get; }
    }

    public partial interface IBOSystemConfiguration
    {
        /// <summary>True when an operator who overrides a door must write an incident report (039's door actions).</summary>
        bool ForceIncidentToOverrideDoor { get; }

        /// <summary>The largest cardholder picture accepted, in KB (039's picture tab resizes a larger one).</summary>
        int MaxImageFileSizeInKB { get; }
    }

    public partial interface IBOUser
    {
        // Kept for the user by 039's manual credential entry: the card format last entered and its fields' last values.
        Guid LastSelectedCredentialFormat { get; set; }
        System.Collections.Generic.IDictionary<string, string> LastSelectedFieldValues { get; }
        /// <summary>The days of validity the user last gave a temporary card (039's assign temporary card dialog); 0 for none.</summary>
        int LastSelectedTemporaryCardExpiration { get; set; }
    }

    public partial interface IBOServer
    {
        /// <summary>True when the server runs an earlier version than the Directory's (039 does not send it the newer commands).</summary>
        bool IsInBackwardCompatibilityMode { get; }
    }
}
