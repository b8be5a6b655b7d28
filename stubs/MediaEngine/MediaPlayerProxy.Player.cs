// Stand-in for the media engine (see MediaPlayerProxy.cs): the player surface 054's video viewer calls,
// written from its calls. Live or playback, the loop, the seek and the snapshots are the clip player's
// own state; the rendering (view window, rendering targets, overlays, transformations), the decoders'
// reports (motion, lens, dimensions, network) and the shared synchronization core belong to the engine,
// which is not here: they are kept or ignored and their events are never raised.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using Lantedor.Media.Core;
using Lantedor.Media.Events;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Definitions;

namespace Lantedor.Media
{
    public partial class MediaPlayerProxy : IQualityDegradable
    {
        private readonly Dictionary<MediaPlayerConfiguration, DateTime?> m_prepared = new Dictionary<MediaPlayerConfiguration, DateTime?>();
        private readonly HashSet<Guid> m_metadataStreams = new HashSet<Guid>();

        /// <summary>The hardware decoders the engine can use: none here.</summary>
        public static HardwareManagementService HardwareManagementService { get; } = new HardwareManagementService();

        public event EventHandler<TimelineRangeChangeEventArgs> TimelineRangeChange;
        public event EventHandler<LoopingModeChangeEventArgs> LoopingModeChange;
        public event EventHandler MediaComponentRecovery;
        public event EventHandler Started;
        public event EventHandler Stopped;
        public event EventHandler<VideoDimensionRefreshedEventArgs> VideoDimensionRefreshed;
        public event EventHandler<BitRateRefreshedEventArgs> BitRateRefreshed;
        public event EventHandler<FrameRateRefreshedEventArgs> FrameRateRefreshed;
        public event EventHandler<PlaybackBufferEventArgs> PlaybackBufferReady;
        public event EventHandler<LivePlaybackToggleEventArgs> LivePlaybackModeToggled;
        public event EventHandler<UsageWarningEventArgs> UsageWarning;
        public event EventHandler<EncodingTypeChangedEventArgs> EncodingTypeChanged;
        public event EventHandler<IpSourceRefreshedEventArgs> IpSourceRefreshed;
        public event EventHandler<IpSourceConflictDetectedEventArgs> IpSourceConflictDetected;
        public event EventHandler<IpSourceRefreshedEventArgs> MulticastIpSourceRefreshed;
        public event EventHandler<RtpPacketsLostRefreshedEventArgs> RtpPacketsLostRefreshed;
        public event EventHandler NetworkTransportChanged;
        public event EventHandler<Events.MotionMapEventArgs> MotionDetected;
        public event EventHandler<LensDiscoveredEventArgs> LensDiscovered;
        public event EventHandler<ImageTransformationInfoEventArgs> ImageTransformationInfoReceived;
        public event EventHandler<InitializedComponentReadyEventArgs> NextVideoIsRendering;
        public event EventHandler<BlockCameraUpdatedEventArgs> BlockCameraUpdated;
        public event EventHandler<PlaybackSourceChangeEventArgs> PlaybackSourceAvailabilityChanged;
        public event EventHandler<QualityChangeEventArgs> QualityChanged;
        public event EventHandler SpecificRangeEndReached;
        public event EventHandler DebugOverlayClosed;
        public event EventHandler<EventArgs<DateTime>> TimeUpdate;
        public event EventHandler AvailableOverlayStreamChange;
        public event EventHandler HwndChanged;
        public event EventHandler<EncryptionStateChangedEventArgs> EncryptionStateChanged;

        /// <summary>True while the player plays the live stream (not the archive).</summary>
        public bool IsPlayingLiveStream => m_live;

        /// <summary>True while a loop range is set.</summary>
        public bool IsLooping => m_loopStart.HasValue && m_loopEnd.HasValue;

        /// <summary>The window the engine renders into: the stand-in renders nothing.</summary>
        public IntPtr Hwnd => IntPtr.Zero;

        public bool IsAudioEnabled { get; set; }
        public bool IsLiveCachingEnabled { get; set; }
        public bool IsMotionDetectionEnabled { get; set; }
        public MotionDetectionConfiguration MotionDetectionConfig { get; set; }
        public System.Windows.Size ViewSize { get; set; }
        public IViewWindow ViewWindow { get; private set; }
        public DebugOverlayType DebugOverlayTypeShown { get; private set; }
        public SequencePositioning SequencePositioning { get; private set; }
        public bool IsQualityDegraded { get; private set; }
        public string Name => m_name;

        /// <summary>Frames handed on since the player started (one packet set a picture).</summary>
        public long RtpPacketsReceived => System.Threading.Interlocked.Read(ref m_frameCount);

        /// <summary>The clip plays as JPEG: snapshots, view windows and live caching; frame steps and synchronization in playback.</summary>
        public FeatureCapabilities FeatureCapabilities => FeatureCapabilities.Snapshot | FeatureCapabilities.SetViewWindow;

        public PlaybackCapabilities PlaybackCapabilities => PlaybackCapabilities.PlayNextFrame | PlaybackCapabilities.PlayPreviousFrame;

        /// <summary>The range last asked for with SetTimeLineRange.</summary>
        public IDateTimeRange TimeLineRange { get; private set; }

        public IAsyncResult BeginInitialize(MediaPlayerConfiguration configuration, AsyncCallback callback, object state)
        {
            return Complete(InitializeAsync(configuration), callback, state);
        }

        public void EndInitialize(IAsyncResult asyncResult)
        {
            ((AsyncResult<bool>)asyncResult).EndInvoke();
        }

        /// <summary>Keeps the configurations to switch to (the engine would start their streams now).</summary>
        public void PrepareLiveVideos(IEnumerable<MediaPlayerConfiguration> configurations)
        {
            foreach (var configuration in configurations)
                m_prepared[configuration] = null;
        }

        public void PreparePlaybackVideos(Dictionary<MediaPlayerConfiguration, DateTime> configurations)
        {
            foreach (var pair in configurations)
                m_prepared[pair.Key] = pair.Value;
        }

        public void CancelPreparedVideos()
        {
            m_prepared.Clear();
        }

        /// <summary>Plays a prepared configuration: live, or the archive from its switch time.</summary>
        public IAsyncResult BeginSwitchToPreparedVideo(MediaPlayerConfiguration configuration, AsyncCallback callback, object state)
        {
            m_prepared.TryGetValue(configuration, out var switchTime);
            m_prepared.Remove(configuration);
            var task = InitializeAsync(configuration).ContinueWith(t =>
            {
                t.GetAwaiter().GetResult();
                if (switchTime.HasValue)
                    PreloadPlaybackStream(switchTime.Value, PlaySpeed, m_generation);
                else
                    PlayLive();
                return true;
            });
            return Complete(task, callback, state);
        }

        public void EndSwitchToPreparedVideo(IAsyncResult asyncResult)
        {
            ((AsyncResult<bool>)asyncResult).EndInvoke();
        }

        public void Seek(DateTime time)
        {
            SeekWithGeneration(time, PlaySpeed, null);
        }

        public void Stop()
        {
            StopTimer();
            SetState(PlayerState.Stopped);
            Stopped?.Invoke(this, EventArgs.Empty);
        }

        public void GetLoopRange(out DateTime startTime, out DateTime endTime)
        {
            startTime = m_loopStart ?? DateTime.MinValue;
            endTime = m_loopEnd ?? DateTime.MaxValue;
        }

        /// <summary>Raises the state the player is in again.</summary>
        public void FireStateEvents()
        {
            PlayerStateChanged?.Invoke(this, new PlayerStateChangedEventArgs(m_state, m_state));
        }

        /// <summary>The picture shown last, decoded.</summary>
        public Image SnapShot()
        {
            if (m_pictures.Count == 0)
                return null;
            var index = (int)((LastRenderedFrameTime.Ticks / FrameInterval.Ticks) % m_pictures.Count);
            return Image.FromStream(new MemoryStream(m_pictures[index]));
        }

        /// <summary>The picture shown last; the engine's overlay of time and data is not drawn here.</summary>
        public Image SnapShot(bool writeInfo, bool writeDateTime, string additionalData)
        {
            return SnapShot();
        }

        /// <summary>The picture shown last, scaled to the size asked for.</summary>
        public Image SnapShot(int width, int height, bool writeInfo, string additionalData)
        {
            using (var picture = SnapShot())
                return picture == null ? null : new Bitmap(picture, width, height);
        }

        public IAsyncResult BeginGetBufferBoundaries(AsyncCallback callback, object state)
        {
            var result = new AsyncResult<List<IDateTimeRange>>(callback, state);
            result.Complete(new List<IDateTimeRange>(), true);
            return result;
        }

        /// <summary>What the engine caches of the archive: nothing here.</summary>
        public List<IDateTimeRange> EndGetBufferBoundaries(IAsyncResult asyncResult)
        {
            return ((AsyncResult<List<IDateTimeRange>>)asyncResult).EndInvoke();
        }

        public IAsyncResult BeginGetPlaybackAuditReport(AsyncCallback callback, object state)
        {
            var result = new AsyncResult<List<PlaybackRangeInfo>>(callback, state);
            result.Complete(new List<PlaybackRangeInfo>(), true);
            return result;
        }

        public List<PlaybackRangeInfo> EndGetPlaybackAuditReport(IAsyncResult asyncResult)
        {
            return ((AsyncResult<List<PlaybackRangeInfo>>)asyncResult).EndInvoke();
        }

        public void SetViewWindow(IViewWindow viewWindow)
        {
            ViewWindow = viewWindow;
        }

        public void ClearViewWindow()
        {
            ViewWindow = null;
        }

        public void ShowDebugOverlay(DebugOverlayType type)
        {
            DebugOverlayTypeShown = type;
        }

        public void TimelineOverlayToggle()
        {
            DebugOverlayTypeShown = DebugOverlayTypeShown == DebugOverlayType.PlaybackTimeLine ? DebugOverlayType.None : DebugOverlayType.PlaybackTimeLine;
        }

        public void StatusOverlayToggle()
        {
            DebugOverlayTypeShown = DebugOverlayTypeShown == DebugOverlayType.Statistics ? DebugOverlayType.None : DebugOverlayType.Statistics;
        }

        public void SubscribeMetadataStream(Guid stream, Guid mediaType)
        {
            m_metadataStreams.Add(stream);
        }

        public void UnsubscribeMetadataStream(Guid stream)
        {
            m_metadataStreams.Remove(stream);
        }

        /// <summary>Rendering belongs to the engine: the stand-in draws on no surface.</summary>
        public void AddRenderingTarget(object renderingSurface)
        {
        }

        public void ApplyRenderingTransformations(bool enabled)
        {
        }

        /// <summary>The engine's hidden diagnostic: nothing here.</summary>
        public void BillonneMoi()
        {
        }

        /// <summary>Joins a shared core (its players' capabilities are read together); each clip still plays on its own clock here.</summary>
        public void UseCore(MediaCore core)
        {
            core?.Add(this);
        }

        public void StopUsingCore(MediaCore core)
        {
            core?.Remove(this);
        }

        public void DegradeQuality()
        {
            IsQualityDegraded = true;
            QualityChanged?.Invoke(this, new QualityChangeEventArgs(IsQualityDegraded));
        }

        public void RestoreQuality()
        {
            IsQualityDegraded = false;
            QualityChanged?.Invoke(this, new QualityChangeEventArgs(IsQualityDegraded));
        }

        private static IAsyncResult Complete(Task task, AsyncCallback callback, object state)
        {
            var result = new AsyncResult<bool>(callback, state);
            task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                    result.Complete(t.Exception.GetBaseException());
                else
                    result.Complete(true);
            });
            return result;
        }
    }

    /// <summary>The hardware decoders of this machine: the stand-in uses none.</summary>
    public class HardwareManagementService
    {
        public List<HardwareInformation> GetHardwareInformation()
        {
            return new List<HardwareInformation>();
        }

        public HardwareSpecificInformation GetHardwareSpecificInformation(HardwareInformation hardware)
        {
            return null;
        }
    }
}

namespace Lantedor.Media.Core
{
    /// <summary>Creates the shared playback cores players synchronize on.</summary>
    public static class MediaPlayerProxyCore
    {
        public static MediaCore Create(string name)
        {
            return new MediaCore();
        }
    }
}
