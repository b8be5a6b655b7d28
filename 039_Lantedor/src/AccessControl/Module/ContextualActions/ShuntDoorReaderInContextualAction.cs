/*
 * Decides whether a tile may offer to shunt a door's entry reader, and labels the action with that
 * reader's name; the command itself is the one handed to the base constructor. CanExecute finds
 * the door from the tile's content, requires the maintenance mode privilege on that door, then
 * looks through the door's access points for an entry reader that has a device and is not
 * malfunctioning or unaccessible. The label is written during that check, so it follows the last
 * tile checked.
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
    /// Represents the record event set door reader as shunting mode contextual action
    /// It shows the action "Shunt" when executed from a tile (context action).
    /// </summary>
    [ContextualAction(10, DoorContextualActionGroup.Identifier)]
    public sealed class ShuntDoorReaderInContextualAction : WorkspaceCommandContextualAction
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        public override Guid Id
        {
            get
            {
                return new Guid("{8896A45B-9497-4125-A230-BEB1215CC20D}");
            }
        }

        /// <summary>
        /// Gets the supported contexts.
        /// </summary>
        public override IList<Guid> SupportedContexts
        {
            get
            {
                // Only tile contexts are listed; for other contexts CanExecute returns false as
                // well, because the tile cast gives null.
                return new List<Guid>() { ContextualActionContextGuids.Tile };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShuntDoorReaderInContextualAction"/>
        /// </summary>
        public ShuntDoorReaderInContextualAction()
            : base(WorkspaceCommands.ShuntDoorReaderIn)
        { }

        /// <summary>
        /// Can execute the contextual action ?
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>True if the entry reader of the door can be shunted. False, otherwise</returns>
        public override bool CanExecute(IContextualActionContext context)
        {
            bool isApplicable = false;

            ITileContextualActionContext tileContext = context as ITileContextualActionContext;
            if (tileContext != null)
            {
                ITileContentGroup group = tileContext.State.Content;
                if (group != null)
                {
                    // Stays Guid.Empty when the content names no door, and the action is then
                    // refused.
                    Guid accessPointGroupGuid = Guid.Empty;

                    // Event content supplies its access point group and door content its door. For
                    // content of both types the door, read second, wins; anything else leaves
                    // Guid.Empty.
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
                        // The door's children are prefetched together before the loop loads them
                        // one by one.
                        PrefetchHelper.PrefetchEntitiesStandard(Proxy, door.Children);

                        // Look for the entry reader among its access points
                        foreach (Guid child in door.Children)
                        {
                            IBOAccessPoint accessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(child);

                            if (accessPoint != null
                                && accessPoint.AccessPointType == AccessPointType.Reader)
                            {
                                // Applies to each reader on the door, whatever its side: a device
                                // whose physical parent unit has ExtensionType 3 refuses the
                                // action for the whole door. Readers after the qualifying entry
                                // reader are not reached, since the loop breaks there.
                                IBODevice device = this.Proxy.EntityManager.GetEntity<IBODevice>(accessPoint.Device);
                                if (device != null && device.PhysicalParent != Guid.Empty)
                                {
                                    IBOAccessControlUnit accessControlUnit = this.Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(device.PhysicalParent);

                                    if (accessControlUnit != null && accessControlUnit.ExtensionType == 3)
                                    {
                                        return false;
                                    }
                                }
                                // Exit readers leave the result unchanged. The state check here
                                // refuses on Malfunctioning or Unaccessible, so an entry reader in
                                // Unknown state can still qualify. The first entry reader in a
                                // refused state ends the check with false.
                                if (accessPoint.AccessPointSide == AccessPointSide.Entry)
                                {
                                    // If the access point is unaccessible, we can't do anything.
                                    if (accessPoint.DeviceState == DeviceState.Malfunctioning
                                        || accessPoint.DeviceState == DeviceState.Unaccessible)
                                        return false;

                                    // Only a device can be shunted.
                                    if (accessPoint.Device != Guid.Empty)
                                    {
                                        // An entry reader without a device is skipped and the
                                        // search goes on to the next child.
                                        isApplicable = true;
                                        // The label is a localized format string filled with the
                                        // reader's name; it is set before the base check, so it
                                        // changes even when that check fails.
                                        Name = string.Format(TLanguage.GetString(67108901), accessPoint.Name);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The base check is reached only when a reader qualifies, and both results must be
            // true.
            return isApplicable && base.CanExecute(context);
        }
    }
}
