// More of the generated piece of VideoContent that the checkout lost (see VideoContent.Properties.cs): the state
// 054's tile viewers, widgets and commands read and set on the content, written from those uses. Values set by
// the viewer (sequences, lock, recording, dimensions) are dependency properties as the others; what follows from
// other state (rewind, audio, the viewer's capabilities, a stored window) is read from it.
using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Epsilon.ModuleVideo;
using Lantedor.Media.Video.Decoding;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Windows.Data;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Synergis.Tiles.Contents
{
    public partial class VideoContent
    {
        public static readonly DependencyProperty PlaybackSequenceListProperty =
            DependencyProperty.Register(nameof(PlaybackSequenceList), typeof(List<IDateTimeRange>), typeof(VideoContent), new PropertyMetadata(null, OnPropertyPlaybackSequenceListChanged));

        public static readonly DependencyProperty CanDisplayVideoProperty =
            DependencyProperty.Register(nameof(CanDisplayVideo), typeof(bool), typeof(VideoContent), new PropertyMetadata(true));

        public static readonly DependencyProperty IsFixedZoomProperty =
            DependencyProperty.Register(nameof(IsFixedZoom), typeof(bool), typeof(VideoContent), new PropertyMetadata(false));

        public static readonly DependencyProperty IsFixedZoomManipulationAllowedProperty =
            DependencyProperty.Register(nameof(IsFixedZoomManipulationAllowed), typeof(bool), typeof(VideoContent), new PropertyMetadata(false));

        public static readonly DependencyProperty RecordingProperty =
            DependencyProperty.Register(nameof(Recording), typeof(RecordingState), typeof(VideoContent), new PropertyMetadata(default(RecordingState)));

        public static readonly DependencyProperty IsPtzLockedProperty =
            DependencyProperty.Register(nameof(IsPtzLocked), typeof(bool), typeof(VideoContent), new PropertyMetadata(false));

        public static readonly DependencyProperty PtzLockOwnerAppProperty =
            DependencyProperty.Register(nameof(PtzLockOwnerApp), typeof(Guid), typeof(VideoContent), new PropertyMetadata(Guid.Empty));

        public static readonly DependencyProperty TransformedDimensionProperty =
            DependencyProperty.Register(nameof(TransformedDimension), typeof(Size), typeof(VideoContent), new PropertyMetadata(Size.Empty));

        public static readonly DependencyProperty CanShowStreamStatisticsProperty =
            DependencyProperty.Register(nameof(CanShowStreamStatistics), typeof(bool), typeof(VideoContent), new PropertyMetadata(false));

        public static readonly DependencyProperty CanAccessAdvancedArchivingProperty =
            DependencyProperty.Register(nameof(CanAccessAdvancedArchiving), typeof(bool), typeof(VideoContent), new PropertyMetadata(false));

        public static readonly DependencyProperty IsThumbnailActivatedProperty =
            DependencyProperty.Register(nameof(IsThumbnailActivated), typeof(bool), typeof(VideoContent), new PropertyMetadata(false));

        public static readonly DependencyProperty IsRunningProperty =
            DependencyProperty.Register(nameof(IsRunning), typeof(bool), typeof(VideoContent), new PropertyMetadata(false));

        /// <summary>The saved digital PTZ position (StoreViewWindow), restored with the view window.</summary>
        private DigitalPtzCoordinates m_savedDigitalPtzCoordinates;

        public event EventHandler<PlaybackSequenceListEventArgs> PlaybackSequenceListReceived;
        public event EventHandler<ViewWindowRestoredEventArgs> ViewVindowRestored;
        public event EventHandler ShowVideoInformationChanged;

        public List<IDateTimeRange> PlaybackSequenceList
        {
            get { return (List<IDateTimeRange>)GetValue(PlaybackSequenceListProperty); }
            set { SetValue(PlaybackSequenceListProperty, value); }
        }

        private static void OnPropertyPlaybackSequenceListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var content = (VideoContent)d;
            content.PlaybackSequenceListReceived?.Invoke(content, new PlaybackSequenceListEventArgs(content.Camera, content.BeginTime, content.EndTime, (List<IDateTimeRange>)e.NewValue));
        }

        public bool IsRewind => PlaybackSpeed < 0;

        public IDateTimeRange SpecificPlaybackRange { get; set; }

        public DigitalPtzCoordinates DigitalPtzCoordinates { get; set; }

        public bool IsSmoothReverseSupported => VideoViewer != null && VideoViewer.IsSmoothReverseSupported;

        public bool IsFrameByFrameSupported => VideoViewer != null && VideoViewer.IsFrameByFrameSupported;

        public bool CanDisplayVideo
        {
            get { return (bool)GetValue(CanDisplayVideoProperty); }
            set { SetValue(CanDisplayVideoProperty, value); }
        }

        public bool CanUseAudio => CanListen || CanTalk;

        public bool IsFixedZoom
        {
            get { return (bool)GetValue(IsFixedZoomProperty); }
            set { SetValue(IsFixedZoomProperty, value); }
        }

        public bool IsFixedZoomManipulationAllowed
        {
            get { return (bool)GetValue(IsFixedZoomManipulationAllowedProperty); }
            set { SetValue(IsFixedZoomManipulationAllowedProperty, value); }
        }

        public RecordingState Recording
        {
            get { return (RecordingState)GetValue(RecordingProperty); }
            set { SetValue(RecordingProperty, value); }
        }

        public bool IsPtzLocked
        {
            get { return (bool)GetValue(IsPtzLockedProperty); }
            set { SetValue(IsPtzLockedProperty, value); }
        }

        public Guid PtzLockOwnerApp
        {
            get { return (Guid)GetValue(PtzLockOwnerAppProperty); }
            set { SetValue(PtzLockOwnerAppProperty, value); }
        }

        public Size TransformedDimension
        {
            get { return (Size)GetValue(TransformedDimensionProperty); }
            set { SetValue(TransformedDimensionProperty, value); }
        }

        public bool CanShowStreamStatistics
        {
            get { return (bool)GetValue(CanShowStreamStatisticsProperty); }
            set { SetValue(CanShowStreamStatisticsProperty, value); }
        }

        public bool CanAccessAdvancedArchiving
        {
            get { return (bool)GetValue(CanAccessAdvancedArchivingProperty); }
            set { SetValue(CanAccessAdvancedArchivingProperty, value); }
        }

        public object SequenceData { get; set; }

        public bool IsThumbnailActivated
        {
            get { return (bool)GetValue(IsThumbnailActivatedProperty); }
            set { SetValue(IsThumbnailActivatedProperty, value); }
        }

        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set { SetValue(IsRunningProperty, value); }
        }

        /// <summary>True when StoreViewWindow kept a view window or a digital PTZ position to restore.</summary>
        public bool HasStoredViewWindow => m_savedViewWindow.HasValue || m_savedDigitalPtzCoordinates != null;

        public Guid AttachedIncident { get; set; }

        public string PlaybackSourceUri { get; set; }

        /// <summary>The content's own fields: what it was built from and what it keeps (selection, archive source).</summary>
        public FieldsCollection Fields { get; } = new FieldsCollection();

        public T GetValueOrDefault<T>(string name)
        {
            return Fields.GetValueOrDefault<T>(name);
        }

        protected void EnsureFieldValue(string name, object value)
        {
            Fields.SetValue(name, value);
        }

        /// <summary>The lens of the camera (a dewarping lens), once the viewer discovered it.</summary>
        public ILens VideoLens { get; set; }

        /// <summary>The view window kept by StoreViewWindow, as ratios of the rendering size (null for none).</summary>
        public Rect? SavedViewWindow => m_savedViewWindow;

        public DigitalPtzCoordinates SavedDigitalPtzCoordinates => m_savedDigitalPtzCoordinates;

        /// <summary>The PTZ auxiliary, pattern, preset and preset tour the widget last chose (-1 for none).</summary>
        public int PtzAuxiliaryId { get; set; } = -1;

        public int PtzPatternId { get; set; } = -1;

        public int PtzPresetId { get; set; } = -1;

        public int PtzPresetTourId { get; set; } = -1;

        public bool IsSlowMotion => PlaybackSpeed.IsSlowMotion();

        public bool IsForward => PlaybackSpeed.IsForward();

        public bool IsFastForward => PlaybackSpeed.IsFastForward();

        public bool IsFastRewind => PlaybackSpeed.IsFastReverse();

        /// <summary>Whether slow motion can be asked for now (smooth reverse, or not playing backwards).</summary>
        public bool IsSlowMotionAllowed { get; set; }

        // Appended for the first commit's VideoContent files (Synergis/Tiles/Contents), which read them.

        /// <summary>The network the workstation streams through (the network options').</summary>
        public Guid ClientNetwork { get; set; }

        /// <summary>True when the content keeps a field of this name (Fields).</summary>
        public bool Contains(string name)
        {
            return Fields.Contains(name);
        }

        /// <summary>The value of the content's field of this name (Fields), or null.</summary>
        public object this[string name]
        {
            get { return Fields.GetValueOrDefault<object>(name); }
        }

        /// <summary>The value of the content's field of this name (Fields), or the default given when it has none.</summary>
        public T GetValueOrDefault<T>(string name, T defaultValue)
        {
            return Fields.GetValueOrDefault(name, defaultValue);
        }
    }
}
