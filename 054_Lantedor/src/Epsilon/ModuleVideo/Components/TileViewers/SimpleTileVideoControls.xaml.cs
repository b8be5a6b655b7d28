using Lantedor.Codec;
using Lantedor.Diagnostics;
using Lantedor.Epsilon.Common.Enumerations;
using Lantedor.Epsilon.Common.Interfaces.Monitors;
using Lantedor.Epsilon.Common.Interfaces.SharedComponents;
using Lantedor.Epsilon.ModuleVideo.Components.Common;
using Lantedor.Epsilon.ModuleVideo.Components.Controls.Timeline;
using Lantedor.Epsilon.ModuleVideo.Components.Tiles;
using Lantedor.Epsilon.ModuleVideo.Components.Monitors;
using Lantedor.Epsilon.ModuleVideo.Helpers;
using Lantedor.Epsilon.ModuleVideo.Video;
using Lantedor.HealthMonitoring.Common.DataModel;
using Lantedor.Platform.Interfaces.Video;
using Lantedor.Platform.UnitDiscovery.DataModel;
using Lantedor.Platform.Windows.Controls.Timeline;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Config.Interfaces;
using Lantedor.Sentinel.Common.DataModel;
using Lantedor.Sentinel.Common.DataModel.Helpers;
using Lantedor.Sentinel.Common.Services.Helpers;
using Lantedor.Sentinel.Common.Video;
using Lantedor.Sentinel.Themes;
using Lantedor.Sentinel.Video;
using Lantedor.Sentinel.Video.StreamManagement;
using Lantedor.Sentinel.Windows.Behaviors;
using Lantedor.Sentinel.Windows.Converters;
using Lantedor.Sentinel.Windows.Dialogs;
using Lantedor.Sentinel.Windows.Media;
using Lantedor.Sentinel.Windows.Tiles.Plugins;
using Lantedor.Sentinel.Windows.Tiles.Plugins.TileView;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles;
using Lantedor.Synergis.Tiles.Helpers;
using Lantedor.Synergis.Tiles.Plugins;
using Lantedor.Platform.Common.Configuration;
using Lantedor.Synergis.Windows.Controls.Commands;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Enumerations;
using Lantedor.Threading;
using Lantedor.VideoSurveillance.Common.Features;
using Lantedor.VideoSurveillance.Common.Videos;
using Lantedor.VideoSurveillance.Module.UI.Helpers;
using Lantedor.VideoSurveillance.UnitDiscovery.DataModel;
using Lantedor.VideoSurveillance.Windows.Controls.Converters;
using Lantedor.VideoSurveillance.Windows.Controls.Helpers;
using Lantedor.Workspace;
using Lantedor.Workspace.PropertyVerification;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using ExceptionEventArgs = Lantedor.Threading.ExceptionEventArgs;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    /// <summary>
    /// Control containing buttons for the video tile
    /// </summary>
    public partial class SimpleTileVideoControls : TilePluginBase, ITileViewerView
    {
        #region Dependency Properties

        public static readonly DependencyProperty AutoSeekProperty =
            DependencyProperty.Register("AutoSeek", typeof(bool), typeof(SimpleTileVideoControls), new PropertyMetadata(true, OnPropertyAutoSeekChanged));

        public static readonly DependencyProperty CurrentStateProperty =
            DependencyProperty.Register("CurrentState", typeof(ControlStates), typeof(SimpleTileVideoControls));

        public static readonly DependencyProperty DisplayAutoHideControlsProperty =
            DependencyProperty.Register("DisplayAutoHideControls", typeof(bool), typeof(SimpleTileVideoControls), new PropertyMetadata(false, OnPropertyDisplayAutoHideControlsChanged));

        public static readonly DependencyProperty DisplayTilesOverlayButtonsProperty =
            DependencyProperty.Register("DisplayTilesOverlayButtons", typeof(bool), typeof(SimpleTileVideoControls), new PropertyMetadata(true, OnPropertyDisplayTilesOverlayButtonsChanged, OnProperytyDisplayTilesOverlayButtonsCoerceValue));

        public static readonly DependencyProperty IsSlowMotionProperty =
            DependencyProperty.Register("IsSlowMotion", typeof(bool), typeof(SimpleTileVideoControls), new PropertyMetadata(false));

        public static readonly DependencyProperty IsVideoControlEnabledProperty =
            DependencyProperty.Register("IsVideoControlEnabled", typeof(bool), typeof(SimpleTileVideoControls), new PropertyMetadata(false));

        public static readonly DependencyProperty IsVideoStoppedProperty =
            DependencyProperty.Register("IsVideoStopped", typeof(bool), typeof(SimpleTileVideoControls), new PropertyMetadata(false));

        public static readonly DependencyProperty VideoContentProperty =
            DependencyProperty.Register("VideoContent", typeof(IVideoContent), typeof(SimpleTileVideoControls), new PropertyMetadata(null));

        public static readonly DependencyProperty IsAbsoluteTimeProperty =
            DependencyProperty.Register("IsAbsoluteTime", typeof(bool), typeof(SimpleTileVideoControls), new PropertyMetadata(false));

        #endregion

        #region Fields

        /// <summary>
        /// SequenceRefreshRate and EventsRefreshRate are in seconds. TimeRangeRefreshRate and
        /// DragSeekRefreshRate are in milliseconds (see their use in StartRefreshTimers and
        /// OnTimelineCursorDragStarted).
        /// </summary>
        private const int SequenceRefreshRate = 5;
        private const int EventsRefreshRate = 20;
        private const int TimeRangeRefreshRate = 100;
        private const int DragSeekRefreshRate = 500;
        /// <summary>
        /// Other tiles' contents paused by a Ctrl+Shift drag. Filled only at drag start and read
        /// when the drag completes.
        /// </summary>
        private readonly HashSet<IVideoContent> m_playingBeforeDragContents=new HashSet<IVideoContent>();

        /// <summary>
        /// Makes UpdateTimeline run once. Otherwise the timeline handlers would be attached again
        /// on every Update.
        /// </summary>
        private bool m_bInitialized;
        private DateTime m_datetimeSeek;
        /// <summary>
        /// Set around programmatic CurrentTime changes so they do not seek the content or other
        /// tiles.
        /// </summary>
        private bool m_disableSeek;
        /// <summary>
        /// Set by a user range change and cleared when the content reports its range. While it is
        /// set, video time changes do not move the cursor.
        /// </summary>
        private bool m_isSettingTimelineRange;
        /// <summary>
        /// A pending drag seek to m_datetimeSeek. Consumed by OnTimerSeek.
        /// </summary>
        private bool m_seekNeeded;
        private ITimeZoneService m_serviceTimeZone;
        private DispatcherTimer m_timerSequenceList;
        private DispatcherTimer m_timerEvents;
        private DispatcherTimer m_timerTimeRange;
        private DispatcherTimer m_timerSeek;
        private List<IDateTimeRange> m_videoCache;
        private VideoSynchronizer m_videoSynchronizer;
        private bool m_wasPlayingBeforeDrag;

        private Storyboard m_storyShow;
        private Storyboard m_storyHide;

        /// <summary>
        /// Gets or sets the automatic seek.
        /// </summary>
        /// <value>
        /// The automatic seek.
        /// </value>
        public bool AutoSeek
        {
            get { return (bool)GetValue(AutoSeekProperty); }
            set { SetValue(AutoSeekProperty, value); }
        }
        /// <summary>
        /// Gets the content info viewer.
        /// </summary>
        /// <value>
        /// The content info viewer.
        /// </value>
        public IContentInfoViewer ContentInfoViewer
        {
            get { return null; }
        }
        /// <summary>
        /// Gets the context menu items.
        /// </summary>
        /// <value>
        /// The context menu items.
        /// </value>
        public IList<System.Windows.Controls.Control> ContextMenuItems
        {
            get { return null; }
        }
        /// <summary>
        /// Gets or sets the state of the current.
        /// </summary>
        /// <value>
        /// The state of the current.
        /// </value>
        public ControlStates CurrentState
        {
            get { return (ControlStates)GetValue(CurrentStateProperty); }
            set { SetValue(CurrentStateProperty, value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [display automatic hide controls].
        /// </summary>
        /// <value>
        /// <c>true</c> if [display automatic hide controls]; otherwise, <c>false</c>.
        /// </value>
        public bool DisplayAutoHideControls
        {
            get { return (bool)GetValue(DisplayAutoHideControlsProperty); }
            set { SetValue(DisplayAutoHideControlsProperty, value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [display tiles overlay buttons].
        /// </summary>
        /// <value>
        /// <c>true</c> if [display tiles overlay buttons]; otherwise, <c>false</c>.
        /// </value>
        public bool DisplayTilesOverlayButtons
        {
            get { return (bool)GetValue(DisplayTilesOverlayButtonsProperty); }
            set { SetValue(DisplayTilesOverlayButtonsProperty, value); }
        }

        private bool IsRewind
        {
            get { return VideoContent != null && VideoContent.IsRewind; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is slow motion.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is slow motion; otherwise, <c>false</c>.
        /// </value>
        public bool IsSlowMotion
        {
            get { return (bool)GetValue(IsSlowMotionProperty); }
            set { SetValue(IsSlowMotionProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is video control enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is video control enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsVideoControlEnabled
        {
            get { return (bool) GetValue(IsVideoControlEnabledProperty); }
            set { SetValue(IsVideoControlEnabledProperty, value); }
        }
        /// <summary>
        /// Gets the placement.
        /// </summary>
        /// <value>
        /// The placement.
        /// </value>
        public TileViewPlacement Placement
        {
            get { return TileViewPlacement.HostedInsideTile; }
        }
        /// <summary>
        /// Gets or sets the video content.
        /// </summary>
        /// <value>
        /// The video content.
        /// </value>
        public IVideoContent VideoContent
        {
            get { return (IVideoContent)GetValue(VideoContentProperty); }
            set { SetValue(VideoContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the is absolute time.
        /// </summary>
        /// <value>The is absolute time.</value>
        public bool IsAbsoluteTime
        {
            get { return (bool)GetValue(IsAbsoluteTimeProperty); }
            set { SetValue(IsAbsoluteTimeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the visibility of the viewer.
        /// </summary>
        System.Windows.Visibility ITileViewerView.Visibility
        {
            get { return base.Visibility; }
            set { base.Visibility = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleTileVideoControls"/> class.
        /// </summary>
        public SimpleTileVideoControls()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the storyboards are resources loaded by it.
            InitializeAnimations();
            UpdateState();
        }

        #endregion

        #region Actions

        /// <summary>
        /// Handles the DataContextChanged event of the ctl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RetrieveVideoSynchronizer();
        }

        /// <summary>
        /// Called when [display automatic hide controls changed].
        /// </summary>
        private void OnDisplayAutoHideControlsChanged()
        {
            if (VideoContent == null)
            {
                return;
            }

            if (VideoContent.VideoMode == VideoMode.Live)
            {
                // In live mode the controls start hidden and transparent and are faded in or out.
                // Each storyboard stops the other first so the two never animate the grid
                // together.
                m_mainGrid.Visibility = System.Windows.Visibility.Hidden;
                m_mainGrid.Opacity = 0;

                if (DisplayAutoHideControls)
                {
                    m_storyHide.Stop(m_mainGrid);
                    m_storyShow.Begin(m_mainGrid, true);
                }
                else
                {
                    m_storyShow.Stop(m_mainGrid);
                    m_storyHide.Begin(m_mainGrid, true);
                }
            }
            else
            {
                // Outside live mode the controls stay shown and auto-hide has no effect.
                m_mainGrid.Visibility = System.Windows.Visibility.Visible;
                m_mainGrid.Opacity = 1;
                m_tileControlsExpander.RefreshControlsVisibility();
            }
        }

        private void OnMainGridVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Controls and timeline height are refreshed each time the grid becomes visible
                // again.
                m_tileControlsExpander.RefreshControlsVisibility();
                m_timeline.RefreshHeight();
            }
        }

        /// <summary>
        /// Called when [display tiles overlay buttons changed].
        /// </summary>
        private void OnDisplayTilesOverlayButtonsChanged()
        {
            EvaluateVisibility();
        }

        /// <summary>
        /// Called when [display tiles overlay buttons changed].
        /// </summary>
        private bool OnDisplayTilesOverlayButtonsCoerceValue(bool value)
        {
            // A plugin camera never shows overlay buttons unless the external process is enabled.
            if (TilePluginConfiguration.Current.IsExternalProcessEnabled)
            {
                return value;
            }
            else
            {
                if (VideoContent != null && VideoContent.IsPluginCamera)
                {
                    return false;
                }
            }
            
            return value;
        }

        /// <summary>
        /// Handles the <see cref="E:PreviewMouseDoubleClick" /> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        private void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Every double click inside the control is marked handled, so the tile never receives
            // it.
            e.Handled = true;
        }

        /// <summary>
        /// Display auto hide controls DependencyProperty changed.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnPropertyDisplayAutoHideControlsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var part = d as SimpleTileVideoControls;
            if (part != null)
            {
                part.OnDisplayAutoHideControlsChanged();
            }
        }

        /// <summary>
        /// Auto Seek DependencyProperty changed.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnPropertyAutoSeekChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var part = d as SimpleTileVideoControls;
            if (part != null)
            {
                part.OnAutoSeekChanged();
            }
        }

        /// <summary>
        /// DisplayTilesOverlayButtons DependencyProperty changed.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnPropertyDisplayTilesOverlayButtonsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var part = d as SimpleTileVideoControls;
            if (part != null)
            {
                part.OnDisplayTilesOverlayButtonsChanged();
            }
        }

        /// <summary>
        /// Called when [properyty display tiles overlay buttons coerce value].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="baseValue">The base value.</param>
        /// <returns></returns>
        private static object OnProperytyDisplayTilesOverlayButtonsCoerceValue(DependencyObject d, object baseValue)
        {
            var part = d as SimpleTileVideoControls;
            if (part != null && baseValue is bool)
            {
                return part.OnDisplayTilesOverlayButtonsCoerceValue((bool)baseValue);
            }
            return baseValue;
        }

        /// <summary>
        /// Occurs when [timer events].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The instance containing the event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        private void OnTimerEvents(object sender, EventArgs e)
        {
            DateTime utcNow = DateTime.UtcNow;
            // Events are refreshed only while now lies inside the displayed range.
            if (VideoContent != null && utcNow >= m_timeline.BeginTime && utcNow <= m_timeline.EndTime)
            {
                m_timeline.DataProvider.RefreshEvents();
            }
        }

        /// <summary>
        /// Occurs when [timer sequence list].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The instance containing the event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        private void OnTimerSequenceList(object sender, EventArgs e)
        {
            DateTime utcNow = DateTime.UtcNow;
            if (VideoContent != null &&
                VideoContent.BeginTime != DateTime.MinValue &&
                VideoContent.EndTime != DateTime.MinValue &&
                utcNow >= m_timeline.BeginTime &&
                utcNow <= m_timeline.EndTime + new TimeSpan(0, 0, SequenceRefreshRate) &&
                !m_timeline.IsDragging)
            {
                VideoContent.NotifyTimelineRangeChanged();
            }
        }

        /// <summary>
        /// Occurs when [timer time range].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void OnTimerTimeRange(object sender, EventArgs e)
        {
            if (VideoContent == null || VideoContent.VideoMode != VideoMode.Live)
            {
                return;
            }

            DateTime utcNow = DateTime.UtcNow;
            // Set for the whole tick so the CurrentTime writes below are not turned into seeks by
            // OnTimelineCurrentTimeChanged.
            m_disableSeek = true;

            if (m_timeline.IsSnapToCursor)
            {
                // Keeps the window length and puts now at 90% of it. For a 5 minute window the 30
                // s delta gives start = now - 4:30 and end = now + 0:30, the same layout
                // GetPlaybackRange uses for a logged-in user.
                TimeSpan duration = m_timeline.EndTime - m_timeline.BeginTime;
                var delta = TimeSpan.FromTicks((long)(duration.Ticks * 0.1));
                DateTime start = utcNow - duration + delta;
                DateTime end = utcNow + delta;

                // Moves the window only when its start has drifted more than 0.1% of its length.
                // For a 5 minute window that is 0.3 s, so with a 100 ms tick the window shifts
                // about every third tick rather than on each one.
                if (Math.Abs(100.0 * (start - m_timeline.BeginTime).Ticks / duration.Ticks) > 0.1)
                {
                    m_timeline.BeginInit();
                    m_timeline.BeginTime = start;
                    m_timeline.EndTime = end;
                    m_timeline.EndInit();

                    // Copies the new window back to the content so content and timeline agree on
                    // the range.
                    VideoContent.BeginTime = m_timeline.BeginTime;
                    VideoContent.EndTime = m_timeline.EndTime;
                    m_timeline.CurrentTime = utcNow;
                }
            }
            else
            {
                m_timeline.CurrentTime = utcNow;
            }

            m_disableSeek = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);

            // The time zone service is fetched here because RefreshTimeline hands it to the
            // converters on each Update.
            m_serviceTimeZone = Workspace.Services.Get<ITimeZoneService>();
            SetBindings();
            m_tileControlsExpander.Initialize(Workspace);
        }

        private void Seek(IPlaybackContent content, DateTime dt)
        {
            bool c = true;
            IVideoContent vc = content as IVideoContent;

            //Only require Camera privileges for video content, NOT for video file
            if (vc != null && !(content is IVideoFileContent))
            {
                c = Workspace.Privileges.HasPrivilege(vc.Camera, Privilege.AllowPlaybackVideo);
            }

            // Null content, or no playback privilege on the camera, leaves the content untouched.
            if (content != null && c)
            {
                // With AutoSeek off, video content is paused and only its position is set. Turning
                // AutoSeek back on performs the seek (OnAutoSeekChanged).
                if (AutoSeek)
                {
                    content.Seek(dt);
                }
                else
                {
                    if (content is IVideoContent)
                    {
                        ((IVideoContent)content).Pause();
                    }

                    content.CurrentTime = dt;
                }
            }
        }

        /// <summary>
        /// Updates the content for this instance.
        /// </summary>
        public override void Update(ITilePluginContext context)
        {
            base.Update(context);
            UpdateState();
            // The timeline is initialized once before RefreshTimeline uses it.
            UpdateTimeline();
            RetrieveVideoSynchronizer();

            m_timeline.Reset();
            RefreshTimeline(context);

            EvaluateVisibility();
        }

        /// <summary>
        /// Recursively search for control, until given DependencyObject is a control of Type T.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="child"></param>
        /// <returns></returns>
        public static T FindParent<T>(DependencyObject child)
                                                        where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null) return null;

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            // Returns the nearest ancestor of type T, never the child itself, and null at the
            // root.
            if (parent != null)
                return parent;
            else
                return FindParent<T>(parentObject);
        }

        /// <summary>
        /// Evaluates the visibility.
        /// </summary>
        private void EvaluateVisibility()
        {
            // Collapsed, not Hidden, so a tile without playback or with overlays disabled gives up
            // the control's space.
            if (VideoContent != null && VideoContent.OverlayDisplayMode != OverlayDisplayMode.Disabled && VideoContent.IsPlaybackAvailable)
            {
                this.Visibility = System.Windows.Visibility.Visible;
                m_tileControlsExpander.RefreshControlsVisibility();
            }
            else
            {
                this.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets the playback range.
        /// </summary>
        /// <param name="dtStart">The start time.</param>
        /// <param name="dtStop">The stop time.</param>
        /// <param name="dtCurrent"></param>
        private void GetPlaybackRange(out DateTime dtStart, out DateTime dtStop, out DateTime dtCurrent)
        {
            // Fallback range is the last 30 minutes with the cursor at its start. The content's
            // own range wins only when both ends are set and end > begin. Otherwise a playback
            // Data object supplies the range.
            dtStop = DateTime.UtcNow;
            dtStart = dtStop - new TimeSpan(0, 30, 0);
            dtCurrent = dtStart;

            //If there is a user connected to this process, we will do a quick query
            if (Proxy.EntityManager.CurrentUser != null)
            {
                DateTime now = DateTime.UtcNow;
                dtStart = now - new TimeSpan(0, 4, 30);
                dtStop = now + new TimeSpan(0, 0, 30);
                dtCurrent = now;
            }

            if (VideoContent != null &&
                VideoContent.BeginTime != DateTime.MinValue &&
                VideoContent.EndTime != DateTime.MinValue &&
                VideoContent.EndTime > VideoContent.BeginTime)
            {
                dtStart = VideoContent.BeginTime;
                dtStop = VideoContent.EndTime;
                dtCurrent = VideoContent.VideoTime;
            }
            else
            {
                if (Data is IPlaybackContent)
                {
                    var content = (IPlaybackContent)Data;
                    dtStart = content.BeginTime;
                    dtStop = content.EndTime;
                    dtCurrent = dtStart;
                }
            }
        }

        /// <summary>
        /// Gets the selection range.
        /// </summary>
        /// <param name="dtStart">The start time.</param>
        /// <param name="dtStop">The stop time.</param>
        private void GetSelectionRange(out DateTime dtStart, out DateTime dtStop)
        {
            dtStart = DateTime.MinValue;
            dtStop = DateTime.MinValue;

            // MinValue in both outputs means no selection. Both ends must be set for one to be
            // reported.
            if (VideoContent != null &&
                VideoContent.SelectionStart != DateTime.MinValue &&
                VideoContent.SelectionEnd != DateTime.MinValue)
            {
                dtStart = VideoContent.SelectionStart;
                dtStop = VideoContent.SelectionEnd;
            }
        }

        /// <summary>
        /// Initializes the animations.
        /// </summary>
        private void InitializeAnimations()
        {
            m_storyShow = Resources["FadeInAnimation"] as Storyboard;
            m_storyHide = Resources["FadeOutAnimation"] as Storyboard;
        }

        // Seek To New Time
        private void OnAutoSeekChanged()
        {
            if (!AutoSeek)
            {
                return;
            }

            // Carries out the seek that was deferred while AutoSeek was off and only CurrentTime
            // moved.
            if (VideoContent != null)
            {
                VideoContent.Seek(VideoContent.CurrentTime);
            }
        }

        /// <summary>
        /// When the render size changes, updates the control displays accordingly.
        /// </summary>
        /// <param name="sizeInfo"></param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            m_tileControlsExpander.RefreshControlsVisibility();
        }

        /// <summary>
        /// Refreshes the timeline.
        /// </summary>
        /// <param name="context">tile plugin context</param>
        private void RefreshTimeline(ITilePluginContext context)
        {
            if (context == null)
            {
                return;
            }

            // A timeline is shown when the content has a cash register, a video file or a camera.
            // With none of these the refresh timers are stopped.
            bool bHasTimeline = false;
            if (VideoContent != null)
            {
                Guid guid = VideoContent.GetValueOrDefault<Guid>("CashRegisterGuid");
                bHasTimeline |= (guid != Guid.Empty);
            }

            Guid cameraGuid = Guid.Empty;
            IVideoFile videoFile = null;
            Guid videoFileCollectionId = Guid.Empty;

            if (VideoContent != null)
            {
                if (VideoContent is IVideoFileContent)
                {
                    var c = ((IVideoFileContent)VideoContent);
                    videoFile = c.VideoFile;
                    videoFileCollectionId = c.Collection;
                    bHasTimeline |= (videoFile != null);
                }

                Guid guid = VideoContent.GetValueOrDefault<Guid>("CameraGuid");
                cameraGuid = guid;
                bHasTimeline |= (guid != Guid.Empty);
            }

            // Reset here as well, because this method is also reached without going through
            // Update.
            m_timeline.Reset();

            if (bHasTimeline)
            {
                var dateTimeTooltipConverter = Resources["VideoFileDateTimeToStringConverter"] as VideoFileDateTimeToStringConverter;
                var dateTimeConverter = Resources["IsDateTimeTodayToNotVisibilityConverter"] as IsDateTimeTodayToNotVisibilityConverter;

                if (dateTimeTooltipConverter != null && dateTimeConverter != null)
                {
                    // The two converters are shared resources. They are pointed either at the
                    // video file and its collection, or at the camera, and the other fields are
                    // cleared.
                    dateTimeTooltipConverter.TimeZoneService = dateTimeConverter.TimeZoneService = m_serviceTimeZone;

                    if (videoFile != null)
                    {
                        dateTimeTooltipConverter.EntityGuid = Guid.Empty;
                        dateTimeTooltipConverter.VideoFile = videoFile;
                        dateTimeTooltipConverter.Collection = videoFileCollectionId;

                        dateTimeConverter.EntityGuid = Guid.Empty;
                        dateTimeConverter.VideoFile = videoFile;
                        dateTimeConverter.Collection = videoFileCollectionId;
                    }
                    else
                    {
                        dateTimeTooltipConverter.EntityGuid = cameraGuid;
                        dateTimeTooltipConverter.VideoFile = null;
                        dateTimeTooltipConverter.Collection = Guid.Empty;

                        dateTimeConverter.EntityGuid = cameraGuid;
                        dateTimeConverter.VideoFile = null;
                        dateTimeConverter.Collection = Guid.Empty;
                    }
                }

                if (videoFile != null)
                {
                    // Only video files set a time zone on the timeline.
                    m_timeline.TimeZone = videoFile.GetTimeZone(videoFileCollectionId);
                }

                DateTime begin, end, current;
                GetPlaybackRange(out begin, out end, out current);

                DateTime selectStart, selectStop;
                GetSelectionRange(out selectStart, out selectStop);

                m_timeline.BeginInit();
                // The initial range and cursor are set without seeking the content.
                m_disableSeek = true;
                m_timeline.ContentGroup = context.ContentGroup;
                m_timeline.BeginTime = begin;
                m_timeline.EndTime = end;

                // Snap-to-cursor is turned on only when the start position lies inside the range.
                if (current >= begin && current <= end)
                {
                    m_timeline.CurrentTime = current;
                    m_timeline.IsSnapToCursor = true;
                }

                m_timeline.SelectionStart = selectStart;
                m_timeline.SelectionEnd = selectStop;
                m_disableSeek = false;
                m_timeline.EndInit();
                // Applied after EndInit so the selection is drawn against the final range.
                m_timeline.UpdateSelection();

                m_timeline.LaunchQuery();

                if (VideoContent != null && VideoContent.PlaybackSequenceList != null)
                {
                    m_timeline.AcceptSequences(cameraGuid, begin, end, VideoContent.PlaybackSequenceList);
                }


                //If the timeline is already visible, start the refresh timers upon beginning live playback.
                if (m_mainGrid.Visibility == System.Windows.Visibility.Visible)
                {
                    // When the grid is not visible yet, OnTimelineControlsIsVisibleChanged starts
                    // the timers once it is shown.
                    StartRefreshTimers();
                }
            }
            else
            {
                StopRefreshTimers();
            }
        }

        /// <summary>
        /// Retrieves the video synchronizer contained in the shared component.
        /// </summary>
        private void RetrieveVideoSynchronizer()
        {
            var context = DataContext as IMonitorContext;

            //Return if the synchronizer was already retrieved, or if we don't have a valid monitor context.
            if (m_videoSynchronizer != null || context == null || context.Monitor == null)
            {
                return;
            }

            // If no synchronizer of that type exists the field stays null, and the next
            // DataContext change or Update tries again. Once set, it is subscribed once and not
            // looked up again.
            m_videoSynchronizer = context.Monitor.SharedComponents[SharedComponents.VideoSynchronizer].FirstOrDefault() as VideoSynchronizer;
            SubscribeVideoSynchronizer();
        }

        /// <summary>
        /// Sets the bindings.
        /// </summary>
        private void SetBindings()
        {
            var binding = new Binding { Source = this, Path = new PropertyPath("Workspace.Options[Visuals].DisplayTilesOverlayButtons") };
            SetBinding(DisplayTilesOverlayButtonsProperty, binding);
        }

        /// <summary>
        /// Sets the Looping state
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        private void SetLooping(DateTime start, DateTime end)
        {
            // A selection that starts at or after now disables looping instead of setting a loop
            // range.
            if (start >= DateTime.UtcNow)
            {
                m_timeline.IsLoopEnabled = false;
                return;
            }

            if (VideoContent != null)
            {
                VideoContent.SetLooping(m_timeline.SelectionStart, m_timeline.SelectionEnd);
            }
        }

        /// <summary>
        /// Starts the refresh timers.
        /// </summary>
        private void StartRefreshTimers()
        {
            // Each handler runs once right away so the first refresh does not wait a full period
            // (up to 20 s for events).
            OnTimerTimeRange(this, new EventArgs());
            m_timerTimeRange = StartTimer(m_timerTimeRange, new TimeSpan(0, 0, 0, 0, TimeRangeRefreshRate), OnTimerTimeRange);

            OnTimerSequenceList(this, new EventArgs());
            m_timerSequenceList = StartTimer(m_timerSequenceList, new TimeSpan(0, 0, 0, SequenceRefreshRate), OnTimerSequenceList);

            OnTimerEvents(this, new EventArgs());
            m_timerEvents = StartTimer(m_timerEvents, new TimeSpan(0, 0, 0, EventsRefreshRate), OnTimerEvents);
        }

        /// <summary>
        /// Starts the timer.
        /// </summary>
        /// <param name="timer">The timer.</param>
        /// <param name="timespan">The timespan.</param>
        /// <param name="handler">The handler.</param>
        private DispatcherTimer StartTimer(DispatcherTimer timer, TimeSpan timespan, EventHandler handler)
        {
            if (timer == null)
            {
                // This DispatcherTimer constructor starts the timer immediately. An existing timer
                // keeps its interval and is only restarted if stopped.
                timer = new DispatcherTimer(timespan, DispatcherPriority.Normal, handler, Dispatcher);
            }
            else if (!timer.IsEnabled)
            {
                timer.Start();
            }
            return timer;
        }

        /// <summary>
        /// Stops the refresh timers.
        /// </summary>
        private void StopRefreshTimers()
        {
            StopTimer(m_timerSequenceList);
            StopTimer(m_timerEvents);
            StopTimer(m_timerTimeRange);
        }

        /// <summary>
        /// Stops the timer.
        /// </summary>
        /// <param name="timer">The timer.</param>
        private void StopTimer(DispatcherTimer timer)
        {
            if (timer != null && timer.IsEnabled)
            {
                timer.Stop();
            }
        }

        //This timer is used so that if the cursor is dragged slowly, OnTimelineCursorDragCompleted is never called while OnTimelineCursorDragging is.
        //This effectively acts as a cap on how many times OnTimelineCursorDragging occurs while the cursor drags.
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        private void OnTimerSeek(object sender, EventArgs e)
        {
            if (VideoContent == null)
            {
                return;
            }

            if (!m_seekNeeded)
            {
                return;
            }

            // Seeks this tile to the latest cursor position recorded during the drag.
            Seek(VideoContent, m_datetimeSeek);

            // Ctrl+Shift is read at tick time, not at drag start.
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) &&
                (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
            { 
                TileLayoutHelper.ForeachContent<IVideoContent>(Workspace, delegate(IVideoContent videoContent)
                                                                          {
                                                                              if (videoContent != VideoContent)
                                                                              {
                                                                                  Seek(videoContent, m_datetimeSeek);
                                                                              }
                                                                          });
            }

            // The following ticks do nothing until m_seekNeeded is set again.
            m_seekNeeded = false;
        }

        /// <summary>
        /// Subscribes the video synchronizer.
        /// </summary>
        private void SubscribeVideoSynchronizer()
        {
            if (m_videoSynchronizer == null)
            {
                return;
            }

            m_videoSynchronizer.TimelineSnapToCursorChanged += OnSynchronizerTimelineSnapToCursorChanged;
            m_videoSynchronizer.TimelineMovingChanged += OnSynchronizerTimelineMovingChanged;
        }

        /// <summary>
        /// Updates the control state.
        /// </summary>
        private void UpdateControlState()
        {
            // An exiting content keeps its last displayed state.
            if (VideoContent != null && VideoContent.State == VideoState.Exit)
            {
                return;
            }

            CurrentState = PlaybackControlHelper.RetrievePlaybackState(Workspace, VideoContent);
            UpdateSlowMotionButton();
        }

        /// <summary>
        /// Updates the timeline.
        /// </summary>
        private void UpdateTimeline()
        {
            if (m_bInitialized)
            {
                return;
            }

            m_bInitialized = true;

            m_timeline.Initialize(Workspace);

            m_timeline.TimeRangeChanged += OnTimelineTimeRangeChanged;
            m_timeline.CursorDragStarted += OnTimelineCursorDragStarted;
            m_timeline.CursorDragCompleted += OnTimelineCursorDragCompleted;
            m_timeline.CurrentTimeManuallyChanged += OnTimelineCurrentTimeManuallyChanged;
        }

        /// <summary>
        /// Updates the play button.
        /// </summary>
        private void UpdateSlowMotionButton()
        {
            if (VideoContent == null)
            {
                return;
            }

            IsSlowMotion = PlaybackHelper.IsSlowMotion(VideoContent.PlaybackSpeed);
        }

        /// <summary>
        /// Updates the state.
        /// </summary>
        private void UpdateState()
        {
            UpdateControlState();
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when [current data changed].
        /// </summary>
        protected override void OnCurrentDataChanged()
        {
            base.OnCurrentDataChanged();

            // The old content is unsubscribed before VideoContent is replaced. SubscribeContent
            // and UnsubscribeContent must stay symmetric.
            UnsubscribeContent(VideoContent);

            VideoContent = CurrentData as IVideoContent;
            IsVideoControlEnabled = VideoContent != null;

            SubscribeContent(VideoContent);
            // Coercion depends on VideoContent.IsPluginCamera, which the property system does not
            // track, so it is re-run after each content change.
            CoerceValue(DisplayTilesOverlayButtonsProperty);
        }

        /// <summary>
        /// Occurs when visual parent is changed.
        /// </summary>
        /// <param name="oldParent">
        /// The old parent.
        /// </param>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            Lantedor.Synergis.Tiles.Tile parentTile = Lantedor.Synergis.Tiles.Tile.RetrieveTileFromVisualTree(this);
            if (parentTile != null)
            {
                // The binding follows the parent tile's DisplayAutoHideControls. The controls are
                // shown when that path cannot be resolved.
                var binding = new Binding("DisplayAutoHideControls") { Source = parentTile, FallbackValue = true };
                this.SetBinding(DisplayAutoHideControlsProperty, binding);
            }
            else
            {
                // Detached from any tile, the bindings are dropped.
                BindingOperations.ClearBinding(this, DisplayAutoHideControlsProperty);
                BindingOperations.ClearBinding(m_timeline, HeightProperty);
            }
        }

        /// <summary>
        /// Listen to state events.
        /// </summary>
        /// <param name="content">Video content to subscribe.</param>
        private void SubscribeContent(IVideoContent content)
        {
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
                content.PlaybackBufferReady += OnPlaybackBufferReady;
            }

            // Time changes come from the video content, or from Data when it is a non-video
            // playback content.
            IPlaybackContent timeContent = (VideoContent != null) ? VideoContent : (Data as IPlaybackContent);
            if (timeContent != null)
            {
                timeContent.CurrentTimeChanged += OnVideoContentVideoTimeChanged;
            }
        }


        private void OnPlaybackBufferReady(object sender, EventArgs e)
        {
            if (VideoContent == null)
            {
                return;
            }

            var content = VideoContent;
            var camera = content.Camera;

            // Content and camera are captured before the asynchronous call so the callback uses
            // them even if VideoContent changes meanwhile. The result is marshalled to the
            // dispatcher before the timeline is touched.
            content.BeginGetVideoCache(ar => Dispatcher.BeginInvoke(new Action(() =>
            {
                m_videoCache = content.EndGetVideoCache(ar);

                if (m_timeline != null && m_timeline.DataProvider != null)
                {
                    m_timeline.DataProvider.AcceptVideoCache(camera, m_videoCache);
                }
            })), null);
        }

        /// <summary>
        /// Occurs when [video content block camera updated].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnVideoContentBlockCameraUpdated(object sender, EventArgs e)
        {
            if (VideoContent != null)
            {
                m_timeline.DataProvider.AcceptBlockingRanges(VideoContent.Camera, VideoContent.BlockCameraRanges);
            }
        }

        /// <summary>
        /// Occurs when [video content overlay display mode changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnVideoContentOverlayDisplayModeChanged(object sender, EventArgs e)
        {
            EvaluateVisibility();
        }

        /// <summary>
        /// Occurs when [video content playback sequence list received].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Lantedor.Synergis.Common.Interfaces.Tiles.PlaybackSequenceListEventArgs" /> instance containing the event data.</param>
        private void OnVideoContentPlaybackSequenceListReceived(object sender, PlaybackSequenceListEventArgs e)
        {
            // While snapping, the timeline first takes the content range so the received sequences
            // are drawn into the current window. VideoContent is not null-checked because this
            // handler is only attached to a non-null content.
            if (m_timeline.IsSnapToCursor && VideoContent.BeginTime != DateTime.MinValue && VideoContent.EndTime != DateTime.MinValue)
            {
                m_timeline.BeginInit();
                m_timeline.BeginTime = VideoContent.BeginTime;
                m_timeline.EndTime = VideoContent.EndTime;
                m_timeline.EndInit();
            }

            m_timeline.AcceptSequences(e.Camera, e.StartTime, e.EndTime, e.SequenceList);
        }

        /// <summary>
        /// Called when the video speed changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void OnVideoContentPlaybackSpeedChanged(object sender, EventArgs e)
        {
            if (VideoContent == null)
            {
                return;
            }

            UpdateState();

            // Rewind scrolls in preview mode and every other speed follows the cursor.
            m_timeline.AutoScrollMode = IsRewind ? SimplePlaybackTimeline.ScrollMode.Preview : SimplePlaybackTimeline.ScrollMode.Cursor;
        }

        /// <summary>
        /// Occurs when [video content seek next event].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnVideoContentSeekNextEvent(object sender, EventArgs e)
        {
            SeekNextEvent();
        }

        /// <summary>
        /// Occurs when [video content seek previous event].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnVideoContentSeekPreviousEvent(object sender, EventArgs e)
        {
            SeekPreviousEvent();
        }

        /// <summary>
        /// Occurs when [video content selection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnVideoContentSelectionChanged(object sender, EventArgs e)
        {
            DateTime start, stop;
            GetSelectionRange(out start, out stop);

            m_timeline.BeginInit();
            m_timeline.SelectionStart = VideoContent.SelectionStart;
            m_timeline.SelectionEnd = VideoContent.SelectionEnd;
            m_timeline.EndInit();
        }

        /// <summary>
        /// Called when the video state changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void OnVideoContentStateChanged(object sender, EventArgs e)
        {
            if (VideoContent != null)
            {
                UpdateState();
            }
        }

        /// <summary>
        /// Re-evaluate the time line range.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event parameters.</param>
        private void OnVideoContentTimelineRangeChanged(object sender, EventArgs e)
        {
            if (VideoContent.BeginTime == DateTime.MinValue || VideoContent.EndTime == DateTime.MinValue)
            {
                return;
            }

            m_timeline.BeginInit();
            m_timeline.BeginTime = VideoContent.BeginTime;
            m_timeline.EndTime = VideoContent.EndTime;
            m_timeline.EndInit();
            // Clears the flag set in OnTimelineTimeRangeChanged so the cursor follows the video
            // time again.
            m_isSettingTimelineRange = false;
        }

        /// <summary>
        /// Occurs when [video content video mode changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnVideoContentVideoModeChanged(object sender, EventArgs e)
        {
            // Going live jumps the cursor to now without seeking and ends looping. Auto-hide is
            // then re-applied, since live and playback visibility differ.
            if (VideoContent != null && VideoContent.VideoMode == VideoMode.Live)
            {
                m_disableSeek = true;
                m_timeline.CurrentTime = DateTime.UtcNow;
                m_disableSeek = false;
                VideoContent.IsLooping = false;
            }

            UpdateState();
            OnDisplayAutoHideControlsChanged();
        }

        /// <summary>
        /// Video time changed.
        /// </summary>
        private void OnVideoContentVideoTimeChanged(object sender, EventArgs e)
        {
            // In live mode the 100 ms range timer moves the cursor instead.
            if (VideoContent != null && VideoContent.VideoMode == VideoMode.Live)
            {
                return;
            }

            IPlaybackContent content = (VideoContent != null) ? VideoContent : (Data as IPlaybackContent);


            if (content != null)
            {
                // Leaves the cursor alone while the user drags it, while the timeline is seeking,
                // or while a user range change is pending, so playback does not pull it back.
                if (!m_timeline.IsDragging &&
                    !m_timeline.IsSeeking && !m_isSettingTimelineRange)
                {
                    m_timeline.CurrentTime = content.CurrentTime;
                }
            }
        }

        /// <summary>
        /// Event occuring if the current event's button is clicked".
        /// </summary>
        public void SeekNextEvent()
        {
            m_timeline.GetNextEvent();
        }

        /// <summary>
        /// Event occuring if the previous event's button is clicked".
        /// </summary>
        public void SeekPreviousEvent()
        {
            m_timeline.GetPreviousEvent();
        }

        /// <summary>
        /// Unsubscribe from state events.
        /// </summary>
        /// <param name="content">Video content to unsubscribe.</param>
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
                content.PlaybackBufferReady -= OnPlaybackBufferReady;
            }

            IPlaybackContent timeContent = (VideoContent != null) ? VideoContent : (Data as IPlaybackContent);
            if (timeContent != null)
            {
                timeContent.CurrentTimeChanged -= OnVideoContentVideoTimeChanged;
            }

            // Stops the drag seek timer as well, so a pending seek never targets the content that
            // replaces this one.
            StopTimer(m_timerSeek);
        }

        /// <summary>
        /// Occurs when [timeline current time changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        private void OnTimelineCurrentTimeChanged(object sender, EventArgs e)
        {
            var content = (VideoContent != null) ? VideoContent : (Data as IPlaybackContent);
            if (content == null)
            {
                return;
            }

            // When the time was pushed in from the content (OnVideoContentVideoTimeChanged), both
            // times are already equal, so no seek is issued and the two do not drive each other in
            // a loop.
            if (content.CurrentTime != m_timeline.CurrentTime)
            {
                // Only past times are copied to the content. A cursor placed in the future still
                // reaches Seek below.
                if (m_timeline.CurrentTime < DateTime.UtcNow)
                {
                    content.CurrentTime = m_timeline.CurrentTime;
                }

                if (!m_disableSeek)
                {
                    Seek(content, m_timeline.CurrentTime);

                    // Holding Ctrl+Shift applies the same seek to every other playback content in
                    // the layout. The keys are read when the event fires.
                    if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) &&
                        (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                    { 
                        TileLayoutHelper.ForeachContent<IPlaybackContent>(Workspace, delegate(IPlaybackContent playbackContent)
                                                                          {
                                                                              if (playbackContent != content)
                                                                              {
                                                                                  Seek(playbackContent, m_timeline.CurrentTime);
                                                                              }
                                                                          });
                    }
                }
            }

            UpdateState();
        }

        /// <summary>
        /// Occurs when [timeline cursor time changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        private void OnTimelineCursorTimeChanged(object sender, EventArgs e)
        {
            if (VideoContent == null && !(Data != null && Data is IPlaybackContent))
            {
                return;
            }
            if (m_timeline.IsDragging &&
                m_datetimeSeek != m_timeline.CursorTime)
            {
                // Tracks the cursor only while dragging. This is the target for both the drag
                // timer and the final seek on drag completion.
                m_datetimeSeek = m_timeline.CursorTime;
                m_seekNeeded = true;
            }
        }

        /// <summary>
        /// Occurs when [timeline controls is visible changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        private void OnTimelineControlsIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Timers run only while the grid is Visible. The grid's own Visibility value decides
            // this, not the event's new value.
            if (m_mainGrid.Visibility == System.Windows.Visibility.Visible)
            {
                StartRefreshTimers();
            }
            else
            {
                StopRefreshTimers();
            }
        }

        /// <summary>
        /// Occurs when [timeline selection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnTimelineSelectionChanged(object sender, EventArgs e)
        {
            if (VideoContent != null)
            {
                SetLooping(m_timeline.SelectionStart, m_timeline.SelectionEnd);
            }
        }

        /// <summary>
        /// Occurs when [timeline moving start].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnTimelineMovingStarted(object sender, EventArgs e)
        {
            //We need to notify the video synchronizer that the timeline has started or stopped moving.
            if (VideoContent != null && VideoContent.SynchronizeVideo && m_videoSynchronizer != null)
            {
                // Only synchronized content reports moving to the synchronizer.
                m_videoSynchronizer.IsTimelineMoving = true;
            }
        }

        /// <summary>
        /// Occurs when [timeline moving completed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnTimelineMovingCompleted(object sender, EventArgs e)
        {
            //We need to notify the video synchronizer that the timeline has started or stopped moving.
            if (VideoContent != null && VideoContent.SynchronizeVideo && m_videoSynchronizer != null)
            {
                m_videoSynchronizer.IsTimelineMoving = false;
            }
        }

        /// <summary>
        /// Occurs when [timeline selection changing].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnTimelineSelectionChanging(object sender, EventArgs e)
        {
            if (VideoContent != null)
            {
                // Looping is on while a selection is being drawn. OnTimelineSelectionChanged then
                // sets the range or disables it.
                VideoContent.IsLooping = true;
            }
        }

        /// <summary>
        /// Occurs when [timeline cursor drag completed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        private void OnTimelineCursorDragCompleted(object sender, EventArgs e)
        {
            // Non-video playback data only gets its CurrentTime moved. No seek, pause or resume
            // applies to it.
            if (VideoContent == null && Data != null && Data is IPlaybackContent)
            {
                (Data as IPlaybackContent).CurrentTime = m_datetimeSeek;
            }

            if (VideoContent == null)
            {
                return;
            }

            // Stops the drag timer and clears the pending flag first, so a late tick cannot seek
            // after the final seek below.
            StopTimer(m_timerSeek);
            m_seekNeeded = false;

            
            Seek(VideoContent, m_datetimeSeek);

            // Resumes the other tiles that were paused by a Ctrl+Shift drag and were listed as
            // playing.
            if (m_playingBeforeDragContents.Count > 0)
            {
                TileLayoutHelper.ForeachContent<IVideoContent>(Workspace, delegate(IVideoContent videoContent)
                {
                    if (m_playingBeforeDragContents.Contains(videoContent))
                    {
                        videoContent.Resume();
                    }
                });
            }
            

            // Resumes this content only if it was playing or rewinding when the drag began.
            if (m_wasPlayingBeforeDrag)
            {
                VideoContent.Resume();
                m_wasPlayingBeforeDrag = false;
            }
        }

        /// <summary>
        /// Occurs when [timeline current time manually changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnTimelineCurrentTimeManuallyChanged(object sender, EventArgs e)
        {
            //This is the place to call Seek if one only want a seek when clicking in the timeline, and not dragging the cursor, to be used instead of the Cursor Drag Completed.
        }

        /// <summary>
        /// Occurs when [timeline snap to cursor changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnTimelineSnapToCursorChanged(object sender, EventArgs e)
        {
            if (VideoContent != null && m_videoSynchronizer != null && VideoContent.SynchronizeVideo)
            {
                // Only synchronized content publishes its snap state.
                m_videoSynchronizer.IsTimelineSnapToCursor = m_timeline.IsSnapToCursor;
            }
        }

        /// <summary>
        /// Timeline time range changed.
        /// </summary>
        private void OnTimelineTimeRangeChanged(object sender, EventArgs e)
        {
            if (VideoContent != null)
            {
                if (!VideoContent.IsPartOfASequentialPlayback)
                {
                    // Stops OnVideoContentVideoTimeChanged from moving the cursor until
                    // OnVideoContentTimelineRangeChanged clears the flag. Sequential playback
                    // never sets it.
                    m_isSettingTimelineRange = true;
                }

                VideoContent.BeginTime = m_timeline.BeginTime;
                VideoContent.EndTime = m_timeline.EndTime;

                VideoContent.NotifyTimelineRangeChanged();
            }
        }


        /// <summary>
        /// Handles the timeline cursor drag start event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        private void OnTimelineCursorDragStarted(object sender, EventArgs e)
        {
            if (VideoContent != null)
            {
                // Recorded before Pause so the drag-completed handler knows whether to resume this
                // content.
                m_wasPlayingBeforeDrag = VideoContent.State == VideoState.Play || VideoContent.State == VideoState.Rewind;

                VideoContent.Pause();

                if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) &&
                    (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                {
                    // Entries come only from a drag started with Ctrl+Shift held.
                    // OnTimelineCursorDragCompleted resumes them.
                    m_playingBeforeDragContents.Clear();
                    TileLayoutHelper.ForeachContent<IVideoContent>(Workspace, delegate(IVideoContent videoContent)
                    {
                        if (videoContent != VideoContent)
                        {
                            if (videoContent.State == VideoState.Play || videoContent.State == VideoState.Rewind)
                            {
                                m_playingBeforeDragContents.Add(videoContent);
                            }
                            videoContent.Pause();
                        }
                    });
                }

                // Arms the drag seek timer with the cursor position at drag start.
                // OnTimelineCursorTimeChanged keeps m_datetimeSeek current while the drag lasts.
                m_seekNeeded = true;
                m_datetimeSeek = m_timeline.CursorTime;
                m_timerSeek = StartTimer(m_timerSeek, new TimeSpan(0, 0, 0, 0, DragSeekRefreshRate), OnTimerSeek);
            }
        }

        /// <summary>
        /// Called when exception occurred from controls.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Lantedor.Threading.ExceptionEventArgs"/> instance containing the event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        private void OnTimelineExceptionOccurred(object sender, ExceptionEventArgs e)
        {
            if (VideoContent != null && e.Exception != null)
            {
                VideoContent.ShowException(e.Exception);
            }
        }

        /// <summary>
        /// Called when snap to cursor state changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnSynchronizerTimelineSnapToCursorChanged(object sender, EventArgs e)
        {
            // Only a switch to off is copied from the synchronizer. Switching snap on in another
            // tile never turns it on here.
            if (VideoContent != null && VideoContent.SynchronizeVideo && m_videoSynchronizer != null && !m_videoSynchronizer.IsTimelineSnapToCursor)
            {
                m_timeline.IsSnapToCursor = m_videoSynchronizer.IsTimelineSnapToCursor;
            }
        }

        /// <summary>
        /// Called when timeline is currently moving state changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnSynchronizerTimelineMovingChanged(object sender, EventArgs e)
        {
            if (VideoContent != null && VideoContent.SynchronizeVideo && m_videoSynchronizer != null)
            {
                // Mirrors another synchronized tile's drag into IsDragging. This also suppresses
                // cursor following and sequence refresh in this tile.
                m_timeline.IsDragging = m_videoSynchronizer.IsTimelineMoving;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StopRefreshTimers();
                UnsubscribeContent(VideoContent);
                if (m_videoSynchronizer != null)
                {
                    m_videoSynchronizer.TimelineSnapToCursorChanged -= OnSynchronizerTimelineSnapToCursorChanged;
                    m_videoSynchronizer.TimelineMovingChanged -= OnSynchronizerTimelineMovingChanged;
                }

                // Nulled so a second Dispose skips it.
                if (m_tileControlsExpander != null)
                {
                    m_tileControlsExpander.Dispose();
                    m_tileControlsExpander = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
