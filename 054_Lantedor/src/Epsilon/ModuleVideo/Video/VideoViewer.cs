/*
 * Hosts a media player proxy in a WPF control and drives it for a camera's live or recorded video,
 * or for a video file, turning player events into dependency properties, public events and a
 * status overlay. Callers first call Initialize with a workspace, then InitializeVideo or
 * InitializeVideoFile; these stop the previous session, build a player configuration and begin an
 * asynchronous initialization that completes on the dispatcher. Most commands are ignored until a
 * session has started, and Stop clears nearly all session state. Stream quality follows tile size
 * and zoom, and a change is made by switching to a live video prepared in the background.
 * Dispatcher timers delay short-lived status messages.
 */
namespace Lantedor.Epsilon.ModuleVideo.Video;

using Lantedor.Codec;
using Lantedor.Diagnostics.Logging;
using Lantedor.Epsilon.Common.Interfaces.Monitors;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleVideo.Services;
using Lantedor.HealthMonitoring;
using Lantedor.HealthMonitoring.Providers;
using Lantedor.Media;
using Lantedor.Media.BlockingCamera;
using Lantedor.Media.Core;
using Lantedor.Media.Core.Session;
using Lantedor.Media.Diagnostics;
using Lantedor.Media.Events;
using Lantedor.Media.Readers;
using Lantedor.Media.Rendering.Engine;
using Lantedor.Platform.Interfaces;
using Lantedor.Platform.Interfaces.Video;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Exceptions;
using Lantedor.Synergis.Common.Interfaces.Notifications;
using Lantedor.Synergis.Common.Interfaces.Options;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.DataModel.ProxyActions;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Tiles;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Synergis.Tiles.Layouts;
using Lantedor.Synergis.Windows.Data.Notifications;
using Lantedor.Threading.Tasks;
using Lantedor.Utils;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Video.IO;
using Lantedor.Video.IO.FileVersions;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Controls.EmoWindow;
using Lantedor.Workspace;
using Lantedor.Workspace.Options;
using Lantedor.Workspace.SharedComponents;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Image = System.Drawing.Image;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
using MediaMotionMapEventArgs = Lantedor.Media.Events.MotionMapEventArgs;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using MotionMapEventArgs = Lantedor.Sentinel.Common.Interfaces.Video.MotionMapEventArgs;
using Size = System.Windows.Size;
using StreamUsage = Lantedor.Synergis.Common.Enumerations.StreamUsage;
using VideoState = Lantedor.Synergis.Common.Enumerations.VideoState;

/// <summary>
/// Displays the live or playback video of a camera or of a video file.
/// </summary>
/// <seealso cref="T:System.IDisposable"/>
/// <seealso cref="T:System.Windows.Controls.UserControl"/>
/// <seealso cref="T:Lantedor.Sentinel.Common.Interfaces.Video.IVideoViewer"/>
public partial class VideoViewer : UserControl, IVideoViewer, IDisposable, IWorkspaceExtension, IRtpPacketStatusProvider, IHealthStatusProvider
{
    /// <summary>
    /// The height of a stream at resolution 720p
    /// </summary>
    private const double Height720p = 720d;

    /// <summary>
    /// The {number of pixels} at resolution 720p
    /// </summary>
    private const double NumberOfPixels720p = 921600d;

    /// <summary>
    /// Length of a stream in X native pixels needed to be considered resolution 720p
    /// </summary>
    private const double Width720p = 1280d;

    /// <summary>
    /// The empty cache list returned when no video cache is available
    /// </summary>
    private readonly List<IDateTimeRange> m_defaultCachingList = new();

    /// <summary>
    /// The buffering message refresh timer
    /// </summary>
    private readonly DispatcherTimer m_timerBufferingDisplay;

    /// <summary>
    /// The no video message assessment timer
    /// </summary>
    private readonly DispatcherTimer m_timerNoVideoDisplay;

    /// <summary>
    /// The timer to show details button
    /// </summary>
    private readonly DispatcherTimer m_timerDetailsButton;

    /// <summary>
    /// The stream usage warning timer
    /// </summary>
    private readonly DispatcherTimer m_timerStreamUsageWarning;

    /// <summary>
    /// The streaming status timer
    /// </summary>
    private readonly DispatcherTimer m_timerStreamingStatus;

    /// <summary>
    /// Times player initialization from BeginInitialize to the completion callback. It is also
    /// reused for the audio recorder setup and for Resume, and each use resets or restarts it
    /// before timing.
    /// </summary>
    private readonly Stopwatch m_performanceStopWatch = new();
    /// <summary>
    /// Status overlay view holding the video message, the status list, errors and the Reconnect and
    /// ShowDetails buttons. It is created with the control and subscribed in the constructor, and
    /// Initialize places it in the status host, so it lives as long as the viewer.
    /// </summary>
    private readonly VideoStatus m_videoStatusDisplay = new();

    /// <summary>
    /// Created in Initialize and copied into every player configuration built here, so Initialize
    /// must run before a configuration is built. Dispose disposes it and clears it.
    /// </summary>
    private ViewboxCompositor m_compositor;

    /// <summary>
    /// Timestamp of the last frame that OnFrameReceived accepted. DateTime.MinValue means no frame
    /// since the last Stop, and CanBlockUnblockCamera then falls back to the live camera check.
    /// </summary>
    private DateTime m_currentFrameTime = DateTime.MinValue;
    /// <summary>
    /// Time passed to the last Seek. DateTime.MinValue marks the viewer as live, and the Reconnect
    /// button uses that to choose between live and playback reconnection. SwitchToLive and Stop
    /// reset it to MinValue.
    /// </summary>
    private DateTime m_lastSeekTime = DateTime.MinValue;

    /// <summary>
    /// Sends captured audio to the camera. It is reinitialized for each camera with that camera's
    /// audio-out stream, and the result of that initialization decides whether transmission is
    /// supported.
    /// </summary>
    private AudioRecorder m_audioRecorder = new();
    /// <summary>
    /// Static, so every viewer shares it. Once any viewer shows the stream usage warning, no viewer
    /// shows it again until a Stop on some viewer resets it.
    /// </summary>
    private static bool m_streamUsageWarningDisplayed;

    /// <summary>
    /// Last reception state set through IsAudioReceptionEnabled. AudioStreamChanged compares
    /// audio-in URLs only while it is true, and ReconnectLiveVideo restores it after reconnecting.
    /// </summary>
    private bool m_audioReceptionEnabled;
    /// <summary>
    /// For cameras this is copied from the initializeAudio request; for files it comes from whether
    /// the file has an audio track.
    /// </summary>
    private bool m_audioReceptionSupported;
    /// <summary>
    /// Whether the recorder was last started. AudioStreamChanged compares audio-out URLs only while
    /// it is true, and ReconnectLiveVideo restores it.
    /// </summary>
    private bool m_audioTransmissionEnabled;
    /// <summary>
    /// Result of AudioRecorder.Initialize for the current camera. The IsAudioTransmissionEnabled
    /// setter does nothing while it is false.
    /// </summary>
    private bool m_audioTransmissionSupported;

    /// <summary>
    /// Blocking ranges plus the user's security level, taken from the player's BlockCameraUpdated
    /// event. It is null until the first update and again after Stop.
    /// </summary>
    private MediaBlockingConfiguration m_blockingConfiguration;

    /// <summary>
    /// Camera currently shown. It is null for file sessions and after Stop, and many handlers check
    /// it to tell camera sessions from file sessions.
    /// </summary>
    private IBOCamera m_boCamera;
    /// <summary>
    /// URLs captured when a camera session starts or switches. AnyStreamChanged and
    /// AudioStreamChanged compare them with the camera's current streams to decide whether a
    /// reconnect is needed.
    /// </summary>
    private string m_currentAudioInUrl;
    private string m_currentAudioOutUrl;
    private string m_currentVideoUrl;

    /// <summary>
    /// Set by SetViewWindow and cleared by ClearViewWindow and Stop. While it is set, an
    /// AutomaticResolution usage always resolves to HighQualityFullSpeed.
    /// </summary>
    private bool m_digitalZoomEnabled;
    /// <summary>
    /// The caller's live caching request, already combined with the playback privilege check. The
    /// player only turns caching on when the static IsLiveCachingSupported is also true.
    /// </summary>
    private bool m_enableLiveCaching;
    /// <summary>
    /// Camera guid kept separately from m_boCamera; privilege checks and entity event matching read
    /// it, and Stop sets it to Guid.Empty.
    /// </summary>
    private Guid m_guidCamera;
    /// <summary>
    /// Whether audio was requested when the session started. It gates the audio URL comparisons and
    /// the recorder setup after a switch to a prepared video.
    /// </summary>
    private bool m_initializeAudio;
    /// <summary>
    /// Set once InitializeVideo, InitializeVideoFile or a prepared-video switch has handed a
    /// configuration to the player, and cleared by Stop. Nearly every public member checks it
    /// before touching the player.
    /// </summary>
    private bool m_initializeVideoCalled;
    /// <summary>
    /// Set after ChangeStreamUsage prepares a replacement live stream. The next
    /// NextVideoIsRendering event then switches to that stream instead of reporting it to
    /// listeners.
    /// </summary>
    private bool m_isPreparingForStreamChange;
    /// <summary>
    /// Set by SwitchToLive, and by Seek when the player is not playing. While it is set,
    /// OnFrameReceived ignores frames; OnPlayerStateChanged clears it when the player reaches a
    /// playable state.
    /// </summary>
    private bool m_isWaitingForPlayableState;
    /// <summary>
    /// Created in the constructor and owned by this control. Dispose disposes it asynchronously and
    /// sets it to null, after which most members return early.
    /// </summary>
    private MediaPlayerProxy m_mediaPlayer;
    /// <summary>
    /// True only after the asynchronous initialization has completed. Until then
    /// UpdateOverlayDisplayMode keeps FadeIn, and SynchronizeVideo cannot be changed.
    /// </summary>
    private bool m_playerInitializationCompleted;
    /// <summary>
    /// True for live video and false for playback once the player reports a toggle. It is null
    /// before that and after Stop.
    /// </summary>
    private bool? m_playingLive;
    /// <summary>
    /// Videos prepared for a fast switch, each with its camera, configuration, usages and optional
    /// range. ClearPreparedVideos empties it together with the player's own prepared videos.
    /// </summary>
    private readonly IList<PrepareVideoData> m_preparedVideos = new List<PrepareVideoData>();
    /// <summary>
    /// New guid for each InitializeVideo call, passed as the async state. The completion callback
    /// applies live caching only when its state still matches, so a completion from an earlier call
    /// does not set caching.
    /// </summary>
    private Guid m_initializationContext = Guid.Empty;
    /// <summary>
    /// Range the playback is limited to. Frames, seeks, sequence lists and cache boundaries are
    /// clipped to it, and while it is set the player's timeline changes and SetTimelineRange calls
    /// are ignored.
    /// </summary>
    private IDateTimeRange m_specificRange;
    /// <summary>
    /// Last connection status reported by the player, used to build status messages. Stop resets it
    /// to Idle.
    /// </summary>
    private StreamingConnectionStatus m_streamingStatus;
    /// <summary>
    /// Usage as requested by the caller, which may be AutomaticResolution.
    /// </summary>
    private StreamUsage m_streamUsage;
    /// <summary>
    /// Concrete usage m_streamUsage resolved to for the current size and zoom. Camera streams are
    /// requested with this value.
    /// </summary>
    private StreamUsage m_streamUsageEvaluated;
    /// <summary>
    /// Remembered from the last full InitializeVideo call, so the shorter overloads keep the
    /// previous stretch setting.
    /// </summary>
    private bool m_stretchVideoToTile;
    /// <summary>
    /// Backing field of SynchronizeVideo. Stop detaches from the synchronizer core and then clears
    /// it.
    /// </summary>
    private bool m_synchronizeVideo;
    /// <summary>
    /// File being played. It is null for camera sessions and after Stop.
    /// </summary>
    private IVideoFile m_videoFile;
    /// <summary>
    /// Shared synchronizer set through the VideoSynchronizer property. A value of another type
    /// leaves it null, which turns synchronization off.
    /// </summary>
    private VideoSynchronizer m_videoSynchronizer;
    /// <summary>
    /// True from a timeline or specific range request until the matching sequence list arrives.
    /// </summary>
    private bool m_waitingForSequences;

    /// <summary>
    /// Initializes a new instance of the <see cref="VideoViewer"/> class.
    /// </summary>
    public VideoViewer()
    {
        // The logger is created first because the subscription helpers called below write traces
        // through it.
        Logger = GlobalLogManager.CreateInstanceLogger(this);
        // A single player serves the whole life of the control; its events are wired once here,
        // not per session.
        m_mediaPlayer = new MediaPlayerProxy(true, true, "Player");
        // Creates the named XAML parts, such as the status host and the player container, that
        // Initialize uses later.
        InitializeComponent();
        Focusable = false;

        SubscribeMessageDisplayEvents();
        SubscribeMediaPlayerEvents();

        // All five timers run on this control's dispatcher and start disabled. Each is started
        // when needed and stops itself in its tick handler, so it fires at most once per start.
        // Delays: buffering message 2 s, no-video check 1 s, details button 10 s, stream usage
        // warning 3 s, streaming status 1 s.
        m_timerBufferingDisplay = new DispatcherTimer(TimeSpan.FromSeconds(2), DispatcherPriority.Normal, OnTimerBufferingDisplay, Dispatcher) { IsEnabled = false };
        m_timerNoVideoDisplay = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Normal, OnNoVideoButton, Dispatcher) { IsEnabled = false };
        m_timerDetailsButton = new DispatcherTimer(TimeSpan.FromSeconds(10), DispatcherPriority.Normal, OnTimerDetailsButton, Dispatcher) { IsEnabled = false };
        m_timerStreamUsageWarning = new DispatcherTimer(TimeSpan.FromSeconds(3), DispatcherPriority.Normal, OnTimerStreamUsageWarning, Dispatcher) { IsEnabled = false };
        m_timerStreamingStatus = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Normal, OnTimerStreamingStatus, Dispatcher) { IsEnabled = false };

        Logger.Debug?.Trace("Constructing Viewer");
    }

    /// <summary>
    /// Usage that the single-argument InitializeVideo uses for cameras without a federation owner;
    /// loaded from the video options.
    /// </summary>
    private StreamUsage DefaultStreamUsage { get; set; }

    /// <summary>
    /// Loaded from the video options and copied into every decoding pipeline configuration.
    /// </summary>
    private bool EnableDeinterlacing { get; set; }

    /// <inheritdoc cref="IVideoViewer.DisplayStatistics"/>
    public bool DisplayStatistics
    {
        // Initialize(workspace) binds this one way to the video service. Changes go through
        // OnPropertyDisplayStatisticsChanged, which shows or hides the player's statistics
        // overlay.
        get { return (bool)GetValue(DisplayStatisticsProperty); }
        set { SetValue(DisplayStatisticsProperty, value); }
    }

    /// <summary>
    /// Gets or sets the is live caching supported.
    /// </summary>
    /// <value>The is live caching supported.</value>
    public static bool IsLiveCachingSupported { get; set; }

    /// <summary>
    /// Gets or sets the is video cache available.
    /// </summary>
    /// <value>The is video cache available.</value>
    public static bool? IsVideoCacheAvailable { get; set; }

    /// <summary>
    /// The network
    /// </summary>
    /// <value>The network.</value>
    private Guid Network { get; set; }

    /// <summary>
    /// Gets or sets the network adapter binding.
    /// </summary>
    /// <value>The network adapter binding.</value>
    private string NetworkAdapterBinding { get; set; }

    #region Accessor

    #region Dependency Properties

    /// <summary>
    /// These dependency properties hold values read from the player so they can be bound; Stop
    /// resets most of them to their defaults.
    /// </summary>
    public static readonly DependencyProperty BitRateProperty = DependencyProperty.Register("BitRate", typeof(double), typeof(VideoViewer), new UIPropertyMetadata(0d));

    public static readonly DependencyProperty BufferingPercentageProperty = DependencyProperty.Register("BufferingPercentage", typeof(int), typeof(VideoViewer), new UIPropertyMetadata(0));

    /// <summary>
    /// Only DisplayStatistics and IsBlocked have change callbacks: the first refreshes the
    /// statistics overlay, the second the blocking message.
    /// </summary>
    public static readonly DependencyProperty DisplayStatisticsProperty = DependencyProperty.Register("DisplayStatistics", typeof(bool), typeof(VideoViewer), new PropertyMetadata(false, OnPropertyDisplayStatisticsChanged));

    public static readonly DependencyProperty EncodingTypeProperty = DependencyProperty.Register("EncodingType", typeof(VideoEncodingType), typeof(VideoViewer), new UIPropertyMetadata(VideoEncodingType.Default));

    public static readonly DependencyProperty FrameRateProperty = DependencyProperty.Register("FrameRate", typeof(int), typeof(VideoViewer), new UIPropertyMetadata(0));

    public static readonly DependencyProperty IsBlockedProperty = DependencyProperty.Register("IsBlocked", typeof(bool), typeof(VideoViewer), new UIPropertyMetadata(false, OnPropertyIsBlockedChanged));

    public static readonly DependencyProperty MulticastIpProperty = DependencyProperty.Register("MulticastIp", typeof(IPEndPoint), typeof(VideoViewer), new UIPropertyMetadata((PropertyChangedCallback)null));

    public static readonly DependencyProperty NetworkTransportProperty = DependencyProperty.Register("NetworkTransport", typeof(NetworkTransports), typeof(VideoViewer), new UIPropertyMetadata(NetworkTransports.None));

    public static readonly DependencyProperty OverlayDisplayModeProperty = DependencyProperty.Register("OverlayDisplayMode", typeof(OverlayDisplayMode), typeof(VideoViewer), new UIPropertyMetadata(OverlayDisplayMode.Grid));

    public static readonly DependencyProperty RenderingDimensionProperty = DependencyProperty.Register("RenderingDimension", typeof(Size), typeof(VideoViewer), new UIPropertyMetadata(Size.Empty));

    public static readonly DependencyProperty RtpPacketLostProperty = DependencyProperty.Register("RtpPacketLost", typeof(long), typeof(VideoViewer), new UIPropertyMetadata(0L));

    public static readonly DependencyProperty SourceIpProperty = DependencyProperty.Register("SourceIp", typeof(IPEndPoint), typeof(VideoViewer), new UIPropertyMetadata((PropertyChangedCallback)null));

    public static readonly DependencyProperty StreamDimensionProperty = DependencyProperty.Register("StreamDimension", typeof(Size), typeof(VideoViewer), new UIPropertyMetadata(Size.Empty));

    public static readonly DependencyProperty TransformedDimensionProperty = DependencyProperty.Register("TransformedDimension", typeof(Size), typeof(VideoViewer), new UIPropertyMetadata(Size.Empty));

    /// <summary>
    /// UpdateOverlayDisplayMode sets this from the player: true while the player shows any debug
    /// overlay.
    /// </summary>
    private static readonly DependencyProperty MediaPlayerStatusShownProperty = DependencyProperty.Register("MediaPlayerStatusShown", typeof(bool), typeof(VideoViewer), new PropertyMetadata(false));

    /// <summary>
    /// True while this control's own status overlay is requested. It is cleared whenever a player
    /// debug overlay is toggled or statistics are refreshed.
    /// </summary>
    private static readonly DependencyProperty VideoViewerStatusShownProperty = DependencyProperty.Register("VideoViewerStatusShown", typeof(bool), typeof(VideoViewer), new PropertyMetadata(false));

    /// <summary>
    /// Set by InitializeVideoFile and cleared by Stop. It lets UpdateOverlayDisplayMode fade the
    /// overlay for files even when the proxy is logged off.
    /// </summary>
    private static readonly DependencyProperty IsVideoFileProperty = DependencyProperty.Register("IsVideoFile", typeof(bool), typeof(VideoViewer), new PropertyMetadata(false));

    /// <summary>
    /// Both encryption flags come only from the player's EncryptionStateChanged event, and Stop
    /// does not reset them.
    /// </summary>
    private static readonly DependencyProperty IsVideoEncryptedProperty = DependencyProperty.Register("IsVideoEncrypted", typeof(bool), typeof(VideoViewer), new PropertyMetadata(false));

    private static readonly DependencyProperty IsVideoEncryptedOnUnitProperty = DependencyProperty.Register("IsVideoEncryptedOnUnit", typeof(bool), typeof(VideoViewer), new PropertyMetadata(false));

    #endregion

    /// <inheritdoc cref="IVideoViewer.BitRate"/>
    public double BitRate
    {
        get { return (double)GetValue(BitRateProperty); }
        set { SetValue(BitRateProperty, value); }
    }

    /// <inheritdoc cref="IVideoViewer.BlockCameraRanges"/>
    public List<CameraBlockingRange> BlockCameraRanges
    {
        get
        {
            // A new list is built on each call from the last blocking configuration; it is empty
            // when none has been received.
            List<CameraBlockingRange> rangesList = new();

            if (m_blockingConfiguration != null)
            {
                byte userLevel = m_blockingConfiguration.UserSecurityLevel;

                foreach (var range in m_blockingConfiguration.BlockingRanges)
                {
                    // Keeps ranges whose block level is below byte.MaxValue and whose user level
                    // is at least the current user's level. Example: a user at level 3 keeps a
                    // range with UserLevel 5 and BlockLevel 10, but not one with UserLevel 2 or
                    // BlockLevel 255.
                    if (range.BlockLevel < byte.MaxValue && userLevel <= range.UserLevel)
                    {
                        var cameraBlockingRange = new CameraBlockingRange
                        {
                            Start = range.Start,
                            End = range.End,
                            BlockLevel = (int)range.BlockLevel
                        };

                        rangesList.Add(cameraBlockingRange);
                    }
                }
            }

            return rangesList;
        }
    }

    /// <inheritdoc cref="IVideoViewer.BufferingPercentage"/>
    public int BufferingPercentage
    {
        get { return (int)GetValue(BufferingPercentageProperty); }
        set { SetValue(BufferingPercentageProperty, value); }
    }

    /// <inheritdoc cref="IVideoViewer.Camera"/>
    public Guid Camera => m_boCamera?.EntityGuid ?? Guid.Empty;

    /// <inheritdoc cref="IVideoViewer.CanBlockUnblockCamera"/>
    public bool CanBlockUnblockCamera
    {
        get
        {
            bool canBlockUnblock = false;
            // Once frames have arrived and a blocking configuration is known, the configuration
            // decides for the current frame time. Otherwise, and only for live video, the answer
            // is computed from the camera entity's current block state.
            if (m_blockingConfiguration != null && m_currentFrameTime != DateTime.MinValue)
            {
                canBlockUnblock = m_blockingConfiguration.CanBlockUnblock(m_currentFrameTime);
            }
            else if (m_playingLive == true && Workspace != null && m_boCamera != null)
            {
                var video = Workspace.Services.Get<IVideoService>();
                if (video != null)
                {
                    IBlockCameraInfo blockCameraInfo = m_boCamera.BlockCameraInfo;
                    byte userLevel = (byte)video.GetUserBlockingSecurityLevel(m_guidCamera);

                    // Allowed when the camera is not blocked, or is blocked at a level at least
                    // the user's, and the user's level is below 254. Example: a level 5 user may
                    // act on a camera blocked at 7 but not on one blocked at 3; a level 254 user
                    // never may.
                    canBlockUnblock = (blockCameraInfo == null || !blockCameraInfo.IsBlocked || blockCameraInfo.BlockLevel >= userLevel) && userLevel < 254;
                }
            }

            return canBlockUnblock;
        }
    }

    /// <inheritdoc cref="IVideoViewer.CurrentFrameTime"/>
    public DateTime CurrentFrameTime => m_currentFrameTime;

    /// <summary>
    /// Gets the degradable player. Can be used to simulate video bitrate degradation
    /// </summary>
    /// <value>The degradable player.</value>
    public IQualityDegradable DegradablePlayer => m_mediaPlayer;

    /// <inheritdoc cref="IVideoViewer.EnableStreamUsageWarning"/>
    public bool EnableStreamUsageWarning { get; set; }

    /// <inheritdoc cref="IVideoViewer.EncodingType"/>
    public VideoEncodingType EncodingType
    {
        get { return (VideoEncodingType)GetValue(EncodingTypeProperty); }
        set { SetValue(EncodingTypeProperty, value); }
    }

    /// <inheritdoc cref="IVideoViewer.FrameRate"/>
    public int FrameRate
    {
        get { return (int)GetValue(FrameRateProperty); }
        set { SetValue(FrameRateProperty, value); }
    }

    /// <inheritdoc cref="IVideoViewer.Hwnd"/>
    public IntPtr Hwnd => m_mediaPlayer?.Hwnd ?? IntPtr.Zero;

    /// <inheritdoc cref="IVideoViewer.IsAudioReceptionEnabled"/>
    public bool IsAudioReceptionEnabled
    {
        get
        {
            // Reads the player's state rather than the cached flag. Returns false before a session
            // starts.
            if (m_mediaPlayer == null || !m_initializeVideoCalled)
            {
                return false;
            }

            return m_mediaPlayer.IsAudioEnabled;
        }
        set
        {
            if (m_mediaPlayer == null || !m_initializeVideoCalled)
            {
                return;
            }

            try
            {
                Logger.TraceDebug("Setting audio reception enabled to {0}", value);
                // The cached flag is what AudioStreamChanged and ReconnectLiveVideo read to know
                // whether reception was on.
                m_audioReceptionEnabled = value;
                m_mediaPlayer.IsAudioEnabled = value;
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Could not set audio reception enabled...");
                ShowException(ex);
            }
        }
    }

    /// <inheritdoc cref="IVideoViewer.IsAudioReceptionSupported"/>
    public bool IsAudioReceptionSupported
    {
        get
        {
            if (m_mediaPlayer == null || !m_initializeVideoCalled)
            {
                return false;
            }

            return m_audioReceptionSupported;
        }
    }

    /// <inheritdoc cref="IVideoViewer.IsAudioTransmissionEnabled"/>
    public bool IsAudioTransmissionEnabled
    {
        set
        {
            // Ignored before a session starts, or when the recorder could not initialize for this
            // camera.
            if (!m_initializeVideoCalled || !m_audioTransmissionSupported)
            {
                return;
            }

            try
            {
                Logger.TraceDebug("Setting audio transmission enabled to {0}", value);

                if (value)
                {
                    m_audioRecorder.StartRecording();
                }
                else
                {
                    m_audioRecorder.StopRecording();
                }

                // Updated only after starting or stopping the recorder succeeded, so a failure
                // keeps the previous flag.
                m_audioTransmissionEnabled = value;
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Could not set audio transmission enabled...");
                ShowException(ex);
            }
        }
    }

    /// <inheritdoc cref="IVideoViewer.IsAudioTransmissionSupported"/>
    public bool IsAudioTransmissionSupported
    {
        get
        {
            if (m_mediaPlayer == null || !m_initializeVideoCalled)
            {
                return false;
            }

            return m_audioTransmissionSupported;
        }
    }

    /// <inheritdoc cref="IVideoViewer.IsBlocked"/>
    public bool IsBlocked
    {
        get { return (bool)GetValue(IsBlockedProperty); }
        set { SetValue(IsBlockedProperty, value); }
    }

    /// <inheritdoc cref="IVideoViewer.IsFrameByFrameSupported"/>
    public bool IsFrameByFrameSupported
    {
        get
        {
            // With synchronization, every video in the shared core must support stepping both
            // ways; otherwise only this player's capabilities count.
            if (IsVideoSynchronized)
            {
                return m_videoSynchronizer.Core.IsCapabilitySupportedByAll(PlaybackCapabilities.PlayNextFrame) &&
                       m_videoSynchronizer.Core.IsCapabilitySupportedByAll(PlaybackCapabilities.PlayPreviousFrame);
            }

            return CheckCapability(PlaybackCapabilities.PlayNextFrame) &&
                   CheckCapability(PlaybackCapabilities.PlayPreviousFrame);
        }
    }

    /// <inheritdoc cref="IVideoViewer.IsLooping"/>
    public bool IsLooping
    {
        get
        {
            if (m_mediaPlayer == null || !m_initializeVideoCalled)
            {
                return false;
            }

            return m_mediaPlayer.IsLooping;
        }
    }

    /// <inheritdoc cref="IVideoViewer.IsReverse"/>
    public bool IsReverse
    {
        get
        {
            bool isReverse = false;
            // A speed of zero counts as not reversed, without building a PlaySpeed. Before a
            // session PlaySpeed reports 1, so the result is false.
            if (PlaySpeed != 0)
            {
                isReverse = new PlaySpeed(PlaySpeed).IsReverse;
            }

            return isReverse;
        }
    }

    /// <inheritdoc cref="IVideoViewer.IsMotionDetectionEnabled"/>
    public bool IsMotionDetectionEnabled
    {
        // False when no player exists.
        get { return m_mediaPlayer?.IsMotionDetectionEnabled == true; }
        set
        {
            if (m_mediaPlayer != null)
            {
                Logger.TraceDebug("Setting motion detection enabled to {0}", value);
                m_mediaPlayer.IsMotionDetectionEnabled = value;
            }
            else
            {
                Logger.TraceInformation("Trying to set motion detection enabled to {0}, but media player is null", value);
            }
        }
    }

    /// <inheritdoc cref="IVideoViewer.IsPlayerInitialized"/>
    public bool IsPlayerInitialized => m_initializeVideoCalled;

    /// <inheritdoc cref="IVideoViewer.IsPlayingLive"/>
    public bool? IsPlayingLive => m_playingLive;

    /// <inheritdoc cref="IVideoViewer.IsSmoothReverseSupported"/>
    public bool IsSmoothReverseSupported
    {
        get
        {
            if (IsVideoSynchronized)
            {
                return m_videoSynchronizer.Core.IsCapabilitySupportedByAll(PlaybackCapabilities.PlayPositiveSmoothReverse);
            }

            return CheckCapability(PlaybackCapabilities.PlayPositiveSmoothReverse);
        }
    }

    /// <inheritdoc cref="IVideoViewer.IsStarted"/>
    public bool IsStarted
    {
        get
        {
            if (m_mediaPlayer == null || !m_initializeVideoCalled)
            {
                return false;
            }

            // Only Playing, Paused and Finished count as started. Buffering, stalled and other
            // states do not, and the snapshot methods therefore return null in them.
            return m_mediaPlayer.State == PlayerState.Playing ||
                   m_mediaPlayer.State == PlayerState.Paused ||
                   m_mediaPlayer.State == PlayerState.Finished;
        }
    }

    /// <inheritdoc cref="IVideoViewer.IsWaitingForSequences"/>
    public bool IsWaitingForSequences => m_waitingForSequences;

    /// <inheritdoc cref="IVideoViewer.MediaPlayerStatusShown"/>
    public bool MediaPlayerStatusShown
    {
        get { return (bool)GetValue(MediaPlayerStatusShownProperty); }
        set { SetValue(MediaPlayerStatusShownProperty, value); }
    }

    /// <inheritdoc cref="IVideoViewer.MotionH264ChromaWeight"/>
    public uint MotionH264ChromaWeight
    {
        get
        {
            // Each motion property reads the player's current configuration and returns the type's
            // default (0 for the uint properties) when there is none. Each write goes through
            // SetMotionDetectionConfiguration, which assigns a whole modified configuration back
            // to the player.
            return GetMotionDetectionConfiguration(motionConfig => motionConfig.H264ChromaWeight);
        }
        set
        {
            SetMotionDetectionConfiguration(motionConfig => motionConfig.H264ChromaWeight = value);
        }
    }

    /// <inheritdoc cref="IVideoViewer.MotionH264IntraWeight"/>
    public uint MotionH264IntraWeight
    {
        get
        {
            return GetMotionDetectionConfiguration(motionConfig => motionConfig.H264IntraWeight);
        }
        set
        {
            SetMotionDetectionConfiguration(motionConfig => motionConfig.H264IntraWeight = value);
        }
    }

    /// <inheritdoc cref="IVideoViewer.MotionH264LumaWeight"/>
    public uint MotionH264LumaWeight
    {
        get
        {
            return GetMotionDetectionConfiguration(motionConfig => motionConfig.H264LumaWeight);
        }
        set
        {
            SetMotionDetectionConfiguration(motionConfig => motionConfig.H264LumaWeight = value);
        }
    }

    /// <inheritdoc cref="IVideoViewer.MotionH264VectorWeight"/>
    public uint MotionH264VectorWeight
    {
        get
        {
            return GetMotionDetectionConfiguration(motionConfig => motionConfig.H264VectorWeight);
        }
        set
        {
            SetMotionDetectionConfiguration(motionConfig => motionConfig.H264VectorWeight = value);
        }
    }

    /// <inheritdoc cref="IVideoViewer.MotionSensitivity"/>
    public uint MotionSensitivity
    {
        get
        {
            return GetMotionDetectionConfiguration(motionConfig => motionConfig.Sensitivity);
        }
        set
        {
            SetMotionDetectionConfiguration(motionConfig => motionConfig.Sensitivity = value);
        }
    }

    /// <inheritdoc cref="IVideoViewer.MotionDetectionMode"/>
    public CameraMotionDetectionMode MotionDetectionMode
    {
        get
        {
            return GetMotionDetectionConfiguration(motionConfig => motionConfig.MotionDetectorMode);
        }
        set
        {
            SetMotionDetectionConfiguration(motionConfig => motionConfig.MotionDetectorMode = value);
        }
    }

    /// <inheritdoc cref="IVideoViewer.MulticastIp"/>
    public IPEndPoint MulticastIp
    {
        get { return (IPEndPoint)GetValue(MulticastIpProperty); }
        set { SetValue(MulticastIpProperty, value); }
    }

    /// <inheritdoc cref="IVideoViewer.NetworkTransport"/>
    public NetworkTransports NetworkTransport
    {
        get { return (NetworkTransports)GetValue(NetworkTransportProperty); }
        set { SetValue(NetworkTransportProperty, value); }
    }

    /// <inheritdoc cref="IVideoViewer.OverlayDisplayMode"/>
    public OverlayDisplayMode OverlayDisplayMode
    {
        get { return (OverlayDisplayMode)GetValue(OverlayDisplayModeProperty); }
        set { SetValue(OverlayDisplayModeProperty, value); }
    }

    /// <inheritdoc cref="IVideoViewer.PlaybackSequenceList"/>
    public List<IDateTimeRange> PlaybackSequenceList { get; private set; }

    /// <inheritdoc cref="IVideoViewer.PlaySpeed"/>
    public double PlaySpeed
    {
        get
        {
            if (m_mediaPlayer == null || !m_initializeVideoCalled)
            {
                // Reports normal speed 1 before a session starts, so IsReverse and the prepare
                // methods see forward play.
                return 1;
            }

            return m_mediaPlayer.PlaySpeed.NominalSpeedValue;
        }
        set
        {
            Logger.Debug?.Trace($"Setting play speed from {m_mediaPlayer?.PlaySpeed} to {value}");
            // A speed of zero is ignored and the current speed is kept; so is any value before a
            // session starts.
            if (m_mediaPlayer == null || !m_initializeVideoCalled || Equals(value, 0.0))
            {
                return;
            }

            try
            {
                m_mediaPlayer.PlaySpeed = new PlaySpeed(value);
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Could not set play speed...");
                ShowException(ex);
            }
        }
    }

    /// <inheritdoc cref="IVideoViewer.RenderingDimension"/>
    public Size RenderingDimension
    {
        get { return (Size)GetValue(RenderingDimensionProperty); }
        set { SetValue(RenderingDimensionProperty, value); }
    }

    /// <inheritdoc cref="IVideoViewer.RendersOutOfProcess"/>
    public bool RendersOutOfProcess { get; set; }

    /// <inheritdoc cref="IVideoViewer.RtpPacketLost"/>
    public long RtpPacketLost
    {
        get { return (long)GetValue(RtpPacketLostProperty); }
        set { SetValue(RtpPacketLostProperty, value); }
    }

    /// <inheritdoc cref="IVideoViewer.SkipHoles"/>
    public bool SkipHoles { get; set; }

    /// <inheritdoc cref="IVideoViewer.Source"/>
    public EventSourceInformation Source { get; set; }

    /// <inheritdoc cref="IVideoViewer.SourceIp"/>
    public EndPoint SourceIp
    {
        get { return (IPEndPoint)GetValue(SourceIpProperty); }
        set { SetValue(SourceIpProperty, value); }
    }

    /// <inheritdoc cref="IVideoViewer.State"/>
    public VideoState State
    {
        get
        {
            if (m_mediaPlayer == null)
            {
                // Closed once the player has been disposed; otherwise the player's state is
                // converted by ToVideoState.
                return VideoState.Closed;
            }

            return ToVideoState(m_mediaPlayer.State);
        }
    }

    /// <inheritdoc cref="IVideoViewer.StreamDescription"/>
    public string StreamDescription => m_boCamera?.Name ?? string.Empty;

    /// <inheritdoc cref="IVideoViewer.StreamDimension"/>
    public Size StreamDimension
    {
        get { return (Size)GetValue(StreamDimensionProperty); }
        set { SetValue(StreamDimensionProperty, value); }
    }

    /// <inheritdoc cref="IVideoViewer.TransformedDimension"/>
    public Size TransformedDimension
    {
        get { return (Size)GetValue(TransformedDimensionProperty); }
        set { SetValue(TransformedDimensionProperty, value); }
    }

    /// <inheritdoc cref="IVideoViewer.SupportsDigitalZoom"/>
    public bool SupportsDigitalZoom => CheckCapability(FeatureCapabilities.SetViewWindow);

    /// <inheritdoc cref="IVideoViewer.SupportsSnapshots"/>
    public bool SupportsSnapshots => CheckCapability(FeatureCapabilities.Snapshot);

    /// <inheritdoc cref="IVideoViewer.SynchronizeVideo"/>
    public bool SynchronizeVideo
    {
        get
        {
            return m_synchronizeVideo;
        }
        set
        {
            Logger.Debug?.Trace($"Setting synchronization from {m_synchronizeVideo} to {value}");
            // Changes apply only after the player has finished initializing and a synchronizer is
            // set; otherwise the new value is dropped and a trace is written.
            if (m_mediaPlayer != null && m_playerInitializationCompleted && m_videoSynchronizer != null)
            {
                bool wasSynchronizing = m_synchronizeVideo;
                m_synchronizeVideo = value;

                // Only transitions act. Joining clears prepared videos and attaches to the shared
                // core only when the player has the Synchronizable capability; the flag stays set
                // even when it does not. Leaving detaches from the core and tells the synchronizer
                // a video was removed.
                if (m_synchronizeVideo && !wasSynchronizing)
                {
                    ClearPreparedVideos();

                    if (CheckCapability(PlaybackCapabilities.Synchronizable))
                    {
                        m_mediaPlayer.UseCore(m_videoSynchronizer.Core);
                        m_videoSynchronizer.NotifyVideoAdded();
                    }
                    else
                    {
                        Logger.TraceDebug("Setting synchronization >> No capability");
                    }
                }
                else if (!m_synchronizeVideo && wasSynchronizing)
                {
                    m_mediaPlayer.StopUsingCore(m_videoSynchronizer.Core);
                    m_videoSynchronizer.NotifyVideoRemoved();
                }
            }
            else
            {
                Logger.TraceInformation("Could not set synchronization, not initialized");
            }
        }
    }

    /// <inheritdoc cref="IVideoViewer.TimelineRange"/>
    public IDateTimeRange TimelineRange
    {
        get
        {
            if (m_mediaPlayer == null || !m_initializeVideoCalled)
            {
                return null;
            }

            return m_mediaPlayer.TimeLineRange;
        }
    }

    /// <inheritdoc cref="IVideoViewer.VideoLens"/>
    public ILens VideoLens { get; private set; }

    /// <inheritdoc cref="IVideoViewer.VideoSynchronizer"/>
    public ISharedComponent VideoSynchronizer
    {
        get { return m_videoSynchronizer; }
        // A value that is not a VideoSynchronizer is stored as null, which disables
        // synchronization.
        set { m_videoSynchronizer = value as VideoSynchronizer; }
    }

    /// <inheritdoc cref="IVideoViewer.VideoViewerStatusShown"/>
    public bool VideoViewerStatusShown
    {
        get { return (bool)GetValue(VideoViewerStatusShownProperty); }
        set { SetValue(VideoViewerStatusShownProperty, value); }
    }

    /// <inheritdoc cref="IVideoViewer.IsVideoFile"/>
    public bool IsVideoFile
    {
        get { return (bool)GetValue(IsVideoFileProperty); }
        set { SetValue(IsVideoFileProperty, value); }
    }

    /// <inheritdoc cref="IVideoViewer.ViewSize"/>
    public Size ViewSize
    {
        get
        {
            if (m_mediaPlayer == null || !m_initializeVideoCalled)
            {
                return Size.Empty;
            }

            return m_mediaPlayer.ViewSize;
        }
    }

    /// <inheritdoc cref="IVideoViewer.Workspace"/>
    public IWorkspace Workspace { get; private set; }

    /// <inheritdoc cref="IVideoViewer.VideoSynchronizedCount"/>
    public int VideoSynchronizedCount
    {
        get
        {
            // Zero when no synchronizer is set.
            int currentVideoCount = 0;
            if (m_videoSynchronizer != null)
            {
                currentVideoCount = m_videoSynchronizer.CurrentVideoCount;
            }

            return currentVideoCount;
        }
    }

    /// <summary>
    /// True only when a session is running, a synchronizer exists and synchronization is on. It
    /// routes capability checks to the shared core and makes SetSpecificPlaybackRange do nothing.
    /// </summary>
    private bool IsVideoSynchronized => m_mediaPlayer != null && m_initializeVideoCalled && m_videoSynchronizer != null && SynchronizeVideo;

    /// <inheritdoc cref="IVideoViewer.IsVideoEncrypted"/>
    public bool IsVideoEncrypted
    {
        get
        {
            return (bool)GetValue(IsVideoEncryptedProperty);
        }
        set
        {
            SetValue(IsVideoEncryptedProperty, value);
        }
    }

    /// <inheritdoc cref="IVideoViewer.IsVideoEncryptedOnUnit"/>
    public bool IsVideoEncryptedOnUnit
    {
        get
        {
            return (bool)GetValue(IsVideoEncryptedOnUnitProperty);
        }
        set
        {
            SetValue(IsVideoEncryptedOnUnitProperty, value);
        }
    }

    #endregion

    #region Event

    /// <inheritdoc cref="IVideoViewer.BlockCameraUpdated"/>
    public event EventHandler BlockCameraUpdated;

    /// <inheritdoc cref="IVideoViewer.AvailableOverlayStreamChange"/>
    public event EventHandler AvailableOverlayStreamChange;

    /// <inheritdoc cref="IVideoViewer.DewarpableZoneChanged"/>
    public event EventHandler<EventArgs<EllipseGeometry>> DewarpableZoneChanged;

    /// <inheritdoc cref="IVideoViewer.DewarpedZoneChanged"/>
    public event EventHandler<EventArgs<PathGeometry>> DewarpedZoneChanged;

    /// <inheritdoc cref="IVideoViewer.DewarpedPositionChanged"/>
    public event EventHandler<DigitalPtzCoordinatesChangedEventArgs> DewarpedPositionChanged;

    /// <inheritdoc cref="IVideoViewer.CurrentTimeUpdated"/>
    public event EventHandler<EventArgs<DateTime>> CurrentTimeUpdated;

    /// <inheritdoc cref="IVideoViewer.FrameReceived"/>
    public event EventHandler<FrameReceivedEventArgs> FrameReceived;

    /// <inheritdoc cref="IVideoViewer.HwndChanged"/>
    public event EventHandler HwndChanged;

    /// <inheritdoc cref="IVideoViewer.InitializeVideoCompleted"/>
    public event EventHandler InitializeVideoCompleted;

    /// <inheritdoc cref="IVideoViewer.InitializeVideoFileCompleted"/>
    public event EventHandler InitializeVideoFileCompleted;

    /// <inheritdoc cref="IVideoViewer.LensDiscovered"/>
    public event EventHandler LensDiscovered;

    /// <inheritdoc cref="IVideoViewer.LivePlaybackModeToggled"/>
    public event EventHandler LivePlaybackModeToggled;

    /// <inheritdoc cref="IVideoViewer.LoopingChanged"/>
    public event EventHandler LoopingChanged;

    /// <inheritdoc cref="IVideoViewer.MotionDetected"/>
    public event EventHandler<MotionMapEventArgs> MotionDetected;

    /// <inheritdoc cref="IVideoViewer.PreparedVideoIsRendering"/>
    public event EventHandler<PreparedVideoEventArgs> PreparedVideoIsRendering;

    /// <inheritdoc cref="IVideoViewer.PlaybackBufferReady"/>
    public event EventHandler PlaybackBufferReady;

    /// <inheritdoc cref="IVideoViewer.PlaybackSequenceListRetrieved"/>
    public event EventHandler PlaybackSequenceListRetrieved;

    /// <inheritdoc cref="IVideoViewer.PlaybackSourceAvailabilityChanged"/>
    public event EventHandler<PlaybackSourceChangeEventArgs> PlaybackSourceAvailabilityChanged;

    /// <inheritdoc cref="IVideoViewer.PlaySpeedChanged"/>
    public event EventHandler PlaySpeedChanged;

    /// <summary>
    /// Raised before the public PreparedVideoIsRendering and carries the player's full arguments
    /// instead of only the guid and success flag.
    /// </summary>
    internal event EventHandler<InitializedComponentReadyEventArgs> InternalPreparedVideoIsRendering;

    /// <inheritdoc cref="IVideoViewer.PreparedVideosCleared"/>
    public event EventHandler PreparedVideosCleared;

    /// <inheritdoc cref="IVideoViewer.SpecificRangeEndReached"/>
    public event EventHandler SpecificRangeEndReached;

    /// <inheritdoc cref="IVideoViewer.StateChanged"/>
    public event EventHandler StateChanged;

    /// <inheritdoc cref="IVideoViewer.TimelineRangeChanged"/>
    public event EventHandler TimelineRangeChanged;

    /// <inheritdoc cref="IVideoViewer.VideoDimensionRefreshed"/>
    public event EventHandler VideoDimensionRefreshed;

    /// <inheritdoc cref="IVideoViewer.VideoStarted"/>
    public event EventHandler VideoStarted;

    /// <inheritdoc cref="IVideoViewer.VideoStopped"/>
    public event EventHandler VideoStopped;

    #endregion

    /// <summary>
    /// Gets or sets the logger.
    /// </summary>
    /// <value>The logger.</value>
    private ILogger Logger { get; set; }

    /// <summary>
    /// Gets or sets the proxy.
    /// </summary>
    /// <value>The proxy.</value>
    private IDatastoreProxy Proxy { get; set; }

    /// <inheritdoc cref="IVideoViewer.Dispose()"/>
    public void Dispose()
    {
        Logger.Debug?.Trace("Disposing Viewer");
        // A null player marks a viewer that was already disposed, so a second Dispose only writes
        // a trace.
        if (m_mediaPlayer != null)
        {
            // Unregisters from health monitoring, then runs Stop while the player and its
            // subscriptions still exist.
            HealthMonitoringSession.SingleInstance.Unregister(this);

            Stop();

            UnsubscribeMediaPlayerEvents();
            UnsubscribeMessageDisplayEvents();
            UnsubscribeProxyEvents();

            if (m_mediaPlayer != null)
            {
                // Disposal of the player is started but not awaited. The field is cleared at once
                // so later calls on this control take their null-player paths.
                m_mediaPlayer.DisposeAsync().FireAndForget();
                m_mediaPlayer = null;
            }

            if (m_compositor != null)
            {
                m_compositor.Dispose();
                m_compositor = null;
            }

            if (m_audioRecorder != null)
            {
                m_audioRecorder.Dispose();
                m_audioRecorder = null;
            }

            ((IDisposable)Logger).Dispose();
        }
        else
        {
            Logger.TraceInformation("Trying to dispose, but media player is already null");
        }
    }

    /// <summary>
    /// called when [property display statistics changed].
    /// </summary>
    /// <param name="d">The d.</param>
    /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
    private static void OnPropertyDisplayStatisticsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // The static callback only forwards to the instance.
        var videoEntity = d as VideoViewer;
        if (videoEntity != null)
        {
            videoEntity.OnDisplayStatisticsChanged();
        }
    }

    /// <summary>
    /// called when [property is blocked changed].
    /// </summary>
    /// <param name="d">The d.</param>
    /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
    private static void OnPropertyIsBlockedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var videoEntity = d as VideoViewer;
        if (videoEntity != null)
        {
            videoEntity.OnIsBlockedChanged();
        }
    }

    /// <summary>
    /// called when [bit rate refreshed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="BitRateRefreshedEventArgs"/> instance containing the event data.</param>
    private void OnBitRateRefreshed(object sender, BitRateRefreshedEventArgs e)
    {
        // Readings that arrive after Stop are ignored, so they cannot overwrite the values Stop
        // just reset.
        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            Logger.TraceInformation("Trying to change bit rate, but not initialized");
            return;
        }

        BitRate = e.BitRate.BitsPerSecond;
    }

    /// <summary>
    /// called when [block camera updated].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="BlockCameraUpdatedEventArgs"/> instance containing the event data.</param>
    private void OnBlockCameraUpdated(object sender, BlockCameraUpdatedEventArgs e)
    {
        Logger.Debug?.Trace($"Camera blocking changed from {m_blockingConfiguration} to {e.Configuration}");

        // Stored for BlockCameraRanges and CanBlockUnblockCamera, which read it when listeners
        // query them after the event.
        m_blockingConfiguration = e.Configuration;

        if (BlockCameraUpdated != null)
        {
            BlockCameraUpdated.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// called when [buffering progress changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="BufferingProgressChangedEventArgs"/> instance containing the event data.</param>
    private void OnBufferingProgressChanged(object sender, BufferingProgressChangedEventArgs e)
    {
        Logger.TracePerformance("Buffering progress changed to {0}%, Buffering timer enabled: {1}", e.BufferingProgressPercentage, m_timerBufferingDisplay.IsEnabled);

        BufferingPercentage = e.BufferingProgressPercentage;

        // While the 2 s buffering timer is pending, the message waits for it. Once the timer has
        // fired, or when it was never started, each progress update refreshes the message at once.
        if (!m_timerBufferingDisplay.IsEnabled)
        {
            DisplayBufferingStatus();
        }
    }

    /// <summary>
    /// called when [available overlay stream changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnAvailableOverlayStreamChanged(object sender, EventArgs e)
    {
        Logger.TraceDebug("Available overlay stream changed");

        AvailableOverlayStreamChange.Raise(this, EventArgs.Empty);
    }

    private void OnDebugOverlayClosed(object sender, EventArgs e)
    {
        Logger.TraceDebug("Debug overlay closed");

        // Recomputes MediaPlayerStatusShown and the overlay mode now that the debug overlay is
        // gone.
        UpdateOverlayDisplayMode();
    }

    /// <summary>
    /// called when [display statistics changed].
    /// </summary>
    private void OnDisplayStatisticsChanged()
    {
        Logger.Debug?.Trace($"Display statistics changed to {DisplayStatistics}");

        UpdateStatisticsDisplay();
    }

    /// <summary>
    /// called when [encoding type changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EncodingTypeChangedEventArgs"/> instance containing the event data.</param>
    private void OnEncodingTypeChanged(object sender, EncodingTypeChangedEventArgs e)
    {
        Logger.Debug?.Trace($"Encoding type changed from {EncodingType} to {e.EncodingType}");

        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        // Maps the player's encoding enum to the viewer's enum by member name; an unknown name
        // becomes Default.
        EncodingType = ToVideoEncodingType(e.EncodingType);
    }

    /// <summary>
    /// called when [entity added].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EntityAddedEventArgs"/> instance containing the event data.</param>
    private void OnEntityAdded(object sender, EntityAddedEventArgs e)
    {
        if (m_mediaPlayer == null || !m_initializeVideoCalled || m_boCamera == null || m_guidCamera == Guid.Empty)
        {
            Logger.TraceInformation("Entity added, but viewer is not initialized");
            return;
        }

        // When an entity with this camera's guid is added, the local camera reference is fetched
        // again from the proxy's entity manager; the first match ends the loop.
        foreach (EventInsertData eventInsertData in e.Updates)
        {
            if (eventInsertData.EntityGuid == m_guidCamera)
            {
                Logger.TraceDebug("Entity added >> Updating current camera");
                m_boCamera = Proxy.EntityManager.GetEntity<IBOCamera>(m_guidCamera);
                break;
            }
        }
    }

    /// <summary>
    /// called when [entity invalidated].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EntityInvalidatedEventArgs"/> instance containing the event data.</param>
    private void OnEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
    {
        // Only running live camera sessions react; playback keeps its streams.
        if (m_mediaPlayer == null || !m_initializeVideoCalled || m_boCamera == null || !m_mediaPlayer.IsPlayingLiveStream)
        {
            Logger.TraceInformation("Entity invalidated, but viewer is not initialized");
            return;
        }

        foreach (EventUpdateData eventUpdateData in e.Updates)
        {
            // A relationship change on this camera can change its streams. Only a change in the
            // enabled audio streams for the resolved usage triggers a full live reconnect, and the
            // loop stops once a reconnect has happened.
            if (eventUpdateData.EntityGuid == m_boCamera.EntityGuid && (eventUpdateData.ValidFlag & UpdateFlags.Relationship) == UpdateFlags.Relationship)
            {
                var streams = m_boCamera.GetStreams(Network, m_streamUsageEvaluated);
                if (AudioStreamChanged(streams))
                {
                    Logger.TraceDebug("Entity added >> Camera invalidated and streams changed");
                    ReconnectLiveVideo();
                    break;
                }
                else
                {
                    Logger.TraceDebug("Entity added >> Camera invalidated, but streams did not change");
                }
            }
        }
    }

    /// <summary>
    /// called when [frame rate refreshed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="FrameRateRefreshedEventArgs"/> instance containing the event data.</param>
    private void OnFrameRateRefreshed(object sender, FrameRateRefreshedEventArgs e)
    {
        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        // Rounded to the nearest whole number, so 29.97 becomes 30.
        FrameRate = (int)Math.Round(e.RenderingRate);
    }

    private void OnTimeUpdate(object sender, EventArgs<DateTime> e)
    {
        // Time updates are forwarded without any range or state filter, unlike frames.
        CurrentTimeUpdated?.Invoke(this, e);
    }

    /// <summary>
    /// called when [frame received].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="FrameReceivedEventArgs"/> instance containing the event data.</param>
    private void OnFrameReceived(object sender, FrameReceivedEventArgs e)
    {
        // Frames outside the specific range are dropped first, so they neither clear messages nor
        // move CurrentFrameTime.
        if (m_specificRange != null)
        {
            if (e.FrameTime < m_specificRange.StartTime || e.FrameTime > m_specificRange.EndTime)
            {
                return;
            }
        }

        // Frames are also ignored while playback is impossible in the player's state, or while a
        // seek or live switch still waits for a playable state, so a stale frame cannot clear the
        // waiting message.
        if (m_mediaPlayer != null && !m_mediaPlayer.State.IsPlaybackImpossible(true) && !m_isWaitingForPlayableState)
        {
            ClearMessages();
            m_currentFrameTime = e.FrameTime;
            FrameReceived?.Invoke(this, e);
        }
    }

    /// <summary>
    /// called when [HWND changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnHwndChanged(object sender, EventArgs e)
    {
        Logger.TraceDebug("Hwnd changed");
        HwndChanged.Raise(this, e);
    }

    /// <summary>
    /// called when [image transformation information received].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="ImageTransformationInfoEventArgs"/> instance containing the event data.</param>
    private void OnImageTransformationInfoReceived(object sender, ImageTransformationInfoEventArgs e)
    {
        Logger.Debug?.Trace($"Transformation information received {e?.GetType()}");
        // Three argument subtypes are recognised; any other transformation info is only traced.
        if (e is DewarpedZoneChangedEventArgs)
        {
            DewarpedZoneChangedEventArgs dewarpedZoneChanged = (DewarpedZoneChangedEventArgs)e;
            // The dewarped zone arrives as a vertex count with parallel X and Y arrays, turned
            // into a closed outline by ConvertVerticesToPathGeometry.
            DewarpedZoneChanged?.Invoke(this, new EventArgs<PathGeometry>(ConvertVerticesToPathGeometry(dewarpedZoneChanged.DewarpedZoneVertexNumber, dewarpedZoneChanged.DewarpedZoneVertexX, dewarpedZoneChanged.DewarpedZoneVertexY)));
        }
        else if (e is DewarpableZoneChangedEventArgs)
        {
            DewarpableZoneChangedEventArgs dewarpableZoneChanged = (DewarpableZoneChangedEventArgs)e;

            // The ellipse is built directly from the centre and radius values in the arguments,
            // without scaling.
            EllipseGeometry dewarpableEllipse = new EllipseGeometry(new System.Windows.Point(dewarpableZoneChanged.DewarpableZoneCenterRatioX, dewarpableZoneChanged.DewarpableZoneCenterRatioY), dewarpableZoneChanged.DewarpableZoneRadiusRatioX, dewarpableZoneChanged.DewarpableZoneRadiusRatioY);

            DewarpableZoneChanged?.Invoke(this, new EventArgs<EllipseGeometry>(dewarpableEllipse));
        }
        else if (e is DewarpedPositionChangedEventArgs)
        {
            DewarpedPositionChangedEventArgs position = (DewarpedPositionChangedEventArgs)e;
            DewarpedPositionChanged?.Invoke(this, new DigitalPtzCoordinatesChangedEventArgs(position.Pan, position.Tilt, position.Zoom));
        }
    }

    /// <summary>
    /// called when [initialize video completed].
    /// </summary>
    /// <param name="asyncResult">The asynchronous result.</param>
    private void OnInitializeVideoCompleted(IAsyncResult asyncResult)
    {
        // When called off the dispatcher thread, the method reposts itself to the dispatcher, so
        // every UI update below runs on the control's thread.
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.BeginInvoke(() => OnInitializeVideoCompleted(asyncResult));
            return;
        }

        // A null camera means no camera session is current any more, since Stop clears it; the
        // result is then dropped without EndInitialize.
        if (m_boCamera == null)
        {
            Logger.TraceInformation("Initialize video completed, but camera is null");
            return;
        }

        try
        {
            Logger.TraceInformation("Initialize video completed");
            // Failures raised here or in the later steps are turned by the catch clauses below
            // into overlay errors.
            m_mediaPlayer.EndInitialize(asyncResult);

            m_performanceStopWatch.Stop();
            Logger.TracePerformance("Initializing player took: {0}ms", m_performanceStopWatch.ElapsedMilliseconds);
            m_performanceStopWatch.Reset();

            // Set before the overlay update so UpdateOverlayDisplayMode can leave the FadeIn
            // state.
            m_playerInitializationCompleted = true;

            // Live caching is applied only for the most recent InitializeVideo call, found by
            // comparing the async state with the current context guid, and only when the player
            // can cache live video.
            if ((Guid)asyncResult.AsyncState == m_initializationContext && CheckCapability(FeatureCapabilities.LiveCaching))
            {
                m_mediaPlayer.IsLiveCachingEnabled = IsLiveCachingSupported && m_enableLiveCaching;
            }

            // In the Error state the overlay mode is left alone; the Error state change already
            // updated it through ShowError.
            if (m_mediaPlayer.State != PlayerState.Error)
            {
                UpdateOverlayDisplayMode();
            }

            // Re-applies the statistics overlay now that the player is ready; this also recomputes
            // the overlay mode.
            OnDisplayStatisticsChanged();

            Logger.TraceDebug("Initialize video completed >> Completed with player state {0}", m_mediaPlayer.State);

            InitializeVideoCompleted?.Invoke(this, EventArgs.Empty);
        }
        catch (MediaRouterUnAvailableException e)
        {
            Logger.TraceWarning(e, "Initialize video completed >> Media router unavailable...");
            ShowError(TLanguage.GetString(1543), TLanguage.GetString(5894));
        }
        catch (MediaComponentInitializationException e)
        {
            Logger.TraceWarning(e, "Initialize video completed >> Media player exception...");
            // Each known failure type gets its own title from the language resources. The
            // description comes from the inner exception's message when there is one, otherwise
            // from the exception itself.
            ShowError(TLanguage.GetString(196), e.InnerException != null ? e.InnerException.Message : e.Message);
        }
        catch (NotSupportedException e)
        {
            Logger.TraceWarning(e, "Initialize video completed >> Not supported...");
            ShowError(TLanguage.GetString(196), e.Message);
        }
        catch (InvalidOperationException e)
        {
            Logger.TraceWarning(e, "Initialize video completed >> Invalid operation...");
            ShowError(TLanguage.GetString(196), e.Message);
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Initialize video completed >> Unknown exception...");
            ShowException(ex);
        }
    }

    /// <summary>
    /// called when [initialize video file completed].
    /// </summary>
    /// <param name="asyncResult">The asynchronous result.</param>
    private void OnInitializeVideoFileCompleted(IAsyncResult asyncResult)
    {
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.BeginInvoke(() => OnInitializeVideoFileCompleted(asyncResult));
            return;
        }

        // Dropped when no file session is current any more, because Stop cleared it before
        // completion.
        if (m_videoFile == null)
        {
            Logger.TraceInformation("Initialize video file completed, but video file is null");
            return;
        }

        try
        {
            Logger.TraceDebug("Initialize video file completed");
            m_mediaPlayer.EndInitialize(asyncResult);

            // The stopwatch is not reset here; the next InitializeVideo or InitializeVideoFile
            // resets it before timing.
            m_performanceStopWatch.Stop();
            Logger.TracePerformance("Initializing the player took: {0}ms", m_performanceStopWatch.ElapsedMilliseconds);

            m_playerInitializationCompleted = true;

            OnDisplayStatisticsChanged();
            UpdateOverlayDisplayMode();

            Logger.TraceDebug("Initialize video file completed >> Completed with player state {0}", m_mediaPlayer.State);

            InitializeVideoFileCompleted?.Invoke(this, EventArgs.Empty);
        }
        catch (MediaComponentInitializationException e)
        {
            // An unsupported archive version can arrive wrapped in the initialization exception or
            // on its own; both paths show the same version message.
            var unsupportedVersionException = e.InnerException as UnsupportedVersionException;
            if (unsupportedVersionException != null)
            {
                Logger.TraceWarning(e, "Initialize video file completed >> Unsupported version inner exception...");
                DisplayUnsupportedVersionException(unsupportedVersionException);
            }
            else if (e.InnerException != null)
            {
                Logger.TraceWarning(e, "Initialize video file completed >> Inner exception...");
                ShowError(TLanguage.GetString(196), e.InnerException.Message);
            }
            else
            {
                Logger.TraceWarning(e, "Initialize video file completed >> Exception...");
                ShowError(TLanguage.GetString(196), e.Message);
            }
        }
        catch (NotSupportedException e)
        {
            Logger.TraceWarning(e, "Initialize video file completed >> Not supported exception...");
            ShowError(TLanguage.GetString(196), e.Message);
        }
        catch (UnsupportedVersionException ex)
        {
            Logger.TraceWarning(ex, "Initialize video file completed >> Unsupported version exception...");
            DisplayUnsupportedVersionException(ex);
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Initialize video file completed >> Unknown exception...");
            ShowException(ex);
        }
    }

    /// <summary>
    /// called when [IP source conflict detected].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="IpSourceConflictDetectedEventArgs"/> instance containing the event data.</param>
    private void OnIpSourceConflictDetected(object sender, IpSourceConflictDetectedEventArgs e)
    {
        Logger.Debug?.Trace($"Ip source conflict detected {string.Join(" | ", e.StreamSources)}");

        // An empty source list clears an earlier conflict message; see
        // DisplayIpSourceConflictMessage.
        DisplayIpSourceConflictMessage(e.StreamSources);
    }

    /// <summary>
    /// called when [IP source refreshed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="IpSourceRefreshedEventArgs"/> instance containing the event data.</param>
    private void OnIpSourceRefreshed(object sender, IpSourceRefreshedEventArgs e)
    {
        Logger.Debug?.Trace($"Ip source changed from {SourceIp} to {e.IpSource}");

        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        SourceIp = e.IpSource;
    }

    /// <summary>
    /// called when [is blocked changed].
    /// </summary>
    private void OnIsBlockedChanged()
    {
        Logger.Debug?.Trace($"Is blocked changed to {IsBlocked}");
        // Null removes the blocking message from the status display.
        m_videoStatusDisplay.BlockingMessage = IsBlocked ? TLanguage.GetString(7170) : null;
    }

    /// <summary>
    /// called when [lens discovered].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="LensDiscoveredEventArgs"/> instance containing the event data.</param>
    private void OnLensDiscovered(object sender, LensDiscoveredEventArgs e)
    {
        Logger.Debug?.Trace($"Lens discovered to {e.Lens?.Serialize()}");

        // Replaces the lens that InitializeVideo took from the camera entity with the one the
        // player discovered.
        VideoLens = e.Lens;
        EventHandler lensDiscovered = LensDiscovered;
        if (lensDiscovered != null)
        {
            lensDiscovered(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// called when [live playback mode toggled].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="LivePlaybackToggleEventArgs"/> instance containing the event data.</param>
    private void OnLivePlaybackModeToggled(object sender, LivePlaybackToggleEventArgs e)
    {
        Logger.Debug?.Trace($"Live playback toggled from {m_playingLive} to {e.IsPlayingLiveStream}");

        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        // Ignored after Stop, so m_playingLive stays null until a new session reports its mode.
        m_playingLive = e.IsPlayingLiveStream;

        LivePlaybackModeToggled?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// called when [looping changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="LoopingModeChangeEventArgs"/> instance containing the event data.</param>
    private void OnLoopingChanged(object sender, LoopingModeChangeEventArgs e)
    {
        Logger.Debug?.Trace($"Looping changed to {e.IsLoopActive} : {e.Range}");
        LoopingChanged.Raise(this, e);
    }

    /// <summary>
    /// called when [media component recovered].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnMediaComponentRecovered(object sender, EventArgs e)
    {
        Logger.Debug?.Trace("Media component recovered");
        // Raised as a handle change so listeners read Hwnd again after the component recovered.
        HwndChanged.Raise(this);
    }

    /// <summary>
    /// called when [message display reconnect].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnMessageDisplayReconnect(object sender, EventArgs e) // action at the reconnect button
    {
        Logger.Debug?.Trace("Message display reconnect");

        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        // Without a seek since the last Stop or SwitchToLive the viewer counts as live; otherwise
        // playback is reconnected at the last seek time.
        if (m_lastSeekTime == DateTime.MinValue)
        {
            Logger.TraceDebug("Displaying reconnect message : Live");
            ReconnectLiveVideo();
        }
        else
        {
            Logger.TraceDebug("Displaying reconnect message : Playback");
            ReconnectPlaybackVideo();
        }
    }

    /// <summary>
    /// called when [message display show details].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnMessageDisplayShowDetails(object sender, EventArgs e) // action at the show details button
    {
        Logger.Debug?.Trace("Message display show details");

        ShowStatusOverlay();
    }

    /// <summary>
    /// Ons the motion detected.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="MediaMotionMapEventArgs"/> instance containing the event data.</param>
    private void OnMotionDetected(object sender, MediaMotionMapEventArgs e)
    {
        // Motion maps are forwarded only while detection is enabled, wrapped in the viewer
        // interface's own argument type.
        if (IsMotionDetectionEnabled && MotionDetected != null)
        {
            MotionDetected(this, new MotionMapEventArgs(e.MotionMap));
        }
    }

    /// <summary>
    /// called when [multicast ip source refreshed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="IpSourceRefreshedEventArgs"/> instance containing the event data.</param>
    private void OnMulticastIpSourceRefreshed(object sender, IpSourceRefreshedEventArgs e)
    {
        Logger.Debug?.Trace($"Multicast IP changed from {MulticastIp} to {e.IpSource}");

        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        MulticastIp = e.IpSource;
    }

    /// <summary>
    /// called when [network transport changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnNetworkTransportChanged(object sender, EventArgs e)
    {
        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        NetworkTransports transports = ToNetworkTransports(m_mediaPlayer.NetworkTransport);
        // Assigned only when the mapped value differs, so unchanged readings raise no property
        // notification.
        if (NetworkTransport != transports)
        {
            Logger.Debug?.Trace($"Network transport changed from {NetworkTransport} to {transports}");
            NetworkTransport = transports;
        }
    }

    /// <summary>
    /// Ons the next video is rendering.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="InitializedComponentReadyEventArgs"/> instance containing the event data.</param>
    private void OnNextVideoIsRendering(object sender, InitializedComponentReadyEventArgs e)
    {
        Logger.TraceDebug("Next video is rendering");

        // Synchronized viewers do not use prepared videos, so the event is ignored.
        if (SynchronizeVideo)
        {
            return;
        }

        // The rendering video is identified by the entity guid inside its player configuration.
        Guid guid = e.Configuration.ContextSpecificAs<MediaPlayerConfiguration>().EntityGuid;

        // A stream usage change prepared this video: switch to it at speed 1, not paused, without
        // telling listeners. The flag is cleared first so a second event cannot trigger a second
        // switch.
        if (m_isPreparingForStreamChange)
        {
            m_isPreparingForStreamChange = false;
            SwitchToPreparedVideo(guid, 1, false, null);
            return;
        }

        InternalPreparedVideoIsRendering?.Invoke(this, e);

        PreparedVideoIsRendering?.Invoke(this, new PreparedVideoEventArgs(guid, e.Success));
    }

    /// <summary>
    /// Ons the playback buffer ready.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="PlaybackBufferEventArgs"/> instance containing the event data.</param>
    private void OnPlaybackBufferReady(object sender, PlaybackBufferEventArgs e)
    {
        Logger.TraceDebug("Playback buffer is ready");
        PlaybackBufferReady.Raise(this, e);
    }

    /// <summary>
    /// called when [playback sequence list retrieved].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="PlaybackSequenceListRetrievedEventArgs"/> instance containing the event data.</param>
    private void OnPlaybackSequenceListRetrieved(object sender, PlaybackSequenceListRetrievedEventArgs e)
    {
        Logger.TraceDebug("Playback sequence list retrieved, contains {0} sequences", e.AllowedSequences != null ? e.AllowedSequences.Count : 0);

        // A cancelled request leaves the earlier list and the waiting flag unchanged.
        if (e.IsCancelled)
        {
            return;
        }

        // Each allowed sequence is copied into a new DateTimeRange.
        PlaybackSequenceList = e.AllowedSequences.Select(sequence => (IDateTimeRange)new DateTimeRange(sequence.StartTime, sequence.EndTime)).ToList();

        if (m_specificRange != null)
        {
            Logger.TraceDebug("Playback sequence list retrieved >> Applying specific range");
            List<IDateTimeRange> masks = new() { m_specificRange };
            // DateTimeRangeHelper.TrimListWithMasks is given the specific range as the only mask.
            PlaybackSequenceList = DateTimeRangeHelper.TrimListWithMasks(PlaybackSequenceList, masks);
        }

        m_waitingForSequences = false;

        // Only the waiting message set by DisplayWaitingForVideoMessage is cleared; any other
        // message stays.
        if (m_videoStatusDisplay.VideoMessage == TLanguage.GetString(5159))
        {
            Logger.TraceDebug("Playback sequence list retrieved >> Clearing waiting for data message");
            ClearMessages();
        }

        PlaybackSequenceListRetrieved?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// called when [playback source availability changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="PlaybackSourceChangeEventArgs"/> instance containing the event data.</param>
    private void OnPlaybackSourceAvailabilityChanged(object sender, PlaybackSourceChangeEventArgs e)
    {
        Logger.TraceDebug("Playback source availability changed");
        PlaybackSourceAvailabilityChanged?.Invoke(this, e);
    }

    /// <summary>
    /// called when [player state changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="PlayerStateChangedEventArgs"/> instance containing the event data.</param>
    private void OnPlayerStateChanged(object sender, PlayerStateChangedEventArgs e)
    {
        Logger.TraceDebug("Player state changed to {0} with video message: {1}", e.State, m_videoStatusDisplay.VideoMessage);

        if (m_mediaPlayer != null)
        {
            // Buffering starts the delayed buffering message. Any other state cancels it, together
            // with a pending no-video check.
            if (e.State == PlayerState.Buffering)
            {
                StartBufferingDisplayTimer();
            }
            else
            {
                StopBufferingDisplayTimer();
                StopNoVideoButtomTimer();
            }

            // Ends the frame suppression that Seek or SwitchToLive started.
            if (m_isWaitingForPlayableState && e.State.IsPlayable())
            {
                m_isWaitingForPlayableState = false;
            }

            switch (e.State)
            {
                case PlayerState.Stalled:
                    StartDetailsButtonTimer();
                    break;
                // At either end of the recording a message is shown unless looping. With looping
                // and synchronized video, the no-video check runs 1 s later and shows its message
                // only if the player is still not playable then.
                case PlayerState.PlaybackReachedEnd:
                    if (!IsLooping)
                    {
                        DisplayEndReachedMessage();
                    }
                    else if (IsVideoSynchronized)
                    {
                        StartNoVideoDisplayTimer();
                    }

                    break;
                case PlayerState.PlaybackReachedBegin:
                    if (!IsLooping)
                    {
                        DisplayBeginReachedMessage();
                    }
                    else if (IsVideoSynchronized)
                    {
                        StartNoVideoDisplayTimer();
                    }

                    break;
                case PlayerState.Waiting:
                    DisplayWaitingForVideoMessage();
                    break;
                case PlayerState.Playing:
                case PlayerState.Paused:
                case PlayerState.Finished:
                    StopDetailsButtonTimer();
                    break;
                case PlayerState.Closed:
                case PlayerState.Closing:
                    StopDetailsButtonTimer();
                    break;
                case PlayerState.Buffering:
                    StartDetailsButtonTimer();
                    break;
                // NoData is not reported while the player positions through playback files.
                case PlayerState.NoData:
                    if (m_mediaPlayer.SequencePositioning != SequencePositioning.PlaybackFiles)
                    {
                        DisplayNoVideoMessage(e.State);
                    }

                    break;

                case PlayerState.NoMoreData:
                case PlayerState.Debug:
                    DisplayNoVideoMessage(e.State);
                    break;
                case PlayerState.Error:
                    // The player's error details decide between the no-video message and a full
                    // error; see ShowError.
                    ShowError(m_mediaPlayer.ErrorDetails);
                    break;
            }
        }
        else
        {
            Logger.TraceInformation("Player state changed >> Media player is null");
        }

        // StateChanged is raised for every state, even when no player exists.
        StateChanged?.Invoke(this, e);
    }

    /// <summary>
    /// called when [play speed changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="PlaySpeedChangeEventArgs"/> instance containing the event data.</param>
    private void OnPlaySpeedChanged(object sender, PlaySpeedChangeEventArgs e)
    {
        Logger.TraceDebug("Play speed changed");
        PlaySpeedChanged.Raise(this, e);
    }

    private void OnProxyLoggedOff(object sender, LoggedOffEventArgs e)
    {
        Logger.TraceDebug("Proxy logged off");
        UpdateOverlayDisplayMode();
    }

    private void OnProxyLoggedOn(object sender, LoggedOnEventArgs e)
    {
        Logger.TraceDebug("Proxy logged on");
        // Logon matters because UpdateOverlayDisplayMode fades out camera overlays only while
        // logged on. The player then raises its state events again, so the messages are rebuilt
        // from the current state.
        UpdateOverlayDisplayMode();

        if (m_mediaPlayer != null)
        {
            m_mediaPlayer.FireStateEvents();
        }
    }

    private void OnQualityChanged(object sender, QualityChangeEventArgs e)
    {
        Logger.Debug?.Trace($"Quality changed from {m_videoStatusDisplay.m_videoMessageDisplay.IsVideoQualityDegraded} to {e.IsQualityDegraded}");
        // Only the degraded-quality flag of the message display changes; the video message is left
        // as it is.
        m_videoStatusDisplay.m_videoMessageDisplay.IsVideoQualityDegraded = e.IsQualityDegraded;
    }

    /// <summary>
    /// called when [RTP packets lost refreshed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="RtpPacketsLostRefreshedEventArgs"/> instance containing the event data.</param>
    private void OnRtpPacketsLostRefreshed(object sender, RtpPacketsLostRefreshedEventArgs e)
    {
        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        RtpPacketLost = e.RtpPacketsLost;
    }

    /// <summary>
    /// called when [specific range end reached].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnSpecificRangeEndReached(object sender, EventArgs e)
    {
        Logger.TraceDebug("Specific end reached");
        SpecificRangeEndReached.Raise(this, e);
    }

    /// <summary>
    /// called when [started].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnStarted(object sender, EventArgs e)
    {
        Logger.TraceDebug("Started");
        VideoStarted.Raise(this, EventArgs.Empty);
    }

    /// <summary>
    /// called when [stopped].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnStopped(object sender, EventArgs e)
    {
        Logger.TraceDebug("Stopped");
        VideoStopped.Raise(this, EventArgs.Empty);
    }

    /// <summary>
    /// called when [streaming status changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="StreamingConnectionStatusChangeEventArgs"/> instance containing the event data.</param>
    private void OnStreamingStatusChanged(object sender, StreamingConnectionStatusChangeEventArgs e)
    {
        Logger.Debug?.Trace($"Streaming status changed from {m_streamingStatus} to {e.Status}");
        m_streamingStatus = e.Status;

        // The status enum's attribute supplies resource ids; a details id of -1 means no details
        // text.
        var statusAttribute = m_streamingStatus.GetEnumerationAttribute();
        string statusString = TLanguage.GetString(statusAttribute.ResourceId);
        string statusDetailsString = statusAttribute.ResourceIdDetails != -1 ? TLanguage.GetString(statusAttribute.ResourceIdDetails) : string.Empty;

        // Every status is added to the status list, marked in progress as the status itself
        // reports.
        m_videoStatusDisplay.AddStatus(statusString, m_streamingStatus.IsStatusInProgress(), statusDetailsString);

        // VideoBlocked is the only status that sets IsBlocked; any other status clears it.
        IsBlocked = m_streamingStatus == StreamingConnectionStatus.VideoBlocked;

        // Stopping first restarts the 1 s countdown, because StartStreamingStatusTimer does
        // nothing while the timer runs. The tick then decides whether the status becomes the video
        // message.
        StopStreamingStatusTimer();
        StartStreamingStatusTimer();
    }

    /// <summary>
    /// called when [timeline range changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="TimelineRangeChangeEventArgs"/> instance containing the event data.</param>
    private void OnTimelineRangeChanged(object sender, TimelineRangeChangeEventArgs e)
    {
        // While a specific range is set, the player's timeline changes are not forwarded to
        // listeners.
        if (m_specificRange != null)
        {
            Logger.TraceDebug("Timeline range changed, but specific range is set");
            return;
        }

        if (Logger.IsDebugEnabled)
        {
            Logger.TraceDebug("Timeline range changed from {0} to {1}", e.Range != null ? (string)e.Range.StartTime.ToLogTime() : "null", e.Range != null ? (string)e.Range.EndTime.ToLogTime() : "null");
        }

        TimelineRangeChanged.Raise(this, e);
    }

    /// <summary>
    /// called when [timer buffering display].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnTimerBufferingDisplay(object sender, EventArgs e)
    {
        Logger.Debug?.Trace("Display buffering timer triggered");

        // One-shot: stops itself, then shows the buffering message only if the player is still
        // buffering.
        StopBufferingDisplayTimer();
        DisplayBufferingStatus();
    }

    /// <summary>
    /// called when [timer streaming status].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnTimerStreamingStatus(object sender, EventArgs e)
    {
        Logger.Debug?.Trace("Streaming status timer triggered");

        StopStreamingStatusTimer();

        if (m_mediaPlayer != null)
        {
            // Uses the player's state at tick time, not the state when the status changed.
            DisplayStreamingStatus(m_mediaPlayer.State);
        }
    }

    /// <summary>
    /// called when [timer details button].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnTimerDetailsButton(object sender, EventArgs e)
    {
        Logger.Debug?.Trace("Display details button timer triggered");

        if (m_mediaPlayer != null)
        {
            // If the player is still stalled or buffering 10 s after the timer started, the
            // details button appears; if the state moved on, nothing is shown.
            if (m_mediaPlayer.State == PlayerState.Stalled || m_mediaPlayer.State == PlayerState.Buffering)
            {
                DisplayDetailsButton();
            }
        }

        StopDetailsButtonTimer();
    }

    /// <summary>
    /// called when [no video button].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnNoVideoButton(object sender, EventArgs e)
    {
        Logger.Debug?.Trace("No video button timer triggered");

        if (m_mediaPlayer != null)
        {
            PlayerState playerState = m_mediaPlayer.State;
            // The no-video message is shown only if the player is still not playable when the
            // delay ends.
            if (!playerState.IsPlayable())
            {
                DisplayNoVideoMessage(playerState);
            }
        }

        StopNoVideoButtomTimer();
    }

    /// <summary>
    /// called when [timer stream usage warning].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void OnTimerStreamUsageWarning(object sender, EventArgs e)
    {
        Logger.Debug?.Trace("Display stream usage warning timer triggered");
        // Stopped first so the timer fires once per restart.
        m_timerStreamUsageWarning.Stop();
        DisplayStreamUsageWarning();
    }

    /// <summary>
    /// called when [unhandled exception].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="UnhandledExceptionEventArgs"/> instance containing the event data.</param>
    private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        Exception exception = e.ExceptionObject as Exception;
        Logger.Debug?.Trace(exception, "Unhandled exception occured");
        // Pending message timers are cancelled so their delayed messages cannot cover the
        // exception.
        StopDetailsButtonTimer();
        StopBufferingDisplayTimer();
        StopNoVideoButtomTimer();

        // An exception object that is not an Exception is reported as a generic exception instead.
        if (exception != null)
        {
            Logger.TraceWarning(exception, "Unhandled exception occured");
            ShowException(exception);
        }
        else
        {
            Logger.TraceWarning("Unhandled unknown exception occured");
            {
                var unknownException = new Exception("Unknown exception.");
                ShowException(unknownException);
            }
        }
    }

    /// <summary>
    /// called when [usage warning received].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="UsageWarningEventArgs"/> instance containing the event data.</param>
    private void OnUsageWarningReceived(object sender, UsageWarningEventArgs e)
    {
        Logger.Debug?.Trace($"Usage warning received {e.Warning}");

        // Each warning type becomes a workspace notification with its own resource text; types not
        // listed here are ignored.
        switch (e.Warning)
        {
            case WarningType.NoPrioritization:
                NotificationObserver.Instance.AddNotification(new Notification(string.Empty, TLanguage.GetString(5334), MessageBoxIcon.Exclamation));
                break;
            case WarningType.NotEnoughCompression:
                NotificationObserver.Instance.AddNotification(new Notification(string.Empty, TLanguage.GetString(5336), MessageBoxIcon.Exclamation));
                break;
            case WarningType.NotEnoughCompressionStream:
                NotificationObserver.Instance.AddNotification(new Notification(string.Empty, TLanguage.GetString(5335), MessageBoxIcon.Exclamation));
                break;
            case WarningType.ConflictWithOtherClient:
                NotificationObserver.Instance.AddNotification(new Notification(string.Empty, TLanguage.GetString(9737), MessageBoxIcon.Exclamation));
                break;
            case WarningType.NotEnoughArchiverResource:
                NotificationObserver.Instance.AddNotification(new Notification(string.Empty, TLanguage.GetString(12268), MessageBoxIcon.Exclamation));
                break;
            case WarningType.LowBandwidth:
                // The low bandwidth text is formatted with the camera name, else the file name,
                // else an empty string.
                string cameraName = string.Empty;
                if (m_boCamera != null)
                {
                    cameraName = m_boCamera.Name;
                }
                else if (m_videoFile != null)
                {
                    cameraName = Path.GetFileName(m_videoFile.FilePath);
                }

                NotificationObserver.Instance.AddNotification(new Notification(string.Empty, string.Format(TLanguage.GetString(10986), cameraName), MessageBoxIcon.Exclamation));
                break;
        }
    }

    /// <summary>
    /// called when [video dimension refreshed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="VideoDimensionRefreshedEventArgs"/> instance containing the event data.</param>
    private void OnVideoDimensionRefreshed(object sender, VideoDimensionRefreshedEventArgs e)
    {
        Logger.Debug?.Trace($"Video dimensions changed to Rendering : {e.RenderingDimensions}, Stream : {e.StreamDimensions}, Transformed : {e.TransformedDimensions}");

        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        // The three reported sizes are copied into their dependency properties before listeners
        // are told.
        RenderingDimension = new Size(e.RenderingDimensions.Width, e.RenderingDimensions.Height);
        TransformedDimension = new Size(e.TransformedDimensions.Width, e.TransformedDimensions.Height);
        StreamDimension = new Size(e.StreamDimensions.Width, e.StreamDimensions.Height);

        if (Logger.IsDebugEnabled)
        {
            Logger.TraceDebug(new TraceEntry("Video dimension refreshed...").SetDetailedMessage("Rendering dimensions {0} \n\r Transformed dimensions {1} \n\r Stream dimensions {2}", RenderingDimension, TransformedDimension, StreamDimension));
        }

        if (VideoDimensionRefreshed != null)
        {
            VideoDimensionRefreshed(this, EventArgs.Empty);
        }

        // New stream dimensions give the stream usage warning a chance to appear, since it needs a
        // known StreamDimension.
        DisplayStreamUsageWarning();
    }

    /// <summary>
    /// Called when [video viewer size changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="SizeChangedEventArgs"/> instance containing the event data.</param>
    private void OnVideoViewerSizeChanged(object sender, SizeChangedEventArgs e)
    {
        Logger.Debug?.Trace($"Video viewer changed from {e.PreviousSize} to {e.NewSize}");
        // Takes the player window's client size when available instead of the new WPF size from
        // the event.
        var size = GetPlayerSize();
        TriggerVideoViewerSizeChanged(size);
    }

    private void OnEncryptionStateChanged(object sender, EncryptionStateChangedEventArgs e)
    {
        Logger.Debug?.Trace($"Encryption state changed from {IsVideoEncrypted} to {e.IsEncrypted} | On unit from {IsVideoEncryptedOnUnit} to {e.IsEncryptedOnUnit}");

        IsVideoEncrypted = e.IsEncrypted;
        IsVideoEncryptedOnUnit = e.IsEncryptedOnUnit;
    }

    /// <summary>
    /// Applies the rendering transformations.
    /// </summary>
    /// <param name="areTransformationsEnabled">if set to <c>true</c> [are transformations enabled].</param>
    public void ApplyRenderingTransformations(bool areTransformationsEnabled)
    {
        Logger.TraceDebug("Applying rendering transformations set to {0}", areTransformationsEnabled ? "enabled" : "disabled");
        // Forwarded directly, without the session check the other commands make.
        m_mediaPlayer.ApplyRenderingTransformations(areTransformationsEnabled);
    }

    /// <summary>
    /// Begins the get playback audit report.
    /// </summary>
    /// <param name="callback">The callback.</param>
    /// <param name="state">The state.</param>
    /// <returns></returns>
    public IAsyncResult BeginGetPlaybackAuditReport(AsyncCallback callback, object state)
    {
        if (m_mediaPlayer != null)
        {
            return m_mediaPlayer.BeginGetPlaybackAuditReport(callback, state);
        }

        // Without a player, returns a result already completed with null, so
        // EndGetPlaybackAuditReport also gets null.
        var asyncResult = new AsyncResult<List<PlaybackRangeInfo>>(callback, state);
        asyncResult.Complete(null);
        return asyncResult;
    }

    /// <summary>
    /// Begins the get video cache.
    /// </summary>
    /// <param name="callback">The callback.</param>
    /// <param name="state">The state.</param>
    /// <returns></returns>
    public IAsyncResult BeginGetVideoCache(AsyncCallback callback, object state)
    {
        // Without a session or the live caching capability, returns a result already completed
        // with the shared empty list.
        if (m_mediaPlayer == null || !m_initializeVideoCalled || !CheckCapability(FeatureCapabilities.LiveCaching))
        {
            Logger.TraceDebug("Begin getting video cache, but player is not initialized");
            var asyncResult = new AsyncResult<List<IDateTimeRange>>(callback, state);
            asyncResult.Complete(m_defaultCachingList);
            return asyncResult;
        }

        Logger.TraceDebug("Begin getting video cache");
        return m_mediaPlayer.BeginGetBufferBoundaries(callback, state);
    }

    /// <summary>
    /// Clears the prepared videos.
    /// </summary>
    public void ClearPreparedVideos()
    {
        Logger.Debug?.Trace("Clear prepared videos.");
        // Cancels on the player, then forgets the local entries and any pending stream change, so
        // a late NextVideoIsRendering is reported to listeners instead of switched to.
        m_mediaPlayer.CancelPreparedVideos();
        m_preparedVideos.Clear();
        m_isPreparingForStreamChange = false;

        PreparedVideosCleared?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Clears the view window.
    /// </summary>
    /// <param name="leavingDigitalZoom">if set to <c>true</c> [leaving digital zoom].</param>
    public void ClearViewWindow(bool leavingDigitalZoom = false)
    {
        Logger.Debug?.Trace($"Clear view window, leave digital zoom is {leavingDigitalZoom}");
        if (m_mediaPlayer == null || !m_initializeVideoCalled || !m_digitalZoomEnabled)
        {
            return;
        }

        try
        {
            // Whether a zoom window was actually active is remembered, because only leaving a real
            // zoom leads to a new stream choice.
            var hadViewWindow = m_mediaPlayer.ViewWindow != null;
            m_mediaPlayer.ClearViewWindow();
            m_digitalZoomEnabled = false;

            // After leaving digital zoom on live video, usage is resolved again without the zoom
            // override, and a stream change starts if it maps to a different stream.
            if (m_boCamera != null && m_mediaPlayer.IsPlayingLiveStream && leavingDigitalZoom && hadViewWindow)
            {
                var newUsage = EvaluateStreamUsage(m_streamUsage);
                if (ShouldChangeStream(newUsage))
                {
                    ChangeStreamUsage(newUsage);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Clearing view window >> Exeption occured");
            ShowException(ex);
        }
    }

    private bool ShouldChangeStream(StreamUsage newUsage)
    {
        // A change is made only when both usages map to camera streams, the stream guids differ
        // and the player size is not empty. Example: LowResolution and HighResolution mapped to
        // the same stream guid give false, so nothing reconnects.
        var streamUsages = m_boCamera.StreamUsages;

        if (streamUsages.TryGetValue(m_streamUsageEvaluated, out var currentGuid) &&
            streamUsages.TryGetValue(newUsage, out var newGuid) &&
            currentGuid != newGuid)
        {
            return !GetPlayerSize().IsEmpty;
        }

        return false;
    }

    /// <summary>
    /// Controls the PTZ.
    /// </summary>
    /// <param name="command">The command.</param>
    /// <param name="arg1">The arg1.</param>
    /// <param name="arg2">The arg2.</param>
    public void ControlPTZ(VideoPTZCommand command, object arg1, object arg2)
    {
        Logger.Debug?.Trace($"Control PTZ {command} ( {arg1} , {arg2})");
        // PTZ commands are ignored while the video is blocked.
        if (m_mediaPlayer == null || !m_initializeVideoCalled || IsBlocked)
        {
            return;
        }

        try
        {
            // The command is mapped by member name, with START_TILT_UP for unknown names. Both
            // arguments must be boxed ints, or the cast throws into the catch below.
            m_mediaPlayer.ControlPtz(ToPTZCommand(command), (int)arg1, (int)arg2);
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Exception occured while controlling PTZ...");
            ShowException(ex);
        }
    }

    /// <summary>
    /// Clears the messages.
    /// </summary>
    public void ClearMessages()
    {
        // Clearing messages can change the overlay mode, so it is recomputed.
        m_videoStatusDisplay.ClearMessages();
        UpdateOverlayDisplayMode();
    }

    /// <summary>
    /// Displays the no privilege message.
    /// </summary>
    public void DisplayNoPrivilegeMessage()
    {
        Logger.TraceInformation("Displaying no privilege message");
        // Replaces only the video message; the status list and the overlay mode stay as they are.
        m_videoStatusDisplay.VideoMessage = TLanguage.GetString(4187);
    }

    /// <summary>
    /// Displays the no video message.
    /// </summary>
    public void DisplayNoVideoMessage()
    {
        Logger.Debug?.Trace("Display no video");
        // Clears earlier messages first so only the no-video text remains.
        ClearMessages();
        m_videoStatusDisplay.VideoMessage = TLanguage.GetString(8230);
    }

    /// <summary>
    /// Ends the get playback audit report.
    /// </summary>
    /// <param name="asyncResult">The asynchronous result.</param>
    /// <returns></returns>
    public List<PlaybackRangeInfo> EndGetPlaybackAuditReport(IAsyncResult asyncResult)
    {
        if (m_mediaPlayer != null)
        {
            return m_mediaPlayer.EndGetPlaybackAuditReport(asyncResult);
        }

        // Null without a player, matching the result BeginGetPlaybackAuditReport completes with.
        return null;
    }

    /// <summary>
    /// Ends the get video cache.
    /// </summary>
    /// <param name="asyncResult">The asynchronous result.</param>
    /// <returns></returns>
    public List<IDateTimeRange> EndGetVideoCache(IAsyncResult asyncResult)
    {
        List<IDateTimeRange> bufferBoundaries = null;

        try
        {
            Logger.TraceDebug("End getting video cache");
            // A null boundary list becomes the shared empty list. On an exception the error is
            // shown and null is returned.
            bufferBoundaries = m_mediaPlayer.EndGetBufferBoundaries(asyncResult) ?? m_defaultCachingList;
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "End getting video cache >> Exception occured...");
            ShowException(ex);
        }

        // Boundaries are clipped to the specific range when one is set.
        if (bufferBoundaries != null && m_specificRange != null)
        {
            Logger.TraceDebug("End getting video cache >> Applying specific cache");
            var specificRanges = new List<IDateTimeRange> { m_specificRange };
            bufferBoundaries = DateTimeRangeHelper.TrimListWithMasks(bufferBoundaries, specificRanges);
        }

        return bufferBoundaries;
    }

    /// <summary>
    /// Extract cumulated RTP packet loss.
    /// </summary>
    /// <returns></returns>
    public int ExtractCumulatedPacketLossPercentage()
    {
        var packetsLost = m_mediaPlayer.RtpPacketsLost;
        var packetsReceived = m_mediaPlayer.RtpPacketsReceived;
        // Zero or negative received counts return 0.
        if (packetsReceived <= 0)
        {
            return 0;
        }

        // The percentage is truncated to an integer: 5 lost of 200 received gives 500 / 200 = 2.
        return (int)(100.0 * (int)packetsLost) / (int)packetsReceived;
    }

    /// <summary>
    /// Forces the size of the view.
    /// </summary>
    /// <param name="viewSize">Size of the view.</param>
    public void ForceViewSize(Size viewSize)
    {
        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        Logger.TraceDebug("Forcing view size to {0}", viewSize);

        // Overrides the size the player uses for its view.
        m_mediaPlayer.ViewSize = viewSize;
    }

    /// <summary>
    /// Gets the loop range.
    /// </summary>
    /// <param name="startTime">The start time.</param>
    /// <param name="endTime">The end time.</param>
    public void GetLoopRange(out DateTime startTime, out DateTime endTime)
    {
        // The defaults span all time, MinValue to MaxValue, and are what callers get when no
        // session is running.
        startTime = DateTime.MinValue;
        endTime = DateTime.MaxValue;
        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        try
        {
            m_mediaPlayer.GetLoopRange(out startTime, out endTime);
        }
        catch (Exception ex)
        {
            ShowException(ex);
        }
    }

    /// <summary>
    /// Gets the image of the current video stream.
    /// </summary>
    /// <returns></returns>
    public Image GetSnapshot()
    {
        // Needs a started player with the snapshot capability; null otherwise, and on failure.
        if (!IsStarted || !SupportsSnapshots)
        {
            return null;
        }

        try
        {
            Logger.TraceDebug("Getting snapshot");
            return m_mediaPlayer.SnapShot();
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Getting snapshot >> Exception occured");
            ShowException(ex);
        }

        return null;
    }

    /// <summary>
    /// Gets the snapshot.
    /// </summary>
    /// <param name="writeDateTime">if set to <c>true</c> [write date time].</param>
    /// <param name="additionalData">The additional data.</param>
    /// <returns></returns>
    public Image GetSnapshot(bool writeDateTime, string additionalData)
    {
        // Null unless the player is started, and on failure.
        if (!IsStarted)
        {
            return null;
        }

        try
        {
            Logger.TraceDebug("Getting snapshot {0}, additionnal data : {1}", writeDateTime ? "with current time" : string.Empty, additionalData);
            return m_mediaPlayer.SnapShot(true, writeDateTime, additionalData);
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Getting snapshot with additionnal data >> Exception occured");
            ShowException(ex);
        }

        return null;
    }

    /// <summary>
    /// Gets the snapshot.
    /// </summary>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    /// <returns></returns>
    public Image GetSnapshot(int width, int height)
    {
        if (!IsStarted)
        {
            return null;
        }

        try
        {
            Logger.TraceDebug("Getting snapshot for size {0}x{1}", width, height);
            // A width or height of zero or less returns null without calling the player.
            if (width > 0 && height > 0)
            {
                return m_mediaPlayer.SnapShot(width, height, false, null);
            }
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Getting snapshot for size >> Exception occured");
            ShowException(ex);
        }

        return null;
    }

    /// <inheritdoc cref="IVideoViewer.Initialize()"/>
    public void Initialize()
    {
        Logger.TraceDebug("Initializing");

        // Sets up the status overlay and the compositor that every configuration uses.
        // Initialize(workspace) calls this.
        m_videoStatusDisplay.Initialize(this);
        m_hostStatus.Content = m_videoStatusDisplay;

        m_compositor = new ViewboxCompositor(m_mediaPlayerContainer);
    }

    /// <inheritdoc cref="IVideoViewer.Initialize(Lantedor.Workspace.IWorkspace)"/>
    public void Initialize(Lantedor.Workspace.IWorkspace workspace)
    {
        Logger.Debug?.Trace("Initialize with workspace");

        // A second call after a workspace was set is ignored.
        if (Workspace != null)
        {
            Logger.TraceDebug("Initializing with workspace, but workspace is null");
            return;
        }

        Logger.TraceDebug("Initializing with workspace");

        Initialize();

        // Cast to the epsilon workspace interface; a workspace of another type throws here.
        Workspace = (IWorkspace)workspace;
        Proxy = Workspace.Proxy;

        SubscribeProxyEvents();
        // Options are loaded here and again by each InitializeVideo, so changed settings apply to
        // the next session.
        LoadOptions();

        var videoService = Workspace.Services.Get<IVideoService>();
        if (videoService != null)
        {
            // DisplayStatistics follows the video service one way; setting it locally would
            // replace the binding.
            SetBinding(DisplayStatisticsProperty, new Binding
            {
                Source = videoService,
                Mode = BindingMode.OneWay,
                Path = new PropertyPath(VideoService.DisplayStatisticsProperty)
            });
        }

        // Registered for health monitoring; Dispose unregisters it.
        HealthMonitoringSession.SingleInstance.Register(this);
    }

    /// <inheritdoc cref="IVideoViewer.InitializeVideo(IBOCamera)"/>
    public void InitializeVideo(IBOCamera boCamera)
    {
        StreamUsage usage;
        // Cameras with a federation owner use the camera's federation stream usage, others the
        // default usage from the options. Audio is off and live caching is requested.
        if (boCamera != null && (boCamera.Owners.HasOwnerOfType(ExternalSystemType.LantedorSynergis) || boCamera.Owners.HasOwnerOfType(ExternalSystemType.FederationBinding)))
        {
            Logger.TraceDebug("Initializing video for federated usage");
            usage = boCamera.FederationStreamUsage;
        }
        else
        {
            Logger.TraceDebug("Initializing video for default usage");
            usage = DefaultStreamUsage;
        }

        InitializeVideo(boCamera, usage, false, true);
    }

    /// <inheritdoc cref="IVideoViewer.InitializeVideo(IBOCamera, StreamUsage, bool, bool)"/>
    public void InitializeVideo(IBOCamera boCamera, StreamUsage usage, bool initializeAudio, bool enableLiveCaching)
    {
        InitializeVideo(boCamera, usage, initializeAudio, enableLiveCaching, new List<PlaybackSourceSelection>());
    }

    /// <inheritdoc cref="IVideoViewer.InitializeVideo(IBOCamera, StreamUsage, bool, bool, IEnumerable{PlaybackSourceSelection})"/>
    public void InitializeVideo(IBOCamera boCamera, StreamUsage usage, bool initializeAudio, bool enableLiveCaching, IEnumerable<PlaybackSourceSelection> playbackVideoSources)
    {
        // Keeps the stretch setting of the previous session.
        InitializeVideo(boCamera, usage, initializeAudio, enableLiveCaching, playbackVideoSources, m_stretchVideoToTile);
    }

    /// <inheritdoc cref="IVideoViewer.InitializeVideo(IBOCamera, StreamUsage, bool, bool, IEnumerable{PlaybackSourceSelection}, bool)"/>
    public void InitializeVideo(IBOCamera boCamera, StreamUsage usage, bool initializeAudio, bool enableLiveCaching, IEnumerable<PlaybackSourceSelection> playbackVideoSources, bool stretchVideoToTile)
    {
        // The initial stream choice is sized from the current player size.
        var viewSize = GetPlayerSize();
        InitializeVideo(boCamera, usage, initializeAudio, enableLiveCaching, playbackVideoSources, stretchVideoToTile, viewSize);
    }

    /// <inheritdoc cref="IVideoViewer.InitializeVideo(IBOCamera, StreamUsage, bool, bool, IEnumerable{PlaybackSourceSelection}, bool, Size)"/>
    public void InitializeVideo(IBOCamera boCamera, StreamUsage usage, bool initializeAudio, bool enableLiveCaching, IEnumerable<PlaybackSourceSelection> playbackVideoSources, bool stretchVideoToTile, Size initialSize)
    {
        InitializeVideo(boCamera, usage, initializeAudio, enableLiveCaching, playbackVideoSources, stretchVideoToTile, initialSize, null);
    }

    /// <inheritdoc cref="IVideoViewer.InitializeVideo(IBOCamera, StreamUsage, bool, bool, IEnumerable{PlaybackSourceSelection}, bool, Size, IVideoContent)"/>
    public void InitializeVideo(IBOCamera boCamera, StreamUsage usage, bool initializeAudio, bool enableLiveCaching, IEnumerable<PlaybackSourceSelection> playbackVideoSources, bool stretchVideoToTile, Size initialSize, IVideoContent content)
    {
        Logger.Debug?.Trace($"Initialize video for camera {boCamera.EntityGuid}");

        // Without a player, after Dispose, the call is ignored. A null camera and a missing
        // workspace throw, and a logged-off proxy silently skips.
        if (m_mediaPlayer == null)
        {
            return;
        }

        if (boCamera == null)
        {
            throw new ArgumentNullException();
        }

        if (Workspace == null || Proxy == null)
        {
            throw new InvalidOperationException("Workspace has not been set");
        }

        if (!Proxy.IsLoggedOn)
        {
            return;
        }

        LoadOptions();

        m_streamUsage = usage;
        // Usage is resolved before Stop runs, so a digital zoom still active from the previous
        // session forces HighQualityFullSpeed here.
        m_streamUsageEvaluated = EvaluateStreamUsage(m_streamUsage, initialSize);

        // Stop ends any previous session and clears almost all state, so the camera and flags are
        // assigned only after it.
        Stop();

        try
        {
            m_performanceStopWatch.Reset();
            m_performanceStopWatch.Start();

            m_boCamera = boCamera;
            VideoLens = m_boCamera.Lens;
            m_guidCamera = boCamera.EntityGuid;
            m_initializeAudio = initializeAudio;
            // Live caching needs both the caller's request and the playback privilege on this
            // camera. It must follow the assignment of m_guidCamera, which the privilege check
            // reads.
            m_enableLiveCaching = enableLiveCaching && IsLiveCachingAllowedOnCamera();
            m_stretchVideoToTile = stretchVideoToTile;

            MediaPlayerConfiguration mediaPlayerConfiguration = BuildCameraMediaPlayerConfiguration(m_boCamera, m_streamUsageEvaluated, false, playbackVideoSources, content);
            // The first playback video URL is kept to detect later stream changes.
            m_currentVideoUrl = mediaPlayerConfiguration.Streams.Get(StreamingType.Video, StreamingMode.Playback).FirstOrDefault();

            m_videoStatusDisplay.ClearStatusList();
            m_videoStatusDisplay.IsWaiting = true;
            // The initializing message stays up while the asynchronous initialization runs.
            m_videoStatusDisplay.VideoMessage = TLanguage.GetString(9505);

            // A new context guid lets the completion tell whether it belongs to this call.
            m_initializationContext = Guid.NewGuid();
            m_mediaPlayer.BeginInitialize(mediaPlayerConfiguration, OnInitializeVideoCompleted, m_initializationContext);

            // For cameras, reception counts as supported whenever audio was requested.
            m_audioReceptionSupported = m_initializeAudio;

            // Statistics and stream status visibility depend on privileges for this camera, so
            // they are refreshed once its guid is known.
            UpdateStatisticsDisplay();
            UpdateVideoStatusDisplay();

            // Audio URLs come from the camera's streams without a usage filter, unlike the video
            // URL.
            StreamCollection streams = m_boCamera.GetStreams(Network);

            m_currentAudioOutUrl = streams.Get(StreamingType.AudioOut, StreamingMode.Playback).FirstOrDefault();
            m_currentAudioInUrl = streams.Get(StreamingType.AudioIn, StreamingMode.Playback).FirstOrDefault();

            if (m_initializeAudio)
            {
                m_performanceStopWatch.Start();
                // Transmission support is the recorder's initialization result for the camera's
                // audio-out stream.
                m_audioTransmissionSupported = m_audioRecorder.Initialize(m_boCamera.EntityGuid, m_currentAudioOutUrl, m_boCamera.Name, Proxy);
                m_performanceStopWatch.Stop();
                Logger.TracePerformance("Initializing audio recorder took: {0}ms", m_performanceStopWatch.ElapsedMilliseconds);
                m_performanceStopWatch.Reset();
            }

            // Set last: if anything above throws, the viewer stays uninitialized and its commands
            // stay no-ops.
            m_initializeVideoCalled = true;
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Initializing video >> Exception occured");
            ShowException(ex);
        }
    }

    /// <inheritdoc cref="IVideoViewer.InitializeVideoFile(IVideoFile)"/>
    public void InitializeVideoFile(IVideoFile videoFile)
    {
        InitializeVideoFile(videoFile, string.Empty);
    }

    /// <inheritdoc cref="IVideoViewer.InitializeVideoFile(IVideoFile, string)"/>
    public void InitializeVideoFile(IVideoFile videoFile, string playbackSourceUri)
    {
        // Covers all time, MinValue to MaxValue.
        InitializeVideoFile(videoFile, playbackSourceUri, DateTime.MinValue, DateTime.MaxValue);
    }

    /// <inheritdoc cref="IVideoViewer.InitializeVideoFile(IVideoFile, string, DateTime, DateTime)"/>
    public void InitializeVideoFile(IVideoFile videoFile, string playbackSourceUri, DateTime beginTime, DateTime endTime)
    {
        if (m_mediaPlayer == null)
        {
            Logger.TraceInformation("Initializing video file, but media player is null");
            return;
        }

        // An empty file path throws before anything is stopped.
        if (string.IsNullOrEmpty(videoFile.FilePath))
        {
            throw new ArgumentException("File path is invalid.");
        }

        // An end of MinValue is taken as open-ended.
        if (endTime == DateTime.MinValue)
        {
            endTime = DateTime.MaxValue;
        }

        Logger.TraceDebug("Initializing video file");
        LoadOptions();
        Stop();

        try
        {
            // The filter wraps the file and is narrowed to a collection when the playback source
            // URI carries a non-empty collection id.
            var fileFilter = new G64FileFilter(videoFile);

            var collectionId = MediaFileHelper.GetCollectionId(playbackSourceUri);
            if (collectionId.HasValue && collectionId != Guid.Empty)
            {
                fileFilter = fileFilter.WithCollection(collectionId.Value);
            }

            m_videoFile = videoFile;
            IsVideoFile = true;

            m_performanceStopWatch.Reset();
            m_performanceStopWatch.Start();

            var mediaPlayerConfiguration = BuildFileMediaPlayerConfiguration(videoFile, fileFilter);

            m_videoStatusDisplay.ClearStatusList();
            m_videoStatusDisplay.IsWaiting = true;
            m_videoStatusDisplay.VideoMessage = TLanguage.GetString(9505);
            // No async state is passed, so the completion makes no context check, unlike camera
            // sessions.
            m_mediaPlayer.BeginInitialize(mediaPlayerConfiguration, OnInitializeVideoFileCompleted, null);

            // Reception support follows whether the filtered file has an audio track.
            m_audioReceptionSupported = fileFilter.HasAudio;
            m_initializeVideoCalled = true;
        }
        catch (FileNotFoundException e)
        {
            // A missing file shows the no-video message instead of an error.
            Logger.TraceWarning(e, "Initializing video file >> File was not found");
            DisplayNoVideoMessage();
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Initializing video file >> An exception occured");
            ShowException(ex);
        }
    }

    /// <inheritdoc cref="IVideoViewer.Pause()"/>
    public void Pause()
    {
        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        try
        {
            Logger.TraceDebug("Pausing");
            // Failures go to the overlay instead of to the caller, as for the other playback
            // commands.
            m_mediaPlayer.Pause();
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Pausing >> An exception occured");
            ShowException(ex);
        }
    }

    /// <summary>
    /// Plays the next frame.
    /// </summary>
    public void PlayNextFrame()
    {
        Logger.Debug?.Trace("Play next frame");

        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        try
        {
            Logger.TraceDebug("Playing next frame");
            m_mediaPlayer.PlayNextFrame();
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Playing next frame >> An exception occured");
            ShowException(ex);
        }
    }

    /// <summary>
    /// Plays the previous frame.
    /// </summary>
    public void PlayPreviousFrame()
    {
        Logger.Debug?.Trace("Play previous frame");
        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        try
        {
            Logger.TraceDebug("Playing previous frame");
            m_mediaPlayer.PlayPreviousFrame();
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Playing previous frame >> An exception occured");
            ShowException(ex);
        }
    }

    /// <summary>
    /// Prepares the live video.
    /// </summary>
    /// <param name="cameraConfigurations">The camera configurations.</param>
    /// <returns></returns>
    public bool PrepareLiveVideo(IList<Tuple<IBOCamera, bool, StreamUsage>> cameraConfigurations)
    {
        bool prepareIsSuccessful = false;

        // Returns false without preparing when no session is running; a null list throws.
        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            Logger.TraceInformation("Preparing live video, but {0}", m_mediaPlayer == null ? "media player is null" : "initialize video was not called");
            return prepareIsSuccessful;
        }

        if (cameraConfigurations == null)
        {
            throw new ArgumentNullException();
        }

        Logger.TraceDebug("Preparing live video");
        // Earlier prepared videos are cancelled first, so only this batch can be switched to.
        ClearPreparedVideos();

        List<MediaPlayerConfiguration> playerConfigurations = new();
        foreach (var cameraConfiguration in cameraConfigurations)
        {
            var camera = cameraConfiguration.Item1;
            var playAudio = cameraConfiguration.Item2;
            var usage = cameraConfiguration.Item3;
            // Each camera's usage is resolved against the current player size; both the requested
            // and the resolved usage are kept for later comparison.
            var evaluatedUsage = EvaluateStreamUsage(usage);

            MediaPlayerConfiguration mediaPlayerConfiguration = BuildCameraMediaPlayerConfiguration(camera, evaluatedUsage, playAudio, null, null);

            m_preparedVideos.Add(new PrepareVideoData
            {
                Camera = camera,
                VideoConfiguration = mediaPlayerConfiguration,
                Usage = usage,
                UsageEvaluated = evaluatedUsage
            });
            playerConfigurations.Add(mediaPlayerConfiguration);
        }

        try
        {
            m_videoStatusDisplay.ClearStatusList();
            // The player starts preparing all configurations; true only means the request was
            // accepted without an exception.
            m_mediaPlayer.PrepareLiveVideos(playerConfigurations);
            prepareIsSuccessful = true;
        }
        catch (MediaRouterUnAvailableException e)
        {
            Logger.TraceWarning(e, "Preparing live video >> Media router is unavailable");
            ShowError(TLanguage.GetString(1543), TLanguage.GetString(5894));
        }
        catch (MediaComponentInitializationException e)
        {
            Logger.TraceWarning(e, "Preparing live video >> Media player initialization exception occured");
            ShowError(TLanguage.GetString(196), e.InnerException != null ? e.InnerException.Message : e.Message);
        }
        catch (NotSupportedException e)
        {
            Logger.TraceWarning(e, "Preparing live video >> Media player initialization exception occured");
            ShowError(TLanguage.GetString(196), e.Message);
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Preparing live video >> Unknown exception occured");
            ShowException(ex);
        }

        return prepareIsSuccessful;
    }

    /// <summary>
    /// Prepares the specific playback file range.
    /// </summary>
    /// <param name="prepareData">The prepare data.</param>
    /// <returns></returns>
    public bool PrepareSpecificPlaybackFileRange(IList<PrepareVideoData> prepareData)
    {
        Logger.Debug?.Trace($"Prepare specific playback file range : {prepareData?.Count}");

        bool prepareIsSuccessful = false;

        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            Logger.TraceInformation("Preparing specific playback file range, but {0}", m_mediaPlayer == null ? "media player is null" : "initialize video was not called");
            return prepareIsSuccessful;
        }

        if (prepareData == null)
        {
            throw new ArgumentNullException();
        }

        Logger.TraceDebug("Preparing specific playback file range");
        ClearPreparedVideos();

        var prepareDictionary = new Dictionary<MediaPlayerConfiguration, DateTime>();

        foreach (var data in prepareData)
        {
            // Forward play starts the prepared file at its range start, reverse play at its range
            // end. Example: a range of 10:00 to 10:05 at speed -2 switches at 10:05.
            var switchTime = new PlaySpeed(PlaySpeed).IsForward ? data.SpecificRange.StartTime : data.SpecificRange.EndTime;
            // Dictionary.Add throws when the same configuration object appears twice, and it does
            // so outside the try below.
            prepareDictionary.Add(data.VideoConfiguration, switchTime);
            m_preparedVideos.Add(data);
        }

        try
        {
            m_mediaPlayer.PreparePlaybackVideos(prepareDictionary);
            prepareIsSuccessful = true;
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Preparing specific playback file range >> An exception occured");
            ShowException(ex);
        }

        return prepareIsSuccessful;
    }

    /// <summary>
    /// Prepares the specific playback range.
    /// </summary>
    /// <param name="cameraRanges">The camera ranges.</param>
    /// <returns></returns>
    public bool PrepareSpecificPlaybackRange(IList<KeyValuePair<IBOCamera, IDateTimeRange>> cameraRanges)
    {
        bool prepareIsSuccessful = false;

        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            Logger.TraceInformation("Preparing specific playback range, but {0}", m_mediaPlayer == null ? "media player is null" : "initialize video was not called");
            return prepareIsSuccessful;
        }

        if (cameraRanges == null)
        {
            throw new ArgumentNullException();
        }

        Logger.TraceDebug("Preparing specific playback range");
        ClearPreparedVideos();

        var prepareDictionary = new Dictionary<MediaPlayerConfiguration, DateTime>();

        foreach (var cameraRange in cameraRanges)
        {
            var camera = cameraRange.Key;
            var range = cameraRange.Value;

            // A range with a MinValue bound, a MaxValue end, or a start not before its end stops
            // the whole call and returns false before the player is asked to prepare.
            if (range.StartTime == DateTime.MinValue || range.EndTime == DateTime.MinValue || range.StartTime >= range.EndTime || range.EndTime == DateTime.MaxValue)
            {
                return prepareIsSuccessful;
            }

            // Every camera uses this viewer's currently resolved stream usage.
            MediaPlayerConfiguration mediaPlayerConfiguration = BuildCameraMediaPlayerConfiguration(camera, m_streamUsageEvaluated, false, null, null);
            // Same rule as for files: range start for forward play, range end for reverse play.
            var switchTime = new PlaySpeed(PlaySpeed).IsForward ? range.StartTime : range.EndTime;
            prepareDictionary.Add(mediaPlayerConfiguration, switchTime);

            m_preparedVideos.Add(new PrepareVideoData
            {
                Camera = camera,
                VideoConfiguration = mediaPlayerConfiguration,
                SpecificRange = range
            });
        }

        m_videoStatusDisplay.ClearStatusList();

        try
        {
            m_mediaPlayer.PreparePlaybackVideos(prepareDictionary);
            prepareIsSuccessful = true;
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Preparing specific playback range >> An exception occured");
            ShowException(ex);
        }

        return prepareIsSuccessful;
    }

    /// <summary>
    /// Provider is connected.
    /// </summary>
    public void ProviderConnected()
    {
    }

    /// <summary>
    /// Provider is diconnected.
    /// </summary>
    public void ProviderDisconnected()
    {
    }

    /// <summary>
    /// Sets the specific range.
    /// </summary>
    /// <param name="range">The range.</param>
    public void SetSpecificPlaybackRange(IDateTimeRange range)
    {
        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        // The range must have real bounds and a start before its end. Example: 10:00 to 10:00 is
        // rejected, and so is any range ending at MaxValue.
        if (range.StartTime == DateTime.MinValue || range.EndTime == DateTime.MinValue || range.StartTime >= range.EndTime || range.EndTime == DateTime.MaxValue)
        {
            return;
        }

        Logger.TraceDebug("Setting specific playback range");

        try
        {
            // A synchronized viewer ignores the range entirely and leaves m_specificRange unset.
            if (IsVideoSynchronized)
            {
                Logger.TraceDebug("Setting specific playback range >> Video is synchronized, so nothing is done");
            }
            else
            {
                Logger.TraceDebug("Setting specific playback range >> Video is NOT synchronized, passing though to media player");
                // Sequences are marked pending; OnPlaybackSequenceListRetrieved clears the mark
                // and clips the list to this range.
                m_waitingForSequences = true;
                m_specificRange = range;
                m_mediaPlayer.SetSpecificPlaybackRange(range);
            }
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Setting specific playback range >> An exception occured");
            ShowException(ex);
        }
    }

    /// <summary>
    /// Registers the additionnal rendering surface.
    /// </summary>
    /// <param name="renderingSurface">The rendering surface.</param>
    public void RegisterAdditionnalRenderingSurface(Canvas renderingSurface)
    {
        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        try
        {
            Logger.TraceDebug("Registering additionnal rendering surface");
            // The player also draws to the given canvas.
            m_mediaPlayer.AddRenderingTarget(renderingSurface);
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Registering additionnal rendering surface >> An exception occured");
            ShowException(ex);
        }
    }

    /// <summary>
    /// Removes the loop.
    /// </summary>
    public void RemoveLoop()
    {
        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        try
        {
            Logger.TraceDebug("Removing loop");
            m_mediaPlayer.RemoveLoop();
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Removing loop >> An exception occured");
            ShowException(ex);
        }
    }

    /// <summary>
    /// Resumes playing video.
    /// </summary>
    /// <returns></returns>
    public void Resume()
    {
        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        try
        {
            Logger.TraceDebug("Resuming");

            // Only the synchronous Resume call is timed, for the performance trace.
            m_performanceStopWatch.Reset();
            m_performanceStopWatch.Start();
            m_mediaPlayer.Resume();
            m_performanceStopWatch.Stop();

            Logger.TracePerformance("Calling Play() on the player took: {0}ms", m_performanceStopWatch.ElapsedMilliseconds);
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Resuming >> An exception occured");
            ShowException(ex);
        }
    }

    /// <summary>
    /// Rewinds play speed.
    /// </summary>
    public void Rewind()
    {
        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        try
        {
            Logger.TraceDebug("Rewinding");
            // Sets speed -1, normal reverse, whatever the current speed is.
            m_mediaPlayer.PlaySpeed = new PlaySpeed(-1);
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Rewinding >> An exception occured");
            ShowException(ex);
        }
    }

    /// <summary>
    /// Represents a seek method.
    /// </summary>
    public void Seek(DateTime time)
    {
        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        if (Logger.IsDebugEnabled)
        {
            Logger.TraceDebug("Seeking at time {0}", time.ToLogTime());
        }

        // A time outside the specific range is clamped to its nearest edge. Example: range 10:00
        // to 10:05, seeking to 09:50 gives 10:00 and to 10:10 gives 10:05, in either play
        // direction.
        if (m_specificRange != null && !m_specificRange.ContainsTime(time))
        {
            time = m_mediaPlayer.PlaySpeed.IsForward ? time < m_specificRange.StartTime ? m_specificRange.StartTime : m_specificRange.EndTime : time > m_specificRange.EndTime ? m_specificRange.EndTime : m_specificRange.StartTime;

            if (Logger.IsDebugEnabled)
            {
                Logger.TraceDebug("Seeking >> Adapted to specific range, time is now {0}", time.ToLogTime());
            }
        }

        // For camera sessions, seeking is refused with a notification when the video cache is
        // known to be unavailable; a null IsVideoCacheAvailable counts as available.
        if (m_boCamera != null && IsVideoCacheAvailable == false)
        {
            Logger.TraceDebug("Seeking >> Cannot seek, {0}", m_boCamera == null ? "camera is null" : "video cache is unavailable");
            NotificationObserver.Instance.AddNotification(new Notification(string.Empty, TLanguage.GetString(5337), MessageBoxIcon.Hand));
            return;
        }

        // Recorded before the player call, so the Reconnect button returns here even if the seek
        // throws.
        m_lastSeekTime = time;
        try
        {
            Logger.TraceDebug("Seeking >> Passing request to media player");
            // When the player is not already playing, frames are suppressed until it reaches a
            // playable state, so frames from before the seek cannot clear messages or move the
            // frame time.
            if (m_mediaPlayer.State != PlayerState.Playing)
            {
                m_isWaitingForPlayableState = true;
            }

            m_mediaPlayer.Seek(time);
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Seeking >> An exception occured while passing the request to the media player");
            ShowException(ex);
        }
    }

    /// <summary>
    /// Sets the loop range.
    /// </summary>
    /// <param name="startTime">The start time.</param>
    /// <param name="endTime">The end time.</param>
    public void SetLoopRange(DateTime startTime, DateTime endTime)
    {
        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        try
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.TraceDebug("Setting loop range from {0} to {1}", startTime.ToLogTime(), endTime.ToLogTime());
            }

            // The bounds are ordered first: 10:05 and 10:00 become start 10:00 and end 10:05.
            var start = startTime < endTime ? startTime : endTime;
            var end = endTime > startTime ? endTime : startTime;

            // The player is only called when the ordered range differs from its current loop.
            m_mediaPlayer.GetLoopRange(out var currentStarTime, out var currentEndTime);
            if (currentStarTime != start || currentEndTime != end)
            {
                m_mediaPlayer.SetLoopRange(start, end);
            }
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Setting loop range >> An exception occured");
            ShowException(ex);
        }
    }

    /// <summary>
    /// Sets the timeline range.
    /// </summary>
    /// <param name="begin">The begin.</param>
    /// <param name="end">The end.</param>
    public void SetTimelineRange(DateTime begin, DateTime end)
    {
        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return;
        }

        if (Logger.IsDebugEnabled)
        {
            Logger.TraceDebug("Setting timeline range from {0} to {1}", begin.ToLogTime(), end.ToLogTime());
        }

        // Same bounds rule as SetSpecificPlaybackRange.
        if (begin == DateTime.MinValue || end == DateTime.MinValue || begin >= end || end == DateTime.MaxValue)
        {
            return;
        }

        // Ignored while the debug timeline overlay is shown or a specific range controls the
        // timeline.
        if (m_mediaPlayer.DebugOverlayTypeShown == DebugOverlayType.PlaybackTimeLine)
        {
            Logger.TraceDebug("Setting timeline range >> Using debug timeline");
            return;
        }

        if (m_specificRange != null)
        {
            Logger.TraceDebug("Setting timeline range >> Specific range is sert");
            return;
        }

        try
        {
            // Sequences are marked pending until the player sends the list for the new range.
            m_waitingForSequences = true;
            m_mediaPlayer.SetTimeLineRange(begin, end);
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Setting timeline range >> An excetpion occured while passing the request to the media player");
            ShowException(ex);
        }
    }

    /// <summary>
    /// Sets a view window.
    /// </summary>
    /// <param name="viewWindow">The view window.</param>
    /// <returns></returns>
    public bool SetViewWindow(IViewWindow viewWindow)
    {
        Logger.Debug?.Trace($"Set view window {viewWindow}");

        // Refused when no session is running, or when a logged-on workspace with a camera lacks
        // the DigitalZoom privilege on that camera. Without those conditions the privilege is not
        // checked.
        if (m_mediaPlayer == null || !m_initializeVideoCalled ||
            Workspace != null && Proxy?.IsLoggedOn == true && m_guidCamera != Guid.Empty &&
            !Workspace.Privileges.HasPrivilege(m_guidCamera, Privilege.DigitalZoom))
        {
            return false;
        }

        // Set before usage is evaluated, so AutomaticResolution now resolves to
        // HighQualityFullSpeed.
        m_digitalZoomEnabled = true;

        Logger.TraceDebug("Setting view window to {0}", viewWindow);

        // On live video a zoom can call for a different stream: the window is applied, a stream
        // change is started and false is returned.
        if (IsStarted && m_boCamera != null && m_mediaPlayer.IsPlayingLiveStream)
        {
            StreamUsage newUsage = EvaluateStreamUsage(m_streamUsage);
            if (ShouldChangeStream(newUsage))
            {
                Logger.TraceDebug("Setting view window >> Stream usage changed, reconnecting live video");
                m_mediaPlayer.SetViewWindow(viewWindow);
                ChangeStreamUsage(newUsage);
                return false;
            }
        }

        try
        {
            Logger.TraceDebug("Setting view window >> Passing request to media player");
            m_mediaPlayer.SetViewWindow(viewWindow);
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Setting view window >> An excetpion occured while passing request to media player");
            ShowException(ex);
        }

        // True once the window was passed on, even if the player threw.
        return true;
    }

    /// <summary>
    /// Shows the exception.
    /// </summary>
    /// <param name="exception">The exception.</param>
    public void ShowException(Exception exception)
    {
        Logger.Debug?.Trace(exception, "Show exception");
        // Recomputes the overlay mode so the error can show.
        m_videoStatusDisplay.ShowException(exception);
        UpdateOverlayDisplayMode();
    }

    /// <summary>
    /// Shows the status overlay.
    /// </summary>
    public void ShowStatusOverlay()
    {
        Logger.TraceDebug("Showing status overlay");
        // Shows this control's status overlay and hides the player's debug overlay.
        VideoViewerStatusShown = true;

        if (m_mediaPlayer != null)
        {
            m_mediaPlayer.ShowDebugOverlay(DebugOverlayType.None);
        }

        UpdateOverlayDisplayMode();
    }

    /// <summary>
    /// Stops the streaming of video.
    /// </summary>
    public void Stop()
    {
        Logger.TraceDebug("Stopping");

        // The player is stopped only when a session was started; the local reset below always
        // runs.
        if (m_mediaPlayer != null && m_initializeVideoCalled)
        {
            try
            {
                // The viewer leaves the synchronizer core before stopping, so the synchronizer's
                // video count drops.
                if (m_videoSynchronizer != null && m_synchronizeVideo)
                {
                    Logger.TraceDebug("Stopping >> Removing synchronization");
                    m_mediaPlayer.StopUsingCore(m_videoSynchronizer.Core);
                    m_videoSynchronizer.NotifyVideoRemoved();
                }

                Logger.TraceDebug("Stopping >> Stopping the player");
                m_mediaPlayer.Stop();
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Stopping >> An exception occured while stopping with the player");
                ShowException(ex);
            }
        }

        if (m_audioRecorder != null)
        {
            Logger.TraceDebug("Stopping >> Stopping audio recording");
            m_audioRecorder.StopRecording();
        }

        // Clears the session's identity and cancels prepared videos.
        m_playingLive = null;
        m_boCamera = null;
        m_guidCamera = Guid.Empty;
        ClearPreparedVideos();
        m_videoFile = null;

        // Flags, audio state and stream URLs return to their defaults.
        m_synchronizeVideo = false;
        m_initializeAudio = false;
        m_enableLiveCaching = false;
        m_audioReceptionEnabled = false;
        m_audioTransmissionEnabled = false;

        m_initializeVideoCalled = false;
        m_playerInitializationCompleted = false;
        m_waitingForSequences = false;
        m_currentFrameTime = DateTime.MinValue;
        m_audioReceptionSupported = false;
        m_audioTransmissionSupported = false;
        m_currentVideoUrl = null;
        m_currentAudioInUrl = null;
        m_currentAudioOutUrl = null;
        IsBlocked = false;
        IsVideoFile = false;
        OverlayDisplayMode = OverlayDisplayMode.Grid;

        // Player readings shown in the overlay are zeroed or emptied.
        BitRate = 0;
        BufferingPercentage = 0;
        EncodingType = VideoEncodingType.Default;
        FrameRate = 0;
        MulticastIp = null;
        NetworkTransport = NetworkTransports.None;
        RtpPacketLost = 0;
        SourceIp = null;
        RenderingDimension = Size.Empty;
        StreamDimension = Size.Empty;

        m_digitalZoomEnabled = false;
        m_blockingConfiguration = null;
        m_lastSeekTime = DateTime.MinValue;
        PlaybackSequenceList = null;
        m_specificRange = null;
        m_streamingStatus = StreamingConnectionStatus.Idle;
        VideoViewerStatusShown = false;
        m_videoStatusDisplay.m_videoMessageDisplay.IsVideoQualityDegraded = false;
        // This flag is static, so stopping any viewer allows the stream usage warning again in
        // every viewer.
        m_streamUsageWarningDisplayed = false;

        ClearMessages();

        // Raised last, so listeners read Hwnd again after the session has ended.
        HwndChanged.Raise(this, EventArgs.Empty);
    }

    /// <summary>
    /// Subribes to an overlay stream.
    /// </summary>
    /// <param name="guid">The unique identifier.</param>
    /// <param name="mediaType"></param>
    public void SubscribeOverlay(Guid guid, Guid mediaType)
    {
        Logger.Debug?.Trace("Subscribing to overlay {0}", guid);
        // Nothing happens without a player.
        m_mediaPlayer?.SubscribeMetadataStream(guid, mediaType);
    }

    /// <summary>
    /// Switches to live.
    /// </summary>
    /// <returns></returns>
    public void SwitchToLive()
    {
        // Only camera sessions can go live.
        if (m_mediaPlayer == null || !m_initializeVideoCalled || m_boCamera == null)
        {
            return;
        }

        try
        {
            Logger.TraceDebug("Switching to live");
            // Frames are suppressed until the player is playable again, and the seek time is reset
            // so Reconnect treats the viewer as live.
            m_isWaitingForPlayableState = true;
            m_mediaPlayer.PlayLive();
            m_lastSeekTime = DateTime.MinValue;
            var streams = m_boCamera.GetStreams(Network, m_streamUsageEvaluated);
            // If the camera's current streams for the resolved usage no longer match this
            // session's URLs, a stream usage change is started to reconnect.
            if (AnyStreamChanged(streams))
            {
                Logger.TraceDebug("Switching to live >> Streams changed, reconnecting live video");
                ChangeStreamUsage(EvaluateStreamUsage(m_streamUsage));
            }
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Switching to live >> An exception occured");
            ShowException(ex);
        }
    }

    /// <summary>
    /// Switches to the prepared video.
    /// </summary>
    /// <param name="cameraGuid">The camera unique identifier.</param>
    /// <param name="playbackSpeed">The playback speed.</param>
    /// <param name="isPaused">if set to <c>true</c> [is paused].</param>
    /// <param name="callback">The callback.</param>
    public void SwitchToPreparedVideo(Guid cameraGuid, double playbackSpeed, bool isPaused, Action callback)
    {
        // Nothing happens without prepared videos; otherwise the first one for the given camera
        // guid is used.
        if (m_mediaPlayer == null || m_preparedVideos == null || m_preparedVideos.Count == 0)
        {
            return;
        }

        Logger.TraceDebug("Switching to prepared video");
        PrepareVideoData foundPrepareVideoData = null;
        foreach (var prepareVideoData in m_preparedVideos)
        {
            if (prepareVideoData.Camera.EntityGuid == cameraGuid)
            {
                foundPrepareVideoData = prepareVideoData;
                break;
            }
        }

        if (foundPrepareVideoData != null)
        {
            var mediaPlayerConfiguration = foundPrepareVideoData.VideoConfiguration;

            // The session switches to the prepared camera at once, before the player finishes the
            // switch.
            m_boCamera = foundPrepareVideoData.Camera;
            m_guidCamera = m_boCamera.EntityGuid;
            m_specificRange = foundPrepareVideoData.SpecificRange;
            m_streamUsage = foundPrepareVideoData.Usage;
            // The resolved usage is taken from the prepared configuration, not evaluated again.
            m_streamUsageEvaluated = mediaPlayerConfiguration.StreamUsage;
            m_currentVideoUrl = mediaPlayerConfiguration.Streams.Get(StreamingType.Video, StreamingMode.Playback).FirstOrDefault();
            // Audio URLs are cleared and transmission disabled until the recorder is set up again
            // after the switch.
            m_currentAudioInUrl = null;
            m_currentAudioOutUrl = null;
            m_audioReceptionSupported = m_initializeAudio;
            m_audioTransmissionSupported = false;
            // Videos prepared as part of a sequence never enable live caching.
            m_enableLiveCaching = !mediaPlayerConfiguration.IsPartOfSequence && IsLiveCachingAllowedOnCamera();

            // Live caching is applied before the switch and again after it ends.
            if (CheckCapability(FeatureCapabilities.LiveCaching))
            {
                Logger.TraceDebug("Switching to prepared video >> Live caching set to {0}", IsLiveCachingSupported && m_enableLiveCaching);
                m_mediaPlayer.IsLiveCachingEnabled = IsLiveCachingSupported && m_enableLiveCaching;
            }

            Logger.TraceDebug("Switching to prepared video >> Beginning");
            // The completion is marshalled to the dispatcher and runs in order: end the switch,
            // caching, overlay, audio, the caller's callback, the range, pause, then speed.
            m_mediaPlayer.BeginSwitchToPreparedVideo(mediaPlayerConfiguration, ar =>
            {
                Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        Logger.TraceDebug("Switching to prepared video >> Ending");
                        m_mediaPlayer.EndSwitchToPreparedVideo(ar);

                        if (CheckCapability(FeatureCapabilities.LiveCaching))
                        {
                            Logger.TraceDebug("Switching to prepared video (after switch) >> Live caching set to {0}", IsLiveCachingSupported && m_enableLiveCaching);
                            m_mediaPlayer.IsLiveCachingEnabled = IsLiveCachingSupported && m_enableLiveCaching;
                        }

                        UpdateOverlayDisplayMode();

                        if (m_initializeAudio)
                        {
                            Logger.TraceDebug("Switching to prepared video (after switch) >> Initializing audio");
                            m_audioRecorder.StopRecording();
                            var streams = m_boCamera.GetStreams(Network);

                            m_currentAudioOutUrl = streams.Get(StreamingType.AudioOut, StreamingMode.Playback).FirstOrDefault();
                            m_currentAudioInUrl = streams.Get(StreamingType.AudioIn, StreamingMode.Playback).FirstOrDefault();
                            m_audioTransmissionSupported = m_audioRecorder.Initialize(m_boCamera.EntityGuid, m_currentAudioOutUrl, m_boCamera.Name, Proxy);
                        }

                        Logger.TraceDebug("Switching to prepared video (after switch) >> Callback");
                        if (callback != null)
                        {
                            callback();
                        }

                        if (m_specificRange != null)
                        {
                            if (Logger.IsDebugEnabled)
                            {
                                Logger.TraceDebug("Switching to prepared video (after switch) >> Setting specific range {0} to {1}", m_specificRange.StartTime.ToLogTime(), m_specificRange.EndTime.ToLogTime());
                            }

                            // The prepared range is applied to the player only after the switch
                            // has ended.
                            m_mediaPlayer.SetSpecificPlaybackRange(m_specificRange);
                        }

                        if (isPaused)
                        {
                            Logger.TraceDebug("Switching to prepared video (after switch) >> Pausing");
                            m_mediaPlayer.Pause();
                        }

                        // Playback speed is set only for recorded video; live streams keep theirs.
                        if (!m_mediaPlayer.IsPlayingLiveStream)
                        {
                            Logger.TraceDebug("Switching to prepared video (after switch) >> Setting playback play speed");
                            m_mediaPlayer.PlaySpeed = new PlaySpeed(playbackSpeed);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceWarning(ex, "Switching to prepared video (after switch) >> An exception occured...");
                        ShowException(ex);
                    }
                });
            }, null);

            Logger.TraceDebug("Switching to prepared video >> Clearing prepared videos");
            // The local list is cleared right away; the pending switch already holds its
            // configuration.
            ClearPreparedVideos();
            UpdateStatisticsDisplay();
            UpdateVideoStatusDisplay();

            // Set even when the viewer was not initialized before, so later commands reach the
            // player.
            m_initializeVideoCalled = true;
        }
        else
        {
            Logger.TraceDebug("Switching to prepared video >> No prepared video found");
        }
    }

    /// <summary>
    /// Switches to the prepared video file.
    /// </summary>
    /// <param name="playbackSpeed">The playback speed.</param>
    /// <param name="isPaused">if set to <c>true</c> [is paused].</param>
    /// <param name="callback">The callback.</param>
    public void SwitchToNextVideoFile(double playbackSpeed, bool isPaused, Action callback)
    {
        // Needs exactly one prepared video, the next file.
        if (m_mediaPlayer == null || m_preparedVideos == null || m_preparedVideos.Count != 1)
        {
            return;
        }

        Logger.TraceDebug("Switching to next video file");
        var data = m_preparedVideos.FirstOrDefault();
        if (data == null)
        {
            Logger.TraceDebug("Switching to next video file >> Prepares data is null");
            return;
        }

        var mediaPlayerConfiguration = data.VideoConfiguration;
        m_specificRange = data.SpecificRange;
        // The list is emptied before the switch starts, and ClearPreparedVideos below also cancels
        // on the player.
        m_preparedVideos.Clear();

        Logger.TraceDebug("Switching to next video file >> Begin switch");
        m_mediaPlayer.BeginSwitchToPreparedVideo(mediaPlayerConfiguration, ar =>
        {
            Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    Logger.TraceDebug("Switching to next video file >> Ending switch");
                    m_mediaPlayer.EndSwitchToPreparedVideo(ar);
                    UpdateOverlayDisplayMode();

                    Logger.TraceDebug("Switching to next video file >> Callback");
                    callback();

                    if (m_specificRange != null)
                    {
                        Logger.TraceDebug("Switching to next video file >> Setting specific range");
                        m_mediaPlayer.SetSpecificPlaybackRange(m_specificRange);
                    }

                    if (isPaused)
                    {
                        Logger.TraceDebug("Switching to next video file >> Pausing");
                        m_mediaPlayer.Pause();
                    }

                    Logger.TraceDebug("Switching to next video file >> Setting play speed");
                    m_mediaPlayer.PlaySpeed = new PlaySpeed(playbackSpeed);
                }
                catch (Exception ex)
                {
                    Logger.TraceWarning(ex, "Switching to next video file >> An exception occured");
                    ShowException(ex);
                }
            });
        }, null);

        try
        {
            // Reception support is read by opening a MediaReader on the prepared file's filter;
            // the using block disposes the reader at once.
            using (MediaReader mediaReader = new(mediaPlayerConfiguration.FileFilter))
            {
                m_audioReceptionSupported = mediaReader.HasAudio;
            }
        }
        catch (FileNotFoundException)
        {
            m_audioReceptionEnabled = false;
        }

        Logger.TraceDebug("Switching to next video file >> Clearing prepared videos");
        ClearPreparedVideos();
        m_initializeVideoCalled = true;
    }

    /// <summary>
    /// Toggles the diagnostic timeline.
    /// </summary>
    public void ToggleDiagnosticTimeline()
    {
        Logger.TraceDebug("Toggling debug timeline");

        if (m_mediaPlayer != null)
        {
            // Toggles the player's timeline overlay and hides this control's status overlay.
            m_mediaPlayer.TimelineOverlayToggle();
            VideoViewerStatusShown = false;
        }

        UpdateOverlayDisplayMode();
    }

    /// <summary>
    /// Toggles the redirection status overlay.
    /// </summary>
    public void ToggleRedirectionStatusOverlay()
    {
        Logger.TraceDebug("Toggling redirection status overlay");
        // Turns the video service's statistics off first, which through the binding also hides the
        // statistics overlay.
        var videoService = Workspace.Services.Get<IVideoService>();
        if (videoService != null)
        {
            videoService.DisplayStatistics = false;
        }

        if (m_mediaPlayer != null)
        {
            m_mediaPlayer.StatusOverlayToggle();
            VideoViewerStatusShown = false;
        }

        UpdateOverlayDisplayMode();
    }

    /// <summary>
    /// Toggles the status overlay.
    /// </summary>
    public void ToggleStatusOverlay()
    {
        Logger.TraceDebug("Toggling status overlay");
        // Toggling this overlay always hides the player's debug overlay.
        VideoViewerStatusShown = !VideoViewerStatusShown;

        if (m_mediaPlayer != null)
        {
            m_mediaPlayer.ShowDebugOverlay(DebugOverlayType.None);
        }

        UpdateOverlayDisplayMode();
    }

    public void TriggerEasterEgg()
    {
        Logger.TraceDebug("Triggering Billonne moi");
        // Only forwards to the player when one exists.
        if (m_mediaPlayer != null)
        {
            m_mediaPlayer.BillonneMoi();
        }
    }

    /// <summary>
    /// Unsubscribes from an overlay stream.
    /// </summary>
    /// <param name="guid">The unique identifier.</param>
    public void UnsubscribeOverlay(Guid guid)
    {
        Logger.TraceDebug("Unsubscribing overlay {0}", guid);
        if (m_mediaPlayer != null)
        {
            // Nothing happens without a player.
            m_mediaPlayer.UnsubscribeMetadataStream(guid);
        }
    }

    /// <summary>
    /// Detaches the overlay control from the viewer and returns it.
    /// </summary>
    /// <returns>The overlay control.</returns>
    protected internal UIElement DisconnectAndGetOverlayControl()
    {
        Logger.TraceDebug("Disconnecting overlay control");
        // Hands the overlay element to the caller and collapses the empty host; this code does not
        // attach it again.
        var videoOverlayControl = (UIElement)m_controlsRoot.Content;
        m_controlsRoot.Content = null;
        m_controlsRoot.Visibility = System.Windows.Visibility.Collapsed;
        return videoOverlayControl;
    }

    /// <summary>
    /// Builds the prepared video data.
    /// </summary>
    /// <param name="videoFile">The video file.</param>
    /// <param name="playbackSourceUri">The playback source URI.</param>
    /// <param name="range">The range.</param>
    /// <returns></returns>
    public PrepareVideoData BuildPreparedVideoData(IVideoFile videoFile, string playbackSourceUri, IDateTimeRange range)
    {
        Logger.TraceDebug("Building prepared veido data {0}", videoFile.FilePath);
        // Builds the same filtered file configuration as InitializeVideoFile, but only packages it
        // with the range; nothing is prepared on the player.
        var fileFilter = new G64FileFilter(videoFile);

        var collectionId = MediaFileHelper.GetCollectionId(playbackSourceUri);
        if (collectionId.HasValue && collectionId != Guid.Empty)
        {
            fileFilter = fileFilter.WithCollection(collectionId.Value);
        }

        var mediaPlayerConfiguration = BuildFileMediaPlayerConfiguration(videoFile, fileFilter);

        // VideoFileUrl is the filter's string form.
        return new PrepareVideoData
        {
            VideoFileUrl = fileFilter.ToString(),
            VideoConfiguration = mediaPlayerConfiguration,
            SpecificRange = range
        };
    }

    /// <summary>
    /// Gets the size of the player, from its window when available.
    /// </summary>
    /// <returns>The player size.</returns>
    internal Size GetPlayerSize()
    {
        IntPtr hwnd = Hwnd;
        // Starts from the WPF layout size and prefers the player window's client rectangle when
        // the window exists and the rectangle is not empty.
        double height = ActualHeight;
        double width = ActualWidth;

        if (hwnd != IntPtr.Zero)
        {
            RECT clientRect = default;
            WindowsAPI.GetClientRect(hwnd, ref clientRect);
            if (!clientRect.Rect.IsEmpty)
            {
                height = clientRect.Rect.Height;
                width = clientRect.Rect.Width;
            }
        }

        return new Size(width, height);
    }

    /// <summary>
    /// Re-evaluates the stream usage after the viewer was resized.
    /// </summary>
    /// <param name="size">The new size.</param>
    internal void TriggerVideoViewerSizeChanged(Size size)
    {
        if (m_mediaPlayer == null || !m_initializeVideoCalled || m_boCamera == null)
        {
            return;
        }

        // Only live or stalled sessions react; recorded playback keeps its stream when resized.
        if (m_mediaPlayer.State != PlayerState.Stalled && !m_mediaPlayer.IsPlayingLiveStream)
        {
            return;
        }

        Logger.TraceDebug("Triggering video viewer size changed");
        StreamUsage newUsage = EvaluateStreamUsage(m_streamUsage, size);

        if (Logger.IsDebugEnabled)
        {
            Logger.TraceDebug("VideoViewer size changed to {0}, new stream usage {1}, old stream usage {2}, preparing stream usages {3}", size, newUsage, m_streamUsageEvaluated, Extensions.StringJoin(m_preparedVideos.Select(prepareVideo => prepareVideo.UsageEvaluated), ", "));
        }

        // A change starts when the resolved usage differs from the current one, or from any
        // pending prepared video's. Example: under AutomaticResolution, growing a tile past both
        // high thresholds turns HighResolution into HighQualityFullSpeed.
        if (newUsage != m_streamUsageEvaluated || m_preparedVideos.Any(prepareVideo => prepareVideo.UsageEvaluated != newUsage))
        {
            Logger.TraceDebug("Triggering video viewer size changed >> Stream usage changed");
            ChangeStreamUsage(newUsage);
        }

        // Restarting the timer delays the warning until 3 s after the last resize.
        m_timerStreamUsageWarning.Stop();
        m_timerStreamUsageWarning.Start();
    }

    private static bool IsLargerThan720p(Size streamDimension)
    {
        // Pixel counts are compared, not sides: 1920x1080 is 2,073,600 and passes, while 1024x768
        // is 786,432 and does not.
        return streamDimension.Width * streamDimension.Height >= NumberOfPixels720p;
    }

    private static NetworkTransports ToNetworkTransports(NetworkTransport transport)
    {
        NetworkTransports networkTransports = NetworkTransports.None;

        // Maps by member name between the two enums. An undefined value has no name, and a name
        // missing from the target enum is caught; both stay None.
        string name = Enum.GetName(typeof(NetworkTransport), transport);

        if (!string.IsNullOrEmpty(name))
        {
            try
            {
                networkTransports = (NetworkTransports)Enum.Parse(typeof(NetworkTransports), name);
            }
            catch (ArgumentException)
            {
            }
        }

        return networkTransports;
    }

    private static PtzCommandType ToPTZCommand(VideoPTZCommand command)
    {
        // Same name mapping; an unmatched command falls back to START_TILT_UP.
        PtzCommandType ptzCommandType = PtzCommandType.START_TILT_UP;

        string name = Enum.GetName(typeof(VideoPTZCommand), command);

        if (!string.IsNullOrEmpty(name))
        {
            try
            {
                ptzCommandType = (PtzCommandType)Enum.Parse(typeof(PtzCommandType), name);
            }
            catch (ArgumentException)
            {
            }
        }

        return ptzCommandType;
    }

    private static VideoEncodingType ToVideoEncodingType(EncodingType encodingType)
    {
        // Same name mapping; an unmatched type stays Default.
        VideoEncodingType videoEncodingType = VideoEncodingType.Default;

        string name = Enum.GetName(typeof(EncodingType), encodingType);

        if (!string.IsNullOrEmpty(name))
        {
            try
            {
                videoEncodingType = (VideoEncodingType)Enum.Parse(typeof(VideoEncodingType), name);
            }
            catch (ArgumentException)
            {
            }
        }

        return videoEncodingType;
    }

    private static VideoState ToVideoState(PlayerState state)
    {
        // VideoStateConverter converts the player state, and its string form is parsed as a
        // VideoState name.
        return (VideoState)Enum.Parse(typeof(VideoState), VideoStateConverter.Convert(typeof(PlayerState), state).ToString());
    }

    private bool IsLiveCachingAllowedOnCamera()
    {
        // Reads m_guidCamera, so it must run after that field is set; false without a proxy.
        return Proxy != null && Proxy.SecurityManager.IsPrivilegeGranted((Guid)Privilege.AllowPlaybackVideo, Proxy.CurrentUserGuid, m_guidCamera);
    }

    private bool AnyStreamChanged(StreamCollection streams)
    {
        // A different first playback video URL alone counts as a change; otherwise the audio
        // streams are compared.
        if (m_currentVideoUrl != streams.Get(StreamingType.Video, StreamingMode.Playback).FirstOrDefault())
        {
            return true;
        }

        return AudioStreamChanged(streams);
    }

    private bool AudioStreamChanged(StreamCollection streams)
    {
        // Audio counts only when it was requested, and each direction only while enabled: with
        // reception off, a new audio-in URL is not a change.
        if (m_initializeAudio)
        {
            if (m_audioReceptionEnabled && m_currentAudioInUrl != streams.Get(StreamingType.AudioIn, StreamingMode.Playback).FirstOrDefault())
            {
                return true;
            }

            if (m_audioTransmissionEnabled && m_currentAudioOutUrl != streams.Get(StreamingType.AudioOut, StreamingMode.Playback).FirstOrDefault())
            {
                return true;
            }
        }

        return false;
    }

    private MediaPlayerConfiguration BuildCameraMediaPlayerConfiguration(IBOCamera camera, StreamUsage streamUsage, bool isPartOfSequence, IEnumerable<PlaybackSourceSelection> playbackVideoSources, IVideoContent content)
    {
        Logger.Debug?.Trace($"Build camera media player configuration for camera {camera?.EntityGuid}");
        // An empty adapter setting leaves PhysicalAddress.None; a non-empty one is parsed, and
        // Parse throws on malformed text.
        var networkAdapterBinding = PhysicalAddress.None;
        if (!string.IsNullOrEmpty(NetworkAdapterBinding))
        {
            networkAdapterBinding = PhysicalAddress.Parse(NetworkAdapterBinding);
        }

        // The pipeline gets the deinterlacing option and the window of the monitor hosting this
        // control, when one is known.
        var pipelineConfiguration = new DecodingPipelineConfiguration
        {
            IsDeinterlacingEnabled = EnableDeinterlacing,
            Hwnd = GetMonitorHwnd()
        };

        // Unicast transport; usage is None when rendering out of process and LocalWindow
        // otherwise.
        var mediaPlayerConfiguration = new MediaPlayerConfiguration(pipelineConfiguration, camera.EntityGuid, Proxy)
        {
            NetworkTransport = Lantedor.Media.Events.NetworkTransport.AnyUnicast,
            NetworkAdapterBinding = networkAdapterBinding,
            StretchVideoToTile = m_stretchVideoToTile,
            Usage = RendersOutOfProcess ? MediaComponentUsage.None : MediaComponentUsage.LocalWindow,
            Compositor = m_compositor,
            IsPartOfSequence = isPartOfSequence,
            StreamUsage = streamUsage
        };

        // A null source list keeps the configuration's own default.
        if (playbackVideoSources != null)
        {
            mediaPlayerConfiguration.PlaybackVideoSources = playbackVideoSources;
        }

        // The camera's streams for the resolved usage replace the configuration's defaults.
        mediaPlayerConfiguration.Streams.OverrideWith(camera.GetStreams(Network, streamUsage));

        SetAdditionnalParameters(mediaPlayerConfiguration, camera, null, Guid.Empty);

        // Set Default display mode according to camera privileges if in custom mode, get the settings previously saved
        if (content is VideoContent viewContent && !Workspace.Privileges.HasPrivilege(Privilege.DigitalZoom))
        {
            // A saved view is enforced only when its window has a non-zero size or the saved
            // digital PTZ zoom is at least 1.
            var viewWindow = viewContent.SavedViewWindow;
            var digitalPtz = viewContent.SavedDigitalPtzCoordinates;
            if ((viewWindow != null && viewWindow.Value.Height != 0 && viewWindow.Value.Width != 0) || (digitalPtz != null && digitalPtz.Zoom >= 1))
            {
                mediaPlayerConfiguration.EnforcedViewWindow = new RelativeViewWindow(viewWindow, content.ViewingMode, digitalPtz, false);
            }
        }

        return mediaPlayerConfiguration;
    }

    private MediaPlayerConfiguration BuildFileMediaPlayerConfiguration(IVideoFile videoFile, G64FileFilter fileFilter)
    {
        Logger.Debug?.Trace($"Build file media player configuration for video file {videoFile?.EntityId}");
        // File configurations have no camera guid or network settings; the time zone comes from
        // the file and its collection.
        var pipelineConfiguration = new DecodingPipelineConfiguration
        {
            IsDeinterlacingEnabled = EnableDeinterlacing,
            Hwnd = GetMonitorHwnd()
        };

        var mediaPlayerConfiguration = new MediaPlayerConfiguration(pipelineConfiguration)
        {
            FileFilter = fileFilter,
            Usage = RendersOutOfProcess ? MediaComponentUsage.None : MediaComponentUsage.LocalWindow,
            Compositor = m_compositor
        };

        SetAdditionnalParameters(mediaPlayerConfiguration, null, videoFile, fileFilter.Collection);
        return mediaPlayerConfiguration;
    }

    private IntPtr GetMonitorHwnd()
    {
        var Hwnd = IntPtr.Zero;
        // Zero unless the data context is a monitor context whose window exposes a handle.
        if (DataContext is IMonitorContext monitorContext && monitorContext.Monitor != null)
        {
            if (monitorContext.Monitor.Window is IMonitorWindow monitorWindow)
            {
                Hwnd = monitorWindow.Hwnd;
            }
        }

        return Hwnd;
    }

    /// <summary>
    /// Changes the stream usage.
    /// </summary>
    /// <param name="newUsage">The new usage.</param>
    private void ChangeStreamUsage(StreamUsage newUsage)
    {
        // Stored first so later comparisons see the new usage.
        m_streamUsageEvaluated = newUsage;

        // Synchronized viewers ignore prepared videos, so the live video is reconnected directly.
        if (SynchronizeVideo)
        {
            m_isPreparingForStreamChange = false;
            ReconnectLiveVideo();
            return;
        }

        // Returns early when a matching non-sequence video for this camera is already prepared.
        foreach (var prepareVideoData in m_preparedVideos)
        {
            if (prepareVideoData.Camera.EntityGuid == m_boCamera.EntityGuid &&
                prepareVideoData.VideoConfiguration.IsPartOfSequence == false &&
                prepareVideoData.Usage == m_streamUsageEvaluated)
            {
                return;
            }
        }

        // Prepares the camera again without audio, then sets the flag. The order matters:
        // PrepareLiveVideo clears prepared videos, which resets the flag.
        PrepareLiveVideo(new List<Tuple<IBOCamera, bool, StreamUsage>>
        {
            new(m_boCamera, false, m_streamUsage)
        });
        m_isPreparingForStreamChange = true;
    }

    private bool CheckCapability(FeatureCapabilities capability)
    {
        // False before a session; otherwise every bit of the requested capability must be present.
        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return false;
        }

        return (m_mediaPlayer.FeatureCapabilities & capability) == capability;
    }

    private bool CheckCapability(PlaybackCapabilities capability)
    {
        if (m_mediaPlayer == null || !m_initializeVideoCalled)
        {
            return false;
        }

        return (m_mediaPlayer.PlaybackCapabilities & capability) == capability;
    }

    private void LoadOptions()
    {
        if (Workspace != null)
        {
            Logger.TraceDebug("Loading options");
            // Needs both the video and the network option extensions; if either is missing,
            // nothing changes.
            var optionsExtension = Workspace.Options["Video"];
            var networkOptions = Workspace.Options["Network"] as INetworkOptionsExtension;
            if (optionsExtension != null && networkOptions != null)
            {
                var currentDirectory = Workspace.Proxy.DirectoryGuid;
                // Uses the network option for the current directory, or NetworkOption.Default when
                // none matches or the list is null.
                var defaultInstance = networkOptions.NetworkOptions?.FirstOrDefault(i => i.DirectoryId == currentDirectory) ?? NetworkOption.Default;

                EnableDeinterlacing = (bool)optionsExtension["DeInterlacing"];
                DefaultStreamUsage = (StreamUsage)optionsExtension["DefaultStreamUsage"];
                Network = defaultInstance.ClientNetwork;
                // GlobalMediaConfiguration is set through static members, so these values reach
                // beyond this viewer.
                GlobalMediaConfiguration.UnicastPortAllocations = defaultInstance.ClientFirewallPorts;
                NetworkAdapterBinding = defaultInstance.NetworkCard;
                // The jitter option is in milliseconds: 500 gives a 0.5 s anti-jitter buffer.
                GlobalMediaConfiguration.AntijitterBufferLength = TimeSpan.FromMilliseconds(Convert.ToDouble(optionsExtension["JitterBuffer"]));
                GlobalMediaConfiguration.DisplayOverlaysAtDiscovery = (bool)optionsExtension["DefaultShowOverlays"];
            }
            else
            {
                Logger.TraceInformation("Loading options >> Options were null");
            }
        }
        else
        {
            Logger.TraceInformation("Loading options, but workspace is null");
        }
    }

    private T GetMotionDetectionConfiguration<T>(Func<MotionDetectionConfiguration, T> accessor)
    {
        // Returns default(T) when there is no player or configuration.
        if (m_mediaPlayer != null && m_mediaPlayer.MotionDetectionConfig != null)
        {
            return accessor.Invoke(m_mediaPlayer.MotionDetectionConfig);
        }

        return default(T);
    }

    private void SetAdditionnalParameters(MediaPlayerConfiguration configuration, IBOCamera camera, IVideoFile videoFile, Guid collection)
    {
        Logger.TraceDebug("Setting additionnal parameters");
        // Identity parameters are added only for a known, non-empty current user.
        IBOUser currentUser = null;
        if (Proxy != null && Proxy.EntityManager != null)
        {
            currentUser = Proxy.EntityManager.CurrentUser;
        }

        if (currentUser != null && currentUser.EntityGuid != Guid.Empty)
        {
            Guid applicationId = currentUser.EntityGuid;
            Guid userApplicationId = Proxy.ApplicationGuid;
            bool isFederationUser = false;
            var archiveViewingLimitation = currentUser.ArchiveViewingLimitation;

            // A federated camera replaces the user's ids and viewing limitation with the
            // federation's.
            if (camera != null && camera.IsFederated)
            {
                isFederationUser = true;
                applicationId = camera.FederationUserId;
                userApplicationId = camera.Owners.MasterRole;
                archiveViewingLimitation = camera.FederationUserViewingLimitation;
            }

            configuration.AdditionalParameters.Add("IsFederationUser", isFederationUser);
            configuration.AdditionalParameters.Add("ApplicationGuid", applicationId);
            configuration.AdditionalParameters.Add("UserApplicationGuid", userApplicationId);
            configuration.AdditionalParameters.Add("SETUP_ArchiveViewingLimitation2", archiveViewingLimitation);
        }

        // The network id is added only when a client network is configured.
        if (Network != Guid.Empty)
        {
            configuration.AdditionalParameters.Add("SETUP_NetworkId", Network);
        }

        // Time zone: the camera's own, else local time; for files, the file's time zone for its
        // collection.
        var timeZone = TimeZoneInfo.Local;
        if (camera != null)
        {
            if (camera.TimeZone != null)
            {
                timeZone = camera.TimeZone;
            }
        }
        else if (videoFile != null)
        {
            timeZone = videoFile.GetTimeZone(collection);
        }

        configuration.AdditionalParameters.Add("TimeZoneInformation", timeZone);
    }

    private void SetMotionDetectionConfiguration(Action<MotionDetectionConfiguration> modifier)
    {
        if (m_mediaPlayer == null)
        {
            return;
        }

        Logger.TraceDebug("Setting motion detection configuration");
        // Builds a new configuration from the current one, or a default one, applies the change
        // and assigns it back, so the player always receives a whole configuration.
        var motionConfig = m_mediaPlayer.MotionDetectionConfig != null
            ? new MotionDetectionConfiguration(m_mediaPlayer.MotionDetectionConfig)
            : new MotionDetectionConfiguration();
        modifier.Invoke(motionConfig);
        m_mediaPlayer.MotionDetectionConfig = motionConfig;
    }

    /// <summary>
    /// Converts the vertices to path geometry.
    /// </summary>
    /// <param name="numberOfVertices">The number of vertices.</param>
    /// <param name="verticesX">The vertices x.</param>
    /// <param name="verticesY">The vertices y.</param>
    /// <returns></returns>
    private PathGeometry ConvertVerticesToPathGeometry(int numberOfVertices, int[] verticesX, int[] verticesY)
    {
        // Unfilled outline.
        PathFigure localPathFigure = new PathFigure { IsFilled = false };
        // The first vertex starts the figure and each later one adds a line. With 4 vertices this
        // gives a start point and 3 lines, and IsClosed adds the edge back to the start. At least
        // one vertex is needed.
        localPathFigure.StartPoint = new System.Windows.Point(verticesX[0], verticesY[0]);

        for (int i = 1; i < numberOfVertices; i++)
        {
            LineSegment localLineSegment = new LineSegment(new System.Windows.Point(verticesX[i], verticesY[i]), false) { IsStroked = true };
            localPathFigure.Segments.Add(localLineSegment);
        }

        localPathFigure.IsClosed = true;
        return new PathGeometry { Figures = { localPathFigure } };
    }

    #region Display actions

    /// <summary>
    /// Displays the begin reached message.
    /// </summary>
    private void DisplayBeginReachedMessage()
    {
        // Not shown for live video.
        if (m_mediaPlayer == null || m_mediaPlayer.IsPlayingLiveStream)
        {
            return;
        }

        Logger.TraceDebug("Displaying begin reached message");
        ClearMessages();
        string statusMessage = TLanguage.GetString(3274);
        // Added to the status list as not in progress and shown as the video message;
        // DisplayNoVideoMessage leaves this message in place.
        m_videoStatusDisplay.AddStatus(statusMessage, false);
        m_videoStatusDisplay.VideoMessage = statusMessage;
    }

    /// <summary>
    /// Displays the buffering status.
    /// </summary>
    private void DisplayBufferingStatus()
    {
        // Only camera playback that is still buffering gets a message.
        if (m_mediaPlayer == null || m_boCamera == null || m_mediaPlayer.IsPlayingLiveStream || m_mediaPlayer.State != PlayerState.Buffering)
        {
            return;
        }

        Logger.TraceDebug("Displaying buffering status");

        // Example: at 45 the resource text is shown followed by 45%; 0 defers to the streaming
        // status; 100 removes a leftover buffering message.
        if (BufferingPercentage < 100 && BufferingPercentage > 0)
        {
            m_videoStatusDisplay.VideoMessage = TLanguage.GetString(4930) + " " + BufferingPercentage + "%";
        }
        else if (BufferingPercentage == 0)
        {
            DisplayStreamingStatus(PlayerState.Buffering);
        }
        else if (m_videoStatusDisplay.VideoMessage != null && m_videoStatusDisplay.VideoMessage.StartsWith(TLanguage.GetString(4930)))
        {
            ClearMessages();
        }
    }

    /// <summary>
    /// Displays the details button.
    /// </summary>
    private void DisplayDetailsButton()
    {
        Logger.TraceDebug("Displaying details button");
        // Showing the button can move the overlay to EventHighlight.
        m_videoStatusDisplay.ShowDetailsButton = true;
        UpdateOverlayDisplayMode();
    }

    /// <summary>
    /// Displays the end reached message.
    /// </summary>
    private void DisplayEndReachedMessage()
    {
        // Not shown for live video.
        if (m_mediaPlayer == null || m_mediaPlayer.IsPlayingLiveStream)
        {
            return;
        }

        Logger.TraceDebug("Displaying end reached message");
        ClearMessages();
        string statusMessage = TLanguage.GetString(3275);
        m_videoStatusDisplay.AddStatus(statusMessage, false);
        m_videoStatusDisplay.VideoMessage = statusMessage;
    }

    /// <summary>
    /// Displays the ip source conflict message.
    /// </summary>
    /// <param name="ipSources">The ip sources.</param>
    private void DisplayIpSourceConflictMessage(IEnumerable<IPEndPoint> ipSources)
    {
        if (m_mediaPlayer == null)
        {
            return;
        }

        Logger.TraceDebug("Displaying ip source conflict message");
        string ipConfictString = TLanguage.GetString(6921);
        // An empty list means the conflict has ended; only a message that starts with the conflict
        // text is cleared.
        if (ipSources == null || !ipSources.Any())
        {
            if (m_videoStatusDisplay != null && !string.IsNullOrEmpty(m_videoStatusDisplay.VideoMessage) && m_videoStatusDisplay.VideoMessage.StartsWith(ipConfictString))
            {
                ClearMessages();
            }

            return;
        }

        var sb = new StringBuilder();
        foreach (IPEndPoint ipEndPoint in ipSources)
        {
            // One tab-indented line under the header for each conflicting endpoint.
            sb.AppendLine("\t" + ipEndPoint);
        }

        m_videoStatusDisplay.VideoMessage = ipConfictString + Environment.NewLine + sb;
    }

    /// <summary>
    /// Displays the no video message.
    /// </summary>
    /// <param name="playerState">State of the player.</param>
    private void DisplayNoVideoMessage(PlayerState playerState)
    {
        if (m_mediaPlayer == null || m_videoStatusDisplay == null)
        {
            return;
        }

        Logger.TraceDebug("Displaying no video message");
        if (m_videoStatusDisplay != null && !string.IsNullOrEmpty(m_videoStatusDisplay.VideoMessage))
        {
            // Begin-reached and end-reached messages take precedence and are kept.
            if (m_videoStatusDisplay.VideoMessage.Equals(TLanguage.GetString(3274)) || m_videoStatusDisplay.VideoMessage.Equals(TLanguage.GetString(3275)))
            {
                return;
            }
        }

        ClearMessages();
        string statusMessage;
        // NoMoreData gets its own text with details and is marked in progress; other states get
        // the general text.
        if (playerState == PlayerState.NoMoreData)
        {
            statusMessage = TLanguage.GetString(11938);
            m_videoStatusDisplay.AddStatus(statusMessage, true, TLanguage.GetString(12436));
        }
        else
        {
            statusMessage = TLanguage.GetString(6827);
            m_videoStatusDisplay.AddStatus(statusMessage, false);
        }

        m_videoStatusDisplay.VideoMessage = statusMessage;

        // The streaming status may then replace the video message when its conditions hold.
        DisplayStreamingStatus(playerState);
    }

    /// <summary>
    /// Displays the stream usage warning.
    /// </summary>
    private void DisplayStreamUsageWarning()
    {
        // Only for running live camera sessions with warnings on, a fixed usage other than
        // AutomaticResolution, known stream dimensions, and no warning shown yet by any viewer.
        if (m_mediaPlayer == null || !m_initializeVideoCalled || m_boCamera == null || !m_mediaPlayer.IsPlayingLiveStream || !EnableStreamUsageWarning || m_streamUsage == StreamUsage.AutomaticResolution || m_streamUsageWarningDisplayed || StreamDimension.IsEmpty)
        {
            return;
        }

        Logger.TraceDebug("Displaying stream usage warning");

        var optionsExtension = Workspace.Options["UserInteraction"];

        // The user option can turn the warning off for good.
        if (optionsExtension != null && (bool)optionsExtension["DisplayStreamUsageWarning"])
        {
            Size tileSize = GetPlayerSize();
            if (tileSize.Height > 0 && tileSize.Width > 0)
            {
                // Warns when the tile is below the low-resolution threshold in either dimension
                // while the stream has at least 1280x720 pixels.
                if (tileSize.Height < AutomaticResolutionConfiguration.Default.LowResolutionY || tileSize.Width < AutomaticResolutionConfiguration.Default.LowResolutionX)
                {
                    if (IsLargerThan720p(StreamDimension)) // Use of 720 pixels as a reference value because the HighQualityFullSpeed stream from the server is the resolution when resizing the stream from the resolution it came. So the reference was the camera default 720p
                    {
                        // Shown only when the active page derives from ProxyLayout.
                        if (Workspace.ActiveMonitor.ActivePage != null && Workspace.ActiveMonitor.ActivePage.GetType().IsSubclassOf(typeof(ProxyLayout)))
                        {
                            string message = string.Format(TLanguage.GetString(8535), m_boCamera.Name);

                            m_streamUsageWarningDisplayed = true;
                            bool doNotAskAgain = WorkspaceMessageBox.Show(message, string.Empty, TLanguage.GetString(19), string.Empty, string.Empty, TLanguage.GetString(3265), EmoMessageBoxImage.Information, EmoMessageBoxInput.None).IsOptionalChecked;
                            // A ticked option box writes false back to the option, stopping future
                            // warnings.
                            if (doNotAskAgain)
                            {
                                optionsExtension["DisplayStreamUsageWarning"] = false; // To not redisplay stream usage warning after user clicked do not show it again
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Displays the unsupported version exception.
    /// </summary>
    /// <param name="ex">The ex.</param>
    private void DisplayUnsupportedVersionException(UnsupportedVersionException ex)
    {
        Logger.TraceDebug("Displaying unsupported version exception");
        // An Unknown version gets a general text; any other version is formatted into the message.
        if (ex.Version == ArchiveFileVersion.Unknown)
        {
            ShowError(TLanguage.GetString(5909), TLanguage.GetString(9656));
        }
        else
        {
            ShowError(TLanguage.GetString(5909), string.Format(TLanguage.GetString(5867), ex.Version));
        }
    }

    /// <summary>
    /// Displays the waiting for video message.
    /// </summary>
    private void DisplayWaitingForVideoMessage()
    {
        // Only for camera playback; live video never shows it. The sequence list's arrival clears
        // it.
        if (m_mediaPlayer == null || m_boCamera == null || m_mediaPlayer.IsPlayingLiveStream)
        {
            return;
        }

        Logger.TraceDebug("Displaying waiting for video message");
        m_videoStatusDisplay.VideoMessage = TLanguage.GetString(5159);
        m_videoStatusDisplay.IsWaiting = true;
    }

    /// <summary>
    /// Computes the stream usage when auto.
    /// </summary>
    /// <param name="usage"></param>
    /// <returns></returns>
    private StreamUsage EvaluateStreamUsage(StreamUsage usage)
    {
        // Resolved against the current player size.
        var size = GetPlayerSize();
        return EvaluateStreamUsage(usage, size);
    }

    private StreamUsage EvaluateStreamUsage(StreamUsage usage, Size size)
    {
        var streamUsage = usage;

        // Only AutomaticResolution is resolved; other usages pass through unchanged.
        if (usage == StreamUsage.AutomaticResolution)
        {
            // Digital zoom always asks for the best stream.
            if (m_digitalZoomEnabled)
            {
                streamUsage = StreamUsage.HighQualityFullSpeed;
            }
            else if ((int)size.Width == 0 || (int)size.Height == 0)
            {
                streamUsage = StreamUsage.LowResolution;
            }
            else
            {
                int height = (int)size.Height;
                int width = (int)size.Width;

                // Between the thresholds the result is HighResolution. Below the low threshold in
                // either dimension it is LowResolution; above the high threshold in both it is
                // HighQualityFullSpeed. The casts truncate, so 639.9 counts as 639.
                streamUsage = StreamUsage.HighResolution;

                if (height < AutomaticResolutionConfiguration.Default.LowResolutionY || width < AutomaticResolutionConfiguration.Default.LowResolutionX)
                {
                    streamUsage = StreamUsage.LowResolution;
                }
                else if (height > AutomaticResolutionConfiguration.Default.HighResolutionY && width > AutomaticResolutionConfiguration.Default.HighResolutionX)
                {
                    streamUsage = StreamUsage.HighQualityFullSpeed;
                }
            }
        }

        Logger.TraceDebug("Evaluating stream usage for size {0}, result is {1}", size, streamUsage);

        return streamUsage;
    }

    #endregion

    #region Control actions

    /// <summary>
    /// Reconnect to live video.
    /// </summary>
    private void ReconnectLiveVideo()
    {
        // Deleted cameras are not reconnected.
        if (m_mediaPlayer == null || !m_initializeVideoCalled || m_boCamera == null || m_boCamera.Deleted)
        {
            return;
        }

        Logger.TraceDebug("Reconnecting live video");
        // Audio flags are saved because InitializeVideo calls Stop, which clears them; they are
        // restored after the new session is marked initialized.
        var wasAudioReceptionEnabled = m_audioReceptionEnabled;
        var wasAudioTransmitionEnabled = m_audioTransmissionEnabled;

        InitializeVideo(m_boCamera, m_streamUsage, m_initializeAudio, m_enableLiveCaching);
        IsAudioReceptionEnabled = wasAudioReceptionEnabled;
        IsAudioTransmissionEnabled = wasAudioTransmitionEnabled;

        // The new session is switched to live explicitly.
        m_mediaPlayer.PlayLive();
    }

    /// <summary>
    /// Reconnect to playback video.
    /// </summary>
    private void ReconnectPlaybackVideo()
    {
        if (m_mediaPlayer == null || !m_initializeVideoCalled || m_boCamera == null || m_boCamera.Deleted)
        {
            return;
        }

        Logger.TraceDebug("Reconnecting playback video");
        // The seek time is saved because the Stop inside InitializeVideo resets it.
        var lastSeekTime = m_lastSeekTime;
        InitializeVideo(m_boCamera, m_streamUsage, m_initializeAudio, m_enableLiveCaching);

        var beginTime = TimelineRange != null ? TimelineRange.StartTime : DateTime.MinValue;
        var endTime = TimelineRange != null ? TimelineRange.EndTime : DateTime.MinValue;
        // Seeks back only when the new player reports a complete timeline and a seek time was
        // known.
        if (beginTime != DateTime.MinValue && endTime != DateTime.MinValue && lastSeekTime != DateTime.MinValue)
        {
            SetTimelineRange(beginTime, endTime);
            Seek(lastSeekTime);
        }
    }

    /// <summary>
    /// Display an error.
    /// </summary>
    /// <param name="details">The details.</param>
    private void ShowError(ErrorDetails details)
    {
        Logger.TraceDebug("Showing error {0}", details);
        // FilterNotFound is shown as the no-video message; any other error goes to the status
        // display.
        if (details != null && details.Code == ErrorCode.FilterNotFound)
        {
            DisplayNoVideoMessage();
        }
        else
        {
            m_videoStatusDisplay.ShowError(details);
            UpdateOverlayDisplayMode();
        }
    }

    /// <summary>
    /// Displays an error.
    /// </summary>
    /// <param name="title">The title.</param>
    /// <param name="description">The description.</param>
    private void ShowError(string title, string description)
    {
        Logger.TraceDebug("Showing error {0} : {1}", title, description);
        // Recomputes the overlay mode so the error can show.
        m_videoStatusDisplay.ShowError(title, description);
        UpdateOverlayDisplayMode();
    }

    /// <summary>
    /// Starts the buffering display timer.
    /// </summary>
    private void StartBufferingDisplayTimer()
    {
        if (!m_timerBufferingDisplay.IsEnabled)
        {
            Logger.TraceDebug("Starting buffering display timer");
            m_timerBufferingDisplay.Start();
        }

        // The percentage goes back to 0 on every buffering state, even when the timer was already
        // running.
        BufferingPercentage = 0;
    }

    /// <summary>
    /// Starts the no video display timer.
    /// </summary>
    private void StartNoVideoDisplayTimer()
    {
        Logger.Debug?.Trace("Start no video display timer");
        // Not restarted while pending, so the 1 s delay counts from the first request.
        if (!m_timerNoVideoDisplay.IsEnabled)
        {
            m_timerNoVideoDisplay.Start();
        }
    }

    /// <summary>
    /// Starts the details button timer.
    /// </summary>
    private void StartDetailsButtonTimer()
    {
        // Not restarted while pending, so the 10 s delay counts from the first stall or buffering.
        if (!m_timerDetailsButton.IsEnabled)
        {
            Logger.TraceDebug("Starting details button timer");
            m_timerDetailsButton.Start();
        }
    }

    /// <summary>
    /// Stops the buffering display timer.
    /// </summary>
    private void StopBufferingDisplayTimer()
    {
        Logger.TraceDebug("Stopping buffering display timer");
        m_timerBufferingDisplay.Stop();
    }

    /// <summary>
    /// Stops the details button timer.
    /// </summary>
    private void StopDetailsButtonTimer()
    {
        Logger.TraceDebug("Stopping details button timer");
        m_timerDetailsButton.Stop();
    }

    /// <summary>
    /// Stops the no video buttom timer.
    /// </summary>
    private void StopNoVideoButtomTimer()
    {
        Logger.Debug?.Trace("Stop no video button timer");
        m_timerNoVideoDisplay.Stop();
    }

    /// <summary>
    /// Starts the streaming status timer.
    /// </summary>
    private void StartStreamingStatusTimer()
    {
        // Does nothing while running; callers that need a restart stop it first.
        if (!m_timerStreamingStatus.IsEnabled)
        {
            Logger.TraceDebug("Starting streaming status timer");
            m_timerStreamingStatus.Start();
        }
    }

    /// <summary>
    /// Stops the streaming status timer.
    /// </summary>
    private void StopStreamingStatusTimer()
    {
        Logger.TraceDebug("Stopping streaming status timer");
        m_timerStreamingStatus.Stop();
    }

    /// <summary>
    /// Subscribes to media player events.
    /// </summary>
    private void SubscribeMediaPlayerEvents()
    {
        Logger.TraceDebug("Subscribing to media player events");
        // Every handler added here is removed in UnsubscribeMediaPlayerEvents; keep both lists in
        // step.
        if (m_mediaPlayer != null)
        {
            m_mediaPlayer.TimelineRangeChange += OnTimelineRangeChanged;
            m_mediaPlayer.LoopingModeChange += OnLoopingChanged;
            m_mediaPlayer.PlaySpeedChange += OnPlaySpeedChanged;
            m_mediaPlayer.MediaComponentRecovery += OnMediaComponentRecovered;

            m_mediaPlayer.StreamingStatusChange += OnStreamingStatusChanged;
            m_mediaPlayer.PlayerStateChanged += OnPlayerStateChanged;
            m_mediaPlayer.Started += OnStarted;
            m_mediaPlayer.Stopped += OnStopped;
            m_mediaPlayer.VideoDimensionRefreshed += OnVideoDimensionRefreshed;
            m_mediaPlayer.UnhandledException += OnUnhandledException;
            m_mediaPlayer.FrameReceived += OnFrameReceived;
            m_mediaPlayer.PlaybackSequenceListRetrieved += OnPlaybackSequenceListRetrieved;

            m_mediaPlayer.BitRateRefreshed += OnBitRateRefreshed;
            m_mediaPlayer.FrameRateRefreshed += OnFrameRateRefreshed;
            m_mediaPlayer.BufferingProgressChanged += OnBufferingProgressChanged;
            m_mediaPlayer.PlaybackBufferReady += OnPlaybackBufferReady;
            m_mediaPlayer.LivePlaybackModeToggled += OnLivePlaybackModeToggled;
            m_mediaPlayer.UsageWarning += OnUsageWarningReceived;
            m_mediaPlayer.EncodingTypeChanged += OnEncodingTypeChanged;
            m_mediaPlayer.IpSourceRefreshed += OnIpSourceRefreshed;
            m_mediaPlayer.IpSourceConflictDetected += OnIpSourceConflictDetected;
            m_mediaPlayer.MulticastIpSourceRefreshed += OnMulticastIpSourceRefreshed;
            m_mediaPlayer.RtpPacketsLostRefreshed += OnRtpPacketsLostRefreshed;
            m_mediaPlayer.NetworkTransportChanged += OnNetworkTransportChanged;

            m_mediaPlayer.MotionDetected += OnMotionDetected;
            m_mediaPlayer.LensDiscovered += OnLensDiscovered;
            m_mediaPlayer.ImageTransformationInfoReceived += OnImageTransformationInfoReceived;

            m_mediaPlayer.NextVideoIsRendering += OnNextVideoIsRendering;
            m_mediaPlayer.BlockCameraUpdated += OnBlockCameraUpdated;
            m_mediaPlayer.PlaybackSourceAvailabilityChanged += OnPlaybackSourceAvailabilityChanged;
            m_mediaPlayer.QualityChanged += OnQualityChanged;
            m_mediaPlayer.SpecificRangeEndReached += OnSpecificRangeEndReached;
            m_mediaPlayer.DebugOverlayClosed += OnDebugOverlayClosed;
            m_mediaPlayer.TimeUpdate += OnTimeUpdate;
            m_mediaPlayer.AvailableOverlayStreamChange += OnAvailableOverlayStreamChanged;

            m_mediaPlayer.HwndChanged += OnHwndChanged;

            m_mediaPlayer.EncryptionStateChanged += OnEncryptionStateChanged;
        }
    }

    /// <summary>
    /// Subscribes to message display events.
    /// </summary>
    private void SubscribeMessageDisplayEvents()
    {
        // The status display is created as a field initializer, so it already exists when the
        // constructor calls this.
        if (m_videoStatusDisplay != null)
        {
            Logger.TraceDebug("Subscribing to message display events");
            m_videoStatusDisplay.ShowDetails += OnMessageDisplayShowDetails;
            m_videoStatusDisplay.Reconnect += OnMessageDisplayReconnect;
        }
    }

    /// <summary>
    /// Subscribes to proxy events.
    /// </summary>
    private void SubscribeProxyEvents()
    {
        // Proxy is only known after Initialize(workspace).
        if (Proxy != null)
        {
            Logger.TraceDebug("Subscribing to proxy events");
            Proxy.EntityManager.EntityInvalidated += OnEntityInvalidated;
            Proxy.EntityManager.EntityAdded += OnEntityAdded;
            Proxy.LoggedOff += OnProxyLoggedOff;
            Proxy.LoggedOn += OnProxyLoggedOn;
        }
    }

    /// <summary>
    /// Unsubscribes to media player events.
    /// </summary>
    private void UnsubscribeMediaPlayerEvents()
    {
        // Mirror of SubscribeMediaPlayerEvents.
        if (m_mediaPlayer != null)
        {
            Logger.TraceDebug("Unsubscribing to media player events");
            m_mediaPlayer.TimelineRangeChange -= OnTimelineRangeChanged;
            m_mediaPlayer.LoopingModeChange -= OnLoopingChanged;
            m_mediaPlayer.PlaySpeedChange -= OnPlaySpeedChanged;
            m_mediaPlayer.MediaComponentRecovery -= OnMediaComponentRecovered;
            m_mediaPlayer.StreamingStatusChange -= OnStreamingStatusChanged;
            m_mediaPlayer.PlayerStateChanged -= OnPlayerStateChanged;
            m_mediaPlayer.Started -= OnStarted;
            m_mediaPlayer.Stopped -= OnStopped;
            m_mediaPlayer.VideoDimensionRefreshed -= OnVideoDimensionRefreshed;
            m_mediaPlayer.UnhandledException -= OnUnhandledException;
            m_mediaPlayer.FrameReceived -= OnFrameReceived;
            m_mediaPlayer.PlaybackSequenceListRetrieved -= OnPlaybackSequenceListRetrieved;
            m_mediaPlayer.BitRateRefreshed -= OnBitRateRefreshed;
            m_mediaPlayer.FrameRateRefreshed -= OnFrameRateRefreshed;
            m_mediaPlayer.BufferingProgressChanged -= OnBufferingProgressChanged;
            m_mediaPlayer.PlaybackBufferReady -= OnPlaybackBufferReady;
            m_mediaPlayer.LivePlaybackModeToggled -= OnLivePlaybackModeToggled;
            m_mediaPlayer.UsageWarning -= OnUsageWarningReceived;
            m_mediaPlayer.EncodingTypeChanged -= OnEncodingTypeChanged;
            m_mediaPlayer.IpSourceRefreshed -= OnIpSourceRefreshed;
            m_mediaPlayer.IpSourceConflictDetected -= OnIpSourceConflictDetected;
            m_mediaPlayer.MulticastIpSourceRefreshed -= OnMulticastIpSourceRefreshed;
            m_mediaPlayer.RtpPacketsLostRefreshed -= OnRtpPacketsLostRefreshed;
            m_mediaPlayer.NetworkTransportChanged -= OnNetworkTransportChanged;
            m_mediaPlayer.MotionDetected -= OnMotionDetected;
            m_mediaPlayer.LensDiscovered -= OnLensDiscovered;
            m_mediaPlayer.ImageTransformationInfoReceived -= OnImageTransformationInfoReceived;
            m_mediaPlayer.NextVideoIsRendering -= OnNextVideoIsRendering;
            m_mediaPlayer.BlockCameraUpdated -= OnBlockCameraUpdated;
            m_mediaPlayer.PlaybackSourceAvailabilityChanged -= OnPlaybackSourceAvailabilityChanged;
            m_mediaPlayer.QualityChanged -= OnQualityChanged;
            m_mediaPlayer.SpecificRangeEndReached -= OnSpecificRangeEndReached;
            m_mediaPlayer.DebugOverlayClosed -= OnDebugOverlayClosed;
            m_mediaPlayer.TimeUpdate -= OnTimeUpdate;
            m_mediaPlayer.AvailableOverlayStreamChange -= OnAvailableOverlayStreamChanged;
            m_mediaPlayer.HwndChanged -= OnHwndChanged;

            m_mediaPlayer.EncryptionStateChanged -= OnEncryptionStateChanged;
        }
    }

    /// <summary>
    /// Unsubscribes to message display events.
    /// </summary>
    private void UnsubscribeMessageDisplayEvents()
    {
        if (m_videoStatusDisplay != null)
        {
            Logger.TraceDebug("Unsubscribing to message display events");
            m_videoStatusDisplay.ShowDetails -= OnMessageDisplayShowDetails;
            m_videoStatusDisplay.Reconnect -= OnMessageDisplayReconnect;
        }
    }

    /// <summary>
    /// Unsubscribes to proxy events.
    /// </summary>
    private void UnsubscribeProxyEvents()
    {
        if (Proxy != null)
        {
            Logger.TraceDebug("Unsubscribing to proxy events");
            Proxy.EntityManager.EntityInvalidated -= OnEntityInvalidated;
            Proxy.EntityManager.EntityAdded -= OnEntityAdded;
            Proxy.LoggedOff -= OnProxyLoggedOff;
            Proxy.LoggedOn -= OnProxyLoggedOn;
        }
    }

    /// <summary>
    /// Updates the type of the overlay display.
    /// </summary>
    private void UpdateOverlayDisplayMode()
    {
        if (m_mediaPlayer == null)
        {
            return;
        }

        // True while the player shows any debug overlay.
        MediaPlayerStatusShown = m_mediaPlayer.DebugOverlayTypeShown != DebugOverlayType.None;

        // Before initialization completes the overlay fades in; without the error description
        // capability it shows the grid.
        if (!m_playerInitializationCompleted)
        {
            OverlayDisplayMode = OverlayDisplayMode.FadeIn;
        }
        else if (CheckCapability(FeatureCapabilities.ErrorDescription))
        {
            // Fades out when nothing needs attention and either a file is playing or the proxy is
            // logged on. Details, reconnect or this status overlay give EventHighlight; other
            // cases fade in.
            if (!(VideoViewerStatusShown || MediaPlayerStatusShown || m_videoStatusDisplay.ShowDetailsButton || m_videoStatusDisplay.ShowReconnect || m_videoStatusDisplay.SystemError != null) && (IsVideoFile || (Proxy != null && Proxy.IsLoggedOn)))
            {
                OverlayDisplayMode = OverlayDisplayMode.FadeOut;
            }
            else if (m_videoStatusDisplay.ShowDetailsButton || m_videoStatusDisplay.ShowReconnect || VideoViewerStatusShown)
            {
                OverlayDisplayMode = OverlayDisplayMode.EventHighlight;
            }
            else
            {
                OverlayDisplayMode = OverlayDisplayMode.FadeIn;
            }
        }
        else
        {
            OverlayDisplayMode = OverlayDisplayMode.Grid;
        }
    }

    /// <summary>
    /// Updates the statistics display.
    /// </summary>
    private void UpdateStatisticsDisplay()
    {
        if (m_mediaPlayer != null)
        {
            bool displayStatistics = DisplayStatistics;
            // The global setting is narrowed by the ViewStreamStatistics privilege on the current
            // camera; without a proxy or camera the setting is used as is.
            if (displayStatistics && Proxy != null && m_guidCamera != Guid.Empty)
            {
                displayStatistics = Proxy.SecurityManager.IsPrivilegeGranted((Guid)Privilege.ViewStreamStatistics, Proxy.CurrentUserGuid, m_guidCamera);
            }

            // Refreshing statistics also hides this control's status overlay.
            m_mediaPlayer.ShowDebugOverlay(displayStatistics ? DebugOverlayType.Statistics : DebugOverlayType.None);
            VideoViewerStatusShown = false;
        }

        UpdateOverlayDisplayMode();
    }

    /// <summary>
    /// Updates the video status display.
    /// </summary>
    private void UpdateVideoStatusDisplay()
    {
        // False without a proxy or a camera.
        m_videoStatusDisplay.CanShowStreamStatus =
            Proxy != null && m_guidCamera != Guid.Empty &&
            Proxy.SecurityManager.IsPrivilegeGranted((Guid)Privilege.ViewStreamStatus, Proxy.CurrentUserGuid, m_guidCamera);
    }

    /// <summary>
    /// Displays the streaming status.
    /// </summary>
    /// <param name="playerState">State of the player.</param>
    private void DisplayStreamingStatus(PlayerState playerState)
    {
        if (m_mediaPlayer == null)
        {
            return;
        }

        // Shown when stalled or waiting with no status change pending on the 1 s timer, when
        // buffering at 0% once the buffering delay has passed, or whenever the status makes
        // playback impossible.
        if (((playerState == PlayerState.Stalled || playerState == PlayerState.Waiting) && !m_timerStreamingStatus.IsEnabled) ||
            (playerState == PlayerState.Buffering && BufferingPercentage == 0 && !m_timerBufferingDisplay.IsEnabled) ||
            m_streamingStatus.IsImpossibleToPlay())
        {
            Logger.TraceDebug("Displaying streaming status {0}", m_mediaPlayer.State);

            var statusAttribute = m_streamingStatus.GetEnumerationAttribute();
            string statusString = TLanguage.GetString(statusAttribute.ResourceId);

            // The waiting indicator stays only while playback is still possible.
            m_videoStatusDisplay.IsWaiting = !m_streamingStatus.IsImpossibleToPlay();
            m_videoStatusDisplay.VideoMessage = statusString;

            // This status also shows the Reconnect button.
            if (m_streamingStatus == StreamingConnectionStatus.StatusRequestReceived)
            {
                m_videoStatusDisplay.ShowReconnect = true;
                UpdateOverlayDisplayMode();
            }
        }
    }

    #endregion
}
