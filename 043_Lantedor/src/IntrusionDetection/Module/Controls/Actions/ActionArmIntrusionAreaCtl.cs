/*
 * Edits an arm-intrusion-area action: the user picks an intrusion area in an embedded entity
 * browser and an arming in a child arming control, and both are written back to the action.
 * SelectedEntity and the browser mirror each other through handlers that act only when the two
 * differ, so neither update echoes back. Picking an area reloads the armings offered for it from
 * its capabilities. Initialize sets up the browser before UpdateAction loads the action.
 */
using Lantedor.IntrusionDetection.Common;
using Lantedor.IntrusionDetection.DataModel;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Actions;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Actions;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Actions;
using System;
using System.Linq;
using System.Windows;

namespace Lantedor.IntrusionDetection.Module.Controls.Actions
{
    /// <summary>
    /// Interaction logic for ActionArmIntrusionAreaCtl.xaml
    /// </summary>
    [ActionControl(ActionType.IntrusionArm, ActionUsage.Any)]
    public partial class ActionArmIntrusionAreaCtl : ActionConfigCtlBase
    {
        /// <summary>
        /// Each change runs OnArmingDataChanged, which copies the value into the action once one is
        /// loaded.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ArmingDataProperty = System.Windows.DependencyProperty.Register(
            "ArmingData", typeof(ArmingData), typeof(ActionArmIntrusionAreaCtl),
            new System.Windows.PropertyMetadata(null, OnArmingDataChanged));

        /// <summary>
        /// Action being edited; null until UpdateAction runs, which lets the arming handler skip
        /// changes made during setup.
        /// </summary>
        private Lantedor.Synergis.Routables.Actions.ArmIntrusionAreaAction m_action;

        /// <summary>
        /// WPF runs the change callback only when the Guid actually changes, so assigning the same
        /// recipient again neither reloads the armings nor marks the action modified.
        /// </summary>
        public static readonly System.Windows.DependencyProperty SelectedEntityProperty = System.Windows.DependencyProperty.Register(
            nameof(SelectedEntity), typeof(Guid), typeof(ActionArmIntrusionAreaCtl),
            new PropertyMetadata(Guid.Empty, OnPropertySelectedEntityChanged));

        public ArmingData ArmingData
        {
            get => (ArmingData)GetValue(ArmingDataProperty);
            set => SetValue(ArmingDataProperty, value);
        }

        /// <summary>
        /// Valid when both an area and an arming are chosen; with wildcard support the state is
        /// valid even with nothing chosen.
        /// </summary>
        public override bool IsStateValid => (SelectedEntity != Guid.Empty && ArmingData != null) || SupportsWildcard;

        public Guid SelectedEntity
        {
            get => (Guid)GetValue(SelectedEntityProperty);
            set => SetValue(SelectedEntityProperty, value);
        }

        public ActionArmIntrusionAreaCtl()
        {
            InitializeComponent();
            // The arming control starts with no valid armings until an area is selected and
            // UpdateArmingControl supplies them.
            m_armIntrustionArea.SetValidArmingDatas(Enumerable.Empty<ArmingData>().ToList(), false);
        }

        public override void Dispose()
        {
            // The handler is detached before the browser is disposed, and clearing the field makes
            // the null checks in the handlers skip it afterwards.
            UnsubscribeEntityBrowser();

            if (m_entityBrowser != null)
            {
                m_entityBrowser.Dispose();
                m_entityBrowser = null;
            }

            base.Dispose();
        }

        private static void OnArmingDataChanged(
            System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (d is ActionArmIntrusionAreaCtl control)
            {
                control.OnArmingDataChanged();
            }
        }

        private static void OnPropertySelectedEntityChanged(
            System.Windows.DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            if (sender is ActionArmIntrusionAreaCtl control)
            {
                control.OnSelectedEntityChanged();
            }
        }

        /// <summary>
        /// An equal value also returns early, so re-applying the arming already stored in the
        /// action does not mark it modified.
        /// </summary>
        private void OnArmingDataChanged()
        {
            // Prevent Modify while initializing.
            if (m_action == null || m_action.Arming == ArmingData)
            {
                return;
            }

            // Update action instance.
            m_action.Arming = ArmingData;
            OnModified();
        }

        private void OnEntityBrowserSelectionChanged(object sender, EventArgs e)
        {
            // The equality check stops the sync from looping: the setter runs
            // OnSelectedEntityChanged, which finds the browser already on that entity and does not
            // select it again.
            if (m_entityBrowser != null && SelectedEntity != m_entityBrowser.SelectedEntity)
            {
                // Slave to SelectedEntity
                SelectedEntity = m_entityBrowser.SelectedEntity;
            }
        }

        private void OnSelectedEntityChanged()
        {
            if (m_entityBrowser != null && SelectedEntity != m_entityBrowser.SelectedEntity)
            {
                // Master to EntityBrowser-subcontrol
                m_entityBrowser.SelectEntity(SelectedEntity);
            }

            // The offered armings are reloaded for the new area before the recipient is stored and
            // the change reported.
            UpdateArmingControl();

            m_action.Recipient = SelectedEntity;
            OnModified();
        }

        public override void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace,
            Lantedor.Synergis.Routables.Actions.Action action, ActionUsage actionUsage)
        {
            // The browser is configured and subscribed before UpdateAction, so the recipient
            // loaded there is pushed into it by OnSelectedEntityChanged.
            base.Initialize(workspace, action, actionUsage);
            InitializeEntityBrowser();
            UpdateAction(action);
        }

        public override void UpdateAction(Lantedor.Synergis.Routables.Actions.Action action)
        {
            base.UpdateAction(action);
            // The cast throws InvalidCastException for any other action type.
            m_action = (ArmIntrusionAreaAction)action;

            // Arming is read before SelectedEntity is set because that assignment can run
            // OnSelectedEntityChanged, which reloads the valid armings and calls OnModified; the
            // saved arming is then applied over the reloaded list.
            var arming = m_action.Arming;
            SelectedEntity = m_action.Recipient;

            m_armIntrustionArea.SetArmingDataOrDefault(arming);
        }

        /// <summary>
        ///     This function initializes the m_entityBrowser control.
        /// </summary>
        private void InitializeEntityBrowser()
        {
            m_entityBrowser.Initialize(Workspace);

            // With wildcards, an empty selection is allowed and shown with the localized All text,
            // matching IsStateValid.
            if (SupportsWildcard == true)
            {
                m_entityBrowser.IsEmptyGuidAllowed = true;
                m_entityBrowser.EmptySelectionMessage = Sentinel.Resources.TLanguage.GetString(SentinelTokenIndex.All);
            }

            m_entityBrowser.EntityTypes.Clear();

            m_entityBrowser.ViewType =
                typeof(EntityBrowserHierarchicalView);
            m_entityBrowser.EntityTypes.Add(EntityType.IntrusionArea);

            m_entityBrowser.ClearFilter();
            m_entityBrowser.SelectableEntityTypes.Clear();
            m_entityBrowser.SelectableEntityTypes.Add(EntityType.IntrusionArea);

            m_entityBrowser.Refresh();

            // Subscribe to the events.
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

        /// <summary>
        /// Only an entity the entity manager returns as an IBOIntrusionArea updates the list;
        /// otherwise the armings set before stay in place.
        /// </summary>
        private void UpdateArmingControl()
        {
            // A new area was selected, update the arming control with the validarmings.
            if (Workspace.Proxy.EntityManager.GetEntity<IBOIntrusionArea>(SelectedEntity) is IBOIntrusionArea area)
            {
                var validArmings = Epsilon.ModuleIntrusionDetection.IntrusionValidation.ValidArmingsFromCapabilities(
                    Workspace, area.EntityGuid);

                m_armIntrustionArea.SetValidArmingDatas(validArmings, false);
            }
        }
    }
}
