/*
 * Offers, on tiles only, a workspace command action that applies the command passed to the base
 * constructor to an elevator's inbound reader. CanExecute takes the elevator guid from the tile's
 * event or elevator content, requires the maintenance mode privilege on that elevator, and then
 * scans the elevator's reader access points. The first inbound reader that has a device enables
 * the action and puts that reader's name into the action name. Certain units or device states
 * disable the action outright, and the base check runs last.
 */
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.ModuleAccessControl.Contents;
using Lantedor.Platform.Common.Content;
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Platform.Windows.Data.ContextualActions;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using System;
using System.Collections.Generic;

namespace Lantedor.AccessControl.Module.ContextualActions
{
    /// <summary>
    /// Remove Shunt Elevator Reader Contextual Action
    /// </summary>
    [ContextualAction(30, "{7BD46DF0-FFA5-42DA-BAF7-C8132D15B7E6}")]
    public sealed class RemoveShuntElevatorReaderContextualAction : WorkspaceCommandContextualAction
    {
        /// <inheritdoc/>
        public override Guid Id => new Guid("{33A8FE96-50BE-4926-899D-1F32A7E37EEB}");

        /// <inheritdoc/>
        public override IList<Guid> SupportedContexts => new List<Guid>() { ContextualActionContextGuids.Tile };

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveShuntElevatorReaderContextualAction"/> class.
        /// </summary>
        public RemoveShuntElevatorReaderContextualAction() : base(WorkspaceCommands.RemoveShuntDoorReaderIn) { }

        #endregion Constructor

        /// <inheritdoc/>
        public override bool CanExecute(IContextualActionContext context)
        {
            // The result stays false unless the scan below finds a suitable inbound reader.
            bool result = false;

            // Any context that is not a tile context leaves the action disabled.
            if (context is ITileContextualActionContext tileContext)
            {
                ITileContentGroup contentGroup = tileContext.State.Content;
                if (contentGroup != null)
                {
                    Guid elevatorGuid = Guid.Empty;

                    //On the AccessControlEventContent, The AccessPointGroup property is the elevator.
                    if (contentGroup is AccessControlEventContent eventContent)
                    {
                        elevatorGuid = eventContent.AccessPointGroup;
                    }

                    // If the content matched both types, the elevator content's value wins because
                    // it is checked second.
                    if (contentGroup is ElevatorContent elevatorContent)
                    {
                        elevatorGuid = elevatorContent.AccessPointGroup;
                    }

                    // Content that names no elevator disables the action before the privilege
                    // check.
                    if (elevatorGuid == Guid.Empty)
                    {
                        return false;
                    }

                    if (!Workspace.Privileges.HasPrivilege(elevatorGuid, Privilege.MaintenanceMode))
                    {
                        return false;
                    }

                    IBOElevator elevator = Proxy.EntityManager.GetEntity<IBOElevator>(elevatorGuid);
                    if (elevator != null)
                    {
                        Directory.Proxy.Helpers.PrefetchHelper.PrefetchEntitiesStandard(Proxy, elevator.Children, EntityType.AccessPoint, ValidFlags.HasCanonicalName, SortingOption.SortByName);

                        // The scan stops at the first inbound reader with a device, so readers
                        // after it are not inspected; children that are not readers are skipped.
                        foreach (var boAccessPointGuid in elevator.Children)
                        {
                            var boAccessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(boAccessPointGuid);
                            if (boAccessPoint != null && boAccessPoint.AccessPointType == AccessPointType.Reader)
                            {
                                IBODevice readerDevice = Proxy.EntityManager.GetEntity<IBODevice>(boAccessPoint.Device);
                                if (readerDevice != null && readerDevice.PhysicalParent != Guid.Empty)
                                {
                                    IBOAccessControlUnit unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(readerDevice.PhysicalParent);
                                    // Any reader reached before a match, on either side, whose
                                    // physical parent unit has extension type 3 disables the whole
                                    // action rather than just being skipped.
                                    if (unit != null && unit.ExtensionType == 3)
                                    {
                                        return false;
                                    }
                                }

                                if (boAccessPoint.AccessPointSide == AccessPointSide.In)
                                {
                                    // An inbound reader in the OnOnline or OnOffline state
                                    // disables the action instead of letting the scan continue.
                                    if (boAccessPoint.DeviceState == DeviceState.OnOnline
                                        || boAccessPoint.DeviceState == DeviceState.OnOffline)
                                    {
                                        return false;
                                    }

                                    // An inbound reader with no device is passed over and the scan
                                    // continues.
                                    if (boAccessPoint.Device != Guid.Empty)
                                    {
                                        result = true;
                                        // CanExecute renames the action as a side effect,
                                        // formatting the localized text with the reader's name;
                                        // the new name stays even if the base check then fails.
                                        Name = String.Format(TLanguage.GetString(67108902), boAccessPoint.Name);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The short-circuit means base.CanExecute is only evaluated when a reader was found.
            return result && base.CanExecute(context);
        }
    }
}
