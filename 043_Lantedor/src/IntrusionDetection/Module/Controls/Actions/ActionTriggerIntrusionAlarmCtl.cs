/*
 * Edits a trigger-intrusion-alarm action whose recipient is either an intrusion area or a sensor
 * input. RecipientEntitytype decides how the embedded entity browser is built, and UpdateAction
 * sets it from the loaded recipient before selecting that recipient. SelectedEntity and the
 * browser mirror each other through handlers that act only when they differ. Each new recipient is
 * stored in the action, checked against the user's trigger privilege and reported as a
 * modification.
 */
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Actions;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Actions;
using System;
using System.Windows;

namespace Lantedor.IntrusionDetection.Module.Controls.Actions
{
    /// <summary>
    /// Interaction logic for ActionTriggerIntrusionAlarmCtl.xaml
    /// </summary>
    [ActionControl(ActionType.IntrusionTriggerAlert, ActionUsage.Any)]
    public partial class ActionTriggerIntrusionAlarmCtl : ActionConfigCtlBase
    {
        /// <summary>
        /// Read-only outside the control; set from the workspace privileges for the selected
        /// recipient.
        /// </summary>
        public static readonly System.Windows.DependencyPropertyKey CanTriggerIntrusionAlarmPropertyKey =
            System.Windows.DependencyProperty.RegisterReadOnly("CanTriggerIntrusionAlarm",
                typeof(bool), typeof(ActionTriggerIntrusionAlarmCtl),
                new System.Windows.PropertyMetadata(false, null));

        public static readonly System.Windows.DependencyProperty SelectedEntityProperty =
            System.Windows.DependencyProperty.Register(nameof(SelectedEntity), typeof(Guid),
                typeof(ActionTriggerIntrusionAlarmCtl),
                new PropertyMetadata(Guid.Empty, OnPropertySelectedEntityChanged));

        /// <summary>
        /// Each change rebuilds the browser through OnRecipientEntityTypeChanged; WPF skips the
        /// callback when the new value equals the old one, so the browser then keeps its current
        /// setup.
        /// </summary>
        public static readonly DependencyProperty RecipientEntityTypeProperty =
            DependencyProperty.Register("RecipientEntityType", typeof(EntityType),
                typeof(ActionTriggerIntrusionAlarmCtl),
                new PropertyMetadata((EntityType)0, OnPropertyRecipientEntityTypeChanged));

        /// <summary>
        /// Assigned in UpdateAction, which has to run before any SelectedEntity change because
        /// OnSelectedEntityChanged writes the recipient into it.
        /// </summary>
        private TriggerIntrusionAlarmAction m_action;

        public bool CanTriggerIntrusionAlarm
        {
            get => (bool)GetValue(CanTriggerIntrusionAlarmPropertyKey.DependencyProperty);
            private set => SetValue(CanTriggerIntrusionAlarmPropertyKey, value);
        }

        /// <summary>
        /// Only a recipient is required here; wildcard support makes an empty selection valid too.
        /// </summary>
        public override bool IsStateValid => SelectedEntity != Guid.Empty || SupportsWildcard;

        public Guid SelectedEntity
        {
            get => (Guid)GetValue(SelectedEntityProperty);
            set => SetValue(SelectedEntityProperty, value);
        }

        public EntityType RecipientEntitytype
        {
            get => (EntityType)GetValue(RecipientEntityTypeProperty);
            set => SetValue(RecipientEntityTypeProperty, value);
        }

        public ActionTriggerIntrusionAlarmCtl()
        {
            // DataContext is set before InitializeComponent so bindings declared in the XAML
            // resolve against this control.
            DataContext = this;

            InitializeComponent();
        }

        public override void Dispose()
        {
            // The handler is detached before the browser is disposed, and the field is cleared so
            // the later null checks skip it.
            UnsubscribeEntityBrowser();

            if (m_entityBrowser != null)
            {
                m_entityBrowser.Dispose();
                m_entityBrowser = null;
            }

            base.Dispose();
        }

        private static void OnPropertySelectedEntityChanged(
            System.Windows.DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            if (sender is ActionTriggerIntrusionAlarmCtl control)
            {
                control.OnSelectedEntityChanged();
            }
        }

        private static void OnPropertyRecipientEntityTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is ActionTriggerIntrusionAlarmCtl control)
            {
                control.OnRecipientEntityTypeChanged();
            }
        }

        private void OnEntityBrowserSelectionChanged(object sender, EventArgs e)
        {
            // The equality check keeps the two-way sync from looping: the setter runs
            // OnSelectedEntityChanged, which finds the browser already on that entity.
            if (m_entityBrowser != null && SelectedEntity != m_entityBrowser.SelectedEntity)
            {
                // Slave to SelectedEntity
                SelectedEntity = m_entityBrowser.SelectedEntity;
            }
        }

        /// <summary>
        /// Types, filter and selectable types are cleared first and then set again for the
        /// recipient type, so switching between area and input recipients does not mix the two
        /// lists.
        /// </summary>
        private void OnRecipientEntityTypeChanged()
        {
            m_entityBrowser.Initialize(Workspace);

            if (SupportsWildcard == true)
            {
                m_entityBrowser.IsEmptyGuidAllowed = true;
                m_entityBrowser.EmptySelectionMessage = Sentinel.Resources.TLanguage.GetString(SentinelTokenIndex.All);
            }

            m_entityBrowser.EntityTypes.Clear();
            m_entityBrowser.ClearFilter();
            m_entityBrowser.SelectableEntityTypes.Clear();

            // Intrusion areas get the hierarchical view; any other type, including the default
            // value, falls back to a flat list of input functions limited to the Sensor subtype.
            if (RecipientEntitytype == EntityType.IntrusionArea)
            {
                m_entityBrowser.ViewType = typeof(EntityBrowserHierarchicalView);
                m_entityBrowser.EntityTypes.Add(EntityType.IntrusionArea);
                m_entityBrowser.SelectableEntityTypes.Add(EntityType.IntrusionArea);
            }
            else
            {
                m_entityBrowser.ViewType = typeof(EntityBrowserFlatView);
                m_entityBrowser.EntityTypes.Add(EntityType.InputFunction, new[] { (byte)IntrusionDetection.Common.InputFunctionType.Sensor });
                m_entityBrowser.SelectableEntityTypes.Add(EntityType.InputFunction);
                m_entityBrowser.SelectableEntitySubTypes.Add((byte)IntrusionDetection.Common.InputFunctionType.Sensor);
            }

            m_entityBrowser.Refresh();
        }

        private void OnSelectedEntityChanged()
        {
            if (m_entityBrowser != null && SelectedEntity != m_entityBrowser.SelectedEntity)
            {
                // Master to EntityBrowser-subcontrol
                m_entityBrowser.SelectEntity(SelectedEntity);
            }

            m_action.Recipient = SelectedEntity;
            // Recomputed on every new selection, so the flag follows the current recipient.
            CanTriggerIntrusionAlarm = Workspace.Privileges.HasPrivilege(SelectedEntity, ActionType.IntrusionTriggerAlert);

            OnModified();
        }

        public override void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace,
            Lantedor.Synergis.Routables.Actions.Action action, ActionUsage actionUsage)
        {
            base.Initialize(workspace, action, actionUsage);
            // Only subscribes here; the browser is configured once UpdateAction sets
            // RecipientEntitytype.
            InitializeEntityBrowser();
            UpdateAction(action);
        }

        public override void UpdateAction(Lantedor.Synergis.Routables.Actions.Action action)
        {
            base.UpdateAction(action);
            m_action = (TriggerIntrusionAlarmAction)action;

            // A recipient the entity manager resolves sets the type from its own type first, so
            // the browser is rebuilt for that type before SelectedEntity selects the entity in it.
            if (Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(m_action.Recipient) is IBOEntity recipient)
            {
                RecipientEntitytype = recipient.Type;
                SelectedEntity = m_action.Recipient;
            }
            else
            {
                // An unresolved recipient sets the browser to intrusion areas and leaves
                // SelectedEntity as it was.
                RecipientEntitytype = EntityType.IntrusionArea;
            }
        }

        /// <summary>
        ///     This function initializes the m_entityBrowser control.
        /// </summary>
        private void InitializeEntityBrowser()
        {
            SubscribeEntityBrowser();
        }

        private void SubscribeEntityBrowser()
        {
            if (m_entityBrowser != null)
            {
                m_entityBrowser.SelectionChanged += OnEntityBrowserSelectionChanged;
            }
        }

        private void UnsubscribeEntityBrowser()
        {
            if (m_entityBrowser != null)
            {
                m_entityBrowser.SelectionChanged -= OnEntityBrowserSelectionChanged;
            }
        }
    }
}
