/*
 * Hosts the playback controls for one video content shown in a tile. When the tile's data changes,
 * OnCurrentDataChanged moves the event subscriptions from the old IVideoContent to the new one,
 * recomputes which features are enabled, and hands the content to the jog wheel; Update and the
 * content's change events then recompute CurrentState through UpdateControlState. Most button
 * handlers go through the workspace command manager, using the "All" command over every tile when
 * Ctrl and Shift are both held and the single-tile command otherwise. Two dispatcher timers drive
 * repeated frame stepping while a button is held and a periodic refresh of the time and date
 * labels. Initialize sets up the time zone service, the menu commands, that refresh timer and the
 * proxy subscription, and the handlers rely on it having run first.
 */
namespace Lantedor.VideoSurveillance.Module.Components.TileWidgets
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Threading;

    using Lantedor.Epsilon.Common.Interfaces.Committing;
    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Epsilon.ModuleVideo.Components.TileWidgets;
    using Lantedor.Epsilon.ModuleVideo.Helpers;
    using Lantedor.Platform.Routables.Events;
    using Lantedor.Sentinel.Common.Commands;
    using Lantedor.Sentinel.Common.Config.Enumerations;
    using Lantedor.Sentinel.Commands.Session;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Sentinel.Routables.Readers.Common;
    using Lantedor.Synergis.Common.Definitions.Query;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Enumerations.Tiles;
    using Lantedor.Synergis.Common.Events.ObjectTracking;
    using Lantedor.Synergis.Common.Interfaces.Contents;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
    using Lantedor.Synergis.Common.Interfaces.Layout;
    using Lantedor.Synergis.Common.Interfaces.Objects;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Common.Interfaces.Violations;
    using Lantedor.Synergis.Routables;
    using Lantedor.Synergis.Routables.Events;
    using Lantedor.Synergis.Tiles.Contents;
    using Lantedor.Synergis.Tiles.Helpers;
    using Lantedor.Synergis.Tiles.Plugins.Dashboard;
    using Lantedor.Synergis.Windows.Data;
    using Lantedor.Synergis.Windows.Data.Converters;
    using Lantedor.VideoSurveillance.Common.Definitions;
    using Lantedor.VideoSurveillance.Windows.Controls.Archives;
    using Lantedor.VideoSurveillance.Windows.Controls.Converters;
    using Lantedor.Workspace;
    using Lantedor.Workspace.Commands;

    /// <summary>
    /// Widget of Tiles to use for cameras
    /// </summary>
    public partial class SimpleCameraWidget : TileWidgetViewPlugin
    {
        // We need to refresh frame by frame button state to re-enable when opeartion is over.
        private const int FrameByFrameRefreshRate = 1;

        // We need to refresh the relative time of the camera content every 3 seconds
        private const int RelativeTimeRefreshRate = 3;

        #region FIELDS

        /// <summary>
        /// Content shown by the tile, taken from CurrentData in OnCurrentDataChanged, or null when
        /// the tile holds something that is not IVideoContent. The handlers read this field rather
        /// than CurrentData, and its events stay subscribed only while it is the current content.
        /// </summary>
        private IVideoContent m_content;

        /// <summary>
        /// Taken from the camera entity in OnCurrentDataChanged and read by Update to disable Go
        /// Live. It is only assigned when the camera resolves, so content with an unknown camera
        /// leaves the value from the previous content.
        /// </summary>
        private bool m_isGhostCamera;

        /// <summary>
        /// Filled in the same way as the ghost flag and used the same way in Update: a wearable
        /// camera never enables Go Live.
        /// </summary>
        private bool m_isWearableCamera;

        /// <summary>
        /// Quick archive browser dialog, created on the first Go to specific time click and reused
        /// after that. It is hidden whenever the content changes, and in Dispose its selection
        /// handler is removed before it is disposed.
        /// </summary>
        private QuickBrowserDlg m_quickBrowserHost;

        /// <summary>
        /// Fetched in Initialize and handed to both date/time converters on every content change.
        /// Its Modified event refreshes the labels. Dispose unsubscribes from it before clearing
        /// it.
        /// </summary>
        private ITimeZoneService m_serviceTimeZone;

        /// <summary>
        /// Stream statistics popup, created on demand by OpenVideoInformationPopUp.
        /// OnCurrentDataChanged closes it and clears it, so the next open builds a new popup bound
        /// to the new content.
        /// </summary>
        private StreamInfoPopup m_streamInfoPopup;

        /// <summary>
        /// Repeats frame steps while the rewind or fast-forward button holds mouse capture.
        /// StartTimer creates it on the first paused press. It is stopped by the click that ends
        /// the press, by a tick that finds neither button captured, and by UnsubscribeContent.
        /// </summary>
        private DispatcherTimer m_timerFrameByFrame;

        /// <summary>
        /// Calls UpdateRelativeTime on each tick so the time and date labels stay current.
        /// Initialize starts it and Dispose stops it.
        /// </summary>
        private DispatcherTimer m_timerRelativeTime;

        /// <summary>
        /// Records whether the first frame step of the current press targeted all tiles. The timer
        /// ticks reuse that scope even if Ctrl and Shift are released while the button is still
        /// held.
        /// </summary>
        private bool m_isSynchronizedFramByFrameCommand;

        /// <summary>
        /// Captured from the modifier keys on each Go to specific time click. The archive is picked
        /// later, when the keys may no longer be held, so this flag lets that later selection still
        /// apply to all tiles.
        /// </summary>
        private bool m_isGotoSpecificTimeForAllTiles;

        #endregion

        #region DEPENDENCY PROPERTIES

        /// <summary>
        /// Dependency Property of the <see cref="W:Lantedor.VideoSurveillance.Module.Components.TileWidgets.SimpleCameraWidget.CanBrowseArchives"/> property.
        /// </summary>
        public static readonly DependencyProperty CanBrowseArchivesProperty = DependencyProperty.Register("CanBrowseArchives", typeof(bool), typeof(SimpleCameraWidget));

        /// <summary>
        /// Dependency Property of the <see cref="W:Lantedor.VideoSurveillance.Module.Components.TileWidgets.SimpleCameraWidget.CurrentState"/> property.
        /// </summary>
        public static readonly DependencyProperty CurrentStateProperty = DependencyProperty.Register("CurrentState", typeof(ControlStates), typeof(SimpleCameraWidget));

        /// <summary>
        /// Dependency Property of the <see cref="W:Lantedor.VideoSurveillance.Module.Components.TileWidgets.SimpleCameraWidget.CurrentVideoContent"/> property.
        /// </summary>
        public static readonly DependencyProperty CurrentVideoContentProperty = DependencyProperty.Register("CurrentVideoContent", typeof(VideoContent), typeof(SimpleCameraWidget), new UIPropertyMetadata(null));

        /// <summary>
        /// Dependency Property of the <see cref="W:Lantedor.VideoSurveillance.Module.Components.TileWidgets.SimpleCameraWidget.IsSequenceOpened"/> property.
        /// </summary>
        public static readonly DependencyProperty IsSequenceOpenedProperty = DependencyProperty.Register("IsSequenceOpened", typeof(bool), typeof(SimpleCameraWidget));

        /// <summary>
        /// Dependency Property of the <see cref="W:Lantedor.VideoSurveillance.Module.Components.TileWidgets.SimpleCameraWidget.CanBrowseBookmarks"/> property.
        /// </summary>
        public static readonly DependencyProperty CanBrowseBookmarksProperty = DependencyProperty.Register("CanBrowseBookmarks", typeof(bool), typeof(SimpleCameraWidget));

        #endregion

        #region PROPERTIES
        /// <summary>
        /// Gets or sets if archives browsing is available for the current camera
        /// </summary>
        /// <value></value>
        public bool CanBrowseArchives
        {
            get
            {
                // The property is registered without default metadata, so an unset value unboxes
                // to false.
                return (bool)this.GetValue(CanBrowseArchivesProperty);
            }

            set
            {
                this.SetValue(CanBrowseArchivesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the current state of the widget.
        /// </summary>
        /// <value></value>
        public ControlStates CurrentState
        {
            get
            {
                // The property has no registered default, so an unset value is the enum's zero
                // member. UpdateControlState assigns it after every content or state change.
                return (ControlStates)this.GetValue(CurrentStateProperty);
            }

            set
            {
                this.SetValue(CurrentStateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the current VideoContent to use
        /// </summary>
        /// <value></value>
        public VideoContent CurrentVideoContent
        {
            get
            {
                // OnCurrentDataChanged sets this, and it is null whenever the content is not a
                // concrete VideoContent, even if it is an IVideoContent.
                return (VideoContent)this.GetValue(CurrentVideoContentProperty);
            }

            set
            {
                this.SetValue(CurrentVideoContentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if bookmarks can be browsed
        /// </summary>
        public bool CanBrowseBookmarks
        {
            get
            {
                return (bool)this.GetValue(CanBrowseBookmarksProperty);
            }

            set
            {
                this.SetValue(CanBrowseBookmarksProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the sequence is opened.
        /// </summary>
        /// <value>
        /// A value indicating whether the sequence is opened.
        /// </value>
        public bool IsSequenceOpened
        {
            get
            {
                return (bool)this.GetValue(IsSequenceOpenedProperty);
            }

            set
            {
                this.SetValue(IsSequenceOpenedProperty, value);
            }
        }

        /// <summary>
        /// Indicates if the current video content is using a <see cref="W:Lantedor.VideoSurveillance.Common.Definitions.PlaySpeed.KeyFrameOnly"/> behavior.
        /// </summary>
        private bool IsKeyFrameOnly
        {
            get
            {
                // A speed of zero is ruled out before a PlaySpeed is built, so zero or absent
                // content always reports false.
                return this.m_content != null && this.m_content.PlaybackSpeed != 0 && new PlaySpeed(this.m_content.PlaybackSpeed).IsKeyFrameOnly;
            }
        }

        /// <summary>
        /// Indicates if the current video content is using a <see cref="W:Lantedor.VideoSurveillance.Common.Definitions.PlaySpeed.SlowMotion"/> behavior.
        /// </summary>
        private bool IsSlowMotion
        {
            get
            {
                // Uses the same zero and null guard as IsKeyFrameOnly. The slow motion toggle
                // button is driven from this value.
                return this.m_content != null && this.m_content.PlaybackSpeed != 0 && new PlaySpeed(this.m_content.PlaybackSpeed).IsSlowMotion;
            }
        }
        #endregion

        /// <summary>
        /// The jog wheel handlers attached here last for the widget's lifetime and are detached in
        /// Dispose. Several of them dereference m_content, so the wheel must only be used after
        /// content is assigned.
        /// </summary>
        public SimpleCameraWidget()
        {
            this.InitializeComponent();

            this.m_jogWheel.JogWheelGrabbed += this.OnJogWheelGrabbed;
            this.m_jogWheel.JogWheelTickBackward += this.OnJogWheelTickBackward;
            this.m_jogWheel.JogWheelTickForward += this.OnJogWheelTickForward;
            this.m_jogWheel.JogWheelSpeedChanged += this.OnJogWheelSpeedChanged;
            this.m_jogWheel.SliderReleased += this.OnSpeedSliderReleased;
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Jog wheel handlers, the browser dialog and the relative time timer are released only
            // on the disposing path. The proxy and time zone unsubscriptions run on both paths.
            if (disposing)
            {
                if (this.m_jogWheel != null)
                {
                    this.m_jogWheel.JogWheelGrabbed -= this.OnJogWheelGrabbed;
                    this.m_jogWheel.JogWheelTickBackward -= this.OnJogWheelTickBackward;
                    this.m_jogWheel.JogWheelTickForward -= this.OnJogWheelTickForward;
                    this.m_jogWheel.JogWheelSpeedChanged -= this.OnJogWheelSpeedChanged;
                    this.m_jogWheel.SliderReleased -= this.OnSpeedSliderReleased;
                }

                if (this.m_quickBrowserHost != null)
                {
                    // The handler is removed before Dispose so that a late selection cannot call
                    // back into this widget.
                    this.m_quickBrowserHost.Browser.SelectionChanged -= this.OnQuickArchiveSelectionChanged;
                    this.m_quickBrowserHost.Dispose();
                }

                this.StopTimer(this.m_timerRelativeTime);
            }

            this.UnsubscribeProxy();
            this.UnsubscribeTimeZoneService();
            this.m_serviceTimeZone = null;
        }

        #region OVERRIDES

        /// <inheritdoc />
        protected override void OnCurrentDataChanged()
        {
            // The old content is unsubscribed before base.OnCurrentDataChanged swaps the data, so
            // its events cannot reach the widget halfway through the switch. This also stops any
            // frame-by-frame repetition still running.
            this.UnsubscribeContent(this.m_content);

            // The popup is bound to the old content. Closing it and dropping the reference makes
            // the next open create one for the new content.
            if (this.m_streamInfoPopup != null)
            {
                this.m_streamInfoPopup.IsOpen = false;
                this.m_streamInfoPopup = null;
            }

            base.OnCurrentDataChanged();

            // The as-casts give null for data that is not video, and that null flows through
            // subscription, the jog wheel and Update.
            this.m_content = this.CurrentData as IVideoContent;
            this.CurrentVideoContent = this.m_content as VideoContent;
            this.SubscribeContent(this.m_content);

            if (this.m_content != null)
            {
                // Frame-by-frame stays supported unless a resolved camera has a non-empty
                // OmnicastCameraGuid. With no proxy, or no matching entity, it remains true.
                bool isFrameByFrameSupported = true;
                if (this.Proxy != null)
                {
                    IBOCamera camera = this.Proxy.EntityManager.GetEntity<IBOCamera>(this.m_content.Camera);
                    if (camera != null)
                    {
                        this.m_isGhostCamera = camera.IsGhostCamera;
                        this.m_isWearableCamera = camera.IsWearableCamera;

                        if (camera.OmnicastCameraGuid != Guid.Empty)
                        {
                            isFrameByFrameSupported = false;
                        }
                    }
                }

                this.m_jogWheel.IsFrameByFrameSupported = isFrameByFrameSupported;

                // Both converters must be found in Resources before either is configured, and they
                // always receive the same settings.
                var dateTimeConverter = this.Resources["VideoFileDateTimeToStringConverter"] as VideoFileDateTimeToStringConverter;
                var relativeTimeConverter = this.Resources["RelativeTimeConverter"] as RelativeTimeConverter;
                if (dateTimeConverter != null && relativeTimeConverter != null)
                {
                    dateTimeConverter.TimeZoneService = this.m_serviceTimeZone;
                    relativeTimeConverter.TimeZoneService = this.m_serviceTimeZone;

                    // For file content, for example, EntityGuid is Guid.Empty and VideoFile and
                    // Collection come from the content. For a camera stream, EntityGuid is the
                    // camera guid, VideoFile is null and Collection is Guid.Empty.
                    var videoFileContent = this.m_content as IVideoFileContent;
                    if (videoFileContent != null)
                    {
                        dateTimeConverter.EntityGuid = Guid.Empty;
                        dateTimeConverter.VideoFile = videoFileContent.VideoFile;
                        dateTimeConverter.Collection = videoFileContent.Collection;
                        relativeTimeConverter.EntityGuid = Guid.Empty;
                        relativeTimeConverter.VideoFile = videoFileContent.VideoFile;
                        relativeTimeConverter.Collection = videoFileContent.Collection;
                    }
                    else
                    {
                        dateTimeConverter.EntityGuid = this.m_content.Camera;
                        dateTimeConverter.VideoFile = null;
                        dateTimeConverter.Collection = Guid.Empty;
                        relativeTimeConverter.EntityGuid = this.m_content.Camera;
                        relativeTimeConverter.VideoFile = null;
                        relativeTimeConverter.Collection = Guid.Empty;
                    }
                }

                // Video files never allow archive browsing and always allow bookmarks. For camera
                // content, both need the playback privilege. Archives are also refused for
                // sequential playback, and bookmarks for plugin cameras. For example, a plugin
                // camera with playback rights outside a sequence gets archives true and bookmarks
                // false.
                if (this.m_content is IVideoFileContent)
                {
                    this.CanBrowseArchives = false;
                    this.CanBrowseBookmarks = true;
                }
                else
                {
                    // The camera is looked up again here. A missing proxy or entity counts as a
                    // camera that is not a plugin camera.
                    IBOCamera camera = this.Proxy != null ? this.Proxy.EntityManager.GetEntity<IBOCamera>(this.m_content.Camera) : null;
                    bool isPluginCamera = camera != null && camera.IsPluginCamera;
                    bool canPlayback = this.Workspace.Privileges.HasPrivilege(this.m_content.Camera, Privilege.AllowPlaybackVideo);
                    this.CanBrowseArchives = canPlayback && !this.m_content.IsPartOfASequentialPlayback;
                    this.CanBrowseBookmarks = canPlayback && !isPluginCamera;
                }
            }

            // This runs whether or not the content is null, so the jog wheel always receives the
            // current content, null included.
            this.m_jogWheel.UpdateContent(this.m_content);

            // The browser was aimed at the previous camera. It stays hidden until the next click
            // points it at the new one.
            if (this.m_quickBrowserHost != null)
            {
                this.m_quickBrowserHost.Hide();
            }
        }

        /// <inheritdoc />
        public override void Initialize(IWorkspace workspace)
        {
            // The base call comes first because the code below reads this.Workspace and its
            // services and command manager.
            base.Initialize(workspace);

            // With the widget as DataContext, the export menu's bindings can resolve against this
            // widget's properties.
            this.m_menuExportVideo.DataContext = this;
            this.m_btnSaveSnapshot.Initialize(WorkspaceCommands.SaveSnapshot, WorkspaceCommands.SaveSnapshotAll, workspace);
            this.m_btnBookmark.Initialize(WorkspaceCommands.AddBookmark, WorkspaceCommands.AddBookmarkAll, workspace);
            this.m_btnDigitalZoom.Initialize(workspace, WorkspaceCommands.ToggleDigitalZoom);
            this.m_btnExportAllTiles.Initialize(this.Workspace, WorkspaceCommands.ExportVideoAllTiles);
            this.m_btnExportCurrentTile.Initialize(this.Workspace, WorkspaceCommands.ExportVideo);
            this.m_btnToggleExpandTile.Initialize(workspace, WorkspaceCommands.ToggleExpandTile);
            this.m_btnToggleFullscreenTile.Initialize(workspace, WorkspaceCommands.ToggleFullscreenTile);
            this.m_btnClearTile.Initialize(WorkspaceCommands.ClearTile, WorkspaceCommands.ClearAllTiles, workspace);

            // The service must be assigned before SubscribeTimeZoneService runs, since that method
            // does nothing when the field is null.
            this.m_serviceTimeZone = this.Workspace.Services.Get<ITimeZoneService>();
            this.SubscribeTimeZoneService();

            this.RegisterCommands();

            // A new DispatcherTimer built with a handler starts at once. If Initialize runs again,
            // the existing timer is only restarted and not duplicated.
            this.m_timerRelativeTime = this.StartTimer(this.m_timerRelativeTime, new TimeSpan(0, 0, RelativeTimeRefreshRate), this.OnTimerRelativeTimeTick);
            // If Proxy is null, nothing is subscribed and camera invalidations never refresh the
            // labels.
            this.SubscribeProxy();
        }

        /// <inheritdoc />
        public override void Update(ITilePluginContext context)
        {
            base.Update(context);

            // File content and sequential playback keep Go Live disabled, and their stream info
            // depends only on the content. The `is` test is false for null, and the second operand
            // checks for null before reading the flag.
            if (this.m_content is IVideoFileContent || (this.m_content != null && this.m_content.IsPartOfASequentialPlayback))
            {
                this.m_btnStreamInfo.IsEnabled = this.m_content.CanShowStreamStatistics;
                this.m_buttonGoLive.IsEnabled = false;
            }
            else if (this.m_content != null)
            {
                // For live camera content, stream info needs statistics support and either the
                // live or the playback privilege. Go Live needs the live privilege and a camera
                // that is neither ghost nor wearable. With null content, both buttons keep their
                // previous state.
                Guid camera = this.m_content.Camera;
                this.m_btnStreamInfo.IsEnabled = this.m_content.CanShowStreamStatistics
                    && (this.Workspace.Privileges.HasPrivilege(camera, Privilege.AllowVideo) || this.Workspace.Privileges.HasPrivilege(camera, Privilege.AllowPlaybackVideo));
                this.m_buttonGoLive.IsEnabled = !this.m_isGhostCamera && !this.m_isWearableCamera && this.Workspace.Privileges.HasPrivilege(camera, Privilege.AllowVideo);
            }

            // The playback state is recomputed on every Update, including when the content is
            // null.
            this.UpdateControlState();
        }

        #endregion

        #region EVENT HANDLERS

        /// <summary>
        /// File content always goes through ConvertVideo, which runs only when it evaluates as
        /// executable. For camera content, a menu is offered unless only the single-tile export is
        /// possible. For example, tile export true and all-tiles false exports directly, while both
        /// true opens the menu.
        /// </summary>
        private void OnButtonExportVideoClick(object sender, RoutedEventArgs e)
        {
            if (this.Workspace == null)
            {
                return;
            }

            if (this.CurrentData is IVideoFileContent)
            {
                if (this.Workspace.CommandManager.EvaluateCommand(WorkspaceCommands.ConvertVideo, new object()).CanExecute)
                {
                    this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ConvertVideo);
                }
            }
            else if (this.Workspace.ActiveMonitor != null)
            {
                var layoutHost = this.Workspace.ActiveMonitor.ActivePage as ITileLayoutHost;
                if (layoutHost != null && layoutHost.DisplayedLayout != null)
                {
                    bool canExportTile = this.Workspace.CommandManager.EvaluateCommand(WorkspaceCommands.ExportVideo, new object()).CanExecute;
                    bool canExportAllTiles = this.Workspace.CommandManager.EvaluateCommand(WorkspaceCommands.ExportVideoAllTiles, new object()).CanExecute;
                    // Ctrl+Shift skips the menu and exports all tiles at once. Otherwise both
                    // commands are invalidated so the menu items show the current CanExecute
                    // state, and the menu opens above the export button.
                    if (canExportAllTiles || !canExportTile)
                    {
                        if (IsSynchronizedModifierPressed())
                        {
                            this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ExportVideoAllTiles, this.CurrentData);
                            return;
                        }

                        this.Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ExportVideo, this.CurrentData);
                        this.Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ExportVideoAllTiles, this.CurrentData);
                        this.m_menuExportVideo.PlacementTarget = this.m_btnExportVideo;
                        this.m_menuExportVideo.Placement = PlacementMode.Top;
                        this.m_menuExportVideo.IsOpen = true;
                        return;
                    }

                    this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ExportVideo);
                }
            }
        }

        private void OnButtonFastForwardClick(object sender, RoutedEventArgs e)
        {
            // While paused, the preview mouse-down handler has already stepped frames. Because the
            // click fires on release, here it only ends the repetition and does not change speed.
            if (this.m_content != null && this.m_content.State == VideoState.Paused)
            {
                this.StopTimer(this.m_timerFrameByFrame);
                return;
            }

            if (IsSynchronizedModifierPressed())
            {
                this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ForwardAll, null, CommandScope.AllTiles);
                return;
            }

            this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.Forward, null, CommandScope.SelectedTile);
        }

        private void OnButtonGoToSpecificTimeClick(object sender, RoutedEventArgs e)
        {
            if (this.m_content == null)
            {
                return;
            }

            // Only a newly created dialog is centred on the owner screen. Later openings keep the
            // position the user left it in.
            bool isNewBrowser = false;
            if (this.m_quickBrowserHost == null)
            {
                this.m_quickBrowserHost = new QuickBrowserDlg();
                this.m_quickBrowserHost.Initialize(this.Workspace);
                this.m_quickBrowserHost.Browser.SelectionChanged += this.OnQuickArchiveSelectionChanged;
                isNewBrowser = true;
            }

            QuickArchiveBrowser browser = this.m_quickBrowserHost.Browser;
            Guid archiveSource = Guid.Empty;
            // The archive source is read from the content by key. Any value that is not a Guid,
            // null included, leaves Guid.Empty.
            object archiveSourceValue = this.m_content["ArchiveSourceGuid"];
            if (archiveSourceValue is Guid)
            {
                archiveSource = (Guid)archiveSourceValue;
            }

            browser.ArchiveSource = archiveSource;
            if (browser.Camera != this.m_content.Camera)
            {
                browser.Camera = this.m_content.Camera;
            }

            if (!this.m_quickBrowserHost.IsVisible)
            {
                this.m_quickBrowserHost.Show();
                if (isNewBrowser)
                {
                    this.m_quickBrowserHost.CenterInOwnerScreen();
                }
            }

            // The modifier state is stored because the archive choice arrives later in
            // OnQuickArchiveSelectionChanged. Cycling is stopped for all tiles or for this one
            // only, matching the scope that selection will use.
            this.m_isGotoSpecificTimeForAllTiles = IsSynchronizedModifierPressed();
            if (this.m_isGotoSpecificTimeForAllTiles)
            {
                this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.StopCyclingAll);
                return;
            }

            this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.StopCycling);
        }

        private void OnButtonJumpBackClick(object sender, RoutedEventArgs e)
        {
            if (IsSynchronizedModifierPressed())
            {
                this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.JumpBackwardAll, null, CommandScope.AllTiles);
                return;
            }

            this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.JumpBackward, null, CommandScope.SelectedTile);
        }

        private void OnButtonJumpForwardClick(object sender, RoutedEventArgs e)
        {
            if (IsSynchronizedModifierPressed())
            {
                this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.JumpForwardAll, null, CommandScope.AllTiles);
                return;
            }

            this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.JumpForward, null, CommandScope.SelectedTile);
        }

        private void OnButtonLive_Click(object sender, RoutedEventArgs e)
        {
            if (IsSynchronizedModifierPressed())
            {
                // With Ctrl+Shift, every video content reached by TileLayoutHelper is switched to
                // live directly, without going through the command manager.
                TileLayoutHelper.ForeachContent<IVideoContent>(this.Workspace, videoContent => videoContent.VideoMode = VideoMode.Live);
                return;
            }

            if (this.m_content != null)
            {
                this.m_content.VideoMode = VideoMode.Live;
            }
        }

        private void OnButtonLoopClick(object sender, RoutedEventArgs e)
        {
            IVideoContent content = this.m_content;
            // Acts only on content already looping in playback. Key-frame-only speed first resets
            // to forward 1x, because that speed clears looping in
            // OnVideoContentPlaybackSpeedChanged.
            if (content != null && content.VideoMode == VideoMode.Playback && content.IsLooping)
            {
                if (this.IsKeyFrameOnly)
                {
                    this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.SetPlaybackSpeed, PlaybackHelper.ePlaybackSpeed.Forward1x, CommandScope.SelectedTile);
                }

                // The speed is tested again because the command may not take effect at once. The
                // loop range is reapplied only once the speed is no longer key-frame-only.
                if (content.VideoMode == VideoMode.Playback && !this.IsKeyFrameOnly)
                {
                    this.SetLooping(content.SelectionStart, content.SelectionEnd);
                }
            }
        }

        private void OnButtonPlayPauseClick(object sender, RoutedEventArgs e)
        {
            if (IsSynchronizedModifierPressed())
            {
                this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PlayPauseAll, null, CommandScope.AllTiles);
            }
            else
            {
                this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PlayPause, null, CommandScope.SelectedTile);
            }

            // Marking the click handled stops it from bubbling further up the tree.
            e.Handled = true;
        }

        private void OnButtonNextBookmarkClick(object sender, RoutedEventArgs e)
        {
            if (IsSynchronizedModifierPressed())
            {
                // With Ctrl+Shift, NextEvent is called on each video content directly. Otherwise
                // only this tile moves to its next event.
                TileLayoutHelper.ForeachContent<IVideoContent>(this.Workspace, videoContent => videoContent.NextEvent());
                return;
            }

            if (this.m_content != null)
            {
                this.m_content.NextEvent();
            }
        }

        private void OnButtonPreviousBookmarkClick(object sender, RoutedEventArgs e)
        {
            if (IsSynchronizedModifierPressed())
            {
                // Mirrors the next-event handler, moving to the previous event on one tile or on
                // all of them.
                TileLayoutHelper.ForeachContent<IVideoContent>(this.Workspace, videoContent => videoContent.PreviousEvent());
                return;
            }

            if (this.m_content != null)
            {
                this.m_content.PreviousEvent();
            }
        }

        private void OnButtonRecordClick(object sender, EventArgs e)
        {
            if (IsSynchronizedModifierPressed())
            {
                this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleRecordingAll, null, CommandScope.AllTiles);
                return;
            }

            this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleRecording, null, CommandScope.SelectedTile);
        }

        private void OnButtonRewindClick(object sender, RoutedEventArgs e)
        {
            // This has the same paused behaviour as fast-forward: the click that ends a
            // frame-stepping press only stops the repeat timer.
            if (this.m_content != null && this.m_content.State == VideoState.Paused)
            {
                this.StopTimer(this.m_timerFrameByFrame);
                return;
            }

            if (IsSynchronizedModifierPressed())
            {
                this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.RewindAll, null, CommandScope.AllTiles);
                return;
            }

            this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.Rewind, null, CommandScope.SelectedTile);
        }

        /// <summary>
        /// The button's checked state is not changed here. UpdateSlowMotionButton resets it from
        /// the real playback speed once the speed change is reported.
        /// </summary>
        private void OnButtonSlowMotionClick(object sender, RoutedEventArgs e)
        {
            if (IsSynchronizedModifierPressed())
            {
                this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleSlowMotionAll, null, CommandScope.AllTiles);
                return;
            }

            this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleSlowMotion, null, CommandScope.SelectedTile);
        }

        private void OnButtonStreamInfoClick(object sender, RoutedEventArgs e)
        {
            // Marking the click handled keeps it from reaching parent elements.
            this.OpenVideoInformationPopUp();
            e.Handled = true;
        }

        /// <summary>
        /// The preview event fires before the button handles the press. When paused, one frame is
        /// stepped at once and the one-second repeat timer starts. For example, holding for 3.5 s
        /// gives the first step plus ticks at 1, 2 and 3 s, four frames in all, before the release
        /// click stops the timer.
        /// </summary>
        private void OnFastForwardPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.m_content != null && this.m_content.State == VideoState.Paused)
            {
                if (IsSynchronizedModifierPressed())
                {
                    this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.NextFrameAll, null, CommandScope.AllTiles);
                    this.m_isSynchronizedFramByFrameCommand = true;
                }
                else
                {
                    this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.NextFrame, null, CommandScope.SelectedTile);
                    this.m_isSynchronizedFramByFrameCommand = false;
                }

                this.m_timerFrameByFrame = this.StartTimer(this.m_timerFrameByFrame, new TimeSpan(0, 0, FrameByFrameRefreshRate), this.OnTimerFrameByFrame);
            }
        }

        /// <summary>
        /// Grabbing the wheel pauses only this tile, whatever modifiers are held. m_content must be
        /// non-null here.
        /// </summary>
        private void OnJogWheelGrabbed(object sender, EventArgs e)
        {
            if (!this.m_content.IsPaused)
            {
                this.m_content.Pause();
            }
        }

        private void OnJogWheelSpeedChanged(object sender, EventArgs e)
        {
            if (IsSynchronizedModifierPressed())
            {
                // The slider's current speed is passed as the command argument, for all tiles or
                // for the selected one.
                this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.SetPlaybackSpeedAll, this.m_jogWheel.SliderSpeed, CommandScope.AllTiles);
                return;
            }

            this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.SetPlaybackSpeed, this.m_jogWheel.SliderSpeed, CommandScope.SelectedTile);
        }

        private void OnJogWheelTickBackward(object sender, EventArgs e)
        {
            // Each backward tick of the wheel steps back one frame, and each forward tick in the
            // next handler steps forward one.
            if (IsSynchronizedModifierPressed())
            {
                this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PreviousFrameAll, null, CommandScope.AllTiles);
                return;
            }

            this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PreviousFrame, null, CommandScope.SelectedTile);
        }

        private void OnJogWheelTickForward(object sender, EventArgs e)
        {
            if (IsSynchronizedModifierPressed())
            {
                this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.NextFrameAll, null, CommandScope.AllTiles);
                return;
            }

            this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.NextFrame, null, CommandScope.SelectedTile);
        }

        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            if (this.m_content == null)
            {
                return;
            }

            Guid cameraGuid = this.m_content.Camera;
            // Updates made locally are ignored. Only remote invalidations can trigger the refresh
            // below.
            if (e.IsLocalUpdate)
            {
                return;
            }

            foreach (EventUpdateData update in e.Updates)
            {
                // The refresh needs a camera update for this tile's camera, value 2 set in
                // ValidFlag, and the camera still resolvable through the proxy. The loop returns
                // at the first match, so several matching updates cause one refresh.
                if (update.EntityType == EntityType.Camera
                    && ((int)update.ValidFlag & 2) == 2
                    && update.EntityGuid == cameraGuid
                    && this.Proxy.EntityManager.GetEntity<IBOCamera>(cameraGuid) != null)
                {
                    this.UpdateRelativeTime();
                    return;
                }
            }
        }

        private void OnQuickArchiveSelectionChanged(object sender, QuickArchiveBrowserSelectionChangedEventArgs e)
        {
            ArchiveData data = e.ArchiveData;
            if (data == null)
            {
                return;
            }

            // DateTime.MinValue means no particular time was chosen, so playback starts at the
            // archive start. For example, an archive from 10:00 to 10:30 with no seek time seeks
            // to 10:00.
            DateTime seekTime = e.SeekTime == DateTime.MinValue ? data.StartTimeUtc : e.SeekTime;

            // The browser is hidden before seeking, whichever scope applies.
            this.m_quickBrowserHost.Hide();

            // Either the keys held now or those captured at the Go to specific time click select
            // all tiles. The flag is not reset here; the next click resets it.
            if (IsSynchronizedModifierPressed() || this.m_isGotoSpecificTimeForAllTiles)
            {
                TileLayoutHelper.ForeachContent<IVideoContent>(this.Workspace, videoContent => GotoSpecificTime(videoContent, data, seekTime));
                return;
            }

            GotoSpecificTime(this.m_content, data, seekTime);
        }

        private void OnRewindPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Mirrors the fast-forward preview handler but steps backward, recording the scope for
            // the timer ticks.
            if (this.m_content != null && this.m_content.State == VideoState.Paused)
            {
                if (IsSynchronizedModifierPressed())
                {
                    this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PreviousFrameAll, null, CommandScope.AllTiles);
                    this.m_isSynchronizedFramByFrameCommand = true;
                }
                else
                {
                    this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PreviousFrame, null, CommandScope.SelectedTile);
                    this.m_isSynchronizedFramByFrameCommand = false;
                }

                this.m_timerFrameByFrame = this.StartTimer(this.m_timerFrameByFrame, new TimeSpan(0, 0, FrameByFrameRefreshRate), this.OnTimerFrameByFrame);
            }
        }

        private void OnServiceTimeZoneModified(object sender, EventArgs e)
        {
            // A time zone change re-runs the label bindings so the converters format with the new
            // zone.
            this.UpdateRelativeTime();
        }

        private void OnSpeedSliderReleased(object sender, EventArgs e)
        {
            // Releasing the slider while playing returns the selected tile to forward 1x. While
            // paused, the speed is left as it is. m_content must be non-null.
            if (!this.m_content.IsPaused)
            {
                this.Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.SetPlaybackSpeed, PlaybackHelper.ePlaybackSpeed.Forward1x, CommandScope.SelectedTile);
            }
        }

        private void OnTimerFrameByFrame(object sender, EventArgs e)
        {
            // Rewind capture is checked first, so only one direction steps per tick. A tick with
            // neither button captured stops the timer that raised it.
            if (this.m_content != null && this.m_content.VideoMode == VideoMode.Playback)
            {
                if (this.m_rewind.IsMouseCaptured)
                {
                    this.Workspace.CommandManager.ExecuteCommand(
                        this.m_isSynchronizedFramByFrameCommand ? WorkspaceCommands.PreviousFrameAll : WorkspaceCommands.PreviousFrame,
                        null,
                        this.m_isSynchronizedFramByFrameCommand ? CommandScope.AllTiles : CommandScope.SelectedTile);
                    return;
                }

                if (this.m_fastForward.IsMouseCaptured)
                {
                    this.Workspace.CommandManager.ExecuteCommand(
                        this.m_isSynchronizedFramByFrameCommand ? WorkspaceCommands.NextFrameAll : WorkspaceCommands.NextFrame,
                        null,
                        this.m_isSynchronizedFramByFrameCommand ? CommandScope.AllTiles : CommandScope.SelectedTile);
                    return;
                }

                this.StopTimer(sender as DispatcherTimer);
            }
        }

        private void OnTimerRelativeTimeTick(object sender, EventArgs e)
        {
            this.UpdateRelativeTime();
        }

        private void OnVideoContentPlaybackSpeedChanged(object sender, EventArgs e)
        {
            if (this.m_content != null)
            {
                // Key-frame-only playback cannot loop, so looping is switched off before the state
                // refresh. OnButtonLoopClick relies on this when it restores 1x.
                if (this.IsKeyFrameOnly)
                {
                    this.m_content.IsLooping = false;
                }

                this.UpdateControlState();
            }
        }

        private void OnVideoContentRunningStateChanged(object sender, EventArgs e)
        {
            this.UpdateControlState();
        }

        private void OnVideoContentShowVideoInformationChanged(object sender, EventArgs e)
        {
            this.OpenVideoInformationPopUp();
        }

        private void OnVideoContentStateChanged(object sender, EventArgs e)
        {
            if (this.m_content != null)
            {
                this.UpdateControlState();
            }
        }

        private void OnVideoContentVideoModeChanged(object sender, EventArgs e)
        {
            this.UpdateControlState();
        }

        #endregion

        #region FUNCTIONS

        /// <summary>
        /// Indicates if both Ctrl and Shift are pressed, meaning the action applies to all tiles.
        /// </summary>
        private static bool IsSynchronizedModifierPressed()
        {
            // Needs either Ctrl key together with either Shift key. The live keyboard state is
            // read at call time, not when the triggering input began.
            return (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));
        }

        /// <summary>
        /// Gets the time of the next sequence when the current time is located between two organised sequences.
        /// </summary>
        /// <param name="time">The time and the date to use</param>
        /// <returns>The next sequence start or <see cref="W:System.DateTime.MinValue"/> when there is no next sequence</returns>
        private DateTime GetNextSequenceStart(DateTime time)
        {
            // Scans in list order and returns the first range that starts strictly after the time,
            // which is the next one only if the list is sorted by start. For example, with ranges
            // 10:00–10:05 and 10:10–10:20 and time 10:07, the result is 10:10.
            if (this.m_content != null && this.m_content.PlaybackSequenceList != null)
            {
                foreach (IDateTimeRange range in this.m_content.PlaybackSequenceList)
                {
                    if (range.StartTime > time)
                    {
                        return range.StartTime;
                    }
                }
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Gets the time of the previous sequence end when the current time is located between two organised sequences.
        /// </summary>
        /// <param name="time">The time and the date to use</param>
        /// <returns>The precedent sequence end or <see cref="W:System.DateTime.MinValue"/> when there is no previous sequence</returns>
        private DateTime GetPreviousSequenceEnd(DateTime time)
        {
            if (this.m_content != null && this.m_content.PlaybackSequenceList != null)
            {
                // Scans from the end and returns the last range ending strictly before the time.
                // With the same ranges and 10:07, the result is 10:05; a time equal to an end does
                // not match.
                for (int i = this.m_content.PlaybackSequenceList.Count - 1; i >= 0; i--)
                {
                    if (this.m_content.PlaybackSequenceList[i].EndTime < time)
                    {
                        return this.m_content.PlaybackSequenceList[i].EndTime;
                    }
                }
            }

            return DateTime.MinValue;
        }

        private bool IsInPlaybackSequence(DateTime time)
        {
            // Null content counts as having no video, so SetLooping then tries to adjust both
            // ends.
            return this.m_content != null && this.m_content.HasVideo(time);
        }

        /// <summary>
        /// Register commands for the tile menu.
        /// </summary>
        private void RegisterCommands()
        {
            // If the workspace has no "Tile" menu, nothing is registered. The four commands go
            // under one "Camera" category added just before them.
            ICommandMenu tileMenu = this.Workspace.CommandManager.Menus["Tile"];
            if (tileMenu != null)
            {
                tileMenu.AddCommandCategory("Camera", 5, ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.CameraMenu));
                tileMenu.AddCommand("Camera", WorkspaceCommands.AddBookmark);
                tileMenu.AddCommand("Camera", WorkspaceCommands.SaveSnapshot);
                tileMenu.AddCommand("Camera", WorkspaceCommands.PrintSnapshot);
                tileMenu.AddCommand("Camera", WorkspaceCommands.ExportVideo);
            }
        }

        /// <summary>
        /// Opens the stream statistics.
        /// </summary>
        private void OpenVideoInformationPopUp()
        {
            if (this.m_streamInfoPopup == null)
            {
                this.m_streamInfoPopup = new StreamInfoPopup();
            }

            // Initialize runs on every open, not only on creation. The popup is placed at the
            // stream info button and bound to the content current at that moment, which may be
            // null.
            this.m_streamInfoPopup.Initialize(this.Workspace);
            this.m_streamInfoPopup.PlacementTarget = this.m_btnStreamInfo;
            this.m_streamInfoPopup.VideoContent = this.m_content;
            this.m_streamInfoPopup.IsOpen = true;
        }

        /// <summary>
        /// This method sets a new time range (start and end) to loop on.
        /// </summary>
        /// <param name="start">Sets a new start time</param>
        /// <param name="end">Sets a new end time</param>
        private void SetLooping(DateTime start, DateTime end)
        {
            var videoContent = this.m_content as VideoContent;
            if (videoContent == null)
            {
                return;
            }

            // A start falling in a gap between sequences moves forward to the next sequence start,
            // and an end in a gap moves back to the previous end. Each adjustment applies only if
            // the result lies within BeginTime–EndTime, so a MinValue "not found" result is
            // dropped when BeginTime is later than it.
            if (!this.IsInPlaybackSequence(start))
            {
                DateTime result = this.GetNextSequenceStart(start);
                if (result >= videoContent.BeginTime && result <= videoContent.EndTime)
                {
                    videoContent.SelectionStart = result;
                }
            }

            if (!this.IsInPlaybackSequence(end))
            {
                DateTime result = this.GetPreviousSequenceEnd(end);
                if (result >= videoContent.BeginTime && result <= videoContent.EndTime)
                {
                    videoContent.SelectionEnd = result;
                }
            }

            // The looping range comes from the selection properties, which may just have been
            // adjusted. For example, a selection of 10:07–10:17 with sequences 10:00–10:05 and
            // 10:10–10:15 loops 10:10–10:15.
            videoContent.SetLooping(videoContent.SelectionStart, videoContent.SelectionEnd);
        }


        /// <summary>
        /// Starts the given time if it needs or not creation.
        /// </summary>
        /// <param name="timer">The dispatcher timer to analyse</param>
        /// <param name="timespan">The time lapse between each tick in seconds</param>
        /// <param name="handler">The handler for the tick event</param>
        /// <returns>The new dispatcher timer</returns>
        private DispatcherTimer StartTimer(DispatcherTimer timer, TimeSpan timespan, EventHandler handler)
        {
            // A new timer is built on this widget's dispatcher and starts immediately. An existing
            // timer is only restarted, and the handler argument is ignored. The caller must store
            // the returned timer so later calls reuse it.
            if (timer == null)
            {
                timer = new DispatcherTimer(timespan, DispatcherPriority.Normal, handler, this.Dispatcher);
            }
            else
            {
                // Will not start the timer if the handle was unsubscribed
                timer.Start();
            }

            return timer;
        }

        /// <summary>
        /// Safely stops the timer
        /// </summary>
        /// <param name="timer">The timer to stop</param>
        private void StopTimer(DispatcherTimer timer)
        {
            // Accepts null and skips timers that are already stopped, so it can be called on any
            // path.
            if (timer != null && timer.IsEnabled)
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// Associates the events handle on the video content
        /// </summary>
        /// <param name="content">The content to virtually use</param>
        private void SubscribeContent(IVideoContent content)
        {
            // These five subscriptions must match UnsubscribeContent one for one, or an old
            // content would keep calling into this widget.
            if (content != null)
            {
                content.StateChanged += this.OnVideoContentStateChanged;
                content.VideoModeChanged += this.OnVideoContentVideoModeChanged;
                content.PlaybackSpeedChanged += this.OnVideoContentPlaybackSpeedChanged;
                content.RunningStateChanged += this.OnVideoContentRunningStateChanged;
                content.ShowVideoInformationChanged += this.OnVideoContentShowVideoInformationChanged;
            }
        }

        /// <summary>
        /// Registers an event handler for handling the <c>EntityManager.EntityInvalidated</c> event.
        /// </summary>
        private void SubscribeProxy()
        {
            if (base.Proxy != null)
            {
                // This goes through the base Proxy. If Proxy is null at Initialize, invalidations
                // are never received.
                base.Proxy.EntityManager.EntityInvalidated += this.OnProxyEntityInvalidated;
            }
        }

        /// <summary>
        /// Registers an event handler for handling the <c>ITimeZoneService.Modified</c> event.
        /// </summary>
        private void SubscribeTimeZoneService()
        {
            if (this.m_serviceTimeZone != null)
            {
                // Pairs with UnsubscribeTimeZoneService, and both do nothing while the service
                // field is null.
                this.m_serviceTimeZone.Modified += this.OnServiceTimeZoneModified;
            }
        }

        /// <summary>
        /// Dissociate the events to the video content
        /// </summary>
        /// <param name="content">The content to inspect</param>
        private void UnsubscribeContent(IVideoContent content)
        {
            if (content != null)
            {
                content.StateChanged -= this.OnVideoContentStateChanged;
                content.VideoModeChanged -= this.OnVideoContentVideoModeChanged;
                content.PlaybackSpeedChanged -= this.OnVideoContentPlaybackSpeedChanged;
                content.RunningStateChanged -= this.OnVideoContentRunningStateChanged;
                content.ShowVideoInformationChanged -= this.OnVideoContentShowVideoInformationChanged;
            }

            // Stopping here ends any frame-stepping repetition on every content switch, even when
            // the old content was null.
            this.StopTimer(this.m_timerFrameByFrame);
        }

        /// <summary>
        /// Un-registers the event handler for handling the <c>EntityManager.EntityInvalidated</c> event.
        /// </summary>
        private void UnsubscribeProxy()
        {
            if (base.Proxy != null)
            {
                base.Proxy.EntityManager.EntityInvalidated -= this.OnProxyEntityInvalidated;
            }
        }

        /// <summary>
        /// Un-registers the event handler for handling the <c>ITimeZoneService.Modified</c> event.
        /// </summary>
        private void UnsubscribeTimeZoneService()
        {
            if (this.m_serviceTimeZone != null)
            {
                this.m_serviceTimeZone.Modified -= this.OnServiceTimeZoneModified;
            }
        }

        /// <summary>
        /// Updates the control states
        /// </summary>
        private void UpdateControls()
        {
            // Runs after every CurrentState recomputation. At present it only refreshes the slow
            // motion toggle.
            this.UpdateSlowMotionButton();
        }

        /// <summary>
        /// Updates the state of the controls
        /// </summary>
        private void UpdateControlState()
        {
            // The state is derived from the workspace and the content, with null content passed
            // through to the helper.
            this.CurrentState = Lantedor.Epsilon.ModuleVideo.Helpers.PlaybackControlHelper.RetrievePlaybackState(this.Workspace, this.m_content);
            this.UpdateControls();
        }

        /// <summary>
        /// Updates the relative time
        /// </summary>
        private void UpdateRelativeTime()
        {
            // Refreshes only in playback while connected. Re-evaluating the Content bindings of
            // the time and date labels makes the converters format again with the current time and
            // time zone, and labels without a binding are skipped.
            if (this.m_content != null
                && this.m_content.VideoMode == VideoMode.Playback
                && (this.m_content.State != VideoState.Disconnected && this.m_content.State != VideoState.Connecting))
            {
                BindingExpression bindingExpression = null;
                bindingExpression = BindingOperations.GetBindingExpression(this.m_labelTime, ContentControl.ContentProperty);
                if (bindingExpression != null)
                {
                    bindingExpression.UpdateTarget();
                }

                bindingExpression = BindingOperations.GetBindingExpression(this.m_labelDate, ContentControl.ContentProperty);
                if (bindingExpression != null)
                {
                    bindingExpression.UpdateTarget();
                }
            }
        }

        /// <summary>
        /// Updates the Slow motion toggle button
        /// </summary>
        private void UpdateSlowMotionButton()
        {
            // The toggle follows the actual playback speed, so a command that fails to change the
            // speed leaves the button showing the real state.
            this.m_btnSlowMotion.IsChecked = this.IsSlowMotion;
        }

        /// <summary>
        /// Used for a single tile or for each tile in turn. The timeline range is set to the
        /// archive bounds and announced before seeking.
        /// </summary>
        private static void GotoSpecificTime(IVideoContent videoContent, Lantedor.VideoSurveillance.Windows.Controls.Archives.ArchiveData data, DateTime seekTime)
        {
            videoContent.BeginTime = data.StartTimeUtc;
            videoContent.EndTime = data.EndTimeUtc;
            videoContent.NotifyTimelineRangeChanged();

            // A seek outside the loop selection ends looping. For example, with a selection of
            // 10:10–10:15, seeking to 10:20 clears it, while 10:12 keeps it.
            if (videoContent.IsLooping)
            {
                if (seekTime < videoContent.SelectionStart || seekTime > videoContent.SelectionEnd)
                {
                    videoContent.IsLooping = false;
                }
            }

            videoContent.Seek(seekTime);
        }

        #endregion
    }
}
