/*
 * Code-behind for the access point rule properties subpage. It routes the add, delete and
 * go-to-page commands to its presenter or to the configuration service. It also keeps a schedule
 * entity browser in step with the presenter. Schedule picks flow to Presenter.SelectedSchedule
 * only once the presenter has finished refreshing. In the other direction, the presenter pushes
 * its loaded schedule back into the browser through SelectSchedule.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Interfaces;
using Lantedor.Epsilon.ModuleAccessControl.Properties;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Contents for configuration subpage "Access point rule"
    /// </summary>
    public partial class AccessPointRulePropertyPage : ConfigurationSubPageView<AccessPointRulePropertyPagePresenter>
    {
        public AccessPointRulePropertyPage()
        {
            InitializeComponent();
        }

        private void OnCommandAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Presenter.AddEntity();
        }

        public void OnCommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete needs two things: the ModifyAccessRules privilege for the current user on
            // this rule, and at least one selected attached item.
            bool canModify = Proxy.SecurityManager.IsPrivilegeGranted((Guid) Privilege.ModifyAccessRules,
                Proxy.CurrentUserGuid, Presenter.EntityGuid);
            e.CanExecute = canModify && (m_attachedItems.SelectedItems.Count >= 1);
        }

        public void OnCommandDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Copies the selection into a separate list, so the presenter works on a fixed
            // snapshot rather than on the control's live selection while it removes items.
            var list = new List<EntityItem>();
            foreach (EntityItem selectedItem in m_attachedItems.SelectedItems)
            {
                list.Add(selectedItem);
            }
            Presenter.RemoveRecipient(list);
        }

        public void OnCommandGoToPageCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Navigation is offered only when exactly one item is selected.
            e.CanExecute = m_attachedItems.SelectedItems.Count == 1;
        }

        public void OnCommandGoToPageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var item = m_attachedItems.SelectedItem as EntityItem;
            if (item != null)
            {
                var configurationService = Presenter.Workspace.Services.Get<IConfigurationService>();
                if (configurationService != null)
                {
                    configurationService.DisplayEntity(item.Guid);
                }
            }
        }

        private void OnScheduleSelectionChanged(object sender, System.EventArgs e)
        {
            // Ignores changes while the presenter is refreshing, including the one caused by
            // SelectSchedule during RefreshData. Loading therefore never writes back into the
            // presenter.
            if (Presenter.State == ConfigurationSubPagePresenter.ModelState.Refreshed)
            {
                Presenter.SelectedSchedule = m_cebSchedule.SelectedEntity;
            }
        }

        /// <summary>
        /// Select the schedule with its guid
        /// </summary>
        /// <param name="guid"></param>
        public void SelectSchedule(Guid guid)
        {
            m_cebSchedule.SelectEntity(guid);
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Schedule browser
            m_cebSchedule.Initialize(Workspace);
            m_cebSchedule.EntityTypes.Clear();
            m_cebSchedule.SelectableEntityTypes.Clear();
            // Lists only schedules whose subtype matches the presenter's ScheduleType, passed as a
            // byte filter. The presenter fixes these at Schedule and Logical.
            m_cebSchedule.EntityTypes.Add(Presenter.ScheduleEntityType, new[] { (byte)Presenter.ScheduleType });
            m_cebSchedule.SelectableEntityTypes.Add(Presenter.ScheduleEntityType);
            m_cebSchedule.Refresh();
        }
    }
}
