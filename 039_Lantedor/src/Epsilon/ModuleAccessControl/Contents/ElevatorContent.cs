using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Serialization.DragDrop;
using Lantedor.Synergis.Common.Interfaces.Serialization.Visitor;
using Lantedor.Synergis.Common.Models.DragDropSurrogate;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Workspace.Commands;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls;
using Lantedor.Synergis.Windows.Controls.Resources;

namespace Lantedor.Epsilon.ModuleAccessControl.Contents
{
    /// <summary>
    /// Represent the runtime content of an elevator tile.
    /// </summary>
    [SerializationServiceSurrogate(typeof(ElevatorContentSerializationData))]
    public class ElevatorContent : AccessPointGroupContent
    {
        #region Properties

        /// <summary>
        /// Gets the elevator GUID.
        /// </summary>
        public Guid Elevator
        {
            get
            {
                return AccessPointGroup;
            }
            private set
            {
                AccessPointGroup = value;
            }
        }

        #endregion
        #region Constructors

        internal ElevatorContent()
        {
        }
        public ElevatorContent(FieldsCollection data)
            : base(data)
        {
            // A missing AccessPointGroupGuid reads as Guid.Empty, which matches no elevator. In
            // that case the shunt commands are not handled here.
            Elevator = data.GetValueOrDefault<Guid>("AccessPointGroupGuid");
        }
        #endregion
        
        #region Shunt In

        /// <summary>
        /// If an elevator AP has a device and is of entry type and is not bound to an ACU, add the 
        /// access to shunt to The door's context menu. This is shared with the door content.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="accessPointGroup">The access point group.</param>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="EvaluateCommandEventArgs"/> instance containing the event data.</param>
        public static void EvaluateCommand(IWorkspace workspace, Guid accessPointGroup, IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            if (workspace == null)
                return;

            var proxy = workspace.Proxy;
            if (proxy == null || !proxy.IsLoggedOn)
                return;

            if (command.Id == WorkspaceCommands.ShuntDoorReaderIn || command.Id == WorkspaceCommands.RemoveShuntDoorReaderIn)
            {
                // The result stays false unless some entry BioReader with a device is found. Two
                // things force it back to false: an ACU binding stops the search, and lacking the
                // maintenance privilege on the group clears it.
                bool cr = false;
                IBOElevator elevator = proxy.EntityManager.GetEntity<IBOElevator>(accessPointGroup);
                if (elevator != null)
                {
                    foreach (Guid accessPointGuid in elevator.Children)
                    {
                        IBOAccessPoint accessPointEntity = proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointGuid);
                        if (accessPointEntity != null && accessPointEntity.AccessPointType == AccessPointType.BioReader)
                        {
                            // Is the device attached to an ACU? If so we want to do not propose to override the schedule.
                            IBODevice deviceEntity = proxy.EntityManager.GetEntity<IBODevice>(accessPointEntity.Device);
                            if (deviceEntity != null)
                            {
                                // A device with an empty PhysicalParent is not bound to an ACU, so
                                // shunting stays allowed for it.
                                if (deviceEntity.PhysicalParent != Guid.Empty)
                                {
                                    IBOAccessControlUnit acuEntity = proxy.EntityManager.GetEntity<IBOAccessControlUnit>(deviceEntity.PhysicalParent);
                                    if (acuEntity != null)
                                    {
                                        if (acuEntity.ExtensionType == (int)AccessControlUnitExtension.SynergisIPLantedorUnit)
                                        {
                                            // Shunting an AP bound to an ACU is not currently possible
                                            cr = false;
                                            // One reader bound to this ACU type disables the
                                            // command for the whole elevator. The break also skips
                                            // the remaining children, even those that could
                                            // otherwise be shunted.
                                            break;
                                        }
                                    }
                                }
                            }
                            // An AccessPointSide of 0 is treated as the entry reader here. A
                            // reader without a device cannot be shunted.
                            if (accessPointEntity.AccessPointSide == 0 && accessPointEntity.Device != Guid.Empty)
                            {
                                // This is an entry reader
                                if (command.Id == WorkspaceCommands.ShuntDoorReaderIn || command.Id == WorkspaceCommands.RemoveShuntDoorReaderIn)
                                {
                                    if (command.Id == WorkspaceCommands.ShuntDoorReaderIn)
                                    {
                                        // If several entry readers qualify, the menu label takes
                                        // the name of the last one checked.
                                        args.OverridenName = String.Format(TLanguage.GetString(ResourceId.COMMAND_SHUTIN_READER), accessPointEntity.Name);
                                    }
                                    else if (command.Id == WorkspaceCommands.RemoveShuntDoorReaderIn)
                                    {
                                        args.OverridenName = String.Format(TLanguage.GetString(ResourceId.COMMAND_LOCK_READER), accessPointEntity.Name);
                                    }
                                    cr = true;
                                }
                            }
                        }
                    }

                    if (!workspace.Privileges.HasPrivilege(accessPointGroup, Synergis.Common.Enumerations.Privilege.MaintenanceMode))
                    {
                        cr = false;
                    }
                }
                args.CanExecute = cr;
                // Handled is set whenever the elevator resolves, even when the command is
                // disabled. This stops the base class from re-enabling it. For a non-elevator
                // group the base class evaluates the command.
                args.Handled = elevator != null;
            }
        }

        /// <summary>
        /// If an elevator AP has a device and is of entry type and is not bound to an ACU, add the 
        /// access to shunt to The door's context menu. This is shared with the door content.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="accessPointGroup">The access point group.</param>
        /// <param name="commandContext">The command context.</param>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="ExecuteCommandEventArgs"/> instance containing the event data.</param>
        public static void ExecuteCommand(IWorkspace workspace, Guid accessPointGroup, object commandContext, IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (workspace == null)
                return;

            var proxy = workspace.Proxy;
            if (proxy == null || !proxy.IsLoggedOn)
                return;

            if (command.Id == WorkspaceCommands.ShuntDoorReaderIn || command.Id == WorkspaceCommands.RemoveShuntDoorReaderIn)
            {
                IBOElevator elevator = proxy.EntityManager.GetEntity<IBOElevator>(accessPointGroup);
                if (elevator != null)
                {
                    // Execute repeats the entry-reader and device filter but not the ACU or
                    // privilege checks. It relies on EvaluateCommand having enabled the command.
                    // Every qualifying reader is shunted or relocked, not only the one named in
                    // the menu.
                    foreach (Guid accessPointGuid in elevator.Children)
                    {
                        IBOAccessPoint accessPointEntity = proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPointGuid);
                        if (accessPointEntity != null && accessPointEntity.AccessPointType == AccessPointType.BioReader)
                        {
                            if (command.Id == WorkspaceCommands.ShuntDoorReaderIn || command.Id == WorkspaceCommands.RemoveShuntDoorReaderIn)
                            {
                                if (accessPointEntity.AccessPointSide == 0 && accessPointEntity.Device != Guid.Empty)
                                {
                                    // ShuntDoorReaderIn passes true and RemoveShuntDoorReaderIn
                                    // passes false.
                                    bool shunt = command.Id == WorkspaceCommands.ShuntDoorReaderIn;
                                    ShuntElevator(accessPointEntity, shunt);
                                }
                            }
                        }
                    }
                    args.Handled = true;
                }
            }
        }
        /// <summary>
        /// A failure on one reader is shown to the operator and swallowed, so the loop goes on to
        /// the other readers.
        /// </summary>
        private static void ShuntElevator(IBOAccessPoint boAccessPoint, bool shunt)
        {
            try
            {
                boAccessPoint.SetDeviceState(shunt);
            }
            catch (Exception exception)
            {
                EmoMessageBox.Show(exception.Message, string.Empty, TLanguage.GetString(TilesContentsResources.ACCESS_DENIED), EmoMessageBoxImage.Error, null);
            }
        }
        /// <summary>
        /// Evaluates the command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The <see cref="EvaluateCommandEventArgs"/> instance containing the event data.</param>
        public override void EvaluateCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            // The shared static handler runs first. The base class sees the command only when that
            // handler left it unhandled, for example when no elevator resolved.
            EvaluateCommand(Workspace, AccessPointGroup, command, args);

            if (!args.Handled)
            {
                base.EvaluateCommand(command, args);
            }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The arguments.</param>
        public override void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            ExecuteCommand(Workspace, AccessPointGroup, this, command, args);

            if (!args.Handled)
            {
                base.ExecuteCommand(command, args);
            }
        }
        #endregion

        #region Miscellaneous

        /// <summary>
        /// Deserializes mirrored data to recreate an object of type T.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="obj">The object that was serialized.</param>
        /// <returns>
        /// A new object that should be as close as possible to what was serialized.
        /// </returns>
        public override object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            // The same instance is updated in place and returned. If obj is not elevator data,
            // only the fields the base class reads are restored.
            ApplySerializationData(obj as ElevatorContentSerializationData);
            return this;
        }

        /// <summary>
        /// Serializes the content and returns an object ready for drag and drop serialization.
        /// </summary>
        /// <returns>   A clone of the data to be serialized. </returns>
        public override object SerializeDragDropSurrogate()
        {
            ElevatorContentGroupSerializationDragDropData surrogate = new ElevatorContentGroupSerializationDragDropData();
            FillDragDropSerializationData(surrogate);

            return surrogate;
        }

        /// <summary>
        /// Fills a serializable object of type T with the data to serialize.
        /// </summary>
        /// <returns>
        /// A filled serializable object of type T.
        /// </returns>
        public override object SerializeSurrogate()
        {
            ElevatorContentSerializationData surrogate = new ElevatorContentSerializationData();
            FillSerializationData(surrogate);

            return surrogate;
        }

        #endregion

        #region Serialization (ISerializable)
        #region Drag/drop

        /// <summary>
        /// Applies the drag drop serialization data.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="data">The serialization data.</param>
        protected override void ApplyDragDropSerializationData(IWorkspace workspace, ContentSerializationDragDropData data)
        {
            // The base data is applied first, and then the elevator guid overrides
            // AccessPointGroup.
            base.ApplyDragDropSerializationData(workspace, data);

            ElevatorContentGroupSerializationDragDropData elevatorContentGroupSerializationData = data as ElevatorContentGroupSerializationDragDropData;
            if (elevatorContentGroupSerializationData != null)
            {
                AccessPointGroup = elevatorContentGroupSerializationData.Elevator;
            }
        }

        /// <summary>
        /// Fills a serializable object of type ContentSerializationDragDropData with the data to serialize.
        /// </summary>
        /// <param name="data">The serializable object of type ContentSerializationDragDropData.</param>
        protected override void FillDragDropSerializationData(ContentSerializationDragDropData data)
        {
            base.FillDragDropSerializationData(data);

            ElevatorContentGroupSerializationDragDropData elevatorContentGroupSerializationData = data as ElevatorContentGroupSerializationDragDropData;
            if (elevatorContentGroupSerializationData != null)
            {
                elevatorContentGroupSerializationData.Elevator = AccessPointGroup;
            }
        }
        #endregion

        #region Workspace Recovery

        /// <summary>
        /// Applies the serialization data.
        /// </summary>
        /// <param name="data">The serialization data.</param>
        protected override void ApplySerializationData(ContentSerializationData data)
        {
            base.ApplySerializationData(data);

            ElevatorContentSerializationData elevatorContentSerializationData = data as ElevatorContentSerializationData;
            if (elevatorContentSerializationData != null)
            {
                AccessPointGroup = elevatorContentSerializationData.Elevator;
            }
        }

        /// <summary>
        /// Fills a serializable object of type ContentSerializationData with the data to serialize.
        /// </summary>
        /// <param name="data">The serializable object of type ContentSerializationData.</param>
        protected override void FillSerializationData(ContentSerializationData data)
        {
            base.FillSerializationData(data);

            ElevatorContentSerializationData elevatorContentSerializationData = data as ElevatorContentSerializationData;
            if (elevatorContentSerializationData != null)
            {
                elevatorContentSerializationData.Elevator = AccessPointGroup;
            }
        }
        #endregion

        #region Cloning (IContent)

        /// <summary>
        /// Copy all properties to the tile clone.
        /// </summary>
        /// <param name="clone">Clone.</param>
        protected override void CloneCore(IContent clone)
        {
            base.CloneCore(clone);

            ElevatorContent elevatorContentClone = clone as ElevatorContent;
            if (elevatorContentClone != null)
            {
                // Elevator has a private setter, but it is reachable here because the clone has
                // the same type.
                elevatorContentClone.Elevator = AccessPointGroup;
            }
        }
        #endregion
        #endregion

        #region Serialization Data

        /// <summary>
        /// Serialization data for an ElevatorContent.
        /// </summary>
        [DataContract(Name = "ElevatorContent", Namespace = "Lantedor.Epsilon.ModuleAccessControl.Contents")]
        [SerializationServiceSurrogate(typeof(ElevatorContent))]
        protected class ElevatorContentSerializationData : TileContentGroupSerializationData
        {
            #region Properties

            /// <summary>
            /// Gets or sets the elevator GUID.
            /// </summary>
            [DataMember(Name = "Elevator")]
            public Guid Elevator
            {
                get;
                set;
            }
            #endregion
        }
        #endregion

        #region Serialization Drag/Drop Data

        /// <summary>
        /// Serialization drag/drop data for an ElevatorContent.
        /// </summary>
        [SerializationDragDropServiceSurrogate(typeof(ElevatorContent))]
        [XmlType("ElevatorContent")]
        public class ElevatorContentGroupSerializationDragDropData : AccessPointGroupContentGroupSerializationDragDropData
        {
            #region Properties

            /// <summary>
            /// Gets or sets the elevator GUID.
            /// </summary>
            [XmlAttribute("Elevator")]
            public Guid Elevator
            {
                get;
                set;
            }
            #endregion
        }
        #endregion
    }
}
