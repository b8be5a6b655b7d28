// Written from its callers in 054 (the tile's video controls and the export range popup): the playback timeline
// with its range, cursor, current time and selection, and the events its users follow. Its drawing and event
// queries are the platform's timeline control, which the checkout does not hold: the range and times are kept,
// and seeking moves the current time.
using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Platform.Windows.Controls.Timeline
{
    public class PlaybackTimeline : Control, IDisposable
    {
        public static readonly DependencyProperty BeginTimeProperty = Register(nameof(BeginTime), DateTime.MinValue);
        public static readonly DependencyProperty EndTimeProperty = Register(nameof(EndTime), DateTime.MinValue);
        public static readonly DependencyProperty CurrentTimeProperty = Register(nameof(CurrentTime), DateTime.MinValue);
        public static readonly DependencyProperty CursorTimeProperty = Register(nameof(CursorTime), DateTime.MinValue);
        public static readonly DependencyProperty SelectionStartProperty = Register(nameof(SelectionStart), DateTime.MinValue);
        public static readonly DependencyProperty SelectionEndProperty = Register(nameof(SelectionEnd), DateTime.MinValue);

        /// <summary>Where the timeline scrolls as the video plays.</summary>
        public enum ScrollMode
        {
            Forward,
            Backward,
            Cursor,
            Preview,
        }

        public event EventHandler CurrentTimeChanged;

        public event EventHandler CurrentTimeManuallyChanged;

        public event EventHandler CursorTimeChanged;

        public event EventHandler CursorDragStarted;

        public event EventHandler CursorDragCompleted;

        public event EventHandler SelectionChanging;

        public event EventHandler SelectionChanged;

        public event EventHandler TimeRangeChanged;

        public event EventHandler TimelineMovingStarted;

        public event EventHandler TimelineMovingCompleted;

        public event EventHandler SnapToCursorChanged;

        public event EventHandler<Lantedor.Threading.ExceptionEventArgs> ExceptionOccurred;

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

        public DateTime CursorTime
        {
            get { return (DateTime)GetValue(CursorTimeProperty); }
            set { SetValue(CursorTimeProperty, value); }
        }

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

        /// <summary>The contents whose events the timeline shows.</summary>
        public ITileContentGroup ContentGroup { get; set; }

        /// <summary>The entity (camera) whose events the timeline shows.</summary>
        public Guid EntityGuid { get; set; }

        public ScrollMode AutoScrollMode { get; set; }

        public bool IsDragging { get; set; }

        public bool IsLoopEnabled { get; set; }

        /// <summary>True while a seek asked by the user is under way.</summary>
        public bool IsSeeking { get; private set; }

        public bool IsSnapToCursor { get; set; }

        /// <summary>The zone the times are shown in; null for the user's.</summary>
        public TimeZoneInfo TimeZone { get; set; }

        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
        }

        private TimelineDataProvider m_dataProvider;

        /// <summary>The video cache and blocked ranges the timeline shows beside its events.</summary>
        public TimelineDataProvider DataProvider => m_dataProvider ?? (m_dataProvider = new TimelineDataProvider(this));

        /// <summary>Moves the current time to the time given, as the user asked.</summary>
        public void Seek(DateTime time)
        {
            IsSeeking = true;
            try
            {
                CurrentTime = time;
                CurrentTimeManuallyChanged?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                IsSeeking = false;
            }
        }

        /// <summary>Empties the timeline's range and selection.</summary>
        public void Reset()
        {
            BeginTime = EndTime = CurrentTime = CursorTime = DateTime.MinValue;
            SelectionStart = SelectionEnd = DateTime.MinValue;
            TimeRangeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Queries the events of the range shown (the platform's event query; nothing here).</summary>
        public void LaunchQuery()
        {
        }

        /// <summary>The camera whose recorded sequences the timeline shows; Guid.Empty for a video file's.</summary>
        public Guid SequencesCamera { get; private set; }

        /// <summary>The recorded sequences the timeline shows.</summary>
        public IList<IDateTimeRange> Sequences { get; private set; } = new List<IDateTimeRange>();

        /// <summary>The events added to the timeline besides its providers' (a video file's new bookmarks).</summary>
        public IList<ITimelineEvent> InsertedEvents { get; } = new List<ITimelineEvent>();

        /// <summary>Shows the recorded sequences a video content received for the camera and range.</summary>
        public void AcceptSequences(Guid camera, DateTime start, DateTime end, IList<IDateTimeRange> sequences)
        {
            SequencesCamera = camera;
            Sequences = sequences ?? new List<IDateTimeRange>();
        }

        /// <summary>Shows an event of a video file (a bookmark just added), which no provider reports yet.</summary>
        public void InsertVideoFileEvent(ITimelineEvent timelineEvent)
        {
            if (timelineEvent != null)
                InsertedEvents.Add(timelineEvent);
        }

        /// <summary>Tells the selection's users it changed.</summary>
        public void UpdateSelection()
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Moves to the next event of the range (the platform's event query; none here).</summary>
        public void GetNextEvent()
        {
        }

        /// <summary>Moves to the previous event of the range (the platform's event query; none here).</summary>
        public void GetPreviousEvent()
        {
        }

        public virtual void Dispose()
        {
        }

        private static DependencyProperty Register(string name, DateTime value)
        {
            return DependencyProperty.Register(name, typeof(DateTime), typeof(PlaybackTimeline),
                new FrameworkPropertyMetadata(value, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTimeChanged));
        }

        private static void OnTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var timeline = (PlaybackTimeline)d;
            if (e.Property == CurrentTimeProperty)
                timeline.CurrentTimeChanged?.Invoke(timeline, EventArgs.Empty);
            else if (e.Property == CursorTimeProperty)
                timeline.CursorTimeChanged?.Invoke(timeline, EventArgs.Empty);
            else if (e.Property == BeginTimeProperty || e.Property == EndTimeProperty)
                timeline.TimeRangeChanged?.Invoke(timeline, EventArgs.Empty);
            else
            {
                timeline.SelectionChanging?.Invoke(timeline, EventArgs.Empty);
                timeline.SelectionChanged?.Invoke(timeline, EventArgs.Empty);
            }
        }
    }
}
