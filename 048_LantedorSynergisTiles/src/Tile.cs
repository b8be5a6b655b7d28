/*
 * Shows the content of one tile state through a set of viewer plugins, and turns mouse, touch,
 * context menu and drag-and-drop input into changes to that state and its layout. Setting State
 * swaps the state event subscriptions, hands the state to the sequencer and copies its selection
 * and expansion back onto the tile. ApplyContent builds a plugin context, marks which viewers
 * support it (creating their presenters on first support), then defers the presenter updates, the
 * state update and ContentApplied to the dispatcher. Plugins are loaded lazily from the workspace
 * components, sorted by priority and split into normal and standalone lists. Initialize must run
 * before content is applied, and it freezes ForceInProcess.
 */
using System.Linq;
using System.Windows.Input;
using Lantedor.Diagnostics.Logging;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Monitors;
using Lantedor.Epsilon.Common.Interfaces.Reporting;
using Lantedor.Platform.Common.Configuration;
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Interfaces.Services;
using Lantedor.Platform.Tiles.Overlay;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Overlay;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.Synergis.Tiles.ContextualActions;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Synergis.Tiles.Helpers;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Threading;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Data;
using Lantedor.Windows.Hooks;
using Lantedor.Diagnostics;
using Lantedor.Windows.Data.Diagnostics;
using Lantedor.Windows.Forms;
using Lantedor.Sentinel.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace Lantedor.Synergis.Tiles
{
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Lantedor.Synergis.Common.Interfaces.Contents;
    using Lantedor.Synergis.Common.Interfaces.Monitors;
    using Lantedor.Synergis.Common.Interfaces.Reporting;
    using Lantedor.Synergis.Common.Extensions;
    using Microsoft.Win32;

    /// <summary>
    /// This class is the main component to render any item from the list of element supported in the video section.
    /// </summary>
    public sealed partial class Tile : TilePluginsContainer, IMouseTrack
    {
        #region Enumerations

        /// <summary>
        /// Bit flags passed to GetPlugins to choose which plugin lists to return; a caller can
        /// combine values to ask for several lists at once.
        /// </summary>
        [Flags]
        private enum TileViewerModes : uint
        {
            Normal = 1 << 0,
            Standalone = 1 << 1,
            /// <summary>
            /// All has every bit set, so both the Normal and the Standalone tests in GetPlugins
            /// pass and the result holds the normal plugins followed by the standalone ones.
            /// </summary>
            All = uint.MaxValue
        }

        #endregion

        #region Constants

        /// <summary>
        /// The delay for triggering the auto-hide in seconds
        /// </summary>
        private const int AutoHideControlsDelay = 5;

        #endregion

        #region Variables

        /// <summary>
        /// Per-instance logger, created first in the constructor so that every later step,
        /// including the handlers wired during construction, can trace.
        /// </summary>
        private readonly ILogger m_logger;
        /// <summary>
        /// Set as the last step of Initialize; from then on the ForceInProcess setter throws
        /// instead of changing the mode.
        /// </summary>
        private bool m_isInitialized;
        /// <summary>
        /// Read by Initialize to decide whether the overlay is ignored, and passed to every
        /// presenter created in AddPlugin, so it only has an effect when set before Initialize and
        /// before any plugin view exists.
        /// </summary>
        private bool m_forceInProcess;
        /// <summary>
        /// Content group currently subscribed through SubscribeContent; ApplyContent unsubscribes
        /// this value before replacing it, so at most one group is subscribed at a time.
        /// </summary>
        private ITileContentGroup m_content;
        /// <summary>
        /// Context from the latest ApplyContent call; BuildSupportedPlugins tests every viewer
        /// against it, so it must be assigned before that method runs.
        /// </summary>
        private ITilePluginContext m_context;
        /// <summary>
        /// Becomes true in the finally block of LoadPlugins even when loading throws, so loading is
        /// attempted at most once per tile and a failure leaves whatever viewers were added before
        /// the exception.
        /// </summary>
        private bool m_arePluginsLoaded;
        private bool m_discardEvents;
        /// <summary>
        /// Created on the first StartAutoHideControlsTimer call and reused afterwards; stays null
        /// until the mouse is first detected over the tile.
        /// </summary>
        private DispatcherTimer m_timerAutoHideControls;
        /// <summary>
        /// Viewers without the Standalone attribute, in ascending priority order; only filled by
        /// LoadPlugins.
        /// </summary>
        private readonly ObservableCollection<ITileViewer> m_plugins = new ObservableCollection<ITileViewer>();
        /// <summary>
        /// Viewers marked with the Standalone attribute, in ascending priority order; ApplyContent
        /// gives the first supported one the content on its own and skips all normal plugins.
        /// </summary>
        private readonly ObservableCollection<ITileViewer> m_standalonePlugins = new ObservableCollection<ITileViewer>();
        /// <summary>
        /// Presenter for each viewer that has reported support at least once and produced a view;
        /// viewers that never did have no entry, which is why every lookup uses TryGetValue.
        /// </summary>
        private readonly Dictionary<ITileViewer, TilePluginContentPresenter> m_views = new Dictionary<ITileViewer, TilePluginContentPresenter>();
        /// <summary>
        /// Menu items inserted by AppendContextualActions; kept so the next opening of the menu can
        /// remove exactly these items and leave the ones declared with the tile in place.
        /// </summary>
        private readonly List<MenuItem> m_contextualActions = new List<MenuItem>();
        /// <summary>
        /// Holds the tile's content stack; it also serves as the source of the background and
        /// foreground bindings set up in the constructor.
        /// </summary>
        private readonly TileSequencer m_sequencer = new TileSequencer();
        /// <summary>
        /// True only while OnWorkspaceConnected runs; BuildSupportedPlugins reads it to keep an
        /// existing presenter marked supported instead of dropping it right after a reconnection.
        /// </summary>
        private bool m_workspaceJustConnected;
        #endregion

        #region DependencyProperties

        /// <summary>
        /// This is the dependency property for AreAlarmsAvailable
        /// </summary>
        public static readonly DependencyProperty AreAlarmsAvailableProperty =
            DependencyProperty.Register("AreAlarmsAvailable", typeof(bool), typeof(Tile), new UIPropertyMetadata(false));

        /// <summary>
        /// This is the dependency property for AllowUnpack
        /// </summary>
        public static readonly DependencyProperty AllowUnpackProperty =
            DependencyProperty.Register("AllowUnpack", typeof(bool), typeof(Tile), new PropertyMetadata(true));

        /// <summary>
        /// This is the dependency property for CanvasMode
        /// </summary>
        public static readonly DependencyProperty CanvasModeProperty =
            DependencyProperty.Register("CanvasMode", typeof(bool), typeof(Tile), new PropertyMetadata(true));

        /// <summary>
        /// This is the dependency property key for IsDisconnected
        /// </summary>
        static readonly DependencyPropertyKey IsDisconnectedPropertyKey =
            DependencyProperty.RegisterReadOnly("IsDisconnected", typeof(bool), typeof(Tile), new PropertyMetadata(false));

        /// <summary>
        /// This is the dependency property key for IsDraggingOver
        /// </summary>
        static readonly DependencyPropertyKey IsDraggingOverPropertyKey =
            DependencyProperty.RegisterReadOnly("IsDraggingOver", typeof(bool), typeof(Tile), new PropertyMetadata(false));

        /// <summary>
        /// This is the dependency property for IsExpanded
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(Tile),
                new PropertyMetadata(false, OnPropertyIsExpandedChanged, OnPropertyIsExpandedCoerceValue));

        /// <summary>
        /// This is the dependency property key for IsMouseOverEx
        /// </summary>
        static readonly DependencyPropertyKey IsMouseOverExPropertyKey =
            DependencyProperty.RegisterReadOnly("IsMouseOverEx", typeof(bool), typeof(Tile), new PropertyMetadata(false));

        /// <summary>
        /// This is the dependency property for IsSelected
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(Tile),
                new PropertyMetadata(false, OnPropertyIsSelectedChanged, OnPropertyIsSelectedCoerceValue));

        /// <summary>
        /// This is the dependency property for ShowTileNumber
        /// </summary>
        public static readonly DependencyProperty ShowTileNumberProperty =
            DependencyProperty.Register("ShowTileNumber", typeof(bool), typeof(Tile), new UIPropertyMetadata(true));

        /// <summary>
        /// This is the dependency property for State
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State", typeof(TileState), typeof(Tile), new PropertyMetadata(null, OnPropertyStateChanged));

        /// <summary>
        /// This is the dependency property for TileNumber
        /// </summary>
        public static readonly DependencyProperty TileNumberProperty =
            DependencyProperty.Register("TileNumber", typeof(int), typeof(Tile), new PropertyMetadata(0));

        /// <summary>
        /// This is the dependency property for IsUnpackedState
        /// </summary>
        public static readonly DependencyProperty IsUnpackedStateProperty =
            DependencyProperty.Register("IsUnpackedState", typeof(bool), typeof(Tile), new PropertyMetadata(false));

        /// <summary>
        /// This is the dependency property for IsViewerExtended
        /// </summary>
        public static readonly DependencyProperty IsViewerExtendedProperty =
            DependencyProperty.Register("IsViewerExtended", typeof(bool), typeof(Tile), new PropertyMetadata(false));

        /// <summary>
        /// This is the dependency property for DisplayAutoHideControls
        /// </summary>
        public static readonly DependencyProperty DisplayAutoHideControlsProperty =
            DependencyProperty.Register("DisplayAutoHideControls", typeof(bool), typeof(Tile), new PropertyMetadata(false));
        #endregion

        #region Events

        /// <summary>
        /// Raised from the deferred action queued by ApplyContent(ITilePluginContext), after the
        /// tile state has been updated, so handlers run later than the ApplyContent call that
        /// caused them.
        /// </summary>
        public event EventHandler ContentApplied;
        /// <summary>
        /// Raised by OnIsExpandedChanged after the new value has been copied into State.
        /// </summary>
        public event EventHandler IsExpandedChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether the unpack mode is allowed. This mode will allow to display the content of 
        /// the tile in fullscreen.
        /// </summary>
        public bool AllowUnpack
        {
            // Plain dependency property wrapper; defaults to true per its metadata.
            get { return (bool)GetValue(AllowUnpackProperty); }
            set { SetValue(AllowUnpackProperty, value); }
        }

        /// <summary>
        /// Alarms specific: The alarm feature as a whole is licensed, this is only the user's privilege.
        /// </summary>
        public bool AreAlarmsAvailable
        {
            // Set once by Initialize from the feature availability check; defaults to false before
            // that.
            get { return (bool)GetValue(AreAlarmsAvailableProperty); }
            set { SetValue(AreAlarmsAvailableProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the canvas mode is allowed or not. This mode will allow zoom and pan in regular tile.
        /// </summary>
        public bool CanvasMode
        {
            // Read by drag and drop: a drag counts as coming from a tile only when the source tile
            // has this set, which decides between the copy path and the move path.
            get { return (bool)GetValue(CanvasModeProperty); }
            set { SetValue(CanvasModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets if the tile should be running in its own process or in the same process as Sentinel.
        /// </summary>
        public bool ForceInProcess
        {
            get
            {
                // Plain field rather than a dependency property, so it cannot be bound or styled.
                return m_forceInProcess;
            }
            set
            {
                // Once Initialize has completed, the overlay setting and any presenters already
                // depend on the current value, so later changes are rejected.
                if (m_isInitialized)
                {
                    throw new NotSupportedException("Cannot modify the InProcess mode because the tile is already initialized");
                }
                m_logger.TraceDebug("Force in-process changed from {0} to {1}", m_forceInProcess, value);
                m_forceInProcess = value;
            }
        }

        /// <summary>
        /// Determine whether the tile is disconnected or not.
        /// </summary>
        public bool IsDisconnected
        {
            // Read-only dependency property; its setter goes through the property key and is only
            // called by Connect and Disconnect.
            get { return (bool)GetValue(IsDisconnectedPropertyKey.DependencyProperty); }
            private set { SetValue(IsDisconnectedPropertyKey, value); }
        }

        /// <summary>
        /// Gets whether an object is being dragged over the tile.
        /// </summary>
        public bool IsDraggingOver
        {
            // True while ProcessDragEnter has accepted the dragged data; OnDragLeave and
            // ProcessDrop reset it.
            get { return (bool)GetValue(IsDraggingOverPropertyKey.DependencyProperty); }
            private set { SetValue(IsDraggingOverPropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets if the mouse is over or not over the tile.
        /// </summary>
        public bool IsMouseOverEx
        {
            // Computed from the global mouse tracker hook through IsInsideTile, not from the WPF
            // IsMouseOver flag, and only updated while the tile is loaded, visible and parented.
            get { return (bool)GetValue(IsMouseOverExPropertyKey.DependencyProperty); }
            private set { SetValue(IsMouseOverExPropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets whether the tile is expanded.
        /// </summary>
        public bool IsExpanded
        {
            // Goes through OnIsExpandedCoerceValue, so assigning true on an unselected tile leaves
            // the effective value false.
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the tile is selected or not.
        /// </summary>
        public bool IsSelected
        {
            // Goes through OnIsSelectedCoerceValue, which lets the current State veto or change
            // the requested value.
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Gets whether the tile is in unpacked state.
        /// </summary>
        public bool IsUnpackedState
        {
            // When true, ProcessDragEnter and ProcessDrop both return early, so nothing can be
            // dropped on the tile.
            get { return (bool)GetValue(IsUnpackedStateProperty); }
            set { SetValue(IsUnpackedStateProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the tile is in viewer extended state.
        /// </summary>
        public bool IsViewerExtended
        {
            get { return (bool)GetValue(IsViewerExtendedProperty); }
            set { SetValue(IsViewerExtendedProperty, value); }
        }

        /// <summary>
        /// Set the display of controls (like speed, live button and progress bar.
        /// </summary>
        public bool DisplayAutoHideControls
        {
            // Bound by the view; StartAutoHideControlsTimer sets it to true and the timer tick or
            // a mouse leave sets it back to false.
            get { return (bool)GetValue(DisplayAutoHideControlsProperty); }
            set { SetValue(DisplayAutoHideControlsProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the tile number should be displayed or not.
        /// </summary>
        public bool ShowTileNumber
        {
            get { return (bool)GetValue(ShowTileNumberProperty); }
            set { SetValue(ShowTileNumberProperty, value); }
        }

        /// <summary>
        /// Gets or sets the number of tile (zero based).
        /// </summary>
        public int TileNumber
        {
            // Used as the index into the layout's States list during drops and in SelectTile
            // calls, and shown by ToString.
            get { return (int)GetValue(TileNumberProperty); }
            set { SetValue(TileNumberProperty, value); }
        }

        /// <summary>
        /// The tile sequencer handling the stack of video.
        /// </summary>
        public TileSequencer Sequencer
        {
            // Exposes the readonly sequencer instance; the reference never changes over the tile's
            // life.
            get { return m_sequencer; }
        }

        /// <summary>
        /// The state of the tile content.
        /// </summary>
        public TileState State
        {
            // Setting this runs OnPropertyStateChanged, which moves the event subscriptions from
            // the old state to the new one and syncs selection and expansion.
            get { return (TileState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        /// <summary>
        /// Internal switch whose changes are traced; in the code shown it is only read and written
        /// through this property.
        /// </summary>
        internal bool DiscardEvents
        {
            get { return m_discardEvents; }
            set
            {
                m_logger.TraceDebug("Discard events changed from {0} to {1}", m_discardEvents, value);
                m_discardEvents = value;
            }
        }

        #endregion

        #region Constructors

        public Tile()
        {
            // Created before InitializeComponent so that handlers wired by the markup can already
            // log.
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
            InitializeComponent();
            // The context menu follows the culture's flow direction, so right-to-left cultures get
            // a mirrored menu.
            m_cmsMenu.FlowDirection = Lantedor.Sentinel.Resources.TLanguage.CultureFlowDirection;
            // Every visibility change re-evaluates mouse tracking, so a hidden tile stops
            // receiving tracker callbacks.
            IsVisibleChanged += OnTileIsVisibleChanged;

            // The background follows the Background of the sequencer's current content; while that
            // path cannot be resolved, for example when there is no content, the fallback
            // transparent brush is used.
            Binding backgroundBinding = new Binding();
            backgroundBinding.Source = m_sequencer;
            backgroundBinding.FallbackValue = Brushes.Transparent;
            backgroundBinding.Path = PropertyPathBuilder.Build(ContentProperty, TileContentGroup.BackgroundProperty);
            backgroundBinding.Mode = BindingMode.OneWay;
            SetBinding(BackgroundProperty, backgroundBinding);

            // Same binding shape for the foreground, with white as the fallback brush.
            Binding foregroundBinding = new Binding();
            foregroundBinding.Source = m_sequencer;
            foregroundBinding.FallbackValue = Brushes.White;
            foregroundBinding.Path = PropertyPathBuilder.Build(ContentProperty, TileContentGroup.ForegroundProperty);
            foregroundBinding.Mode = BindingMode.OneWay;
            SetBinding(ForegroundProperty, foregroundBinding);

            // Second visibility handler: it copies the tile's Visibility onto the external host so
            // child windows hide with the tile.
            IsVisibleChanged += OnIsVisibleChanged;
            // Registers the instance with the memory profiler; the finalizer removes it again.
            MemoryProfiler.AddInstance(this);
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Initialize the tile with the workspace: converters, overlays, context menu commands and display settings.
        /// </summary>
        /// <param name="workspace">Workspace</param>
        public override void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            m_logger.TraceDebug("Initializing");
            // The base initialization has to come first because the converters and
            // SubscribeToWorkspace below read the Workspace property.
            base.Initialize(workspace);

            // Alarm availability comes from the feature manager, checked against one fixed feature
            // identifier.
            AreAlarmsAvailable = Lantedor.Synergis.Windows.Data.FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable(new[] { "FA3AC66D-8B8D-426E-8C3E-3B7E46576E48" });

            // Every WorkspaceConverter declared in the tile's resources receives the workspace;
            // resources of any other type are skipped.
            foreach (object resource in Resources.Values)
            {
                WorkspaceConverter converter = resource as WorkspaceConverter;
                if (converter != null)
                {
                    converter.Initialize(Workspace);
                }
            }

            // Hooks the connected and disconnected events; Dispose removes the same handlers
            // through UnsubscribeFromWorkspace.
            SubscribeToWorkspace();

            // The context menu lives outside the tile's visual tree, so it is given the tile's
            // name scope to let names used in its bindings resolve against the tile.
            NameScope.SetNameScope(m_cmsMenu, NameScope.GetNameScope(this));

            // The sequencer and both hosts are initialized here, before any content is applied,
            // since ApplyContent and AddPlugin use m_tileContext and the hosts.
            m_sequencer.Initialize(workspace, this);
            m_overlayHost.Initialize(workspace, this, m_tileContext);
            m_externalHost.Initialize(workspace, m_tileContext);

            // The configure-entity entry is always hidden on this tile.
            m_menuConfigureEntity.Visibility = Visibility.Collapsed;
            // Each menu entry is attached to its workspace command; enabling and execution then go
            // through the command manager.
            m_menuReportIncident.Initialize(workspace, WorkspaceCommands.ReportIncident);
            m_menuRecordIncident.Initialize(workspace, WorkspaceCommands.RecordIncident);
            m_menuToggleExpandTile.Initialize(workspace, WorkspaceCommands.ToggleExpandTile);
            m_menuToggleFullscreenTile.Initialize(workspace, WorkspaceCommands.ToggleFullscreenTile);
            m_menuToggleAlarm.Initialize(workspace, WorkspaceCommands.ToggleAlarmTracking);
            m_menuToggleEvent.Initialize(workspace, WorkspaceCommands.ToggleTracking);
            m_menuLocateMe.Initialize(workspace, WorkspaceCommands.LocateMe);
            m_menuClearTile.Initialize(workspace, WorkspaceCommands.ClearTile);
            // The two tracking entries are shown without icons.
            m_menuToggleAlarm.Icon = null;
            m_menuToggleEvent.Icon = null;
            m_menuNavigateBack.Initialize(workspace, WorkspaceCommands.NavigateBackTile);
            m_menuNavigateForward.Initialize(workspace, WorkspaceCommands.NavigateForwardTile);
            m_menuNavigateHome.Initialize(workspace, WorkspaceCommands.NavigateHomeTile);
            m_menuReload.Initialize(workspace, WorkspaceCommands.ReloadTile);
            m_menuPrevElement.Initialize(workspace, WorkspaceCommands.GotoPrevContentInCycle);
            m_menuNextElement.Initialize(workspace, WorkspaceCommands.GotoNextContentInCycle);
            m_menuTogglePack.Initialize(workspace, WorkspaceCommands.TogglePack);
            m_menuToggleCycling.Initialize(workspace, WorkspaceCommands.ToggleStartStopCycling);

            // The Opened handler rebuilds the contextual actions and refreshes command states each
            // time the menu is shown.
            m_cmsMenu.Opened += OnContextMenuOpened;

            // Borderless presentation removes both the border and the overlay margin, so
            // MeasureOverride then subtracts no border thickness from the render size.
            if (SecuritySuite.Settings.Presentation.BorderlessMode)
            {
                m_tileBorder.BorderThickness = new Thickness(0d);
                m_overlayContentControl.Margin = new Thickness(0d);
            }

            // The overlay is ignored when the tile is forced in process or when plugins may not
            // run in an external process.
            if (ForceInProcess || !TilePluginConfiguration.Current.IsExternalProcessEnabled)
            {
                m_overlayContentControl.IgnoreOverlay = true;
            }

            // Set last, so ForceInProcess stays writable throughout the steps above.
            m_isInitialized = true;
            m_logger.TraceDebug("Initialized");
        }

        #endregion

        #region Events Subscription

        /// <summary>
        /// Subscribe to the specified tile state's events.
        /// </summary>
        /// <param name="state">Tile State</param>
        void SubscribeState(ITileState state)
        {
            // A null state is allowed and simply subscribes nothing, which happens for example
            // when State is cleared during Dispose.
            m_logger.TraceDebug("Subscribe to tile state. Is tile state null ? {0}", state == null);
            if (state != null)
            {
                // Expansion and selection changes are copied back onto the tile's properties; a
                // tailing change reapplies the whole content.
                state.IsExpandedChanged += OnStateIsExpandedChanged;
                state.IsSelectedChanged += OnStateIsSelectedChanged;
                state.IsTailingChanged += OnStateIsTailingChanged;
            }
        }

        /// <summary>
        /// Unsubscribe to the specified tile state's events.
        /// </summary>
        /// <param name="state">Tile State</param>
        void UnsubscribeState(ITileState state)
        {
            // Called with the old value before SubscribeState gets the new one, so the tile never
            // listens to two states at once.
            m_logger.TraceDebug("Unsubscribe to tile state. Is tile state null ? {0}", state == null);
            if (state != null)
            {
                state.IsExpandedChanged -= OnStateIsExpandedChanged;
                state.IsSelectedChanged -= OnStateIsSelectedChanged;
                state.IsTailingChanged -= OnStateIsTailingChanged;
            }
        }

        /// <summary>
        /// Unsubscribe from workspace events
        /// </summary>
        void UnsubscribeFromWorkspace()
        {
            m_logger.TraceDebug("Unsubscribe from workspace");
            // Assumes Workspace is set, which holds once Initialize has run.
            Workspace.Connected -= OnWorkspaceConnected;
            Workspace.Disconnected -= OnWorkspaceDisconnected;
        }

        /// <summary>
        /// Subscribe to the workspace events
        /// </summary>
        void SubscribeToWorkspace()
        {
            m_logger.TraceDebug("Subscribe to workspace");
            Workspace.Connected += OnWorkspaceConnected;
            Workspace.Disconnected += OnWorkspaceDisconnected;
        }

        /// <summary>
        /// Called when the workspace is reconnected. Refresh the content in case of cameras or timeline.
        /// </summary>
        void OnWorkspaceConnected(object sender, LoggedOnEventArgs e)
        {
            // Runs when the workspace logs on again: the content is reapplied and the tile is
            // marked connected.
            m_logger.TraceDebug("Workspace connected.");
            try
            {
                // Only the synchronous part of ApplyContent, which includes BuildSupportedPlugins,
                // sees this flag as true; the deferred update runs after the finally block has
                // cleared it.
                m_workspaceJustConnected = true;
                ApplyContent();
                // Clears IsDisconnected and shows the overlay host again.
                Connect();
            }
            finally
            {
                // Reset in finally, so an exception from ApplyContent or Connect cannot leave the
                // reconnection mode switched on.
                m_workspaceJustConnected = false;
            }
        }

        /// <summary>
        /// Called when the workspace is disconnected.
        /// </summary>
        void OnWorkspaceDisconnected(object sender, LoggedOffEventArgs loggedOffEventArgs)
        {
            // A disconnection only deselects the tile; it does not call Disconnect.
            IsSelected = false;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Append the tile contextual action in the contextual menu.
        /// </summary>
        void AppendContextualActions()
        {
            // Iterates over a copy because items are removed from the menu inside the loop; every
            // menu item must be a Control for the Cast to succeed.
            foreach (Control control in new List<Control>(m_cmsMenu.Items.Cast<Control>()))
            {
                // Only entries this method inserted earlier are removed, so the items declared
                // with the tile stay in place.
                if (m_contextualActions.Contains(control))
                {
                    m_cmsMenu.Items.Remove(control);
                    m_contextualActions.Remove((MenuItem)control);
                }
            }

            // Without a contextual actions service, the menu keeps only its declared items.
            var service = Workspace.Services.Get<IContextualActionsService>();
            if (service != null)
            {
                var context = new TileContextualActionContext(this, State);
                // Actions with a priority from int.MinValue to -1 go at the top in the order
                // returned, at indices 0, 1, 2 and so on.
                var menu1Start = service.BuildMenuItems(context, int.MinValue, -1);
                int menu1Index = 0;
                foreach (MenuItem item in menu1Start)
                {
                    m_cmsMenu.Items.Insert(menu1Index++, item);
                    m_contextualActions.Add(item);
                }

                // Actions with a priority from 0 to int.MaxValue are placed next to the clear-tile
                // entry instead.
                var menuEnd = service.BuildMenuItems(context, 0, int.MaxValue);
                if (menuEnd != null)
                {
                    // Example: with the clear-tile entry at index 7, insertion starts at 6 and
                    // moves down with each item; if the entry is missing, IndexOf gives -1, the
                    // index becomes -2 and is clamped to 0.
                    int menu2Index = m_cmsMenu.Items.IndexOf(m_menuClearTile) - 1; //Strange that to insert far away we need to remove 1.
                    if (menu2Index < 0)
                        menu2Index = 0;
                    foreach (MenuItem item in menuEnd)
                    {
                        m_cmsMenu.Items.Insert(menu2Index++, item);
                        m_contextualActions.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Reapplies the current state's content, which also rebuilds the supported plugin set.
        /// </summary>
        public void ApplyPlugins()
        {
            m_logger.TraceDebug("Applying plugins");
            ApplyContent();
        }

        /// <summary>
        /// This method is used to apply specific content from its state. It is used when we are removing a content from
        /// the tile sequence and we want to show the next one in the sequence.
        /// </summary>
        public void ApplyStateContent()
        {
            m_logger.TraceDebug("Applying state content");
            // Delegates to the sequencer, which holds the content stack.
            m_sequencer.ApplyStateContent();
        }

        /// <summary>
        /// Remove the content of the tile state.
        /// </summary>
        public void Clear()
        {
            m_logger.TraceDebug("Clearing");
            // Does nothing when there is no state; otherwise it clears the state's content rather
            // than touching the plugins directly.
            if (State != null)
            {
                State.Content = null;
            }
        }

        /// <summary>
        /// Clear all the plugins by applying an empty context.
        /// </summary>
        public void ClearPlugins()
        {
            m_logger.TraceDebug("Clearing plugins");
            // Sends the empty context down the same path as any other context.
            ApplyContent(TilePluginContext.Empty);
        }

        internal void Connect()
        {
            m_logger.TraceDebug("Connecting");
            // Shows the overlay host again; Disconnect hides it with Hidden, which keeps its
            // layout space.
            IsDisconnected = false;
            m_overlayHost.Visibility = Visibility.Visible;
        }

        internal void Disconnect()
        {
            m_logger.TraceDebug("Disconnecting");
            IsDisconnected = true;
            m_overlayHost.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Render the plugins of the tile into an image.
        /// </summary>
        /// <returns>The snapshot, or null if the tile has no visible size.</returns>
        public BitmapSource GetSnapshot()
        {
            m_logger.TraceDebug("Getting snapshot");
            RenderTargetBitmap snapshot = null;
            // The overlay host size is truncated to whole pixels, so a host of 0.6 by 300 gives
            // width 0 and no snapshot is made.
            int height = (int)m_overlayHost.ActualHeight;
            int width = (int)m_overlayHost.ActualWidth;
            if (width > 0 && height > 0)
            {
                MemoryPressureHacking.ResetTimers();
                // At 96 DPI one device-independent unit maps to one pixel, so the bitmap is
                // exactly width by height pixels.
                snapshot = new RenderTargetBitmap(width, height, 96d, 96d, PixelFormats.Pbgra32);
                // Normal plugins are drawn before standalone ones, so later drawings cover earlier
                // ones; plugins without a presenter draw nothing.
                ICollection<ITileViewer> plugins = GetPlugins(TileViewerModes.All);
                DrawingVisual visual = new DrawingVisual();
                using (DrawingContext drawingContext = visual.RenderOpen())
                {
                    foreach (ITileViewer plugin in plugins)
                    {
                        TilePluginContentPresenter presenter;
                        if (m_views.TryGetValue(plugin, out presenter))
                        {
                            presenter.DrawToImage(drawingContext, new Size(width, height));
                        }
                    }
                }
                // Rendering happens after the using block has closed the drawing context, which is
                // when the recorded drawing is committed to the visual.
                snapshot.Render(visual);
            }
            return snapshot;
        }

        /// <summary>
        /// When the external host does not reposition and a tile context exists, the render size is
        /// taken from the tile's actual size; the overlay content control is then repositioned and
        /// its visibility refreshed in either case.
        /// </summary>
        public void RepositionOverlay(bool forceRedraw = true)
        {
            m_logger.TraceDebug("Repositionning the overlay ({0})", forceRedraw ? "force redraw" : "not force redraw");
            if (!m_externalHost.Reposition(forceRedraw) && m_tileContext != null)
            {
                m_tileContext.RenderSize = new Size(ActualWidth, ActualHeight);
            }
            m_overlayContentControl.Reposition();
            m_overlayContentControl.UpdateVisibility();
        }

        public void RepaintOverlay()
        {
            m_logger.TraceDebug("Repainting the overlay");
            // Only asks the external host to redraw its child windows; no layout change is made.
            m_externalHost.RedrawChildWindows();
        }

        /// <summary>
        /// Find the tile that contains the specified element, also when the element is hosted in an overlay adorner.
        /// </summary>
        /// <param name="element">Element to start from.</param>
        /// <returns>The tile found or null.</returns>
        public static Tile RetrieveTileFromVisualTree(DependencyObject element)
        {
            // The element is required; the exception carries no parameter name.
            if (element == null)
                throw new ArgumentNullException();

            // The normal case: the tile is a visual ancestor of the element.
            Tile tile = DependencyObjectHelper.FindAncestor<Tile>(element);
            if (tile == null)
            {
                // Content shown in an overlay adorner sits in the adorner layer rather than under
                // the tile, so the search restarts from the adorned element.
                OverlayAdornerContentPresenter presenter = DependencyObjectHelper.FindAncestor<OverlayAdornerContentPresenter>(element);
                if (presenter != null)
                {
                    UIElement adornedElement = presenter.AdornedElement;
                    if (adornedElement != null)
                    {
                        tile = DependencyObjectHelper.FindAncestor<Tile>(adornedElement);
                    }
                }
            }
            return tile;
        }

        public void ToggleExpand()
        {
            // The cast assumes the layout is a TileLayout; expansion is not toggled while the
            // layout shows fullscreen video, and coercion keeps an unselected tile unexpanded.
            if (!((TileLayout)Layout).IsFullscreenVideo)
            {
                IsExpanded = !IsExpanded;
            }
        }

        public void ToggleTracking()
        {
            if (State != null)
            {
                // Does nothing without a state.
                State.IsTracking = !State.IsTracking;
            }
        }

        public override string ToString()
        {
            // Example: a tile with TileNumber 3 gives "Tile #3".
            return string.Format("{0} #{1}", GetType().Name, TileNumber);
        }

        /// <summary>
        /// Fill the reporting menu with the drill down items of the current content and optionally open the context menu.
        /// </summary>
        /// <param name="manuallyOpen">True to open the context menu.</param>
        public void ShowContextMenu(bool manuallyOpen)
        {
            m_logger.TraceDebug("Show context menu ({0})", manuallyOpen ? "manually open" : "no manually open");
            // The reporting submenu is emptied and rebuilt on every call, so it always matches the
            // current content.
            m_miReporting.Items.Clear();
            EnsurePluginsLoaded();

            // State must be non-null here; only the content and the workspace are checked for
            // null.
            ITileContentGroup content = State.Content;
            if (content != null && Workspace != null)
            {
                IReportService reportService = Workspace.Services.Get<IReportService>();
                if (reportService != null)
                {
                    // Drill-down items are sorted by header and copied to a list before being
                    // added to the submenu.
                    foreach (MenuItem menuItem in reportService.GetDrillDownMenuItems(content, true).OrderBy(item => item.Header).ToList())
                    {
                        m_miReporting.Items.Add(menuItem);
                    }
                }
            }

            if (manuallyOpen)
            {
                // Used by the right-button-up handler to open the menu from code.
                m_cmsMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Gets the width/height ratio wanted by the current video content, 4:3 by default.
        /// </summary>
        public double GetDesiredRatio()
        {
            // Default of 4:3, about 1.333.
            double defaultRatio = 4d / 3d;
            double ratio = defaultRatio;
            if (State != null && State.Content != null && State.Content.Current != null && State.Content.Current is IVideoContent)
            {
                IVideoContent videoContent = State.Content.Current as IVideoContent;
                // Example: a 1920 by 1080 rendering dimension gives 1.777; an empty dimension
                // gives 0, which is returned as it is, because only NaN falls back below.
                ratio = videoContent.RenderingDimension.IsEmpty ? 0d : videoContent.RenderingDimension.Width / videoContent.RenderingDimension.Height;
            }

            // A 0 by 0 non-empty dimension divides zero by zero and gives NaN, which leads to the
            // 4:3 default; a zero height with a non-zero width gives infinity, which is returned.
            if (!double.IsNaN(ratio))
                return ratio;
            return defaultRatio;
        }

        internal void ApplyContent(ITileContentGroup content)
        {
            m_logger.TraceDebug("Applying content");
            // Builds the context from explicit content instead of the state's current content; the
            // layout, state and tile context are the same as in the parameterless overload.
            TilePluginContext context = new TilePluginContext(Layout, State, content, m_tileContext);
            ApplyContent(context);
        }

        protected override void ApplyContent()
        {
            m_logger.TraceDebug("Applying current content.");

            //Retrieve the state of the tile.
            ITileContentGroup content = null;
            // Without a state the context carries null content, which takes the clearing path of
            // the deferred action.
            if (State != null)
                content = State.Content;

            TilePluginContext context = new TilePluginContext(Layout, State, content, m_tileContext);
            ApplyContent(context);
        }

        protected override void ApplyContent(ITilePluginContext context)
        {
            // The guard avoids building the detailed trace entry when debug tracing is off.
            if (m_logger.IsDebugEnabled)
            {
                m_logger.TraceDebug(new TraceEntry("Applying content...").SetDetailedMessage("Context details : {0}", context));
            }

            // Every presenter gets PreUpdate before the context changes; an exception from one is
            // shown in a message box and the loop moves on to the next presenter.
            foreach (var plugin in GetPlugins(TileViewerModes.All))
            {
                try
                {
                    TilePluginContentPresenter contentPresenter;
                    if (m_views.TryGetValue(plugin, out contentPresenter))
                    {
                        contentPresenter.PreUpdate();
                    }
                }
                catch (Exception ex)
                {
                    EmoMessageBox.ShowException(ex);
                }
            }

            // Must be assigned before BuildSupportedPlugins, which tests each viewer against
            // m_context.
            m_context = context;

            // This can create presenters through AddPlugin, so the lookups in the deferred action
            // below can find viewers that just became supported.
            BuildSupportedPlugins();

            // The old group is unsubscribed before the new one is stored, keeping only the current
            // group subscribed.
            UnsubscribeContent(m_content);
            ITileContentGroup content = context.ContentGroup;
            m_content = content;
            SubscribeContent(m_content);

            // The current state is captured now, so the deferred action updates the state that was
            // current when this method ran, even if State changes before the action executes.
            var state = State;

            // The size is only pushed when both sides are at least one pixel after truncation and
            // neither is NaN.
            if (State != null && (int)this.ActualWidth != 0 && (int)this.ActualHeight != 0 && !Double.IsNaN(ActualWidth) && !Double.IsNaN(ActualHeight))
            {
                State.Size = new Size(ActualWidth, ActualHeight);
            }

            var applyContentExe = new Action(() =>
            {
                // With no content, every presenter, normal and standalone, is updated with the
                // context so each one clears.
                if (content == null)
                {
                    m_logger.TraceDebug("Applying content >> Clearing all plugin tiles because empty content.");
                    foreach (var plugin in GetPlugins(TileViewerModes.All))
                    {
                        TilePluginContentPresenter contentPresenter;
                        if (m_views.TryGetValue(plugin, out contentPresenter))
                        {
                            contentPresenter.Update(context);
                        }
                    }
                }
                else
                {
                    // Standalone plugins are checked in priority order and the first one that
                    // supports the context handles it alone.
                    foreach (var plugin in GetPlugins(TileViewerModes.Standalone))
                    {
                        try
                        {
                            if (plugin.IsSupported(context))
                            {
                                m_logger.TraceDebug("Applying content >> Updating standalone plugin (type = {0}) to context.", plugin.Type);
                                TilePluginContentPresenter contentPresenter;
                                if (m_views.TryGetValue(plugin, out contentPresenter))
                                {
                                    contentPresenter.Update(context);
                                }
                                // This return leaves the whole deferred action, so the normal
                                // plugins, state.Update, ContentApplied and the locate-me refresh
                                // are not run when a standalone plugin takes the content.
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing standalone plugin is reported and the search moves on to
                            // the next standalone plugin.
                            EmoMessageBox.ShowException(ex);
                        }
                    }

                    m_logger.TraceDebug("Applying content >> Updating all plugins to context.");
                    // Every normal plugin that has a presenter is updated, including ones
                    // currently marked unsupported; BuildSupportedPlugins has already set each
                    // presenter's IsSupported flag.
                    foreach (var plugin in GetPlugins(TileViewerModes.Normal))
                    {
                        try
                        {
                            TilePluginContentPresenter contentPresenter;
                            if (m_views.TryGetValue(plugin, out contentPresenter))
                            {
                                contentPresenter.Update(context);
                            }
                        }
                        catch (Exception ex)
                        {
                            EmoMessageBox.ShowException(ex);
                        }
                    }
                }

                if (state != null)
                {
                    m_logger.TraceDebug("Applying content >> Updating tile state.");
                    // The state is updated after the plugins, so state listeners see presenters
                    // that already hold the new content.
                    state.Update(context);
                }

                if (ContentApplied != null)
                {
                    m_logger.TraceDebug("Applying content >> Raising ContentApplied event.");
                    ContentApplied(this, EventArgs.Empty);
                }

                // The locate-me entry's visibility binding is re-read so it follows the new
                // content; if the entry has no binding the call is skipped.
                BindingExpressionBase locateMeVisibilityBindingExpression = BindingOperations.GetBindingExpressionBase(m_menuLocateMe, VisibilityProperty);
                locateMeVisibilityBindingExpression?.UpdateTarget();
            });

            // Queued at Loaded priority, so ApplyContent returns before any presenter is updated
            // and ContentApplied fires later.
            Dispatcher.BeginInvoke(applyContentExe, DispatcherPriority.Loaded);
        }

        /// <summary>
        /// Browse all the plugins and store a list of supported plugins.
        /// </summary>
        void BuildSupportedPlugins()
        {
            m_logger.TraceDebug("Building supported plugins.");
            // Standalone viewers are processed before normal ones, both in priority order.
            IEnumerable<ITileViewer> standalonePlugins = GetPlugins(TileViewerModes.Standalone);
            BuildSupportedPlugins(standalonePlugins);
            IEnumerable<ITileViewer> normalPlugins = GetPlugins(TileViewerModes.Normal);
            BuildSupportedPlugins(normalPlugins);
        }

        /// <summary>
        /// Browse all the plugins and store a list of supported plugins.
        /// </summary>
        void BuildSupportedPlugins(IEnumerable<ITileViewer> viewers)
        {
            if (viewers == null)
                throw new ArgumentNullException("viewers");

            foreach (ITileViewer viewer in viewers)
            {
                try
                {
                    bool supportedByPresenter = false;
                    // A supported viewer gets a presenter on first support; AddPlugin ignores
                    // viewers that already have one.
                    if (viewer.IsSupported(m_context))
                    {
                        AddPlugin(viewer);
                        supportedByPresenter = true;
                    }
                    else if (m_workspaceJustConnected && m_views.ContainsKey(viewer))
                    {
                        // After a reconnection, a viewer with a presenter stays marked supported
                        // and is checked again later: the work scheduler is called with the
                        // argument 10000, then the check is marshalled back to the dispatcher for
                        // that single viewer; by then the reconnection flag is false, so a viewer
                        // that is still unsupported is marked unsupported.
                        supportedByPresenter = true;
                        GlobalWorkScheduler.QueueWorkItem(() =>
                        {
                            Dispatcher.BeginInvoke((Action)(() =>
                            {
                                // Reruns this overload with a sequence holding only this viewer.
                                BuildSupportedPlugins(viewer.ObjectToList());
                            }));
                        }, 10000);
                    }

                    TilePluginContentPresenter contentPresenter;
                    if (m_views.TryGetValue(viewer, out contentPresenter))
                    {
                        // Every viewer that has a presenter gets its flag refreshed, including
                        // false, so an existing presenter can switch off without being removed.
                        contentPresenter.IsSupported = supportedByPresenter;
                    }
                }
                catch (Exception ex)
                {
                    // A failing viewer is reported and the remaining viewers are still processed.
                    EmoMessageBox.ShowException(ex);
                }
            }
        }

        /// <summary>
        /// Load plugins if their wasn't done already.
        /// </summary>
        internal void EnsurePluginsLoaded()
        {
            // Loading happens on first demand, from GetPlugins, ShowContextMenu or ApplyContent.
            if (!m_arePluginsLoaded)
            {
                LoadPlugins();
            }
        }

        ICollection<ITileViewer> GetPlugins(TileViewerModes modes)
        {
            // Every plugin query triggers the lazy load, so callers never see empty lists just
            // because loading has not happened yet.
            EnsurePluginsLoaded();

            // A new list is returned on each call, so callers iterate a snapshot rather than the
            // stored collections.
            List<ITileViewer> plugins = new List<ITileViewer>();
            if ((modes & TileViewerModes.Normal) == TileViewerModes.Normal)
                plugins.AddRange(m_plugins);

            if ((modes & TileViewerModes.Standalone) == TileViewerModes.Standalone)
                plugins.AddRange(m_standalonePlugins);

            return plugins;
        }

        static bool IsExternalViewerPlugin(ITileViewerView view)
        {
            if (view == null)
                throw new ArgumentNullException("view");

            // Only views that implement the external view interface and have it enabled are hosted
            // as external child windows.
            IExternalTileViewerView externalView = view as IExternalTileViewerView;
            return externalView != null && externalView.IsExternalViewEnabled;
        }

        /// <summary>
        /// Determines wether the specified plugin is standalone or not.
        /// </summary>
        /// <param name="plugin">Plugin to test.</param>
        /// <returns>True if the plugin is standalone; false otherwise.</returns>
        static bool IsStandalonePlugin(ITilePlugin plugin)
        {
            if (plugin == null)
                throw new ArgumentNullException("plugin");

            // The attribute is also found when declared on a base class of the plugin type.
            return plugin.GetType().GetCustomAttributes(typeof(StandaloneAttribute), true).Length > 0;
        }

        /// <summary>
        /// Load all the plugins found in the software.
        /// </summary>
        void LoadPlugins()
        {
            m_logger.TraceDebug("Loading plugins.");
            // The menu's bindings resolve against the tile from this point on.
            m_cmsMenu.DataContext = this;

            Stopwatch loadPlugins = new Stopwatch();
            try
            {
                ApplicationDiagnostic.EnterScope(string.Format("Tile: Loading plugins of tile #{0}", this.TileNumber));
                loadPlugins.Start();
                List<ITileViewer> sorted = new List<ITileViewer>();
                // Only workspace components registered under the tile view builder category are
                // considered, and those that are not viewers are skipped.
                foreach (Lantedor.Workspace.Components.IComponent item in Workspace.Components[Components.TileViewBuilder])
                {
                    if (item is ITileViewer)
                        sorted.Add((ITileViewer)item);
                }

                // Lower Priority values come first; List.Sort is not stable, so viewers with equal
                // priority have no guaranteed relative order.
                sorted.Sort((ITileViewer first, ITileViewer second) => { return first.Priority.CompareTo(second.Priority); });

                foreach (var tileViewer in sorted)
                {
                    if (IsStandalonePlugin(tileViewer))
                    {
                        m_standalonePlugins.Add(tileViewer);
                    }
                    else
                    {
                        m_plugins.Add(tileViewer);
                    }
                }
            }
            catch (Exception ex)
            {
                // A loading failure is only logged; the tile keeps working with the viewers added
                // before the exception.
                m_logger.TraceWarning(ex, "Exception while loading plugins.");
            }
            finally
            {

                // Marked loaded even after a failure, so loading is not retried.
                m_arePluginsLoaded = true;
                loadPlugins.Stop();
                ApplicationDiagnostic.TraceFormat("Tile #{0}: plugins loaded (it took {1} ms)", this.TileNumber, loadPlugins.ElapsedMilliseconds);
                ApplicationDiagnostic.ExitScope();
            }
        }

        void UpdateMouseTracking()
        {
            // The tile is tracked only while it is visible and has a visual parent; changes in
            // either condition go through this method.
            if (this.IsVisible && this.VisualParent != null)
            {
                // Start tracking is new ref is being added. Mouse tracker is counting refs.
                MouseTracker.StartTrackingMouse(this);
            }
            else
            {
                // Stop tracking if the ref is being removed. Mouse tracker is counting refs.
                MouseTracker.StopTrackingMouse(this);
            }
        }

        /// <summary>
        /// Called when the context menu is opened. That allow to personalize its content depending on the user privileges
        /// and policy.
        /// </summary>
        void OnContextMenuOpened(object sender, RoutedEventArgs routedEventArgs)
        {
            m_logger.TraceDebug("Opening context menu.");
            // Contextual actions are rebuilt before separators are tidied, so the separator pass
            // sees the final item list.
            AppendContextualActions();

            ITileState tileState = null;
            var tileLayout = Layout;
            if (tileLayout != null)
            {
                // The command parameters come from the layout's selected state, which is not
                // necessarily this tile's state.
                tileState = tileLayout.SelectedState;
            }

            ContextMenuHelper.HideUselessSeparators(m_cmsMenu);
            // Invalidating each command with its parameter makes the menu entries re-evaluate
            // whether they are enabled.
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.RecordIncident, tileLayout);
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ToggleTracking, tileState);
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ToggleAlarmTracking, tileState);
            // LocateMe is only invalidated when a selected state exists, since its parameter is
            // that state's content.
            if (tileState != null)
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.LocateMe, tileState.Content);
        }

        /// <summary>
        /// Called when the <see cref="IsExpanded"/> flag changed.
        /// </summary>
        void OnIsExpandedChanged()
        {
            // Assumes State is non-null; the tile's new value is pushed into the state before
            // listeners are notified.
            m_logger.TraceDebug("Is expanded changed from {0} to {1}.", State.IsExpanded, IsExpanded);
            State.IsExpanded = IsExpanded;

            if (IsExpandedChanged != null)
            {
                IsExpandedChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when the value of the <see cref="IsExpanded"/> dependency property is about to change, so the callback can coerce it.
        /// </summary>
        /// <param name="baseValue">Base value</param>
        bool OnIsExpandedCoerceValue(bool baseValue)
        {
            // Example: setting IsExpanded to true on an unselected tile coerces it to false; once
            // selected, the requested value goes through unchanged.
            if (!this.IsSelected)
                return false;
            return baseValue;
        }

        /// <summary>
        /// Called when the <see cref="IsSelected"/> flag changed.
        /// </summary>
        void OnIsSelectedChanged()
        {
            m_logger.TraceDebug("Is selected changed from {0} to {1}.", State.IsSelected, IsSelected);
            // The tile takes keyboard focus only when it becomes selected while its data context's
            // monitor is the workspace's active monitor.
            State.IsSelected = IsSelected;
            bool isActiveMonitor = false;
            IMonitorContext context = DataContext as IMonitorContext;
            if (context != null)
            {
                isActiveMonitor = context.Monitor == Workspace.ActiveMonitor;
            }

            if (IsSelected && isActiveMonitor)
            {
                Keyboard.Focus(this);
            }
        }

        /// <summary>
        /// Called when the value of the <see cref="IsSelected"/> dependency property is about to change, so the callback can coerce it.
        /// </summary>
        /// <param name="baseValue">Base value.</param>
        bool OnIsSelectedCoerceValue(bool baseValue)
        {
            // Without a state the requested value is used as it is; otherwise the state decides
            // the effective value.
            return State?.OnIsSelectedCoerceValue(baseValue) ?? baseValue;
        }

        /// <summary>
        /// Called when the State is changed.
        /// </summary>
        void OnStateChanged()
        {
            if (m_logger.IsDebugEnabled)
            {
                m_logger.TraceDebug(new TraceEntry("State changed...").SetDetailedMessage("State changed from {0} to {1}.", m_sequencer.State, State));
            }

            // The sequencer follows the new state before the flags are copied.
            m_sequencer.State = State;
            if (State != null)
            {
                // IsSelected is copied before IsExpanded because expansion coercion reads
                // IsSelected; in the other order an expanded state would be coerced to false on a
                // tile still marked unselected.
                IsSelected = State.IsSelected;
                IsExpanded = State.IsExpanded;
            }
        }

        /// <summary>
        /// Used to trigger the display of auto-hide controls.
        /// </summary>
        void StartAutoHideControlsTimer()
        {
            // Each call shows the controls and restarts the five-second countdown, so ongoing
            // mouse activity keeps them visible.
            DisplayAutoHideControls = true;
            if (m_timerAutoHideControls == null)
            {
                m_timerAutoHideControls = new DispatcherTimer(
                    TimeSpan.FromSeconds(AutoHideControlsDelay),
                    DispatcherPriority.Background,
                    OnTimerAutoHideControls,
                    this.Dispatcher);
            }
            else
            {
                // Stopping before Start restarts the interval from zero instead of keeping the
                // time already elapsed.
                m_timerAutoHideControls.Stop();
            }

            m_timerAutoHideControls.Start();
        }

        /// <summary>
        /// Stop auto-hide controls timer.
        /// </summary>
        void StopAutoHideControlsTimer()
        {
            DisplayAutoHideControls = false;
            // Hides the controls right away; the timer is stopped only when it exists and is
            // running.
            if (m_timerAutoHideControls != null && m_timerAutoHideControls.IsEnabled)
            {
                m_timerAutoHideControls.Stop();
            }
        }

        void OnTimerAutoHideControls(object sender, EventArgs e)
        {
            // The tick hides the controls and stops the timer, so it fires once per restart.
            StopAutoHideControlsTimer();
        }
        #endregion

        #region Overridden Methods

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            m_logger.TraceDebug("Mouse double-clicked.");
            // The base handler runs first; the expand toggle happens afterwards unless the click
            // came from an excluded control.
            base.OnMouseDoubleClick(e);

            // If we double click on the scrollbar, we do not want to toggle expand tile.
            FrameworkElement originalSource = e.OriginalSource as FrameworkElement;
            // Double clicks whose source lies inside a scrollbar, text box or button are left to
            // that control and do not toggle expansion.
            if (originalSource != null)
            {
                if (DependencyObjectHelper.FindAncestor<ScrollBar>(originalSource) != null)
                    return;

                if (DependencyObjectHelper.FindAncestor<TextBoxBase>(originalSource) != null)
                    return;

                if (DependencyObjectHelper.FindAncestor<ButtonBase>(originalSource) != null)
                    return;
            }

            // Expansion goes through the workspace command with the state's content as parameter;
            // State must be non-null here.
            Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleExpandTile, State.Content);
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            m_logger.TraceDebug("Mouse left button down.");
            // The tile takes focus before base handling, so keyboard commands then target it.
            Focus();
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            m_logger.TraceDebug("Mouse right button down.");
            // The menu is filled and opened on button release, and the event is marked handled
            // before the base runs.
            ShowContextMenu(true);
            e.Handled = true;
            base.OnMouseRightButtonUp(e);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            m_logger.TraceDebug("Preview mouse down.");
            base.OnMouseDown(e);

            // Selection only changes when the tile has a state.
            TileState tileState = State;
            if (tileState == null)
                return;

            // The exact comparison means Ctrl alone toggles; Ctrl plus Shift falls to the else
            // branch and simply selects.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (State.IsSelected)
                {
                    // When Ctrl-clicking a selected tile, a button anywhere between the click
                    // source and the root blocks the toggle, so Ctrl-clicking a button does not
                    // deselect the tile.
                    for (DependencyObject currs = e.OriginalSource as DependencyObject; currs != null; currs = VisualTreeHelper.GetParent(currs))
                    {
                        if (currs as ButtonBase != null)
                            return;
                    }
                }

                // Outside that case Ctrl toggles selection; a plain click always selects.
                tileState.IsSelected = !State.IsSelected;
            }
            else
            {
                tileState.IsSelected = true;
            }
        }

        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            m_logger.TraceDebug("Preview touch down.");
            base.OnPreviewTouchDown(e);

            if (State == null)
                return;

            // Same rule as the mouse, without the button check.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                State.IsSelected = !State.IsSelected;
            }
            else
            {
                State.IsSelected = true;
            }
        }

        /// <summary>
        /// The available size is returned unchanged as the desired size; the render size is only
        /// computed while its width or height truncates to zero.
        /// </summary>
        protected override Size MeasureOverride(Size actualSize)
        {
            //Since our background is totaly blurred, we take into account the exact dimension of the drawing surface (rendersize)
            //instead of the viewercanvas size.
            //Note that when the background if fully solid, this is not required.

            if ((int)m_tileContext.RenderSize.Width == 0 || (int)m_tileContext.RenderSize.Height == 0)
            {
                // Example: 200 by 150 available, host margins 1 and 1 on each axis and a border of
                // 1 on each side gives a render size of 196 by 146; the values are clamped so they
                // never go below zero.
                double externalBorderThickness = m_externalHost.Margin.Left + m_externalHost.Margin.Right +
                                                 m_tileBorder.BorderThickness.Left + m_tileBorder.BorderThickness.Right;
                double renderWidth = actualSize.Width - externalBorderThickness;

                double externalBorderHeight = m_externalHost.Margin.Top + m_externalHost.Margin.Bottom +
                                              m_tileBorder.BorderThickness.Top + m_tileBorder.BorderThickness.Bottom;
                double renderHeight = actualSize.Height - externalBorderHeight;

                renderWidth = Math.Max(renderWidth, 0);
                renderHeight = Math.Max(renderHeight, 0);
                m_tileContext.RenderSize = new Size(renderWidth, renderHeight);
            }

            // The state's size is refreshed on every measure pass.
            if (State != null)
            {
                State.Size = actualSize;
            }
            return actualSize;
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            // Mouse tracking is re-evaluated whenever the tile enters or leaves a visual parent.
            UpdateMouseTracking();
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            m_logger.TraceDebug("Drag enter.");
            // Enter and over share the same evaluation, so the accepted effect is recomputed as
            // the cursor or key state changes.
            ProcessDragEnter(e);
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            m_logger.TraceDebug("Drag leave.");
            // Only clears the dragging flag; the base handler is not called.
            IsDraggingOver = false;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            m_logger.TraceDebug("Drag over.");
            base.OnDragOver(e);
            ProcessDragEnter(e);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            m_logger.TraceDebug("Drag drop.");
            ProcessDrop(e);
        }

        void ProcessDragEnter(DragEventArgs e)
        {
            // Starts from None; only an accepted path sets another effect.
            e.Effects = DragDropEffects.None;

            // A null state is really bad, we cant really do what the user wants
            if (State == null)
            {
                // With no state the event is left unhandled, so an ancestor may still handle it.
                m_logger.TraceInformation("The user dragged an object over a tile without a state.");
                return;
            }

            //Check if the tile is not locked
            if (State.IsLocked)
            {
                // A locked tile marks the event handled with no effect, which stops it there.
                e.Handled = true;
                return;
            }

            //Check if the user as the privilege to edit the layout.
            if (Workspace.Proxy == null || (Workspace.Proxy.IsLoggedOn && !Workspace.Privileges.HasPrivilege(Lantedor.Synergis.Common.Enumerations.Privilege.ChangeTileContext)))
            {
                // Rejected when there is no proxy, or when logged on without the change-tile
                // privilege; when a proxy exists but nobody is logged on, the check passes.
                m_logger.TraceDebug("The user dragged an object over a tile which could not handle content.");
                e.Handled = true;
                return;
            }

            // if the tile is in unpacked state, do not allow drag/drop
            if (IsUnpackedState)
            {
                // Unpacked tiles refuse the drag without marking the event handled.
                m_logger.TraceDebug("The user dragged an object over a tile which is in unpacked state.");
                return;
            }


            ITileContentGroup content = DragDropHelper.ExtractContent(Workspace, e.Data);
            var layout = Layout;
            if (layout != null)
            {
                var dragSource = DragDropHelper.ExtractDragSource(e.Data);
                var dragSourceLayout = DragDropHelper.ExtractSourceLayout(e.Data);
                // Accepted when the drag source is valid for this tile, or whenever the drag comes
                // from a different layout.
                if (DragDropHelper.IsValidDragSource(this, dragSource) || dragSourceLayout != Layout)
                {
                    //Check if the content of the tile supports the dragged content.
                    if (layout.IsContentSupported(content))
                    {
                        Tile tileDragSource = dragSource as Tile;
                        // A drag counts as coming from a tile only when the source is a Tile with
                        // CanvasMode on.
                        var isDragFromTile = (tileDragSource != null) && tileDragSource.CanvasMode;

                        // If either the current or the dragged content is alarm content and the
                        // state's alarm is armed, the drag is refused.
                        if (State.Content is IAlarmContent || content is IAlarmContent)
                        {
                            if (State.IsAlarmArmed) //Block alarm override/overwrite if tile has alarm in it.
                            {
                                e.Handled = true;
                                return;
                            }
                        }

                        // Copy for drags not from a tile or with Ctrl held; Move when from a tile
                        // and the layout may clear the source tile; any other case is refused.
                        if (!isDragFromTile || ((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey))
                        {
                            e.Effects = DragDropEffects.Copy;
                        }
                        else if (isDragFromTile && Layout.CanClearTile(tileDragSource.State))
                        {
                            e.Effects = DragDropEffects.Move;
                        }
                        else
                        {
                            e.Handled = true;
                            return;
                        }

                        // Link is added to any accepted effect, giving Copy plus Link or Move plus
                        // Link.
                        if (e.Effects != DragDropEffects.None)
                            e.Effects |= DragDropEffects.Link;

                        // Only an accepted drag raises the dragging flag; drag leave or drop
                        // clears it.
                        IsDraggingOver = true;

                        e.Handled = true;
                    }
                }
            }
        }

        void ProcessDrop(DragEventArgs e)
        {
            // A null state is really bad, we cant really do what the user wants
            if (State == null)
            {
                // Drop repeats the guards for a null state, a lock and the unpacked state.
                m_logger.TraceInformation("The user dropped an object over a tile which has a null state.");
                return;
            }

            // Check if the tile is not locked
            if (State.IsLocked)
            {
                return;
            }

            // if the tile is in unpacked state, do not allow drag/drop
            if (IsUnpackedState)
            {
                m_logger.TraceDebug("The user dropped an object over an unpacked tile.");
                return;
            }

            // The target tile number is captured once and used as the index into layout.States and
            // for selection.
            int selectedTileNumber = TileNumber;

            ITileContentGroup content = DragDropHelper.ExtractContent(Workspace, e.Data);
            var layout = Layout;
            if (layout != null && layout.IsContentSupported(content))
            {
                Focus();
                Tile dragSource = DragDropHelper.ExtractDragSource(e.Data) as Tile;
                var isDragFromTile = (dragSource != null) && dragSource.CanvasMode;
                // Here the key states must equal the Control key exactly.
                if (!isDragFromTile || e.KeyStates == DragDropKeyStates.ControlKey)
                {
                    // The copy is refused only when the target state's alarm is armed and the
                    // dropped content is alarm content.
                    if (!layout.States[selectedTileNumber].IsAlarmArmed || !(content is IAlarmContent))
                    {
                        m_logger.TraceDebug("Applying dragged content to layout.");
                        // The selected state is saved, the target tile is selected and then the
                        // content is applied; a TileLayout also receives whether the drag came
                        // from outside a tile.
                        layout.SaveSelectedState();
                        layout.SelectTile(selectedTileNumber);

                        TileLayout tileLayout = layout as TileLayout;
                        if (tileLayout != null)
                        {
                            tileLayout.ApplyContent(content, TileNumber, !isDragFromTile);
                        }
                        else
                        {
                            layout.ApplyContent(content, TileNumber);
                        }
                    }
                    else
                    {
                        m_logger.TraceDebug("Could not drag content to layout.");
                    }
                }
                else
                {
                    // Tile-to-tile move without Ctrl.
                    m_logger.TraceDebug("Dragging between tiles.");
                    var sourceLayout = DragDropHelper.ExtractSourceLayout(e.Data);
                    // An incident recording in either the source or the target tile blocks a move
                    // within the same layout.
                    bool recordingIncident = dragSource.State.IsRecordingIncident || State.IsRecordingIncident;
                    if (sourceLayout == layout && !recordingIncident)
                    {
                        // Alarm content in the same layout: nothing happens if the target is
                        // armed; an armed source is cloned so it keeps its content; otherwise the
                        // content is moved.
                        if (content is IAlarmContent)
                        {
                            if (sourceLayout.States[selectedTileNumber].IsAlarmArmed == false)
                            {
                                if (sourceLayout.States[dragSource.TileNumber].IsAlarmArmed) //Needs cloning.
                                {
                                    layout.ApplyContent(dragSource.m_sequencer.Content.Clone(true), selectedTileNumber);
                                }
                                else
                                {
                                    layout.MoveContent(dragSource.m_sequencer.Content, selectedTileNumber);
                                }
                            }
                        }
                        else
                        {
                            // Non-alarm content within the same layout is always moved.
                            layout.MoveContent(dragSource.m_sequencer.Content, selectedTileNumber);
                        }
                    }
                    else if (sourceLayout != layout && sourceLayout != null && sourceLayout.SelectedState != null)
                    {
                        // Across layouts, the source layout's selected state supplies the content
                        // and is then cleared, which makes the move.
                        layout.ApplyContent(sourceLayout.SelectedState.Content, selectedTileNumber);
                        sourceLayout.SelectedState.Content = null;
                    }
                }

                // The target is selected again after the content change, so selection ends on the
                // drop target.
                layout.SelectTile(selectedTileNumber);
                e.Handled = true;

            }
            else if (m_logger.IsDebugEnabled)
            {
                // An unsupported drop leaves the event unhandled and only traces when debug is on.
                m_logger.TraceDebug(new TraceEntry("The user dropped an object over a tile that does not support this content...").SetDetailedMessage("Layout is {0}, content is {1}", layout, content));
            }

            // Reset on every path that gets past the early returns.
            IsDraggingOver = false;
        }
        #endregion

        #region DependencyPropertiesEvent Handlers

        static void OnPropertyIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Tile tile = d as Tile;
            if (tile != null)
            {
                // Forwards the change to the instance.
                tile.OnIsExpandedChanged();
            }
        }

        static object OnPropertyIsExpandedCoerceValue(DependencyObject d, object baseValue)
        {
            Tile tile = d as Tile;
            if (tile != null)
            {
                // Non-Tile owners keep the base value.
                return tile.OnIsExpandedCoerceValue((bool)baseValue);
            }
            return baseValue;
        }

        static void OnPropertyIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Tile tile = d as Tile;
            if (tile != null)
            {
                tile.OnIsSelectedChanged();
            }
        }

        static object OnPropertyIsSelectedCoerceValue(DependencyObject d, object baseValue)
        {
            Tile tile = d as Tile;
            if (tile != null)
            {
                // Forwards coercion to the instance, which consults the state.
                return tile.OnIsSelectedCoerceValue((bool)baseValue);
            }
            return baseValue;
        }

        static void OnPropertyStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Tile tile = d as Tile;
            if (tile != null)
            {
                // The order matters: unsubscribe from the old state, subscribe to the new one,
                // then sync the tile from it.
                tile.UnsubscribeState(e.OldValue as TileState);
                tile.SubscribeState(e.NewValue as TileState);
                tile.OnStateChanged();
            }
        }

        /// <summary>
        /// Called just after the tile has been added or removed from the tile world.
        /// </summary>
        void OnTileIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            m_logger.TraceDebug("Tile visiblity changed from {0} to {1}.", e.OldValue, e.NewValue);
            // Visibility changes re-run mouse tracking.
            UpdateMouseTracking();
        }

        void OnTilePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //Be sure that if some action has to be done depending on the current tile, be sure to do it BEFORE this function.
            var layout = Layout;
            if (layout != null)
            {
                // Selects this tile in the layout before children handle the press, since preview
                // events tunnel from the root down.
                layout.SelectTile(this.TileNumber);
            }
        }

        void OnStateIsExpandedChanged(object sender, EventArgs e)
        {
            m_logger.TraceDebug("State is expanded changed from {0} to {1}.", IsExpanded, State.IsExpanded);
            // Copies the state's value back; coercion still applies, so an unselected tile stays
            // unexpanded.
            IsExpanded = State.IsExpanded;
        }

        void OnStateIsSelectedChanged(object sender, EventArgs e)
        {
            m_logger.TraceDebug("State is selected changed from {0} to {1}.", IsSelected, State.IsSelected);
            // Copying back goes through coercion too; OnIsSelectedChanged then writes the
            // effective value into the state.
            IsSelected = State.IsSelected;
        }

        void OnStateIsTailingChanged(object sender, EventArgs e)
        {
            m_logger.TraceDebug("State is tailing changed, updating content");
            // A change in tailing rebuilds the context and reapplies the content.
            ApplyContent();
        }

        #endregion

        #region Plugin Methods

        void AddPlugin(ITileViewer plugin)
        {
            // A viewer gets at most one presenter; when CreateView returns null no entry is made,
            // so the view is requested again the next time the viewer reports support.
            if (!m_views.ContainsKey(plugin))
            {
                m_logger.TraceDebug("Adding plugin {0}", plugin.Name);

                ITileViewerView view = plugin.CreateView();
                if (view != null)
                {
                    // The presenter gets the in-process flag and the layout's view, which is null
                    // when there is no layout.
                    TilePluginContentPresenter presenter = new TilePluginContentPresenter(plugin, view, ForceInProcess, this.Layout?.View);
                    presenter.Margin = new Thickness(1d);

                    if (IsExternalViewerPlugin(view))
                    {
                        // External views are hosted as child windows of the external host, in
                        // addition to the overlay host below.
                        m_externalHost.AddChildWindow(presenter);

                        // If the tile is an external window, we need to set the DataContext of the view and not the DataContext
                        // of the presenter (we could remove the presenter... need to analyse more) because we want the scope for
                        // bindings expression being correct in the tile configuration and plugin view.
                        // When we want to set the DataContext, we need to be sure that it's a FrameworkElement. Also, we set the 
                        // DataContext of the view because in the configuration, it's the tile state that is sent inside the 
                        // DataContext of the view.
                        if (view is FrameworkElement)
                        {
                            // The view's DataContext follows the tile's DataContext through a
                            // binding rather than a one-time copy.
                            Binding b = new Binding();
                            b.Source = this;
                            b.Path = new PropertyPath(FrameworkElement.DataContextProperty.Name);
                            ((FrameworkElement)view).SetBinding(FrameworkElement.DataContextProperty, b);
                        }
                    }

                    // Every presenter is registered with the overlay host and the map, whether or
                    // not its view is external.
                    m_overlayHost.AddPlugin(plugin, presenter);
                    m_views.Add(plugin, presenter);

                    if (view.ContextMenuItems != null)
                    {
                        foreach (var contextMenuItem in view.ContextMenuItems)
                        {
                            // Each item is inserted at index 0, so a view's items appear at the
                            // top in reverse order: items A then B end up as B, A; they are not
                            // tracked in m_contextualActions, so AppendContextualActions never
                            // removes them.
                            m_cmsMenu.Items.Insert(0, contextMenuItem);
                        }
                    }
                }
            }
        }

        void RemovePlugin(ITileViewer plugin)
        {
            m_logger.TraceDebug("Removing plugin {0}", plugin.Name);

            // Viewers without a presenter skip the host and view cleanup.
            if (m_views.TryGetValue(plugin, out TilePluginContentPresenter presenter))
            {
                ITileViewerView view = presenter.View;

                if (IsExternalViewerPlugin(view))
                {
                    m_externalHost.RemoveChildWindow(presenter);
                }

                // The presenter is detached from both hosts before its view is disposed.
                m_overlayHost.RemovePlugin(presenter.Plugin);

                if (view is IDisposable)
                {
                    ((IDisposable)view).Dispose();
                }

                // The map entry goes last, after the view has been disposed.
                m_views.Remove(plugin);
            }

            // The plugin itself is disposed after its view; any exception here, including the cast
            // failing for a plugin that is not IDisposable, is swallowed.
            try
            {
                ((IDisposable)plugin).Dispose();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region IMouseTrack Members

        public void OnTrackMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
#pragma warning disable CA1303 // Do not pass literals as localized parameters
            // Moves are ignored while the tile is in neither a window nor a logical Popup parent.
            if (Window.GetWindow(this) == null && GetLogicalParent<Popup>(this) == null)
                return;
#pragma warning restore CA1303 // Do not pass literals as localized parameters

            if (IsLoaded && Visibility == Visibility.Visible && this.Parent != null)
            {
                // The tracker reports screen coordinates, which IsInsideTile converts to tile
                // coordinates.
                IsMouseOverEx = IsInsideTile(new Point(e.Location.X, e.Location.Y));

                if (IsMouseOverEx)
                {
                    // Every move inside the tile restarts the auto-hide countdown.
                    StartAutoHideControlsTimer();
                }
            }
        }

        //
        // Summary:
        //     Gets a dependency object's first ancestor in the logical tree that is of a given
        //     type - helper method.
        //
        // Parameters:
        //   p_oElement:
        //     The element whose logical ancestors should be searched.
        //
        // Returns:
        //     A dependency object that matches the requested ancestor type or null if not found.
        public static T GetLogicalParent<T>(DependencyObject p_oElement) where T : DependencyObject
        {
            // The walk starts at the element's parent, so the element itself is never returned; it
            // stops at an exact type match or a subclass, and gives null at the root of the
            // logical tree.
            var oParent = p_oElement;
            var oType = typeof(T);
            do
            {
                oParent = LogicalTreeHelper.GetParent(oParent);
            }
            while (oParent != null && oParent.GetType() != oType && !oParent.GetType().IsSubclassOf(oType));

            return oParent as T;
        }

        bool IsInsideTile(Point pt)
        {
            // PointFromScreen throws InvalidOperationException when the tile is not connected to a
            // presentation source; that case counts as outside.
            try
            {
                // Translate screen point to control-relative point.
                Point ptTranslated = this.PointFromScreen(pt);

                // Create a bounding box for this control.
                Rect rc = new Rect(0, 0, this.ActualWidth, this.ActualHeight);

                // The rectangle is in local coordinates, and Contains counts points on the edges
                // as inside.
                return rc.Contains(ptTranslated);
            }
            catch (InvalidOperationException)
            {
                //  Ignore exception
            }

            return false;
        }

        /// <summary>
        /// Button events from the tracker are not used by the tile.
        /// </summary>
        public void OnTrackMouseButtonDown(System.Windows.Forms.MouseEventArgs e)
        {
        }

        public void OnTrackMouseButtonUp(System.Windows.Forms.MouseEventArgs e)
        {
        }

        public void OnTrackMouseButtonDoubleClick(System.Windows.Forms.MouseEventArgs e)
        {
        }

        public void OnTrackMouseWheel(int nDelta)
        {
            // The wheel only keeps the controls visible while the mouse is already over the tile.
            if (IsMouseOverEx)
            {
                StartAutoHideControlsTimer();
            }
        }

        #endregion

        #region ITileViewer Members

        void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The host takes the tile's Visibility value, which can stay Visible while IsVisible
            // is false because an ancestor is hidden.
            m_logger.TraceDebug("Visible changed from {0} to {1}", m_externalHost.Visibility, this.Visibility);
            m_externalHost.Visibility = this.Visibility;
        }
        #endregion

        void OnTileMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving hides the auto-hide controls at once and drops the tile back to z-index 0
            // unless it is expanded.
            StopAutoHideControlsTimer();
            if (!IsExpanded)
                Panel.SetZIndex(this, 0);
        }

        void OnTileMouseEnter(object sender, MouseEventArgs e)
        {
            // Raised to z-index 99 on enter so the tile draws above its siblings in the panel,
            // unless it is expanded.
            if (!IsExpanded)
                Panel.SetZIndex(this, 99);
        }

        #region Dispose Methods
        /// <summary>
        /// Clean memory
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            m_logger.TraceDebug("Disposing, {0}, {1}", disposing ? "disposing" : "", IsDisposed ? "already disposed" : "");
            // The cleanup runs once and only on the managed dispose path; the finalizer's false
            // call only reaches the base.
            if (disposing && !IsDisposed)
            {
                UnsubscribeFromWorkspace();

                // Plugins are only removed when loaded; otherwise GetPlugins would load them just
                // to dispose them.
                if (m_arePluginsLoaded)
                {
                    foreach (ITileViewer plugin in GetPlugins(TileViewerModes.All))
                    {
                        RemovePlugin(plugin);
                    }
                }

                // The sequencer is disposed before State is cleared below.
                if (m_sequencer != null)
                    m_sequencer.Dispose();

                if (m_externalHost != null)
                {
                    m_externalHost.Dispose();
                    // Host fields are nulled after disposal so later calls in this method skip
                    // them.
                    m_externalHost = null;
                }

                if (m_overlayHost != null)
                {
                    m_overlayHost.Dispose();
                    m_overlayHost = null;
                }

                // Clearing State runs the change callback, which unsubscribes the old state's
                // events.
                State = null;

                // The bookkeeping collections are emptied after the plugins have been removed.
                m_contextualActions.Clear();
                m_plugins.Clear();
                m_standalonePlugins.Clear();
                m_views.Clear();

                //This is the important bit. ContextMenu is a resource of the tile and will always generate a leak if nothing is done about it.
                if (m_cmsMenu != null)
                {
                    // The Opened handler is removed and the field is nulled so the menu drops its
                    // reference to the tile.
                    m_cmsMenu.Opened -= OnContextMenuOpened;
                    m_cmsMenu = null;
                }
            }

            // The base dispose runs on every call, whatever the flags.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Make sure we unassigned the tile at deletion.
        /// </summary>
        ~Tile()
        {
            // The finalizer passes false, so only the base cleanup runs; the instance is then
            // removed from the memory profiler.
            this.Dispose(false);
            MemoryProfiler.RemoveInstance(this);
        }

        #endregion
    }
}
