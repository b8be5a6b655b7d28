// Part of the Directory server stand-in: the access-control entities a unit extension (038) and the client module (039) read,
// as the Directory file gives them:
//   <Unit Id=".." Name=".." Doors="DOOR..." Elevators="" InterfaceModules="MODULE..." />
//   <Door Id=".." Name=".." MainUnit="UNIT" />                             (runs while its main unit runs)
//   <AccessPoint Id=".." Name=".." Parents="DOOR" AccessPointType="DoorLock" AccessPointSide="In" Device="DEVICE" />
//   <Elevator Id=".." Name=".." MainUnit="UNIT" />                         (its floors and cabin reader: access points)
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
                case EntityType.AccessPoint:
                    return new BOAccessPoint(server, id);
                case EntityType.Cardholder:
                    return new BOCardholder(server, id);
                case EntityType.Visitor:
                    return new BOVisitor(server, id);
                case EntityType.CardholderGroup:
                    return new BOCardholderGroup(server, id);
                case EntityType.AccessRule:
                case EntityType.AccessPointRule:
                    return new BOAccessPointRule(server, id, type);
                case EntityType.Badge:
                    return new BOBadge(server, id);
                case EntityType.Elevator:
                    return new BOElevator(server, id);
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

        /// <summary>The Running attribute of the unit's element; without one, whether a role set the unit running (connected it).</summary>
        public bool Running => Attributes.TryGetValue("Running", out var running) ? bool.Parse(running) : RunningState == RunningState.Running;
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

    /// <summary>A card: its cardholder (Cardholder), its card as units know it (UniqueID, "facility:card"), its status (AccessStatus, Active by default)
    /// and its kind (CredentialType, a member's name).</summary>
    public partial class BOCredential : BOEntity, IBOCredential
    {
        public BOCredential(DirectoryServer server, Guid id) : base(server, id, EntityType.Credential)
        {
        }

        public Guid Cardholder { get { return AttributeGuid("Cardholder"); } set { Attributes["Cardholder"] = value.ToString(); } }
        public string UniqueID { get { return Attribute("UniqueID"); } set { Attributes["UniqueID"] = value; } }
        /// <summary>The credential its XmlData attribute holds (a keypad PIN, a licence plate, a card); null when it has none.</summary>
        public Lantedor.AccessControl.Credentials.ICredential Credential => Lantedor.Sentinel.Credentials.TCredentialUtils.BuildFromXml(XmlData, CredentialType);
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

        /// <summary>Running while the door's main unit runs (the unit is connected), unless a role set the door's own state.</summary>
        public override RunningState RunningState
        {
            get { return base.RunningState == RunningState.NotRunning && (Server.Find(MainUnit) as BOAccessControlUnit)?.Running == true ? RunningState.Running : base.RunningState; }
        }

        /// <summary>The door's side readers: its reader access points on side In (entrance) and Out (exit); null for a side it has none on.</summary>
        public void FetchDoorSides(out IBOAccessPoint entrance, out IBOAccessPoint exit)
        {
            entrance = AccessPoints.FirstOrDefault(ap => ap.AccessPointType == AccessPointType.Reader && ap.AccessPointSide == AccessPointSide.In);
            exit = AccessPoints.FirstOrDefault(ap => ap.AccessPointType == AccessPointType.Reader && ap.AccessPointSide == AccessPointSide.Out);
        }

        /// <summary>The door's lock access point; null when it has none.</summary>
        public IBOAccessPoint DoorLock { get { return AccessPoints.FirstOrDefault(ap => ap.AccessPointType == AccessPointType.DoorLock); } }

        private IEnumerable<IBOAccessPoint> AccessPoints => Children.Select(Server.Find).OfType<BOAccessPoint>().Select(ap => (IBOAccessPoint)ap.BusinessObject);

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
    /// <summary>
    /// An access point of a door, elevator or zone (the one that lists it among its children): its kind, side and the device
    /// it is wired to, as the attributes of its element (AccessPointType and AccessPointSide by name, Device an id).
    /// </summary>
    public partial class BOAccessPoint : BOEntity, IBOAccessPoint
    {
        private List<Guid> m_rules;

        public BOAccessPoint(DirectoryServer server, Guid id)
            : base(server, id, EntityType.AccessPoint)
        {
        }

        public Guid Device { get { return AttributeGuid("Device"); } set { Attributes["Device"] = value.ToString(); } }
        public AccessPointType AccessPointType { get { return Enum<AccessPointType>("AccessPointType"); } set { Attributes["AccessPointType"] = value.ToString(); } }
        public AccessPointSide AccessPointSide { get { return Enum<AccessPointSide>("AccessPointSide"); } set { Attributes["AccessPointSide"] = value.ToString(); } }
        public int LogicalOrder { get { int order; return int.TryParse(Attribute("LogicalOrder"), out order) ? order : 0; } set { Attributes["LogicalOrder"] = value.ToString(); } }
        /// <summary>The DeviceState attribute; Normal when it has none.</summary>
        public DeviceState DeviceState { get { return Attribute("DeviceState") == null ? DeviceState.Normal : Enum<DeviceState>("DeviceState"); } set { Attributes["DeviceState"] = value.ToString(); } }
        public string XmlData { get { return Attribute("XmlData"); } set { Attributes["XmlData"] = value; } }
        public bool TwoManRuleEnabled { get { return string.Equals(Attribute("TwoManRuleEnabled"), "true", StringComparison.OrdinalIgnoreCase); } set { Attributes["TwoManRuleEnabled"] = value ? "true" : "false"; } }
        public Guid Area => AttributeGuid("Area");
        public Guid InputAccessPoint { get { return AttributeGuid("InputAccessPoint"); } set { Attributes["InputAccessPoint"] = value.ToString(); } }
        public Guid OutputAccessPoint { get { return AttributeGuid("OutputAccessPoint"); } set { Attributes["OutputAccessPoint"] = value.ToString(); } }
        public List<Guid> UnlockingCoverages { get { return AttributeGuids("UnlockingCoverages"); } set { Attributes["UnlockingCoverages"] = string.Join(" ", value); } }
        public List<Guid> UnlockingExceptionsCoverages { get { return AttributeGuids("UnlockingExceptionsCoverages"); } set { Attributes["UnlockingExceptionsCoverages"] = string.Join(" ", value); } }
        public List<Guid> Cameras => AttributeGuids("Cameras");
        public List<ICameraPtzCommand> AttachedCameras { get; set; } = new List<ICameraPtzCommand>();
        /// <summary>The access rules granted on the access point (its AccessPointRule attribute, then as granted).</summary>
        public List<Guid> AccessPointRule => m_rules ?? (m_rules = AttributeGuids("AccessPointRule"));

        /// <summary>The door, elevator or zone that lists the access point among its children; empty for none.</summary>
        public Guid GetParentAPG() => ParentGroup?.EntityGuid ?? Guid.Empty;
        public EntityType ParentAccessPointType => ParentGroup?.Type ?? EntityType.None;
        public Guid Door => ParentGroup?.Type == EntityType.Door ? ParentGroup.EntityGuid : Guid.Empty;
        public Guid Elevator => ParentGroup?.Type == EntityType.Elevator ? ParentGroup.EntityGuid : Guid.Empty;
        public Guid Zone => ParentGroup?.Type == EntityType.Zone ? ParentGroup.EntityGuid : Guid.Empty;

        /// <summary>The time zone of the unit of the access point's device; null when it has none.</summary>
        public TimeZoneInfo TimeZone => (Server.Find((Server.Find(Device) as BODevice)?.PhysicalParent ?? Guid.Empty) as BOAccessControlUnit)?.TimeZone;

        public void AddCamera(Guid camera) { Attributes["Cameras"] = string.Join(" ", Cameras.Union(new[] { camera })); }
        public void RemoveCamera(Guid camera) { Attributes["Cameras"] = string.Join(" ", Cameras.Where(c => c != camera)); }

        public bool AddRule(Guid rule)
        {
            if (AccessPointRule.Contains(rule)) return false;
            AccessPointRule.Add(rule);
            return true;
        }

        public bool RemoveRule(Guid rule) => AccessPointRule.Remove(rule);
        public bool AddCardholder(Guid cardholder) => AddRule(cardholder);
        public bool RemoveCardholder(Guid cardholder) => RemoveRule(cardholder);

        /// <summary>Shunts the wired device, or ends the shunt (the device keeps it).</summary>
        public void SetDeviceState(bool disabled) => (Server.Find(Device) as BODevice)?.SetDeviceState(disabled);

        private BOEntity ParentGroup => new[] { EntityType.Door, EntityType.Elevator, EntityType.Zone }.SelectMany(Server.FindAll).FirstOrDefault(g => g.Children.Contains(EntityGuid));

        private T Enum<T>(string name) where T : struct
        {
            T value;
            return System.Enum.TryParse(Attribute(name), out value) ? value : default(T);
        }
    }
    /// <summary>An elevator: its cabin reader and floors are its access points (children), its unit and cameras attributes.</summary>
    public class BOElevator : BOEntity, IBOElevator
    {
        public BOElevator(DirectoryServer server, Guid id)
            : base(server, id, EntityType.Elevator)
        {
        }

        public Guid MainUnit { get { return AttributeGuid("MainUnit"); } set { Attributes["MainUnit"] = value.ToString(); } }
        public Guid InterfaceModule { get { return AttributeGuid("InterfaceModule"); } set { Attributes["InterfaceModule"] = value.ToString(); } }
        public List<Guid> Units => MainUnit == Guid.Empty ? new List<Guid>() : new List<Guid> { MainUnit };
        public List<Guid> Cameras { get { return AttributeGuids("Cameras"); } set { Attributes["Cameras"] = string.Join(" ", value ?? new List<Guid>()); } }
        public int ElevatorRelayTimeout { get { int seconds; return int.TryParse(Attribute("ElevatorRelayTimeout"), out seconds) ? seconds : 0; } set { Attributes["ElevatorRelayTimeout"] = value.ToString(); } }
        public bool IsFreeAccessOnNormalOutput { get { return string.Equals(Attribute("IsFreeAccessOnNormalOutput"), "true", StringComparison.OrdinalIgnoreCase); } set { Attributes["IsFreeAccessOnNormalOutput"] = value ? "true" : "false"; } }

        void IBOElevator.AddChild(Guid child) => AddChild(child);

        public bool GetChildren(List<Guid> children)
        {
            children.AddRange(Children);
            return true;
        }

        public IEnumerable<Guid> GetChildren(EntityType type, bool recursive) => Children.Where(c => Server.Find(c)?.Type == type).ToList();

        /// <summary>The floors: the elevator's access points of type Floor, in their logical order.</summary>
        public List<Guid> GetFloors() => AccessPoints.Where(ap => ap.AccessPointType == AccessPointType.Floor).OrderBy(ap => ap.LogicalOrder).Select(ap => ap.EntityGuid).ToList();

        /// <summary>A new floor access point of the elevator (written by the next update).</summary>
        public IBOAccessPoint AddFloor(string name, int logicalOrder)
        {
            var floor = new BOAccessPoint(Server, Guid.NewGuid()) { Name = name, AccessPointType = AccessPointType.Floor, LogicalOrder = logicalOrder };
            Server.Add(floor);
            floor.ChangedFlags = ValidFlags.Entity;
            Server.NoteChanged(floor);
            AddChild(floor.EntityGuid);
            return (IBOAccessPoint)floor.BusinessObject;
        }

        public void RemoveFloor(Guid floor)
        {
            if (RemoveChild(floor)) Server.Remove(floor);
        }

        /// <summary>The cabin's reader: the elevator's first reader access point; null when it has none.</summary>
        public IBOAccessPoint FetchCabinReader() => AccessPoints.FirstOrDefault(ap => ap.AccessPointType == AccessPointType.Reader);

        /// <summary>Adds the areas the elevator's access points lead into.</summary>
        public void GetAreas(ref List<Guid> areas)
        {
            var known = areas;
            areas.AddRange(AccessPoints.Select(ap => ap.Area).Where(a => a != Guid.Empty && !known.Contains(a)).Distinct().ToList());
        }

        public bool AddCardholder(Guid cardholder)
        {
            var cardholders = AttributeGuids("Cardholders");
            if (cardholders.Contains(cardholder)) return false;
            Attributes["Cardholders"] = string.Join(" ", cardholders.Concat(new[] { cardholder }));
            return true;
        }

        public bool RemoveCardholder(Guid cardholder)
        {
            var cardholders = AttributeGuids("Cardholders");
            if (!cardholders.Remove(cardholder)) return false;
            Attributes["Cardholders"] = string.Join(" ", cardholders);
            return true;
        }

        private IEnumerable<IBOAccessPoint> AccessPoints => Children.Select(Server.Find).OfType<BOAccessPoint>().Select(ap => (IBOAccessPoint)ap.BusinessObject);
    }
}
