/*
 * An editing control for run-pattern and go-to-preset actions, where the user picks a camera in an
 * entity browser and enters a pattern or preset number that is written back into the action.
 * Initialize sets up the browser, subscribes to its selection changes and loads the action's
 * current values through UpdateAction. Camera selection syncs both ways: a browser selection sets
 * SelectedEntity, and a SelectedEntity change is pushed to the browser and to Action.Recipient.
 * Every value change ends in OnModified. Dispose detaches the handler before disposing the
 * browser.
 */
using Lantedor.Platform.Common;
using Lantedor.Platform.Routables;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Actions;
using Lantedor.Synergis.Routables.Actions;
using System;
using System.Windows;
using Action = Lantedor.Synergis.Routables.Actions.Action;

namespace Lantedor.VideoSurveillance.Module.Controls.Actions
{
    /// <summary>
    /// Interaction logic for ActionPtzCtl.xaml
    /// </summary>
    [ActionControl(ActionType.RunPattern, ActionUsage.All)]
    [ActionControl(ActionType.GoToPreset, ActionUsage.All)]
    public partial class ActionPtzCtl : ActionConfigCtlBase
    {
        public static readonly DependencyProperty PtzTextProperty = DependencyProperty.Register("PtzText", typeof(string), typeof(ActionPtzCtl), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Defaults to 1. Each change runs OnPtzValueChanged, which stores the number as PatternId
        /// or PresetId depending on the action type.
        /// </summary>
        public static readonly DependencyProperty PtzValueProperty = DependencyProperty.Register("PtzValue", typeof(int), typeof(ActionPtzCtl), new PropertyMetadata(1, OnPropertyPtzValueChanged));
        /// <summary>
        /// A read-only key, so only this class can set SelectedEntity, while the public getter
        /// reads through SelectedEntityProperty.DependencyProperty.
        /// </summary>
        public static readonly DependencyPropertyKey SelectedEntityProperty = DependencyProperty.RegisterReadOnly("SelectedEntity", typeof(Guid), typeof(ActionPtzCtl), new PropertyMetadata(Guid.Empty, OnPropertySelectedEntityChanged));

        public ActionPtzCtl()
        {
            InitializeComponent();
        }

        public override bool IsStateValid
        {
            get
            {
                // An empty Guid counts as valid only when wildcards are supported, which matches
                // IsEmptyGuidAllowed being set in InitializeEntityBrowser.
                return SelectedEntity != Guid.Empty || SupportsWildcard;
            }
        }

        public string PtzText
        {
            get
            {
                return (string)GetValue(PtzTextProperty);
            }
            set
            {
                SetValue(PtzTextProperty, value);
            }
        }

        public int PtzValue
        {
            get
            {
                return (int)GetValue(PtzValueProperty);
            }
            set
            {
                SetValue(PtzValueProperty, value);
            }
        }

        public Guid SelectedEntity
        {
            get
            {
                return (Guid)GetValue(SelectedEntityProperty.DependencyProperty);
            }
            private set
            {
                SetValue(SelectedEntityProperty, value);
            }
        }

        public override void Dispose()
        {
            // The handler is detached first so the browser holds no reference back to this
            // control, and the field is nulled so a second Dispose skips the browser.
            UnsubscribeEntityBrowser();

            if (m_entityBrowser != null)
            {
                m_entityBrowser.Dispose();
                m_entityBrowser = null;
            }

            base.Dispose();
        }

        private static void OnPropertyPtzValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ActionPtzCtl control = sender as ActionPtzCtl;

            control?.OnPtzValueChanged();
        }

        private static void OnPropertySelectedEntityChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ActionPtzCtl control = sender as ActionPtzCtl;

            control?.OnSelectedEntityChanged();
        }

        private void OnEntityBrowserSelectionChanged(object sender, EventArgs e)
        {
            // Copying only on a difference avoids a round trip, because OnSelectedEntityChanged
            // would otherwise call back into the browser with the value it just reported.
            if (m_entityBrowser != null && SelectedEntity != m_entityBrowser.SelectedEntity)
            {
                SelectedEntity = m_entityBrowser.SelectedEntity;
            }
        }

        private void OnPtzValueChanged()
        {
            // For any other action type the number is not stored, but OnModified is still raised.
            if (this.Action is RunPatternAction)
            {
                ((RunPatternAction)(base.Action)).PatternId = this.PtzValue;
            }
            else if (this.Action is GoToPresetAction)
            {
                ((GoToPresetAction)(base.Action)).PresetId = this.PtzValue;
            }

            OnModified();
        }

        private void OnSelectedEntityChanged()
        {
            if (m_entityBrowser != null && SelectedEntity != m_entityBrowser.SelectedEntity)
            {
                m_entityBrowser.SelectEntity(SelectedEntity);
            }

            // The recipient is updated even when there is no browser, so the action always follows
            // SelectedEntity.
            Action.Recipient = SelectedEntity;

            OnModified();
        }

        public override void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, Action action, ActionUsage actionUsage)
        {
            base.Initialize(workspace, action, actionUsage);

            // The browser is configured and subscribed before UpdateAction, so the recipient
            // loaded there can be shown as selected in it.
            InitializeEntityBrowser();

            if (this.Action is RunPatternAction)
            {
                PtzText = TLanguage.GetString((int)LID.RoleIdPattern);
            }
            else if (this.Action is GoToPresetAction)
            {
                PtzText = TLanguage.GetString((int)LID.RoleIdPreset);
            }

            UpdateAction(action);
        }

        public override void UpdateAction(Action action)
        {
            base.UpdateAction(action);

            // These assignments fire the change callbacks only when the value differs. For
            // example, PatternId 3 with PtzValue still at its default 1 runs OnPtzValueChanged,
            // which writes 3 back to PatternId and raises OnModified.
            SelectedEntity = base.Action.Recipient;

            if (this.Action is RunPatternAction)
            {
                PtzValue = ((RunPatternAction)(this.Action)).PatternId;
                PtzText = TLanguage.GetString((int)LID.RoleIdPattern);
            }
            else if (this.Action is GoToPresetAction)
            {
                PtzValue = ((GoToPresetAction)(this.Action)).PresetId;
                PtzText = TLanguage.GetString((int)LID.RoleIdPreset);
            }
        }

        private void InitializeEntityBrowser()
        {
            m_entityBrowser.Initialize(base.Workspace);

            // With wildcards the browser accepts an empty selection and shows the camera role text
            // in place of a name.
            if (base.SupportsWildcard)
            {
                m_entityBrowser.IsEmptyGuidAllowed = true;
                m_entityBrowser.EmptySelectionMessage = TLanguage.GetString((int)LID.RoleIdCamera);
            }

            // Both type lists are cleared before adding Camera, so repeated initialization leaves
            // exactly one entry in each.
            m_entityBrowser.EntityTypes.Clear();
            m_entityBrowser.ViewType = typeof(EntityBrowserLogicalView);
            m_entityBrowser.SelectableEntityTypes.Clear();

            // Camera is the only listed and only selectable type, with the name and hidden filters
            // applied.
            m_entityBrowser.EntityTypes.Add(EntityType.Camera, EntityFilters.NameFilter, EntityFilters.HiddenFilter);
            m_entityBrowser.SelectableEntityTypes.Add(EntityType.Camera);
            m_entityBrowser.AllowSynchronizedEntities = true;

            // Refresh runs after all settings are in place so the view reflects the camera-only
            // filters.
            m_entityBrowser.Refresh();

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
