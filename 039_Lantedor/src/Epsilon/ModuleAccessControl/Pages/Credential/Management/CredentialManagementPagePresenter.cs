namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Credential.Management
{
    using Lantedor.AccessControl.Interfaces.Services;
    using Lantedor.AccessControl.Module.Pages.Credential.Management.Panes;
    using Lantedor.Directory.Proxy.Helpers;
    using Lantedor.Epsilon.ModuleAccessControl.Dialogs;
    using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management;
    using Lantedor.Epsilon.ModuleAccessControl.Services;
    using Lantedor.Generics;
    using Lantedor.Sentinel.Common.DataSet.EntityQuery;
    using Lantedor.Sentinel.Common.Interfaces.Credentials;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Reporting;
    using Lantedor.Synergis.Windows.Data.FeatureManager;
    using Lantedor.Windows.Controls;
    using Lantedor.Windows.Controls.CustomWindow;
    using Lantedor.Workspace;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// This represents a use case for managing credentials in the system.
    /// </summary>
    public class CredentialManagementPagePresenter : EntityPagePresenter
    {
        #region Dependency properties

        /// <summary>
        /// Dependency property for HasPrintPrivilege.
        /// </summary>
        public static readonly DependencyProperty HasPrintPrivilegeProperty = DependencyProperty.Register("HasPrintPrivilege", typeof(bool), typeof(CredentialManagementPagePresenter));

        /// <summary>
        /// Dependency property for <see cref="RequestsCount"/>.
        /// </summary>
        public static readonly DependencyProperty RequestsCountProperty = DependencyProperty.Register("RequestsCount", typeof(int), typeof(CredentialManagementPagePresenter));

        #endregion

        #region Static instances

        /// <summary>
        /// A private list of AccessStatus that we want to show.
        /// </summary>
        private static readonly List<AccessStatus> s_visibleStatus = new List<AccessStatus>();
        #endregion

        #region Static properties

        /// <summary>
        /// Gets the BadgeEnrollment command
        /// </summary>
        public static RoutedCommand BadgeEnrollmentCommand { get; private set; }

        /// <summary>
        /// Gets the CardRequests command
        /// </summary>
        public static RoutedCommand CardRequestsCommand { get; private set; }

        /// <summary>
        /// Gets the Print Credential command
        /// </summary>
        public static RoutedCommand PrintCredentialCommand { get; private set; }

        #endregion

        #region Fields

        /// <summary>
        /// The credential management service
        /// </summary>
        private ICredentialManagementService m_credentialManagementService;

        /// <summary>
        /// The print service
        /// </summary>
        private IPrintService m_printService;

        /// <summary>
        /// The credential dialog box;
        /// </summary>
        private CredentialEnrollmentDlg m_credentialEnrollmentDialog;

        /// <summary>
        /// The waiting dialog
        /// </summary>
        private EmoWaitingDlg m_waitingDlg;
        #endregion

        /// <summary>
        /// Runs once per type. It creates the routed commands shared by every presenter instance
        /// and fills the status list that both the query default and InsertEntities filter on.
        /// </summary>
        static CredentialManagementPagePresenter()
        {
            BadgeEnrollmentCommand = new RoutedCommand("BadgeEnrollmentCommand", typeof(CredentialManagementPagePresenter));
            CardRequestsCommand = new RoutedCommand("CardRequestsCommand", typeof(CredentialManagementPagePresenter));
            PrintCredentialCommand = new RoutedCommand("PrintCredentialCommand", typeof(CredentialManagementPagePresenter));

            // These five statuses are the ones the page lists. Credentials in any other status are
            // kept out of search results and out of inserted rows.
            s_visibleStatus.Add(AccessStatus.Active);
            s_visibleStatus.Add(AccessStatus.Inactive);
            s_visibleStatus.Add(AccessStatus.Trace);
            s_visibleStatus.Add(AccessStatus.Grant);
            s_visibleStatus.Add(AccessStatus.Block);
        }

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the add entity command can execute.
        /// </summary>
        public override bool CanCreateEntity
        {
            get
            {
                // Workspace is null until Initialize runs, so no privilege check is possible and
                // creation stays disabled.
                if (Workspace == null)
                    return false;

                return Workspace.Privileges.HasPrivilege(Privilege.AddCredentials);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can delete this entity.
        /// </summary>
        public override bool CanDeleteEntity
        {
            get
            {
                if (Workspace == null)
                    return false;

                // Deletion needs a non-empty selection in which every credential passes both the
                // delete privilege and IsDeletable. One failure, or one guid that does not resolve
                // to a credential, disables it for the whole selection.
                if (SelectedEntities.Count > 0)
                {
                    bool canDelete = true;
                    foreach (var entity in SelectedEntities)
                    {
                        if (!Workspace.Privileges.HasPrivilege(entity, Privilege.DeleteCredentials))
                        {
                            canDelete = false;
                            break;
                        }
                        var cred = Workspace.Proxy.EntityManager.GetEntity<IBOCredential>(entity);
                        if (cred == null || !cred.IsDeletable)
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
        /// Gets a value indicating whether this instance can modify this entity.
        /// </summary>
        public override bool CanModifyEntity
        {
            get
            {
                if (Workspace == null)
                    return false;

                // Modifying is allowed only for a single selected credential, and the privilege is
                // checked on that entity.
                return SelectedEntities.Count == 1 && Workspace.Privileges.HasPrivilege(SelectedEntities[0], Privilege.ModifyCredentials);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can print this entity.
        /// </summary>
        public bool CanPrintCredentialCommand
        {
            get
            {
                // Printing is enabled as soon as any one selected credential has a printable type.
                // Undefined and the PIN-only types never count, and an empty selection gives
                // false.
                if (this.SelectedEntities.Count > 0)
                {
                    foreach (var entityGuid in this.SelectedEntities)
                    {
                        var credential = this.Workspace.Proxy.EntityManager.GetEntity<IBOCredential>(entityGuid);
                        if (credential != null)
                        {
                            if (credential.CredentialType != CredentialType.Undefined &&      //Credential with a Credential Format.  (HID iCLASS)
                                credential.CredentialType != CredentialType.Pin &&           //PIN only credentials.
                                credential.CredentialType != CredentialType.VisitorPin &&    //Visitor PIN credentials.
                                credential.CredentialType != CredentialType.RandomPin)      //Random PIN credentials.
                                return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the entity type.
        /// </summary>
        public override EntityType EntityType
        {
            get { return EntityType.Credential; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has print privilege.
        /// </summary>
        public bool HasPrintPrivilege
        {
            get
            {
                return (bool)GetValue(HasPrintPrivilegeProperty);
            }
            set
            {
                SetValue(HasPrintPrivilegeProperty, value);
            }
        }

        /// <summary>
        /// Gets the unique id field name.
        /// </summary>
        public override string KeyField
        {
            get { return "CredentialGuid"; }
        }

        /// <summary>
        /// Gets or sets the number of requests the system has for credentials.
        /// </summary>
        public int RequestsCount
        {
            get
            {
                return (int)GetValue(RequestsCountProperty);
            }
            set
            {
                SetValue(RequestsCountProperty, value);
            }
        }

        /// <summary>
        /// Gets the search field.
        /// </summary>
        public override string SearchField
        {
            get { return "[CredentialName]"; }
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets a value indicating whether this instance can show credential management panes.
        /// </summary>
        protected bool CanBadgeEnrollmentCommand { get { return true; } }

        /// <summary>
        /// Gets a value indicating whether this instance can show credential request panes.
        /// </summary>
        protected bool CanCardRequestsCommand
        {
            get
            {
                // Card requests need the feature to be available and the user to hold either the
                // add privilege or the privilege to change cardholder association.
                return FeatureAvailabilityManager.Instance.IsAvailable("b0587a28-8377-42c8-ace5-a6a115f55a10") &&
                    (Workspace.Privileges.HasPrivilege(Privilege.AddCredentials) || Workspace.Privileges.HasPrivilege(Privilege.ModifyCredentialAssociationToCardholder));
            }
        }

        /// <summary>
        /// Gets the enum for AccessStatus field.
        /// </summary>
        public override string AccessStatusField => "CredentialAccessStatus";

        #endregion

        #region Protected Methods

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="BaseViewModel"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // DependencyPropertyDescriptor.AddValueChanged keeps a reference to the handler.
                // Unhooking it here stops the service from keeping this presenter alive and from
                // calling it after disposal.
                RemoveBindings();
                if (m_credentialEnrollmentDialog != null)
                {
                    m_credentialEnrollmentDialog.Dispose();
                    m_credentialEnrollmentDialog = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Command Events


        /// <summary>
        /// Handles the Executed event of the ActivatedSelectedCredentialManagement control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnActivateSelectedCredentials(object sender, RoutedEventArgs e)
        {
            // Loads all selected credentials in one batch before the loop looks each one up by
            // guid.
            PrefetchHelper.PrefetchEntitiesStandard(this.Proxy,
                                                    this.SelectedEntities,
                                                    EntityType.Credential,
                                                    ValidFlags.Normal | ValidFlags.NameOnly,
                                                    SortingOption.None);

            foreach (var entity in SelectedEntities)
            {
                IBOCredential cardholder = this.Proxy.EntityManager.GetEntity<IBOCredential>(entity);

                // Credentials that cannot be activated are skipped silently, so a mixed selection
                // changes only the eligible ones.
                if (cardholder != null && cardholder.CanActivate)
                {
                    // Activation stamps the current UTC time. Deactivation below resets the date
                    // to DateTime.MinValue instead.
                    cardholder.ActivationDate = DateTime.UtcNow;
                    cardholder.AccessStatus = AccessStatus.Active;
                }
            }

            // All status changes are committed in one UpdateDS call, then the search is re-run so
            // the grid shows the new statuses.
            this.Proxy.EntityManager.UpdateDS();
            this.RefreshSearch();
        }


        /// <summary>
        /// Handles the Executed event of the DeactivatedSelectedCredentialManagement Command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnDeactivateSelectedCredentials(object sender, RoutedEventArgs e)
        {
            PrefetchHelper.PrefetchEntitiesStandard(this.Proxy,
                                                    this.SelectedEntities,
                                                    EntityType.Credential,
                                                    ValidFlags.Normal | ValidFlags.NameOnly,
                                                    SortingOption.None);

            foreach (var entity in SelectedEntities)
            {
                IBOCredential cardholder = this.Proxy.EntityManager.GetEntity<IBOCredential>(entity);

                if (cardholder != null && cardholder.CanDeactivate)
                {
                    cardholder.ActivationDate = DateTime.MinValue;
                    cardholder.AccessStatus = AccessStatus.Inactive;
                }
            }

            this.Proxy.EntityManager.UpdateDS();

            this.RefreshSearch();
        }

        /// <summary>
        /// Called when [delete entity].
        /// </summary>
        public override void OnDeleteEntity()
        {
            string message = string.Empty;

            // The wording depends on the count. More than one uses a count format, and exactly one
            // shows the credential's name. With an empty selection the message stays empty.
            if (SelectedEntities.Count > 1)
                message = string.Format(TLanguage.GetString(198), SelectedEntities.Count);
            else if (SelectedEntities.Count == 1)
            {
                var entity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(SelectedEntities[0]);
                message = string.Format(TLanguage.GetString(3476), entity.Name);
            }

            if (EmoMessageBox.Show(message, string.Empty, TLanguage.GetString(3479), TLanguage.GetString(18), EmoMessageBoxImage.Question, EmoMessageBoxInput.YesNo, null).Input == EmoMessageBoxInput.Yes)
            {
                foreach (var guid in SelectedEntities)
                {
                    var credential = this.Workspace.Proxy.EntityManager.GetEntity<IBOCredential>(guid);
                    // Only credentials with no master role owner, or with an Alpha external-system
                    // owner, are queued for removal. Other selected credentials stay in place even
                    // after the user confirms.
                    if (credential != null && (credential.Owners.MasterRole == Guid.Empty || credential.Owners.HasOwnerOfType(ExternalSystemType.Alpha)))
                        Workspace.Proxy.EntityManager.RemoveEntity(guid);
                }
                // The update is started asynchronously once the modal wait dialog is open, because
                // ShowDialog blocks this method until OnProxyDeleteCompleted closes it or the user
                // dismisses it.
                m_waitingDlg = new EmoWaitingDlg(TLanguage.GetString(3440));
                Dispatcher.BeginInvoke(new Action(() => this.Workspace.Proxy.EntityManager.BeginUpdateDS(OnProxyDeleteCompleted, null)));
                // Gives the wait dialog the active monitor's window as its owner when there is
                // one, so it stays on top of that window.
                Window window = this.Workspace.ActiveMonitor.Window;
                if (window != null)
                {
                    m_waitingDlg.Owner = window;
                }
                m_waitingDlg.ShowDialog();
            }
        }

        /// <summary>
        /// Called when the management page has completed the deletion.
        /// </summary>
        /// <param name="asyncResult">
        /// The async result.
        /// </param>
        private void OnProxyDeleteCompleted(IAsyncResult asyncResult)
        {
            // EndUpdateDS completes the asynchronous call started in OnDeleteEntity. Its Success
            // decides between committing the grid changes and rolling back.
            if (this.Workspace.Proxy.EntityManager.EndUpdateDS(asyncResult).Success)
            {
                // The search is re-run after removing the rows so the result count matches the
                // store.
                this.RemoveEntities(this.SelectedEntities);

                // Search again to get an updated count.
                this.Search(false);

                // Setting DialogResult closes the modal dialog and lets OnDeleteEntity return. It
                // is set only while the dialog is still waiting.
                if (m_waitingDlg != null && m_waitingDlg.IsWaiting)
                    m_waitingDlg.DialogResult = true;
            }
            else
            {
                // Rollback discards the queued removals. The dialog is left open with IsWaiting
                // false so the user sees the failure and closes it.
                Workspace.Proxy.EntityManager.Rollback();

                if (m_waitingDlg != null)
                    m_waitingDlg.IsWaiting = false;
            }
        }
        /// <summary>
        /// Called when a ModifyEntityCommand is fired.
        /// </summary>
        /// <param name="entity">The guid of the item to modify</param>
        public override void OnModifyEntity(Guid entity)
        {
            // Guid.Empty means no specific entity was given, so the first selected credential is
            // used instead. With nothing selected, nothing is opened.
            if (entity == Guid.Empty && this.SelectedEntities.Count > 0)
            {
                entity = this.SelectedEntities[0];
            }

            if (entity != Guid.Empty)
            {
                List<Guid> cardholderGuids = new List<Guid>();

                //Create a list of all selected credentials' cardholder guids.
                ProxyReportResult proxyResult = this.Report.Result as ProxyReportResult;
                if (proxyResult != null)
                {
                    foreach (DataRow row in proxyResult.Data.AsEnumerable())
                    {
                        if (row.IsNull("CardholderGuid"))
                            continue;
                        Guid cardholderGuid = (Guid)row["CardholderGuid"];
                        cardholderGuids.Add(cardholderGuid);
                    }
                }

                this.GoToCreationView(entity, cardholderGuids);
            }
        }

        #endregion

        #region Print Command Events

        /// <summary>
        /// Called when [print credential command].
        /// </summary>
        public void OnPrintCredentialCommand()
        {
            // The print service is looked up lazily and cached. If the workspace has none,
            // printing does nothing.
            if (m_printService == null)
            {
                m_printService = Workspace.Services.Get<IPrintService>();
            }

            m_printService?.PrintBadge(this.SelectedEntities);
        }

        #endregion Print Command Events    

        #region Credential Enrollment Command Events

        /// <summary>
        /// Called when [badge enrollment command].
        /// </summary>
        private void OnBadgeEnrollmentCommand()
        {
            // At most one enrollment dialog exists at a time. A visible one is left as it is, and
            // a hidden one is disposed and replaced.
            if (m_credentialEnrollmentDialog != null && m_credentialEnrollmentDialog.IsVisible)
            {
                return;
            }

            if (m_credentialEnrollmentDialog != null)
            {
                m_credentialEnrollmentDialog.Dispose();
            }

            m_credentialEnrollmentDialog = new CredentialEnrollmentDlg();
            m_credentialEnrollmentDialog.Initialize(this.Workspace);
            m_credentialEnrollmentDialog.Show();
        }

        #endregion

        #region Card Request Command Events

        /// <summary>
        /// Called when [card requests command].
        /// </summary>
        private void OnCardRequestsCommand()
        {
            // The card requests dialog is modal and is disposed as soon as it closes.
            using (var requestsDlg = new CardRequestsDlg())
            {
                requestsDlg.Initialize(this.Workspace);
                requestsDlg.ShowDialog();
            }
        }

        #endregion

        #region Credential Management Service

        /// <summary>
        /// Called when the [credential management service requests count changed].
        /// </summary>
        private void OnCredentialManagementServiceRequestsCountChanged(object sender, EventArgs e)
        {
            // Also guards against a change notification arriving when no service was resolved.
            if (m_credentialManagementService != null)
            {
                this.RequestsCount = m_credentialManagementService.CredentialRequestsCount;
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Called when the report is querying.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="EventArgs"/> instance containing the event data.
        /// </param>
        protected override void OnReportQuerying(object sender, EventArgs e)
        {
            if (Report != null)
            {
                CredentialPageQuery query = Report.ReportQuery as CredentialPageQuery;
                if (query != null)
                {
                    // Results are capped at the page's current maximum before the query runs.
                    query.MaxResultsCount = CurrentMaximumResultCount;

                    if (query.AccessStatus == null || query.AccessStatus.Count == 0)
                    {
                        // When the query sets no status filter, it defaults to the page's visible
                        // statuses. The query then holds the same shared static list.
                        query.AccessStatus = s_visibleStatus;
                    }

                    // Search text takes precedence. The entity guid filter applies only when no
                    // text was typed, so the two are never combined.
                    if (!String.IsNullOrEmpty(this.SearchText))
                    {
                        query.Name = this.SearchText;
                        query.NameSearchMode = StringSearchMode.Contains;
                    }
                    else if (this.EntityGuidFilter != Guid.Empty)
                    {
                        query.EntityGuids = new List<Guid> { this.EntityGuidFilter };
                    }
                }
            }
        }

        /// <summary>
        /// Called when AddMenuItemsToExistingContextMenu context menu is created.
        /// </summary>
        /// <param name="existingContextMenu">The existing context menu.</param>
        /// <returns></returns>
        public override bool AddMenuItemsToExistingContextMenu(ContextMenu existingContextMenu)
        {
            base.AddMenuItemsToExistingContextMenu(existingContextMenu);
            // The base items are added first, so the activate and deactivate items inserted at
            // index 0 end up above them. An empty selection adds nothing here.
            if (existingContextMenu != null && SelectedEntities.Any())
            {
                // Loads the selected credentials with supplemental data and sub-entities before
                // CanActivate and CanDeactivate are read.
                PrefetchHelper.PrefetchEntitiesStandard(Proxy,
                                                        this.SelectedEntities,
                                                        EntityType.Credential,
                                                        ValidFlags.Normal | ValidFlags.NameOnly | ValidFlags.Supplemental | ValidFlags.MapSubEntities,
                                                        SortingOption.None);

                bool canActivate;
                bool canDeactivate;
                CanShowActivateDeactivateMenuItem(out canActivate, out canDeactivate);

                // Each item appears if at least one selected credential supports that action. Both
                // can appear together for a mixed selection.
                if (canActivate | canDeactivate)
                {
                    CreateAndAddContextMenuItems(existingContextMenu, canActivate, canDeactivate);
                }
            }

            // The menu is reported as usable only when it ended up with at least one item.
            return existingContextMenu != null && existingContextMenu.Items.Count > 0;
        }

        /// <summary>
        /// Initializes this page.
        /// </summary>
        public override void Initialize(IWorkspace workspace)
        {
            // The base initialization must run first, because it sets Workspace, which the
            // commands, bindings and privilege check all use.
            base.Initialize(workspace);

            InitializeCommands();
            AddBindings();
            // The print privilege is read once at initialization and is not refreshed afterwards.
            HasPrintPrivilege = Workspace.Privileges.HasPrivilege(Privilege.PrintBadges);
        }

        /// <summary>
        /// Inserts the entities into the report.
        /// </summary>
        /// <param name="entityGuids">The entity guids.</param>
        protected override void InsertEntities(List<Guid> entityGuids)
        {
            PrefetchHelper.PrefetchEntitiesStandard(this.Proxy,
                                                    entityGuids,
                                                    EntityType.Credential,
                                                    ValidFlags.Normal | ValidFlags.NameOnly | ValidFlags.MapSubEntities | ValidFlags.Supplemental,
                                                    SortingOption.None);

            List<Guid> visibleEntities = new List<Guid>();
            foreach (Guid guid in entityGuids)
            {
                IBOCredential entity = Proxy.EntityManager.GetEntity<IBOCredential>(guid);
                // Inserted rows get the same status filter as searches, so newly created
                // credentials outside the visible statuses do not appear. Guids that do not
                // resolve are dropped.
                if (entity != null && s_visibleStatus.Contains(entity.AccessStatus))
                {
                    visibleEntities.Add(guid);
                }
            }

            base.InsertEntities(visibleEntities);
        }

        #endregion

        #region  Private Methods for ContextMenus

        /// <summary>
        /// Shows the activate deactivate menu item.
        /// </summary>
        /// <param name="canActivate">if set to <c>true</c> [can activate].</param>
        /// <param name="canDeactivate">if set to <c>true</c> [can deactivate].</param>
        private void CanShowActivateDeactivateMenuItem(out bool canActivate, out bool canDeactivate)
        {
            canActivate = false;
            canDeactivate = false;
            // Each flag becomes true if any selected credential allows that action, so a single
            // eligible credential is enough.
            foreach (Guid guid in SelectedEntities)
            {
                var credential = Proxy.EntityManager.GetEntity<IBOCredential>(guid);
                if (credential != null)
                {
                    if (credential.CanActivate)
                    {
                        canActivate = true;
                    }
                    if (credential.CanDeactivate)
                    {
                        canDeactivate = true;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the and add context menu items.
        /// </summary>
        /// <param name="existingContextMenu">The existing context menu.</param>
        /// <param name="canActivate">if set to <c>true</c> [can activate].</param>
        /// <param name="canDeactivate">if set to <c>true</c> [can deactivate].</param>
        private void CreateAndAddContextMenuItems(ContextMenu existingContextMenu, bool canActivate, bool canDeactivate)
        {
            // Index tracks where the next item goes, so the order is activate, then deactivate, at
            // the top of the menu.
            int index = 0;
            if (canActivate)
            {
                MenuItem itemActivate = new MenuItem()
                {
                    Header = TLanguage.GetString(8561)
                };
                itemActivate.Click += OnActivateSelectedCredentials;
                existingContextMenu.Items.Insert(index, itemActivate);
                index++;
            }
            if (canDeactivate)
            {
                MenuItem itemDeactivate = new MenuItem()
                {
                    Header = TLanguage.GetString(9292)
                };
                itemDeactivate.Click += OnDeactivateSelectedCredentials;
                existingContextMenu.Items.Insert(index, itemDeactivate);
                index++;
            }

            // A separator is added only when base items follow the new ones. This avoids a
            // separator at the bottom of the menu.
            if (existingContextMenu.Items.Count > index)
            {
                existingContextMenu.Items.Insert(index, new Separator());
            }
        }

        #endregion

        #region  Private Methods for DependencyProperty

        /// <summary>
        /// Adds the binding between the view model and UserInterfaceService.
        /// </summary>
        private void AddBindings()
        {
            // We get the service to add the binding to the View Model
            if (m_credentialManagementService == null)
            {
                m_credentialManagementService = Workspace.Services.Get<ICredentialManagementService>();
            }

            // Keep syncronized the count with the View Model
            if (m_credentialManagementService != null)
            {
                // The descriptor is registered for the concrete CredentialManagementService type,
                // so change notifications come only when the resolved service is that type.
                DependencyPropertyDescriptor propertyDescriptor = DependencyPropertyDescriptor.FromProperty(CredentialManagementService.CredentialRequestsCountPropertyKey.DependencyProperty, typeof(CredentialManagementService));
                if (propertyDescriptor != null)
                {
                    // The current count is copied before subscribing, so the page starts correct
                    // and only changes after that arrive through the handler.
                    this.RequestsCount = m_credentialManagementService.CredentialRequestsCount;
                    propertyDescriptor.AddValueChanged(m_credentialManagementService, OnCredentialManagementServiceRequestsCountChanged);
                }
            }
        }

        #endregion

        #region Private Methods for Commands

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        private void InitializeCommands()
        {
            // Initialize Credential commands.
            RegisterCommand(BadgeEnrollmentCommand,
                param => { return CanBadgeEnrollmentCommand; },
                param => { OnBadgeEnrollmentCommand(); });

            // Availability is re-evaluated through CanCardRequestsCommand each time the command's
            // state is queried.
            RegisterCommand(CardRequestsCommand,
                param => { return CanCardRequestsCommand; },
                param => { OnCardRequestsCommand(); });

            // Initialize Print commands.
            RegisterCommand(PrintCredentialCommand,
                param => { return CanPrintCredentialCommand; },
                param => { OnPrintCredentialCommand(); });
        }

        /// <summary>
        /// Removes the bindings.
        /// </summary>
        private void RemoveBindings()
        {
            if (m_credentialManagementService != null)
            {
                // Uses the same property and type as AddBindings, so RemoveValueChanged matches
                // the handler that was registered there.
                DependencyPropertyDescriptor propertyDescriptor = DependencyPropertyDescriptor.FromProperty(CredentialManagementService.CredentialRequestsCountPropertyKey.DependencyProperty, typeof(CredentialManagementService));
                if (propertyDescriptor != null)
                {
                    propertyDescriptor.RemoveValueChanged(m_credentialManagementService, OnCredentialManagementServiceRequestsCountChanged);
                }
            }
        }

        #endregion
    }
}
