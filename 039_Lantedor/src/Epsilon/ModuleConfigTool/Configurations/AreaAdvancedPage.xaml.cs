using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.DataSet.Entities;
using Lantedor.Synergis.Common.DataStore;
using Lantedor.Synergis.Common.DataStore.CustomFields;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Utilities;
using Lantedor.Synergis.Windows.Utilities.Extensions;
using Lantedor.Windows.Controls;

namespace Lantedor.Epsilon.ModuleConfigTool.Configurations
{
    /// <summary>
    /// Interaction logic for AreaAdvancedPage.xaml
    /// </summary>
    public partial class AreaAdvancedPage : ConfigurationSubPageView<AreaAdvancedPagePresenter>
    {
        /// <summary>
        /// Gets or sets the access manager unique identifier.
        /// </summary>
        /// <value>The access manager unique identifier.</value>
        private Guid AccessManagerId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the interlock browser data is refreshed.
        /// </summary>
        bool m_isInterlockRefreshed;

        #region Constructor

        /// Initializes a new instance of the <see cref="T:AreaAdvancedPage"/> class.
        ///
        /// <exception cref="Exception">A delegate callback throws an exception.</exception>
        public AreaAdvancedPage()
        {
            InitializeComponent();

            m_radAntipassbackSoftMode.GroupName = Guid.NewGuid().ToString();
            m_radAntipassbackHardMode.GroupName = Guid.NewGuid().ToString();
            m_radPriorityLockdown.GroupName = Guid.NewGuid().ToString();
            m_radPriorityLockdown.GroupName = Guid.NewGuid().ToString();
        }

        #endregion Constructor

        #region Overrides Methods

        /// <summary>
        /// Releases the interlock combo entity browsers.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_interlockOverrideComboEntityBrowser != null)
                {
                    // The query handler is detached before disposing. Setting the field to null
                    // afterwards makes a second Dispose call skip this block.
                    UnsubscribeInterlockOverrideComboEntityBrowser();
                    m_interlockOverrideComboEntityBrowser.Dispose();
                    m_interlockOverrideComboEntityBrowser = null;
                }

                if (m_interlockLockdownComboEntityBrowser != null)
                {
                    // The query handler is detached before disposing. Setting the field to null
                    // afterwards makes a second Dispose call skip this block.
                    UnsubscribeInterlockLockdownComboEntityBrowser();
                    m_interlockLockdownComboEntityBrowser.Dispose();
                    m_interlockLockdownComboEntityBrowser = null;
                }
            }

            base.Dispose(disposing);
        }

        /// Initialize the user interface controls usually after subsrcibing to the presenter events.
        ///
        /// <exception cref="Exception">A delegate callback throws an exception.</exception>
        protected override void Initialize()
        {
            base.Initialize();

            // This must run before the interlock browsers are set up, because ExpandSelectedEntity
            // reads AccessManagerId.
            InitializeAccessManagerId();

            // initialize
            InitializeInterlockOverrideComboEntityBrowser();
            InitializeInterlockLockdownComboEntityBrowser();
            InitializeScheduleCombo();
        }

        /// <summary>
        /// Initializes the schedule combo.
        /// </summary>
        private void InitializeScheduleCombo()
        {
            m_cbEnforceSchedule.Initialize(Workspace);
            m_cbSchedule.Initialize(Workspace);

            m_cbEnforceSchedule.ClearFilter();
            m_cbSchedule.ClearFilter();

            m_cbEnforceSchedule.EntityTypes.Clear();
            m_cbSchedule.EntityTypes.Clear();

            // The byte array limits the listed schedules to the Basic subtype.
            m_cbEnforceSchedule.EntityTypes.Add(EntityType.Schedule, new byte[] { (byte)ScheduleType.Basic });
            m_cbSchedule.EntityTypes.Add(EntityType.Schedule, new byte[] { (byte)ScheduleType.Basic });

            m_cbEnforceSchedule.SelectableEntityTypes.Clear();
            m_cbSchedule.SelectableEntityTypes.Clear();

            m_cbEnforceSchedule.SelectableEntityTypes.Add(EntityType.Schedule);
            m_cbSchedule.SelectableEntityTypes.Add(EntityType.Schedule);

            m_cbEnforceSchedule.AutoDetermineMode();
            m_cbSchedule.AutoDetermineMode();

            m_cbEnforceSchedule.AllowSynchronizedEntities = true;
            m_cbSchedule.AllowSynchronizedEntities = true;

            // Refresh runs after the filters and types are set, so the first query uses them.
            m_cbEnforceSchedule.Refresh();
            m_cbSchedule.Refresh();

            // Both schedule pickers start on the Always schedule until the presenter sets another
            // value.
            m_cbEnforceSchedule.SelectEntity(Guids.AlwaysSchedule);
            m_cbSchedule.SelectEntity(Guids.AlwaysSchedule);
        }

        /// <summary>
        /// Initializes the interlock lockdown combo entity browser.
        /// </summary>
        private void InitializeInterlockLockdownComboEntityBrowser()
        {
            m_interlockLockdownComboEntityBrowser.Initialize(Workspace);
            m_interlockLockdownComboEntityBrowser.SelectableEntityTypes.Clear();
            m_interlockLockdownComboEntityBrowser.EntityTypes.Add(EntityType.Function);
            m_interlockLockdownComboEntityBrowser.EntityTypes.Add(EntityType.UserGroup);
            // The byte array narrows security desks to the AccessControl subtype. Only security
            // desks can be selected, and the other types appear only for browsing.
            m_interlockLockdownComboEntityBrowser.EntityTypes.Add(EntityType.SecurityDesk, new byte[] { (byte)SecurityDeskType.AccessControl });

            m_interlockLockdownComboEntityBrowser.SelectableEntityTypes.Add(EntityType.SecurityDesk);

            var provider = m_interlockLockdownComboEntityBrowser.Provider;

            // The AccessManager role is added only once, so running initialization again does not
            // duplicate it. When the provider is null, this step is skipped.
            if (provider != null && !provider.RoleTypes.Contains(RoleGuids.AccessManager))
            {
                provider.RoleTypes.Add(RoleGuids.AccessManager);
            }

            // The handler is attached after the provider is configured, and the tree is then
            // expanded to the access manager if one was found.
            SubscribeInterlockLockdownComboEntityBrowser();
            ExpandSelectedEntity(m_interlockLockdownComboEntityBrowser);
        }

        /// <summary>
        /// Initializes the interlock override combo entity browser.
        /// </summary>
        private void InitializeInterlockOverrideComboEntityBrowser()
        {
            m_interlockOverrideComboEntityBrowser.Initialize(Workspace);
            m_interlockOverrideComboEntityBrowser.SelectableEntityTypes.Clear();
            m_interlockOverrideComboEntityBrowser.EntityTypes.Add(EntityType.Function);
            m_interlockOverrideComboEntityBrowser.EntityTypes.Add(EntityType.UserGroup);
            m_interlockOverrideComboEntityBrowser.EntityTypes.Add(EntityType.SecurityDesk, new byte[] { (byte)SecurityDeskType.AccessControl });

            m_interlockOverrideComboEntityBrowser.SelectableEntityTypes.Add(EntityType.SecurityDesk);

            var provider = m_interlockOverrideComboEntityBrowser.Provider;

            // The AccessManager role is added only once, so running initialization again does not
            // duplicate it. When the provider is null, this step is skipped.
            if (provider != null && !provider.RoleTypes.Contains(RoleGuids.AccessManager))
            {
                provider.RoleTypes.Add(RoleGuids.AccessManager);
            }

            SubscribeInterlockOverrideComboEntityBrowser();
            ExpandSelectedEntity(m_interlockOverrideComboEntityBrowser);
        }

        /// <summary>
        /// Expand selected entity.
        /// </summary>
        /// <param name="comboEntityBrowser">The combo entity browser.</param>
        private void ExpandSelectedEntity(ComboEntityBrowser comboEntityBrowser)
        {
            // Expansion happens only for a single matching tree item. No item or several items
            // leave the browser collapsed.
            if (AccessManagerId != Guid.Empty)
            {
                var accessManagerIdentity = comboEntityBrowser.GetItem(AccessManagerId);

                if (accessManagerIdentity != null && accessManagerIdentity.Count == 1)
                {
                    accessManagerIdentity[0].BeginExpand();
                }
            }
        }

        /// <summary>
        /// Initializes the access manager unique identifier.
        /// </summary>
        private void InitializeAccessManagerId()
        {
            var accessManagerId = Guid.Empty;
            var externalSystemPageQuery = new ExternalSystemPageQuery();
            externalSystemPageQuery.ExternalSystemTypes = new List<ExternalSystemType>() { ExternalSystemType.AccessManager };
            var results = new List<Guid>();
            SystemError error = null;
            int pageToken = 0;

            // The id is kept only when the query succeeds and finds exactly one access manager. No
            // match, several matches or a failed query all leave Guid.Empty, which turns off
            // auto-expansion. The page token is not used.
            if (Proxy.EntityManager.EntityQuery(externalSystemPageQuery, out results, out error, out pageToken) && results.Count == 1)
            {
                accessManagerId = results[0];
            }

            AccessManagerId = accessManagerId;
        }

        /// <summary>
        /// Subscribes the presenter.
        /// </summary>
        ///
        /// <exception cref="Exception">A delegate callback throws an exception.</exception>
        protected override void SubscribePresenter()
        {
            base.SubscribePresenter();

            if (Presenter != null)
            {
                // Interlock updated event.
                Presenter.InterlockUpdated += OnPresenterInterlockUpdated;
            }
        }

        /// <summary>
        /// Unsubscribes the presenter.
        /// </summary>
        ///
        /// <exception cref="Exception">A delegate callback throws an exception.</exception>
        protected override void UnsubscribePresenter()
        {
            base.UnsubscribePresenter();

            if (Presenter != null)
            {
                // Interlock updated event.
                Presenter.InterlockUpdated -= OnPresenterInterlockUpdated;
            }
        }

        /// <summary>
        /// Subscribe for the InterlockLockdownComboEntityBrowser combo
        /// </summary>
        private void SubscribeInterlockLockdownComboEntityBrowser()
        {
            if (m_interlockLockdownComboEntityBrowser != null)
            {
                m_interlockLockdownComboEntityBrowser.BeforeQueryLaunched += OnInterlockLockdownComboEntityBrowserBeforeQueryLaunched;
            }
        }

        /// <summary>
        /// Subscribe for the InterlockOverrideComboEntityBrowser combo
        /// </summary>
        private void SubscribeInterlockOverrideComboEntityBrowser()
        {
            if (m_interlockOverrideComboEntityBrowser != null)
            {
                m_interlockOverrideComboEntityBrowser.BeforeQueryLaunched += OnInterlockOverrideComboEntityBrowserBeforeQueryLaunched;
            }
        }

        /// <summary>
        /// Unsubscribe for the InterlockLockdownComboEntityBrowser combo
        /// </summary>
        private void UnsubscribeInterlockLockdownComboEntityBrowser()
        {
            if (m_interlockLockdownComboEntityBrowser != null)
            {
                m_interlockLockdownComboEntityBrowser.BeforeQueryLaunched -= OnInterlockLockdownComboEntityBrowserBeforeQueryLaunched;
            }
        }

        /// <summary>
        /// Unsubscribe for the InterlockOverrideComboEntityBrowser combo
        /// </summary>
        private void UnsubscribeInterlockOverrideComboEntityBrowser()
        {
            if (m_interlockOverrideComboEntityBrowser != null)
            {
                m_interlockOverrideComboEntityBrowser.BeforeQueryLaunched -= OnInterlockOverrideComboEntityBrowserBeforeQueryLaunched;
            }
        }

        /// <summary>
        /// Called when InterlockLockdownComboEntityBrowser combobox is about to launch.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="e">The event object container.</param>
        private void OnInterlockLockdownComboEntityBrowserBeforeQueryLaunched(object source, BeforeQueryLaunchedEventArgs e)
        {
            // Only device queries are narrowed, to doors. Other queries, such as those for
            // functions or user groups, pass through unchanged.
            var devicePageQuery = e.Query as DevicePageQuery;

            // Validate input.
            if (devicePageQuery == null)
            {
                return;
            }

            devicePageQuery.DeviceType.Clear();
            devicePageQuery.DeviceType.Add(DeviceType.Door);

            // exclude the priority override selection
            if (Presenter.InterlockBehavior != null && Presenter.PriorityOverrideGuid != Guid.Empty)
            {
                devicePageQuery.ExcludedGuids.Add(Presenter.PriorityOverrideGuid);
            }
        }

        /// <summary>
        /// Called when InterlockOverrideComboEntityBrowser combobox is about to launch.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="e">The event object container.</param>
        private void OnInterlockOverrideComboEntityBrowserBeforeQueryLaunched(object source, BeforeQueryLaunchedEventArgs e)
        {
            var devicePageQuery = e.Query as DevicePageQuery;

            // Validate input.
            if (devicePageQuery == null)
            {
                return;
            }

            devicePageQuery.DeviceType.Clear();
            devicePageQuery.DeviceType.Add(DeviceType.Door);

            // exclude the priority lockdown selection
            if (Presenter.InterlockBehavior != null && Presenter.PriorityLockdownGuid != Guid.Empty)
            {
                devicePageQuery.ExcludedGuids.Add(Presenter.PriorityLockdownGuid);
            }
        }

        /// <summary>
        /// Raised when clicked on button to inherit visitor escort rules.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="RoutedEventArgs"/> that contains information about the event.</param>
        /// <exception cref="System.Exception">A delegate callback throws an exception.</exception>
        private void OnButtonInheritVisitorEscortRuleClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Presenter.EnforceVisitorEscortRuleCurrentValue != null)
            {
                // Inheriting copies the parent's current value into the rule and treats a null
                // current value as false. The inherit flag is set afterwards.
                Presenter.EnforceVisitorEscortRule = (bool)Presenter.EnforceVisitorEscortRuleCurrentValue;
            }
            else
            {
                Presenter.EnforceVisitorEscortRule = false;
            }

            Presenter.InheritEnforceVisitorRuleFromParent = true;
        }

        /// <summary>
        /// Can execute event for add command binding.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="CanExecuteRoutedEventArgs"/> that contains the event data.</param>
        /// <exception cref="Exception">A delegate callback throws an exception.</exception>
        private void OnCommandAddCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (Presenter != null)
            {
                var area = Presenter.Area;

                var isReadyOnlyOrNotRunning = true;

                if (area != null)
                {
                    // Editing is blocked only when the area is shared, not running and imported
                    // from an external system. For example, a shared, stopped area that is not
                    // imported stays editable. A null area stays blocked.
                    isReadyOnlyOrNotRunning = area.Shared && !area.Running;
                    isReadyOnlyOrNotRunning &= area.IsImportedFromExternalSystem;
                }

                // When Presenter is null, CanExecute keeps its default of false but the event is
                // still marked handled.
                e.CanExecute = !isReadyOnlyOrNotRunning;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Executed event for add command binding.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="ExecutedRoutedEventArgs"/> that contains the event data.</param>
        /// <exception cref="Exception">A delegate callback throws an exception.</exception>
        private void OnCommandAddExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            using (var browser = new EntityBrowserDlg())
            {
                var area = Presenter.Area;
                if (area != null && area.Shared)
                {
                    // Filter the shared areas according to the associated partition
                    browser.BeforeQueryLaunched += (queryLaunchedSender, queryLaunchedArgs) =>
                    {
                        var entityPageQuery = queryLaunchedArgs.Query as EntityPageQuery;

                        if (entityPageQuery != null)
                        {
                            // Force the filtering on active partition
                            entityPageQuery.State.StateMustBeOn(States.ActiveCustom1); // Meaning Partition Child Sharable
                        }
                    };
                }

                // Initialize runs after the query handler is attached, so the handler is in place
                // before any query.
                browser.Initialize(Workspace);
                browser.AllowSynchronizedEntities = true;
                var types = new List<EntityType>(Presenter.AttachedEntityTypes);
                browser.EntityTypes.AddRange(types);

                foreach (var entityType in types)
                {
                    browser.SelectableEntityTypes.Add(entityType);
                }

                // The browser hides entities that are already supervisors or bypass entries, the
                // all-cardholders entity and the area itself. This keeps an entity out of both
                // lists and stops the area from being attached to itself.
                var excludedGuids = new List<Guid>(Presenter.SupervisorsAttachedEntities);

                excludedGuids.AddRange(Presenter.BypassAttachedEntities);
                excludedGuids.Add(Guids.AllCardholders);
                excludedGuids.Add(Presenter.EntityGuid);

                browser.ExcludedEntities.AddRange(excludedGuids);

                var result = browser.ShowDialog();

                // Cancelling, closing the dialog or confirming with no selection changes nothing.
                if (result.HasValue && result.Value)
                {
                    if (browser.SelectedEntities.Count > 0)
                    {
                        // The command parameter tells which toolbar sent the command. Any
                        // parameter other than the supervisors toolbar, including null, adds to
                        // the bypass list.
                        if (e.Parameter == m_listSupervisors)
                        {
                            Presenter.InsertAttachedSupervisorEntities(browser.SelectedEntities);
                        }
                        else
                        {
                            Presenter.InsertAttachedBypassEntities(browser.SelectedEntities);
                        }
                    }
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Can execute event for supervisors delete command binding.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="CanExecuteRoutedEventArgs"/> that contains the event data.</param>
        /// <exception cref="Exception">A delegate callback throws an exception.</exception>
        private void OnCommandDeleteSupervisorCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (Presenter != null)
            {
                var area = Presenter.Area;
                bool isReadyOnlyOrNotRunning = true;

                if (area != null)
                {
                    isReadyOnlyOrNotRunning = area.Shared && !area.Running;
                    isReadyOnlyOrNotRunning &= area.IsImportedFromExternalSystem;
                }

                // The privilege is checked on every CanExecute query. Because "&" does not
                // short-circuit, this check also runs when the area is blocked.
                var ab = Proxy.SecurityManager.IsPrivilegeGranted((Guid)Privilege.ModifyAreas, Proxy.CurrentUserGuid, Presenter.EntityGuid);
                // Delete needs an editable area, the ModifyAreas privilege on this area and at
                // least one selected supervisor.
                e.CanExecute = !isReadyOnlyOrNotRunning & ab && m_listSupervisorsEntities.SelectedItems != null && m_listSupervisorsEntities.SelectedItems.Count > 0;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Executed event for supervisors delete command binding.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="ExecutedRoutedEventArgs"/> that contains the event data.</param>
        /// <exception cref="Exception">A delegate callback throws an exception.</exception>
        private void OnCommandDeleteSupervisorExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // This relies on CanExecute having ensured that SelectedItems is non-null and not
            // empty.
            var selectedItems = m_listSupervisorsEntities.SelectedItems.Cast<EntityItem>();
            Presenter.RemoveAttachedSupervisorEntities(selectedItems);
            e.Handled = true;
        }

        /// <summary>
        /// Can execute event for bypass delete command binding.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="CanExecuteRoutedEventArgs"/> that contains the event data.</param>
        /// <exception cref="Exception">A delegate callback throws an exception.</exception>
        private void OnCommandDeleteByPassCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (Presenter != null)
            {
                var area = Presenter.Area;
                bool isReadyOnlyOrNotRunning = true;

                if (area != null)
                {
                    isReadyOnlyOrNotRunning = area.Shared && !area.Running;
                    isReadyOnlyOrNotRunning &= area.IsImportedFromExternalSystem;
                }

                var ab = Proxy.SecurityManager.IsPrivilegeGranted((Guid)Privilege.ModifyAreas, Proxy.CurrentUserGuid, Presenter.EntityGuid);
                // Delete needs an editable area, the ModifyAreas privilege on this area and at
                // least one selected bypass entry.
                e.CanExecute = !isReadyOnlyOrNotRunning & ab && m_listBypassEntities.SelectedItems != null && m_listBypassEntities.SelectedItems.Count > 0;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Executed event for bypass delete command binding.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="ExecutedRoutedEventArgs"/> that contains the event data.</param>
        /// <exception cref="Exception">A delegate callback throws an exception.</exception>
        private void OnCommandDeleteByPassExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // This relies on CanExecute having ensured that SelectedItems is non-null and not
            // empty.
            var selectedItems = m_listBypassEntities.SelectedItems.Cast<EntityItem>();
            Presenter.RemoveAttachedBypassEntities(selectedItems);
            e.Handled = true;
        }

        /// <summary>
        /// Handles the Updated on the Presenter.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        ///
        /// <exception cref="T:System.Exception">
        /// A delegate callback throws an exception.
        /// </exception>
        private void OnPresenterInterlockUpdated(object sender, EventArgs e)
        {
            // Only the first InterlockUpdated reloads both interlock browsers, so their queries
            // run again with the presenter's override and lockdown choices excluded. Later updates
            // do not refresh them again, because the flag is never reset.
            if (!m_isInterlockRefreshed)
            {
                m_interlockLockdownComboEntityBrowser.Refresh();
                m_interlockOverrideComboEntityBrowser.Refresh();

                m_isInterlockRefreshed = true;
            }
        }

        #endregion Methods
    }
}
