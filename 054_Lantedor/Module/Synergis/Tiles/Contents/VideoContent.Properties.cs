// The generated piece of VideoContent that the checkout lost: its dependency properties, written from their uses
// (the interfaces it implements and the OnProperty...Changed callbacks of VideoContent.cs): each dependency property
// has the callback VideoContent.cs holds for it; the events are the ones its handlers raise.
using System;
using System.Windows;
using Lantedor.Diagnostics.Logging;
using Lantedor.Epsilon.ModuleVideo.Contents;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Codec.Dewarping.LensProperties;
using Lantedor.Media.Core;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using VideoState = Lantedor.Synergis.Common.Enumerations.VideoState;
using VideoMode = Lantedor.Sentinel.Common.Config.Enumerations.VideoMode;

namespace Lantedor.Synergis.Tiles.Contents
{
    public partial class VideoContent
    {
        /// <summary>
        /// Register needs a default of exactly the declared type, or it throws and the static
        /// initialisation of VideoContent fails. Size.Empty reports IsEmpty as true, unlike a 0 by
        /// 0 size, so readers can tell "no size yet" from a real size. RenderingDimension has no
        /// callback, so changing it runs nothing beyond WPF's own notification.
        /// </summary>
        public static readonly DependencyProperty RenderingDimensionProperty =
            DependencyProperty.Register(nameof(RenderingDimension), typeof(Size), typeof(VideoContent), new PropertyMetadata(Size.Empty));

        /// <summary>
        /// WPF calls OnPropertySynchronizeVideoChanged only when the effective value really
        /// changes, so setting true twice in a row runs it once.
        /// </summary>
        public static readonly DependencyProperty SynchronizeVideoProperty =
            DependencyProperty.Register(nameof(SynchronizeVideo), typeof(bool), typeof(VideoContent), new PropertyMetadata(false, OnPropertySynchronizeVideoChanged));

        /// <summary>
        /// These two flags have no callback: setting them runs nothing, and readers simply see the
        /// new value.
        /// </summary>
        public static readonly DependencyProperty IsPartOfALiveSequenceProperty =
            DependencyProperty.Register(nameof(IsPartOfALiveSequence), typeof(bool), typeof(VideoContent), new PropertyMetadata(false));

        public static readonly DependencyProperty IsPartOfASequentialPlaybackProperty =
            DependencyProperty.Register(nameof(IsPartOfASequentialPlayback), typeof(bool), typeof(VideoContent), new PropertyMetadata(false));

        /// <summary>The size the video is rendered at in the tile.</summary>
        public Size RenderingDimension
        {
            // Keep the wrappers as bare GetValue/SetValue calls. Bindings, styles and animations
            // write through SetValue directly, so any logic placed in a setter would be skipped
            // for them; such logic belongs in the change or coerce callback.
            get { return (Size)GetValue(RenderingDimensionProperty); }
            set { SetValue(RenderingDimensionProperty, value); }
        }

        /// <summary>True when the tile's playback follows the other synchronized tiles.</summary>
        public bool SynchronizeVideo
        {
            // The unboxing cast cannot fail, because SetValue rejects a value that is not a bool
            // with an ArgumentException before it is stored.
            get { return (bool)GetValue(SynchronizeVideoProperty); }
            set { SetValue(SynchronizeVideoProperty, value); }
        }

        /// <summary>True when the content is a camera of a live sequence.</summary>
        public bool IsPartOfALiveSequence
        {
            get { return (bool)GetValue(IsPartOfALiveSequenceProperty); }
            set { SetValue(IsPartOfALiveSequenceProperty, value); }
        }

        /// <summary>True when the content is a camera of a sequential playback.</summary>
        public bool IsPartOfASequentialPlayback
        {
            get { return (bool)GetValue(IsPartOfASequentialPlaybackProperty); }
            set { SetValue(IsPartOfASequentialPlaybackProperty, value); }
        }

        /// <summary>True when the system's licence allows playing recorded video back (the playback licence check).</summary>
        public virtual bool IsPlaybackAvailable => FeatureAvailabilityManager.Instance.IsAvailable(FeatureAvailabilityGuids.HasLicenseAllowVideoPlayback);

        /// <summary>True when the content can be sent to a remote workspace; a camera can.</summary>
        public virtual bool IsRemotable => true;

        /// <summary>True when the content's video can be exported: recorded video, so only where playback is.</summary>
        public virtual bool CanExportVideo => IsPlaybackAvailable;

        /// <summary>
        /// Each DateTime property reads DateTime.MinValue until it is set, and each change runs its
        /// own callback. For example, moving CurrentTime from MinValue to a real time runs
        /// OnPropertyCurrentTimeChanged once.
        /// </summary>
        public static readonly DependencyProperty BeginTimeProperty =
            DependencyProperty.Register(nameof(BeginTime), typeof(DateTime), typeof(VideoContent), new PropertyMetadata(DateTime.MinValue, OnPropertyBeginTimeChanged));

        public static readonly DependencyProperty EndTimeProperty =
            DependencyProperty.Register(nameof(EndTime), typeof(DateTime), typeof(VideoContent), new PropertyMetadata(DateTime.MinValue, OnPropertyEndTimeChanged));

        public static readonly DependencyProperty CurrentTimeProperty =
            DependencyProperty.Register(nameof(CurrentTime), typeof(DateTime), typeof(VideoContent), new PropertyMetadata(DateTime.MinValue, OnPropertyCurrentTimeChanged));

        public static readonly DependencyProperty VideoTimeProperty =
            DependencyProperty.Register(nameof(VideoTime), typeof(DateTime), typeof(VideoContent), new PropertyMetadata(DateTime.MinValue, OnPropertyVideoTimeChanged));

        public static readonly DependencyProperty SelectionStartProperty =
            DependencyProperty.Register(nameof(SelectionStart), typeof(DateTime), typeof(VideoContent), new PropertyMetadata(DateTime.MinValue, OnPropertySelectionStartChanged));

        public static readonly DependencyProperty SelectionEndProperty =
            DependencyProperty.Register(nameof(SelectionEnd), typeof(DateTime), typeof(VideoContent), new PropertyMetadata(DateTime.MinValue, OnPropertySelectionEndChanged));

        /// <summary>
        /// The third argument is a coerce callback: WPF passes every new value through it before
        /// storing, and the getter returns the coerced value. Example: setting true while the
        /// callback yields false leaves the property reading false, and since the effective value
        /// is unchanged the change callback does not run. Calling
        /// CoerceValue(CanAddBookmarkProperty) re-runs the coercion against the last value set.
        /// </summary>
        public static readonly DependencyProperty CanAddBookmarkProperty =
            DependencyProperty.Register(nameof(CanAddBookmark), typeof(bool), typeof(VideoContent), new PropertyMetadata(false, OnPropertyCanAddBookmarkChanged, OnPropertyCanAddBookmarkCoerceValue));

        public static readonly DependencyProperty CanListenProperty =
            DependencyProperty.Register(nameof(CanListen), typeof(bool), typeof(VideoContent), new PropertyMetadata(false, OnPropertyCanListenChanged));

        /// <summary>
        /// Coerced like CanAddBookmark, so a true set here may read back false.
        /// </summary>
        public static readonly DependencyProperty CanSaveAndPrintSnapshotsProperty =
            DependencyProperty.Register(nameof(CanSaveAndPrintSnapshots), typeof(bool), typeof(VideoContent), new PropertyMetadata(false, OnPropertyCanSaveAndPrintSnapshotsChanged, OnPropertyCanSaveAndPrintSnapshotsCoerceValue));

        public static readonly DependencyProperty CanTalkProperty =
            DependencyProperty.Register(nameof(CanTalk), typeof(bool), typeof(VideoContent), new PropertyMetadata(false, OnPropertyCanTalkChanged));

        public static readonly DependencyProperty IsBlockedProperty =
            DependencyProperty.Register(nameof(IsBlocked), typeof(bool), typeof(VideoContent), new PropertyMetadata(false, OnPropertyIsBlockedChanged));

        public static readonly DependencyProperty IsListeningProperty =
            DependencyProperty.Register(nameof(IsListening), typeof(bool), typeof(VideoContent), new PropertyMetadata(false, OnPropertyIsListeningChanged));

        public static readonly DependencyProperty IsLoopingProperty =
            DependencyProperty.Register(nameof(IsLooping), typeof(bool), typeof(VideoContent), new PropertyMetadata(false, OnPropertyIsLoopingChanged));

        public static readonly DependencyProperty IsTalkingProperty =
            DependencyProperty.Register(nameof(IsTalking), typeof(bool), typeof(VideoContent), new PropertyMetadata(false, OnPropertyIsTalkingChanged));

        /// <summary>
        /// Speed starts at 1.0. The literal must stay a double, since an int default for a double
        /// property makes Register throw.
        /// </summary>
        public static readonly DependencyProperty PlaybackSpeedProperty =
            DependencyProperty.Register(nameof(PlaybackSpeed), typeof(double), typeof(VideoContent), new PropertyMetadata(1.0, OnPropertyPlaybackSpeedChanged));

        /// <summary>
        /// Reads Guid.Empty until an owner is set.
        /// </summary>
        public static readonly DependencyProperty PtzLockOwnerProperty =
            DependencyProperty.Register(nameof(PtzLockOwner), typeof(Guid), typeof(VideoContent), new PropertyMetadata(Guid.Empty, OnPropertyPtzLockOwnerChanged));

        /// <summary>
        /// Enum defaults are default(T), which is the member with value 0 of each enum whatever its
        /// name; this also holds for OverlayDisplayMode and ViewingMode below.
        /// </summary>
        public static readonly DependencyProperty RunningStateProperty =
            DependencyProperty.Register(nameof(RunningState), typeof(RunningState), typeof(VideoContent), new PropertyMetadata(default(RunningState), OnPropertyRunningStateChanged));

        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register(nameof(State), typeof(VideoState), typeof(VideoContent), new PropertyMetadata(default(VideoState), OnPropertyStateChanged));

        public static readonly DependencyProperty StreamUsageProperty =
            DependencyProperty.Register(nameof(StreamUsage), typeof(StreamUsage), typeof(VideoContent), new PropertyMetadata(default(StreamUsage), OnPropertyStreamUsageChanged));

        /// <summary>
        /// VideoMode is also coerced, so the stored mode may differ from the one set. The alias at
        /// the top fixes the type to the Config enumeration's VideoMode.
        /// </summary>
        public static readonly DependencyProperty VideoModeProperty =
            DependencyProperty.Register(nameof(VideoMode), typeof(VideoMode), typeof(VideoContent), new PropertyMetadata(default(VideoMode), OnPropertyVideoModeChanged, OnPropertyVideoModeCoerceValue));

        /// <summary>
        /// This callback is named OnPropertyDimensionChanged, and several below (Tailing, Ptz,
        /// DigitalZoom) also drop part of their property's name. Renaming a property therefore does
        /// not lead to its callback by name.
        /// </summary>
        public static readonly DependencyProperty StreamDimensionProperty =
            DependencyProperty.Register(nameof(StreamDimension), typeof(Size), typeof(VideoContent), new PropertyMetadata(Size.Empty, OnPropertyDimensionChanged));

        /// <summary>
        /// Rect.Empty is the default, so an unset view window reports IsEmpty as true rather than
        /// being a zero rectangle at the origin.
        /// </summary>
        public static readonly DependencyProperty ViewWindowProperty =
            DependencyProperty.Register(nameof(ViewWindow), typeof(Rect), typeof(VideoContent), new PropertyMetadata(Rect.Empty, OnPropertyViewWindowChanged));

        public static readonly DependencyProperty IsTailingActivatedProperty =
            DependencyProperty.Register(nameof(IsTailingActivated), typeof(bool), typeof(VideoContent), new PropertyMetadata(false, OnPropertyTailingChanged));

        public static readonly DependencyProperty IsPtzProperty =
            DependencyProperty.Register(nameof(IsPtz), typeof(bool), typeof(VideoContent), new PropertyMetadata(false, OnPropertyPtzChanged));

        public static readonly DependencyProperty OverlayDisplayModeProperty =
            DependencyProperty.Register(nameof(OverlayDisplayMode), typeof(OverlayDisplayMode), typeof(VideoContent), new PropertyMetadata(default(OverlayDisplayMode), OnPropertyOverlayDisplayModeChanged));

        /// <summary>
        /// IsDigitalZoomActive and IsDigitalPtz are separate flags with separate callbacks; setting
        /// both runs two callbacks, in the order they are set.
        /// </summary>
        public static readonly DependencyProperty IsDigitalZoomActiveProperty =
            DependencyProperty.Register(nameof(IsDigitalZoomActive), typeof(bool), typeof(VideoContent), new PropertyMetadata(false, OnPropertyDigitalZoomChanged));

        public static readonly DependencyProperty IsDigitalPtzProperty =
            DependencyProperty.Register(nameof(IsDigitalPtz), typeof(bool), typeof(VideoContent), new PropertyMetadata(false, OnPropertyDigitalPtzChanged));

        public static readonly DependencyProperty ViewingModeProperty =
            DependencyProperty.Register(nameof(ViewingMode), typeof(ViewingMode), typeof(VideoContent), new PropertyMetadata(default(ViewingMode), OnPropertyViewingModeChanged));

        /// <summary>
        /// No coerce callback ties BeginTime to EndTime, so each can be set alone and in either
        /// order.
        /// </summary>
        public DateTime BeginTime
        {
            get { return (DateTime)GetValue(BeginTimeProperty); }
            set { SetValue(BeginTimeProperty, value); }
        }

        public DateTime EndTime
        {
            get { return (DateTime)GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        public DateTime CurrentTime
        {
            get { return (DateTime)GetValue(CurrentTimeProperty); }
            set { SetValue(CurrentTimeProperty, value); }
        }

        public DateTime VideoTime
        {
            get { return (DateTime)GetValue(VideoTimeProperty); }
            set { SetValue(VideoTimeProperty, value); }
        }

        /// <summary>
        /// SelectionStart and SelectionEnd each run their own callback. Setting a selection of
        /// 10:00 to 10:05 from nothing runs both, start first if it is set first.
        /// </summary>
        public DateTime SelectionStart
        {
            get { return (DateTime)GetValue(SelectionStartProperty); }
            set { SetValue(SelectionStartProperty, value); }
        }

        public DateTime SelectionEnd
        {
            get { return (DateTime)GetValue(SelectionEndProperty); }
            set { SetValue(SelectionEndProperty, value); }
        }

        /// <summary>
        /// Returns the coerced value, not necessarily the one last passed to the setter.
        /// </summary>
        public bool CanAddBookmark
        {
            get { return (bool)GetValue(CanAddBookmarkProperty); }
            set { SetValue(CanAddBookmarkProperty, value); }
        }

        public bool CanListen
        {
            get { return (bool)GetValue(CanListenProperty); }
            set { SetValue(CanListenProperty, value); }
        }

        public bool CanSaveAndPrintSnapshots
        {
            get { return (bool)GetValue(CanSaveAndPrintSnapshotsProperty); }
            set { SetValue(CanSaveAndPrintSnapshotsProperty, value); }
        }

        public bool CanTalk
        {
            get { return (bool)GetValue(CanTalkProperty); }
            set { SetValue(CanTalkProperty, value); }
        }

        public bool IsBlocked
        {
            get { return (bool)GetValue(IsBlockedProperty); }
            set { SetValue(IsBlockedProperty, value); }
        }

        public bool IsListening
        {
            get { return (bool)GetValue(IsListeningProperty); }
            set { SetValue(IsListeningProperty, value); }
        }

        public bool IsLooping
        {
            get { return (bool)GetValue(IsLoopingProperty); }
            set { SetValue(IsLoopingProperty, value); }
        }

        public bool IsTalking
        {
            get { return (bool)GetValue(IsTalkingProperty); }
            set { SetValue(IsTalkingProperty, value); }
        }

        /// <summary>
        /// SetValue with a boxed int would throw rather than convert, so callers must pass a
        /// double.
        /// </summary>
        public double PlaybackSpeed
        {
            get { return (double)GetValue(PlaybackSpeedProperty); }
            set { SetValue(PlaybackSpeedProperty, value); }
        }

        public Guid PtzLockOwner
        {
            get { return (Guid)GetValue(PtzLockOwnerProperty); }
            set { SetValue(PtzLockOwnerProperty, value); }
        }

        public RunningState RunningState
        {
            get { return (RunningState)GetValue(RunningStateProperty); }
            set { SetValue(RunningStateProperty, value); }
        }

        public VideoState State
        {
            get { return (VideoState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        public StreamUsage StreamUsage
        {
            get { return (StreamUsage)GetValue(StreamUsageProperty); }
            set { SetValue(StreamUsageProperty, value); }
        }

        public VideoMode VideoMode
        {
            get { return (VideoMode)GetValue(VideoModeProperty); }
            set { SetValue(VideoModeProperty, value); }
        }

        /// <summary>
        /// Size is a struct, so the getter returns a copy: change the copy and assign it back for
        /// the change to take effect.
        /// </summary>
        public Size StreamDimension
        {
            get { return (Size)GetValue(StreamDimensionProperty); }
            set { SetValue(StreamDimensionProperty, value); }
        }

        /// <summary>
        /// Rect is a struct too. Changing the fields of the returned copy leaves the property as it
        /// was; only assigning a new Rect through the setter updates it and runs
        /// OnPropertyViewWindowChanged.
        /// </summary>
        public Rect ViewWindow
        {
            get { return (Rect)GetValue(ViewWindowProperty); }
            set { SetValue(ViewWindowProperty, value); }
        }

        public bool IsTailingActivated
        {
            get { return (bool)GetValue(IsTailingActivatedProperty); }
            set { SetValue(IsTailingActivatedProperty, value); }
        }

        public bool IsPtz
        {
            get { return (bool)GetValue(IsPtzProperty); }
            set { SetValue(IsPtzProperty, value); }
        }

        public OverlayDisplayMode OverlayDisplayMode
        {
            get { return (OverlayDisplayMode)GetValue(OverlayDisplayModeProperty); }
            set { SetValue(OverlayDisplayModeProperty, value); }
        }

        public bool IsDigitalZoomActive
        {
            get { return (bool)GetValue(IsDigitalZoomActiveProperty); }
            set { SetValue(IsDigitalZoomActiveProperty, value); }
        }

        public bool IsDigitalPtz
        {
            get { return (bool)GetValue(IsDigitalPtzProperty); }
            set { SetValue(IsDigitalPtzProperty, value); }
        }

        public ViewingMode ViewingMode
        {
            get { return (ViewingMode)GetValue(ViewingModeProperty); }
            set { SetValue(ViewingModeProperty, value); }
        }

        /// <summary>
        /// Field-like events are null until someone subscribes, so they must be raised with a null
        /// check such as ?.Invoke. Only code of VideoContent itself can raise them.
        /// </summary>
        public event EventHandler BlockCameraUpdated;

        public event EventHandler DigitalPtzChanged;

        public event EventHandler DigitalZoomChanged;

        public event EventHandler IsListeningChanged;

        public event EventHandler IsLoopingChanged;

        public event EventHandler OverlayDisplayModeChanged;

        public event EventHandler PlaybackBufferReady;

        public event EventHandler PlaybackSpeedChanged;

        public event EventHandler PtzChanged;

        public event EventHandler RunningStateChanged;

        public event EventHandler StateChanged;

        public event EventHandler StreamUsageChanged;

        public event EventHandler SynchronizeVideoChanged;

        public event EventHandler TailingChanged;

        public event EventHandler VideoModeChanged;

        public event EventHandler ZoomChanged;

        public event EventHandler CurrentTimeChanged;

        public event EventHandler IsBlockedChanged;

        public event EventHandler IsTalkingChanged;

        public event EventHandler PlaybackSourceChanged;

        public event EventHandler PtzLockOwnerChanged;

        public event EventHandler SeekNextEvent;

        public event EventHandler SeekPreviousEvent;

        public event EventHandler SelectionChanged;

        public event EventHandler SelectionEndChanged;

        public event EventHandler SelectionStartChanged;

        public event EventHandler StreamDimensionChanged;

        public event EventHandler TimelineRangeChanged;

        public event EventHandler ToggleDigitalZoomCommand;

        /// <summary>
        /// VideoTimeChanged passes a bool, unlike the plain EventHandler events, so its handlers
        /// need the EventHandler&lt;bool&gt; signature.
        /// </summary>
        public event EventHandler<bool> VideoTimeChanged;

        /// <summary>
        /// The command events carry data: a Rect to zoom to, or PTZ command arguments.
        /// DigitalPtzCommand shares PTZCommand's argument type, so one handler method can serve
        /// both.
        /// </summary>
        public event EventHandler<Lantedor.EventArgs<Rect>> DigitalZoomToRegionCommand;

        public event EventHandler<PTZCommandEventArgs> PTZCommand;

        public event EventHandler<PTZCommandEventArgs> DigitalPtzCommand;

        public event EventHandler<ViewWindowChangedEventArgs> ViewWindowChanged;

        /// <summary>
        /// Camera and IsPaused have no callbacks, so changing either runs nothing by itself; Camera
        /// reads Guid.Empty until set.
        /// </summary>
        public static readonly DependencyProperty CameraProperty =
            DependencyProperty.Register(nameof(Camera), typeof(Guid), typeof(VideoContent), new PropertyMetadata(Guid.Empty));

        public static readonly DependencyProperty IsPausedProperty =
            DependencyProperty.Register(nameof(IsPaused), typeof(bool), typeof(VideoContent), new PropertyMetadata(false));

        /// <summary>The content's logger, created by each constructor.</summary>
        private IInstanceLogger m_logger;

        /// <summary>Set while values sent by the synchronization master are applied, so that no event goes out.</summary>
        private bool m_bSuspendEvents;

        /// <summary>The view window kept relative to the rendering size (null for none).</summary>
        private Rect? m_savedViewWindow;

        /// <summary>The PTZ commands of the content's camera.</summary>
        protected PtzVideoContentController m_ptzController;

        /// <summary>The camera the content shows.</summary>
        public Guid Camera
        {
            get { return (Guid)GetValue(CameraProperty); }
            set { SetValue(CameraProperty, value); }
        }

        /// <summary>True while playback is paused.</summary>
        public bool IsPaused
        {
            // IsPaused starts false, and setting it runs no callback, so any reaction to a pause
            // has to come from whatever reads or binds it.
            get { return (bool)GetValue(IsPausedProperty); }
            set { SetValue(IsPausedProperty, value); }
        }

        /// <summary>The viewer that shows the content, once a tile shows it.</summary>
        public IVideoViewer VideoViewer { get; set; }

        /// <summary>The Directory connection of the workspace the content is in.</summary>
        public IDatastoreProxy Proxy => (Workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)?.Proxy;
    }
}
