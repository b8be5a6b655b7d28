// Written from its implementation in 054 (VideoViewer marks each member it implements with inheritdoc IVideoViewer) and
// its callers (the tile viewers, the Config Tool tabs and dialogs that show a camera's video). Members whose types are
// not declared yet are not listed.
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Media;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Platform.Interfaces.Video;
using Lantedor.VideoSurveillance.Common.Definitions;

namespace Lantedor.Sentinel.Common.Interfaces.Video
{
    /// <summary>A player of a camera's live or recorded video, or of a video file.</summary>
    public interface IVideoViewer : IDisposable
    {
        bool DisplayStatistics { get; }
        double BitRate { get; }
        int BufferingPercentage { get; }
        Guid Camera { get; }
        bool CanBlockUnblockCamera { get; }
        DateTime CurrentFrameTime { get; }
        bool EnableStreamUsageWarning { get; }
        int FrameRate { get; }
        IntPtr Hwnd { get; }
        bool IsAudioReceptionEnabled { get; }
        bool IsAudioReceptionSupported { get; }
        bool IsAudioTransmissionEnabled { set; }
        bool IsAudioTransmissionSupported { get; }
        bool IsBlocked { get; }
        bool IsFrameByFrameSupported { get; }
        bool IsLooping { get; }
        bool IsReverse { get; }
        bool IsMotionDetectionEnabled { get; set; }
        bool IsPlayerInitialized { get; }
        bool? IsPlayingLive { get; }
        bool IsSmoothReverseSupported { get; }
        bool IsStarted { get; }
        bool IsWaitingForSequences { get; }
        bool MediaPlayerStatusShown { get; }
        uint MotionH264ChromaWeight { get; set; }
        uint MotionH264IntraWeight { get; set; }
        uint MotionH264LumaWeight { get; set; }
        uint MotionH264VectorWeight { get; set; }
        uint MotionSensitivity { get; set; }
        CameraMotionDetectionMode MotionDetectionMode { get; set; }
        IPEndPoint MulticastIp { get; }
        List<IDateTimeRange> PlaybackSequenceList { get; }
        double PlaySpeed { get; }
        Size RenderingDimension { get; }
        bool RendersOutOfProcess { get; }
        long RtpPacketLost { get; }
        bool SkipHoles { get; }
        EndPoint SourceIp { get; }
        VideoState State { get; }
        string StreamDescription { get; }
        Size StreamDimension { get; }
        Size TransformedDimension { get; }
        bool SupportsDigitalZoom { get; }
        bool SupportsSnapshots { get; }
        bool SynchronizeVideo { get; }
        IDateTimeRange TimelineRange { get; }
        bool VideoViewerStatusShown { get; }
        bool IsVideoFile { get; }
        Size ViewSize { get; }
        int VideoSynchronizedCount { get; }
        bool IsVideoEncrypted { get; }
        bool IsVideoEncryptedOnUnit { get; }
        event EventHandler BlockCameraUpdated;
        event EventHandler AvailableOverlayStreamChange;
        event EventHandler<EventArgs<EllipseGeometry>> DewarpableZoneChanged;
        event EventHandler<EventArgs<PathGeometry>> DewarpedZoneChanged;
        event EventHandler<DigitalPtzCoordinatesChangedEventArgs> DewarpedPositionChanged;
        event EventHandler<EventArgs<DateTime>> CurrentTimeUpdated;
        event EventHandler HwndChanged;
        event EventHandler InitializeVideoCompleted;
        event EventHandler InitializeVideoFileCompleted;
        event EventHandler LensDiscovered;
        event EventHandler LivePlaybackModeToggled;
        event EventHandler LoopingChanged;
        event EventHandler PlaybackBufferReady;
        event EventHandler PlaybackSequenceListRetrieved;
        event EventHandler PlaySpeedChanged;
        event EventHandler PreparedVideosCleared;
        event EventHandler SpecificRangeEndReached;
        event EventHandler StateChanged;
        event EventHandler TimelineRangeChanged;
        event EventHandler VideoDimensionRefreshed;
        event EventHandler VideoStarted;
        event EventHandler VideoStopped;
        void Initialize();
        void Initialize(Lantedor.Workspace.IWorkspace workspace);
        void InitializeVideo(IBOCamera boCamera);
        void InitializeVideo(IBOCamera boCamera, StreamUsage usage, bool initializeAudio, bool enableLiveCaching);
        void InitializeVideoFile(IVideoFile videoFile);
        void InitializeVideoFile(IVideoFile videoFile, string playbackSourceUri);
        void InitializeVideoFile(IVideoFile videoFile, string playbackSourceUri, DateTime beginTime, DateTime endTime);
        void Pause();

        // Named by 054's tiles, dialogs and configuration pages, as VideoViewer declares them:
        void Stop();
        void Resume();
        void Rewind();
        void Seek(DateTime time);
        void SwitchToLive();
        void PlayNextFrame();
        void PlayPreviousFrame();
        void SetTimelineRange(DateTime begin, DateTime end);
        System.Drawing.Image GetSnapshot();
        System.Drawing.Image GetSnapshot(bool writeDateTime, string additionalData);
        System.Drawing.Image GetSnapshot(int width, int height);
        IAsyncResult BeginGetVideoCache(AsyncCallback callback, object state);
        List<IDateTimeRange> EndGetVideoCache(IAsyncResult asyncResult);
        void RegisterAdditionnalRenderingSurface(System.Windows.Controls.Canvas renderingSurface);
        event EventHandler<MotionMapEventArgs> MotionDetected;
        void ShowException(Exception exception);
        void DisplayNoPrivilegeMessage();
        void ShowStatusOverlay();
        void ToggleStatusOverlay();
        void ToggleRedirectionStatusOverlay();
        void ToggleDiagnosticTimeline();
        void TriggerEasterEgg();

        /// <summary>The blocked ranges of the camera's video the user may not see (a new list on each read).</summary>
        List<CameraBlockingRange> BlockCameraRanges { get; }

        /// <summary>The player whose quality the viewer lets be lowered when the machine is overloaded (054's quality calibration).</summary>
        IQualityDegradable DegradablePlayer { get; }
    }
}
