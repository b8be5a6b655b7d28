// Part of the Directory server stand-in: the intrusion entities the intrusion client module (043) reads and acts on,
// as the Directory file gives them (Running="true" makes one run; enumerations by their names):
//   <IntrusionUnit Id=".." Name=".." Manufacturer=".." Model=".." Running="true" />
//   <IntrusionArea Id=".." Name=".." IntrusionUnit="UNIT" Inputs="INPUT..." MasterRole="ROLE" ArmingState="Disarmed"
//                  AlarmState="NoAlarm" Capabilities="InstantMasterArm, Disarm, ..." Running="true" />
//   <IntrusionUnitInput Id=".." Name=".." Unit="UNIT" InputState="Normal" BypassedState="Off" Capabilities="CanBypass" Running="true" />
// An area's arm, disarm, trigger, silence and acknowledge are sent through the Directory as the actions the area's
// Intrusion Detection role (its master role) carries out; that role is not here, so the action sent is the end.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Lantedor.Directory.Proxy.BO;
using Lantedor.IntrusionDetection.Common;
using Lantedor.IntrusionDetection.Common.Enumerations;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Events;
using InputState = Lantedor.IntrusionDetection.Ddk.InputState;

namespace Lantedor.Directory.StandIn
{
    internal static class IntrusionEntityReader
    {
        public static BOEntity Create(DirectoryServer server, Guid id, EntityType type, XElement element)
        {
            var running = (bool?)element.Attribute("Running") ?? false;
            switch (type)
            {
                case EntityType.IntrusionUnit:
                    return new BOIntrusionUnit(server, id, running);
                case EntityType.IntrusionArea:
                    return new BOIntrusionArea(server, id, running);
                case EntityType.IntrusionUnitInput:
                    return new BOIntrusionUnitInput(server, id, running);
                default:
                    return null;
            }
        }
    }

    public partial class BOEntity
    {
        /// <summary>The proxy's business object (a TBO class) that the modules ask for by its class; null when the entity has none.</summary>
        internal virtual TBOEntity BusinessObject => null;

        /// <summary>The attribute of that name as a member of the enumeration (flags comma-separated); the fallback when it has none.</summary>
        internal T AttributeEnum<T>(string name, T fallback) where T : struct
        {
            T value;
            return Enum.TryParse(Attribute(name), out value) ? value : fallback;
        }
    }

    /// <summary>An intrusion panel: its areas and inputs are those that name it.</summary>
    public class BOIntrusionUnit : BOEntity, IBOIntrusionUnit
    {
        public BOIntrusionUnit(DirectoryServer server, Guid id, bool running = false)
            : base(server, id, EntityType.IntrusionUnit)
        {
            RunningState = running ? RunningState.Running : RunningState.NotRunning;
        }

        public Guid ExtensionId => AttributeGuid("Extension");
        public string SpecificExtensionXml { get { return Attribute("SpecificExtensionXml"); } set { Attributes["SpecificExtensionXml"] = value; } }
        public IntrusionUnitCapabilities Capabilities => AttributeEnum("Capabilities", IntrusionUnitCapabilities.None);
        public string Manufacturer => Attribute("Manufacturer");
        public string Model => Attribute("Model");
        public string FirmwareVersion => Attribute("FirmwareVersion");
        public string IPAddress => Attribute("IPAddress");
        public int CommandPort => int.TryParse(Attribute("CommandPort"), out var port) ? port : 0;
        public string SerialPort => Attribute("SerialPort");
        /// <summary>The IsActivated attribute; a unit is active unless it says "false".</summary>
        public bool IsActivated { get { return Attribute("IsActivated") != "false"; } set { Attributes["IsActivated"] = value ? "true" : "false"; } }
        public bool ClearLogsAfterDownload { get { return AttributeFlag("ClearLogsAfterDownload"); } set { Attributes["ClearLogsAfterDownload"] = value ? "true" : "false"; } }
        public bool ACFailure => AttributeFlag("ACFailure");
        public bool BatteryFailure => AttributeFlag("BatteryFailure");
        public bool Tamper => AttributeFlag("Tamper");

        public IList<Guid> IntrusionAreas => Server.FindAll(EntityType.IntrusionArea).OfType<BOIntrusionArea>().Where(a => a.IntrusionUnit == EntityGuid).Select(a => a.EntityGuid).ToList();
        public IEnumerable<Guid> Devices => Server.FindAll(EntityType.IntrusionUnitInput).OfType<BOIntrusionUnitInput>().Where(i => i.PhysicalParent == EntityGuid).Select(i => i.EntityGuid).ToList();
        public IEnumerable<Guid> UnitOnlyDevices => Devices;
        public IEnumerable<Guid> NetworkChildren => Devices;

        /// <summary>Puts the area on this unit (the area names its unit).</summary>
        public void AddIntrusionArea(Guid area)
        {
            var entity = Server.Find(area) as BOIntrusionArea;
            if (entity != null) entity.IntrusionUnit = EntityGuid;
        }

        public void RemoveIntrusionArea(Guid area)
        {
            var entity = Server.Find(area) as BOIntrusionArea;
            if (entity != null && entity.IntrusionUnit == EntityGuid) entity.IntrusionUnit = Guid.Empty;
        }

        /// <summary>Sends the reset (ResetDevice) to the unit, which its role carries out.</summary>
        public void Reboot()
        {
            var reset = ActionBuilder.Build(ActionType.ResetDevice);
            reset.Recipient = EntityGuid;
            Server.Send(reset);
        }
    }

    /// <summary>An intrusion area of a panel: its state as the file gives it, its inputs and cameras as edits set them.</summary>
    public class BOIntrusionArea : BOEntity, IBOIntrusionArea
    {
        private List<Guid> m_inputs;
        private List<Guid> m_cameras;

        public BOIntrusionArea(DirectoryServer server, Guid id, bool running = false)
            : base(server, id, EntityType.IntrusionArea)
        {
            RunningState = running ? RunningState.Running : RunningState.NotRunning;
        }

        public ArmingState ArmingState => AttributeEnum("ArmingState", ArmingState.Unknown);
        public IntrusionAlarmState AlarmState => AttributeEnum("AlarmState", IntrusionAlarmState.NoAlarm);
        public IntrusionAreaCapabilities Capabilities => AttributeEnum("Capabilities", IntrusionAreaCapabilities.None);
        public string PhysicalName { get { return Attribute("PhysicalName"); } set { Attributes["PhysicalName"] = value; } }
        public Guid IntrusionUnit { get { return AttributeGuid("IntrusionUnit"); } set { Attributes["IntrusionUnit"] = value.ToString(); } }
        public IList<Guid> Inputs => m_inputs ?? (m_inputs = AttributeGuids("Inputs"));
        public List<Guid> Cameras { get { return m_cameras ?? (m_cameras = AttributeGuids("Cameras")); } set { m_cameras = value; } }

        /// <summary>Whether one of its inputs is bypassed, or in trouble.</summary>
        public bool IsBypassed => AreaInputs.Any(i => i.BypassedState == BypassedState.Bypassed || i.BypassedState == BypassedState.BypassForced);
        public bool InputTrouble => AreaInputs.Any(i => i.InputState.IsTrouble());

        private IEnumerable<BOIntrusionUnitInput> AreaInputs => Inputs.Select(Server.Find).OfType<BOIntrusionUnitInput>();

        public void SetInputs(IEnumerable<Guid> inputs) => m_inputs = inputs.ToList();
        /// <summary>The role becomes the area's master role, the one its actions are sent to.</summary>
        public void AddOwner(EntityOwnershipInfo owner) => UpdateOwner(owner.RoleGuid, owner.ApplicationGuid, true);

        public void ArmZone(ArmingData arming) => Send(new ArmIntrusionAreaAction { Arming = arming });
        public void DisarmZone() => Send(ActionBuilder.Build(ActionType.IntrusionDisarm));
        public void TriggerIntrusionAlarm() => Send(ActionBuilder.Build(ActionType.TriggerIntrusionAlarm));
        public void SilenceIntrusionAlarm() => Send(ActionBuilder.Build(ActionType.IntrusionSilenceAlarm));
        public void AcknowledgeIntrusionAlarm() => Send(ActionBuilder.Build(ActionType.IntrusionAcknowledgeAlarm));

        /// <summary>Sends the action to the area's role, the area its recipient and the source of its manual-action event.</summary>
        private void Send(Lantedor.Synergis.Routables.Actions.Action action)
        {
            action.Recipient = EntityGuid;
            action.ExternalSystem = Owners.MasterRole;
            action.SourceEvent = new CustomEvent { Type = EventType.ManualAction, SourceEntity = EntityGuid, Timestamp = DateTime.UtcNow };
            Server.Send(action);
        }
    }

    /// <summary>An input of an intrusion panel (the unit its Unit attribute names).</summary>
    public class BOIntrusionUnitInput : BOEntity, IBOIntrusionInputDevice
    {
        private TBOEntity m_businessObject;

        public BOIntrusionUnitInput(DirectoryServer server, Guid id, bool running = false)
            : base(server, id, EntityType.IntrusionUnitInput)
        {
            RunningState = running ? RunningState.Running : RunningState.NotRunning;
        }

        public InputState InputState => AttributeEnum("InputState", InputState.Unknown);
        public BypassedState BypassedState => AttributeEnum("BypassedState", BypassedState.Unbypassed);
        public IntrusionInputCapabilities Capabilities => AttributeEnum("Capabilities", IntrusionInputCapabilities.None);
        public InputAlarmState AlarmState => AttributeEnum("AlarmState", InputAlarmState.Reset);
        public Guid PhysicalParent => AttributeGuid("Unit");

        internal override TBOEntity BusinessObject => m_businessObject ?? (m_businessObject = new InputBusinessObject(this));

        /// <summary>The input as the proxy's TBOIntrusionUnitInput: every member is the input's own.</summary>
        private sealed class InputBusinessObject : TBOIntrusionUnitInput
        {
            private readonly BOIntrusionUnitInput m_input;

            public InputBusinessObject(BOIntrusionUnitInput input)
            {
                m_input = input;
            }

            public override InputState InputState => m_input.InputState;
            public override BypassedState BypassedState => m_input.BypassedState;
            public override IntrusionInputCapabilities Capabilities => m_input.Capabilities;
            public override bool Running => m_input.Running;
            public override InputAlarmState AlarmState => m_input.AlarmState;
            public override Guid PhysicalParent => m_input.PhysicalParent;

            public override void AddOwner(EntityOwnershipInfo owner) => m_input.UpdateOwner(owner.RoleGuid, owner.ApplicationGuid, true);
            public override Guid EntityGuid => m_input.EntityGuid;
            public override string Name { get { return m_input.Name; } set { m_input.Name = value; } }
            public override string Description { get { return m_input.Description; } set { m_input.Description = value; } }
            public override EntityType Type => m_input.Type;
            public override DateTime CreationTime => m_input.CreationTime;
            public override bool Deleted => m_input.Deleted;
            public override bool Shared => m_input.Shared;
            public override bool Synchronised => m_input.Synchronised;
            public override Guid CustomIcon => m_input.CustomIcon;
            public override IEntityOwners Owners => m_input.Owners;
            public override ICollection<Guid> Partitions => m_input.Partitions;
            public override List<Guid> Children => m_input.Children;
            public override List<Guid> Parents => m_input.Parents;
            public override ICollection<Guid> HierarchicalChildren => m_input.HierarchicalChildren;
            public override List<Guid> HierarchicalParents => m_input.HierarchicalParents;
            public override void BeginEdit() => m_input.BeginEdit();
            public override void EndEdit() => m_input.EndEdit();
            public override bool AddChild(Guid child) => m_input.AddChild(child);
            public override bool RemoveChild(Guid child) => m_input.RemoveChild(child);
            public override void AddHierarchicalChildren(Guid child) => m_input.AddHierarchicalChildren(child);
            public override void RemoveHierarchicalChildren(Guid child) => m_input.RemoveHierarchicalChildren(child);
            public override void GetAllParents(ref List<Guid> parents) => m_input.GetAllParents(ref parents);
            public override Guid NetworkParent => m_input.NetworkParent;
            public override void GetAllHierarchicalParents(ref List<Guid> parents) => m_input.GetAllHierarchicalParents(ref parents);
            public override ICollection<Guid> InformationProviders => m_input.InformationProviders;
            public override void RemoveInformationProvider(Guid role) => m_input.RemoveInformationProvider(role);
            public override RunningState RunningState => m_input.RunningState;
            public override void SetRunningState(DateTime timestampUtc, RunningState state) => m_input.SetRunningState(timestampUtc, state);
            public override bool KnowsUniqueId => m_input.KnowsUniqueId;
            public override Guid UniqueId => m_input.UniqueId;
            public override EntitySnapshot Snapshot => m_input.Snapshot;
            public override void UpdateOwner(Guid role, Guid application, bool master) => m_input.UpdateOwner(role, application, master);
            public override object GetCustomFieldValue(Guid customFieldGuid) => m_input.GetCustomFieldValue(customFieldGuid);
            public override void SetCustomFieldValue(Guid customFieldGuid, object value) => m_input.SetCustomFieldValue(customFieldGuid, value);
            public override int? LogicalID => m_input.LogicalID;
            public override int SubType => m_input.SubType;
            public override bool IsImportedFromExternalSystem => m_input.IsImportedFromExternalSystem;
            public override bool IsDeletable => m_input.IsDeletable;
            public override IEnumerable<Guid> GetPartitions(bool recursive) => m_input.GetPartitions(recursive);
            public override void GetAllChildren(ISet<Guid> children) => m_input.GetAllChildren(children);
            public override void InsertEvent2Action(Lantedor.Synergis.Common.Config.EventTypeData eventType, Lantedor.Synergis.Routables.Actions.Action action) => m_input.InsertEvent2Action(eventType, action);

            // The stand-in keeps an entity's event-to-actions without their ids.
            public override bool GetEvent2Action(Guid uniqueId, out int eventType, out int eventSubType, out Lantedor.Synergis.Routables.Actions.Action action) => throw new NotSupportedException("The Directory stand-in keeps event-to-actions without ids.");
            public override void UpdateEvent2Action(Guid uniqueId, Lantedor.Synergis.Common.Config.EventTypeData eventType, Lantedor.Synergis.Routables.Actions.Action action) => throw new NotSupportedException("The Directory stand-in keeps event-to-actions without ids.");
            public override void RemoveEvent2Action(Guid uniqueId) => throw new NotSupportedException("The Directory stand-in keeps event-to-actions without ids.");
        }
    }
}
