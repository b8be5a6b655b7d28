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
    /// Represents the record event set elevator as shunting mode contextual action
    /// It shows the action "Shunt in" when executed from a tile (context action).
    /// </summary>
    [ContextualAction(10, ElevatorContextualActionGroup.Identifier)]
    public sealed class ShuntElevatorReaderContextualAction : WorkspaceCommandContextualAction
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        public override Guid Id
        {
            // A fixed value: the platform identifies this action by this Guid, so changing it
            // makes it a different action.
            get
            {
                return new Guid("{99C2022B-3E9D-4EB9-A789-C2F54C27A53E}");
            }
        }

        /// <summary>
        /// Gets the supported contexts.
        /// </summary>
        public override IList<Guid> SupportedContexts
        {
            get
            {
                // Only the tile context is listed, so this action is not offered from other
                // contexts.
                return new List<Guid>() { ContextualActionContextGuids.Tile };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShuntElevatorReaderContextualAction"/>
        /// </summary>
        public ShuntElevatorReaderContextualAction()
            : base(WorkspaceCommands.ShuntDoorReaderIn)
        {
        }

        /// <summary>
        /// Can execute the contextual action ?
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>True if a reader of the elevator can be shunted. False, otherwise</returns>
        public override bool CanExecute(IContextualActionContext context)
        {
            // This stays false unless a reader with no side qualifies, so every early exit or an
            // empty child list hides the action.
            bool isApplicable = false;

            ITileContextualActionContext tileContext = context as ITileContextualActionContext;
            if (tileContext != null)
            {
                // The content may be null when the tile shows nothing, and the action is then not
                // applicable.
                ITileContentGroup group = tileContext.State.Content;
                if (group != null)
                {
                    // Guid.Empty marks "no elevator found" and is checked below before any
                    // privilege or entity lookup.
                    Guid accessPointGroupGuid = Guid.Empty;

                    // Event tiles and elevator tiles both carry the access point group. If the
                    // content matched both casts, the elevator value would win because it is
                    // assigned last.
                    AccessControlEventContent e = group as AccessControlEventContent;
                    if (e != null)
                        accessPointGroupGuid = e.AccessPointGroup;

                    ElevatorContent d = group as ElevatorContent;
                    if (d != null)
                        accessPointGroupGuid = d.AccessPointGroup;

                    // Neither content type matched, or the group was unset, so there is nothing to
                    // shunt.
                    if (accessPointGroupGuid == Guid.Empty)
                        return false;

                    // The maintenance mode privilege is required.
                    if (!Workspace.Privileges.HasPrivilege(accessPointGroupGuid, Privilege.MaintenanceMode))
                        return false;

                    // Get the elevator
                    IBOElevator elevator = this.Proxy.EntityManager.GetEntity<IBOElevator>(accessPointGroupGuid);
                    // The elevator may not be loaded or may not be an elevator, and the action
                    // then stays hidden.
                    if (elevator != null)
                    {
                        // Prefetching the children first lets the per-child GetEntity calls below
                        // be served in one batch rather than one by one.
                        PrefetchHelper.PrefetchEntitiesStandard(this.Proxy, elevator.Children);

                        // Look for the reader among its access points
                        foreach (Guid child in elevator.Children)
                        {
                            IBOAccessPoint accessPoint =
                                this.Proxy.EntityManager.GetEntity<IBOAccessPoint>(child);

                            // Children that are not readers, or that do not resolve, are skipped.
                            if (accessPoint != null
                                && accessPoint.AccessPointType == AccessPointType.Reader)
                            {
                                IBODevice device = this.Proxy.EntityManager.GetEntity<IBODevice>(accessPoint.Device);
                                // A reader with no device, or a device without a physical parent,
                                // skips the unit check and goes on to the side check.
                                if (device != null && device.PhysicalParent != Guid.Empty)
                                {
                                    IBOAccessControlUnit accessControlUnit =
                                        this.Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(device.PhysicalParent);

                                    // One reader on a unit with this extension type hides the
                                    // action for the whole elevator, even if another reader would
                                    // qualify.
                                    if (accessControlUnit != null && accessControlUnit.ExtensionType == 3)
                                    {
                                        return false;
                                    }
                                }

                                // Elevator readers are matched on the None side, unlike door
                                // readers, which use Entry or Exit.
                                if (accessPoint.AccessPointSide == AccessPointSide.None)
                                {
                                    // If the access point is unaccessible, we can't do anything.
                                    if (accessPoint.DeviceState == DeviceState.Malfunctioning
                                        || accessPoint.DeviceState == DeviceState.Unaccessible)
                                        return false;

                                    // Only a device can be shunted.
                                    if (accessPoint.Device != Guid.Empty)
                                    {
                                        // Only the first qualifying reader is used. Its name is
                                        // formatted into the menu label, so Name changes as a side
                                        // effect of evaluation.
                                        isApplicable = true;
                                        Name = string.Format(TLanguage.GetString(67108901), accessPoint.Name);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // As with the door actions, the result is combined with the base class check.
            return isApplicable && base.CanExecute(context);
        }
    }
}
