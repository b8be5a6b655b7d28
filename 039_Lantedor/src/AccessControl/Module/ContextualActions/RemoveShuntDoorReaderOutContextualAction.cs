/*
 * Decides whether a tile may offer to remove the shunt from a door's exit reader, and labels the
 * action with that reader's name; the command itself is the one handed to the base constructor.
 * CanExecute finds the door from the tile's content, requires the maintenance mode privilege on
 * that door, then scans the door's access points for an exit reader that has a device and a usable
 * state. Name is set during that check, so the label matches the last tile checked.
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
    [ContextualAction(40, DoorContextualActionGroup.Identifier)]
    public sealed class RemoveShuntDoorReaderOutContextualAction : WorkspaceCommandContextualAction
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        public override Guid Id
        {
            get
            {
                return new Guid("{7BB93CAB-3C1F-4C18-9262-30921D7CF633}");
            }
        }

        /// <summary>
        /// Gets the supported contexts.
        /// </summary>
        public override IList<Guid> SupportedContexts
        {
            get
            {
                // Only tile contexts are listed; any other context also fails inside CanExecute,
                // since the cast to ITileContextualActionContext returns null.
                return new List<Guid>() { ContextualActionContextGuids.Tile };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveShuntDoorReaderOutContextualAction"/>
        /// </summary>
        public RemoveShuntDoorReaderOutContextualAction()
            : base(WorkspaceCommands.RemoveShuntDoorReaderOut)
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
                    // Guid.Empty means no door was found in the content, and the action is
                    // refused.
                    Guid accessPointGroupGuid = Guid.Empty;

                    // Event content gives its access point group and door content gives its door.
                    // Content of both types ends with the door value, which is read second; other
                    // content leaves Guid.Empty.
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
                        // The door's children are prefetched together before each one is loaded in
                        // the loop.
                        PrefetchHelper.PrefetchEntitiesStandard(Proxy, door.Children);

                        // Look for the exit reader among its access points
                        foreach (Guid child in door.Children)
                        {
                            IBOAccessPoint accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(child);

                            if (accessPoint != null
                                && accessPoint.AccessPointType == AccessPointType.Reader)
                            {
                                // Every reader on the door is checked here, whether entry or exit:
                                // one whose device sits under a unit with ExtensionType 3 refuses
                                // the action for the door. Readers after the matching exit reader
                                // are skipped, because the loop breaks there.
                                IBODevice device = this.Proxy.EntityManager.GetEntity<IBODevice>(accessPoint.Device);
                                if (device != null && device.PhysicalParent != Guid.Empty)
                                {
                                    IBOAccessControlUnit accessControlUnit = this.Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(device.PhysicalParent);

                                    if (accessControlUnit != null && accessControlUnit.ExtensionType == 3)
                                    {
                                        return false;
                                    }
                                }
                                // Entry readers do not affect the result. The first exit reader in
                                // Unknown or Unaccessible state returns false straight away, even
                                // without a device and even if a later exit reader would qualify.
                                if (accessPoint.AccessPointSide == AccessPointSide.Exit)
                                {
                                    // If the access point is unaccessible, we can't do anything.
                                    if (accessPoint.DeviceState == DeviceState.Unknown
                                        || accessPoint.DeviceState == DeviceState.Unaccessible)
                                        return false;

                                    // Only a device can removed from shunt
                                    if (accessPoint.Device != Guid.Empty)
                                    {
                                        // An exit reader without a device is ignored and the scan
                                        // continues.
                                        isApplicable = true;
                                        // Uses the same localized format as the entry variant,
                                        // filled with the exit reader's name; Name is set even if
                                        // the base check later fails.
                                        Name = string.Format(TLanguage.GetString(67108902), accessPoint.Name);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The base check is evaluated only after a reader qualifies, and both must be true;
            // for example, a qualifying exit reader with a failing base check still gives false.
            return isApplicable && base.CanExecute(context);
        }
    }
}
