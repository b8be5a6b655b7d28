/*
 * Builds the access-rights tab of the cardholder editor: a browser lists the access rules that
 * apply to the cardholder, and selecting one shows its schedule and the areas or doors it covers.
 * Initialize must run first, because it stores the workspace and presenter that every handler
 * uses, primes the browser and hooks the presenter and browser events. Adding and removing rules
 * only edits the presenter's DirectlyRelatedAccessRules collection, and each edit rebuilds the
 * browser list through UpdateBrowser. A selection change resets the detail area, then fills
 * AccessRuleDefinitions, the schedule control and RelatedEntities from the chosen rule.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Diagnostics;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Directory.Proxy.Helpers;
using System.Windows.Controls;


namespace Lantedor.Epsilon.ModuleAccessControl.Controls.CardholderCreator.AccessRights
{
    public partial class AccessRightsTab : UserControl
    {
        /// <summary>
        /// Bound by the view to list the schedule definitions of the selected rule; it has no
        /// default value, so the constructor assigns it.
        /// </summary>
        public static readonly DependencyProperty AccessRuleDefinitionsProperty = DependencyProperty.Register(nameof(AccessRuleDefinitions), typeof(ObservableCollection<AccessRightItem>), typeof(AccessRightsTab));
        /// <summary>
        /// Both privilege flags start false and are set from the workspace by UpdatePrivileges.
        /// </summary>
        public static readonly DependencyProperty CanModifyAccessRulesProperty = DependencyProperty.Register(nameof(CanModifyAccessRules), typeof(bool), typeof(AccessRightsTab), new UIPropertyMetadata(false));
        public static readonly DependencyProperty CanViewAccessRuleProperty = DependencyProperty.Register(nameof(CanViewAccessRules), typeof(bool), typeof(AccessRightsTab), new UIPropertyMetadata(false));
        /// <summary>
        /// True only while the selected rule is one the cardholder holds directly; reset to false
        /// by ResetControls on every selection.
        /// </summary>
        public static readonly DependencyProperty IsCardholderDirectlyAssociatedToRuleProperty = DependencyProperty.Register(nameof(IsCardholderDirectlyAssociatedToRule), typeof(bool), typeof(AccessRightsTab), new UIPropertyMetadata(false));
        public static readonly DependencyProperty PresenterProperty = DependencyProperty.Register(nameof(Presenter), typeof(CardholderCreatorPresenter), typeof(AccessRightsTab));

        /// <summary>
        /// Only cleared and refilled in place, never replaced, so anything bound to RelatedEntities
        /// keeps receiving change notifications.
        /// </summary>
        private readonly ObservableCollection<Guid> m_relatedEntities = new ObservableCollection<Guid>();

        /// <summary>
        /// AccessRuleDefinitions
        /// </summary>
        public ObservableCollection<AccessRightItem> AccessRuleDefinitions
        {
            get
            {
                return (ObservableCollection<AccessRightItem>)GetValue(AccessRuleDefinitionsProperty);
            }
            set
            {
                SetValue(AccessRuleDefinitionsProperty, value);
            }
        }

        /// <summary>
        /// CanModifyAccessRules
        /// </summary>
        public bool CanModifyAccessRules
        {
            get
            {
                return (bool)GetValue(CanModifyAccessRulesProperty);
            }
            set
            {
                SetValue(CanModifyAccessRulesProperty, value);
            }
        }

        /// <summary>
        /// CanViewAccessRules
        /// </summary>
        public bool CanViewAccessRules
        {
            get
            {
                return (bool)GetValue(CanViewAccessRuleProperty);
            }
            set
            {
                SetValue(CanViewAccessRuleProperty, value);
            }
        }

        /// <summary>
        /// IsCardholderDirectlyAssociatedToRule
        /// </summary>
        public bool IsCardholderDirectlyAssociatedToRule
        {
            get
            {
                return (bool)GetValue(IsCardholderDirectlyAssociatedToRuleProperty);
            }
            set
            {
                SetValue(IsCardholderDirectlyAssociatedToRuleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the presenter.
        /// </summary>
        /// <value>
        /// The presenter.
        /// </value>
        public CardholderCreatorPresenter Presenter
        {
            get
            {
                return (CardholderCreatorPresenter)GetValue(PresenterProperty);
            }
            set
            {
                SetValue(PresenterProperty, value);
            }
        }

        /// <summary>
        /// Gets the related entities.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "To allow the data binding")]
        public ObservableCollection<Guid> RelatedEntities => m_relatedEntities;

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        /// <value>
        /// The workspace.
        /// </value>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessRightsTab"/> class.
        /// </summary>
        public AccessRightsTab()
        {
            InitializeComponent();

            // Set per instance here, so each tab has its own collection rather than a default
            // shared through the property metadata.
            AccessRuleDefinitions = new ObservableCollection<AccessRightItem>();
            // Paired with RemoveInstance in the finalizer, so the profiler tracks each tab from
            // construction until collection.
            MemoryProfiler.AddInstance(this);
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            // Always passes true, so managed parts are released; no code here suppresses
            // finalization.
            Dispose(disposing: true);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are detached before the browser is disposed and nulled; once m_browser
                // is null, UnsubscribeBrowserEvents would skip it and leave the handler attached.
                UnsubscribePresenterEvents();
                UnsubscribeBrowserEvents();

                // The null checks and the nulling make a second Dispose call a no-op for these
                // controls.
                if (m_browser != null)
                {
                    m_browser.Dispose();
                    m_browser = null;
                }

                if (m_entityItemItemsControl != null)
                {
                    m_entityItemItemsControl.Dispose();
                    m_entityItemItemsControl = null;
                }
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="AccessRightsTab"/> class.
        /// </summary>
        ~AccessRightsTab()
        {
            // Runs only at garbage collection and touches nothing but the profiler registration.
            MemoryProfiler.RemoveInstance(this);
        }

        private void OnButtonAddClick(object sender, RoutedEventArgs e)
        {
            // The dialog is disposed when the block ends, whether or not the user confirmed.
            using (var entityBrowserDlg = new EntityBrowserDlg())
            {
                entityBrowserDlg.Initialize(Workspace);
                entityBrowserDlg.ActionText = TLanguage.GetString(15);
                // Restricts the dialog to access rules.
                entityBrowserDlg.EntityTypes.Add(EntityType.AccessRule, Array.Empty<byte>());

                // Copied with ToList so that adding exclusions below does not change the
                // presenter's collection.
                var currentItems = Presenter.DirectlyRelatedAccessRules.ToList();

                //Prevent the addition of Inherited access rules.
                foreach (var relatedRule in Presenter.GetInheritedRules())
                {
                    if (!currentItems.Contains(relatedRule))
                    {
                        currentItems.Add(relatedRule);
                    }
                }

                // The all-open and lockdown rules are always excluded as well; the Contains checks
                // keep each Guid in the list only once.
                if (!currentItems.Contains(Guids.AllOpenRule)) { currentItems.Add(Guids.AllOpenRule); }
                if (!currentItems.Contains(Guids.LockdownRule)) { currentItems.Add(Guids.LockdownRule); }

                entityBrowserDlg.ExcludedEntities.AddRange(currentItems);

                if (entityBrowserDlg.ShowDialog() == true)
                {
                    foreach (var entity in entityBrowserDlg.SelectedEntities)
                    {
                        // Each selected Guid is resolved as an access rule; a Guid that does not
                        // resolve is skipped and never added.
                        var accessRule = Workspace.Proxy.EntityManager.GetEntity<IBOAccessPointRule>(entity);
                        if (accessRule != null)
                        {
                            Presenter.DirectlyRelatedAccessRules.Add(accessRule.EntityGuid);
                        }
                    }

                    // Rebuilt only when the dialog was confirmed; cancelling leaves the browser as
                    // it was.
                    UpdateBrowser();
                }
            }
        }

        private void OnButtonRefreshClick(object sender, RoutedEventArgs e)
        {
            UpdateBrowser();
        }

        private void OnCommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // If the browser or presenter is missing, CanExecute keeps its default of false.
            if (m_browser != null && Presenter != null && Presenter.DirectlyRelatedAccessRules != null)
            {
                var selectedGuid = m_browser.SelectedEntity;
                // Only rules held directly can be deleted; inherited, related, all-open and
                // lockdown entries are listed but stay disabled.
                e.CanExecute = Presenter.DirectlyRelatedAccessRules.Contains(selectedGuid);
            }
        }


        private void OnCommandDeleteExecute(object sender, RoutedEventArgs e)
        {
            // An empty selection does nothing, and neither does a Guid that no longer resolves,
            // which returns before the browser is refreshed.
            if (m_browser.SelectedEntity != Guid.Empty)
            {
                // Determine deletion action from entity type.
                var boEntity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(m_browser.SelectedEntity);
                if (boEntity == null)
                {
                    return;
                }

                var entityType = boEntity.Type;
                // Only access rules are handled; any other entity type falls through to the
                // refresh without a removal.
                switch (entityType)
                {
                    case EntityType.AccessRule:
                        var accessRule = boEntity as IBOAccessPointRule;
                        if (accessRule != null)
                        {
                            Presenter.DirectlyRelatedAccessRules.Remove(accessRule.EntityGuid);
                        }
                        break;
                }

                UpdateBrowser();
            }
        }

        /// <summary>
        /// ResetControls runs first, so a selection that is not an access rule leaves the detail
        /// area cleared and collapsed.
        /// </summary>
        private void OnEntityBrowser_SelectionChanged(object sender, EventArgs e)
        {
            // Reset controls
            ResetControls();

            // Query the IBO
            var selectedEntity = m_browser.SelectedEntity;

            var boAccessRule = Workspace.Proxy.EntityManager.GetEntity<IBOAccessPointRule>(selectedEntity);
            if (boAccessRule == null)
            {
                return;
            }

            // The three updates run after the reset and only add to it, so each one can assume an
            // empty starting state.
            UpdateDirectlyAssociated(selectedEntity);
            UpdateOverviewPanel(boAccessRule);
            UpdateRelatedEntities(boAccessRule);
        }

        private void OnPresenter_CurrentUserInvalidated(object sender, EventArgs e)
        {
            // Re-reads both privilege flags whenever the presenter reports the current user was
            // invalidated.
            UpdatePrivileges();
        }

        private void OnPresenter_EntityChanged(object sender, CardholderModelEventArgs e)
        {
            UpdateBrowser();
        }

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="presenter">The presenter.</param>
        public void Initialize(IWorkspace workspace, CardholderCreatorPresenter presenter)
        {
            // Both arguments are required; the guards reject null before any field is assigned.
            Lantedor.Guard.ArgumentNotNull(workspace, nameof(workspace));
            Lantedor.Guard.ArgumentNotNull(presenter, nameof(presenter));

            Workspace = workspace;
            // Presenter is assigned before SubscribePresenterEvents, which skips subscribing while
            // it is null.
            Presenter = presenter;
            m_entityItemItemsControl.Initialize(workspace);

            // Prefetch most frequently used data to speed up things
            PrefetchAccessRules();

            // Initialize the browser
            m_browser.Initialize(Workspace);

            // Subscribing after the browser is initialized means selection events are handled only
            // once the browser is set up.
            SubscribePresenterEvents();
            SubscribeBrowserEvents();

            // Privileges are applied and the detail area is cleared so the tab starts with no rule
            // shown.
            UpdatePrivileges();
            ResetControls();
        }

        /// <summary>
        /// Resets the controls used in Tab
        /// </summary>
        public void ResetControls()
        {
            // Reset controls visibility and state
            IsCardholderDirectlyAssociatedToRule = false;
            m_accessOverviewPanel.Visibility = Visibility.Collapsed;
            // Passing null clears any schedule shown for the previous selection.
            m_scheduleControl.SetCoverage(null);

            // Clear the lists
            AccessRuleDefinitions.Clear();
        }

        #region Private methods

        // Private method to get the string value of an enumeration
        private static string GetString(Enum enumValue)
        {
            // An enumeration value without the attribute yields an empty string, not an error.
            var attrib = enumValue.GetEnumerationAttribute();
            return attrib != null ? TLanguage.GetString(attrib.ResourceId) : string.Empty;
        }
        /// <summary>
        /// Displays the access rules assigned, related or inherited by the cardholder.
        /// </summary>
        private void DisplayGrantedAPR()
        {
            // With no cardholder loaded, nothing is inserted and the browser keeps only what
            // UpdateBrowser cleared.
            if (Presenter.Cardholder != null)
            {
                // Rules the presenter reports as directly related but that are no longer in the
                // editable collection, such as rules just removed in this tab.
                var assignedRulesList = new List<Guid>(Presenter.GetDirectlyRelatedAccessRules().Except(Presenter.DirectlyRelatedAccessRules));
                var allOpenAndLockdownRules = new List<Guid>() { Guids.AllOpenRule, Guids.LockdownRule };

                // Unions drop duplicates. For example, reported direct {A,B}, edited direct {A,C},
                // related {A,B,D} and inherited {E} give assigned {B}; related ∪ edited =
                // {A,B,D,C}, minus B = {A,D,C}, then E, all-open and lockdown are appended. A
                // removed rule returns only if it is also inherited.
                var entitiesToAdd = new List<Guid>(Presenter.GetRelatedRules()
                    .Union(Presenter.DirectlyRelatedAccessRules)
                    .Except(assignedRulesList) //Direct access rules at first because we don't want to see them in italic
                    .Union(Presenter.GetInheritedRules()).Union(allOpenAndLockdownRules));

                m_browser.InsertEntities(entitiesToAdd);
            }
        }

        private void PrefetchAccessRules()
        {
            // Runs on the thread pool so the UI thread does not block; nothing waits for it, so
            // lookups made right after Initialize may run before it finishes.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                // Perform query
                var entityQuery = new EntityTypeQuery();
                entityQuery.QueryTypeData.Add(new EntityTypeQueryData(EntityType.AccessRule));
                entityQuery.QueryTypeData.Add(new EntityTypeQueryData(EntityType.AreaView));
                // The query result is discarded; the call is made only for its effect on the
                // entity manager.
                Workspace.Proxy.EntityManager.EntityQuery(entityQuery);
            });
        }

        private void SubscribeBrowserEvents()
        {
            if (m_browser != null)
            {
                // Hooked once in Initialize and removed in Dispose; calling Initialize twice would
                // attach the handler twice.
                m_browser.SelectionChanged += OnEntityBrowser_SelectionChanged;
            }
        }

        private void SubscribePresenterEvents()
        {
            if (Presenter != null)
            {
                // Assumes the presenter outlives neither subscription without Dispose; the
                // matching removals are in UnsubscribePresenterEvents.
                Presenter.EntityChanged += OnPresenter_EntityChanged;
                Presenter.CurrentUserInvalidated += OnPresenter_CurrentUserInvalidated;
            }
        }

        private void UnsubscribeBrowserEvents()
        {
            if (m_browser != null)
            {
                m_browser.SelectionChanged -= OnEntityBrowser_SelectionChanged;
            }
        }

        private void UnsubscribePresenterEvents()
        {
            if (Presenter != null)
            {
                Presenter.EntityChanged -= OnPresenter_EntityChanged;
                Presenter.CurrentUserInvalidated -= OnPresenter_CurrentUserInvalidated;
            }
        }

        private void UpdateBrowser()
        {
            // Clear the filters
            m_browser.ClearFilter();

            m_browser.EntityTypes.Clear();
            m_browser.SelectableEntityTypes.Clear();

            // Set the browser view type to 'Flat' only and add only Access Rules
            m_browser.ViewType = typeof(EntityBrowserFlatView);
            // Browsing and selection are both limited to access rules, shown in the flat view.
            m_browser.EntityTypes.Add(EntityType.AccessRule, Array.Empty<byte>());
            m_browser.SelectableEntityTypes.Add(EntityType.AccessRule);

            // Display the access rules granted to the cardholder
            DisplayGrantedAPR();
        }

        private void UpdateDirectlyAssociated(Guid selectedEntity)
        {
            // Only ever sets true; clearing back to false is left to ResetControls, which runs
            // before it on each selection.
            if (Presenter.DirectlyRelatedAccessRules.Contains(selectedEntity))
            {
                IsCardholderDirectlyAssociatedToRule = true;
            }
        }

        private void UpdateOverviewPanel(IBOAccessPointRule boAccessRule)
        {
            if (boAccessRule == null)
            {
                return;
            }

            // The panel is shown even when the rule has no resolvable schedule, in which case the
            // schedule area stays empty.
            m_accessOverviewPanel.Visibility = Visibility.Visible;

            // Get coverage
            var boSchedule = Workspace.Proxy.EntityManager.GetEntity<IBOSchedule>(boAccessRule.Schedule);
            if (boSchedule == null)
            {
                return;
            }

            // Daily and weekly coverages are drawn on the schedule control; specific and ordinal
            // ones are listed as text in AccessRuleDefinitions and leave the weekly coverage
            // empty. Any other coverage type adds nothing.
            var coverage = CoverageSerializer.Deserialize(boSchedule.XmlData);
            var weeklyCoverage = new WeeklyCoverage();

            var accessDates = new StringBuilder();

            // Convert daily and weekly coverages into a weekly one
            switch (coverage.CoverageType)
            {
                case CoverageType.Daily:
                    // Merging into a fresh empty WeeklyCoverage converts a daily coverage into the
                    // weekly form the schedule control takes.
                    weeklyCoverage = WeeklyCoverage.Merge(weeklyCoverage, coverage as DailyCoverage);
                    break;

                case CoverageType.Weekly:
                    weeklyCoverage = WeeklyCoverage.Merge(weeklyCoverage, coverage as WeeklyCoverage);
                    break;

                case CoverageType.Specific:
                    foreach (var specificCoverage in (coverage as SpecificCoverage).Items)
                    {
                        string specificDate = (specificCoverage.Date).ToString();
                        string specificCoverageType = (specificCoverage.Coverage).ToString();
                        // Each item becomes one line of the form date (coverage).
                        accessDates.AppendLine(string.Format("{0} ({1})", specificDate, specificCoverageType));
                    }
                    // AppendLine ends every entry with a newline, and the last two characters are
                    // dropped to remove the final one; for two entries of 10 characters plus
                    // two-character newlines, length 24 becomes 22. Math.Max turns an empty
                    // builder into ToString(0, 0), an empty string.
                    AccessRuleDefinitions.Add(new AccessRightItem(boAccessRule.Positive, accessDates.ToString(0, Math.Max(0, accessDates.Length - 2))));
                    break;

                case CoverageType.Ordinal:
                    foreach (var specificCoverage in (coverage as OrdinalCoverage).Items)
                    {
                        // Items marked as a specified date are shown only when they are by day of
                        // month; other items are shown only when they are by day of week, so items
                        // of an unexpected shape are skipped.
                        if (specificCoverage.CoverageSpecificationType == CoverageSpecification.SpecifiedDate)
                        {
                            if (specificCoverage is OrdinalCoverageInfoByDayOfMonth specificDayOfTheMonth)
                            {
                                // Combines fixed resource strings with the day number and the
                                // localized month selection from GetString.
                                string dateString = string.Format("{0} {1} {2} {3}", TLanguage.GetString(117), specificDayOfTheMonth.DayOfMonth, TLanguage.GetString(160), GetString(specificDayOfTheMonth.CoverageMonths));
                                string specificCoverageType = (specificDayOfTheMonth.Coverage).ToString();
                                accessDates.AppendLine(string.Format("{0} ({1})", dateString, specificCoverageType));
                            }
                        }
                        else
                        {
                            if (specificCoverage is OrdinalCoverageInfoByDayOfWeek specificDayOfTheWeek)
                            {
                                string dateString = string.Format("{0} {1} {2} {3} {4}", TLanguage.GetString(168), GetString(specificDayOfTheWeek.Ordinal), GetString(specificDayOfTheWeek.Selection), TLanguage.GetString(160), GetString(specificDayOfTheWeek.CoverageMonths));
                                string specificCoverageType = (specificDayOfTheWeek.Coverage).ToString();
                                accessDates.AppendLine(string.Format("{0} ({1})", dateString, specificCoverageType));
                            }
                        }
                    }
                    // Trimmed the same way as the specific case; all ordinal items end up in one
                    // definition entry.
                    AccessRuleDefinitions.Add(new AccessRightItem(boAccessRule.Positive, accessDates.ToString(0, Math.Max(0, accessDates.Length - 2))));
                    break;
            }

            // Update the schedule control selection
            m_scheduleControl.ClearSchedules();
            // Selection schedule 1 is drawn green for a granting rule and red for a denying one;
            // the same id is used by SetCoverage below.
            m_scheduleControl.AddSelectionSchedule(1, string.Empty, new SolidColorBrush(boAccessRule.Positive ? Colors.ForestGreen : Colors.Firebrick));
            m_scheduleControl.SetCoverage(1, weeklyCoverage);
        }

        private void UpdatePrivileges()
        {
            // Both values are read again on each call, so they follow the workspace's current user
            // privileges.
            CanViewAccessRules = Workspace.Privileges.HasPrivilege(Privilege.ViewAccessRules);
            CanModifyAccessRules = Workspace.Privileges.HasPrivilege(Privilege.ModifyAccessRules);
        }

        private void UpdateRelatedEntities(IBOAccessPointRule boAccessRule)
        {
            if (boAccessRule == null)
            {
                return;
            }

            // Clear the collection
            while (m_relatedEntities.Count > 0)
            {
                m_relatedEntities.RemoveAt(0);
            }

            var accessPoints = boAccessRule.AccessPoint;
            if (accessPoints != null)
            {
                // Prefetch the access points and their parent
                var entityQuery = new EntityGuidQuery();

                // Prefetch the access points
                foreach (var accessPoint in accessPoints)
                {
                    var boAccessPoint = Workspace.Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPoint);
                    if (boAccessPoint != null)
                    {
                        // The first pass queries the access points themselves so their parent
                        // lookups in the second pass can resolve.
                        entityQuery.AddQuery(accessPoint, boAccessPoint.Type, ValidFlags.Instance | ValidFlags.DisplayData);
                    }
                }

                Workspace.Proxy.EntityManager.EntityQuery(entityQuery);

                // Prefetch the doors
                entityQuery = new EntityGuidQuery();
                var areaViews = new List<Guid>();
                var areaViewsToBeQueried = new List<Guid>();

                foreach (var accessPoint in accessPoints)
                {
                    var boAccessPoint = Workspace.Proxy.EntityManager.GetEntity<IBOAccessPoint>(accessPoint);
                    if (boAccessPoint != null)
                    {
                        var boEntity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(boAccessPoint.GetParentAPG());
                        // areaViews keeps each parent once; three access points under two parents
                        // give two entries and two queries.
                        if (boEntity != null && !areaViews.Contains(boEntity.EntityGuid))
                        {
                            if (!areaViewsToBeQueried.Contains(boEntity.EntityGuid))
                            {
                                // Only global and local area views are also queued for the member
                                // and security prefetch below; other parents, such as doors, are
                                // only queried once.
                                if (boEntity.Type == EntityType.GlobalAreaView ||
                                    boEntity.Type == EntityType.LocalAreaView)
                                {
                                    areaViewsToBeQueried.Add(boEntity.EntityGuid);
                                }
                            }
                            areaViews.Add(boEntity.EntityGuid);
                            entityQuery.AddQuery(boEntity.EntityGuid, boEntity.Type, ValidFlags.Instance | ValidFlags.Operational | ValidFlags.DisplayData | ValidFlags.Name);
                        }
                    }
                }
                // Runs even when no parent was found, with an empty query.
                Workspace.Proxy.EntityManager.EntityQuery(entityQuery);

                //The area views are queried here to be sure to get the data we need in them.
                if (areaViewsToBeQueried.Any())
                {
                    PrefetchHelper.PrefetchEntitiesStandard(Workspace.Proxy, areaViewsToBeQueried, ValidFlags.Instance | ValidFlags.Members | ValidFlags.Security);
                }

                // Update the EntityItemItemsControl
                foreach (var areaView in areaViews)
                {
                    // Parents are added in the order their first access point appears.
                    m_relatedEntities.Add(areaView);
                }
            }
        }
        #endregion

        /// <summary>
        /// A definition of an access rule schedule and whether it grants access.
        /// </summary>
        public class AccessRightItem
        {
            /// <summary>
            /// Both properties are set only by the constructor, so an item never changes after it
            /// is added to AccessRuleDefinitions.
            /// </summary>
            public string Definition { get; private set; }

            /// <summary>
            /// Copied from the rule's Positive flag: true for a rule that grants access, false for
            /// one that denies it.
            /// </summary>
            public bool GrantAccess { get; private set; }

            public AccessRightItem(bool grantAccess, string definition)
            {
                GrantAccess = grantAccess;
                Definition = definition;
            }
        }
    }
}
