// Written from its callers in 054 (the tile's video controls and the export range popup): the playback timeline
// with its range, cursor, current time and selection, and the events its users follow. Its drawing is the platform's
// timeline control, which the checkout does not hold: the range and times are kept, and seeking moves the current
// time. Its events come from the providers the workspace's timeline provider builders make (054's camera and video
// file providers): it asks them for the events of the range shown and moves its cursor from event to event.
using System;
using System.Collections.Generic;
using System.Linq;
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

        private readonly List<ITimelineProvider> m_providers = new List<ITimelineProvider>();
        private readonly List<ITimelineEvent> m_events = new List<ITimelineEvent>();

        /// <summary>Takes the workspace and, once, a provider from each of its timeline provider builders.</summary>
        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
            if (workspace == null || m_providers.Count > 0)
                return;
            foreach (var builder in workspace.Components[Lantedor.Synergis.Common.Interfaces.Components.Components.TimelineProviderBuilder].OfType<ITimelineProviderBuilder>())
            {
                var provider = builder.CreateProvider();
                provider.QueryResult += OnProviderQueryResult;
                provider.EventsCleared += OnProviderEventsCleared;
                m_providers.Add(provider);
            }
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

        /// <summary>Asks the providers that answer for the contents shown for the events of the range shown.</summary>
        public void LaunchQuery()
        {
            var query = new EventsQuery { Content = ContentGroup, Start = BeginTime, End = EndTime };
            foreach (var provider in m_providers.OfType<TimelineProviderBase>().Where(p => p.IsQuerySupported(query)))
            {
                // The timeline seeks from event to event among what the providers that can seek find.
                provider.IsSeekingEvents = provider.CanSeekEvents;
                provider.LaunchQuery(query);
            }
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

        /// <summary>Moves the cursor to the first event of the range after the current time; stays when there is none.</summary>
        public void GetNextEvent()
        {
            var next = EventTimes().Where(t => t > CurrentTime).DefaultIfEmpty(DateTime.MaxValue).Min();
            if (next != DateTime.MaxValue)
                MoveCursor(next);
        }

        /// <summary>Moves the cursor to the last event of the range before the current time; stays when there is none.</summary>
        public void GetPreviousEvent()
        {
            var previous = EventTimes().Where(t => t < CurrentTime).DefaultIfEmpty(DateTime.MinValue).Max();
            if (previous != DateTime.MinValue)
                MoveCursor(previous);
        }

        /// <summary>The times of the providers' and inserted events in the range shown.</summary>
        private IEnumerable<DateTime> EventTimes()
        {
            return m_events.Concat(InsertedEvents).Select(e => e.EventTime).Where(t => t >= BeginTime && t <= EndTime);
        }

        /// <summary>Moves the cursor as a drag of the user does (the tile seeks its video where the drag ends), and the current time with it.</summary>
        private void MoveCursor(DateTime time)
        {
            CursorDragStarted?.Invoke(this, EventArgs.Empty);
            IsDragging = true;
            CursorTime = time;
            IsDragging = false;
            CurrentTime = time;
            CursorDragCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void OnProviderQueryResult(object sender, TimelineEventsEventArgs e)
        {
            m_events.AddRange(e.Events.Where(ev => !m_events.Contains(ev)).ToList());
        }

        private void OnProviderEventsCleared(object sender, TimelineEventsEventArgs e)
        {
            m_events.RemoveAll(e.Events.Contains);
        }

        public virtual void Dispose()
        {
            foreach (var provider in m_providers)
            {
                provider.QueryResult -= OnProviderQueryResult;
                provider.EventsCleared -= OnProviderEventsCleared;
            }
        }

        /// <summary>The range shown of the contents shown, as the providers are asked for it.</summary>
        private sealed class EventsQuery : ITimelineEventsQuery
        {
            public ITileContentGroup Content { get; set; }

            public DateTime Start { get; set; }

            public DateTime End { get; set; }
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
