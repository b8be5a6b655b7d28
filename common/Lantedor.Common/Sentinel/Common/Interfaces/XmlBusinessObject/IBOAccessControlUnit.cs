using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Unit;
using Lantedor.Synergis.Common.Interfaces.AccessManager;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject
{
    /// <summary>An access-control unit entity (a door controller) as its extension reads and updates it.</summary>
    public interface IBOAccessControlUnit : IBOEntity, IBOSupportDevices
    {
        List<Guid> Doors { get; }

        List<Guid> Elevators { get; }

        // A list: 039's door hardware tab counts it.
        List<Guid> InterfaceModules { get; }

        ReadOnlyCollection<IZoneLinkingMapping> ZoneLinkingMappings { get; }

        // Read by 040's reports (the devices a unit supports, as a list).
        new List<Guid> Devices { get; }
        /// <summary>The kind of extension that drives the unit.</summary>
        int ExtensionType { get; }
        /// <summary>The extension's own settings of the unit.</summary>
        string SpecificExtensionXml { get; set; }
        string Manufacturer { get; }
        string Model { get; }
        string FirmwareVersion { get; set; }
        string IPAddress { get; set; }
        string SerialNumber { get; set; }
        TimeZoneInfo TimeZone { get; }
        string Username { get; }
        System.Security.SecureString Password { get; set; }

        /// <summary>Sets the unit's statistic of that number.</summary>
        void UpdateStats(int statistic, UnitStatisticsEntry entry);

        // Read and written by the Access Manager role (037).
        /// <summary>Whether the unit's owner last told it was running.</summary>
        bool Running { get; }
        /// <summary>Starts an edit of the entity, committed when the returned object is disposed.</summary>
        IDisposable Edit();
        void AddOwner(Lantedor.Synergis.Common.EntityOwnershipInfo owner);
        void RemoveOwnerOfType(Lantedor.Synergis.Common.Enumerations.ExternalSystemType type);

        // Read and swapped by 039's unit swappers.
        /// <summary>The unit's settings common to every extension, as XML.</summary>
        string GenericXml { get; set; }
        // Read and written by 039's unit swappers (a unit already configured is no destination; the swap pushes the
        // registers on the next connection) and its unit browser item.
        List<Guid> Areas { get; }
        List<Guid> Zones { get; }
        bool PushRegisterValuesOnNextConnect { get; set; }
        /// <summary>The entities below the unit in the network view (its interface modules and devices).</summary>
        IEnumerable<Guid> NetworkChildren { get; }

        // Read and written by 039's unit synchronization tab: when the unit's offline card database is synchronized.
        Lantedor.Synergis.Common.Enumerations.OfflineSynchronizationMode OfflineSyncMode { get; set; }
        /// <summary>The day (or days) of a scheduled synchronization.</summary>
        Lantedor.Synergis.Common.Enumerations.WeekDays OfflineSyncFrequency { get; set; }
        /// <summary>The time of day of a weekly scheduled synchronization.</summary>
        TimeSpan OfflineSyncScheduleTime { get; set; }
        /// <summary>The times of day of a daily scheduled synchronization.</summary>
        List<TimeSpan> OfflineSyncScheduleTimes { get; set; }
        DateTime OfflineSyncLastUpdate { get; set; }
        DateTime OfflineSyncExpiration { get; set; }
        /// <summary>What the last synchronization reported as failed.</summary>
        IList<string> OfflineSyncErrors { get; }
        /// <summary>The unit's statistic of that number (as UpdateStats set it); null when it has none.</summary>
        UnitStatisticsEntry GetStats(int statistic);
        /// <summary>Asks the unit's owner to synchronize the unit now, in the event transaction given.</summary>
        void ThrowOfflineSyncAction(int eventTransaction, bool forceReset);
        // Read by 039's pages and actions.
        /// <summary>The unit's kind.</summary>
        Lantedor.Synergis.Common.Config.Enumerations.AccessControlUnitType AccessControlUnitType { get; }
        /// <summary>Whether the unit reports its AC power, battery or enclosure in trouble; null when it does not watch it.</summary>
        bool? AcFail { get; }
        bool? BatteryFail { get; }
        bool? HardwareTamper { get; }
        bool IsFirmwareUpgradeInProgress { get; }
        int FirmwareUpgradeProgressPercent { get; }
        /// <summary>The unit's MAC address.</summary>
        System.Net.NetworkInformation.PhysicalAddress PhysicalAddress { get; }
        /// <summary>The devices of the unit itself, not of its interface modules.</summary>
        IEnumerable<Guid> UnitOnlyDevices { get; }
        /// <summary>Asks the unit's owner to restart the unit.</summary>
        void Reboot();
        /// <summary>Asks the unit's owner to restart the unit, in the event transaction given.</summary>
        void ThrowResetAction(int eventTransaction);
        // Sent by 039's VertX input editor.
        /// <summary>Asks the unit's owner to hand the unit an action of its extension (in the extension's XML), in the event transaction given.</summary>
        void ThrowDeviceSpecificAction(int eventTransaction, string xmlAction);
    }
}
