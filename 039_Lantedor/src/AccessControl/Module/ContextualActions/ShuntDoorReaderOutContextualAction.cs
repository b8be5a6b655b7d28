/*
 * Decides whether the shunt-exit-reader command can run from a tile, and relabels it with the name
 * of the reader it will act on. CanExecute gets a guid from the tile content, requires the
 * maintenance-mode privilege on it, loads it as a door and walks the door's access point children.
 * The first exit-side reader that has a device and is neither blocked nor disabled makes the
 * action available and supplies its name. The base workspace command bound in the constructor does
 * the execution. CanExecute only gates it and sets Name as a side effect.
 */
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.ModuleAccessControl.Contents;
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Platform.Windows.Data.ContextualActions;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Collections.Generic;

namespace Lantedor.AccessControl.Module.ContextualActions
{
    /// <summary>
    /// Shunts the out reader of a door
    /// </summary>
    [ContextualAction(20, "{E0673EB3-077F-4FCA-8053-9A92E7A94FC5}")]
    public sealed class ShuntDoorReaderOutContextualAction : WorkspaceCommandContextualAction
    {
        #region IContextualAction Overrides

        /// <summary>
        /// Gets a unique identifier that identify this action
        /// </summary>
        public override Guid Id
        {
            get
            {
                // A new Guid is parsed from the same literal on each get, so the identifier is the
                // same across calls and instances.
                return new Guid("{CFACC2D7-A1EA-468C-A6BC-A92E7B020246}");
            }
        }

        /// <summary>
        /// Gets the list of type of context supported by this contextual action
        /// </summary>
        public override IList<Guid> SupportedContexts
        {
            get
            {
                // A fresh list is built on each call, so a caller that changes it does not change
                // what the next call returns.
                return new List<Guid>
                {
                    ContextualActionContextGuids.Tile,
                };
            }
        }

        #endregion IContextualAction Overrides

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ShuntDoorReaderOutContextualAction()
            : base(WorkspaceCommands.ShuntDoorReaderOut)
        {
        }

        #endregion Constructors

        #region CommandAction Overrides

        /// <summary>
        /// Is execution allowed or not
        /// </summary>
        /// <param name="context">The contextual action context</param>
        /// <returns>True if allowed, false otherwise</returns>
        public override bool CanExecute(IContextualActionContext context)
        {
            // Stays false unless an exit-side reader with a device is found; only then is
            // the base check consulted.
            var foundAccessPointEntityWithName = false;

            // Contexts that are not tiles end here with the flag still false.
            var tileContext = context as ITileContextualActionContext;
            if (tileContext == null)
            {
                return foundAccessPointEntityWithName;
            }

            var group = tileContext.State.Content;
            if (group == null)
            {
                return false;
            }

            var myGuid = Guid.Empty;
            // For event content the access point group guid is used, but it is loaded as a door
            // below, so a group that is not a door resolves to null and the result stays false.
            if (group is AccessControlEventContent)
            {
                var myContent = group as AccessControlEventContent;
                myGuid = myContent.AccessPointGroup;
            }

            // This test runs separately from the one above, so content matching both types would
            // end up with the door guid.
            if (group is DoorContent)
            {
                var myContent = group as DoorContent;
                myGuid = myContent.Door;
            }

            // Content of any other type leaves the guid empty.
            if (myGuid == Guid.Empty)
            {
                return false;
            }

            // The privilege is checked before any entity lookup, so a user without maintenance
            // mode causes no loading.
            if (!Workspace.Privileges.HasPrivilege(myGuid, Privilege.MaintenanceMode))
            {
                return false;
            }

            var myDoor = Proxy.EntityManager.GetEntity<IBODoor>(myGuid);
            if (myDoor != null)
            {
                // All children are requested as access points in one batch before the loop looks
                // each of them up one at a time.
                Directory.Proxy.Helpers.PrefetchHelper.PrefetchEntitiesStandard(Proxy, myDoor.Children, EntityType.AccessPoint);
                foreach (var entity in myDoor.Children)
                {
                    var child = this.Proxy.EntityManager.GetEntity<IBOAccessPoint>(entity);
                    // Children that do not resolve as access points, or are not readers, are
                    // ignored.
                    if (child == null || child.AccessPointType != AccessPointType.Reader)
                    {
                        continue;
                    }

                    // The device and unit lookup runs for readers on both sides, which is how an
                    // entry reader can hide the action too.
                    var device = this.Proxy.EntityManager.GetEntity<IBODevice>(child.Device);
                    if (device != null && device.PhysicalParent != Guid.Empty)
                    {
                        var accessControlUnit = this.Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(device.PhysicalParent);
                        // Any reader on a unit of extension type 3 hides the action for the
                        // whole door, whichever side the reader is on, so this check runs before
                        // the side filter.
                        if (accessControlUnit != null && accessControlUnit.ExtensionType == 3)
                        {
                            return false; 
                        }
                    }

                    if (child.AccessPointSide != AccessPointSide.Exit)
                    {
                        continue;
                    }

                    // A blocked or disabled exit reader returns false at once, even if a later
                    // exit reader in the list would qualify.
                    if (child.DeviceState == DeviceState.Blocked || 
                        child.DeviceState == DeviceState.Disabled)
                    {
                        return false;
                    }

                    // An exit reader with no device is skipped, and the loop goes on to the next
                    // child.
                    if (child.Device == Guid.Empty)
                    {
                        continue;
                    }

                    foundAccessPointEntityWithName = true;
                    // The reader's name fills the localized format, so a reader named "Lobby Exit"
                    // appears in the menu label. Name is set even if the base check below then
                    // returns false.
                    Name = string.Format(Sentinel.Resources.TLanguage.GetString(UnifiedCultureId.ShuntReaderOutMenuItem), child.Name);
                    break;
                }
            }

            // The base check is consulted only when a qualifying exit reader was found.
            return foundAccessPointEntityWithName? base.CanExecute(context): false;
        }

        #endregion CommandAction Overrides
    }
}
