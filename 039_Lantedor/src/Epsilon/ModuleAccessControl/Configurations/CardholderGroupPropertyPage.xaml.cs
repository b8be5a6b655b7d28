/*
 * Handles a cardholder group configuration page's view-side actions: two buttons restore inherited
 * settings, and Add/Delete command handlers manage the group's attached entities through the
 * presenter. Add opens an entity browser limited to the presenter's attached entity types and
 * passes the chosen entities back to it. Both commands are disabled for a group imported from an
 * external system while it is shared but not running. Values and the attached list are kept by the
 * presenter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{

    #region CardholderGroupPropertyPage
    /// <summary>
    /// Interaction logic for CardholderGroupPropertyPage.xaml
    /// </summary>
    public partial class CardholderGroupPropertyPage : ConfigurationSubPageView<CardholderGroupPropertyPagePresenter>
    {
        /// <summary>
        /// Initializes a new instance of the CardholderGroupPropertyPage class.
        /// </summary>
        public CardholderGroupPropertyPage()
        {
            InitializeComponent();
        }

        private void OnButtonInheritAntipassbackExemptionClicked(object sender, RoutedEventArgs e)
        {

            // Copies the current value only when one exists; otherwise the existing exemption
            // value stays, but the inherit flag is still set.
            if (Presenter.AntipassbackExemptionCurrentValue.HasValue)
            {
                Presenter.AntipassbackExemption = Presenter.AntipassbackExemptionCurrentValue.Value;
            }
            Presenter.IsAntipassbackExemptionInherit = true;
        }

        private void OnButtonRevertToInheritedSecurityClearanceClicked(object sender, RoutedEventArgs e)
        {

            int? clearance = Presenter.CardholderGroup.GetParentAccessPermission();
            if (clearance.HasValue)
            {
                Presenter.AccessPermissionLevel = clearance.Value;
            }
            else
            {
                // When the parent yields no level, the fixed level 7 is applied before marking the
                // value as inherited.
                Presenter.AccessPermissionLevel = 7;
            }
            Presenter.IsAccessPermissionLevelInherited = true;
        }

        private void OnCommandAddCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Presenter != null)
            {
                var ir = Presenter.CardholderGroup;
                // Starts true so that a missing group leaves Add disabled.
                Boolean isSharedDown = true;
                if (ir != null)
                {
                    Boolean serverDown = ir.Shared && !ir.Running;
                    // Example: imported, shared and not running gives true, disabling Add; a group
                    // that is not imported stays enabled even while its server is down.
                    isSharedDown = ir.IsImportedFromExternalSystem && serverDown;
                }
                e.CanExecute = !isSharedDown;
            }

            // Marked handled even when there is no presenter, leaving CanExecute at its default of
            // false.
            e.Handled = true;
        }

        private void OnCommandAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The browser is disposed once the dialog closes.
            using (EntityBrowserDlg browser = new EntityBrowserDlg())
            {
                var ir = Presenter.CardholderGroup;
                if (ir != null && ir.Shared)
                {
                    // For a shared group, each query the browser launches is restricted to
                    // entities in the running state.
                    browser.BeforeQueryLaunched += (queryLaunchedSender, queryLaunchedArgs) =>
                    {
                        var entityPageQuery = queryLaunchedArgs.Query as EntityPageQuery;
                        if (entityPageQuery != null)
                        {
                            entityPageQuery.State.StateMustBeOn(States.Running);
                        }
                    };
                }

                
                browser.Initialize(Workspace);
                browser.AllowSynchronizedEntities = true;

                // The same copied list defines both the types shown and the types that can be
                // selected.
                var entityTypes = new List<EntityType>(Presenter.AttachedEntityTypes);
                browser.EntityTypes.AddRange(entityTypes);
                foreach(var entityType in entityTypes)
                {
                    browser.SelectableEntityTypes.Add(entityType);
                }

                // Excludes entities already attached, the all-cardholders entity and the group
                // itself so none can be chosen again.
                var exclusions = new List<Guid>(Presenter.AttachedEntities);
                exclusions.Add(Guids.AllCardholders);
                exclusions.Add(Presenter.EntityGuid);
                browser.ExcludedEntities.AddRange(exclusions);
                Boolean? result = browser.ShowDialog();
                // Only a confirmed dialog with at least one selection changes the presenter;
                // cancelling does nothing.
                if (result.HasValue && result.Value && browser.SelectedEntities.Count > 0)
                {
                    Presenter.InsertAttachedEntities(browser.SelectedEntities);
                }
            }

            e.Handled = true;
        }

        private void OnCommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Presenter != null)
            {
                var ir = Presenter.CardholderGroup;
                Boolean isDown = true;
                if (ir != null)
                {
                    Boolean serverDown = ir.Shared && !ir.Running;
                    isDown = ir.IsImportedFromExternalSystem && serverDown;
                }
                // Delete also needs at least one selected item carrying an entity; selected items
                // with a null Entity do not count.
                e.CanExecute = !isDown && m_listAttachedEntities.SelectedItems != null && m_listAttachedEntities.SelectedItems.Cast<EntityItem>().Count(i => i.Entity != null) > 0;
            }

            e.Handled = true;
        }

        private void OnCommandDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Uses the same filter as the can-execute check, so items without an entity are never
            // passed for removal.
            var attachedEntityItems = m_listAttachedEntities.SelectedItems.Cast<EntityItem>().Where(i => i.Entity != null);
            Presenter.RemoveAttachedEntities(attachedEntityItems);

            e.Handled = true;
        }
    }
    #endregion
}
