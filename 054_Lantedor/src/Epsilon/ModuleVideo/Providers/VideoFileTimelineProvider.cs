/*
 * Supplies timeline entries for a video file: sequence ranges, plus motion and bookmark events
 * read from the file. SetCurrentFile or LaunchQuery selects the file and collection.
 * AcceptSequences then clears earlier results, publishes one SequenceEvent per range, reads the
 * file through a MediaReader over a G64FileFilter and publishes the file events that fall inside
 * the range. The nested builder sorts bookmarks, collects motion samples and turns both into
 * ITimelineEvent objects, matching motion against the current sequences. m_fileRead caches that
 * read until the file or collection changes, Reset runs or RefreshEvents forces a new read, while
 * LaunchQuery answers only from the base class's Events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Platform.Interfaces.Video;
using Lantedor.Platform.Windows.Controls.Timeline;
using Lantedor.Platform.Windows.Controls.Timeline.Events;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Epsilon.Common.Interfaces.Video;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;
using Lantedor.Media;
using Lantedor.Media.Readers;
using Lantedor.Video.IO;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Windows.Controls.Motions;

namespace Lantedor.Epsilon.ModuleVideo.Providers
{
    /// <summary>
    /// Timeline events provider for video files
    /// </summary>
    public sealed class VideoFileTimelineProvider : TimelineProviderBase, IAcceptSequences
    {
        /// <summary>
        /// True once the current file's events are in m_listEventsFromFile. It is cleared by
        /// SetCurrentFile for a new file, by LaunchQuery for a new file or collection, and by
        /// Reset; ReadEventsFromFile sets it.
        /// </summary>
        private bool m_fileRead;

        //the video file
        private IVideoFile File { get; set; }

        //the collection that is used for this file
        private Guid Collection { get; set; }

        /// <summary>
        /// Gets the video news source time zone.
        /// </summary>
        /// <value>The time zone.</value>
        public TimeZoneInfo TimeZone
        {
            // Falls back to the local zone while no file is set; otherwise asks the file for the
            // zone of the current collection.
            get
            {
                TimeZoneInfo timeZone = TimeZoneInfo.Local;

                if (File != null)
                    timeZone = File.GetTimeZone(Collection);

                return timeZone;
            }
        }

        /// <summary>
        /// One builder is reused across reads and reset at the start of each read.
        /// </summary>
        private readonly TimelineEventBuilder m_eventBuilder = new TimelineEventBuilder();

        /// <summary>
        /// File events inside the current range, kept so listeners can be told to clear them on the
        /// next AcceptSequences or Reset.
        /// </summary>
        private readonly List<ITimelineEvent> m_listCurrentEvents = new List<ITimelineEvent>();
        /// <summary>
        /// Sequence events made from the ranges last passed to AcceptSequences; the builder also
        /// uses them to place motion events.
        /// </summary>
        private readonly List<ITimelineEvent> m_listSequences = new List<ITimelineEvent>();

        /// <summary>
        /// Replaced as a whole on each read, which is why it is not readonly.
        /// </summary>
        private List<ITimelineEvent> m_listEventsFromFile = new List<ITimelineEvent>();

        /// <summary>
        /// Constructor
        /// </summary>
        public VideoFileTimelineProvider()
        {
        }

        /// <summary>
        /// Set the current file that is used for reading events from it
        /// </summary>
        /// <param name="videoFile">the video file</param>
        /// <param name="playbackSourceUri"></param>
        /// <param name="start">Start time</param>
        /// <param name="end">End time</param>
        public void SetCurrentFile(IVideoFile videoFile, string playbackSourceUri, DateTime start, DateTime end)
        {
            // A different file clears m_fileRead, so events already read from a previous file
            // are not reused.
            if (File != videoFile)
                m_fileRead = false;

            // Collection is reset first and set only when the playback URI carries a collection
            // id. Otherwise it stays Guid.Empty, which later leaves the collection filter off.
            File = videoFile;
            Collection = Guid.Empty;

            var collectionId = MediaFileHelper.GetCollectionId(playbackSourceUri);
            if (collectionId != null)
                Collection = collectionId.Value;

            StartTime = start;
            EndTime = end;
        }

        #region IAcceptSequences Members

        public void AcceptSequences(Guid camera, DateTime start, DateTime end, IList<IDateTimeRange> list)
        {
            // Listeners are told to drop the previous sequences and file events before new ones
            // are published.
            if (m_listSequences.Count > 0)
            {
                OnEventsCleared(m_listSequences);
                m_listSequences.Clear();
            }

            if (m_listCurrentEvents.Count > 0)
            {
                OnEventsCleared(m_listCurrentEvents);
                m_listCurrentEvents.Clear();
            }

            //make sure we are pointing the right camera
            if (camera != Guid.Empty)
                return;

            StartTime = start;
            EndTime = end;

            if (list != null)
            {
                foreach (var range in list)
                {
                    // Each range becomes one SequenceEvent under this provider's Identifier.
                    var e = new SequenceEvent(Identifier, camera, range.StartTime, range.EndTime);
                    m_listSequences.Add(e);
                }

                // Sequences are published before the file is read, and the builder receives them
                // if this call performs the read.
                OnQueryResult(m_listSequences);

                // Reads only when m_fileRead is false; otherwise the events from the earlier read
                // are reused.
                ReadEventsFromFile();
                foreach (var timelineEvent in m_listEventsFromFile)
                {
                    // Bounds are inclusive: with a 10:00 to 11:00 range, an event at exactly 11:00
                    // is kept.
                    if (StartTime <= timelineEvent.EventTime && EndTime >= timelineEvent.EventTime)
                    {
                        m_listCurrentEvents.Add(timelineEvent);
                        // Only bookmarks are also stored in the base Events, which is what
                        // LaunchQuery later filters.
                        if (timelineEvent is BookmarkEvent)
                            AddEvent(timelineEvent);
                    }
                }

                OnQueryResult(m_listCurrentEvents);
            }

            // Completion is signalled even when list is null and nothing was published.
            OnQueryCompleted();

            AddCoveredTime();
        }

        public void ForceRefreshSequences(Guid camera, DateTime start, DateTime end, IList<Guid> archiveSources)
        {
        }
        #endregion

        /// <summary>
        /// Content type is <see cref="IVideoFileContent"/>
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public override bool IsQuerySupported(ITimelineEventsQuery query)
        {
            // Supported only when the query's current content is video file content whose file has
            // a non-empty path.
            IVideoFile videoFile;
            Guid collection;
            ExtractVideoFile(query.Content, out videoFile, out collection);

            return (videoFile != null && !String.IsNullOrEmpty(videoFile.FilePath));
        }


        /// <summary>
        /// Launches an asynchronous query for events given a type and a range of 
        /// system level information. The resulting query will answer with a 
        /// bunch of OnQueryResult notifications until it is completed.
        /// </summary>
        /// <param name="query">Query object for identifying the query to be run</param>
        public override void LaunchQuery(ITimelineEventsQuery query)
        {
            IVideoFile videoFile;
            Guid collection;
            ExtractVideoFile(query.Content, out videoFile, out collection);

            // Relies on IsQuerySupported having found a video file; a path that is missing on disk
            // throws ArgumentException.
            if (!System.IO.File.Exists(videoFile.FilePath))
                throw new ArgumentException("File doesn't exist.");

            // A different file or collection invalidates the cached read, so the next
            // AcceptSequences reads the file again.
            if (File != videoFile || Collection != collection)
                m_fileRead = false;

            File = videoFile;
            Collection = collection;

            StartTime = query.Start;
            EndTime = query.End;

            //Use all events, since it is user readable
            IList<ITimelineEvent> events = new List<ITimelineEvent>();

            //use current results
            foreach (var e in Events)
            {
                // Events is keyed by time, and the bounds are inclusive as in AcceptSequences.
                if (StartTime <= e.Key && EndTime >= e.Key)
                    events.Add(e.Value);
            }

            //send result to listener
            OnQueryResult(events);

            // Results and completion are raised synchronously within this call.
            OnQueryCompleted();
        }

        /// <summary>
        /// This function is used to indicate this provider needs a refresh because of new settings or changes made to this provider.
        /// </summary>
        public override bool NeedsRefresh(ITimelineEventsQuery query)
        {
            IVideoFile videoFile;
            Guid collection;
            ExtractVideoFile(query.Content, out videoFile, out collection);

            // A refresh is needed for a different file or collection, or when the query reaches
            // outside the stored range. With a stored 10:00 to 11:00, a 09:30 to 10:30 query
            // returns true and a 10:15 to 10:45 query returns false. An empty file path never
            // needs a refresh.
            if (!String.IsNullOrEmpty(videoFile.FilePath))
            {
                if (videoFile != File || collection != Collection)
                    return true;

                if (query.Start < StartTime)
                    return true;

                if (query.End > EndTime)
                    return true;
            }

            return false;
        }

        public void RefreshEvents()
        {
            // Reads the file again even when it was already read; nothing is published until the
            // next AcceptSequences.
            ReadEventsFromFile(true);
        }

        /// <summary>
        /// Resets the timeline
        /// </summary>
        public override void Reset()
        {
            // Clears the file and collection, tells listeners to drop the published sequences and
            // file events, and invalidates the cache before the base reset.
            File = null;
            Collection = Guid.Empty;
            if (m_listSequences.Count > 0)
            {
                OnEventsCleared(m_listSequences);
                m_listSequences.Clear();
            }

            if (m_listCurrentEvents.Count > 0)
            {
                OnEventsCleared(m_listCurrentEvents);
                m_listCurrentEvents.Clear();
            }

            m_fileRead = false;

            base.Reset();
        }

        protected override void SubscribeProxy()
        {
        }

        protected override void UnsubscribeProxy()
        {
        }

        private void ExtractVideoFile(ITileContentGroup contentGroup, out IVideoFile videoFile, out Guid collection)
        {
            videoFile = null;
            collection = Guid.Empty;

            if (contentGroup != null)
            {
                // An override content, when present, is used in place of the current one; content
                // that is not a video file leaves both outputs empty.
                var currentContent = (contentGroup.CurrentOverride ?? contentGroup.Current) as IVideoFileContent;
                if (currentContent != null)
                {
                    videoFile = currentContent.VideoFile;
                    collection = currentContent.Collection;
                }
            }
        }

        private void ReadEventsFromFile(bool forceRefresh = false)
        {
            // Skips the read when it is cached, unless forceRefresh is set.
            if (m_fileRead && !forceRefresh)
                return;

            //cannot do anything, there's no video file
            if (File == null)
                return;

            // MinValue marks an unknown start or end; it is used when the reader reports none or
            // the file is missing.
            var endTime = DateTime.MinValue;
            var startTime = DateTime.MinValue;

            //create the filter
            var filter = new G64FileFilter(File, null, Guid.Empty, null, Guid.Empty);

            // The collection filter is added only for a known collection.
            if (Collection != Guid.Empty)
                filter = filter.WithCollection(Collection);

            try
            {
                // The reader is disposed when the block ends, after its events and times have been
                // copied out.
                using (var reader = new MediaReader(filter))
                {
                    m_eventBuilder.Reset();
                    if (reader.Events != null)
                    {
                        foreach (var evt in reader.Events)
                            m_eventBuilder.AddEvent(evt);
                    }

                    endTime = reader.EndTime ?? DateTime.MinValue;
                    startTime = reader.StartTime ?? DateTime.MinValue;
                }
            }
            catch (System.IO.FileNotFoundException)
            {
                // A missing file does not stop the read: both times become MinValue, events are
                // still built and the read is marked done.
                endTime = startTime = DateTime.MinValue;
            }

            // Motion events are matched against the current m_listSequences, so the result depends
            // on which sequences were accepted before this read.
            m_listEventsFromFile = m_eventBuilder.BuildPlaybackEvents(Identifier, startTime, endTime, TimeZone, m_listSequences);
            m_fileRead = true;
        }

        /// <summary>
        /// Helper class to create the timeline events
        /// </summary>
        private sealed class TimelineEventBuilder
        {
            /// <summary>
            /// Bookmark events, kept sorted by timestamp with at most one per timestamp.
            /// </summary>
            private readonly List<IG64Event> m_listEvents = new List<IG64Event>();
            /// <summary>
            /// Motion samples as a time and an activity value, in arrival order.
            /// </summary>
            private readonly List<KeyValuePair<DateTime, uint>> m_listMotions = new List<KeyValuePair<DateTime, uint>>();
            /// <summary>
            /// A twenty-second span handed to MotionEventHelper together with the motion samples.
            /// </summary>
            private static readonly TimeSpan DefaultMotionTimeSpan = new TimeSpan(0, 0, 20);

            internal void AddEvent(IG64Event g64Event)
            {
                // Only streaming activity and the two bookmark types are kept; other event types
                // are ignored.
                switch (g64Event.Type)
                {
                    case ArchiverEventType.StreamingActivity:
                        AddMotionEvent(g64Event);
                        break;
                    case ArchiverEventType.UserAddBookmark:
                    case ArchiverEventType.UserBookmark:
                        AddBookmarkEvent(g64Event);
                        break;
                }
            }

            /// <summary>
            ///Build timeline events 
            /// </summary>
            /// <param name="identifier">The identifier to use for all events</param>
            /// <param name="dtStart">Start time of the video file</param>
            /// <param name="dtEnd">End time of the video file</param>
            /// <param name="oTimeZone">The time zone</param>
            /// <param name="sequences">The sequences</param>
            internal List<ITimelineEvent> BuildPlaybackEvents(Guid identifier, DateTime dtStart, DateTime dtEnd, TimeZoneInfo oTimeZone, List<ITimelineEvent> sequences)
            {
                var listEvents = new List<ITimelineEvent>();

                // Motion events come first in the result, followed by bookmarks in time order.
                listEvents.AddRange(BuildMotionEvents(identifier, sequences));
                listEvents.AddRange(BuildBookmarkEvents(identifier, oTimeZone));

                return listEvents;
            }

            internal void Reset()
            {
                m_listMotions.Clear();
                m_listEvents.Clear();
            }

            private void AddBookmarkEvent(IG64Event g64Event)
            {
                // Insertion into a sorted list: count stops at the first later timestamp. With 10,
                // 20 and 30 stored, a 25 goes in at index 2, and a second 20 is dropped.
                int count = 0;
                foreach (var listEvent in m_listEvents)
                {
                    if (listEvent.Timestamp == g64Event.Timestamp)
                        return;

                    if (g64Event.Timestamp < listEvent.Timestamp)
                        break;
                    
                    count++;
                }

                m_listEvents.Insert(count, g64Event);
            }

            private void AddMotionEvent(IG64Event g64Event)
            {
                // The event's value is cast to uint for the motion helper.
                m_listMotions.Add(new KeyValuePair<DateTime, uint>(g64Event.Timestamp, (uint)g64Event.Value));
            }

            private List<ITimelineEvent> BuildBookmarkEvents(Guid identifier, TimeZoneInfo oTimeZone)
            {
                List<ITimelineEvent> listEvents = new List<ITimelineEvent>();
                foreach (IG64Event file in m_listEvents)
                {
                    // Bookmarks from a file carry no camera, so Guid.Empty is used, together with
                    // the file's note and the time zone.
                    listEvents.Add(new VideoFileBookmarkEvent(identifier, Guid.Empty, file.Timestamp, file.Note, oTimeZone));
                }

                return listEvents;
            }

            private List<ITimelineEvent> BuildMotionEvents(Guid identifier, List<ITimelineEvent> events)
            {
                return MotionEventHelper.RetrieveMotionEvents(DefaultMotionTimeSpan, m_listMotions, events);
            }

            /// <summary>
            /// A bookmark event that keeps the file's time zone for its popup.
            /// </summary>
            private sealed class VideoFileBookmarkEvent : BookmarkEvent
            {
                //time zone
                private TimeZoneInfo TimeZone { get; set; }
                /// <summary>
                /// Constructor
                /// </summary>
                /// <param name="source">IVideoFileTimeLine identifier</param>
                /// <param name="camera"></param>
                /// <param name="eventTime">The time of the event</param>
                /// <param name="notes"></param>
                /// <param name="timeZone">The timezone</param>
                public VideoFileBookmarkEvent(Guid source, Guid camera, DateTime eventTime, string notes, TimeZoneInfo timeZone)
                    : base(source, camera, eventTime, notes)
                {
                    TimeZone = timeZone;
                }

                public override System.Windows.UIElement GetPopupContent(IWorkspace workspace)
                {
                    // The popup is built once on the first request and then reused, so workspace
                    // arguments on later calls are not used.
                    if (m_popup == null)
                    {
                        m_popup = new BookmarkPopupCtl();
                        m_popup.Initialize(workspace, EventTime, Notes, Camera, TimeZone);
                    }

                    return m_popup;
                }
            }
        }
    }
}
