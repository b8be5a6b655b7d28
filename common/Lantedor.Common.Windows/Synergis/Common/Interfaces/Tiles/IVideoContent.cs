// Written from its callers in 048 (Tile, TileLayout) and the contents of 039 and 054; the members 054's tile viewers,
// widgets and commands call on it, as VideoContent declares them.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.VideoSurveillance.Windows.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Epsilon.ModuleVideo;
using Lantedor.Media.Video.Decoding;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>A content that shows a camera's video.</summary>
    public interface IVideoContent : ITileContent, IPlaybackContent
    {
        /// <summary>Gets the size of the video's frames (empty until known).</summary>
        Size RenderingDimension { get; set; }

        /// <summary>Gets or sets whether the video plays in step with the page's other videos.</summary>
        bool SynchronizeVideo { get; set; }

        bool IsPartOfALiveSequence { get; }

        bool IsPartOfASequentialPlayback { get; }

        event EventHandler AuxiliaryRecordingContextMenuRequested;
        IAsyncResult BeginGetVideoCache(AsyncCallback callback, object state);
        event EventHandler BlockCameraUpdated;
        bool CanExportVideo { get; }
        void ControlPTZ(Synergis.Common.Enumerations.VideoPTZCommand command, int arg1, int arg2);
        event EventHandler<Lantedor.EventArgs<EllipseGeometry>> DewarpableZoneChanged;
        event EventHandler<DigitalPtzCoordinatesChangedEventArgs> DewarpedPositionChanged;
        event EventHandler<Lantedor.EventArgs<PathGeometry>> DewarpedZoneChanged;
        event EventHandler DigitalPtzChanged;
        event EventHandler<PTZCommandEventArgs> DigitalPtzCommand;
        event EventHandler DigitalZoomChanged;
        event EventHandler<Lantedor.EventArgs<Rect>> DigitalZoomToRegionCommand;
        Visibility EvaluateDigitalPtzVisibility();
        Visibility EvaluateDigitalZoomVisibility();
        BitmapSource GetSnapshot(bool writeInfo, bool writeAdditionalInfo);
        bool HasVideo(DateTime time);
        bool IsBlocked { get; set; }
        bool IsDigitalPtz { get; set; }
        bool IsDigitalZoomActive { get; set; }
        bool IsListening { get; set; }
        bool IsLooping { get; set; }
        event EventHandler IsLoopingChanged;
        bool IsPlaybackAvailable { get; }
        bool IsPtz { get; set; }
        bool IsTailingActivated { get; set; }
        event EventHandler LensDiscovered;
        void NextEvent();
        void NextFrame();
        void NotifyBlockCameraUpdated();
        void NotifyDewarpableZoneChanged(EllipseGeometry dewarpableZoneRatio);
        void NotifyDewarpedPositionChanged(DigitalPtzCoordinatesChangedEventArgs panTiltZoom);
        void NotifyDewarpedZoneChanged(PathGeometry dewarpedZone);
        void NotifyLensDiscovered();
        void NotifyPlaybackBufferReady();
        void NotifySpecificRangeEndReached();
        void NotifyTimelineRangeChanged();
        event EventHandler OverlayDisplayModeChanged;
        event EventHandler<PTZCommandEventArgs> PTZCommand;
        void Pause();
        event EventHandler PlaybackBufferReady;
        event EventHandler PlaybackSourceChanged;
        double PlaybackSpeed { get; set; }
        event EventHandler PlaybackSpeedChanged;
        void PreviousEvent();
        event EventHandler PtzChanged;
        Guid PtzLockOwner { get; set; }
        event EventHandler PtzLockOwnerChanged;
        void RestoreViewWindow();
        void Resume();
        event EventHandler RunningStateChanged;
        event EventHandler SeekNextEvent;
        event EventHandler SeekPreviousEvent;
        event EventHandler SelectionChanged;
        DateTime SelectionEnd { get; set; }
        DateTime SelectionStart { get; set; }
        void SetLooping(DateTime dtSelectionStart, DateTime dtSelectionEnd);
        void ShowDiagnosticInformation();
        void ShowException(Exception exception);
        event EventHandler SpecificRangeEndReached;
        bool StartRecording();
        VideoState State { get; set; }
        event EventHandler StateChanged;
        void StopRecording();
        void StoreViewWindow();
        Size StreamDimension { get; set; }
        event EventHandler StreamDimensionChanged;
        StreamUsage StreamUsage { get; set; }
        event EventHandler StreamUsageChanged;
        event EventHandler SynchronizeVideoChanged;
        event EventHandler TailingChanged;
        event EventHandler TimelineRangeChanged;
        event EventHandler ToggleDigitalZoomCommand;
        void TriggerZoomChanged();
        event EventHandler VideoFileBookmarkAddedEvent;
        VideoMode VideoMode { get; set; }
        event EventHandler VideoModeChanged;
        DateTime VideoTime { get; set; }
        Rect ViewWindow { get; set; }
        event EventHandler<ViewWindowChangedEventArgs> ViewWindowChanged;
        Guid Camera { get; set; }
        List<IDateTimeRange> EndGetVideoCache(IAsyncResult asyncResult);
        bool IsPaused { get; set; }
        void RegisterAdditionnalRenderingSurface(Canvas renderingSurface);
        IVideoViewer VideoViewer { get; set; }

        // Named by 054's tile viewers, widgets and commands:
        /// <summary>The recorded sequences of the camera in the content's range; setting it raises PlaybackSequenceListReceived.</summary>
        List<IDateTimeRange> PlaybackSequenceList { get; set; }
        event EventHandler<PlaybackSequenceListEventArgs> PlaybackSequenceListReceived;
        /// <summary>True while the video plays backwards.</summary>
        bool IsRewind { get; }
        /// <summary>The range the content plays back and stops at, or null.</summary>
        IDateTimeRange SpecificPlaybackRange { get; set; }
        DigitalPtzCoordinates DigitalPtzCoordinates { get; set; }
        bool IsSmoothReverseSupported { get; }
        bool IsFrameByFrameSupported { get; }
        /// <summary>False where the content's video is shown elsewhere (an analog monitor's sequence).</summary>
        bool CanDisplayVideo { get; set; }
        /// <summary>True when the content can listen or talk.</summary>
        bool CanUseAudio { get; }
        event EventHandler<ViewWindowRestoredEventArgs> ViewVindowRestored;
        bool IsFixedZoom { get; set; }
        bool IsFixedZoomManipulationAllowed { get; set; }
        RecordingState Recording { get; set; }
        Guid PtzLockOwnerApp { get; set; }
        bool IsPtzLocked { get; set; }
        Size TransformedDimension { get; set; }
        event EventHandler ShowVideoInformationChanged;
        bool CanShowStreamStatistics { get; set; }
        bool CanAccessAdvancedArchiving { get; set; }
        object SequenceData { get; set; }
        bool IsThumbnailActivated { get; set; }
        bool IsRunning { get; set; }
        bool HasStoredViewWindow { get; }
        Guid AttachedIncident { get; set; }
        string PlaybackSourceUri { get; set; }
        Guid EntityGuid { get; }
        Lantedor.Codec.Dewarping.LensProperties.ViewingMode ViewingMode { get; set; }
        /// <summary>A field of the content (what it was built from and keeps), or the type's default.</summary>
        T GetValueOrDefault<T>(string name);
        /// <summary>The content's field of this name, or null.</summary>
        object this[string name] { get; }
        bool CanAddBookmark { get; set; }
        Lantedor.VideoSurveillance.Common.ILens VideoLens { get; set; }

        /// <summary>Where the content's recorded video is played back from, or null for the camera's default.</summary>
        Lantedor.Synergis.Common.Interfaces.Export.IArchiveSource PlaybackSource { get; set; }
        /// <summary>True when the content's camera is a plug-in's camera.</summary>
        bool IsPluginCamera { get; }
        Lantedor.Media.Core.OverlayDisplayMode OverlayDisplayMode { get; set; }
        /// <summary>The blocked ranges of the camera the user may not see (none while no viewer shows the content).</summary>
        List<Lantedor.Sentinel.Common.Interfaces.Video.CameraBlockingRange> BlockCameraRanges { get; }
        /// <summary>Takes the time of the frame shown, and the generation of the stream it came from.</summary>
        void SetVideoTime(DateTime frameTime, Lantedor.VideoSurveillance.Common.Definitions.Generation generation);
        /// <summary>True when recording can be started and stopped by hand on the content's camera.</summary>
        bool CanRecordManually { get; }
        /// <summary>A snapshot of the video at the size given (the thumbnail size when null).</summary>
        BitmapSource GetSnapshot(Size? size);
        /// <summary>Takes the workspace and initializes the content.</summary>
        void Initialize(Lantedor.Workspace.IWorkspace workspace);
        /// <summary>The sequential playback the content is a clip of, or null.</summary>
        ITileContent SequentialPlaybackContent { get; set; }
    }
}
