/*
 * Decides whether a tile may offer to remove the shunt from a door's entry reader, and labels the
 * action with that reader's name; the command itself is the one handed to the base constructor.
 * CanExecute finds the door from the tile's content, requires the maintenance mode privilege on
 * that door, then scans the door's access points for an entry reader that has a device and a
 * usable state. It sets Name as a side effect, so the label matches the last tile it checked.
 */
namespace Lantedor.AccessControl.Module.ContextualActions
{
    using System;
    using System.Collections.Generic;
    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Epsilon.ModuleAccessControl.Contents;
    using Lantedor.Workspace;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Windows.Controls.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Directory.Proxy.Helpers;
    using Lantedor.Synergis.Common.Config.Enumerations;

    /// <summary>
    /// Represents the remove door un-shunt as a reader contextual action
    /// It shows the action "Remove Shunt" when executed from a tile (context action) and the state is correct.
    /// </summary>
    [ContextualAction(30, DoorContextualActionGroup.Identifier)]
    public sealed class RemoveShuntDoorReaderInContextualAction : WorkspaceCommandContextualAction
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        public override Guid Id
        {
            get
            {
                return new Guid("{8257A74D-7213-4E47-A9CA-7103F9FF8A0A}");
            }
        }

        /// <summary>
        /// Gets the supported contexts.
        /// </summary>
        public override IList<Guid> SupportedContexts
        {
            get
            {
                // Only tile contexts are listed; CanExecute also returns false for any other
                // context because the cast to ITileContextualActionContext then yields null.
                return new List<Guid>() { ContextualActionContextGuids.Tile };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveShuntDoorReaderInContextualAction"/>
        /// </summary>
        public RemoveShuntDoorReaderInContextualAction()
            : base(WorkspaceCommands.RemoveShuntDoorReaderIn)
        { }

        /// <summary>
        /// Can execute the contextual action ?
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>True if the door is shunt. False, otherwise</returns>
        public override bool CanExecute(IContextualActionContext context)
        {
            bool isApplicable = false;

            ITileContextualActionContext tileContext = context as ITileContextualActionContext;
            if (tileContext != null)
            {
                ITileContentGroup group = tileContext.State.Content;
                if (group != null)
                {
                    // Guid.Empty stands for "no door found" and leads to refusal below.
                    Guid accessPointGroupGuid = Guid.Empty;

                    // Event content supplies its access point group and door content supplies its
                    // door. If the content is both types, the door value is read second and wins;
                    // any other content leaves Guid.Empty.
                    AccessControlEventContent e = group as AccessControlEventContent;
                    if (e != null)
                        accessPointGroupGuid = e.AccessPointGroup;

                    DoorContent d = group as DoorContent;
                    if (d != null)
                        accessPointGroupGuid = d.Door;

                    if (accessPointGroupGuid == Guid.Empty)
                        return false;

                    // The maintenance mode privilege is required.
                    if (!Workspace.Privileges.HasPrivilege(accessPointGroupGuid, Privilege.MaintenanceMode))
                        return false;

                    // Get the door boundary
                    IBODoor door = this.Proxy.EntityManager.GetEntity<IBODoor>(accessPointGroupGuid);
                    if (door != null)
                    {
                        // The door's children are prefetched as a group before the loop loads them
                        // one at a time.
                        PrefetchHelper.PrefetchEntitiesStandard(Proxy, door.Children);

                        // Look for the entry reader among its access points
                        foreach (Guid child in door.Children)
                        {
                            IBOAccessPoint accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(child);

                            if (accessPoint != null
                                && accessPoint.AccessPointType == AccessPointType.Reader)
                            {
                                // This runs for every reader, whatever its side: a device under a
                                // unit whose ExtensionType is 3 refuses the action for the whole
                                // door. Readers after the matching entry reader are never checked,
                                // because the loop breaks there.
                                IBODevice device = this.Proxy.EntityManager.GetEntity<IBODevice>(accessPoint.Device);
                                if (device != null && device.PhysicalParent != Guid.Empty)
                                {
                                    IBOAccessControlUnit accessControlUnit = this.Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(device.PhysicalParent);

                                    if (accessControlUnit != null && accessControlUnit.ExtensionType == 3)
                                    {
                                        return false;
                                    }
                                }
                                // Exit readers pass through here without changing the result. The
                                // first entry reader in Unknown or Unaccessible state refuses the
                                // action at once, even if it has no device and a later entry
                                // reader would qualify.
                                if (accessPoint.AccessPointSide == AccessPointSide.Entry)
                                {
                                    // If the access point is unaccessible, we can't do anything.
                                    if (accessPoint.DeviceState == DeviceState.Unknown
                                        || accessPoint.DeviceState == DeviceState.Unaccessible)
                                        return false;

                                    // Only a device can removed from shunt
                                    if (accessPoint.Device != Guid.Empty)
                                    {
                                        // An entry reader without a device is passed over and the
                                        // search goes on.
                                        isApplicable = true;
                                        // The label is the localized format string filled with the
                                        // reader's name; Name changes even if the base check then
                                        // fails.
                                        Name = string.Format(TLanguage.GetString(67108902), accessPoint.Name);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The base check runs only once a reader qualifies, and both must hold; a door with an
            // online entry reader still gives false when the base check fails.
            return isApplicable && base.CanExecute(context);
        }
    }
}
