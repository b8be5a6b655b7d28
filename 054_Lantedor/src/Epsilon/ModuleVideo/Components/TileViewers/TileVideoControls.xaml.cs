//==============================================================================
// Tile video control is the control added on top of the tile video viewer in the tile canvas producing the
// final result of the video + overlayed controls.  
//==============================================================================

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Monitors;
using Lantedor.Epsilon.Common.Interfaces.SharedComponents;
using Lantedor.Epsilon.ModuleVideo.Converters;
using Lantedor.Epsilon.ModuleVideo.Helpers;
using Lantedor.Epsilon.ModuleVideo.Video;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Timeline;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles;
using Lantedor.Synergis.Tiles.Helpers;
using Lantedor.Synergis.Tiles.Plugins;
using Lantedor.Platform.Common.Configuration;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.VideoSurveillance.Windows.Controls.Converters;
using Lantedor.VideoSurveillance.Module.Components.TileWidgets;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.VideoSurveillance.Interfaces.Services;
using EntityType = Lantedor.Synergis.Common.Enumerations.EntityType;
using VideoMode = Lantedor.Sentinel.Common.Config.Enumerations.VideoMode;
using Lantedor.Workspace.Options;
using Lantedor.Platform.Interfaces.Video;
using IDateTimeRange = Lantedor.VideoSurveillance.Windows.Data.IDateTimeRange;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    /// <summary>
    /// Interaction logic for TileVideoControls.xaml
    /// </summary>
    public partial class TileVideoControls : TilePluginBase, ITileViewerView
    {
        #region Constants

        /// <summary>
        /// Sequence refresh interval in seconds. It is also the grace period after the timeline end
        /// in OnTimerSequenceList.
        /// </summary>
        private const int SequenceRefreshRate = 5;
        /// <summary>
        /// Interval of the events refresh timer, in seconds.
        /// </summary>
        private const int EventsRefreshRate = 20;
        /// <summary>
        /// Interval of the live time-range timer, in milliseconds.
        /// </summary>
        private const int TimeRangeRefreshRate = 100;
        /// <summary>
        /// Interval of the relative-time text refresh, in seconds.
        /// </summary>
        private const int RelativeTimeRefreshRate = 3;
        /// <summary>
        /// Interval of the drag seek timer, in milliseconds.
        /// </summary>
        private const int DragSeekRefreshRate = 500;
        /// <summary>
        /// Thumbnail requests less than this many seconds after the previous one use RefreshData;
        /// later ones use ForceRefreshData.
        /// </summary>
        private const int ThumbnailRefreshDelay = 3;
        /// <summary>
        /// In live mode, without a forced refresh, thumbnails are requested only when more than
        /// this many seconds have passed.
        /// </summary>
        private const int ThumbnailRefreshRateLive = 10;
        /// <summary>
        /// Repeat interval of frame stepping while a button is held, in seconds.
        /// </summary>
        private const int FrameByFrameRefreshRate = 1;

        #endregion

        #region Instance members

        /// <summary>
        /// Fade storyboards taken from the control's resources. They are applied to the overlay
        /// border, the thumbnail grid and the timeline controls.
        /// </summary>
        private readonly Storyboard m_fadeInAnimation;
        private readonly Storyboard m_fadeOutAnimation;

        /// <summary>
        /// The tile's current data when it is an IVideoContent, otherwise null.
        /// OnCurrentDataChanged replaces it and moves the event subscriptions from the old content
        /// to the new one.
        /// </summary>
        private IVideoContent m_content;
        private ITimeZoneService m_serviceTimeZone;
        private IVideoService m_videoService;

        /// <summary>
        /// Set by the first Update that changes content. It guards the one-time timeline and
        /// thumbnail strip initialization and their event subscriptions.
        /// </summary>
        private bool m_bInitialized;
        /// <summary>
        /// While true, cursor changes made by this control do not trigger a seek in
        /// OnTimelineCurrentTimeChanged.
        /// </summary>
        private bool m_disableSeek;
        /// <summary>
        /// The throttled drag seek uses this timer, m_seekNeeded for a pending seek and
        /// m_datetimeSeek for the target time.
        /// </summary>
        private DispatcherTimer m_timerSeek;
        private bool m_seekNeeded;
        private DateTime m_datetimeSeek;

        /// <summary>
        /// Play state at the start of a cursor drag, used at drag completion to resume this content
        /// and any others a Ctrl+Shift drag paused.
        /// </summary>
        private bool m_wasPlayingBeforeDrag = false;
        private readonly HashSet<IVideoContent> m_playingBeforeDragContents = new HashSet<IVideoContent>();
        
        /// <summary>
        /// Whether the time text is shown as relative. The constructor sets it to true.
        /// </summary>
        private bool m_isRelativeTime;
        private DispatcherTimer m_timerRelativeTime;

        /// <summary>
        /// These three timers are started together by StartRefreshTimers and stopped together by
        /// StopRefreshTimers.
        /// </summary>
        private DispatcherTimer m_timerSequenceList;
        private DispatcherTimer m_timerEvents;
        private DispatcherTimer m_timerTimeRange;

        private DispatcherTimer m_timerFrameByFrame;
        /// <summary>
        /// Local time of the last thumbnail request. The MinValue start makes the first elapsed
        /// time huge, so the first request uses ForceRefreshData.
        /// </summary>
        private DateTime m_lastThumbnailRequest = DateTime.MinValue;

        /// <summary>
        /// False while Update reconfigures the timeline, so selection events raised during setup do
        /// not apply looping. It becomes true only after the range and selection of a content with
        /// a source are in place.
        /// </summary>
        private bool m_enableLoopingUpdate;

        /// <summary>
        /// Monitor-wide synchronizer found through DataContext. It stays null until a monitor
        /// context is available.
        /// </summary>
        private VideoSynchronizer m_videoSynchronizer;
        /// <summary>
        /// Which frame-step command the repeat timer sends: true for the all-tiles variant.
        /// </summary>
        private bool m_isSynchronizedFramByFrameCommand;
        /// <summary>
        /// Set while a range change made on the timeline waits for the content to report it back.
        /// </summary>
        private bool m_isSettingTimelineRange;

        /// <summary>
        /// Buffered video ranges returned by the content's video cache. SetLooping consults them
        /// together with the sequence list.
        /// </summary>
        private List<IDateTimeRange> m_videoCache;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets/Sets if the current view is auto seeking.
        /// </summary>
        public bool AutoSeek
        {
            get { return (bool)GetValue(AutoSeekProperty); }
            set { SetValue(AutoSeekProperty, value); }
        }


        /// <summary>
        /// Gets the widget content info tooltip if available, null otherwise.
        /// </summary>
        public IContentInfoViewer ContentInfoViewer
        {
            get
            {
                // This control provides no content info viewer.
                return null;
            }
        }

        /// <summary>
        /// Gets the widget specific context menu items.
        /// </summary>
        public IList<Control> ContextMenuItems
        {
            get
            {
                // This control adds no context menu items of its own.
                return null;
            }
        }

        /// <summary>
        /// Gets/Sets current state.
        /// </summary>
        public ControlStates CurrentState
        {
            get { return (ControlStates)GetValue(CurrentStateProperty); }
            set { SetValue(CurrentStateProperty, value); }
        }

        /// <summary>
        /// Gets/Sets if the mouse is over the tile containing this widget.
        /// </summary>
        public bool IsMouseOverTile
        {
            get
            {
                return (bool)GetValue(IsMouseOverTileProperty);
            }
            set
            {
                SetValue(IsMouseOverTileProperty, value);
            }
        }

		/// <summary>
		/// Gets/Sets if the sequences browser portion is opened.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1902:AvoidFileNameMismatchWithTypeName", Justification = "Because it's a partial class.")]
        public bool IsSequenceOpened
        {
            get { return (bool)GetValue(IsSequenceOpenedProperty); }
            set { SetValue(IsSequenceOpenedProperty, value); }
        }

        /// <summary>
        /// Indicates if the video content is playing in slow motion.
        /// </summary>
        private bool IsSlowMotion
        {
            get
            {
                // Each speed property below returns false when there is no content, and otherwise
                // asks the content's PlaybackSpeed.
                return m_content != null && m_content.PlaybackSpeed.IsSlowMotion();
            }
        }

        /// <summary>
        /// Indicates if the video content is playing in forward slow motion.
        /// </summary>
        private bool IsForwardSlowMotion
        {
            get
            {
                return m_content != null && m_content.PlaybackSpeed.IsForwardSlowMotion();
            }
        }

        /// <summary>
        /// Indicates if the video content is playing in reverse slow motion.
        /// </summary>
        private bool IsReverseSlowMotion
        {
            get
            {
                return m_content != null && m_content.PlaybackSpeed.IsReverseSlowMotion();
            }
        }

        /// <summary>
        /// Indicates if the video content is playing fast forward.
        /// </summary>
        private bool IsFastForward
        {
            get
            {
                return m_content != null && m_content.PlaybackSpeed.IsFastForward();
            }
        }

        /// <summary>
        /// Indicates if the video content is playing fast reverse.
        /// </summary>
        private bool IsFastReverse
        {
            get
            {
                return m_content != null && m_content.PlaybackSpeed.IsFastReverse();
            }
        }

        /// <summary>
        /// Indicates if the video content is playing rewind.
        /// </summary>
        private bool IsRewind
        {
            get
            {
                // Rewind is read from the content's IsRewind flag rather than from the speed.
                // UpdateTimeline uses it to pick the auto-scroll direction.
                return m_content != null && m_content.IsRewind;
            }
        }

        /// <summary>
        /// Indicates if the video content is playing forward.
        /// </summary>
        private bool IsForward
        {
            get
            {
                return m_content != null && m_content.PlaybackSpeed.IsForward();
            }
        }

        /// <summary>
        /// Indicates if the video content is playing key frame only.
        /// </summary>
        private bool IsKeyFrameOnly
        {
            get
            {
                return m_content != null && m_content.PlaybackSpeed.IsKeyFrameOnly();
            }
        }

        /// <summary>
        /// Indicates if the video content is playing in normal mode.
        /// </summary>
        private bool IsPlayingNormally
        {
            get
            {
                return m_content != null && m_content.PlaybackSpeed.IsPlayingNormally();
            }
        }

        /// <summary>
        /// Controls whether the video control is enabled or not
        /// </summary>
        public bool IsVideoControlEnabled
        {
            get { return (bool)GetValue(IsVideoControlEnabledProperty); }
            set { SetValue(IsVideoControlEnabledProperty, value); }
        }


        /// <summary>
        /// Gets or sets whether the video control is visible or if it's hidden.
        /// </summary>
        public bool DisplayAutoHideControls
        {
            get { return (bool)GetValue(DisplayAutoHideControlsProperty); }
            set { SetValue(DisplayAutoHideControlsProperty, value); }
        }


        /// <summary>
        /// Gets or sets when the live playback timeline should be visible.
        /// </summary>
        public AutoHideMode DisplayLiveTimeline
        {
            get { return (AutoHideMode)GetValue(DisplayLiveTimelineProperty); }
            set { SetValue(DisplayLiveTimelineProperty, value); }
        }


        /// <summary>
        /// Gets or sets when the playback timeline should be visible.
        /// </summary>
        public AutoHideMode DisplayPlaybackTimeline
        {
            get { return (AutoHideMode)GetValue(DisplayPlaybackTimelineProperty); }
            set { SetValue(DisplayPlaybackTimelineProperty, value); }
        }

        /// <summary>
        /// Returns or sets if the user can scroll the timeline by dragging it with the mouse.
        /// </summary>
        public bool CanScroll
        {
            get { return (bool)GetValue(CanScrollProperty); }
            set { SetValue(CanScrollProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value to control whether the time display is absolute or relative.
        /// </summary>
        public bool IsAbsoluteTime
        {
            get { return (bool)GetValue(IsAbsoluteTimeProperty); }
            set { SetValue(IsAbsoluteTimeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value to control whether tiles overlay buttons are displayed or not.
        /// </summary>
        public bool DisplayTilesOverlayButtons
        {
            get { return (bool)GetValue(DisplayTilesOverlayButtonsProperty); }
            set { SetValue(DisplayTilesOverlayButtonsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value to control whether live button should be enabled or not.
        /// </summary>
        public bool IsLiveSupported
        {
            get { return (bool)GetValue(IsLiveSupportedProperty); }
            set { SetValue(IsLiveSupportedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value to control whether to display the quick seek buttons
        /// </summary>
        public bool ShowQuickSeek
        {
            get { return (bool)GetValue(ShowQuickSeekProperty); }
            set { SetValue(ShowQuickSeekProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value to control whether to dispay the Presets
        /// </summary>
        public bool ShowPresetsInTile
        {
            get { return (bool)GetValue(ShowPresetsInTileProperty); }
            set { SetValue(ShowPresetsInTileProperty, value); }
        }


        /// <summary>
        /// Gets the overlay alignment. Inherited from ITileViewerView.
        /// </summary>
        public TileViewPlacement Placement => TileViewPlacement.Center;

        /// <summary>
        /// Gets or sets the visibility of the view. Inherited from ITileViewerView.
        /// </summary>
        Visibility ITileViewerView.Visibility
        {
            // The interface property forwards to the element's own Visibility.
            get { return base.Visibility; }
            set { base.Visibility = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TileVideoControls"/> class.
        /// </summary>
        public TileVideoControls()
        {
            // Resources are only available after InitializeComponent, so the storyboards are read
            // afterwards.
            InitializeComponent();

            m_fadeInAnimation = Resources["FadeInAnimation"] as Storyboard;
            m_fadeOutAnimation = Resources["FadeOutAnimation"] as Storyboard;

            // Relative time is the initial display. m_content is still null, so the converter has
            // no camera or file yet; Update builds a new one when content with a source arrives.
            SetRelativePlaybackTime(true);

            // With no content, UpdateState still sets CurrentState from the helper, and
            // ApplyDisplayMode returns immediately.
            UpdateState();
            ApplyDisplayMode();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Initializes the plugin with the workspace.
        /// </summary>
        public override void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            base.Initialize(workspace);

            // The time zone service is optional. When it is present, its changes refresh the
            // relative time text.
            m_serviceTimeZone = Workspace.Services.Get<ITimeZoneService>();
            if (m_serviceTimeZone != null)
            {
                m_serviceTimeZone.Modified += OnTimeZoneServiceModified;
            }

            m_videoService = Workspace.Services.Get<IVideoService>();
            if (m_videoService != null)
            {
                // AutoSeek is two-way bound to the video service's AutoSeek, so a change in either
                // place updates the other.
                SetBinding(AutoSeekProperty, new Binding
                {
                    Source = m_videoService,
                    Path = new PropertyPath("AutoSeek"),
                    Mode = BindingMode.TwoWay
                });
            }

            // The display options come from the workspace's Visuals option set, through bindings
            // whose source is this control.
            SetBinding(DisplayLiveTimelineProperty, new Binding("Workspace.Options[Visuals].DisplayLiveTimeline") { Source = this });
            SetBinding(DisplayPlaybackTimelineProperty, new Binding("Workspace.Options[Visuals].DisplayPlaybackTimeline") { Source = this });
            SetBinding(DisplayTilesOverlayButtonsProperty, new Binding("Workspace.Options[Visuals].DisplayTilesOverlayButtons") { Source = this });

            // Each of the eight preset buttons sends PtzGoToPreset.
            m_btnPreset0.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            m_btnPreset1.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            m_btnPreset2.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            m_btnPreset3.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            m_btnPreset4.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            m_btnPreset5.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            m_btnPreset6.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);
            m_btnPreset7.Initialize(workspace, WorkspaceCommands.PtzGoToPreset);

            m_miAuxiliaryRecording.Initialize(Workspace, WorkspaceCommands.RecordingAuxiliary);

            // Starts listening for auxiliary recording profile changes on the proxy.
            SubscribeProxy();
        }

        /// <summary>
        /// Updates the plugin with a new tile context.
        /// </summary>
        public override void Update(ITilePluginContext context)
        {
            // Captured before base.Update, which may change CurrentData and, through
            // OnCurrentDataChanged, m_content.
            IVideoContent previousContent = m_content;

            // Timeline updates caused by the base update are batched in one BeginInit/EndInit
            // pair.
            m_timeline.BeginInit();
            base.Update(context);
            m_timeline.EndInit();

            // When the content is the same object, nothing more is done, so a context update with
            // the same data keeps the timeline's state.
            if (previousContent == m_content)
                return;

            // Looping updates stay off while the timeline is reconfigured below. They are turned
            // back on only when the new content has a source.
            m_enableLoopingUpdate = false;

            // Each option is read only when the Diagnostic option set exists, and its value is
            // cast directly to bool.
            ShowQuickSeek = Workspace.Options["Diagnostic"] != null && (bool)((IDependencyPropertyContainer)Workspace.Options["Diagnostic"])["QuickVideoSeek"];
            ShowPresetsInTile = Workspace.Options["Diagnostic"] != null && (bool)((IDependencyPropertyContainer)Workspace.Options["Diagnostic"])["ShowPresetsInTile"];

            UpdateState();
            ApplyDisplayMode();
            RetrieveVideoSynchronizer();

            // The first content change initializes the timeline and thumbnail strip and subscribes
            // to their events. Dispose later removes these subscriptions.
            if (!m_bInitialized)
            {
                m_bInitialized = true;

                m_timeline.Initialize(Workspace);
                m_timeline.TimeRangeChanged += OnTimelineTimeRangeChanged;
                m_timeline.CursorDragStarted += OnTimelineCursorDragStarted;
                m_timeline.CursorDragCompleted += OnTimelineCursorDragCompleted;
                m_timeline.CurrentTimeManuallyChanged += OnTimelineCurrentTimeManuallyChanged;

                m_thumbnailStrip.Initialize(Proxy);
                m_thumbnailStrip.ThumbnailClicked += OnThumbnailStrip_ThumbnailClicked;
            }

            bool hasSource = false;
            Guid entityGuid = Guid.Empty;

            // hasSource becomes true when the content has a cash register guid, a video file or a
            // camera guid. entityGuid ends up as the camera guid.
            if (m_content != null)
            {
                Guid cashRegisterGuid = m_content.GetValueOrDefault<Guid>("CashRegisterGuid");
                hasSource |= cashRegisterGuid != Guid.Empty;
            }

            Guid cameraGuid = Guid.Empty;
            IArchiveSource playbackSource = null;
            IVideoFile videoFile = null;
            Guid collection = Guid.Empty;

            if (m_content != null)
            {
                var videoFileContent = m_content as IVideoFileContent;
                if (videoFileContent != null)
                {
                    videoFile = videoFileContent.VideoFile;
                    collection = videoFileContent.Collection;
                    hasSource |= videoFile != null;
                }

                cameraGuid = m_content.GetValueOrDefault<Guid>("CameraGuid");
                playbackSource = m_content.PlaybackSource;
                entityGuid = cameraGuid;
                hasSource |= cameraGuid != Guid.Empty;
            }

            // The timeline is reset before any new range, selection or sequences are applied to
            // it.
            m_timeline.Reset();

            if (hasSource)
            {
                // The date converters stored in resources are updated in place for the new
                // content. Video files set the file and collection with an empty entity guid;
                // cameras set the entity guid and clear the file.
                var dateTimeConverter = Resources["VideoFileDateTimeToStringConverter"] as VideoFileDateTimeToStringConverter;
                var todayConverter = Resources["IsDateTimeTodayToNotVisibilityConverter"] as IsDateTimeTodayToNotVisibilityConverter;
                if (dateTimeConverter != null && todayConverter != null)
                {
                    dateTimeConverter.TimeZoneService = m_serviceTimeZone;
                    todayConverter.TimeZoneService = m_serviceTimeZone;

                    if (videoFile != null)
                    {
                        dateTimeConverter.EntityGuid = Guid.Empty;
                        dateTimeConverter.VideoFile = videoFile;
                        dateTimeConverter.Collection = collection;
                        todayConverter.EntityGuid = Guid.Empty;
                        todayConverter.VideoFile = videoFile;
                        todayConverter.Collection = collection;
                        // A video file's timeline takes the file's time zone for its collection.
                        m_timeline.TimeZone = videoFile.GetTimeZone(collection);
                    }
                    else
                    {
                        dateTimeConverter.EntityGuid = entityGuid;
                        dateTimeConverter.VideoFile = null;
                        dateTimeConverter.Collection = Guid.Empty;
                        todayConverter.EntityGuid = entityGuid;
                        todayConverter.VideoFile = null;
                        todayConverter.Collection = Guid.Empty;
                    }
                }

                // Re-applying the current mode rebuilds the time text binding for the new
                // content's camera or file.
                SetRelativePlaybackTime(m_isRelativeTime);

                DateTime beginTime, endTime, currentTime;
                GetPlaybackRange(out beginTime, out endTime, out currentTime);

                DateTime selectionStart, selectionEnd;
                GetSelectionRange(out selectionStart, out selectionEnd);

                m_timeline.BeginInit();
                // m_disableSeek keeps the cursor assignment below from seeking the content.
                m_disableSeek = true;
                m_timeline.ContentGroup = context.ContentGroup;
                m_timeline.BeginTime = beginTime;
                m_timeline.EndTime = endTime;
                // The cursor is placed and snapped only when the current time lies inside the
                // range. Otherwise the timeline keeps the cursor it had after the reset.
                if (currentTime >= beginTime && currentTime <= endTime)
                {
                    m_timeline.CurrentTime = currentTime;
                    m_timeline.IsSnapToCursor = true;
                }
                m_timeline.SelectionStart = selectionStart;
                m_timeline.SelectionEnd = selectionEnd;
                m_disableSeek = false;
                m_timeline.EndInit();
                m_timeline.UpdateSelection();

                // Looping updates are enabled only after the selection is set, and then the
                // timeline query is launched.
                m_enableLoopingUpdate = true;
                m_timeline.LaunchQuery();

                // The thumbnail strip is pointed at the same camera, source and range as the
                // timeline.
                m_thumbnailStrip.CameraGuid = cameraGuid;
                m_thumbnailStrip.PlaybackSource = playbackSource;
                m_thumbnailStrip.BeginTime = m_timeline.BeginTime;
                m_thumbnailStrip.EndTime = m_timeline.EndTime;

                if (m_content != null)
                {
                    // Restores the thumbnail toggle stored on the content.
                    m_buttonThumbnailBar.IsChecked = m_content.IsThumbnailActivated;
                }

                if (m_buttonThumbnailBar.IsChecked == true)
                {
                    RefreshThumbnails(true);
                }

                // Thumbnails stay enabled only for native cameras the user may play back.
                // Otherwise the toggle is disabled and unchecked, even after the refresh above.
                IBOCamera camera = Proxy.EntityManager.GetEntity<IBOCamera>(cameraGuid);
                if (camera != null && Workspace.Privileges.HasPrivilege(cameraGuid, Privilege.AllowPlaybackVideo))
                {
                    m_buttonThumbnailBar.IsEnabled = camera.IsNative;
                    if (!camera.IsNative)
                    {
                        m_buttonThumbnailBar.IsChecked = false;
                    }
                }
                else
                {
                    m_buttonThumbnailBar.IsEnabled = false;
                    m_buttonThumbnailBar.IsChecked = false;
                }

                // Go live is disabled for video files and for sequential playback. Otherwise it
                // follows the AllowVideo privilege.
                if (videoFile != null || (m_content != null && m_content.IsPartOfASequentialPlayback))
                {
                    m_buttonGoLive.IsEnabled = false;
                }
                else
                {
                    m_buttonGoLive.IsEnabled = Workspace.Privileges.HasPrivilege(Privilege.AllowVideo);
                }

                // IsLiveSupported is false when the camera is not found in the entity manager.
                IsLiveSupported = camera != null && camera.IsFeatureSupported(CameraFeatureCapabilties.Live);

                // Sequences the content already holds are applied at once, without waiting for the
                // next refresh.
                if (m_content != null && m_content.PlaybackSequenceList != null)
                {
                    m_timeline.AcceptSequences(cameraGuid, beginTime, endTime, m_content.PlaybackSequenceList);
                }

                // Refresh timers start only if the timeline controls are visible now. Otherwise
                // OnTimelineIsVisibleChanged starts them later.
                if (m_timelineControls.IsVisible)
                {
                    StartRefreshTimers();
                }
            }
            else
            {
                // Without a source, the strip is emptied and the refresh timers stop.
                m_thumbnailStrip.ClearData();
                m_thumbnailStrip.CameraGuid = Guid.Empty;
                StopRefreshTimers();
            }

            // Visibility is re-evaluated after every content change, whether or not the content
            // has a source.
            EvaluateVisibility();
        }

        /// <summary>
        /// Seeks to the next event of the timeline.
        /// </summary>
        public void SeekNextEvent()
        {
            m_timeline.GetNextEvent();
        }

        /// <summary>
        /// Seeks to the previous event of the timeline.
        /// </summary>
        public void SeekPreviousEvent()
        {
            m_timeline.GetPreviousEvent();
        }

        /// <summary>
        /// Shows the auxiliary recording context menu.
        /// </summary>
        public void ShowContextMenu()
        {
            // Passing null as the event arguments selects the command placement path in
            // RecButtonPreviewMouseRightButtonDown.
            RecButtonPreviewMouseRightButtonDown(m_recControl, null);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Seeks the given content, or moves its current time when auto seek is off.
        /// </summary>
        private void Seek(IPlaybackContent content, DateTime dt)
        {
            // Camera content needs the AllowPlaybackVideo privilege on its camera. Video files and
            // non-video playback content need no check, and a null content is skipped.
            bool canPlayback = true;
            if (content is IVideoContent && !(content is IVideoFileContent))
            {
                canPlayback = Workspace.Privileges.HasPrivilege(((IVideoContent)content).Camera, Privilege.AllowPlaybackVideo);
            }

            if (content != null && canPlayback)
            {
                // With AutoSeek on, the content seeks normally.
                if (AutoSeek)
                {
                    content.Seek(dt);
                }
                else
                {
                    // Without auto seek, video content is paused and only its current time is
                    // moved.
                    var videoContent = content as IVideoContent;
                    if (videoContent != null)
                    {
                        videoContent.Pause();
                    }
                    content.CurrentTime = dt;
                }
            }
        }

        private void SubscribeContent(IVideoContent content)
        {
            // Subscribes to every content event this control handles. UnsubscribeContent removes
            // the same set, so the two lists must be kept in step.
            if (content != null)
            {
                content.StateChanged += OnVideoContentStateChanged;
                content.VideoModeChanged += OnVideoContentVideoModeChanged;
                content.PlaybackSpeedChanged += OnVideoContentPlaybackSpeedChanged;
                content.PlaybackSequenceListReceived += OnVideoContentPlaybackSequenceListReceived;
                content.TimelineRangeChanged += OnVideoContentTimelineRangeChanged;
                content.SelectionChanged += OnVideoContentSelectionChanged;
                content.SeekNextEvent += OnVideoContentSeekNextEvent;
                content.SeekPreviousEvent += OnVideoContentSeekPreviousEvent;
                content.BlockCameraUpdated += OnVideoContentBlockCameraUpdated;
                content.OverlayDisplayModeChanged += OnVideoContentOverlayDisplayModeChanged;
                content.PlaybackSourceChanged += OnVideoContentPlaybackSourceChanged;
                content.PlaybackBufferReady += OnPlaybackBufferReady;
                content.VideoFileBookmarkAddedEvent += OnVideoFileBookmarkAddedEvent;
                content.AuxiliaryRecordingContextMenuRequested += OnAuxiliaryRecordingContextMenuRequested;
            }

            // The time-changed handler goes on m_content when it is set, otherwise on Data as
            // playback content, so non-video playback content also drives the cursor.
            IPlaybackContent playbackContent = m_content ?? Data as IPlaybackContent;
            if (playbackContent != null)
            {
                playbackContent.CurrentTimeChanged += OnVideoContentVideoTimeChanged;
            }
        }

        private void OnAuxiliaryRecordingContextMenuRequested(object sender, EventArgs e)
        {
            // A menu request from the content opens the auxiliary recording menu in command mode.
            ShowContextMenu();
        }

        private void OnPlaybackBufferReady(object sender, EventArgs e)
        {
            // Each time the content's playback buffer is ready, the video cache is requested
            // again.
            if (m_content != null)
            {
                // Content and camera are captured in locals, so the callback works with the
                // content that made the request even if m_content changes before it completes.
                IVideoContent content = m_content;
                Guid camera = content.Camera;
                content.BeginGetVideoCache(ar =>
                {
                    // The result is marshalled through the Dispatcher, so it is applied on the
                    // control's thread before the timeline is touched.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        m_videoCache = content.EndGetVideoCache(ar);
                        // The timeline may already have been disposed and set to null when the
                        // callback runs.
                        if (m_timeline != null && m_timeline.DataProvider != null)
                        {
                            m_timeline.DataProvider.AcceptVideoCache(camera, m_videoCache);
                        }
                    }));
                }, null);
            }
        }

        private void UnsubscribeContent(IVideoContent content)
        {
            if (content != null)
            {
                content.StateChanged -= OnVideoContentStateChanged;
                content.VideoModeChanged -= OnVideoContentVideoModeChanged;
                content.PlaybackSpeedChanged -= OnVideoContentPlaybackSpeedChanged;
                content.PlaybackSequenceListReceived -= OnVideoContentPlaybackSequenceListReceived;
                content.TimelineRangeChanged -= OnVideoContentTimelineRangeChanged;
                content.SelectionChanged -= OnVideoContentSelectionChanged;
                content.SeekNextEvent -= OnVideoContentSeekNextEvent;
                content.SeekPreviousEvent -= OnVideoContentSeekPreviousEvent;
                content.BlockCameraUpdated -= OnVideoContentBlockCameraUpdated;
                content.OverlayDisplayModeChanged -= OnVideoContentOverlayDisplayModeChanged;
                content.PlaybackSourceChanged -= OnVideoContentPlaybackSourceChanged;
                content.PlaybackBufferReady -= OnPlaybackBufferReady;
                content.VideoFileBookmarkAddedEvent -= OnVideoFileBookmarkAddedEvent;
                content.AuxiliaryRecordingContextMenuRequested -= OnAuxiliaryRecordingContextMenuRequested;
            }

            // When called from OnCurrentDataChanged, m_content is still the old content, because
            // it is replaced only after this call.
            IPlaybackContent playbackContent = m_content ?? Data as IPlaybackContent;
            if (playbackContent != null)
            {
                playbackContent.CurrentTimeChanged -= OnVideoContentVideoTimeChanged;
            }

            // Pending drag seeks and frame stepping stop together with the content's events.
            StopTimer(m_timerSeek);
            StopTimer(m_timerFrameByFrame);
        }

        private void SubscribeVideoSynchronizer()
        {
            // Both synchronizer events are attached here and removed in
            // UnsubscribeVideoSynchronizer.
            if (m_videoSynchronizer != null)
            {
                m_videoSynchronizer.TimelineSnapToCursorChanged += OnSynchronizerTimelineSnapToCursorChanged;
                m_videoSynchronizer.TimelineMovingChanged += OnSynchronizerTimelineMovingChanged;
            }
        }

        private void UnsubscribeVideoSynchronizer()
        {
            if (m_videoSynchronizer != null)
            {
                m_videoSynchronizer.TimelineSnapToCursorChanged -= OnSynchronizerTimelineSnapToCursorChanged;
                m_videoSynchronizer.TimelineMovingChanged -= OnSynchronizerTimelineMovingChanged;
            }
        }

        protected void SubscribeProxy()
        {
            // Issues a query for auxiliary recording profile entities before subscribing to
            // invalidation and removal events. Nothing happens without a proxy.
            if (Proxy != null)
            {
                var query = new EntityTypeQuery();
                query.QueryTypeData.Add(new EntityTypeQueryData(EntityType.AuxiliaryRecordingProfile));
                Proxy.EntityManager.EntityQuery(query);

                Proxy.EntityManager.EntityInvalidated += OnEntityInvalidated;
                Proxy.EntityManager.EntityRemoved += OnEntityRemoved;
            }
        }

        protected void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated -= OnEntityInvalidated;
                Proxy.EntityManager.EntityRemoved -= OnEntityRemoved;
            }
        }

        /// <summary>
        /// Shows the controls only when the content has playback available and overlays are not hidden.
        /// </summary>
        private void EvaluateVisibility()
        {
            // Null content, OverlayDisplayMode Never, or content without playback available all
            // collapse the control.
            if (m_content != null && m_content.OverlayDisplayMode != OverlayDisplayMode.Never && m_content.IsPlaybackAvailable)
            {
                Visibility = Visibility.Visible;
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }
        }

        private void StartRefreshTimers()
        {
            // Each handler runs once before its timer starts, so the first refresh does not wait a
            // full interval.
            OnTimerTimeRange(this, new EventArgs());
            m_timerTimeRange = StartTimer(m_timerTimeRange, new TimeSpan(0, 0, 0, 0, TimeRangeRefreshRate), OnTimerTimeRange);

            OnTimerSequenceList(this, new EventArgs());
            // Sequences refresh every 5 s and events every 20 s; the time-range timer above runs
            // every 100 ms.
            m_timerSequenceList = StartTimer(m_timerSequenceList, new TimeSpan(0, 0, 0, SequenceRefreshRate), OnTimerSequenceList);

            OnTimerEvents(this, new EventArgs());
            m_timerEvents = StartTimer(m_timerEvents, new TimeSpan(0, 0, 0, EventsRefreshRate), OnTimerEvents);
        }

        private void StopRefreshTimers()
        {
            // Only the three refresh timers stop here. Seek, frame and relative-time timers are
            // left alone.
            StopTimer(m_timerSequenceList);
            StopTimer(m_timerEvents);
            StopTimer(m_timerTimeRange);
        }

        private void RefreshThumbnails(bool forceRefresh)
        {
            // Nothing is requested when the toggle is off, the bar is hidden or there is no
            // content. A null IsChecked passes this test.
            if (m_buttonThumbnailBar.IsChecked == false || m_thumbnailBar.Visibility != Visibility.Visible)
                return;

            if (m_content == null)
                return;

            DateTime now = DateTime.Now;
            TimeSpan elapsed = now - m_lastThumbnailRequest;

            // Live requests are rate-limited. Unless forced, in playback, or while a range change
            // is pending, more than ThumbnailRefreshRateLive seconds must have passed. Example:
            // unforced live calls 4 s and 8 s after a request are skipped, and one at 11 s is
            // sent.
            if (forceRefresh || m_content.VideoMode == VideoMode.Playback || m_isSettingTimelineRange || elapsed > new TimeSpan(0, 0, ThumbnailRefreshRateLive))
            {
                m_thumbnailStrip.BeginTime = m_timeline.BeginTime;
                m_thumbnailStrip.EndTime = m_timeline.EndTime;

                // Requests less than ThumbnailRefreshDelay seconds after the previous one use
                // RefreshData, later ones ForceRefreshData. Example: a forced refresh 2 s after
                // the last uses RefreshData.
                if (elapsed < new TimeSpan(0, 0, ThumbnailRefreshDelay))
                {
                    m_thumbnailStrip.RefreshData();
                }
                else
                {
                    m_thumbnailStrip.ForceRefreshData();
                }

                m_lastThumbnailRequest = now;
            }
        }

        private void UpdateControlState()
        {
            // A closed content keeps its last control state. The helper still runs when there is
            // no content.
            if (m_content == null || m_content.State != VideoState.Closed)
            {
                CurrentState = PlaybackControlHelper.RetrievePlaybackState(Workspace, m_content);
                UpdateSlowMotionButton();
            }
        }

        private void UpdateSlowMotionButton()
        {
            // The slow motion button is visible and checked only while slow motion is active.
            m_btnSlowMotion.IsChecked = IsSlowMotion;
            m_btnSlowMotion.Visibility = IsSlowMotion ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UpdateState()
        {
            UpdateControlState();
        }

        private void GetPlaybackRange(out DateTime dtStart, out DateTime dtStop, out DateTime dtCurrent)
        {
            // By default the window covers 30 minutes ending now, with the cursor at its start.
            // When the entity manager has a current user, it runs from 4 min 30 s before now to 30
            // s after, with the cursor at now.
            dtStop = DateTime.UtcNow;
            dtStart = dtStop - new TimeSpan(0, 30, 0);
            dtCurrent = dtStart;

            if (Proxy.EntityManager.CurrentUser != null)
            {
                DateTime now = DateTime.UtcNow;
                dtStart = now - new TimeSpan(0, 4, 30);
                dtStop = now + new TimeSpan(0, 0, 30);
                dtCurrent = now;
            }

            // A content range is used only when both bounds are set and the end is after the
            // begin; the cursor then goes to the content's video time. Otherwise a Data playback
            // content supplies its range, with the cursor at its start.
            if (m_content != null
                && m_content.BeginTime != DateTime.MinValue
                && m_content.EndTime != DateTime.MinValue
                && m_content.EndTime > m_content.BeginTime)
            {
                dtStart = m_content.BeginTime;
                dtStop = m_content.EndTime;
                dtCurrent = m_content.VideoTime;
            }
            else
            {
                var playbackContent = Data as IPlaybackContent;
                if (playbackContent != null)
                {
                    dtStart = playbackContent.BeginTime;
                    dtStop = playbackContent.EndTime;
                    dtCurrent = dtStart;
                }
            }
        }

        private void GetSelectionRange(out DateTime dtStart, out DateTime dtStop)
        {
            // MinValue for both bounds means no selection, matching the content's own unset value.
            dtStart = DateTime.MinValue;
            dtStop = DateTime.MinValue;

            if (m_content != null && m_content.SelectionStart != DateTime.MinValue && m_content.SelectionEnd != DateTime.MinValue)
            {
                dtStart = m_content.SelectionStart;
                dtStop = m_content.SelectionEnd;
            }
        }

        /// <summary>
        /// Adjusts the selection bounds to recorded video and applies the loop to the content.
        /// </summary>
        private void SetLooping(DateTime start, DateTime end)
        {
            // Nothing happens during Update's setup, or before any content with a source has been
            // set up.
            if (!m_enableLoopingUpdate)
                return;

            // A selection starting now or later cannot cover recorded video, so looping is
            // disabled.
            if (start >= DateTime.UtcNow)
            {
                m_timeline.IsLoopEnabled = false;
                return;
            }

            // A start in a gap snaps forward to the next sequence start, or else the next cached
            // range start, if that lies in the visible range. Example: with sequences 10:00–10:05
            // and 10:08–10:10, a start of 10:06 moves the selection start to 10:08.
            if (!IsInPlaybackSequence(start) && !IsInCache(start))
            {
                DateTime nextStart = GetNextSequenceStart(start);
                if (nextStart >= m_timeline.BeginTime && nextStart <= m_timeline.EndTime)
                {
                    m_timeline.SelectionStart = nextStart;
                }
                else
                {
                    nextStart = GetCacheNextStart(start);
                    if (nextStart >= m_timeline.BeginTime && nextStart <= m_timeline.EndTime)
                    {
                        m_timeline.SelectionStart = nextStart;
                    }
                    else
                    {
                        // Nothing to snap to. The loop is turned off only when there is no
                        // synchronizer or it reports no current videos. Either way, nothing is applied.
                        if (m_videoSynchronizer == null || m_videoSynchronizer.CurrentVideoCount == 0)
                        {
                            m_timeline.IsLoopEnabled = false;
                        }
                        return;
                    }
                }
            }

            // An end in a gap snaps back to the previous sequence or cache end, which must also
            // lie after the selection start. Example: with the same sequences, an end of 10:07
            // moves to 10:05 only if the start is before 10:05.
            if (!IsInPlaybackSequence(end) && !IsInCache(end))
            {
                DateTime previousEnd = GetPreviousSequenceEnd(end);
                if (previousEnd >= m_timeline.BeginTime && previousEnd <= m_timeline.EndTime && previousEnd > m_timeline.SelectionStart)
                {
                    m_timeline.SelectionEnd = previousEnd;
                }
                else
                {
                    previousEnd = GetCachePreviousEnd(end);
                    if (previousEnd >= m_timeline.BeginTime && previousEnd <= m_timeline.EndTime && previousEnd > m_timeline.SelectionStart)
                    {
                        m_timeline.SelectionEnd = previousEnd;
                    }
                    else
                    {
                        // The same rule as for the start applies: looping is disabled only without
                        // a synchronizer or with no current videos, and nothing is applied.
                        if (m_videoSynchronizer == null || m_videoSynchronizer.CurrentVideoCount == 0)
                        {
                            m_timeline.IsLoopEnabled = false;
                        }
                        return;
                    }
                }
            }

            // The content receives the timeline's selection, possibly snapped above, not the
            // arguments.
            m_content.SetLooping(m_timeline.SelectionStart, m_timeline.SelectionEnd);
        }

        private bool IsInPlaybackSequence(DateTime time)
        {
            // Whether a time falls in a playback sequence is answered by the content's HasVideo.
            return m_content != null && m_content.HasVideo(time);
        }

        private DateTime GetNextSequenceStart(DateTime time)
        {
            // Returns the first range, in list order, that starts after time, or MinValue when
            // none does.
            if (m_content != null && m_content.PlaybackSequenceList != null)
            {
                foreach (IDateTimeRange range in m_content.PlaybackSequenceList)
                {
                    if (range.StartTime > time)
                        return range.StartTime;
                }
            }
            return DateTime.MinValue;
        }

        private DateTime GetPreviousSequenceEnd(DateTime time)
        {
            if (m_content != null && m_content.PlaybackSequenceList != null)
            {
                // Scans from the end of the list for the first range ending before time, returning
                // MinValue when none does.
                for (int index = m_content.PlaybackSequenceList.Count - 1; index >= 0; index--)
                {
                    if (m_content.PlaybackSequenceList[index].EndTime < time)
                        return m_content.PlaybackSequenceList[index].EndTime;
                }
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Switches the time display between relative and absolute.
        /// </summary>
        private void SetRelativePlaybackTime(bool isRelative)
        {
            // IsAbsoluteTime is kept as the inverse of m_isRelativeTime for bindings.
            m_isRelativeTime = isRelative;
            IsAbsoluteTime = !m_isRelativeTime;

            // The time text always binds to CurrentData.CurrentTime on this control. Only the
            // converter differs between the two modes.
            var binding = new Binding("CurrentData.CurrentTime") { Source = this };

            if (m_isRelativeTime)
            {
                // A new relative converter is built on each call and set up for a video file or a
                // camera, like the date converters in Update. Without content it gets only the
                // time zone service.
                var converter = new RelativeTimeConverter { TimeZoneService = m_serviceTimeZone };

                var videoFileContent = m_content as IVideoFileContent;
                if (videoFileContent != null)
                {
                    converter.EntityGuid = Guid.Empty;
                    converter.VideoFile = videoFileContent.VideoFile;
                    converter.Collection = videoFileContent.Collection;
                }
                else if (m_content != null)
                {
                    converter.EntityGuid = m_content.Camera;
                    converter.VideoFile = null;
                    converter.Collection = Guid.Empty;
                }

                binding.Converter = converter;
                // OnTimerRelativeTimeTick re-evaluates the relative text every
                // RelativeTimeRefreshRate seconds.
                m_timerRelativeTime = StartTimer(m_timerRelativeTime, new TimeSpan(0, 0, RelativeTimeRefreshRate), OnTimerRelativeTimeTick);
            }
            else
            {
                // Absolute mode reuses the resource converter with parameter "Time" and stops the
                // relative-time timer.
                binding.Converter = Resources["VideoFileDateTimeToStringConverter"] as VideoFileDateTimeToStringConverter;
                binding.ConverterParameter = "Time";
                StopTimer(m_timerRelativeTime);
            }

            m_textVideoTime.SetBinding(TextBlock.TextProperty, binding);
        }

        private void RetrieveVideoSynchronizer()
        {
            var monitorContext = DataContext as IMonitorContext;
            // The synchronizer is looked up only once. Later DataContext changes do not replace
            // it.
            if (m_videoSynchronizer == null && monitorContext != null && monitorContext.Monitor != null)
            {
                m_videoSynchronizer = monitorContext.Monitor.SharedComponents[SharedComponents.VideoSynchronizer].FirstOrDefault() as VideoSynchronizer;
                SubscribeVideoSynchronizer();
            }
        }

        private bool IsInCache(DateTime time)
        {
            // Bounds are inclusive: a time equal to a range's start or end counts as cached.
            return m_videoCache != null && m_videoCache.Any(range => range.StartTime <= time && time <= range.EndTime);
        }

        private DateTime GetCacheNextStart(DateTime time)
        {
            // Returns the first cached range start after time, in list order, or MinValue.
            if (m_videoCache != null)
            {
                foreach (IDateTimeRange range in m_videoCache)
                {
                    if (range.StartTime > time)
                        return range.StartTime;
                }
            }
            return DateTime.MinValue;
        }

        private DateTime GetCachePreviousEnd(DateTime time)
        {
            if (m_videoCache != null)
            {
                // Scans the cache from the end for the first range ending before time, or returns
                // MinValue.
                for (int index = m_videoCache.Count - 1; index >= 0; index--)
                {
                    if (m_videoCache[index].EndTime < time)
                        return m_videoCache[index].EndTime;
                }
            }
            return DateTime.MinValue;
        }

        private DispatcherTimer StartTimer(DispatcherTimer timer, TimeSpan timespan, EventHandler handler)
        {
            // Creates the timer on first use; the DispatcherTimer constructor that takes a
            // callback starts the timer at once. An existing stopped timer is restarted with its
            // original interval and handler, so the timespan and handler arguments are used only
            // on creation.
            if (timer == null)
            {
                timer = new DispatcherTimer(timespan, DispatcherPriority.Normal, handler, Dispatcher);
            }
            else if (!timer.IsEnabled)
            {
                timer.Start();
            }
            return timer;
        }

        private void StopTimer(DispatcherTimer timer)
        {
            // Null and already-stopped timers are ignored, so callers can stop timers without
            // checks.
            if (timer != null && timer.IsEnabled)
            {
                timer.Stop();
            }
        }

        protected override void OnCurrentDataChanged()
        {
            base.OnCurrentDataChanged();

            // Subscriptions move from the old content to the new one, so m_content must change
            // between these two calls.
            UnsubscribeContent(m_content);
            m_content = CurrentData as IVideoContent;
            IsVideoControlEnabled = m_content != null;
            SubscribeContent(m_content);

            UpdateTimeline();
            // The DisplayTilesOverlayButtons coercion depends on the content, so it is
            // re-evaluated for the new one.
            CoerceValue(DisplayTilesOverlayButtonsProperty);
        }

        private void UpdateTimeline()
        {
            if (m_timeline != null)
            {
                // Scrolls backward while rewinding and forward otherwise, including when there is
                // no content.
                m_timeline.AutoScrollMode = IsRewind ? PlaybackTimeline.ScrollMode.Backward : PlaybackTimeline.ScrollMode.Forward;
            }
        }

        private void UpdateRelativeTime()
        {
            // The text is only refreshed for playback content that is neither playing nor
            // rewinding.
            if (m_content != null
                && m_content.VideoMode == VideoMode.Playback
                && m_content.State != VideoState.Playing
                && m_content.State != VideoState.Rewinding)
            {
                // UpdateTarget re-runs the converter, so the relative text keeps pace with the
                // clock even though the bound time has not changed.
                BindingExpression expression = m_textVideoTime.GetBindingExpression(TextBlock.TextProperty);
                if (expression != null)
                {
                    expression.UpdateTarget();
                }

                expression = m_textVideoDate.GetBindingExpression(TextBlock.TextProperty);
                if (expression != null)
                {
                    expression.UpdateTarget();
                }
            }
        }

        #endregion

        #region Events handlers

        /// <summary>
        /// Called when the auto seek property changed
        /// </summary>
        private void OnAutoSeekChanged()
        {
            // Turning auto seek on seeks the content to the time it was moved to while auto seek
            // was off.
            if (AutoSeek && m_content != null)
                m_content.Seek(m_content.CurrentTime);
        }

        /// <summary>
        /// Called when the DisplayLiveTimeline property changed.
        /// </summary>
        private void OnDisplayLiveTimelineChanged()
        {
            // The live setting only matters while the content is live.
            if (m_content != null && m_content.VideoMode == VideoMode.Live)
                ApplyDisplayMode();
        }

        /// <summary>
        /// Called when the DisplayPlaybackTimeline property changed.
        /// </summary>
        private void OnDisplayPlaybackTimelineChanged()
        {
            // The playback setting only matters while the content is in playback mode.
            if (m_content != null && m_content.VideoMode == VideoMode.Playback)
                ApplyDisplayMode();
        }

        /// <summary>
        /// Called when the AutoHideControls property changed.
        /// </summary>
        private void OnDisplayAutoHideControlsChanged()
        {
            if (m_content == null)
            {
                return;
            }

            // Fades run only when the timeline setting for the current mode is AutoHide.
            if ((m_content.VideoMode == VideoMode.Live && DisplayLiveTimeline == AutoHideMode.AutoHide)
                || (m_content.VideoMode == VideoMode.Playback && DisplayPlaybackTimeline == AutoHideMode.AutoHide))
            {
                // To show: any fade-out is stopped and a fade-in begins. The overlay border is
                // touched only when overlay buttons are enabled.
                if (DisplayAutoHideControls)
                {
                    if (DisplayTilesOverlayButtons)
                    {
                        m_fadeOutAnimation.Stop(m_borderOverlayControls);
                    }

                    m_fadeOutAnimation.Stop(m_gridThumbnailBar);
                    m_fadeOutAnimation.Stop(m_timelineControls);

                    if (DisplayTilesOverlayButtons)
                    {
                        m_fadeInAnimation.Begin(m_borderOverlayControls, true);
                    }

                    m_fadeInAnimation.Begin(m_gridThumbnailBar, true);
                    m_fadeInAnimation.Begin(m_timelineControls, true);
                }
                else if (!IsMouseOver)
                {
                    // To hide, the mouse must not be over the control. Then all three parts fade
                    // out, including the overlay border.
                    m_fadeInAnimation.Stop(m_borderOverlayControls);
                    m_fadeInAnimation.Stop(m_gridThumbnailBar);
                    m_fadeInAnimation.Stop(m_timelineControls);

                    m_fadeOutAnimation.Begin(m_borderOverlayControls, true);
                    m_fadeOutAnimation.Begin(m_gridThumbnailBar, true);
                    m_fadeOutAnimation.Begin(m_timelineControls, true);
                }
            }
        }

        /// <summary>
        /// Called when the DisplayTilesOverlayButtons property changed.
        /// </summary>
        private void OnDisplayTilesOverlayButtonsChanged()
        {
            ApplyDisplayMode();
            EvaluateVisibility();
        }

        private bool OnDisplayTilesOverlayButtonsCoerceValue(bool value)
        {
            // Overlay buttons are forced off for plugin cameras unless tile plugins run in an
            // external process.
            if (!TilePluginConfiguration.Current.IsExternalProcessEnabled && m_content != null && m_content.IsPluginCamera)
            {
                return false;
            }
            return value;
        }

        /// <summary>
        /// Applies the display mode.
        /// </summary>
        private void ApplyDisplayMode()
        {
            if (m_content == null)
                return;

            // All running fades are stopped first, so animations do not override the values set at
            // the end of this method.
            m_fadeOutAnimation.Stop(m_borderOverlayControls);
            m_fadeOutAnimation.Stop(m_gridThumbnailBar);
            m_fadeOutAnimation.Stop(m_timelineControls);
            m_fadeInAnimation.Stop(m_borderOverlayControls);
            m_fadeInAnimation.Stop(m_gridThumbnailBar);
            m_fadeInAnimation.Stop(m_timelineControls);

            // bDisplayTimeline is true only for AlwaysEnable. AlwaysDisable and AutoHide leave it
            // false, and AutoHide also runs the auto-hide fades.
            bool bDisplayTimeline = false;

            if (m_content.VideoMode == VideoMode.Live)
            {
                switch (DisplayLiveTimeline)
                {
                    case AutoHideMode.AlwaysDisable:
                        // Nothing to do
                        break;
                    case AutoHideMode.AlwaysEnable:
                        bDisplayTimeline = true;
                        break;
                    case AutoHideMode.AutoHide:
                        OnDisplayAutoHideControlsChanged();
                        break;
                }
            }
            else
            {
                switch (DisplayPlaybackTimeline)
                {
                    case AutoHideMode.AlwaysEnable:
                        bDisplayTimeline = true;
                        break;
                    case AutoHideMode.AutoHide:
                        OnDisplayAutoHideControlsChanged();
                        break;
                    case AutoHideMode.AlwaysDisable:
                        // Nothing to do
                        break;
                }
            }
            // The overlay border needs both a displayed timeline and DisplayTilesOverlayButtons.
            // Opacity is set together with visibility for each part.
            m_borderOverlayControls.Visibility = bDisplayTimeline && DisplayTilesOverlayButtons ? Visibility.Visible : Visibility.Collapsed;
            m_borderOverlayControls.Opacity = bDisplayTimeline && DisplayTilesOverlayButtons ? 1 : 0;

            m_gridThumbnailBar.Visibility = bDisplayTimeline ? Visibility.Visible : Visibility.Collapsed;
            m_gridThumbnailBar.Opacity = bDisplayTimeline ? 1 : 0;

            m_timelineControls.Visibility = bDisplayTimeline ? Visibility.Visible : Visibility.Collapsed;
            m_timelineControls.Opacity = bDisplayTimeline ? 1 : 0;
        }

        #endregion
    }
}
