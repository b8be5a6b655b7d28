/*
 * Offers a one-shot unlock of a single door selected in the entity browser. CanExecute and Execute
 * apply the same chain of conditions. Workspace and proxy must be present and the user must hold
 * the ExplicitlyUnlockDoor privilege. Exactly one selection must resolve to a door that is running
 * or supports offline opening, and that door must be locked. The door must also pass
 * DoorCanManageManualUnlock and have a door lock with a device. Execute checks these conditions
 * again itself, then sends ForceOpenDoor inside an event transaction. DoorCanManageManualUnlock
 * allows the unlock whenever it cannot decide. Only units of a single board type have their
 * setpoint output's setting consulted.
 */
using System;
using System.Collections.Generic;
using Lantedor.Epsilon.ModuleAccessControl;
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Resources.Provider;
using Lantedor.Platform.Routables;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Platform.Windows.Data.ContextualActions;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Sentinel.Resources;

namespace Lantedor.AccessControl.Module.ContextualActions
{
    /// <summary>
    /// A contextual action that is UnlockDoorAction
    /// </summary>
    [ContextualAction(100)]
    internal sealed class UnlockDoorContextualAction : ContextualAction
    {
        #region IContextualAction Overrides

        /// <summary>
        /// Gets a unique identifier that identify this action
        /// </summary>
        public override Guid Id
        {
            get
            {
                // The id is parsed from the same literal on each get, so it is stable.
                return new Guid("{D4673D48-F361-4F70-85E0-C4D287D4E76A}");
            }
        }

        /// <summary>
        /// Gets the list of type of context supported by this contextual action
        /// </summary>
        public override IList<Guid> SupportedContexts
        {
            get
            {
                // Only the entity browser is listed, so only IEntityBrowserContextualActionContext
                // contexts get past the casts below.
                return new List<Guid>()
                {
                    ContextualActionContextGuids.EntityBrowser,
                };
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public UnlockDoorContextualAction()
        {
            // Icon and name are set once and do not depend on the selection.
            this.Icon = ImageProvider.GetImageSource(Images.SmallImage.Image_553);
            this.Name = TLanguage.GetString(UnifiedCultureId.UnlockDoorMenu);
        }

        #endregion

        #region Action Overrides

        /// <summary>
        /// Is execution allowed or not
        /// </summary>
        /// <param name="context">The contextual action context</param>
        /// <returns>True if allowed, false otherwise</returns>
        public override bool CanExecute(IContextualActionContext context)
        {
            // The result stays false unless every condition below holds.
            bool result = false;

            // HasPrivilege is called without an entity here, unlike the per-door checks in the
            // system-status actions.
            if (this.Workspace != null && this.Workspace.Proxy != null &&
                this.Workspace.Privileges.HasPrivilege(Privilege.ExplicitlyUnlockDoor))
            {
                var myGuid = Guid.Empty;

                var myContext = context as IEntityBrowserContextualActionContext;
                // A null, empty or multiple selection leaves the guid empty. For example, two
                // selected doors give Guid.Empty and the method returns false.
                if (myContext != null && myContext.SelectedEntities != null && myContext.SelectedEntities.Count == 1)
                {
                    myGuid = myContext.SelectedEntities[0];
                }

                if (myGuid != Guid.Empty)
                {
                    var door = this.Workspace.Proxy.EntityManager.GetEntity<IBODoor>(myGuid);
                    if (door != null)
                    {
                        // The && short-circuits, so the unit and device lookups run only for a
                        // door that is running or offline-capable and also locked.
                        if ((door.Running || door.SupportsOfflineOpenDoor) &&
                            door.IsLocked &&
                            DoorCanManageManualUnlock(door) &&
                            Lantedor.Epsilon.ModuleAccessControl.Helpers.DoorHasDoorLockWithDevice(Workspace.Proxy, door))
                        {
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Execute unlock action
        /// </summary>
        /// <param name="context">The contextual action context</param>
        /// <returns>True on success, false otherwise</returns>
        public override bool Execute(IContextualActionContext context)
        {
            bool result = false;

            if (this.Workspace != null && this.Workspace.Proxy != null &&
                this.Workspace.Privileges.HasPrivilege(Privilege.ExplicitlyUnlockDoor))
            {
                var myContext = context as IEntityBrowserContextualActionContext;

                // Execute re-reads the selection from the context instead of reusing state from
                // CanExecute.
                if (myContext != null && myContext.SelectedEntities != null && myContext.SelectedEntities.Count == 1)
                {
                    var myGuid = myContext.SelectedEntities[0];
                    var door = this.Workspace.Proxy.EntityManager.GetEntity<IBODoor>(myGuid);
                    if (door != null)
                    {
                        // If the door no longer meets the same conditions as in CanExecute,
                        // nothing is sent and false is returned.
                        if ((door.Running || door.SupportsOfflineOpenDoor) &&
                            door.IsLocked &&
                            DoorCanManageManualUnlock(door) &&
                            Lantedor.Epsilon.ModuleAccessControl.Helpers.DoorHasDoorLockWithDevice(Workspace.Proxy, door))
                        {
                            // ForceOpenDoor is tagged with the transaction id returned here. The
                            // transaction is ended right after that single call.
                            int transactionId = this.Workspace.Proxy.EventManager.BeginEventTransaction();
                            door.ForceOpenDoor(transactionId);
                            this.Workspace.Proxy.EventManager.EndEventTransaction(transactionId);
                            // A true result reports that the command was issued within the
                            // transaction.
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Determine if the entity is from plugin
        /// </summary>
        /// <param name="boEntity"></param>
        /// <returns></returns>
        public static bool IsEntityFromPlugin(IBOEntity boEntity)
        {
            Guard.NotNull(boEntity, nameof(boEntity));

            // Both conditions are required: the entity must be synchronised and its owners' master
            // role must be Universal.
            return boEntity.Synchronised && boEntity.Owners.MasterRoleType == ExternalSystemType.Universal;
        }

        /// <summary>
        /// Determine if the door can manage a manual unlock
        /// </summary>
        /// <param name="boDoor"></param>
        /// <returns></returns>
        private bool DoorCanManageManualUnlock(IBODoor boDoor)
        {
            // Plugin doors are allowed before any failover or unit check.
            if (IsEntityFromPlugin(boDoor)) return true;
            // A federated door running in failover is refused.
            if (boDoor.RunningState == RunningState.Failover && boDoor.IsFederated) return false;
            // A missing main unit skips every check below and reaches the final true.
            IBOAccessControlUnit mainUnit = this.Workspace.Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(boDoor.MainUnit);
            if (mainUnit != null)
            {
                // Only this one board type is inspected further. Units of any other type fall
                // through to true.
                if (mainUnit.ExtensionType == (byte)Lantedor.Epsilon.ModuleAccessControl.HID.VertX.HIDVertXBoardType.V1000)
                {
                    IBOAccessPoint accessPoint = null;
                    // The first SetPoint child found is used, and any later ones are ignored.
                    foreach (Guid tmpAccessPoint in boDoor.Children)
                    {
                        IBOAccessPoint child = this.Workspace.Proxy.EntityManager.GetEntity<IBOAccessPoint>(tmpAccessPoint);
                        if (child != null && child.AccessPointType == AccessPointType.SetPoint)
                        {
                            accessPoint = child;
                            break;
                        }
                    }
                    if (accessPoint != null)
                    {
                        var setpointDevice = this.Workspace.Proxy.EntityManager.GetEntity<IBODevice>(accessPoint.Device);
                        if (setpointDevice != null)
                        {
                            // The descriptor for the generic output pin is taken from the unit's
                            // extension XML. An empty output built from it is then loaded with the
                            // setpoint device's XML, and its flag is read.
                            var descriptor = Sentinel.DeviceExtension.DeviceExtensionManager.Instance.GetDescriptor((byte)Lantedor.Epsilon.Common.Enumerations.SensorType.EtcGenericOutputPin, mainUnit.SpecificExtensionXml);
                            if (descriptor != null)
                            {
                                var genericOutput = descriptor.CreateEmptyOutput();
                                genericOutput.XmlData = setpointDevice.XmlData;
                                // This is the only path that can return false based on device
                                // configuration.
                                return genericOutput.CanManageManualUnlock;
                            }
                        }
                    }
                    //If we cannot determine it we allow the unlock
                    //to be executed (it also showing the contextual action)
                }
            }
            // Other board types also reach this line, as do a missing setpoint, device or
            // descriptor.
            return true;
        }
        #endregion
    }
}
