using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using Lantedor.Directory.Proxy;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Epsilon.Common.Interfaces;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management;
using Lantedor.Epsilon.ModuleAccessControl.Dialogs;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;
using Lantedor.Synergis.Reporting;
using Lantedor.Windows.Controls;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Cardholder.Management
{
    /// <summary>
    /// Presenter for the CardholderManagementPage
    /// </summary>
    public class CardholderManagementPagePresenter : EntityPagePresenter
    {
        #region Variables

        /// <summary>
        /// Created per delete confirmation and shown modally; the completion callback closes it on
        /// success or clears its waiting state on failure.
        /// </summary>
        private EmoWaitingDlg m_waitingDlg;
        #endregion

        #region Propreties

        #region Commands

        /// <summary>
        /// Static so one command instance is shared by every presenter; the static constructor
        /// creates it before any instance registers it.
        /// </summary>
        public static RoutedCommand ReturnCardCommand { get; private set; }

        #endregion


        #region Capability accessors

        /// <summary>
        /// Checks if the current cardholder property page should the Save and Cancel button
        /// </summary>
        public override bool CanCreateEntity
        {
            get
            {
                if (Workspace == null)
                    return false;

                // Creation is checked against the global privilege, not a per-entity one, because
                // no entity exists yet.
                return Workspace.Privileges.HasPrivilege(Privilege.AddCardholders);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can delete entity.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance can delete entity; otherwise, <c>false</c>.
        /// </value>
        public override bool CanDeleteEntity
        {
            get
            {
                if (Workspace == null)
                    return false;

                if (SelectedEntities.Count > 0)
                {
                    bool canDelete = true;

                    // All selected cardholders are fetched in one query so the per-guid GetEntity
                    // calls below hit the loaded cache instead of making one round trip each.
                    EntityGuidQuery guidQuery = new EntityGuidQuery();
                    foreach (Guid guid in SelectedEntities)
                    {
                        guidQuery.AddQuery(guid, EntityType.Cardholder);
                    }
                    Proxy.EntityManager.ExecuteEntityQuery(guidQuery);

                    // All user should have the privileges to delete all of the selected users (for now)
                    foreach (Guid guid in SelectedEntities)
                    {
                        // One cardholder lacking the delete privilege or not deletable disables
                        // delete for the whole selection; an empty selection also returns false.
                        if (!Workspace.Privileges.HasPrivilege(guid, Privilege.DeleteCardholders))
                        {
                            canDelete = false;
                            break;
                        }

                        IBOCardholder cardholder = Workspace.Proxy.EntityManager.GetEntity<IBOCardholder>(guid);
                        // A cardholder that could not be loaded counts as not deletable.
                        if (cardholder == null || !cardholder.IsDeletable)
                        {
                            canDelete = false;
                            break;
                        }
                    }

                    return canDelete;
                }

                return false;
            }
        }

        /// <summary>
        /// Checks if the cardholders property page should be in edit mode.
        /// </summary>
        /// <value></value>
        public override bool CanModifyEntity
        {
            get
            {
                if (Workspace == null)
                    return false;

                // Editing needs exactly one selected cardholder that the user can view, plus
                // either the per-entity modify privilege or one of the global access-rule or
                // credential-association privileges.
                return (SelectedEntities.Count == 1 && Workspace.Privileges.HasPrivilege(SelectedEntities[0], Privilege.ViewCardholders) && (
                  Workspace.Privileges.HasPrivilege(SelectedEntities[0], Privilege.ModifyCardholders) ||
                  Workspace.Privileges.HasPrivilege(Privilege.ModifyAccessRules) ||
                  Workspace.Privileges.HasPrivilege(Privilege.ModifyCredentialAssociationToCardholder)));
            }
        }

        public bool CanReturnCard
        {
            get
            {
                // Enabled only once a report has run and returned at least one row.
                return (Workspace != null && Report != null && Report.Result.Count > 0);
            }
        }

        #endregion

        #region Entity

        /// <summary>
        /// Gets the type of the supported entity.
        /// </summary>
        /// <value>The type of the supported entity.</value>
        public override EntityType EntityType
        {
            get { return EntityType.Cardholder; }
        }

        /// <summary>
        /// Gets the key field
        /// </summary>
        /// <value></value>
        public override string KeyField
        {
            get { return "CardholderGuid"; }
        }

        /// <summary>
        /// Gets the field name that has to be used for searched
        /// </summary>
        public override string SearchField
        {
            // Brackets are part of the field name as the base page expects it for searching.
            get { return "[CardholderLastName]"; }
        }

        /// <summary>
        /// Gets the status field name used to represent Entity AccessStatus in underlying database table
        /// </summary>
        public override string AccessStatusField
        {
            get { return "CardholderAccessStatus"; }
        }
        #endregion

        #endregion

        #region Constructors
        static CardholderManagementPagePresenter()
        {
            // The owner type is the base presenter, so the command belongs to that type rather
            // than to this class.
            ReturnCardCommand = new RoutedCommand("ReturnCardCommand ", typeof(EntityPagePresenter));
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Skips cardholders that are missing or cannot be activated; the activation date is
        /// stamped in UTC, and all changes are pushed in one UpdateDS call after the loop.
        /// </summary>
        private void OnActivateSelectedCardholders(object sender, RoutedEventArgs e)
        {
            foreach (Guid guid in SelectedEntities)
            {
                IBOCardholder cardholder = Proxy.EntityManager.GetEntity<IBOCardholder>(guid);
                if (cardholder == null || !cardholder.CanActivate)
                    continue;
                cardholder.ActivationDate = DateTime.UtcNow;
                cardholder.AccessStatus = AccessStatus.Allowed;
            }

            Proxy.EntityManager.UpdateDS();
        }

        /// <summary>
        /// DateTime.MinValue clears the activation date while setting access to Denied; skipped
        /// cardholders stay unchanged, and one UpdateDS call saves the batch.
        /// </summary>
        private void OnDeactivateSelectedCardholders(object sender, RoutedEventArgs e)
        {
            foreach (Guid guid in SelectedEntities)
            {
                IBOCardholder cardholder = Proxy.EntityManager.GetEntity<IBOCardholder>(guid);
                if (cardholder == null || !cardholder.CanDeactivate)
                    continue;
                cardholder.ActivationDate = DateTime.MinValue;
                cardholder.AccessStatus = AccessStatus.Denied;
            }

            Proxy.EntityManager.UpdateDS();
        }

        /// <summary>
        /// Called when we want to delete the selected entity.
        /// </summary>
        public override void OnDeleteEntity()
        {
            string message = string.Empty;
            // With several cardholders selected the message shows their count; with one it shows
            // the name; with none the message stays empty.
            if (SelectedEntities.Count > 1)
            {
                message = string.Format(TLanguage.GetString(198), SelectedEntities.Count);
            }
            else if (SelectedEntities.Count == 1)
            {
                var entity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(SelectedEntities[0]);
                message = string.Format(TLanguage.GetString(3476), entity.Name);
            }

            // Display the confirmation dialog and see if the user really wants to delete those contextualities.
            if (Windows.Controls.EmoMessageBox.Show(message, string.Empty, TLanguage.GetString(3479), TLanguage.GetString(18), EmoMessageBoxImage.Question, EmoMessageBoxInput.Yes, null).Input == EmoMessageBoxInput.Yes)
            {
                // ToList takes a snapshot so the selection can change while entities are removed.
                foreach (Guid guid in SelectedEntities.ToList())
                {
                    var entity = Workspace.Proxy.EntityManager.GetEntity<IBOCardholder>(guid);
                    // Only cardholders with no master role owner, or owned by the VertXBadging
                    // external system, are removed; others are left out of the delete without
                    // notice. A null entity fails both tests.
                    if (entity?.Owners.MasterRole == Guid.Empty || entity?.Owners.HasOwnerOfType(ExternalSystemType.VertXBadging) == true)
                    {
                        Workspace.Proxy.EntityManager.RemoveEntity(guid);
                    }
                }

                // The update starts asynchronously once the modal waiting dialog is open, so the
                // dialog blocks input until OnProxyDeleteCompleted closes it.
                m_waitingDlg = new EmoWaitingDlg(TLanguage.GetString(3440));
                Dispatcher.BeginInvoke(new Action(() => Workspace.Proxy.EntityManager.BeginUpdateDS(OnProxyDeleteCompleted, null)));

                //Give focus back to the right monitor that initialized the deletion
                var window = Workspace.ActiveMonitor.Window;
                if (window != null)
                {
                    // Owning the dialog by the active monitor's window keeps it on the screen
                    // where the delete started.
                    m_waitingDlg.Owner = window;
                }

                m_waitingDlg.ShowDialog();
            }
        }

        /// <summary>
        /// Raised when the doing the delete operation on the cardholders is completed
        /// </summary>
        /// <param name="asyncResult"></param>
        private void OnProxyDeleteCompleted(IAsyncResult asyncResult)
        {
            EntityUpdateResult result = Workspace.Proxy.EntityManager.EndUpdateDS(asyncResult);
            if (result.Success)
            {
                // On success the deleted rows are dropped from the page and the search runs again
                // before the waiting dialog closes.
                RemoveEntities(SelectedEntities);

                Search(false);

                // Close the waiting dialog
                if (m_waitingDlg != null && m_waitingDlg.IsWaiting)
                {
                    // Setting DialogResult ends the modal ShowDialog started in OnDeleteEntity.
                    m_waitingDlg.DialogResult = true;
                    return;
                }
            }
            else
            {
                // Rollback undoes the local removals so the cache matches the datastore again
                // after a failed update.
                Workspace.Proxy.EntityManager.Rollback();

                if (m_waitingDlg != null)
                    m_waitingDlg.IsWaiting = false;

                var deleteExceptionAction = new Action(() => Windows.Controls.EmoMessageBox.Show(String.Format(TLanguage.GetString(4544), TLanguage.GetString(GlobalTypes.GetEntityDefinition(EntityType.Cardholder).NameResourceID).ToLower()),
                    result.Error.ExceptionMessage, TLanguage.GetString(25), EmoMessageBoxImage.Exclamation, null));

                // The error box goes through the dispatcher because this callback can run off the
                // UI thread.
                Dispatcher.BeginInvoke(deleteExceptionAction);
            }
        }

        /// <summary>
        /// Called when we want to open the modification page of a selected entity.
        /// </summary>
        public override void OnModifyEntity(Guid entity)
        {
            // An empty guid means "use the first selected cardholder"; if nothing is selected
            // nothing opens.
            if (entity == Guid.Empty && SelectedEntities.Count > 0)
            {
                entity = SelectedEntities[0];
            }

            if (entity != Guid.Empty)
            {
                //create a list of all available cardholder guids
                List<Guid> availableCardholderGuids = new List<Guid>();

                //lets make sure that the query has returned results. Otherwise
                //MoveCurrentToFirst fails and throws an exception.
                ProxyReportResult proxyReportResult = Report.Result as ProxyReportResult;
                if (null != proxyReportResult)
                {
                    // Walks every row of the current result so the editor can step through the
                    // same cardholders the list shows; empty guids are skipped.
                    proxyReportResult.DataView.MoveCurrentToFirst();

                    //make sure that the query has returned some results
                    if (Report.Result.DataView.CurrentItem  is DataRowView dataRowView)
                    {
                        Guid cardholderGuid = (Guid)dataRowView.Row["CardholderGuid"];
                        if (cardholderGuid != Guid.Empty)
                        {
                            availableCardholderGuids.Add(cardholderGuid);
                        }
                        while (proxyReportResult.DataView.MoveCurrentToNext())
                        {
                            if (Report.Result.DataView.CurrentItem is DataRowView dataRowView2 )
                            {
                                cardholderGuid = (Guid)dataRowView2.Row["CardholderGuid"];
                                if (cardholderGuid != Guid.Empty)
                                {
                                    availableCardholderGuids.Add(cardholderGuid);
                                }
                            }
                        }

                    }
                }
              

                // If the report has no proxy result, the editor opens with an empty navigation
                // list.
                GoToCreationView(entity, availableCardholderGuids);
            }
        }

        /// <summary>
        /// Returns badge of a cardholder
        /// </summary>
        public void OnReturnCard()
        {
            if (Workspace == null)
                return;

            using (ReturnCardDlg dlg = new ReturnCardDlg(Workspace))
            {
                dlg.Owner = Workspace.ActiveMonitor.Window;
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Called when we need to get the report's query in order to give the presenter a chance to put some constraints on the report
        /// </summary>
        protected override void OnReportQuerying(object sender, EventArgs e)
        {
            if (Report != null)
            {
                // Constraint by query kind
                CardholderPageQuery query = Report.ReportQuery as CardholderPageQuery;

                if (query != null)
                {
                    //set max result count
                    query.MaxResultsCount = CurrentMaximumResultCount;

                    // A search text takes priority: it returns before the entity guid filter, so
                    // both are never applied together.
                    if (!string.IsNullOrEmpty(SearchText))
                    {
                        //set search text
                        //now add the cardholder name based filter
                        query.FullName = SearchText;
                        // Contains mode matches the text anywhere in the full name, not only at
                        // the start.
                        query.FullNameSearchMode = StringSearchMode.Contains;
                        return;
                    }

                    if (EntityGuidFilter != Guid.Empty)
                    {
                        query.EntityGuids = new List<Guid> { EntityGuidFilter };
                    }
                }
            }
        }

        public override bool AddMenuItemsToExistingContextMenu(ContextMenu existingContextMenu)
        {
            base.AddMenuItemsToExistingContextMenu(existingContextMenu);

            if (existingContextMenu != null && SelectedEntities.Any())
            {
                // Pre-fetch cardholders
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, SelectedEntities, EntityType.Cardholder, ValidFlags.Uncached);

                CanShowActivateDeactivateMenuItem(out var canActivate, out var canDeactivate);

                // Show activate / deactivate menu item.
                if (canActivate || canDeactivate)
                {
                    CreateAndAddContextMenuItems(existingContextMenu, canActivate, canDeactivate);
                }
            }

            // True only when the menu ends up with at least one item to show.
            return existingContextMenu != null && existingContextMenu.Items.Count > 0;
        }

        #endregion

        #region Public Methods

        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);

            RegisterCommands();
        }

        #endregion

        #region Private Methods

        private void RegisterCommands()
        {
            RegisterCommand(ReturnCardCommand, param => CanReturnCard, param => OnReturnCard());

        }
        #endregion
        #region Menu helpers

        private void CanShowActivateDeactivateMenuItem(out bool canActivate, out bool canDeactivate)
        {
            canActivate = false;
            canDeactivate = false;

            // Each flag is set if at least one selected cardholder allows that action, so both
            // items can appear together for a mixed selection.
            foreach (var guid in SelectedEntities)
            {
                var entity = Proxy.EntityManager.GetEntity<IBOCardholder>(guid);
                if (entity == null)
                    continue;

                //show activate entry, if possible
                if (entity.CanActivate)
                {
                    canActivate = true;
                }

                //show deactivate entry, if possible
                if (entity.CanDeactivate)
                {
                    canDeactivate = true;
                }
            }
        }

        private void CreateAndAddContextMenuItems(ContextMenu existingContextMenu, bool canActivate, bool canDeactivate)
        {
            // New items go at the top of the existing menu in order: activate, then deactivate.
            int currentItemIndex = 0;

            if (canActivate)
            {
                var menuItem = new MenuItem { Header = TLanguage.GetString(8561) };
                menuItem.Click += OnActivateSelectedCardholders;
                existingContextMenu.Items.Insert(currentItemIndex, menuItem);

                currentItemIndex++;
            }

            if (canDeactivate)
            {
                var menuItem = new MenuItem { Header = TLanguage.GetString(9292) };
                menuItem.Click += OnDeactivateSelectedCardholders;
                existingContextMenu.Items.Insert(currentItemIndex, menuItem);

                currentItemIndex++;
            }

            // A separator is added only when base menu items follow the new ones, so no trailing
            // separator appears.
            if (existingContextMenu.Items.Count > currentItemIndex)
            {
                existingContextMenu.Items.Insert(currentItemIndex, new Separator());
            }
        }

        #endregion


    }
}
