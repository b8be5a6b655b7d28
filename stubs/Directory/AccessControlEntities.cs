// Part of the Directory server stand-in: the access-control entities a unit extension (038) reads,
// as the Directory file gives them:
//   <Unit Id=".." Name=".." Doors="DOOR..." Elevators="" InterfaceModules="MODULE..." />
//   <Door Id=".." Name=".." />
//   <InterfaceModule Id=".." Name=".." UniqueId="V100_1" />
//   <Credential Id=".." Cardholder=".." UniqueID="12:1001" />
//   <Device Id=".." Name=".." DeviceType="Output" UniqueId="Output_1_4" />   (listed by its unit's Devices)
//   <OutputBehavior Id=".." Name=".."><XmlOutputBehavior>..</XmlOutputBehavior></OutputBehavior>
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Unit;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.AccessManager;
using Lantedor.Synergis.Common.Interfaces.Datastore;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Directory.StandIn
{
    internal static class AccessControlEntityReader
    {
        public static BOEntity Create(DirectoryServer server, Guid id, EntityType type, XElement element)
        {
            switch (type)
            {
                case EntityType.Unit:
                    return new BOAccessControlUnit(server, id, Guids(element, "Doors"), Guids(element, "Elevators"), Guids(element, "InterfaceModules"));
                case EntityType.Door:
                    return new BODoor(server, id);
                case EntityType.InterfaceModule:
                    return new BOInterfaceModule(server, id) { UniqueId = (string)element.Attribute("UniqueId") ?? string.Empty };
                case EntityType.Credential:
                    return new BOCredential(server, id);
                case EntityType.Device:
                    return new BODevice(server, id) { UniqueId = (string)element.Attribute("UniqueId") ?? string.Empty };
                case EntityType.OutputBehavior:
                    return new BOOutputBehavior(server, id) { XmlData = element.Elements().Select(e => e.ToString()).FirstOrDefault() };
                default:
                    return null;
            }
        }

        private static List<Guid> Guids(XElement element, string name)
        {
            return ((string)element.Attribute(name) ?? string.Empty).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse).ToList();
        }
    }

    /// <summary>A door controller; the statistics its extension sets are kept by number.</summary>
    public class BOAccessControlUnit : BOEntity, IBOAccessControlUnit
    {
        public BOAccessControlUnit(DirectoryServer server, Guid id, List<Guid> doors, List<Guid> elevators, List<Guid> interfaceModules)
            : base(server, id, EntityType.Unit)
        {
            Doors = doors;
            Elevators = elevators;
            InterfaceModules = interfaceModules;
            Statistics = new Dictionary<int, UnitStatisticsEntry>();
        }

        public List<Guid> Doors { get; private set; }
        public List<Guid> Elevators { get; private set; }
        public List<Guid> InterfaceModules { get; private set; }
        public ReadOnlyCollection<IZoneLinkingMapping> ZoneLinkingMappings => new ReadOnlyCollection<IZoneLinkingMapping>(new List<IZoneLinkingMapping>());
        public Dictionary<int, UnitStatisticsEntry> Statistics { get; private set; }

        // What 040's reports read of a unit: the attributes of the unit's element.
        public List<Guid> Devices => (Attribute("Devices") ?? string.Empty).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse).ToList();
        IEnumerable<Guid> IBOSupportDevices.Devices => Devices;
        public int ExtensionType { get { int type; return int.TryParse(Attribute("ExtensionType"), out type) ? type : 0; } }
        public string SpecificExtensionXml { get { return Attribute("SpecificExtensionXml"); } set { Attributes["SpecificExtensionXml"] = value; } }
        public string GenericXml { get { return Attribute("GenericXml"); } set { Attributes["GenericXml"] = value; } }
        public string Manufacturer => Attribute("Manufacturer");
        public string Model => Attribute("Model");
        public string FirmwareVersion { get { return Attribute("FirmwareVersion"); } set { Attributes["FirmwareVersion"] = value; } }
        public string IPAddress { get { return Attribute("IPAddress"); } set { Attributes["IPAddress"] = value; } }
        public string SerialNumber { get { return Attribute("SerialNumber") ?? string.Empty; } set { Attributes["SerialNumber"] = value; } }
        public TimeZoneInfo TimeZone => TimeZoneInfo.Utc;
        public string Username => Attribute("Username");
        public System.Security.SecureString Password
        {
            get
            {
                var password = Attribute("Password");
                if (password == null) return null;
                var secure = new System.Security.SecureString();
                foreach (char c in password) secure.AppendChar(c);
                return secure;
            }
            set { Attributes["Password"] = value == null ? null : new System.Net.NetworkCredential(string.Empty, value).Password; }
        }

        public void UpdateStats(int statistic, UnitStatisticsEntry entry)
        {
            Statistics[statistic] = entry;
        }

        /// <summary>The unit's offline synchronization settings: attributes of its element of those names (the times in "c" form, space separated).</summary>
        public OfflineSynchronizationMode OfflineSyncMode
        {
            get { OfflineSynchronizationMode mode; return Enum.TryParse(Attribute("OfflineSyncMode"), out mode) ? mode : OfflineSynchronizationMode.None; }
            set { Attributes["OfflineSyncMode"] = value.ToString(); }
        }
        public WeekDays OfflineSyncFrequency
        {
            get { WeekDays days; return Enum.TryParse(Attribute("OfflineSyncFrequency"), out days) ? days : default(WeekDays); }
            set { Attributes["OfflineSyncFrequency"] = value.ToString(); }
        }
        public TimeSpan OfflineSyncScheduleTime
        {
            get { TimeSpan time; return TimeSpan.TryParse(Attribute("OfflineSyncScheduleTime"), out time) ? time : TimeSpan.Zero; }
            set { Attributes["OfflineSyncScheduleTime"] = value.ToString("c"); }
        }
        public List<TimeSpan> OfflineSyncScheduleTimes
        {
            get { return (Attribute("OfflineSyncScheduleTimes") ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(TimeSpan.Parse).ToList(); }
            set { Attributes["OfflineSyncScheduleTimes"] = string.Join(" ", value.Select(t => t.ToString("c"))); }
        }
        public DateTime OfflineSyncLastUpdate
        {
            get { DateTime time; return DateTime.TryParse(Attribute("OfflineSyncLastUpdate"), null, System.Globalization.DateTimeStyles.RoundtripKind, out time) ? time : DateTime.MinValue; }
            set { Attributes["OfflineSyncLastUpdate"] = value.ToString("o"); }
        }
        public DateTime OfflineSyncExpiration
        {
            get { DateTime time; return DateTime.TryParse(Attribute("OfflineSyncExpiration"), null, System.Globalization.DateTimeStyles.RoundtripKind, out time) ? time : DateTime.MinValue; }
            set { Attributes["OfflineSyncExpiration"] = value.ToString("o"); }
        }
        /// <summary>The stand-in's units report no synchronization errors.</summary>
        public IList<string> OfflineSyncErrors { get; } = new List<string>();

        public UnitStatisticsEntry GetStats(int statistic)
        {
            UnitStatisticsEntry entry;
            return Statistics.TryGetValue(statistic, out entry) ? entry : null;
        }

        /// <summary>Sends the Access Manager the action that synchronizes this unit, the unit its recipient.</summary>
        public void ThrowOfflineSyncAction(int eventTransaction, bool forceReset)
        {
            Server.Send(new Lantedor.Synergis.Routables.Actions.TriggerOfflineSynchronizationAction { GuidPayload = EntityGuid, Recipient = EntityGuid });
        }

        // The unit's troubles and firmware upgrade: the attributes of those names (AcFail, ... "true" or "false").
        public bool? AcFail => NullableBool("AcFail");
        public bool? BatteryFail => NullableBool("BatteryFail");
        public bool? HardwareTamper => NullableBool("HardwareTamper");
        public bool IsFirmwareUpgradeInProgress => NullableBool("IsFirmwareUpgradeInProgress") == true;
        public int FirmwareUpgradeProgressPercent => int.TryParse(Attribute("FirmwareUpgradeProgressPercent"), out var percent) ? percent : 0;
        /// <summary>The PhysicalAddress attribute (hexadecimal digits, dashes allowed); null when not set.</summary>
        public System.Net.NetworkInformation.PhysicalAddress PhysicalAddress =>
            Attribute("PhysicalAddress") == null ? null : System.Net.NetworkInformation.PhysicalAddress.Parse(Attribute("PhysicalAddress").Replace(":", "-").ToUpperInvariant());
        /// <summary>The UnitOnlyDevices attribute (ids); none when not set.</summary>
        public IEnumerable<Guid> UnitOnlyDevices => (Attribute("UnitOnlyDevices") ?? string.Empty).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse).ToList();

        /// <summary>Sends the reset (ResetDevice) to the unit, which its Access Manager carries out.</summary>
        public void Reboot()
        {
            var reset = Lantedor.Synergis.Routables.Actions.ActionBuilder.Build(ActionType.ResetDevice);
            reset.Recipient = EntityGuid;
            Server.Send(reset);
        }

        public void ThrowResetAction(int eventTransaction) => Reboot();

        private bool? NullableBool(string name) => bool.TryParse(Attribute(name), out var value) ? value : (bool?)null;

        public bool Running => Attributes.TryGetValue("Running", out var running) && bool.Parse(running);
        /// <summary>The roles that own the unit, as edits set them.</summary>
        public List<Lantedor.Synergis.Common.EntityOwnershipInfo> OwnerList { get; } = new List<Lantedor.Synergis.Common.EntityOwnershipInfo>();

        public IDisposable Edit()
        {
            BeginEdit();
            return new EditScope(this);
        }

        // What 039's unit swappers and unit browser item read: the Areas and Zones attributes, the interface modules and
        // devices below the unit.
        public List<Guid> Areas => AttributeGuids("Areas");
        public List<Guid> Zones => AttributeGuids("Zones");
        public bool PushRegisterValuesOnNextConnect { get; set; }
        public IEnumerable<Guid> NetworkChildren => InterfaceModules.Concat(Devices);

        public void AddOwner(Lantedor.Synergis.Common.EntityOwnershipInfo owner) => OwnerList.Add(owner);
        public void RemoveOwnerOfType(ExternalSystemType type) => OwnerList.RemoveAll(o => o.Type == type);

        private sealed class EditScope : IDisposable
        {
            private readonly BOEntity m_entity;
            public EditScope(BOEntity entity) { m_entity = entity; }
            public void Dispose() => m_entity.EndEdit();
        }

        /// <summary>The AccessControlUnitType attribute (a member's name); Unknown when not set.</summary>
        public Lantedor.Synergis.Common.Config.Enumerations.AccessControlUnitType AccessControlUnitType =>
            Enum.TryParse(Attribute("AccessControlUnitType"), out Lantedor.Synergis.Common.Config.Enumerations.AccessControlUnitType type) ? type : default;

        /// <summary>Sends the unit's extension action (SendUnitAction) to the unit, which its Access Manager hands on.</summary>
        public void ThrowDeviceSpecificAction(int eventTransaction, string xmlAction)
        {
            Server.Send(new Lantedor.Synergis.Routables.Actions.Unit.DeviceSpecificAction { Recipient = EntityGuid, XmlAction = xmlAction });
        }
    }

    /// <summary>A card: its cardholder (Cardholder), its card as units know it (UniqueID, "facility:card") and its status (AccessStatus, Active by default).</summary>
    public class BOCredential : BOEntity, IBOCredential
    {
        public BOCredential(DirectoryServer server, Guid id) : base(server, id, EntityType.Credential)
        {
        }

        public Guid Cardholder { get { return AttributeGuid("Cardholder"); } set { Attributes["Cardholder"] = value.ToString(); } }
        public string UniqueID { get { return Attribute("UniqueID"); } set { Attributes["UniqueID"] = value; } }
        public Lantedor.AccessControl.Credentials.ICredential Credential => null;
        public Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType CredentialType
        {
            get { return EnumAttribute<Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType>("CredentialType"); }
            set { Attributes["CredentialType"] = value.ToString(); }
        }
        public AccessStatus AccessStatus
        {
            get { return Attribute("AccessStatus") == null ? AccessStatus.Active : (AccessStatus)Enum.Parse(typeof(AccessStatus), Attribute("AccessStatus")); }
            set { Attributes["AccessStatus"] = value.ToString(); }
        }
        /// <summary>The ActivationDate and ExpirationDate attributes (round-trip form); activation defaults to the creation, expiration to none.</summary>
        public DateTime ActivationDate
        {
            get { return Attribute("ActivationDate") == null ? CreationTime : DateTime.Parse(Attribute("ActivationDate"), null, System.Globalization.DateTimeStyles.RoundtripKind); }
            set { Attributes["ActivationDate"] = value.ToString("o"); }
        }
        public DateTime ExpirationDate
        {
            get { return Attribute("ExpirationDate") == null ? DateTime.MinValue : DateTime.Parse(Attribute("ExpirationDate"), null, System.Globalization.DateTimeStyles.RoundtripKind); }
            set { if (value == DateTime.MinValue) Attributes.Remove("ExpirationDate"); else Attributes["ExpirationDate"] = value.ToString("o"); }
        }
        public ExpirationMode ExpirationMode { get { return EnumAttribute<ExpirationMode>("ExpirationMode"); } set { Attributes["ExpirationMode"] = value.ToString(); } }
        public string XmlData { get { return Attribute("XmlData"); } set { Attributes["XmlData"] = value; } }
        /// <summary>The LastSelectedBadgeTemplate, ExpirationDuration, IsActiveDirectoryEntity and ActiveDirectoryOverride attributes.</summary>
        public Guid LastSelectedBadgeTemplate { get { return AttributeGuid("LastSelectedBadgeTemplate"); } set { Attributes["LastSelectedBadgeTemplate"] = value.ToString(); } }
        public int ExpirationDuration { get { int days; return int.TryParse(Attribute("ExpirationDuration"), out days) ? days : 0; } set { Attributes["ExpirationDuration"] = value.ToString(); } }
        public bool IsActiveDirectoryEntity => string.Equals(Attribute("IsActiveDirectoryEntity"), "true", StringComparison.OrdinalIgnoreCase);
        public bool ActiveDirectoryOverride { get { return string.Equals(Attribute("ActiveDirectoryOverride"), "true", StringComparison.OrdinalIgnoreCase); } set { Attributes["ActiveDirectoryOverride"] = value ? "true" : "false"; } }

        /// <summary>The pending card request is kept in the CredentialRequest attribute (its XML) until completed or cancelled.</summary>
        public void RequestCredential(Lantedor.Synergis.Common.Interfaces.Credentials.CredentialRequest request) { Attributes["CredentialRequest"] = request.ToXml(); }
        public Lantedor.Synergis.Common.Interfaces.Credentials.CredentialRequest GetCredentialRequest() { return Lantedor.Synergis.Common.Interfaces.Credentials.CredentialRequest.FromXml(Attribute("CredentialRequest")); }
        public void CancelCredentialRequest() { Attributes.Remove("CredentialRequest"); }
        public void CompleteCredentialRequest(Lantedor.Synergis.Common.Interfaces.Credentials.CredentialRequest request = null) { Attributes.Remove("CredentialRequest"); }

        private T EnumAttribute<T>(string name) where T : struct
        {
            T value;
            return Enum.TryParse(Attribute(name), out value) ? value : default(T);
        }

        public bool CanActivate => AccessStatus != AccessStatus.Active;
        public bool CanDeactivate => AccessStatus == AccessStatus.Active;
    }

    public partial class BODoor : BOEntity, IBODoor
    {
        public BODoor(DirectoryServer server, Guid id)
            : base(server, id, EntityType.Door)
        {
        }

        public IDoorAutoUnlockOverride AutoUnlockOverride { get; set; }

        public void FetchDoorSides(out IBOAccessPoint entrance, out IBOAccessPoint exit)
        {
            entrance = null;
            exit = null;
        }

        /// <summary>The stand-in's doors have no lock output.</summary>
        public IBOAccessPoint DoorLock { get { return null; } }

        /// <summary>The Locked attribute of the door's element.</summary>
        public bool IsLocked { get { string value; return Attributes.TryGetValue("Locked", out value) && bool.Parse(value); } }

        /// <summary>The Opened attribute of the door's element.</summary>
        public bool DoorOpened { get { string value; return Attributes.TryGetValue("Opened", out value) && bool.Parse(value); } }

        /// <summary>The behavior of that type the door was given (UpdateBehavior); null when it has none.</summary>
        public DoorBehavior GetBehavior(BehaviorType type)
        {
            DoorBehavior behavior;
            return m_behaviors.TryGetValue(type, out behavior) ? behavior : null;
        }
    }

    public partial class BOInterfaceModule : BOEntity, IBOInterfaceModule
    {
        public BOInterfaceModule(DirectoryServer server, Guid id)
            : base(server, id, EntityType.InterfaceModule)
        {
        }

        public string UniqueId { get; set; }

        /// <summary>The stand-in's modules list no devices.</summary>
        public IList<Guid> Devices => (Attribute("Devices") ?? string.Empty).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse).ToList();

        public Lantedor.Synergis.Common.Config.Enumerations.AccessControlInterfaceType InterfaceType
        {
            get { int type; return (Lantedor.Synergis.Common.Config.Enumerations.AccessControlInterfaceType)(int.TryParse(Attribute("InterfaceType"), out type) ? type : 0); }
            set { Attributes["InterfaceType"] = ((int)value).ToString(); }
        }
        public string PhysicalName { get { return Attribute("PhysicalName"); } set { Attributes["PhysicalName"] = value; } }
        public string XmlInfo { get { return Attribute("XmlInfo"); } set { Attributes["XmlInfo"] = value; } }
        public Guid Unit { get { return AttributeGuid("Unit"); } set { Attributes["Unit"] = value.ToString(); } }
        public Guid ParentInterfaceModule { get { return AttributeGuid("ParentInterfaceModule"); } set { Attributes["ParentInterfaceModule"] = value.ToString(); } }
        /// <summary>The modules of the stand-in that name this one as their parent.</summary>
        public IList<Guid> ChildInterfaceModules => Server.FindAll(EntityType.InterfaceModule).OfType<BOInterfaceModule>().Where(m => m.ParentInterfaceModule == EntityGuid).Select(m => m.EntityGuid).ToList();
        /// <summary>The owners added to the module.</summary>
        public List<Lantedor.Synergis.Common.EntityOwnershipInfo> OwnerList { get; } = new List<Lantedor.Synergis.Common.EntityOwnershipInfo>();
        public void AddOwner(Lantedor.Synergis.Common.EntityOwnershipInfo owner) => OwnerList.Add(owner);
        public Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule.IInterfaceModuleSpecificXml SpecificXmlObject { get; set; }
        public string Status => Attribute("Status");
    }

    /// <summary>An input, output or reader of a unit (the unit that lists it in its Devices), as its element gives it.</summary>
    public partial class BODevice : BOEntity, IBODevice
    {
        private XElement m_extensionXml;

        public BODevice(DirectoryServer server, Guid id)
            : base(server, id, EntityType.Device)
        {
        }

        public new string UniqueId { get; set; }

        public Guid PhysicalParent => Server.FindAll(EntityType.Unit).OfType<BOAccessControlUnit>().FirstOrDefault(u => u.Devices.Contains(EntityGuid))?.EntityGuid ?? Guid.Empty;
        public DeviceType DeviceType => Attribute("DeviceType") == null ? DeviceType.None : (DeviceType)Enum.Parse(typeof(DeviceType), Attribute("DeviceType"));
        public string XmlData { get { return Attribute("XmlData"); } set { Attributes["XmlData"] = value; } }
        public string PhysicalName { get { return Attribute("PhysicalName") ?? UniqueId; } set { Attributes["PhysicalName"] = value; } }
        public Guid InterfaceModule => AttributeGuid("InterfaceModule");
        public bool IsInput => DeviceType == DeviceType.Input;
        public bool IsOutput => DeviceType == DeviceType.Output;
        public bool Running => RunningState != RunningState.NotRunning;
        public Lantedor.IntrusionDetection.Ddk.InputState InputState => Lantedor.IntrusionDetection.Ddk.InputState.Unknown;
        public Lantedor.IntrusionDetection.Ddk.OutputState OutputState => Lantedor.IntrusionDetection.Ddk.OutputState.Unknown;
        public int? LogicalID { get { int id; return int.TryParse(Attribute("LogicalID"), out id) ? id : (int?)null; } }
        public bool IsReadOnly => false;

        public XElement GetExtensionXml() => m_extensionXml;

        public void SetExtensionXml(XElement settings) => m_extensionXml = settings;
    }

    /// <summary>An output behavior: its XmlOutputBehavior, the element inside the entity's element.</summary>
    public class BOOutputBehavior : BOEntity, IBOOutputBehavior
    {
        public BOOutputBehavior(DirectoryServer server, Guid id)
            : base(server, id, EntityType.OutputBehavior)
        {
        }

        public string XmlData { get; set; }
    }
}
