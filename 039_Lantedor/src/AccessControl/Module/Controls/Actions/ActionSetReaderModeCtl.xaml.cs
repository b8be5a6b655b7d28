using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Actions;
using Lantedor.Synergis.Routables.Actions;
using System;
using System.Windows;
using System.Windows.Controls;
using Action = Lantedor.Synergis.Routables.Actions.Action;

namespace Lantedor.AccessControl.Module.Controls.Actions
{
    /// <summary>
    /// Implements the action control for <see cref="SetReaderModeAction"/>
    /// </summary>
    [ActionControl(ActionType.SetReaderMode, ActionUsage.KiosksOnly)]
    public partial class ActionSetReaderModeCtl : ActionConfigCtlBase
    {
        #region Dependency Properties

        /// <summary>
        /// Selected entity dependency property
        /// </summary>
        public static readonly DependencyProperty SelectedEntityProperty =
            DependencyProperty.Register(nameof(SelectedEntity), typeof(Guid), typeof(ActionSetReaderModeCtl), new PropertyMetadata(Guid.Empty, OnPropertySelectedEntityChanged));

        /// <summary>
        /// Selected reader mode dependency property
        /// </summary>
        public static readonly DependencyProperty SelectedModeProperty =
            DependencyProperty.Register(nameof(SelectedMode), typeof(DeviceReaderMode), typeof(ActionSetReaderModeCtl), new PropertyMetadata(DeviceReaderMode.Undefined, OnPropertySelectedModeChanged));

        #endregion Dependency Properties

        #region Fields

        private SetReaderModeAction m_action;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ActionSetReaderModeCtl()
        {
            // Initializes the generated XAML code
            InitializeComponent();
        }

        #endregion Constructors

        #region Properties

        /// <inheritdoc />
        public override bool IsStateValid => (SelectedEntity != Guid.Empty || SupportsWildcard) && SelectedMode != DeviceReaderMode.Undefined;

        /// <summary>
        /// Selected recipient entity
        /// </summary>
        public Guid SelectedEntity
        {
            get => (Guid)GetValue(SelectedEntityProperty);
            private set => SetValue(SelectedEntityProperty, value);
        }

        /// <summary>
        /// Get or set the selected reader mode
        /// </summary>
        public DeviceReaderMode SelectedMode
        {
            get => (DeviceReaderMode)GetValue(SelectedModeProperty);
            set => SetValue(SelectedModeProperty, value);
        }

        #endregion Properties

        #region Methods

        /// <inheritdoc/>
        public override void Dispose()
        {
            // The handler is detached before the browser is disposed and dropped, so no selection
            // event reaches this control during teardown.
            UnsubscribeEntityBrowser();

            if (m_entityBrowser != null)
            {
                m_entityBrowser.Dispose();
                m_entityBrowser = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// Method called when the SelectedEntity property value changed
        /// </summary>
        /// <param name="d">The dependency object </param>
        /// <param name="e">Event parameters</param>
        private static void OnPropertySelectedEntityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so the changed instance is recovered from the dependency
            // object.
            if (d is ActionSetReaderModeCtl ctl)
            {
                ctl.OnSelectedEntityChanged();
            }
        }

        /// <summary>
        /// Method called when the SelectedMode property value changed
        /// </summary>
        /// <param name="d">The dependency object </param>
        /// <param name="e">Event parameters</param>
        private static void OnPropertySelectedModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ActionSetReaderModeCtl ctl)
            {
                ctl.OnSelectedModeChanged();
            }
        }

        /// <summary>
        /// Method called when the selection changed in the entity browser
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event parameters</param>
        private void OnEntityBrowserSelectionChanged(object sender, EventArgs e)
        {
            // The equality check stops a loop: setting SelectedEntity calls
            // OnSelectedEntityChanged, which pushes the value back into the browser only when the
            // two differ.
            if (m_entityBrowser != null && SelectedEntity != m_entityBrowser.SelectedEntity)
            {
                SelectedEntity = m_entityBrowser.SelectedEntity;
            }
        }

        /// <summary>
        /// Method called when the selected entity changes
        /// </summary>
        private void OnSelectedEntityChanged()
        {
            // Skipping SelectEntity when the browser already shows this entity keeps a selection
            // made in the browser from being echoed back to it.
            if (m_entityBrowser != null && SelectedEntity != m_entityBrowser.SelectedEntity)
            {
                m_entityBrowser.SelectEntity(SelectedEntity);
            }

            // m_action is null when the action passed to UpdateAction is not a
            // SetReaderModeAction, so this line assumes a SetReaderModeAction was given before any
            // selection change.
            m_action.Recipient = SelectedEntity;

            OnModified();
        }

        /// <summary>
        /// Method called when the selected reader mode changes
        /// </summary>
        private void OnSelectedModeChanged()
        {
            m_action.Mode = SelectedMode;

            OnModified();
        }

        /// <inheritdoc/>
        public override void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, Action action, ActionUsage actionUsage)
        {
            base.Initialize(workspace, action, actionUsage);

            InitializeEntityBrowser();

            // The browser is set up and subscribed before the action values are applied, so the
            // recipient loaded here is also selected in the browser.
            UpdateAction(action);
        }

        /// <inheritdoc/>
        public override void UpdateAction(Action action)
        {
            base.UpdateAction(action);

            // Keeps a null reference when the action is of another type; the properties are then
            // left unchanged.
            m_action = action as SetReaderModeAction;
            if (m_action != null)
            {
                // Assigning these properties raises the change callbacks, which write the same
                // values back to m_action and call OnModified; a WPF callback fires only when the
                // value actually differs from the current one.
                SelectedEntity = m_action.Recipient;
                SelectedMode = m_action.Mode;
            }
        }

        /// <summary>
        /// Initializes the entity browser
        /// </summary>
        private void InitializeEntityBrowser()
        {
            m_entityBrowser.Initialize(Workspace);

            if (SupportsWildcard)
            {
                // With wildcards, an empty Guid is a selectable choice, and the browser shows this
                // message instead of a blank selection.
                m_entityBrowser.IsEmptyGuidAllowed = true;
                m_entityBrowser.EmptySelectionMessage = TLanguage.GetString(345);
            }

            // Initialize the possible entity types from the action's recipient entity types.
            m_entityBrowser.EntityTypes.Clear();
            m_entityBrowser.SelectableEntityTypes.Clear();
            // Only the action's recipient entity types can be listed or picked, which keeps the
            // chosen recipient a type the action accepts.
            foreach (EntityType entityType in Action.RecipientEntityTypes)
            {
                m_entityBrowser.EntityTypes.Add(entityType, new byte[0]);
                m_entityBrowser.SelectableEntityTypes.Add(entityType);
            }

            // Runs after the entity types are filled in, so the mode is chosen from the final type
            // list.
            m_entityBrowser.AutoDetermineMode();
            m_entityBrowser.Refresh();

            // Subscribing last keeps the setup steps above from raising SelectionChanged into this
            // control.
            SubscribeEntityBrowser();
        }

        /// <summary>
        /// Subscribe to entity browser events
        /// </summary>
        private void SubscribeEntityBrowser()
        {
            if (m_entityBrowser != null)
            {
                m_entityBrowser.SelectionChanged += OnEntityBrowserSelectionChanged;
            }
        }

        /// <summary>
        /// Unsubscribe from entity browser events
        /// </summary>
        private void UnsubscribeEntityBrowser()
        {
            if (m_entityBrowser != null)
            {
                m_entityBrowser.SelectionChanged -= OnEntityBrowserSelectionChanged;
            }
        }

        #endregion Methods
    }
}
