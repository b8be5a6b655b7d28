/*
 * Offers a create-door action on a single selected access control unit and runs the door creation
 * wizard for it. CanExecute enables the action only when the unit is not synchronised and an
 * entity query counts at least one unassigned door device among the unit's devices. Execute shows
 * the door wizard as a modal dialog with the unit's guid as input, and narrows the wizard's
 * partitions using the page selection. After the dialog closes it may navigate to the created door
 * through GoToDoor.
 */
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Platform.Windows.Controls.Wizards;
using Lantedor.Platform.Windows.Data.ContextualActions;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Interfaces;
using Lantedor.Workspace;
using System;
using System.Linq;

namespace Lantedor.AccessControl.Module.ContextualActions
{
    /// <summary>
    /// Contextual action that creates a door on an access control unit.
    /// </summary>
    [ContextualAction(120, "{D368524A-19E4-4021-B135-67EFBBA43C6E}")]
    public sealed class AssociateUnitToDoorContextualAction : CommonTaskContextualAction
    {
        #region Properties

        /// <inheritdoc/>
        public override Guid Id => new Guid("{DC9FE1E0-82DE-4085-99F0-4A49B73859D7}");

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AssociateUnitToDoorContextualAction"/> class.
        /// </summary>
        public AssociateUnitToDoorContextualAction() : base()
        {
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Place_Device_16);
            Name = TLanguage.GetString(479);
        }
        #endregion Constructor

        /// <inheritdoc/>
        public override bool CanExecute(IConfigurationContextualActionContext context)
        {
            // The base check runs first, so no entity lookup or query happens when the base class
            // already refuses.
            if (!base.CanExecute(context))
            {
                return false;
            }

            bool result = false;
            // Exactly one selected entity is required, so a multi-selection disables the action; a
            // missing proxy also leaves the result false.
            if (context.SelectedEntities != null && context.SelectedEntities.Count == 1 && Proxy != null)
            {
                Guid accessControlUnitGuid = context.SelectedEntities[0];
                
                // Default system guids are rejected without any lookup.
                if (!Guids.IsDefaultSystemGuid(accessControlUnitGuid))
                {
                    var boAccessControlUnit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(accessControlUnitGuid);
                    // A guid that does not resolve to an access control unit, or a unit that is
                    // synchronised, leaves the result false.
                    if (boAccessControlUnit != null && !boAccessControlUnit.Synchronised)
                    {
                        // CountOnly asks only for the number of matching devices, which is all the
                        // ResultCount check below needs.
                        DevicePageQuery query = new DevicePageQuery()
                        {
                            Assignment = DevicePageQuery.AssignmentStatus.Unassigned,
                            CountOnly = true,
                        };
                        query.DeviceType.Add(DeviceType.Door);
                        // The guid filter is emptied and refilled with this unit's devices, so the
                        // count covers only those devices.
                        query.EntityGuids.Clear();
                        foreach (var deviceGuid in boAccessControlUnit.Devices)
                        {
                            query.EntityGuids.Add(deviceGuid);
                        }

                        // For example, a unit with four devices, one of them an unassigned door,
                        // gives ResultCount 1 and enables the action; a count of 0 disables it.
                        result = Proxy.EntityManager.ExecuteEntityQuery(query).ResultCount > 0;
                    }
                }
            }

            return result;
        }

        /// <inheritdoc/>
        public override bool Execute(IConfigurationContextualActionContext context)
        {
            // Execute repeats only the single-selection check; the synchronised and
            // unassigned-door conditions are enforced by CanExecute alone.
            if (context.SelectedEntities != null && context.SelectedEntities.Count == 1)
            {
                IConfigurationService configurationService = Workspace.Services.Get<IConfigurationService>();
                if (configurationService != null)
                {
                    // If no wizard is available for the door entity type, the action reports
                    // failure.
                    var wizard = configurationService.CreateEntityWizard(EntityType.Door);
                    if (wizard == null)
                    {
                        return false;
                    }

                    var page = context.Page;
                    page.EndModifications();
                    using (var dlg = new WizardDialog(wizard))
                    {
                        dlg.Initialize(Workspace);
                        // The wizard receives the selected unit's guid as its input state, set
                        // after the dialog is initialized with the workspace.
                        dlg.StateMachine.InputState = context.SelectedEntities[0];

                        if (wizard is AddEntityWizardStateMachine addWizard)
                        {
                            // The loop keeps only the last selected item, cast to BrowserItem; if
                            // that last item is not a BrowserItem, null is passed even when
                            // earlier items were BrowserItems.
                            BrowserItem lastBrowserItem = null;
                            foreach (var pageSelectedItem in page.SelectedItems)
                            {
                                lastBrowserItem = pageSelectedItem as BrowserItem;
                            }
                            addWizard.UpdateDesiredPartitions(lastBrowserItem);
                        }
                        dlg.ShowDialog();

                        // The cast yields null when the wizard produced no output or output of
                        // another type, and then no navigation happens.
                        var output = dlg.StateMachine.Output as AddEntityWizardStateMachineOutput;

                        if (output != null && output.JumpToConfiguration)
                        {
                            // Only the first created entity is shown; on an empty list
                            // FirstOrDefault gives Guid.Empty, which GoToDoor ignores.
                            GoToDoor(output.CreatedEntityGuids.FirstOrDefault());
                        }
                    }
                }

                // The result reflects only that one entity was selected, not whether the wizard
                // ran or created a door.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Asks the configuration service to display the door; an empty guid or a missing service
        /// makes this a no-op.
        /// </summary>
        private void GoToDoor(Guid doorGuid)
        {
            if (doorGuid != Guid.Empty)
            {
                IConfigurationService configurationService = Workspace.Services.Get<IConfigurationService>();
                if (configurationService != null)
                {
                    configurationService.DisplayEntity(doorGuid);
                }
            }
        }
    }
}
