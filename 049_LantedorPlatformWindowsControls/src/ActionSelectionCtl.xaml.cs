/*
 * Lists the action types that the logged-on user may pick for a given usage, and hosts a
 * configuration control for the chosen type. Initialize stores the workspace and usage, subscribes
 * to the proxy's LoggedOn event and fills the list. Setting SelectedActionTypeItem, directly or
 * through UpdateAction, fires a change callback. That callback releases the previous configuration
 * control, asks the action service for a new one and builds a fresh Action when the type differs.
 * Edits in the configuration control refresh the warnings and are raised as ActionModified.
 * Initialize must run first, because without a workspace no list is built and no control is
 * created.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Sentinel.Common.Interfaces.Services;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.Actions;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Windows.Data.Actions;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Windows.Controls;
using Action = Lantedor.Synergis.Routables.Actions.Action;
using LoggedOnEventArgs = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LoggedOnEventArgs;

#endregion Using Directives

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Interaction logic for ActionSelectionCtl.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Workflows are complex.")]
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Workflows are complex.")]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Workflows are complex.")]
    public partial class ActionSelectionCtl : UserControl, IDisposable
    {
        #region Fields

        /// <summary>
        /// ActionType DependencyProperty
        /// </summary>
        public static readonly DependencyProperty ActionTypeProperty = DependencyProperty.Register("ActionType", typeof(ActionType), typeof(ActionSelectionCtl), new PropertyMetadata(ActionType.Unknown));

        /// <summary>
        /// IsCompact dependency property
        /// </summary>
        public static readonly DependencyProperty IsCompactProperty = DependencyProperty.Register("IsCompact", typeof(bool), typeof(ActionSelectionCtl), new PropertyMetadata(false, OnPropertyIsCompactChanged));

        /// <summary>
        /// SelectedActionTypeItem dependency property
        /// </summary>
        public static readonly DependencyProperty SelectedActionTypeItemProperty = DependencyProperty.Register("SelectedActionTypeItem", typeof(ActionTypeItem), typeof(ActionSelectionCtl), new PropertyMetadata(null, OnPropertySelectedActionTypeItemChanged));

        /// <summary>
        /// MissingPrivilegesError DependencyProperty
        /// </summary>
        private static readonly DependencyProperty MissingPrivilegesErrorProperty = DependencyProperty.Register("MissingPrivilegesError", typeof(string), typeof(ActionSelectionCtl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Backing store for ActionItems. FillActionsList clears it, fills it and sorts it by name.
        /// </summary>
        private readonly SortableObservableCollection<ActionTypeItem> m_actionItems = new SortableObservableCollection<ActionTypeItem>();

        /// <summary>
        /// Warning texts rebuilt by UpdateWarningMessages, kept apart from the missing-privileges
        /// text.
        /// </summary>
        private readonly ObservableCollection<string> m_warningMessages = new ObservableCollection<string>();

        /// <summary>
        /// Configuration control for the current ActionType, or null when the action service
        /// returned none. This control owns it: ReleaseActionConfigCtl disposes it and detaches it
        /// before a new one is made.
        /// </summary>
        private IActionConfigCtl m_actionCtl;

        /// <summary>
        /// Kept from Initialize so that a later logon can refill the list with the same usage, and
        /// so each new configuration control is initialized with it.
        /// </summary>
        private ActionUsage m_actionUsage;

        /// <summary>
        /// Passed unchanged to every configuration control this control creates.
        /// </summary>
        private bool m_persistedHotAction;

        /// <summary>
        /// Set whenever FillActionsList adds the SetThreatLevel type, so that UpdateSource can
        /// enable or disable that entry.
        /// </summary>
        private ActionTypeItem m_setThreatLevelItem;

        #endregion Fields

        #region Constructors

        public ActionSelectionCtl()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Events

        public event EventHandler ActionModified;

        #endregion Events

        #region Properties

        /// <summary>
        /// Action being edited. It is replaced by ActionBuilder output when the selected type
        /// differs from the Action's own type.
        /// </summary>
        public Action Action { get; private set; }

        public ReadOnlyObservableCollection<ActionTypeItem> ActionItems
        {
            // Each get wraps the same backing list in a new read-only view, so later refills still
            // show through an earlier view.
            get { return new ReadOnlyObservableCollection<ActionTypeItem>(m_actionItems); }
        }

        /// <summary>
        /// Follows the selected item, and is Unknown when nothing is selected.
        /// </summary>
        public ActionType ActionType
        {
            get { return (ActionType)GetValue(ActionTypeProperty); }
            set { SetValue(ActionTypeProperty, value); }
        }

        public bool IsActionConfigCtlStateValid
        {
            // True only when a configuration control exists, that control reports a valid state,
            // and the logged-on user's access levels suffice for the current Action.
            get { return m_actionCtl != null && m_actionCtl.IsStateValid && Workspace.Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(Action); }
        }

        public bool IsCompact
        {
            get { return (bool)GetValue(IsCompactProperty); }
            set { SetValue(IsCompactProperty, value); }
        }

        public EntityType SourceEntityType { get; set; }

        public EventTypeData SourceEventType { get; set; }

        public ReadOnlyObservableCollection<string> WarningMessages
        {
            get { return new ReadOnlyObservableCollection<string>(m_warningMessages); }
        }

        private string MissingPrivilegesError
        {
            get { return (string)GetValue(MissingPrivilegesErrorProperty); }
            set { SetValue(MissingPrivilegesErrorProperty, value); }
        }

        /// <summary>
        /// WPF calls the change callback only when the value actually changes, so assigning the
        /// item that is already selected does not rebuild the configuration control.
        /// </summary>
        private ActionTypeItem SelectedActionTypeItem
        {
            get { return (ActionTypeItem)GetValue(SelectedActionTypeItemProperty); }
            set { SetValue(SelectedActionTypeItemProperty, value); }
        }

        private IWorkspace Workspace { get; set; }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Unsubscribes from the proxy first, then disposes the hosted configuration control.
        /// </summary>
        public void Dispose()
        {
            UnsubscribeProxy();
            ReleaseActionConfigCtl();
        }

        /// <summary>
        /// Subscribes before filling the list, so that a later logon refills the list for the new
        /// user.
        /// </summary>
        public void Initialize(IWorkspace workspace, ActionUsage actionUsage, bool persistedHotAction = false)
        {
            Workspace = workspace;
            m_actionUsage = actionUsage;
            m_persistedHotAction = persistedHotAction;
            SubscribeProxy();
            FillActionsList(actionUsage);
        }

        /// <summary>
        /// Action is stored before the selection changes, so the change callback finds a matching
        /// type and keeps this instance instead of building a new one. For example, with type A
        /// selected and an action of type B passed in, the B item is selected, a B control is
        /// created around this Action, and no ActionModified is raised.
        /// </summary>
        public void UpdateAction(Action action)
        {
            Action = action;
            // A null or Unknown action only clears the selection. If nothing was selected, no
            // callback fires and Action stays as passed.
            if (Action == null || Action.ActionType == ActionType.Unknown)
            {
                SelectedActionTypeItem = null;
                return;
            }

            // When the type is unchanged the existing control is updated in place and is not
            // rebuilt. A type for which the action service made no control has none to update.
            if (ActionType == Action.ActionType)
            {
                m_actionCtl?.UpdateAction(action);
                return;
            }

            // A type missing from the list, for example one filtered out for lack of privileges,
            // ends with no selection.
            bool found = false;
            foreach (ActionTypeItem item in m_actionItems)
            {
                if (item.ActionType == Action.ActionType)
                {
                    SelectedActionTypeItem = item;
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                SelectedActionTypeItem = null;
            }
        }

        /// <summary>
        /// Stores the source and forwards it to the current configuration control.
        /// </summary>
        public void UpdateSource(EntityType sourceEntityType, EventTypeData sourceEventType)
        {
            SourceEntityType = sourceEntityType;
            SourceEventType = sourceEventType;
            if (m_actionCtl != null)
            {
                m_actionCtl.UpdateSource(SourceEntityType, SourceEventType);
            }

            // A threat-level event as the source disables the SetThreatLevel entry. It also
            // discards the action and raises ActionModified before clearing the selection, whose
            // callback then releases the configuration control. Any other event type re-enables
            // the entry.
            if (SourceEventType != null && m_setThreatLevelItem != null)
            {
                if (SourceEventType.EventType == EventType.ThreatLevelSet || SourceEventType.EventType == EventType.ThreatLevelCleared)
                {
                    m_setThreatLevelItem.IsActive = false;
                    Action = null;
                    ActionType = ActionType.Unknown;
                    OnActionModified();
                    SelectedActionTypeItem = null;
                    return;
                }

                if (m_setThreatLevelItem != null)
                {
                    m_setThreatLevelItem.IsActive = true;
                }
            }
        }

        #endregion Public Methods

        #region Event Handlers

        /// <summary>
        /// Static callbacks forward the change to the instance that owns the property.
        /// </summary>
        private static void OnPropertyIsCompactChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ActionSelectionCtl;
            if (control != null)
            {
                control.OnIsCompactChanged();
            }
        }

        private static void OnPropertySelectedActionTypeItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ActionSelectionCtl;
            if (control != null)
            {
                control.OnSelectedActionTypeItemChanged();
            }
        }

        /// <summary>
        /// Warnings are refreshed before listeners are notified, so a listener reading the state
        /// sees the current missing-privileges text.
        /// </summary>
        private void OnActionConfigCtlModified(object sender, EventArgs e)
        {
            UpdateWarningMessages();
            OnActionModified();
        }

        private void OnActionModified()
        {
            if (ActionModified != null)
            {
                ActionModified(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Compact mode sizes the first grid row to its content; otherwise the row takes the
        /// remaining space.
        /// </summary>
        private void OnIsCompactChanged()
        {
            if (IsCompact)
            {
                m_firstRow.Height = GridLength.Auto;
                return;
            }

            m_firstRow.Height = new GridLength(1, GridUnitType.Star);
        }

        /// <summary>
        /// After a logon the list is rebuilt with new items that match the new user's privileges.
        /// </summary>
        private void OnProxyLoggedOn(object sender, LoggedOnEventArgs e)
        {
            FillActionsList(m_actionUsage);
        }

        /// <summary>
        /// Runs in this order: take the type from the item, release the old control, create a new
        /// control, build an Action if needed, wire and initialize the control, show it, then
        /// refresh the warnings.
        /// </summary>
        private void OnSelectedActionTypeItemChanged()
        {
            ActionType = SelectedActionTypeItem != null ? SelectedActionTypeItem.ActionType : ActionType.Unknown;
            ReleaseActionConfigCtl();

            if (Workspace != null)
            {
                // The cast to the other IWorkspace type gives access to the service container.
                IActionService actionService = ((Lantedor.Workspace.IWorkspace)Workspace).Services.Get<IActionService>();
                if (actionService != null)
                {
                    m_actionCtl = actionService.CreateControl(ActionType);
                    if (m_actionCtl != null)
                    {
                        // A new Action is built only when the type changed, so one given through
                        // UpdateAction survives. ActionModified is raised only for an Action built
                        // here.
                        if (Action == null || Action.ActionType != ActionType)
                        {
                            Action = ActionBuilder.Build(ActionType);
                            OnActionModified();
                        }

                        // The handler is attached before Initialize, so a Modified event raised
                        // during initialization is also forwarded.
                        m_actionCtl.Modified += OnActionConfigCtlModified;
                        m_actionCtl.Initialize(Workspace, Action, m_actionUsage, m_persistedHotAction, SourceEntityType, SourceEventType);
                        m_configCtlPresenter.Content = m_actionCtl;
                    }
                }
            }

            // Runs even when no control was created, so the warnings match the current Action.
            UpdateWarningMessages();
        }

        #endregion Event Handlers

        #region Private Methods

        /// <summary>
        /// Each type the service offers for the usage is kept only when it is displayed and the
        /// user's access levels suffice. The user must also hold the type's privilege, and the
        /// feature must be available.
        /// </summary>
        private void FillActionsList(ActionUsage actionUsage)
        {
            m_actionItems.Clear();
            if (Workspace == null)
            {
                return;
            }

            IActionService actionService = ((Lantedor.Workspace.IWorkspace)Workspace).Services.Get<IActionService>();
            if (actionService == null)
            {
                return;
            }

            foreach (ActionType actionType in actionService.GetActionTypes(actionUsage))
            {
                bool isDisplayed = Workspace.Proxy.SecurityManager.IsActionDisplayed(actionType);
                if (!isDisplayed)
                {
                    continue;
                }

                bool accessLevelsSufficient = Workspace.Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(actionType);
                if (!accessLevelsSufficient || !Workspace.Privileges.HasPrivilege(actionType) || !FeatureAvailabilityManager.Instance.IsAvailable(actionType))
                {
                    continue;
                }

                // Two types need extra privileges: one needs ChangeTileContext, and the other
                // needs both DisplayEntityInSecurityDesk and AllowVideo.
                if (actionType == ActionType.DisplayEntityInSecurityDesk)
                {
                    if (!Workspace.Privileges.HasPrivilege(Privilege.ChangeTileContext))
                    {
                        continue;
                    }
                }
                else if (actionType == ActionType.PlaybackInSecurityDesk)
                {
                    if (!Workspace.Privileges.HasPrivilege(Privilege.DisplayEntityInSecurityDesk) || !Workspace.Privileges.HasPrivilege(Privilege.AllowVideo))
                    {
                        continue;
                    }
                }

                var item = new ActionTypeItem(actionType);
                if (actionType == ActionType.SetThreatLevel)
                {
                    m_setThreatLevelItem = item;
                }

                m_actionItems.Add(item);
            }

            // Sorted once after filling, so the list is in ascending name order whatever order the
            // service used.
            m_actionItems.Sort(x => x.Name, ListSortDirection.Ascending);
        }

        /// <summary>
        /// Disposes the control if it supports IDisposable, detaches the handler, and removes the
        /// control from the presenter.
        /// </summary>
        private void ReleaseActionConfigCtl()
        {
            if (m_actionCtl == null)
            {
                return;
            }

            var disposable = m_actionCtl as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }

            m_actionCtl.Modified -= OnActionConfigCtlModified;
            m_actionCtl = null;
            m_configCtlPresenter.Content = null;
        }

        private void SubscribeProxy()
        {
            if (Workspace != null && Workspace.Proxy != null)
            {
                ((ITodoRemoveFromProxy)Workspace.Proxy).LoggedOn += OnProxyLoggedOn;
            }
        }

        private void UnsubscribeProxy()
        {
            if (Workspace != null && Workspace.Proxy != null)
            {
                ((ITodoRemoveFromProxy)Workspace.Proxy).LoggedOn -= OnProxyLoggedOn;
            }
        }

        /// <summary>
        /// With no Action both texts keep their previous values.
        /// </summary>
        private void UpdateWarningMessages()
        {
            if (Action == null)
            {
                return;
            }

            // Collects the recipients for which the user's access levels are insufficient for this
            // action type. For example, with three recipients of which two fail and one of those
            // two does not resolve to an entity, only one name is listed.
            IList<Guid> insufficientRecipients = new List<Guid>();
            foreach (Guid recipient in Action.AllRecipients)
            {
                if (!Workspace.Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(recipient, Action.ActionType))
                {
                    insufficientRecipients.Add(recipient);
                }
            }

            if (insufficientRecipients.Count > 0)
            {
                var names = new StringBuilder();
                foreach (Guid recipient in insufficientRecipients)
                {
                    // Recipients that do not resolve to an entity are skipped, and the names are
                    // joined with ", ".
                    IBOEntity entity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(recipient);
                    if (entity == null)
                    {
                        continue;
                    }

                    if (names.Length > 0)
                    {
                        names.Append(", ");
                    }

                    names.Append(entity.Name);
                }

                MissingPrivilegesError = string.Format(TLanguage.GetString(8484), names);
            }
            else
            {
                MissingPrivilegesError = string.Empty;
            }

            // Cleared on every call and rebuilt; only the threat-level usage with SetReaderMode
            // selected can add a warning.
            m_warningMessages.Clear();
            if (m_actionUsage == ActionUsage.ThreatLevel && SelectedActionTypeItem != null && SelectedActionTypeItem.ActionType == ActionType.SetReaderMode)
            {
                // One result is enough to decide, so the query asks for at most one unit.
                var query = new AccessControlUnitPageQuery
                {
                    MaxResultsCount = 1,
                    ExtensionType = 3
                };

                WFEntityQueryResult result = Workspace.Proxy.EntityManager.ExecuteEntityQuery(query);
                if (result.ResultCount > 0)
                {
                    m_warningMessages.Add(TLanguage.GetString(9228));
                }
            }
        }

        #endregion Private Methods
    }
}
