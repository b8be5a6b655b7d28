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

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>A content that shows a camera's video.</summary>
    public interface IVideoContent : ITileContent
    {
        /// <summary>Gets the size of the video's frames (empty until known).</summary>
        Size RenderingDimension { get; }

        /// <summary>Gets or sets whether the video plays in step with the page's other videos.</summary>
        bool SynchronizeVideo { get; set; }

        bool IsPartOfALiveSequence { get; }

        bool IsPartOfASequentialPlayback { get; }

        event EventHandler AuxiliaryRecordingContextMenuRequested;
        IAsyncResult BeginGetVideoCache(AsyncCallback callback, object state);
        DateTime BeginTime { get; set; }
        event EventHandler BlockCameraUpdated;
        bool CanExportVideo { get; }
        void ControlPTZ(Synergis.Common.Enumerations.VideoPTZCommand command, int arg1, int arg2);
        DateTime CurrentTime { get; set; }
        event EventHandler CurrentTimeChanged;
        event EventHandler<Lantedor.EventArgs<EllipseGeometry>> DewarpableZoneChanged;
        event EventHandler<DigitalPtzCoordinatesChangedEventArgs> DewarpedPositionChanged;
        event EventHandler<Lantedor.EventArgs<PathGeometry>> DewarpedZoneChanged;
        event EventHandler DigitalPtzChanged;
        event EventHandler<PTZCommandEventArgs> DigitalPtzCommand;
        event EventHandler DigitalZoomChanged;
        event EventHandler<Lantedor.EventArgs<Rect>> DigitalZoomToRegionCommand;
        DateTime EndTime { get; set; }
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
        void Seek(DateTime dt);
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
    }
}
