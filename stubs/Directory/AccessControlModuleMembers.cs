// The Directory stand-in's side of the members the access-control client module (039) calls: a door asked to open
// sends the Access Manager the manual unlock action (as a client's unlock reaches the role), and keeps the behaviors
// and unit it is given, its forced/held behaviors, timings and masks, a module's kind and parent, a device's disabling (their
// element's attributes).
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.AccessManager;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Directory.StandIn
{
    public partial class BODoor
    {
        private readonly Dictionary<BehaviorType, DoorBehavior> m_behaviors = new Dictionary<BehaviorType, DoorBehavior>();

        public Guid MainUnit
        {
            get { return AttributeGuid("MainUnit"); }
            set { Attributes["MainUnit"] = value.ToString(); }
        }

        public bool SupportsOfflineOpenDoor => string.Equals(Attribute("SupportsOfflineOpenDoor"), "true", StringComparison.OrdinalIgnoreCase);

        /// <summary>Sends the door's owner the manual unlock action, the door the source of its event.</summary>
        public void ForceOpenDoor(int transaction)
        {
            var action = ActionBuilder.Build(ActionType.UnlockDoorOnDoorOpening);
            action.Recipient = EntityGuid;
            action.SourceEvent = new CustomEvent { Type = EventType.ManualAction, SourceEntity = EntityGuid, Timestamp = DateTime.UtcNow };
            Server.Send(action);
        }

        public void UpdateBehavior(DoorBehavior behavior)
        {
            m_behaviors[behavior.Type] = behavior;
        }

        public void UpdateBehavior(IBehavior behavior)
        {
            UpdateBehavior(behavior as DoorBehavior ?? new DoorBehavior(behavior.Type, behavior.Active) { XmlData = behavior.XmlData });
        }

        /// <summary>The DoorForcedBehavior and DoorHeldBehavior attributes of the door's element (their flags by name).</summary>
        public DoorForcedBehavior DoorForcedBehavior
        {
            get { return EnumAttribute<DoorForcedBehavior>("DoorForcedBehavior"); }
            set { Attributes["DoorForcedBehavior"] = value.ToString(); }
        }

        public DoorHeldBehavior DoorHeldBehavior
        {
            get { return EnumAttribute<DoorHeldBehavior>("DoorHeldBehavior"); }
            set { Attributes["DoorHeldBehavior"] = value.ToString(); }
        }

        /// <summary>The door's timing and masking settings: attributes of its element of those names.</summary>
        public uint NormalGrantTime { get { return UIntAttribute("NormalGrantTime"); } set { Attributes["NormalGrantTime"] = value.ToString(); } }
        public uint ExtendedGrantTime { get { return UIntAttribute("ExtendedGrantTime"); } set { Attributes["ExtendedGrantTime"] = value.ToString(); } }
        public uint EntrySensorStandardGrantTime { get { return UIntAttribute("EntrySensorStandardGrantTime"); } set { Attributes["EntrySensorStandardGrantTime"] = value.ToString(); } }
        public uint EntrySensorExtendedGrantTime { get { return UIntAttribute("EntrySensorExtendedGrantTime"); } set { Attributes["EntrySensorExtendedGrantTime"] = value.ToString(); } }
        public uint RexHoldOffAfterClosedDelay { get { return UIntAttribute("RexHoldOffAfterClosedDelay"); } set { Attributes["RexHoldOffAfterClosedDelay"] = value.ToString(); } }
        public uint RexHoldOffAfterGrantDelay { get { return UIntAttribute("RexHoldOffAfterGrantDelay"); } set { Attributes["RexHoldOffAfterGrantDelay"] = value.ToString(); } }
        public uint MaximumDelayBetweenSwipes { get { return UIntAttribute("MaximumDelayBetweenSwipes"); } set { Attributes["MaximumDelayBetweenSwipes"] = value.ToString(); } }
        public uint DoorRelockDelay { get { return UIntAttribute("DoorRelockDelay"); } set { Attributes["DoorRelockDelay"] = value.ToString(); } }
        public bool RexHoldoffWhileOpened { get { return string.Equals(Attribute("RexHoldoffWhileOpened"), "true", StringComparison.OrdinalIgnoreCase); } set { Attributes["RexHoldoffWhileOpened"] = value ? "true" : "false"; } }
        public bool DoorRelockOnClose { get { return string.Equals(Attribute("DoorRelockOnClose"), "true", StringComparison.OrdinalIgnoreCase); } set { Attributes["DoorRelockOnClose"] = value ? "true" : "false"; } }
        public bool MaskAccessWhenUnlockedBySchedule { get { return string.Equals(Attribute("MaskAccessWhenUnlockedBySchedule"), "true", StringComparison.OrdinalIgnoreCase); } set { Attributes["MaskAccessWhenUnlockedBySchedule"] = value ? "true" : "false"; } }
        public bool MaskDoorOpenTooLongWhenUnlockedBySchedule { get { return string.Equals(Attribute("MaskDoorOpenTooLongWhenUnlockedBySchedule"), "true", StringComparison.OrdinalIgnoreCase); } set { Attributes["MaskDoorOpenTooLongWhenUnlockedBySchedule"] = value ? "true" : "false"; } }

        private uint UIntAttribute(string name)
        {
            uint value;
            return uint.TryParse(Attribute(name), out value) ? value : 0;
        }

        private T EnumAttribute<T>(string name) where T : struct
        {
            T value;
            return Enum.TryParse(Attribute(name), out value) ? value : default(T);
        }

        /// <summary>The InterfaceModule attribute of the door's element.</summary>
        public Guid InterfaceModule
        {
            get { return AttributeGuid("InterfaceModule"); }
            set { Attributes["InterfaceModule"] = value.ToString(); }
        }

        /// <summary>The stand-in's door is wired to its main unit alone.</summary>
        public List<Guid> Units => MainUnit == Guid.Empty ? new List<Guid>() : new List<Guid> { MainUnit };

        public bool GetChildren(List<Guid> children)
        {
            children.AddRange(Children);
            return true;
        }

        /// <summary>The UnlockingCoverages and UnlockingExceptionsCoverages attributes (guids, space separated).</summary>
        public List<Guid> UnlockingCoverages
        {
            get { return GuidList("UnlockingCoverages"); }
            set { Attributes["UnlockingCoverages"] = string.Join(" ", value); }
        }

        public List<Guid> UnlockingExceptionsCoverages
        {
            get { return GuidList("UnlockingExceptionsCoverages"); }
            set { Attributes["UnlockingExceptionsCoverages"] = string.Join(" ", value); }
        }

        /// <summary>The devices the Readers attribute lists (guids, space separated).</summary>
        public IEnumerable<IBODevice> Readers => GuidList("Readers").Select(id => Server.FindAll(EntityType.Device).OfType<BODevice>().FirstOrDefault(d => d.EntityGuid == id)).Where(d => d != null).ToList();

        private List<Guid> GuidList(string name)
        {
            return (Attribute(name) ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse).ToList();
        }
    }

    public partial class BODevice
    {
        public bool IsDisabled
        {
            get { return string.Equals(Attribute("IsDisabled"), "true", StringComparison.OrdinalIgnoreCase); }
            set { Attributes["IsDisabled"] = value ? "true" : "false"; }
        }

        /// <summary>The ReaderMode, CardKeypadCoverage and CardKeypadTimeout attributes of the device's element.</summary>
        public Lantedor.Sentinel.Common.Config.Enumerations.DeviceReaderMode ReaderMode
        {
            get { Lantedor.Sentinel.Common.Config.Enumerations.DeviceReaderMode value; return Enum.TryParse(Attribute("ReaderMode"), out value) ? value : default(Lantedor.Sentinel.Common.Config.Enumerations.DeviceReaderMode); }
            set { Attributes["ReaderMode"] = value.ToString(); }
        }

        public Guid CardKeypadCoverage
        {
            get { return AttributeGuid("CardKeypadCoverage"); }
            set { Attributes["CardKeypadCoverage"] = value.ToString(); }
        }

        public int CardKeypadTimeout
        {
            get { int seconds; return int.TryParse(Attribute("CardKeypadTimeout"), out seconds) ? seconds : 0; }
            set { Attributes["CardKeypadTimeout"] = value.ToString(); }
        }

        /// <summary>The ReaderType attribute of the device's element (by name).</summary>
        public Lantedor.Sentinel.Common.Config.Enumerations.DeviceReaderType ReaderType
        {
            get { Lantedor.Sentinel.Common.Config.Enumerations.DeviceReaderType value; return Enum.TryParse(Attribute("ReaderType"), out value) ? value : default(Lantedor.Sentinel.Common.Config.Enumerations.DeviceReaderType); }
            set { Attributes["ReaderType"] = value.ToString(); }
        }

        public IEnumerable<Guid> AccessPoint => Server.FindAll(EntityType.AccessPoint).OfType<IBOAccessPoint>().Where(ap => ap.Device == EntityGuid).Select(ap => ap.EntityGuid);

        /// <summary>The stand-in has no unit to send the state to: the device keeps it (IsDisabled).</summary>
        public void SetDeviceState(bool isDisabled)
        {
            IsDisabled = isDisabled;
        }

        /// <summary>Sends the TriggerOutput action (the behavior its payload) with the device as recipient.</summary>
        public void TriggerOutput(Guid outputBehavior)
        {
            var trigger = (Lantedor.Synergis.Routables.Actions.GuidAction)Lantedor.Synergis.Routables.Actions.ActionBuilder.Build(ActionType.TriggerOutput);
            trigger.GuidPayload = outputBehavior;
            trigger.Recipient = EntityGuid;
            Server.Send(trigger);
        }
    }

    public partial class BOSystemConfiguration
    {
        /// <summary>The ForceIncidentToOverrideDoor attribute of the system configuration's element.</summary>
        public bool ForceIncidentToOverrideDoor => string.Equals(Attribute("ForceIncidentToOverrideDoor"), "true", StringComparison.OrdinalIgnoreCase);

        /// <summary>The MaxImageFileSizeInKB attribute of the system configuration's element; 0 when it has none.</summary>
        public int MaxImageFileSizeInKB { get { int size; return int.TryParse(Attribute("MaxImageFileSizeInKB"), out size) ? size : 0; } }
    }
}
