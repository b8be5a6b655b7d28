/*
 * Wraps one door as a workspace content item and answers door commands for it: unlocking,
 * overriding the unlock schedule, recursive schedule overrides on an area, and shunting readers.
 * The static EvaluateCommand and ExecuteCommand resolve the id through the datastore proxy's
 * EntityManager and set CanExecute and Handled on the event args. The instance overrides pass in
 * their own Workspace and AccessPointGroup, and fall back to the base content when Handled stays
 * false. The door id lives in the inherited AccessPointGroup. The Fill/Apply overrides copy it
 * into and out of two nested data classes, one for saved layouts and one for drag and drop.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Contents
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Xml.Serialization;
    using Lantedor.AccessControl.Windows.Controls.Doors;
    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Epsilon.Common.Interfaces.Serialization;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Epsilon.ModuleAccessControl.Commands;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Sentinel.Common.Config.Define;
    using Lantedor.Sentinel.Common.Interfaces.Control;
    using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
    using Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject;
    using Lantedor.Sentinel.DeviceExtension;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Contents;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Common.Interfaces.Reportings;
    using Lantedor.Synergis.Common.Interfaces.Serialization.DragDrop;
    using Lantedor.Synergis.Tiles.Contents;
    using Lantedor.Windows.Controls;
    using Lantedor.Workspace.Commands;

    /// <summary>
    /// The door id is kept only in the inherited AccessPointGroup. Door reads and writes it under a
    /// door-specific name, and every serialization path copies that same value.
    /// </summary>
    [SerializationServiceSurrogateAttribute(typeof(DoorContentSerializationData))]
    public class DoorContent : AccessPointGroupContent
    {
        /// <summary>
        /// Writing Door overwrites AccessPointGroup, so the two can never hold different ids.
        /// </summary>
        public Guid Door
        {
            get { return AccessPointGroup; }
            protected set { AccessPointGroup = value; }
        }

        /// <summary>
        /// Leaves the id at its default until ApplySerializationData or
        /// ApplyDragDropSerializationData assigns AccessPointGroup.
        /// </summary>
        internal DoorContent()
        {
        }

        public DoorContent(FieldsCollection data)
            : base(data)
        {
            // The base constructor has already consumed the same collection. This line reads the
            // door id from the "AccessPointGroupGuid" field.
            Door = data.GetValueOrDefault<Guid>("AccessPointGroupGuid");
        }

        /// <summary>
        /// accessPointGroup is looked up as a door for every command this method knows. A command
        /// is marked Handled only when that lookup finds a door, so unknown ids fall through to
        /// whatever handler runs next.
        /// </summary>
        public static void EvaluateCommand(IWorkspace workspace, Guid accessPointGroup, IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // Returning early leaves args untouched, so Handled keeps its incoming value and the
            // instance override defers to the base content.
            if (workspace == null)
                return;

            IDatastoreProxy proxy = workspace.Proxy;
            if (proxy == null || !proxy.IsLoggedOn)
                return;

            // UnlockDoor and UnlockDoorAll share one evaluator, and both are scoped to this single
            // door id.
            if (command.Id == WorkspaceCommands.UnlockDoor || command.Id == WorkspaceCommands.UnlockDoorAll)
            {
                IBODoor boDoor = proxy.EntityManager.GetEntity<IBODoor>(accessPointGroup);
                if (boDoor != null)
                {
                    args.CanExecute = UnlockDoorCommand.Evaluate(workspace, accessPointGroup);
                    args.Handled = true;
                }
            }
            else if (command.Id == WorkspaceCommands.OverrideUnlockSchedule)
            {
                IBODoor boDoor = proxy.EntityManager.GetEntity<IBODoor>(accessPointGroup);
                if (boDoor != null)
                {
                    // Unlike the unlock evaluator, the schedule evaluator receives args itself as
                    // well as supplying CanExecute.
                    args.CanExecute = OverrideScheduleCommand.Evaluate(workspace, accessPointGroup, args);
                    args.Handled = true;
                }
            }

            bool canShuntDoor;
            if (command.Id == WorkspaceCommands.ShuntDoorReaderIn ||
                command.Id == WorkspaceCommands.ShuntDoorReaderOut ||
                command.Id == WorkspaceCommands.RemoveShuntDoorReaderIn ||
                command.Id == WorkspaceCommands.RemoveShuntDoorReaderOut)
            {
                // Starts false and becomes true only when a reader on the side the command targets
                // has a device. Any other door yields false.
                canShuntDoor = false;

                IBODoor boDoor = proxy.EntityManager.GetEntity<IBODoor>(accessPointGroup);
                if (boDoor != null)
                {
                    // For a federated door the loop is skipped, so the answer stays false, subject
                    // only to the privilege check below.
                    if (!boDoor.IsFederated)
                    {
                        foreach (Guid childGuid in boDoor.Children)
                        {
                            IBOAccessPoint boAccessPoint = proxy.EntityManager.GetEntity<IBOAccessPoint>(childGuid);
                            // Only children of type Reader count; other access point types are
                            // ignored.
                            if (boAccessPoint != null && boAccessPoint.AccessPointType == AccessPointType.Reader)
                            {
                                IBODevice boDevice = proxy.EntityManager.GetEntity<IBODevice>(boAccessPoint.Device);
                                if (boDevice != null && boDevice.PhysicalParent != Guid.Empty)
                                {
                                    IBOAccessControlUnit boAccessControlUnit = proxy.EntityManager.GetEntity<IBOAccessControlUnit>(boDevice.PhysicalParent);
                                    // A reader whose device sits on a unit with ExtensionType 3
                                    // disables shunting for the whole door. It overrides any true
                                    // already set by an earlier reader, and break stops the scan.
                                    if (boAccessControlUnit != null && boAccessControlUnit.ExtensionType == 3)
                                    {
                                        canShuntDoor = false;
                                        break;
                                    }
                                }

                                // Each side answers only its own pair of commands. An In reader
                                // with a device makes ShuntDoorReaderIn and
                                // RemoveShuntDoorReaderIn executable, but leaves the Out commands
                                // false.
                                if (boAccessPoint.AccessPointSide == AccessPointSide.In)
                                {
                                    if (boAccessPoint.Device != Guid.Empty &&
                                        (command.Id == WorkspaceCommands.ShuntDoorReaderIn ||
                                        command.Id == WorkspaceCommands.RemoveShuntDoorReaderIn))
                                    {
                                        if (command.Id == WorkspaceCommands.ShuntDoorReaderIn)
                                        {
                                            // The menu label is replaced with a formatted string
                                            // carrying the reader's name. If several readers
                                            // match, each overwrites it, and the last one scanned
                                            // wins.
                                            args.OverridenName = string.Format(TLanguage.GetString(67108901), (boAccessPoint as IBOEntity).Name);
                                        }
                                        else if (command.Id == WorkspaceCommands.RemoveShuntDoorReaderIn)
                                        {
                                            args.OverridenName = string.Format(TLanguage.GetString(67108902), (boAccessPoint as IBOEntity).Name);
                                        }
                                        canShuntDoor = true;
                                    }
                                }
                                else if (boAccessPoint.AccessPointSide == AccessPointSide.Out)
                                {
                                    if (boAccessPoint.Device != Guid.Empty &&
                                        (command.Id == WorkspaceCommands.ShuntDoorReaderOut ||
                                        command.Id == WorkspaceCommands.RemoveShuntDoorReaderOut))
                                    {
                                        if (command.Id == WorkspaceCommands.ShuntDoorReaderOut)
                                        {
                                            args.OverridenName = string.Format(TLanguage.GetString(67108901), (boAccessPoint as IBOEntity).Name);
                                        }
                                        else if (command.Id == WorkspaceCommands.RemoveShuntDoorReaderOut)
                                        {
                                            args.OverridenName = string.Format(TLanguage.GetString(67108902), (boAccessPoint as IBOEntity).Name);
                                        }
                                        canShuntDoor = true;
                                    }
                                }
                            }
                        }
                    }

                    // Checked after the scan so it overrides everything above. Example: an In
                    // reader with a device sets true, but without MaintenanceMode on this door the
                    // result is false.
                    if (!workspace.Privileges.HasPrivilege(accessPointGroup, Privilege.MaintenanceMode))
                    {
                        canShuntDoor = false;
                    }
                }
                // If no door was found, CanExecute is false and Handled is false, so the instance
                // override still asks the base content.
                args.CanExecute = canShuntDoor;
                args.Handled = (boDoor != null);
            }
        }

        /// <summary>
        /// This mirrors EvaluateCommand but also handles the two recursive area commands, which
        /// Evaluate does not handle. For those, accessPointGroup is looked up as an area, not a
        /// door. commandContext is not read here.
        /// </summary>
        public static void ExecuteCommand(IWorkspace workspace, Guid accessPointGroup, object commandContext, IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (workspace == null)
                return;

            IDatastoreProxy proxy = workspace.Proxy;
            if (proxy == null || !proxy.IsLoggedOn)
                return;

            if (command.Id == WorkspaceCommands.UnlockDoor || command.Id == WorkspaceCommands.UnlockDoorAll)
            {
                IBODoor boDoor = proxy.EntityManager.GetEntity<IBODoor>(accessPointGroup);
                if (boDoor != null)
                {
                    // Handled reports whether the unlock command itself succeeded. A false result
                    // lets the base content try the command.
                    args.Handled = UnlockDoorCommand.Execute(workspace, accessPointGroup);
                }
            }
            else if (command.Id == WorkspaceCommands.OverrideUnlockSchedule)
            {
                IBODoor boDoor = proxy.EntityManager.GetEntity<IBODoor>(accessPointGroup);
                if (boDoor != null)
                {
                    args.Handled = OverrideScheduleCommand.Execute(workspace, accessPointGroup);
                }
            }

            else if (command.Id == WorkspaceCommands.CancelOverrideUnlockScheduleRecursive)
            {
                IBOArea boArea = proxy.EntityManager.GetEntity<IBOArea>(accessPointGroup);
                if (boArea != null)
                {
                    // The confirmation names the area and the plural of its entity type. Declining
                    // skips the change, yet Handled is still set below.
                    if (AskConfirmation(EntityType.Area, boArea))
                    {
                        // Passing null, rather than a value from the dialog, is what separates
                        // this cancel path from the recursive override path.
                        boArea.OverrideDoorSchedule(null);
                    }
                    args.Handled = true;
                }
            }
            else if (command.Id == WorkspaceCommands.OverrideUnlockScheduleRecursive)
            {
                IBOArea boArea = proxy.EntityManager.GetEntity<IBOArea>(accessPointGroup);
                // If the area is missing or the user declines, Handled stays false and the command
                // reaches the base handler.
                if (boArea != null && AskConfirmation(EntityType.Area, boArea))
                {
                    using (OverrideScheduleDlg dlg = new OverrideScheduleDlg())
                    {
                        dlg.Initialize(workspace);
                        // ShowDialog returns a nullable bool, so only an explicit true applies a
                        // choice; closing the dialog applies nothing.
                        if (dlg.ShowDialog() == true)
                        {
                            // Only Unlock and Cycle call OverrideDoorSchedule on the area. Secure,
                            // Lock and any other value leave the area as it is.
                            switch (dlg.DoorAction)
                            {
                                case OverrideDoorUserAction.Secure:
                                    break;
                                case OverrideDoorUserAction.Lock:
                                    break;
                                case OverrideDoorUserAction.Unlock:
                                    boArea.OverrideDoorSchedule(dlg.DoorAutoUnlockOverride);
                                    // When the system configuration requires it, the user is made
                                    // to write an incident report tied to this area's guid. Unlock
                                    // and Cycle record different event types.
                                    if (workspace.Proxy.EntityManager.SystemConfiguration.ForceIncidentToOverrideDoor)
                                        DoorHelper.ForceUserToWriteIndicentReport(workspace, EventType.DoorUnlockedOverrideScheduleRecursive, new List<Guid>() { boArea.EntityGuid });
                                    break;
                                case OverrideDoorUserAction.Cycle:
                                    boArea.OverrideDoorSchedule(dlg.DoorAutoUnlockOverride);
                                    if (workspace.Proxy.EntityManager.SystemConfiguration.ForceIncidentToOverrideDoor)
                                        DoorHelper.ForceUserToWriteIndicentReport(workspace, EventType.DoorCycledOverrideScheduleRecursive, new List<Guid>() { boArea.EntityGuid });
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                    // Reached whether or not the dialog was accepted, once the area was found and
                    // the user confirmed.
                    args.Handled = true;
                }
            }

            else if (command.Id == WorkspaceCommands.ShuntDoorReaderIn ||
                command.Id == WorkspaceCommands.ShuntDoorReaderOut ||
                command.Id == WorkspaceCommands.RemoveShuntDoorReaderIn ||
                command.Id == WorkspaceCommands.RemoveShuntDoorReaderOut)
            {
                IBODoor boDoor = proxy.EntityManager.GetEntity<IBODoor>(accessPointGroup);
                if (boDoor != null)
                {
                    // Shunts or unshunts every reader on the requested side that has a device. The
                    // federation, unit-type and privilege checks from EvaluateCommand are not
                    // repeated here.
                    foreach (Guid childGuid in boDoor.Children)
                    {
                        IBOAccessPoint boAccessPoint = proxy.EntityManager.GetEntity<IBOAccessPoint>(childGuid);
                        if (boAccessPoint != null && boAccessPoint.AccessPointType == AccessPointType.Reader)
                        {
                            if (command.Id == WorkspaceCommands.ShuntDoorReaderIn ||
                                command.Id == WorkspaceCommands.RemoveShuntDoorReaderIn)
                            {
                                if (boAccessPoint.AccessPointSide == AccessPointSide.In)
                                {
                                    if (boAccessPoint.Device == Guid.Empty)
                                    {
                                        // A reader with no device has nothing to shunt, so it is
                                        // skipped.
                                        continue;
                                    }

                                    // Shunt commands pass true and RemoveShunt commands pass
                                    // false. The same helper serves both.
                                    bool shunt = command.Id == WorkspaceCommands.ShuntDoorReaderIn;

                                    ShuntDoor(boAccessPoint, shunt);
                                    // Moves on to the next child; an In reader cannot match the
                                    // Out block below anyway.
                                    continue;
                                }
                            }

                            if (command.Id == WorkspaceCommands.ShuntDoorReaderOut ||
                                command.Id == WorkspaceCommands.RemoveShuntDoorReaderOut)
                            {
                                if (boAccessPoint.AccessPointSide == AccessPointSide.Out && boAccessPoint.Device != Guid.Empty)
                                {
                                    bool shunt = command.Id == WorkspaceCommands.ShuntDoorReaderOut;

                                    ShuntDoor(boAccessPoint, shunt);
                                }
                            }
                        }
                    }
                    // Set once the door resolves, even when no reader on the requested side
                    // qualified.
                    args.Handled = true;
                }
            }
        }

        /// <summary>
        /// Returns true only when the message box reports Ok. Any other choice, including closing
        /// it, counts as a refusal.
        /// </summary>
        private static bool AskConfirmation(EntityType entityType, IBOArea area)
        {
            string entityName = TLanguage.GetString(GlobalTypes.GetEntityDefinition(entityType).PluralNameLowerCaseResourceID);
            string message = string.Format(TLanguage.GetString(6716), entityName, area.Name);
            return WorkspaceMessageBox.Show(TLanguage.GetString(220), message, TLanguage.GetString(6717), TLanguage.GetString(18),
                String.Empty, EmoMessageBoxImage.Question, EmoMessageBoxInput.Ok).Input == EmoMessageBoxInput.Ok;
        }

        /// <summary>
        /// Each reader's failure is caught and shown as a warning with the exception message, so
        /// one failing reader does not stop the loop from shunting the rest.
        /// </summary>
        private static void ShuntDoor(IBOAccessPoint boAccessPoint, bool shunt)
        {
            try
            {
                boAccessPoint.SetDeviceState(shunt);
            }
            catch (Exception e)
            {
                EmoMessageBox.Show(e.Message, string.Empty, TLanguage.GetString(2322), EmoMessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Runs the static evaluation with this content's workspace and door, and hands the command
        /// to the base class only when nothing here marked it Handled.
        /// </summary>
        public override void EvaluateCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            EvaluateCommand(Workspace, AccessPointGroup, command, args);

            if (!args.Handled)
                base.EvaluateCommand(command, args);
        }

        /// <summary>
        /// Same fallback as EvaluateCommand, with this instance passed as the command context.
        /// </summary>
        public override void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            ExecuteCommand(Workspace, AccessPointGroup, this, command, args);

            if (!args.Handled)
                base.ExecuteCommand(command, args);
        }

        /// <summary>
        /// obj is cast with as, so data of another type reaches ApplySerializationData as null. The
        /// method returns this instance rather than a new one.
        /// </summary>
        public override object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            ApplySerializationData(obj as DoorContentSerializationData);

            return this;
        }

        public override object SerializeDragDropSurrogate()
        {
            // Drag and drop uses its own data class, which carries Door as an XML attribute, not
            // the data-contract class used for saving.
            DoorContentGroupSerializationDragDropData data = new DoorContentGroupSerializationDragDropData();
            FillDragDropSerializationData(data);

            return data;
        }

        public override object SerializeSurrogate()
        {
            // FillSerializationData lets the base fill its part first, then adds the door id.
            DoorContentSerializationData data = new DoorContentSerializationData();
            FillSerializationData(data);

            return data;
        }

        /// <summary>
        /// Returns true when no dialog is wanted or the user picks Ok. Returns false when the
        /// dialog is shown and the user picks anything else.
        /// </summary>
        private static bool CheckUnitSynchronizationDlg(IWorkspace workspace)
        {
            bool showDialog = true;

            // If the UserInteraction option group is absent, showDialog stays true and the
            // question is asked.
            if (workspace.Options["UserInteraction"] is { } pOptions)
                showDialog = (bool)pOptions["AskBeforeAccessControlUnitSync"];

            if (!showDialog)
                return true;

            EmoMessageBoxResult dialogResult = EmoMessageBox.Show(TLanguage.GetString(8092), String.Empty, TLanguage.GetString(25), TLanguage.GetString(1967), string.Empty, TLanguage.GetString(2569), EmoMessageBoxImage.Question, EmoMessageBoxInput.Ok);

            // A ticked opt-out box is stored only when the user did not cancel. Once saved, the
            // next call skips the dialog and returns true.
            if (dialogResult.Input != EmoMessageBoxInput.Cancel &&
                dialogResult.IsOptionalChecked)
            {
                workspace.Options["UserInteraction"]["AskBeforeAccessControlUnitSync"] = false;
                workspace.Options.Save();
            }

            return dialogResult.Input == EmoMessageBoxInput.Ok;
        }

        /// <summary>
        /// Synchronised alone is not enough; the owners' master role must also be VISOnIP.
        /// </summary>
        public static bool IsEntityFromPlugin(IBOEntity boEntity)
        {
            // The entity goes through Guard.NotNull before any member is read.
            Guard.NotNull(boEntity, "boEntity");

            return boEntity.Synchronised && boEntity.Owners.MasterRoleType == ExternalSystemType.VISOnIP;
        }

        [SuppressMessage("ReSharper", "RedundantIfElseBlock")]
        [SuppressMessage("ReSharper", "ConvertIfStatementToReturnStatement")]
        private static bool DoorCanManageManualUnlock(IDatastoreProxy proxy, IBODoor boDoor)
        {
            // The order matters: a plugin entity answers true before the running-state check is
            // reached. So a plugin door that is off and federated still returns true.
            if (IsEntityFromPlugin(boDoor))
                return true;

            // Only the combination of Off and federated refuses; either condition alone continues
            // to the unit check.
            if (boDoor.RunningState == RunningState.Off && boDoor.IsFederated)
                return false;

            IBOAccessControlUnit boAccessControlUnit = proxy.EntityManager.GetEntity<IBOAccessControlUnit>(boDoor.MainUnit);
            // Only doors whose main unit has ExtensionType 8 are inspected further. Every other
            // unit, or a missing one, falls through to true.
            if (boAccessControlUnit != null && boAccessControlUnit.ExtensionType == 8)
            {
                IBOAccessPoint boSideIn = null;
                // Takes the first child of type ElevatorProxy. Any later ones are not examined.
                foreach (Guid childGuid in boDoor.Children)
                {
                    IBOAccessPoint boAccessPoint = proxy.EntityManager.GetEntity<IBOAccessPoint>(childGuid);
                    if (boAccessPoint != null && boAccessPoint.AccessPointType == AccessPointType.ElevatorProxy)
                    {
                        boSideIn = boAccessPoint;
                        break;
                    }
                }

                if (boSideIn != null)
                {
                    IBODevice boDevice = proxy.EntityManager.GetEntity<IBODevice>(boSideIn.Device);
                    if (boDevice != null)
                    {
                        // The descriptor is fetched for the same extension type, 8, and parsed
                        // with the unit's SpecificExtensionXml. The output built from it is then
                        // loaded with the device's own XML, and CanManageManualUnlock is read from
                        // that.
                        IDeviceExtensionDescriptor extensionDesc = DeviceExtensionManager.Instance.GetDescriptor((byte)8, boAccessControlUnit.SpecificExtensionXml);
                        if (extensionDesc != null)
                        {
                            IOutput output = extensionDesc.CreateEmptyOutput();
                            output.XmlData = boDevice.XmlData;
                            return output.CanManageManualUnlock;
                        }
                    }
                }
            }
            // Reached whenever a proxy access point, device or descriptor is missing; all of these
            // count as able to manage manual unlock.
            return true;
        }

        protected override void ApplyDragDropSerializationData(IWorkspace workspace, ContentSerializationDragDropData data)
        {
            // The base is applied first, so its values are in place before the door id is taken
            // from the door-specific data.
            base.ApplyDragDropSerializationData(workspace, data);

            if (data is DoorContentGroupSerializationDragDropData doorData)
            {
                // Data of any other content type leaves the current door id unchanged.
                AccessPointGroup = doorData.Door;
            }
        }

        protected override void ApplySerializationData(ContentSerializationData data)
        {
            base.ApplySerializationData(data);

            if (data is DoorContentSerializationData doorData)
            {
                AccessPointGroup = doorData.Door;
            }
        }

        protected override void CloneCore(IContent clone)
        {
            // The base copies its state first. The door id is then set only when the clone is a
            // DoorContent.
            base.CloneCore(clone);

            if (clone is DoorContent doorContent)
            {
                doorContent.Door = AccessPointGroup;
            }
        }

        protected override void FillDragDropSerializationData(ContentSerializationDragDropData data)
        {
            // The base fills its fields first, and the door id is added only when the target is
            // the door's drag-and-drop data type.
            base.FillDragDropSerializationData(data);

            if (data is DoorContentGroupSerializationDragDropData doorData)
            {
                doorData.Door = AccessPointGroup;
            }
        }

        protected override void FillSerializationData(ContentSerializationData data)
        {
            // Same order as the drag-and-drop fill: base fields first, then the door id for door
            // data only.
            base.FillSerializationData(data);

            if (data is DoorContentSerializationData doorData)
            {
                doorData.Door = AccessPointGroup;
            }
        }

        #region DoorContentGroupSerializationDragDropData class

        /// <summary>
        /// Serialized as an XML element named after DoorContent, with the door id written as an
        /// attribute named Door.
        /// </summary>
        [XmlType(nameof(DoorContent))]
        [SerializationDragDropServiceSurrogateAttribute(typeof(DoorContent))]
        public class DoorContentGroupSerializationDragDropData : AccessPointGroupContentGroupSerializationDragDropData
        {
            [XmlAttribute(nameof(Door))]
            public Guid Door { get; set; }
        }

        #endregion

        #region Door Content Serializer class

        /// <summary>
        /// The data contract name and namespace are written into saved data, so changing either
        /// stops stored door contents from matching this type.
        /// </summary>
        [DataContract(Name = nameof(DoorContent), Namespace = "Lantedor.Epsilon.ModuleAccessControl.Contents")]
        [SerializationServiceSurrogate(typeof(DoorContent))]
        protected class DoorContentSerializationData : TileContentGroupSerializationData
        {
            [DataMember(Name = nameof(Door))]
            public Guid Door { get; set; }
        }

        #endregion
    }
}
