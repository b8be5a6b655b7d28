/*
 * Runs the playback toolbar of a camera tile. It follows the tile's current video content,
 * subscribes to that content's events, and turns button, jog wheel and menu input into workspace
 * commands or direct calls on the content. For most actions, holding Ctrl+Shift widens the scope
 * from the active tile to every tile on the active page. Digital zoom presets are mirrored between
 * the camera entity and a sorted local collection, and every edit is written back through the
 * entity manager. Two dispatcher timers do periodic work: one repeats frame stepping while a step
 * button stays captured, and the other refreshes the relative time labels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Lantedor.Codec.Dewarping.LensProperties;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.ModuleVideo.Components.TileViewers;
using Lantedor.Epsilon.ModuleVideo.Components.TileWidgets;
using Lantedor.Epsilon.ModuleVideo.Controls;
using Lantedor.Epsilon.ModuleVideo.Helpers;
using Lantedor.Media.Video.Decoding;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Rename;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Common.Interfaces.Video;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Synergis.Tiles.Helpers;
using Lantedor.Synergis.Tiles.Plugins.Dashboard;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.VideoSurveillance.Windows.Controls.Archives;
using Lantedor.VideoSurveillance.Windows.Controls.Converters;
using Lantedor.Windows.Controls;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;

namespace Lantedor.VideoSurveillance.Module.Components.TileWidgets {
    /// <summary>
    /// Interaction logic for CameraWidget.xaml
    /// </summary>
    public partial class CameraWidget : TileWidgetViewPlugin {

        /// <summary>
        /// Backing fields for the bindable properties below. All are registered in the static
        /// constructor. Only AutoSeek and SelectedDigitalZoomPreset have change callbacks, and both
        /// callbacks forward to instance methods.
        /// </summary>
        public static readonly DependencyProperty AutoSeekProperty;
        public static readonly DependencyProperty CanBrowseArchivesProperty;
        public static readonly DependencyProperty CanBrowseBookmarksProperty;
        public static readonly DependencyProperty CanZoomToRegionProperty;
        public static readonly DependencyProperty CurrentStateProperty;
        public static readonly DependencyProperty CurrentVideoContentProperty;
        public static readonly DependencyProperty IsSequenceOpenedProperty;
        public static readonly DependencyProperty PresetActionsMenuProperty;
        public static readonly DependencyProperty SelectedDigitalZoomPresetProperty;
        public static readonly DependencyProperty SupportDigitalZoomPresetsProperty;

        /// <summary>
        /// Seconds between repeated frame steps. It is turned into a 1 second TimeSpan when the
        /// frame-by-frame timer is started.
        /// </summary>
        private const int FrameByFrameRefreshRate = 1;
        /// <summary>
        /// Seconds between refreshes of the time and date labels during playback. It becomes a 3
        /// second interval in Initialize.
        /// </summary>
        private const int RelativeTimeRefreshRate = 3;
        /// <summary>
        /// Tolerance used when comparing a preset's relative view box with the current view window,
        /// component by component. For example, X values of 0.25 and 0.2500004 differ by 4e-7,
        /// which is within 1e-6, so they count as the same position.
        /// </summary>
        private const double Difference = 0.000001;

        /// <summary>
        /// Local, name-sorted copy of the camera's digital zoom presets. Add, save and remove edit
        /// this list first, and then SetDigitalZoomPresets copies it back onto the camera entity.
        /// </summary>
        private readonly SortableObservableCollection<DigitalZoomPresetItem> m_digitalZoomPresets = new SortableObservableCollection<DigitalZoomPresetItem>();
        /// <summary>
        /// Viewing modes shown in the viewing mode menu. The list is cleared and rebuilt by
        /// UpdateViewingModes.
        /// </summary>
        private readonly ObservableCollection<ViewingMode> m_viewingModes = new ObservableCollection<ViewingMode>();

        /// <summary>
        /// Camera entity from the most recent lookup in UpdateDigitalZoomPresets or GetLensConfig.
        /// Both methods overwrite it, and GetLensConfig reads it.
        /// </summary>
        private IBOCamera m_boCamera;

        /// <summary>
        /// The tile's data cast to IVideoContent. It is null when the tile holds something else, so
        /// most handlers check it before use.
        /// </summary>
        private IVideoContent m_content;

        /// <summary>
        /// Set from the camera entity in OnCurrentDataChanged. Update reads it to decide whether
        /// the Go Live button is enabled.
        /// </summary>
        private bool m_isGhostCamera;

        /// <summary>
        /// While true, a change of SelectedDigitalZoomPreset only updates CanZoomToRegion and does
        /// not execute the zoom command. This keeps list rebuilds and removals from moving the
        /// view.
        /// </summary>
        private bool m_isUpdatingPresets;

        /// <summary>
        /// Created on the first go-to-specific-time click and reused after that. Its selection
        /// handler is removed and the dialog disposed in Dispose.
        /// </summary>
        private QuickBrowserDlg m_quickBrowserHost;

        private ITimeZoneService m_serviceTimeZone;

        /// <summary>
        /// Created on demand by OpenVideoInformationPopUp. It is closed and dropped when the tile
        /// content changes, because it is bound to the old content.
        /// </summary>
        private StreamInfoPopup m_streamInfoPopup;

        private DispatcherTimer m_timerFrameByFrame;

        private DispatcherTimer m_timerRelativeTime;

        private IVideoService m_videoService;
        private bool m_isWearableCamera;
        /// <summary>
        /// Records whether the held frame-step button was pressed with Ctrl+Shift. Timer repeats
        /// then keep using the all-tile command and page scope even after the keys are released.
        /// </summary>
        private bool m_isSynchronizedFramByFrameCommand;
        /// <summary>
        /// Records whether Ctrl+Shift was down when the quick browser was opened. A later archive
        /// selection then applies to all tiles even if the keys are no longer held.
        /// </summary>
        private bool m_isGotoSpecificTimeForAllTiles;

        /// <summary>
        /// Runs once per type. It registers every dependency property before any instance exists,
        /// then reads DisplayAutoSeek from configuration.
        /// </summary>
        static CameraWidget() {
            // AutoSeek defaults to true. Its callback seeks the content again whenever the value
            // becomes true.
            AutoSeekProperty = DependencyProperty.Register("AutoSeek", typeof(bool), typeof(CameraWidget), new PropertyMetadata(true, OnPropertyAutoSeekChanged));
            CanBrowseArchivesProperty = DependencyProperty.Register("CanBrowseArchives", typeof(bool), typeof(CameraWidget));
            CanBrowseBookmarksProperty = DependencyProperty.Register("CanBrowseBookmarks", typeof(bool), typeof(CameraWidget));
            CanZoomToRegionProperty = DependencyProperty.Register("CanZoomToRegion", typeof(bool), typeof(CameraWidget), new UIPropertyMetadata(false));
            CurrentStateProperty = DependencyProperty.Register("CurrentState", typeof(ControlStates), typeof(CameraWidget));
            CurrentVideoContentProperty = DependencyProperty.Register("CurrentVideoContent", typeof(VideoContent), typeof(CameraWidget), new UIPropertyMetadata(null));
            IsSequenceOpenedProperty = DependencyProperty.Register("IsSequenceOpened", typeof(bool), typeof(CameraWidget));
            PresetActionsMenuProperty = DependencyProperty.Register("PresetActionsMenu", typeof(ContextMenu), typeof(CameraWidget), new UIPropertyMetadata(null));
            SelectedDigitalZoomPresetProperty = DependencyProperty.Register("SelectedDigitalZoomPreset", typeof(DigitalZoomPresetItem), typeof(CameraWidget), new UIPropertyMetadata(null, OnSelectedDigitalZoomPresetPropertyChanged));
            SupportDigitalZoomPresetsProperty = DependencyProperty.Register("SupportDigitalZoomPresets", typeof(bool), typeof(CameraWidget), new UIPropertyMetadata(false));

            // DisplayAutoSeek stays false unless the current configuration is a
            // UiApplicationConfigurationBase.
            DisplayAutoSeek = false;
            var applicationConfiguration = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            if (applicationConfiguration != null) {
                DisplayAutoSeek = applicationConfiguration.Presentation.DisplayAutoSeek;
            }
        }

        /// <summary>
        /// The jog wheel handlers hooked here are removed again in Dispose when disposing is true.
        /// </summary>
        public CameraWidget() {
            InitializeComponent();
            m_jogWheel.JogWheelGrabbed += OnJogWheelGrabbed;
            m_jogWheel.JogWheelTickBackward += OnJogWheelTickBackward;
            m_jogWheel.JogWheelTickForward += OnJogWheelTickForward;
            m_jogWheel.JogWheelSpeedChanged += OnJogWheelSpeedChanged;
            m_jogWheel.SliderReleased += OnSpeedSliderReleased;
        }

        #region IComponent Interface

        /// <summary>
        /// Event unhooking and quick browser disposal happen only when disposing is true. Stopping
        /// the relative time timer and detaching from the proxy and time zone service happen on
        /// both paths.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (m_jogWheel != null) {
                    m_jogWheel.JogWheelGrabbed -= OnJogWheelGrabbed;
                    m_jogWheel.JogWheelTickBackward -= OnJogWheelTickBackward;
                    m_jogWheel.JogWheelTickForward -= OnJogWheelTickForward;
                    m_jogWheel.JogWheelSpeedChanged -= OnJogWheelSpeedChanged;
                    m_jogWheel.SliderReleased -= OnSpeedSliderReleased;
                }
                if (m_quickBrowserHost != null) {
                    m_quickBrowserHost.Browser.SelectionChanged -= OnQuickArchiveSelectionChanged;
                    m_quickBrowserHost.Dispose();
                }
            }
            // Stops the periodic label refresh so its tick no longer reaches UpdateRelativeTime
            // after disposal.
            StopTimer(m_timerRelativeTime);
            UnsubscribeProxy();
            UnsubscribeTimeZoneService();
            m_serviceTimeZone = null;
        }

        #endregion

        /// <summary>
        /// Static, so the value is shared by every camera widget. It is set once from configuration
        /// in the static constructor.
        /// </summary>
        public static bool DisplayAutoSeek { get; set; }

        /// <summary>
        /// Initialize binds this property two-way to the video service's AutoSeek property when
        /// that service exists. A change from either side therefore reaches the other.
        /// </summary>
        public bool AutoSeek {
            get { return (bool)GetValue(AutoSeekProperty); }
            set { SetValue(AutoSeekProperty, value); }
        }

        public bool CanBrowseArchives {
            get { return (bool)GetValue(CanBrowseArchivesProperty); }
            set { SetValue(CanBrowseArchivesProperty, value); }
        }

        public bool CanBrowseBookmarks {
            get { return (bool)GetValue(CanBrowseBookmarksProperty); }
            set { SetValue(CanBrowseBookmarksProperty, value); }
        }

        public bool CanZoomToRegion {
            get { return (bool)GetValue(CanZoomToRegionProperty); }
            set { SetValue(CanZoomToRegionProperty, value); }
        }

        public ControlStates CurrentState {
            get { return (ControlStates)GetValue(CurrentStateProperty); }
            set { SetValue(CurrentStateProperty, value); }
        }

        /// <summary>
        /// The same object as m_content when it is a concrete VideoContent, and null otherwise.
        /// GetDigitalZoomPresetPosition dereferences it.
        /// </summary>
        public VideoContent CurrentVideoContent {
            get { return (VideoContent)GetValue(CurrentVideoContentProperty); }
            set { SetValue(CurrentVideoContentProperty, value); }
        }

        /// <summary>
        /// Each call returns a new read-only wrapper over the same live collection, so bindings
        /// still see every later add, remove and sort.
        /// </summary>
        public ReadOnlyObservableCollection<DigitalZoomPresetItem> DigitalZoomPresets {
            get { return new ReadOnlyObservableCollection<DigitalZoomPresetItem>(m_digitalZoomPresets); }
        }

        public ReadOnlyObservableCollection<ViewingMode> ViewingModes {
            get { return new ReadOnlyObservableCollection<ViewingMode>(m_viewingModes); }
        }


        public bool IsSequenceOpened {
            get { return (bool)GetValue(IsSequenceOpenedProperty); }
            set { SetValue(IsSequenceOpenedProperty, value); }
        }

        public ContextMenu PresetActionsMenu {
            get { return (ContextMenu)GetValue(PresetActionsMenuProperty); }
            set { SetValue(PresetActionsMenuProperty, value); }
        }

        public DigitalZoomPresetItem SelectedDigitalZoomPreset {
            get { return (DigitalZoomPresetItem)GetValue(SelectedDigitalZoomPresetProperty); }
            set { SetValue(SelectedDigitalZoomPresetProperty, value); }
        }

        public bool SupportDigitalZoomPresets {
            get { return (bool)GetValue(SupportDigitalZoomPresetsProperty); }
            set { SetValue(SupportDigitalZoomPresetsProperty, value); }
        }

        /// <summary>
        /// False when there is no content or the playback speed is 0. Otherwise PlaySpeed decides
        /// from the raw speed value.
        /// </summary>
        private bool IsKeyFrameOnly {
            get {
                bool isKeyframeOnly = false;
                if (m_content != null && m_content.PlaybackSpeed != 0) {
                    PlaySpeed speed = new PlaySpeed(m_content.PlaybackSpeed);
                    isKeyframeOnly = speed.IsKeyFrameOnly;
                }
                return isKeyframeOnly;
            }
        }

        /// <summary>
        /// Same rule as IsKeyFrameOnly, but asks PlaySpeed whether the speed counts as slow motion.
        /// UpdateSlowMotionButton uses it to set the toggle state.
        /// </summary>
        private bool IsSlowMotion {
            get {
                bool isSlowMotion = false;
                if (m_content != null && m_content.PlaybackSpeed != 0) {
                    PlaySpeed speed = new PlaySpeed(m_content.PlaybackSpeed);
                    isSlowMotion = speed.IsSlowMotion;
                }
                return isSlowMotion;
            }
        }


        /// <summary>
        /// Switches the widget to new tile content. The steps are: detach from the old content,
        /// drop the old popup, read the new content, attach to it, then set up frame-stepping
        /// support, converter keys and browse permissions.
        /// </summary>
        protected override void OnCurrentDataChanged() {
            // Detach from the previous content first. Otherwise its events would keep updating
            // this widget after the switch. This call also stops the frame-by-frame timer.
            UnsubscribeContent(m_content);
            if (m_streamInfoPopup != null) {
                m_streamInfoPopup.IsOpen = false;
                m_streamInfoPopup = null;
            }
            base.OnCurrentDataChanged();
            m_content = CurrentData as IVideoContent;
            CurrentVideoContent = m_content as VideoContent;
            SubscribeContent(m_content);
            if (m_content != null) {
                // Frame-by-frame stays allowed unless the camera entity carries a non-empty
                // OmnicastCameraGuid. If there is no proxy or no camera entity, it remains true.
                bool isFrameByFrameSupported = true;
                if (Proxy != null) {
                    IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(m_content.Camera);
                    if (camera != null) {
                        m_isGhostCamera = camera.IsGhostCamera;
                        m_isWearableCamera = camera.IsWearableCamera;
                    }
                    if (camera != null && camera.OmnicastCameraGuid != Guid.Empty) {
                        isFrameByFrameSupported = false;
                    }
                }
                m_jogWheel.IsFrameByFrameSupported = isFrameByFrameSupported;

                // Both converters come from the control's XAML resources. The as-casts leave them
                // null if a resource is missing or of another type, and every block below then
                // skips them.
                var fileDateTimeConverter = (Resources["VideoFileDateTimeToStringConverter"] as VideoFileDateTimeToStringConverter);
                var relativeTimeConverter = (Resources["RelativeTimeConverter"] as RelativeTimeConverter);

                // Passes on the time zone service obtained in Initialize. It is null if Initialize
                // has not run or the service is missing.
                if (fileDateTimeConverter != null && relativeTimeConverter != null) {
                    fileDateTimeConverter.TimeZoneService = m_serviceTimeZone;
                    relativeTimeConverter.TimeZoneService = m_serviceTimeZone;
                }

                // File content keys the converters by video file and collection and clears the
                // entity guid. Camera content does the opposite, keying by camera guid and
                // clearing the file and collection.
                if (m_content is IVideoFileContent) {
                    if (fileDateTimeConverter != null && relativeTimeConverter != null) {
                        fileDateTimeConverter.EntityGuid = Guid.Empty;
                        fileDateTimeConverter.VideoFile = ((IVideoFileContent)m_content).VideoFile;
                        fileDateTimeConverter.Collection = ((IVideoFileContent)m_content).Collection;
                        relativeTimeConverter.EntityGuid = Guid.Empty;
                        relativeTimeConverter.VideoFile = ((IVideoFileContent)m_content).VideoFile;
                        relativeTimeConverter.Collection = ((IVideoFileContent)m_content).Collection;
                    }
                } else {
                    if (fileDateTimeConverter != null && relativeTimeConverter != null) {
                        fileDateTimeConverter.EntityGuid = m_content.Camera;
                        fileDateTimeConverter.VideoFile = null;
                        fileDateTimeConverter.Collection = Guid.Empty;
                        relativeTimeConverter.EntityGuid = m_content.Camera;
                        relativeTimeConverter.VideoFile = null;
                        relativeTimeConverter.Collection = Guid.Empty;
                    }
                }

                // File content can always browse bookmarks but never archives. For camera content,
                // for example, playback available and part of a sequential playback gives archives
                // false and bookmarks true; a plugin camera with playback available gives
                // bookmarks false.
                if (m_content is IVideoFileContent) {
                    CanBrowseArchives = false;
                    CanBrowseBookmarks = true;
                } else {
                    IBOCamera camera = Proxy != null ? Proxy.EntityManager.GetEntity<IBOCamera>(m_content.Camera) : null;
                    bool isPluginCamera = camera != null && camera.IsPluginCamera;
                    bool videoCanBePlayed = m_content.IsPlaybackAvailable;
                    CanBrowseArchives = videoCanBePlayed && !m_content.IsPartOfASequentialPlayback;
                    CanBrowseBookmarks = videoCanBePlayed && !isPluginCamera;
                }
            }
            // Runs even when m_content is null, so the jog wheel also learns that the tile no
            // longer holds video.
            m_jogWheel.UpdateContent(m_content);
            // A quick browser opened for the previous content is hidden rather than disposed, so
            // it can be reused.
            if (m_quickBrowserHost != null) {
                m_quickBrowserHost.Hide();
            }
            // ConvertVideo's availability depends on the tile data, so it is re-evaluated for the
            // new data.
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ConvertVideo, CurrentData);
        }

        /// <summary>
        /// Asks for a preset name and stores the current view position under it. Nothing happens on
        /// cancel or an empty name, and a name already in the list produces an error box. The new
        /// preset is added, sorted in, selected, copied to the camera entity and persisted with
        /// UpdateDS.
        /// </summary>
        private void OnAddPresetClick(object sender, RoutedEventArgs e) {
            if (Proxy != null && Proxy.EntityManager != null) {
                IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(m_content.Camera);
                if (camera != null) {
                    using (var dlg = new RenameWindow()) {
                        dlg.Initialize(Workspace);
                        dlg.Owner = Workspace.ActiveMonitor.Window;
                        dlg.NameText = String.Empty;
                        dlg.Title = TLanguage.GetString(8552);
                        var dialogResult = dlg.ShowDialog();
                        if (dialogResult.HasValue && dialogResult.Value && !String.IsNullOrEmpty(dlg.NameText)) {
                            // Names are compared with string inequality, which is ordinal and
                            // case-sensitive. "Door" and "door" can therefore both exist.
                            if (m_digitalZoomPresets.All(p => p.Name != dlg.NameText)) {
                                var newDigitalZoomPreset = new DigitalZoomPresetItem(dlg.NameText, GetDigitalZoomPresetPosition());
                                m_digitalZoomPresets.Add(newDigitalZoomPreset);
                                SortDigitalZoomPresets();
                                // Selecting runs OnSelectedDigitalZoomPresetPropertyChanged with
                                // m_isUpdatingPresets false, so the zoom command may be executed
                                // for the region that was just captured.
                                SelectedDigitalZoomPreset = newDigitalZoomPreset;
                                SetDigitalZoomPresets(camera);
                                Proxy.EntityManager.UpdateDS();
                            } else {
                                EmoMessageBox.Show(string.Format(TLanguage.GetString(10972), dlg.NameText), TLanguage.GetString(10973), TLanguage.GetString(19), EmoMessageBoxImage.Hand);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dependency property callback. It ignores objects that are not CameraWidget and forwards
        /// to the instance handler.
        /// </summary>
        private static void OnPropertyAutoSeekChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var widget = d as CameraWidget;
            if (widget != null)
                widget.OnAutoSeekChanged();
        }

        private static void OnSelectedDigitalZoomPresetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var widget = d as CameraWidget;
            if (widget != null)
                widget.OnSelectedDigitalZoomPresetPropertyChanged(e);
        }

        /// <summary>
        /// Acts only when AutoSeek turns true and content exists. It re-seeks to the current time
        /// so playback picks up the new setting at the same position.
        /// </summary>
        private void OnAutoSeekChanged() {
            if (AutoSeek && m_content != null)
                m_content.Seek(m_content.CurrentTime);
        }

        /// <summary>
        /// Requires the active page to be a tile layout host with a displayed layout. If only
        /// single-tile export can run, it runs directly. Otherwise Ctrl+Shift exports all tiles,
        /// and without the keys a menu opens above the button so the user can choose.
        /// </summary>
        private void OnButtonExportVideoClick(object sender, RoutedEventArgs e) {
            if (Workspace?.ActiveMonitor != null) {
                var host = Workspace.ActiveMonitor.ActivePage as ITileLayoutHost;
                if (host != null && host.DisplayedLayout != null) {
                    var evalCurrentData = Workspace.CommandManager.EvaluateCommand(WorkspaceCommands.ExportVideo, new object());
                    var evalAllData = Workspace.CommandManager.EvaluateCommand(WorkspaceCommands.ExportVideoAllTiles, new object());
                    // Cases: all-tiles possible gives the menu or all-tile export; all-tiles not
                    // possible but single possible gives direct single export; neither possible
                    // also reaches the menu branch, whose command states are refreshed first.
                    if ((evalAllData.CanExecute) || (!evalCurrentData.CanExecute)) {
                        if (((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))) {
                            Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ExportVideoAllTiles, CurrentData);
                        } else {
                            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ExportVideo, CurrentData);
                            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ExportVideoAllTiles, CurrentData);
                            m_menuExportVideo.PlacementTarget = m_btnExportVideo;
                            m_menuExportVideo.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
                            m_menuExportVideo.IsOpen = true;
                        }
                    } else {
                        Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ExportVideo);
                    }
                }
            }
        }

        /// <summary>
        /// Same decision pattern as export, using the ConvertVideo and ConvertVideoAllTiles
        /// commands and the save-as menu.
        /// </summary>
        private void OnButtonSaveAsVideoClick(object sender, RoutedEventArgs e) {
            if (Workspace?.ActiveMonitor != null) {
                var host = Workspace.ActiveMonitor.ActivePage as ITileLayoutHost;
                if (host != null && host.DisplayedLayout != null) {
                    var evalCurrentData = Workspace.CommandManager.EvaluateCommand(WorkspaceCommands.ConvertVideo, new object());
                    var evalAllData = Workspace.CommandManager.EvaluateCommand(WorkspaceCommands.ConvertVideoAllTiles, new object());
                    if ((evalAllData.CanExecute) || (!evalCurrentData.CanExecute)) {
                        if (((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))) {
                            Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ConvertVideoAllTiles, CurrentData);
                        } else {
                            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ConvertVideo, CurrentData);
                            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ConvertVideoAllTiles, CurrentData);
                            m_menuSaveAsVideo.PlacementTarget = m_btnSaveAs;
                            m_menuSaveAsVideo.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
                            m_menuSaveAsVideo.IsOpen = true;
                        }
                    } else {
                        Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ConvertVideo);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the viewing mode menu above its button. The menu items come from the ViewingModes
        /// collection.
        /// </summary>
        private void OnButtonViewingModeClick(object sender, RoutedEventArgs e) {
            m_menuViewingMode.PlacementTarget = m_btnViewingMode;
            m_menuViewingMode.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
            m_menuViewingMode.IsOpen = true;
        }


        /// <summary>
        /// In the SeeFrame state, releasing fast forward ends the frame-step repeat started on
        /// mouse down instead of issuing Forward. Otherwise Ctrl+Shift chooses ForwardAll for the
        /// page.
        /// </summary>
        private void OnButtonFastForwardClick(object sender, RoutedEventArgs e) {
            if (m_content != null && m_content.State == VideoState.SeeFrame) {
                StopTimer(m_timerFrameByFrame);
            } else if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))) {
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ForwardAll, null, CommandScope.ActivePage);
            } else {
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.Forward, null, CommandScope.ActiveTile);
            }
        }

        /// <summary>
        /// Opens the quick archive browser for the current camera. The dialog is created once and
        /// reused, and it is only centered on its owner's screen the first time it is shown. The
        /// Ctrl+Shift state is stored for the later selection, and tile cycling is stopped for the
        /// tile or for all tiles.
        /// </summary>
        private void OnButtonGoToSpecificTimeClick(object sender, RoutedEventArgs e) {
            if (m_content != null) {
                bool isNewWindow = false;
                if (m_quickBrowserHost == null) {
                    m_quickBrowserHost = new QuickBrowserDlg();
                    m_quickBrowserHost.Initialize(Workspace);
                    m_quickBrowserHost.Browser.SelectionChanged += OnQuickArchiveSelectionChanged;
                    isNewWindow = true;
                }

                var browser = m_quickBrowserHost.Browser;
                var archiveSource = Guid.Empty;
                // The archive source is read from the content by key. Any value that is not a Guid
                // leaves it as Guid.Empty.
                var archiveSourceContent = ((IContent)m_content)["ArchiveSourceGuid"];
                if (archiveSourceContent is Guid) {
                    archiveSource = (Guid)archiveSourceContent;
                }
                browser.ArchiveSource = archiveSource;

                // The camera is only reassigned when it differs, so reopening for the same camera
                // keeps the browser's current state.
                if (browser.Camera != m_content.Camera)
                    browser.Camera = m_content.Camera;

                if (!m_quickBrowserHost.IsVisible) {
                    m_quickBrowserHost.Show();
                    //Indentifies the current window as a new instance
                    if (isNewWindow) {
                        m_quickBrowserHost.CenterInOwnerScreen();
                    }
                }
                m_isGotoSpecificTimeForAllTiles = ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)));

                if (m_isGotoSpecificTimeForAllTiles) {
                    Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.StopCyclingAll);
                } else {
                    Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.StopCycling);
                }
            }
        }

        private void OnButtonJumpBackClick(object sender, RoutedEventArgs e) {
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))) {
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.JumpBackwardAll, null, CommandScope.ActivePage);
            } else {
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.JumpBackward, null, CommandScope.ActiveTile);
            }
        }

        private void OnButtonJumpForwardClick(object sender, RoutedEventArgs e) {
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))) {
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.JumpForwardAll, null, CommandScope.ActivePage);
            } else {
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.JumpForward, null, CommandScope.ActiveTile);
            }
        }

        /// <summary>
        /// With Ctrl+Shift, every IVideoContent in the layout is switched to live directly, not
        /// through a workspace command.
        /// </summary>
        private void OnButtonLive_Click(object sender, RoutedEventArgs e) {
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))) {
                TileLayoutHelper.ForeachContent<IVideoContent>(Workspace, videoContent => videoContent.VideoMode = VideoMode.Live);
            } else {
                if (m_content != null)
                    m_content.VideoMode = VideoMode.Live;
            }
        }

        /// <summary>
        /// Acts only on looping playback content. A key-frame-only speed is first replaced through
        /// SetPlaybackSpeed, and the loop is reapplied only if the speed afterward is no longer
        /// key-frame-only.
        /// </summary>
        private void OnButtonLoopClick(object sender, RoutedEventArgs e) {
            var content = m_content as VideoContent;
            if (content != null && content.VideoMode == VideoMode.Playback && content.IsLooping) {
                if (IsKeyFrameOnly) {
                    Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.SetPlaybackSpeed, PlaybackControlHelper.KeyFrameSpeed, CommandScope.ActiveTile);
                }
                if (content.VideoMode == VideoMode.Playback && !IsKeyFrameOnly) {
                    // SetLooping moves the selection ends onto recorded sequences before looping.
                    SetLooping(content.SelectionStart, content.SelectionEnd);
                }
            }
        }

        /// <summary>
        /// Steps to the next event on this content, or on every video content in the layout with
        /// Ctrl+Shift.
        /// </summary>
        private void OnButtonNextBookmarkClick(object sender, RoutedEventArgs e) {
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))) {
                TileLayoutHelper.ForeachContent<IVideoContent>(Workspace, videoContent => videoContent.NextEvent());
            } else {
                if (m_content != null)
                    m_content.NextEvent();
            }
        }

        private void OnButtonPlayPauseClick(object sender, RoutedEventArgs e) {
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PlayPauseAll, null, CommandScope.ActivePage);
            else
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PlayPause, null, CommandScope.ActiveTile);
            // Marks the click handled so it does not bubble to parent handlers after the command
            // ran.
            e.Handled = true;
        }

        private void OnButtonPreviousBookmarkClick(object sender, RoutedEventArgs e) {
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))) {
                TileLayoutHelper.ForeachContent<IVideoContent>(Workspace, videoContent => videoContent.PreviousEvent());
            } else {
                if (m_content != null)
                    m_content.PreviousEvent();
            }
        }

        private void OnButtonRecordClick(object sender, EventArgs e) {
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleRecordingAll, null, CommandScope.ActivePage);
            else
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleRecording, null, CommandScope.ActiveTile);
        }

        private void OnButtonRewindClick(object sender, RoutedEventArgs e) {
            if (m_content != null && m_content.State == VideoState.SeeFrame)
                StopTimer(m_timerFrameByFrame);
            else if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.RewindAll, null, CommandScope.ActivePage);
            else
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.Rewind, null, CommandScope.ActiveTile);
        }

        private void OnButtonSlowMotionClick(object sender, RoutedEventArgs e) {
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleSlowMotionAll, null, CommandScope.ActivePage);
            else
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleSlowMotion, null, CommandScope.ActiveTile);
        }

        private void OnButtonStreamInfoClick(object sender, RoutedEventArgs e) {
            OpenVideoInformationPopUp();
            e.Handled = true;
        }

        /// <summary>
        /// In the SeeFrame state, steps one frame as soon as the button is pressed, then starts the
        /// timer that keeps stepping while the button holds mouse capture. The flag stores which
        /// scope the repeats must use.
        /// </summary>
        private void OnFastForwardPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (m_content != null && m_content.State == VideoState.SeeFrame) {
                if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))) {
                    Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.NextFrameAll, null, CommandScope.ActivePage);
                    m_isSynchronizedFramByFrameCommand = true;
                } else {
                    Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.NextFrame, null, CommandScope.ActiveTile);
                    m_isSynchronizedFramByFrameCommand = false;
                }
                // A new timer created here starts immediately. An existing one is restarted with
                // its original interval and handler.
                m_timerFrameByFrame = StartTimer(m_timerFrameByFrame, new TimeSpan(0, 0, FrameByFrameRefreshRate), OnTimerFrameByFrame);
            }
        }

        /// <summary>
        /// Executes the zoom only after evaluating that the command can run for the selected
        /// preset's region.
        /// </summary>
        private void OnGoToPresetClick(object sender, RoutedEventArgs e) {
            if (Workspace != null && Workspace.CommandManager != null && SelectedDigitalZoomPreset != null && Workspace.CommandManager.EvaluateCommand(WorkspaceCommands.DigitalZoomToRegion, SelectedDigitalZoomPreset.ToDigitalZoomPreset()).CanExecute) {
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.DigitalZoomToRegion, SelectedDigitalZoomPreset.ToDigitalZoomPreset());
            }
        }

        /// <summary>
        /// Grabbing the jog wheel pauses playing content so the ticks that follow step frame by
        /// frame.
        /// </summary>
        private void OnJogWheelGrabbed(object sender, EventArgs e) {
            if (!m_content.IsPaused) {
                m_content.Pause();
            }
        }

        /// <summary>
        /// Sends the slider speed as the playback speed, to the active tile or with Ctrl+Shift to
        /// the whole page.
        /// </summary>
        private void OnJogWheelSpeedChanged(object sender, EventArgs e) {
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.SetPlaybackSpeedAll, m_jogWheel.SliderSpeed, CommandScope.ActivePage);
            else
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.SetPlaybackSpeed, m_jogWheel.SliderSpeed, CommandScope.ActiveTile);
        }

        private void OnJogWheelTickBackward(object sender, EventArgs e) {
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PreviousFrameAll, null, CommandScope.ActivePage);
            else
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PreviousFrame, null, CommandScope.ActiveTile);
        }

        private void OnJogWheelTickForward(object sender, EventArgs e) {
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.NextFrameAll, null, CommandScope.ActivePage);
            else
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.NextFrame, null, CommandScope.ActiveTile);
        }

        /// <summary>
        /// Ignores updates when there is no content and ignores local updates. Overlay icon changes
        /// on archiver extensions and name changes on archivers rebuild the auxiliary recording
        /// menu. A name change on this tile's camera refreshes the time labels and presets and ends
        /// processing of the remaining updates.
        /// </summary>
        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e) {
            if (m_content == null) {
                return;
            }
            Guid content = m_content.Camera;
            if (e.IsLocalUpdate) {
                return;
            }
            foreach (EventUpdateData updateData in e.Updates) {
                // Flag tests use bitwise AND. For example, a ValidFlag containing the Name bit
                // gives (flag & Name) == Name, so the condition holds even when other bits are
                // also set.
                if ((updateData.EntityType == EntityType.ArchiverExtension && ((updateData.ValidFlag & InvalidFlags.OverlayIcon) == InvalidFlags.OverlayIcon)) ||
                    (updateData.EntityType == EntityType.Archiver && ((updateData.ValidFlag & InvalidFlags.Name) == InvalidFlags.Name))) {
                    BuildAuxiliaryRecordingMenuItems();
                }
                if (updateData.EntityType == EntityType.Camera && (updateData.ValidFlag & InvalidFlags.Name) == InvalidFlags.Name && updateData.EntityGuid == content) {
                    var camera = Proxy.EntityManager.GetEntity<IBOCamera>(content);
                    if (camera != null) {
                        UpdateRelativeTime();
                        UpdateDigitalZoomPresets();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the auxiliary recording menu once for every removed archiver extension in the
        /// update list.
        /// </summary>
        private void OnEntityRemoved(object sender, EntityRemovedEventArgs e) {
            foreach (var updateData in e.Updates) {
                if (updateData.EntityType == EntityType.ArchiverExtension) {
                    BuildAuxiliaryRecordingMenuItems();
                }
            }
        }

        /// <summary>
        /// Without archive data nothing happens. A SeekTime of DateTime.MinValue falls back to the
        /// archive's start time. Ctrl+Shift now, or at the time the browser was opened, applies the
        /// jump to every video content in the layout.
        /// </summary>
        private void OnQuickArchiveSelectionChanged(object sender, QuickArchiveBrowserSelectionChangedEventArgs e) {
            var data = e.ArchiveData;
            var seekTime = (e.SeekTime == DateTime.MinValue && data != null) ? (data.StartTimeUtc) : (e.SeekTime);
            if (data != null) {
                m_quickBrowserHost.Hide();
                if (((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))) || m_isGotoSpecificTimeForAllTiles) {
                    TileLayoutHelper.ForeachContent<IVideoContent>(Workspace, videoContent => GotoSpecificTime(videoContent, data, seekTime));
                } else {
                    GotoSpecificTime(m_content, data, seekTime);
                }
            }
        }

        /// <summary>
        /// After confirmation, removes the selected preset and selects its neighbour. For example,
        /// removing C from [A, B, C] at index 2 leaves a count of 2, so the index is clamped to 1
        /// and B is selected; removing the only preset selects null.
        /// </summary>
        private void OnRemovePresetClick(object sender, RoutedEventArgs e) {
            var currentSelectedDigitalZoomPreset = SelectedDigitalZoomPreset;
            if (currentSelectedDigitalZoomPreset != null && Proxy != null && Proxy.EntityManager != null) {
                IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(m_content.Camera);
                if (camera != null && EmoMessageBox.Show(String.Format(TLanguage.GetString(8551), SelectedDigitalZoomPreset.Name), string.Empty, TLanguage.GetString(305), TLanguage.GetString(303), EmoMessageBoxImage.Exclamation, EmoMessageBoxInput.No, null).Input == EmoMessageBoxInput.Yes) {
                    // Raised so the new selection does not execute a zoom while the list is being
                    // changed.
                    m_isUpdatingPresets = true;
                    var index = m_digitalZoomPresets.IndexOf(currentSelectedDigitalZoomPreset);
                    m_digitalZoomPresets.Remove(currentSelectedDigitalZoomPreset);

                    if (index >= m_digitalZoomPresets.Count) {
                        index = m_digitalZoomPresets.Count - 1;
                    }
                    if (index >= 0) {
                        SelectedDigitalZoomPreset = m_digitalZoomPresets[index];
                    } else {
                        SelectedDigitalZoomPreset = null;
                    }
                    m_isUpdatingPresets = false;

                    SetDigitalZoomPresets(camera);
                    Proxy.EntityManager.UpdateDS();
                }
            }
        }

        /// <summary>
        /// Mirror of the fast-forward preview handler, stepping to previous frames instead.
        /// </summary>
        private void OnRewindPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (m_content != null && m_content.State == VideoState.SeeFrame) {
                if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))) {
                    Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PreviousFrameAll, null, CommandScope.ActivePage);
                    m_isSynchronizedFramByFrameCommand = true;
                } else {
                    Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.PreviousFrame, null, CommandScope.ActiveTile);
                    m_isSynchronizedFramByFrameCommand = false;
                }
                m_timerFrameByFrame = StartTimer(m_timerFrameByFrame, new TimeSpan(0, 0, FrameByFrameRefreshRate), OnTimerFrameByFrame);
            }
        }

        /// <summary>
        /// Overwrites the selected preset with the current view position and the possibly edited
        /// name. The name is accepted if unchanged or unused by every preset. The camera is updated
        /// and the data persisted, and sorting keeps the selection.
        /// </summary>
        private void OnSavePresetClick(object sender, RoutedEventArgs e) {
            if (Proxy == null || SelectedDigitalZoomPreset == null) {
                return;
            }
            IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(m_content.Camera);
            if (camera != null && m_digitalZoomPresets.IndexOf(SelectedDigitalZoomPreset) >= 0) {
                using (var dlg = new RenameWindow()) {
                    dlg.Initialize(Workspace);
                    dlg.Owner = Workspace.ActiveMonitor.Window;
                    dlg.Title = TLanguage.GetString(3329);
                    dlg.ActionText = TLanguage.GetString(2258);
                    dlg.NameText = SelectedDigitalZoomPreset.Name;
                    var dialogResult = dlg.ShowDialog();
                    if (dialogResult.HasValue && dialogResult.Value) {
                        if (SelectedDigitalZoomPreset.Name == dlg.NameText || m_digitalZoomPresets.All(p => p.Name != dlg.NameText)) {
                            SelectedDigitalZoomPreset.RelativeViewBox = GetDigitalZoomPresetPosition();
                            SelectedDigitalZoomPreset.Name = dlg.NameText;
                            SetDigitalZoomPresets(camera);
                            SortDigitalZoomPresets();
                            Proxy.EntityManager.UpdateDS();
                        } else {
                            EmoMessageBox.Show(string.Format(TLanguage.GetString(10972), dlg.NameText), TLanguage.GetString(10973), TLanguage.GetString(19), EmoMessageBoxImage.Hand);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-evaluates whether the selected preset's region can be zoomed to, and executes the
        /// zoom unless presets are being rebuilt. With no selection, or no workspace or command
        /// manager, CanZoomToRegion becomes false.
        /// </summary>
        private void OnSelectedDigitalZoomPresetPropertyChanged(DependencyPropertyChangedEventArgs e) {
            if (Workspace != null && Workspace.CommandManager != null && SelectedDigitalZoomPreset != null) {
                //Checking if we can move the digital zoom preset.
                EvaluateCommandEventArgs eventArgs = Workspace.CommandManager.EvaluateCommand(WorkspaceCommands.DigitalZoomToRegion, SelectedDigitalZoomPreset.ToDigitalZoomPreset());
                CanZoomToRegion = eventArgs.CanExecute;

                if (!m_isUpdatingPresets && CanZoomToRegion)
                    Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.DigitalZoomToRegion, SelectedDigitalZoomPreset.ToDigitalZoomPreset());
            } else {
                CanZoomToRegion = false;
            }
        }

        private void OnServiceTimeZoneModified(object sender, EventArgs e) {
            UpdateRelativeTime();
        }

        /// <summary>
        /// On slider release, playing content is set to KeyFrameSpeed on the active tile. Paused
        /// content is left alone.
        /// </summary>
        private void OnSpeedSliderReleased(object sender, EventArgs e) {
            if (!m_content.IsPaused) {
                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.SetPlaybackSpeed, PlaybackControlHelper.KeyFrameSpeed, CommandScope.ActiveTile);
            }
        }

        /// <summary>
        /// Acts only in playback. It repeats a step for whichever step button still holds mouse
        /// capture, using the scope recorded on mouse down. When neither button has capture, the
        /// button was released, so the timer stops itself.
        /// </summary>
        private void OnTimerFrameByFrame(object sender, EventArgs e) {
            if (m_content != null && m_content.VideoMode == VideoMode.Playback) {
                if (m_rewind.IsMouseCaptured) {
                    Workspace.CommandManager.ExecuteCommand(m_isSynchronizedFramByFrameCommand ? WorkspaceCommands.PreviousFrameAll : WorkspaceCommands.PreviousFrame, null, m_isSynchronizedFramByFrameCommand ? CommandScope.ActivePage : CommandScope.ActiveTile);
                } else if (m_fastForward.IsMouseCaptured) {
                    Workspace.CommandManager.ExecuteCommand(m_isSynchronizedFramByFrameCommand ? WorkspaceCommands.NextFrameAll : WorkspaceCommands.NextFrame, null, m_isSynchronizedFramByFrameCommand ? CommandScope.ActivePage : CommandScope.ActiveTile);
                } else {
                    StopTimer(sender as DispatcherTimer);
                }
            }
        }

        private void OnTimerRelativeTimeTick(object sender, EventArgs e) {
            UpdateRelativeTime();
        }

        /// <summary>
        /// A key-frame-only speed cancels looping before the control state is refreshed.
        /// </summary>
        private void OnVideoContentPlaybackSpeedChanged(object sender, EventArgs e) {
            if (m_content != null) {
                if (IsKeyFrameOnly) {
                    m_content.IsLooping = false;
                }
                UpdateControlState();
            }
        }

        private void OnVideoContentRunningStateChanged(object sender, EventArgs e) {
            UpdateControlState();
        }


        /// <summary>
        /// Lens data found after load can add viewing modes, so the menu list is rebuilt.
        /// </summary>
        private void OnLensDiscovered(object sender, EventArgs e) {
            UpdateViewingModes();
        }


        /// <summary>
        /// The content can ask for the stream information popup, which reuses the same path as the
        /// toolbar button.
        /// </summary>
        private void OnVideoContentShowVideoInformationChanged(object sender, EventArgs e) {
            OpenVideoInformationPopUp();
        }

        private void OnVideoContentStateChanged(object sender, EventArgs e) {
            if (m_content != null) {
                UpdateControlState();
            }
        }

        private void OnVideoContentVideoModeChanged(object sender, EventArgs e) {
            UpdateControlState();
        }

        #region Events handlers

        /// <summary>
        /// Right-click on the record control finds its first logical Button and rebuilds the
        /// auxiliary recording items. The context menu opens only when the content is a
        /// VideoContent that allows advanced archiving; null content gives false through
        /// GetValueOrDefault. The event is marked handled whenever a button is found.
        /// </summary>
        private void RecButtonPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e) {
            Button button = (sender as ContentControl)?.FindFirstLogicalChildOfType<Button>();
            if (button != null) {
                BuildAuxiliaryRecordingMenuItems();
                if (((m_content as VideoContent)?.CanAccessAdvancedArchiving).GetValueOrDefault()) {
                    button.ContextMenu.IsOpen = true;
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Toggles recording on the archiver the item represents. The archiver guid and its current
        /// recording state are passed as the command parameter.
        /// </summary>
        private void OnMenuItemAuxiliaryRecordingClick(object sender, RoutedEventArgs e) {
            var item = sender as TileVideoViewer.AuxiliaryRecordingMenuItem;
            var parameter = new KeyValuePair<Guid, RecordingState>(item.ArchiverGuid, item.ArchiverRecordingState);
            Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.ToggleRecording, parameter, CommandScope.ActiveTile);
        }
        #endregion

        #region TileWidgetViewPlugin Overrides

        /// <summary>
        /// Wires the widget to the workspace. It sets the menus' data context, initializes the
        /// command buttons with single and all-tile commands, gets the time zone and video
        /// services, registers tile menu commands, starts the relative time timer and subscribes to
        /// the proxy.
        /// </summary>
        public override void Initialize(IWorkspace workspace) {
            base.Initialize(workspace);

            // The menus and the save-as button bind against this widget's properties, so their
            // DataContext is set to it.
            m_menuExportVideo.DataContext = this;
            m_menuSaveAsVideo.DataContext = this;
            m_menuViewingMode.DataContext = this;
            m_btnSaveAs.DataContext = this;

            m_btnToggleTalk.Initialize(WorkspaceCommands.ToggleTalk, WorkspaceCommands.ToggleTalkAll, workspace);
            m_btnPushToTalk.Initialize(WorkspaceCommands.StartTalk, WorkspaceCommands.StopTalk, WorkspaceCommands.StartTalkAll, WorkspaceCommands.StopTalkAll, workspace);
            m_btnToggleListen.Initialize(WorkspaceCommands.ToggleListen, WorkspaceCommands.ToggleListenAll, workspace);
            m_btnSaveSnapshot.Initialize(WorkspaceCommands.SaveSnapshot, WorkspaceCommands.SaveSnapshotAll, workspace);
            m_btnBookmark.Initialize(WorkspaceCommands.AddBookmark, WorkspaceCommands.AddBookmarkAll, workspace);
            m_btnDigitalZoom.Initialize(workspace, WorkspaceCommands.ToggleDigitalZoom);
            m_btnExportAllTiles.Initialize(Workspace, WorkspaceCommands.ExportVideoAllTiles);
            m_btnExportCurrentTile.Initialize(Workspace, WorkspaceCommands.ExportVideo);
            m_btnSaveAsAllTiles.Initialize(Workspace, WorkspaceCommands.ConvertVideoAllTiles);
            m_btnSaveAsCurrentTile.Initialize(Workspace, WorkspaceCommands.ConvertVideo);
            m_btnToggleTailing.Initialize(workspace, WorkspaceCommands.ToggleTailing);
            m_btnToggleTailing.Initialize(WorkspaceCommands.ToggleTailing, WorkspaceCommands.ToggleTailingAll, workspace);

            // This service instance is the one handed to the converters in OnCurrentDataChanged.
            // Its Modified event refreshes the labels.
            m_serviceTimeZone = Workspace.Services.Get<ITimeZoneService>();
            SubscribeTimeZoneService();

            // Binds AutoSeek two-way to the service's AutoSeek property. Without the service, the
            // local default of true stays.
            m_videoService = Workspace.Services.Get<IVideoService>();
            if (m_videoService != null) {
                var binding = new Binding();
                binding.Source = m_videoService;
                binding.Path = new PropertyPath("AutoSeek");
                binding.Mode = BindingMode.TwoWay;
                SetBinding(AutoSeekProperty, binding);
            }

            RegisterCommands();

            m_timerRelativeTime = StartTimer(m_timerRelativeTime, new TimeSpan(0, 0, RelativeTimeRefreshRate), OnTimerRelativeTimeTick);
            SubscribeProxy();
        }

        /// <summary>
        /// Refreshes button states on each update. File or sequential content enables stream info
        /// on statistics alone and disables Go Live. Camera content also needs AllowVideo or
        /// AllowPlaybackVideo for stream info, and Go Live needs AllowVideo on a camera that is
        /// neither wearable nor ghost. With null content both buttons keep their previous state.
        /// </summary>
        public override void Update(ITilePluginContext context) {
            base.Update(context);
            if (m_content is IVideoFileContent || (m_content != null && m_content.IsPartOfASequentialPlayback)) {
                m_btnStreamInfo.IsEnabled = m_content.CanShowStreamStatistics;
                m_buttonGoLive.IsEnabled = false;
            } else if (m_content != null) {
                Guid cameraGuid = m_content.Camera;
                m_btnStreamInfo.IsEnabled = m_content.CanShowStreamStatistics && (Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.AllowVideo) || Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.AllowPlaybackVideo));
                m_buttonGoLive.IsEnabled = !m_isWearableCamera && !m_isGhostCamera && Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.AllowVideo);
            }
            // File content shows Save As in place of Export; every other case, including null
            // content, shows Export.
            if (m_content is IVideoFileContent) {
                m_btnExportVideo.Visibility = Visibility.Collapsed;
                m_btnSaveAs.Visibility = Visibility.Visible;
            } else {
                m_btnExportVideo.Visibility = Visibility.Visible;
                m_btnSaveAs.Visibility = Visibility.Collapsed;
            }
            UpdateControlState();
            UpdateDigitalZoomPresets();
            UpdateViewingModes();
            InvalidateCommands();
        }

        #endregion

        /// <summary>
        /// Returns the current view as a position relative to the frame. For example, a view window
        /// (320, 180, 640, 360) on a 1280x720 rendering gives (0.25, 0.25, 0.5, 0.5). An all-zero
        /// result becomes the full frame (0, 0, 1, 1). Digital PTZ stores pan, tilt and zoom in X,
        /// Y and Width with a Height of 0. CurrentVideoContent must be non-null here.
        /// </summary>
        private Rect GetDigitalZoomPresetPosition() {
            Rect viewWindowPosition;
            if (!CurrentVideoContent.IsDigitalPtz) {
                viewWindowPosition = new Rect(m_content.ViewWindow.X / m_content.RenderingDimension.Width, m_content.ViewWindow.Y / m_content.RenderingDimension.Height, m_content.ViewWindow.Width / m_content.RenderingDimension.Width, m_content.ViewWindow.Height / m_content.RenderingDimension.Height);

                if (viewWindowPosition.Width == 0 && viewWindowPosition.Height == 0 && viewWindowPosition.X == 0 && viewWindowPosition.Y == 0) {
                    viewWindowPosition = new Rect(0f, 0f, 1f, 1f);
                }
            } else {
                if (m_content.DigitalPtzCoordinates != null) {
                    viewWindowPosition = new Rect(m_content.DigitalPtzCoordinates.Pan, m_content.DigitalPtzCoordinates.Tilt, m_content.DigitalPtzCoordinates.Zoom, 0.0);
                } else {
                    viewWindowPosition = new Rect(0f, 0f, 1f, 1f);
                }
            }
            return viewWindowPosition;
        }

        /// <summary>
        /// Walks the sequences in list order and returns the first start later than time. For
        /// example, with starts 10:00 and 10:10 and a time of 10:07, it returns 10:10. It returns
        /// DateTime.MinValue when there is no match, no content or no list.
        /// </summary>
        private DateTime GetNextSequenceStart(DateTime time) {
            if (m_content != null && m_content.PlaybackSequenceList != null) {
                foreach (var sequenceTime in m_content.PlaybackSequenceList) {
                    if (sequenceTime.StartTime > time) {
                        return sequenceTime.StartTime;
                    }
                }
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Walks the sequences from the end and returns the first end earlier than time. For
        /// example, with ends 10:05 and 10:20 and a time of 10:15, it returns 10:05. It returns
        /// DateTime.MinValue when there is no match.
        /// </summary>
        private DateTime GetPreviousSequenceEnd(DateTime time) {
            if (m_content != null && m_content.PlaybackSequenceList != null) {
                for (var i = m_content.PlaybackSequenceList.Count - 1; i >= 0; i--) {
                    if (m_content.PlaybackSequenceList[i].EndTime < time) {
                        return m_content.PlaybackSequenceList[i].EndTime;
                    }
                }
            }
            return DateTime.MinValue;
        }


        /// <summary>
        /// Same conversion as GetDigitalZoomPresetPosition but without the full-frame fallback for
        /// an all-zero window. Null content gives an empty rect. Callers use it to find which
        /// preset matches the current view.
        /// </summary>
        private Rect GetRelativeViewWindow() {
            if (m_content == null) {
                return new Rect(0, 0, 0, 0);
            }
            Rect relativeViewWindow;
            if (!m_content.IsDigitalPtz) {
                relativeViewWindow = new Rect(m_content.ViewWindow.X / m_content.RenderingDimension.Width, m_content.ViewWindow.Y / m_content.RenderingDimension.Height, m_content.ViewWindow.Width / m_content.RenderingDimension.Width, m_content.ViewWindow.Height / m_content.RenderingDimension.Height);
            } else {
                if (m_content.DigitalPtzCoordinates != null) {
                    relativeViewWindow = new Rect(m_content.DigitalPtzCoordinates.Pan, m_content.DigitalPtzCoordinates.Tilt, m_content.DigitalPtzCoordinates.Zoom, 0.0);
                } else {
                    relativeViewWindow = new Rect(0f, 0f, 1f, 1f);
                }
            }
            return relativeViewWindow;
        }

        private bool IsInPlaybackSequence(DateTime time) {
            // A time counts as inside a sequence when the content reports video at that time.
            return (m_content != null && m_content.HasVideo(time));
        }


        /// <summary>
        /// Adds a Camera category with the camera image to the tile menu and places six camera
        /// commands in it. Nothing is added if there is no Tile menu.
        /// </summary>
        private void RegisterCommands() {
            ICommandMenu tileMenu = Workspace.CommandManager.Menus["Tile"];
            if (tileMenu != null) {
                tileMenu.AddCommandCategory("Camera", 5, ImageProvider.GetImageSource(Images.SmallImage.Camera));
                tileMenu.AddCommand("Camera", WorkspaceCommands.AddBookmark);
                tileMenu.AddCommand("Camera", WorkspaceCommands.SaveSnapshot);
                tileMenu.AddCommand("Camera", WorkspaceCommands.PrintSnapshot);
                tileMenu.AddCommand("Camera", WorkspaceCommands.ToggleTalk);
                tileMenu.AddCommand("Camera", WorkspaceCommands.ToggleListen);
                tileMenu.AddCommand("Camera", WorkspaceCommands.ExportVideo);
            }
        }

        /// <summary>
        /// Re-evaluates the commands whose availability depends on the current tile data. It is
        /// skipped without a workspace or data.
        /// </summary>
        private void InvalidateCommands() {
            if (Workspace != null && CurrentData != null) {
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.SaveSnapshot, CurrentData);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ToggleListen, CurrentData);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ToggleTalk, CurrentData);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ToggleDigitalZoom, CurrentData);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ConvertVideo, CurrentData);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ExportVideo, CurrentData);
            }
        }

        /// <summary>
        /// Reuses one popup. Each call re-initializes it, anchors it to the stream info button and
        /// rebinds it to the current content before opening.
        /// </summary>
        private void OpenVideoInformationPopUp() {
            if (m_streamInfoPopup == null) {
                m_streamInfoPopup = new StreamInfoPopup();
            }
            m_streamInfoPopup.Initialize(Workspace);
            m_streamInfoPopup.PlacementTarget = m_btnStreamInfo;
            m_streamInfoPopup.VideoContent = m_content;
            m_streamInfoPopup.IsOpen = true;
        }

        /// <summary>
        /// Moves selection ends that fall in gaps onto recorded video before looping. For example,
        /// with sequences 10:00–10:05 and 10:10–10:20 and a selection of 10:07–10:15, the start
        /// moves to 10:10 and the end stays. A candidate outside BeginTime..EndTime, including a
        /// MinValue no-match result unless BeginTime is itself MinValue, leaves that end unchanged.
        /// </summary>
        private void SetLooping(DateTime start, DateTime end) {
            var content = m_content as VideoContent;
            if (content == null) return;
            if (!IsInPlaybackSequence(start)) {
                var time = GetNextSequenceStart(start);
                if ((time >= content.BeginTime) && (time <= content.EndTime)) {
                    content.SelectionStart = time;
                }
            }
            if (!IsInPlaybackSequence(end)) {
                var time = GetPreviousSequenceEnd(end);
                if ((time >= content.BeginTime) && (time <= content.EndTime)) {
                    content.SelectionEnd = time;
                }
            }

            content.SetLooping(content.SelectionStart, content.SelectionEnd);
        }

        /// <summary>
        /// Sorting reorders the collection, so the selected item is read before and assigned back
        /// after. The same preset object stays selected.
        /// </summary>
        private void SortDigitalZoomPresets() {
            var currentSelectedDigitalZoomPreset = SelectedDigitalZoomPreset;
            m_digitalZoomPresets.Sort(x => x.Name, ListSortDirection.Ascending);
            SelectedDigitalZoomPreset = currentSelectedDigitalZoomPreset;
        }


        /// <summary>
        /// Starts the timer, with its given parameters. If the timer already exists, it is restarted; otherwise a new one is created.
        /// </summary>
        /// <param name="timer">Timer to start or restart.</param>
        /// <param name="timespan">Timespan of timer.</param>
        /// <param name="handler">Method to execute when timer is triggered.</param>
        /// <returns>Timer restarted or newly created.</returns>
        private DispatcherTimer StartTimer(DispatcherTimer timer, TimeSpan timespan, EventHandler handler) {
            if (timer == null) {
                // The constructor that takes a handler starts the timer immediately. For an
                // existing timer the interval passed in is not applied; Start reuses the timer's
                // own interval.
                timer = new DispatcherTimer(timespan, DispatcherPriority.Normal, handler, Dispatcher);
            } else {
                timer.Start();
            }
            return timer;
        }

        /// <summary>
        /// Stops the timer passed in parameter if it's still counting.
        /// </summary>
        /// <param name="timer">Timer to stop.</param>
        private void StopTimer(DispatcherTimer timer) {
            if (timer != null && timer.IsEnabled) {
                timer.Stop();
            }
        }

        /// <summary>
        /// Must subscribe to exactly the events UnsubscribeContent removes, or handlers would
        /// outlive a content switch.
        /// </summary>
        private void SubscribeContent(IVideoContent content) {
            if (content != null) {
                content.StateChanged += OnVideoContentStateChanged;
                content.VideoModeChanged += OnVideoContentVideoModeChanged;
                content.PlaybackSpeedChanged += OnVideoContentPlaybackSpeedChanged;
                content.RunningStateChanged += OnVideoContentRunningStateChanged;
                content.ShowVideoInformationChanged += OnVideoContentShowVideoInformationChanged;
                content.LensDiscovered += OnLensDiscovered;
                content.ViewVindowRestored += OnViewWindowRestored;
            }
        }

        /// <summary>
        /// First issues an entity query for ArchiverExtension entities, then listens for entity
        /// changes and removals. Those events drive the auxiliary recording menu and the camera
        /// name refresh.
        /// </summary>
        private void SubscribeProxy() {
            if (Proxy != null) {
                var query = new EntityTypeQuery();
                query.QueryTypeData.Add(new EntityTypeQueryData(EntityType.ArchiverExtension));
                Proxy.EntityManager.EntityQuery(query);
                Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
                Proxy.EntityManager.EntityRemoved += OnEntityRemoved;
            }
        }

        private void SubscribeTimeZoneService() {
            if (m_serviceTimeZone != null) {
                m_serviceTimeZone.Modified += OnServiceTimeZoneModified;
            }
        }

        private void UnsubscribeContent(IVideoContent content) {
            if (content != null) {
                content.StateChanged -= OnVideoContentStateChanged;
                content.VideoModeChanged -= OnVideoContentVideoModeChanged;
                content.PlaybackSpeedChanged -= OnVideoContentPlaybackSpeedChanged;
                content.RunningStateChanged -= OnVideoContentRunningStateChanged;
                content.ShowVideoInformationChanged -= OnVideoContentShowVideoInformationChanged;
                content.LensDiscovered -= OnLensDiscovered;
                content.ViewVindowRestored -= OnViewWindowRestored;
            }
            // Stopping the frame-by-frame timer here ends any step repeat tied to the content
            // being detached.
            StopTimer(m_timerFrameByFrame);
        }

        private void UnsubscribeProxy() {
            if (Proxy != null) {
                Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
                Proxy.EntityManager.EntityRemoved -= OnEntityRemoved;
            }
        }
        private void UnsubscribeTimeZoneService() {
            if (m_serviceTimeZone != null) {
                m_serviceTimeZone.Modified -= OnServiceTimeZoneModified;
            }
        }

        private void UpdateControls() {
            UpdateSlowMotionButton();
        }

        /// <summary>
        /// Recomputes the playback state from the workspace and content, then syncs the slow motion
        /// toggle.
        /// </summary>
        private void UpdateControlState() {
            CurrentState = PlaybackControlHelper.RetrievePlaybackState(Workspace, m_content);
            UpdateControls();
        }

        /// <summary>
        /// Rebuilds the preset list when the user has the DigitalZoom privilege on a non-PTZ camera
        /// whose current viewing mode allows digital PTZ. The mode allows it when the lens
        /// properties can move and zoom, when the lens configuration is not fixed zoom, or when
        /// there is no configuration at all. SupportDigitalZoomPresets is false whenever any check
        /// fails, and the local list is left as it was in that case.
        /// </summary>
        private void UpdateDigitalZoomPresets() {
            // Held true for the whole rebuild so matching selections below do not execute a zoom.
            m_isUpdatingPresets = true;
            bool isDigitalPtz = false;
            if ((m_content != null) && (Workspace.Privileges.HasPrivilege(m_content.Camera, Privilege.DigitalZoom))) {
                m_boCamera = Proxy.EntityManager.GetEntity<IBOCamera>(m_content.Camera);

                if (m_boCamera != null && !m_boCamera.IsPtz) {
                    ILensProperties lensProperties = VideoDewarperManager.Instance.GetLensProperties(m_boCamera.Lens);

                    if (lensProperties != null && lensProperties.UseDigitalPtzView) {
                        isDigitalPtz = lensProperties.CanMove(m_content.ViewingMode) && lensProperties.CanZoom(m_content.ViewingMode);
                    } else {
                        if (m_boCamera.Lens != null && m_boCamera.Lens.Configuration != null) {
                            isDigitalPtz = !((LensConfiguration)m_boCamera.Lens.Configuration).IsFixedZoom(m_content.ViewingMode);
                        } else {
                            isDigitalPtz = true;
                        }
                    }
                    if (isDigitalPtz) {
                        var digitalZoomPresets = m_boCamera.DigitalZoomPresets;
                        if (digitalZoomPresets != null) {
                            // The list is only cleared once the camera returns a non-null preset
                            // list. Entries that are not DigitalZoomPreset instances are skipped.
                            m_digitalZoomPresets.Clear();
                            var relativeViewWindow = GetRelativeViewWindow();
                            foreach (var currentDigitalZoomPreset in digitalZoomPresets) {
                                var digitalZoomPreset = currentDigitalZoomPreset as DigitalZoomPreset;
                                if (digitalZoomPreset != null) {
                                    var newDigitalZoomPreset = new DigitalZoomPresetItem(digitalZoomPreset);
                                    m_digitalZoomPresets.Add(newDigitalZoomPreset);
                                    // The list is sorted after each add. The current selection
                                    // survives through SortDigitalZoomPresets.
                                    SortDigitalZoomPresets();

                                    // The preset matching the current view on all four components
                                    // within Difference is selected. If several match, the last
                                    // one in the camera's list wins.
                                    if ((Math.Abs(newDigitalZoomPreset.RelativeViewBox.X - relativeViewWindow.X) <= Difference) &&
                                    (Math.Abs(newDigitalZoomPreset.RelativeViewBox.Y - relativeViewWindow.Y) <= Difference) &&
                                    (Math.Abs(newDigitalZoomPreset.RelativeViewBox.Height - relativeViewWindow.Height) <= Difference) &&
                                    (Math.Abs(newDigitalZoomPreset.RelativeViewBox.Width - relativeViewWindow.Width) <= Difference)) {
                                        SelectedDigitalZoomPreset = newDigitalZoomPreset;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            SupportDigitalZoomPresets = isDigitalPtz;
            m_isUpdatingPresets = false;
        }

        /// <summary>
        /// Builds the union of the lens properties' viewing modes and the lens configuration's
        /// supported modes. The properties' modes come first, and duplicates from the configuration
        /// are skipped.
        /// </summary>
        private void UpdateViewingModes() {
            m_viewingModes.Clear();

            ILensConfiguration lensConf = GetLensConfig();

            ILensProperties lensProperty = VideoDewarperManager.Instance.GetLensProperties(lensConf);

            if (lensProperty != null) {
                foreach (ViewingMode viewingMode in lensProperty.ViewingModes) {
                    m_viewingModes.Add(viewingMode);
                }
            }
            if (lensConf != null) {
                foreach (ViewingMode viewingMode in lensConf.GetSupportedViewingModes()) {
                    if (!m_viewingModes.Contains(viewingMode)) {
                        m_viewingModes.Add(viewingMode);
                    }
                }
            }
        }

        /// <summary>
        /// Applies only with a concrete LensConfiguration. The mode is read from the clicked item's
        /// Header, and the presets are then re-evaluated because digital PTZ support depends on the
        /// viewing mode.
        /// </summary>
        void OnViewingModeSelected(object sender, RoutedEventArgs e) {
            if (GetLensConfig() is LensConfiguration) {
                ViewingMode viewingMode = (ViewingMode)((MenuItem)sender).Header;
                m_content.ViewingMode = viewingMode;
                UpdateDigitalZoomPresets();
            }
        }

        /// <summary>
        /// Refreshes m_boCamera from the entity manager when content exists. The camera's lens
        /// configuration is preferred. The content's own VideoLens configuration is used only when
        /// no camera entity was found. Otherwise it returns null.
        /// </summary>
        ILensConfiguration GetLensConfig() {
            if (m_content != null) {
                m_boCamera = Proxy.EntityManager.GetEntity<IBOCamera>(m_content.Camera);
            }
            if (m_boCamera != null && m_boCamera.Lens != null && m_boCamera.Lens.Configuration != null) {
                return m_boCamera.Lens.Configuration;
            } else if (m_boCamera == null && m_content != null && m_content.VideoLens != null && m_content.VideoLens.Configuration != null) {
                return m_content.VideoLens.Configuration;
            } else {
                return null;
            }
        }


        /// <summary>
        /// After the content restores its view window, selects the preset whose box matches it
        /// within Difference, or clears the selection. A new selection goes through the change
        /// callback, which may execute DigitalZoomToRegion for that region.
        /// </summary>
        private void OnViewWindowRestored(object sender, ViewWindowRestoredEventArgs e) {
            if (m_content == null) {
                return;
            }
            var relativeViewWindow = GetRelativeViewWindow();
            foreach (var digitalZoomPreset in DigitalZoomPresets) {
                if ((Math.Abs(digitalZoomPreset.RelativeViewBox.X - relativeViewWindow.X) <= Difference) &&
                    (Math.Abs(digitalZoomPreset.RelativeViewBox.Y - relativeViewWindow.Y) <= Difference) &&
                    (Math.Abs(digitalZoomPreset.RelativeViewBox.Height - relativeViewWindow.Height) <= Difference) &&
                    (Math.Abs(digitalZoomPreset.RelativeViewBox.Width - relativeViewWindow.Width) <= Difference)) {
                    SelectedDigitalZoomPreset = digitalZoomPreset;
                    return;
                }
            }
            SelectedDigitalZoomPreset = null;
        }

        /// <summary>
        /// Only during playback with an open state, forces the time and date label bindings to
        /// re-read their source. The converters then recompute the displayed values with the
        /// current time zone.
        /// </summary>
        private void UpdateRelativeTime() {
            if (m_content != null && m_content.VideoMode == VideoMode.Playback && m_content.State != VideoState.None && m_content.State != VideoState.Closed) {
                BindingExpression binding = null;
                binding = BindingOperations.GetBindingExpression(m_labelTime, ContentControl.ContentProperty);
                if (binding != null) {
                    binding.UpdateTarget();
                }
                binding = BindingOperations.GetBindingExpression(m_labelDate, ContentControl.ContentProperty);
                if (binding != null) {
                    binding.UpdateTarget();
                }
            }
        }

        private void UpdateSlowMotionButton() {
            m_btnSlowMotion.IsChecked = IsSlowMotion;
        }

        /// <summary>
        /// Replaces the camera entity's preset list with fresh DigitalZoomPreset objects in local
        /// order. Callers then call UpdateDS to persist the change.
        /// </summary>
        private void SetDigitalZoomPresets(IBOCamera camera) {
            var digitalZoomPresets = new List<IDigitalZoomPreset>();
            foreach (var digitalZoomPreset in m_digitalZoomPresets) {
                digitalZoomPresets.Add(digitalZoomPreset.ToDigitalZoomPreset());
            }
            camera.DigitalZoomPresets = new List<IDigitalZoomPreset>(digitalZoomPresets);
        }

        /// <summary>
        /// Static so it can be applied to any tile's content. It sets the timeline range to the
        /// archive's span and notifies the range change. Looping is cancelled when the seek time
        /// lies outside the loop selection; for example, a loop of 10:00–10:05 with a seek to 10:30
        /// turns looping off. It then seeks.
        /// </summary>
        private static void GotoSpecificTime(IVideoContent videoContent, ArchiveData data, DateTime seekTime) {
            videoContent.BeginTime = data.StartTimeUtc;
            videoContent.EndTime = data.EndTimeUtc;
            videoContent.NotifyTimelineRangeChanged();
            if (videoContent.IsLooping) {
                if (seekTime < videoContent.SelectionStart || seekTime > videoContent.SelectionEnd) {
                    videoContent.IsLooping = false;
                }
            }
            videoContent.Seek(seekTime);
        }

        /// <summary>
        /// Clears the auxiliary recording menu and lets the content fill it; the returned menu item
        /// replaces the field. It then hooks the click handler on each new item. Nothing happens
        /// unless the content is a VideoContent.
        /// </summary>
        private void BuildAuxiliaryRecordingMenuItems() {
            var content = m_content as VideoContent;
            if (content != null) {
                m_miAuxiliaryRecording.Items.Clear();
                m_miAuxiliaryRecording = content.BuildAuxiliaryRecordingMenuItemsFromContent(m_miAuxiliaryRecording);
                foreach (TileVideoViewer.AuxiliaryRecordingMenuItem item in m_miAuxiliaryRecording.Items) {
                    item.Click += OnMenuItemAuxiliaryRecordingClick;
                }
            }
        }

        #region public class DigitalZoomPresetItem

        /// <summary>
        /// Bindable wrapper around a digital zoom preset, holding a name and a frame-relative view
        /// box as dependency properties. It converts to and from the DigitalZoomPreset type stored
        /// on the camera entity.
        /// </summary>
        public sealed class DigitalZoomPresetItem : DependencyObject {
            public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(DigitalZoomPresetItem));

            public static readonly DependencyProperty RelativeViewBoxProperty = DependencyProperty.Register("RelativeViewBox", typeof(Rect), typeof(DigitalZoomPresetItem));

            public string Name {
                get { return (string)GetValue(NameProperty); }
                set { SetValue(NameProperty, value); }
            }

            public Rect RelativeViewBox {
                get { return (Rect)GetValue(RelativeViewBoxProperty); }
                set { SetValue(RelativeViewBoxProperty, value); }
            }

            /// <summary>
            /// Copies the name and box from a stored preset. Later edits to this item do not change
            /// that preset.
            /// </summary>
            public DigitalZoomPresetItem(DigitalZoomPreset digitalZoomPreset) {
                Name = digitalZoomPreset.Name;
                RelativeViewBox = digitalZoomPreset.RelativeViewBox;
            }

            /// <summary>
            /// Used when capturing a new preset from the current view position.
            /// </summary>
            public DigitalZoomPresetItem(string name, Rect relativeViewBox) {
                Name = name;
                RelativeViewBox = relativeViewBox;
            }

            /// <summary>
            /// Returns a new DigitalZoomPreset on every call, so callers never share an instance
            /// with this item.
            /// </summary>
            public DigitalZoomPreset ToDigitalZoomPreset() {
                return new DigitalZoomPreset() {
                    Name = this.Name,
                    RelativeViewBox = this.RelativeViewBox
                };
            }
        }

        #endregion
    }
}
