/*
 * Code-behind for a WPF door configuration page. It sets up entity pickers for the access unit,
 * the cameras on sides A and B, the two alarm recipient lists and the free-access schedules. Edits
 * in each picker are copied into new ObservableCollection objects on the presenter. When the
 * presenter raises Refreshed, the pickers are refilled from the presenter's collections. Command
 * and button handlers forward to presenter methods for access rules, wiring associations and
 * templates, so they depend on SubscribePresenter having cached a presenter of the expected type.
 */
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem.Simulation.LantedorProtocol;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Windows.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Door configuration page.
    /// </summary>
    public partial class DoorConfigurationCtl : ConfigurationSubPageView
    {
        #region Fields

        /// <summary>
        /// Typed copy of the base Presenter, set in SubscribePresenter and read by every handler.
        /// UnsubscribePresenter does not clear it.
        /// </summary>
        private DoorConfigurationCtlPresenter m_presenter;

        #endregion

        #region Public functions

        /// <summary>
        /// Initializes a new instance of the <see cref="DoorConfigurationCtl" /> class.
        /// </summary>
        public DoorConfigurationCtl()
        {
            InitializeComponent();
        }

        #endregion

        #region Protected functions

        /// <summary>
        /// Subscribes the presenter
        /// </summary>
        protected override void SubscribePresenter()
        {
            base.SubscribePresenter();
            // The cast throws InvalidCastException if Presenter is of another type. A null
            // Presenter leaves the field null, and no Refreshed subscription is made.
            m_presenter = (DoorConfigurationCtlPresenter)Presenter;
            if (m_presenter != null)
                m_presenter.Refreshed += OnPresenterRefreshed;
        }

        /// <summary>
        /// Unsubscribes the presenter
        /// </summary>
        protected override void UnsubscribePresenter()
        {
            base.UnsubscribePresenter();
            // Detaches through the cached field, so the handler is removed from the instance it
            // was attached to, not from whatever Presenter now returns.
            if (m_presenter != null)
                m_presenter.Refreshed -= OnPresenterRefreshed;
        }

        /// <summary>
        /// Initializes the view.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // The unit combo shows access units and servers under the access manager role, but
            // only access units can be picked. IsEmptyGuidAllowed lets the choice stay empty. Each
            // list is cleared before it is filled, so it holds only these values.
            m_cboUnit.Initialize(Workspace);
            m_cboUnit.ViewType = typeof(EntityBrowserRoleView);
            m_cboUnit.IsEmptyGuidAllowed = true;
            m_cboUnit.ClearFilter();
            m_cboUnit.RoleTypes.Clear();
            m_cboUnit.EntityTypes.Clear();
            m_cboUnit.SelectableEntityTypes.Clear();
            m_cboUnit.RoleTypes.Add(Lantedor.Sentinel.Common.Config.Define.RoleGuids.AccessManager);
            m_cboUnit.EntityTypes.Add(EntityType.AccessUnit);
            m_cboUnit.EntityTypes.Add(EntityType.Server);
            m_cboUnit.SelectableEntityTypes.Add(EntityType.AccessUnit);
            // Refresh comes last so the combo reloads with the filters set above.
            m_cboUnit.Refresh();

            //Cameras selectors
            InitializeCameraSelector(m_selCamerasA);
            // Both sides get the same camera-only setup.
            InitializeCameraSelector(m_selCamerasB);

            //Recipient selectors
            InitializeRecipientSelector(m_selDoorForcedAlarmRecipients);
            // Recipients may be users, user groups or roles, in both the door forced and the door
            // held lists.
            InitializeRecipientSelector(m_selDoorHeldAlarmRecipients);

            //Free access schedules
            m_selFreeAccess.Initialize(Workspace);
            // The free-access picker is limited to schedules.
            m_selFreeAccess.EntityTypes.Clear();
            m_selFreeAccess.SelectableEntityTypes.Clear();
            m_selFreeAccess.EntityTypes.Add(EntityType.Schedule);
            m_selFreeAccess.SelectableEntityTypes.Add(EntityType.Schedule);
            m_selFreeAccess.Refresh();

            // Update the converters.
            if (Resources["EntityToNameConverter"] is WorkspaceConverter nameConverter)
                nameConverter.Initialize(Workspace);
            if (Resources["EntityToImageConverter"] is WorkspaceConverter imageConverter)
                imageConverter.Initialize(Workspace);
        }

        #endregion

        #region Eventhandlers

        private void OnAccessRightsAddCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // WPF queries this to enable or disable the bound control. Like most handlers here, it
            // calls the presenter without a null check.
            e.CanExecute = m_presenter.CanAddAccessRule();
        }

        private void OnAccessRightsAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_presenter.AddAccessRule();
            // Marking the routed command handled stops it from routing further.
            e.Handled = true;
        }

        private void OnAccessRightsDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_presenter.CanDeleteAccessRule();
        }

        private void OnAccessRightsDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_presenter.DeleteAccessRule();
            e.Handled = true;
        }

        private void OnAccessRightsEditCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_presenter.CanEditAccessRule();
        }

        private void OnAccessRightsEditExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_presenter.EditAccessRule();
            e.Handled = true;
        }

        /// <summary>
        /// The four template buttons only forward to the presenter and mark the click handled.
        /// </summary>
        private void OnButtonDeleteTemplateClicked(object sender, RoutedEventArgs e)
        {
            m_presenter.DeleteTemplate();
            e.Handled = true;
        }

        private void OnButtonRenameTemplateClicked(object sender, RoutedEventArgs e)
        {
            m_presenter.RenameTemplate();
            e.Handled = true;
        }

        private void OnButtonSaveAsTemplateClicked(object sender, RoutedEventArgs e)
        {
            m_presenter.SaveTemplateAs();
            e.Handled = true;
        }

        private void OnButtonSaveTemplateClicked(object sender, RoutedEventArgs e)
        {
            m_presenter.SaveTemplate();
            e.Handled = true;
        }

        private void OnCamerasSideAChanged(object sender, EventArgs e)
        {
            // The presenter receives a whole new collection built from the current selection
            // rather than an edit to its existing one.
            m_presenter.CamerasSideA = new ObservableCollection<Guid>(m_selCamerasA.SelectedEntities);
        }

        private void OnCamerasSideBChanged(object sender, EventArgs e)
        {
            m_presenter.CamerasSideB = new ObservableCollection<Guid>(m_selCamerasB.SelectedEntities);
        }

        private void OnDoorForcedRecipientsChanged(object sender, EventArgs e)
        {
            m_presenter.DoorForcedAlarmRecipients = new ObservableCollection<Guid>(m_selDoorForcedAlarmRecipients.SelectedEntities);
            // Once the presenter holds the new list, the exclusions are rebuilt from it. Chosen
            // recipients, and the members of chosen groups, then cannot be picked again in this
            // selector.
            RefreshExclusions(m_selDoorForcedAlarmRecipients, m_presenter.DoorForcedAlarmRecipients);
        }

        private void OnDoorHeldRecipientsChanged(object sender, EventArgs e)
        {
            m_presenter.DoorHeldAlarmRecipients = new ObservableCollection<Guid>(m_selDoorHeldAlarmRecipients.SelectedEntities);
            RefreshExclusions(m_selDoorHeldAlarmRecipients, m_presenter.DoorHeldAlarmRecipients);
        }

        private void OnFreeAccessChanged(object sender, EventArgs e)
        {
            m_presenter.FreeAccessSchedules = new ObservableCollection<Guid>(m_selFreeAccess.SelectedEntities);
        }

        /// <summary>
        /// Overwrites every picker's selection with the presenter's values. Clear before AddRange
        /// replaces the selection rather than merging into it.
        /// </summary>
        private void OnPresenterRefreshed(object sender, EventArgs eventArgs)
        {
            if (m_presenter == null) return;

            //Cameras selector
            m_selCamerasA.SelectedEntities.Clear();
            m_selCamerasA.SelectedEntities.AddRange(m_presenter.CamerasSideA.ToArray());
            m_selCamerasB.SelectedEntities.Clear();
            m_selCamerasB.SelectedEntities.AddRange(m_presenter.CamerasSideB.ToArray());

            //Recipient selectors
            m_selDoorForcedAlarmRecipients.SelectedEntities.Clear();
            m_selDoorForcedAlarmRecipients.SelectedEntities.AddRange(m_presenter.DoorForcedAlarmRecipients.ToArray());
            // Exclusions are recomputed here as well, so they match the reloaded recipients.
            RefreshExclusions(m_selDoorForcedAlarmRecipients, m_presenter.DoorForcedAlarmRecipients);
            m_selDoorHeldAlarmRecipients.SelectedEntities.Clear();
            m_selDoorHeldAlarmRecipients.SelectedEntities.AddRange(m_presenter.DoorHeldAlarmRecipients.ToArray());
            RefreshExclusions(m_selDoorHeldAlarmRecipients, m_presenter.DoorHeldAlarmRecipients);

            //Free Access schedules
            m_selFreeAccess.SelectedEntities.Clear();
            m_selFreeAccess.SelectedEntities.AddRange(m_presenter.FreeAccessSchedules.ToArray());
        }

        /// <summary>
        /// Shared setup for both camera pickers: cameras are the only type shown and the only type
        /// selectable. Refresh runs after the type lists are set.
        /// </summary>
        private void InitializeCameraSelector(EntitySelector cameraSelector)
        {
            cameraSelector.Initialize(Workspace);
            cameraSelector.EntityTypes.Clear();
            cameraSelector.SelectableEntityTypes.Clear();
            cameraSelector.EntityTypes.Add(EntityType.Camera);
            cameraSelector.SelectableEntityTypes.Add(EntityType.Camera);
            cameraSelector.Refresh();
        }

        /// <summary>
        /// Shared setup for both recipient pickers: users, user groups and roles are both shown and
        /// selectable.
        /// </summary>
        private void InitializeRecipientSelector(EntitySelector recipientSelector)
        {
            recipientSelector.Initialize(Workspace);
            recipientSelector.EntityTypes.Clear();
            recipientSelector.SelectableEntityTypes.Clear();
            recipientSelector.EntityTypes.Add(EntityType.User);
            recipientSelector.EntityTypes.Add(EntityType.UserGroup);
            recipientSelector.EntityTypes.Add(EntityType.Role);
            recipientSelector.SelectableEntityTypes.Add(EntityType.User);
            recipientSelector.SelectableEntityTypes.Add(EntityType.UserGroup);
            recipientSelector.SelectableEntityTypes.Add(EntityType.Role);
            recipientSelector.Refresh();
        }

        /// <summary>
        /// Flips the presenter's flag on each click, so two clicks restore the original state.
        /// </summary>
        private void OnShowHideSettingsClicked(object sender, RoutedEventArgs e)
        {
            // Show/Hide the impacted logical fields and settings
            m_presenter.ShowAdvancedSettings = !m_presenter.ShowAdvancedSettings;
        }

        /// <summary>
        /// Wiring association commands follow the same forward-and-handle pattern as the access
        /// rule commands.
        /// </summary>
        private void OnWiringAssociationAddCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_presenter.CanAddWiringAssociation();
        }

        private void OnWiringAssociationAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_presenter.AddWiringAssociation();
            e.Handled = true;
        }

        private void OnWiringAssociationDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_presenter.CanDeleteWiringAssociation();
        }

        private void OnWiringAssociationDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_presenter.DeleteWiringAssociation();
            e.Handled = true;
        }

        private void OnWiringAssociationSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This handler checks for a presenter first. The selected rows are cast to
            // WiringAssociationItem, and the cast throws if the list holds anything else. A new
            // list is assigned on each selection change.
            if (m_presenter != null)
                m_presenter.SelectedAssociations = m_lstWiringAssociations.SelectedItems.Cast<WiringAssociationItem>().ToList();
        }

        /// <summary>
        /// Rebuilds the exclusion set from scratch. For each selected Guid that resolves to a user
        /// group, every child gathered by GetAllChildren is excluded, and the Guid itself is
        /// excluded in all cases. Example: selecting group G with members U1 and U2, plus user U3,
        /// excludes G, U1, U2 and U3. The Contains checks keep the set free of duplicates when
        /// groups overlap.
        /// </summary>
        private void RefreshExclusions(EntitySelector recipientSelector, IEnumerable<Guid> selectedEntities)
        {
            recipientSelector.ExcludedEntitites.Clear();
            foreach (Guid groupGuid in selectedEntities)
            {
                // When the lookup returns null, only the Guid itself is excluded, via the step
                // below.
                IBOUserGroup group = Proxy.EntityManager.GetEntity<IBOUserGroup>(groupGuid);
                if (group != null)
                {
                    // A fresh set for each group collects that group's children before they are
                    // merged into the exclusions.
                    HashSet<Guid> allChildren = new HashSet<Guid>();
                    ((IBOEntity)group).GetAllChildren(allChildren);
                    foreach (Guid child in allChildren)
                    {
                        if (!recipientSelector.ExcludedEntitites.Contains(child))
                            recipientSelector.ExcludedEntitites.Add(child);
                    }
                }
                // The selected entity itself is excluded so it is not offered a second time.
                if (!recipientSelector.ExcludedEntitites.Contains(groupGuid))
                    recipientSelector.ExcludedEntitites.Add(groupGuid);
            }
        }

        #endregion
    }
}
