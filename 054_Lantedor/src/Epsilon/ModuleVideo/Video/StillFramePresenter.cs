/*
 * Keeps a still-frame tile cycling through thumbnails of a camera fetched from the datastore
 * report manager. Initialize attaches to the proxy's query events and creates the animation timer,
 * and SetContent then hands over an IStillFrameContent whose OriginalTimes and Durations drive
 * everything. Times still lacking an image are sent as a ThumbnailQuery. Result events are
 * filtered by m_queryId, decoded into BitmapImage objects, matched to the nearest original time
 * and written back into the content's three parallel lists, and any times still missing are
 * scheduled for another request. The animation timer advances m_currentFrameIndex, which feeds
 * CurrentFrame, DisplayedTime and FramesReady, while m_isQuerying and m_lastChangedContent keep a
 * content change from overlapping a running query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Lantedor.Diagnostics.Logging;
using Lantedor.Platform.Interfaces.Video;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.DataSet;
using static Lantedor.Sentinel.Common.DataSet.ThumbnailDataSet;
using Lantedor.Sentinel.Common.DataSet.Video;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Data;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.VideoSurveillance.Windows.Controls.Converters;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;


namespace Lantedor.Epsilon.ModuleVideo.Video
{
    /// <summary>
    /// Data source of a still frame thumbnail.
    /// Responsible for periodically updating the thumbnail images of a still frame tile and the dependency
    /// properties indicating the change.
    /// </summary>
    public class StillFramePresenter : DependencyObject
    {
        #region Public Properties

        /// <summary>
        /// Set by SetCurrentFrameForRender to the image at m_currentFrameIndex, and set to null
        /// whenever a different content object is assigned.
        /// </summary>
        public ImageSource CurrentFrame
        {
            get
            {
                return (ImageSource)GetValue(CurrentFrameProperty);
            }

            set
            {
                SetValue(CurrentFrameProperty, value);
            }
        }


        /// <summary>
        /// Filled from GetRelativeTime, so it is null while no content is set.
        /// </summary>
        public string DisplayedTime
        {
            get
            {
                return (string)GetValue(DisplayedTimeProperty);
            }

            set
            {
                SetValue(DisplayedTimeProperty, value);
            }
        }


        /// <summary>
        /// Becomes true the first time a frame is rendered and drops back to false when a different
        /// content object is assigned.
        /// </summary>
        public bool FramesReady
        {
            get
            {
                return (bool)GetValue(FramesReadyProperty);
            }

            private set
            {
                SetValue(FramesReadyProperty, value);
            }
        }

        #endregion

        #region Public Static DProps

        /// <summary>
        /// Dependency property containing the current frame that matches 
        /// the current <see cref="m_currentFrameIndex"/>.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Bind to this property to display the frames at the right time.
        /// </para>
        /// </remarks>
        public static readonly DependencyProperty CurrentFrameProperty = DependencyProperty.Register(
            nameof(CurrentFrame),
            typeof(ImageSource),
            typeof(StillFramePresenter),
            new PropertyMetadata());

        /// <summary>
        /// Dependency property containing the timestamp as a string.
        /// </summary>
        public static readonly DependencyProperty DisplayedTimeProperty = DependencyProperty.Register(
            nameof(DisplayedTime),
            typeof(string),
            typeof(StillFramePresenter));

        /// <summary>
        /// Dependency property containing true if all the frames are ready to be played.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Used to disable the controls while the frames are not ready.
        /// </para>
        /// </remarks>
        public static readonly DependencyProperty FramesReadyProperty = DependencyProperty.Register(
            nameof(FramesReady),
            typeof(bool),
            typeof(StillFramePresenter),
            new PropertyMetadata(false));

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Detaches from the report manager and stops both timers; the content and the cached
        /// images are left as they are.
        /// </summary>
        public void Dispose()
        {
            UnsubscribeProxy();
            Animate(false);
            m_requestTimer?.Stop();
        }

        /// <summary>
        /// The timer stops itself because SetCurrentFrameForRender re-arms it with the duration of
        /// the next frame, so each frame can stay up for its own interval.
        /// </summary>
        private void OnFrameAnimationEvent()
        {
            m_frameAnimationTimer.Stop();
            IncrementCurrentFrameIndex();
            SetCurrentFrameForRender();
        }

        /// <summary>
        /// The report manager is shared, so events for other message ids are ignored; clearing
        /// m_isQuerying lets RequestFrames issue a new query again.
        /// </summary>
        private void OnProxyReportManagerQueryCompleted(object sender,
            ReportQueryCompletedEventArgs e)
        {
            if (e.MessageId != m_queryId)
            {
                return;
            }

            m_isQuerying = false;

            if (!e.Successful)
            {
                // Query failed.
                if (e.Error == ReportError.Timeout)
                {
                    // Delay for 15 seconds before trying again.
                    m_logger.TraceDebug("RequestFrames query completed with timeout. Request again in 15 seconds");
                    // A timeout retries the same m_requestedTimes after 15 seconds.
                    SendRequestAfter(TimeSpan.FromSeconds(15));
                    return;
                }

                // Try again in a minute if the error is something else than NoMatch.
                // This can happen when the camera doesn't currently have a video stream to retrieve the frame.
                if (e.Error != ReportError.NoMatch)
                {
                    m_logger.TraceDebug($"RequestFrames query completed with error: {e.Error}. Request again in a minute");
                    // Any error other than NoMatch retries after one minute.
                    SendRequestAfter(TimeSpan.FromMinutes(1));
                    return;
                }

                // Check if we have all the results or if we are at the end of history
                if (e.Error == ReportError.NoMatch || e.SubResults.Count == 0)
                {
                    if (m_logger.IsDebugEnabled)
                    {
                        if (e.Error == ReportError.NoMatch)
                        {
                            m_logger.TraceDebug("RequestFrames query completed with partial results. Request again now");
                        }
                        else
                        {
                            m_logger.TraceDebug("RequestFrames query completed with no results. Request again now");
                        }
                    }

                    // A zero delay makes the request timer fire on the next dispatcher tick with
                    // the same requested times.
                    SendRequestAfter(TimeSpan.Zero);
                }
            }
            else
            {
                // Nothing is scheduled here; follow-up requests come from CheckMissingFrames in
                // the result handler.
                m_logger.TraceDebug("RequestFrames query completed with success.");
            }
        }

        /// <summary>
        /// If content changed while this query was running, the parked content is applied and this
        /// result is dropped, because its frames belong to the previous content.
        /// </summary>
        private void OnProxyReportManagerQueryResultReceived(object sender,
            ReportQueryResultReceivedEventArgs e)
        {
            if (e.MessageId != m_queryId)
            {
                return;
            }

            if (m_lastChangedContent != null)
            {
                SetContentInternal(m_lastChangedContent);
                m_lastChangedContent = null;
                return;
            }

            // Only a Completed progress state carries a usable data set; other states are only
            // logged.
            if (e.ProgressState == ReportQueryResultProgressState.Completed)
            {
                m_logger.TraceDebug("Request frames query return results");
                OnThumbnailQueryCompleted(e.Result);
            }
            else
            {
                m_logger.TraceDebug($"Request frames query return result with error: {e.ProgressState}");
            }
        }

        /// <summary>
        /// A pending retry is cancelled because results arrived; new frames are merged into the
        /// cache, matched to original slots, and the content lists are rebuilt before
        /// CheckMissingFrames decides on the next request.
        /// </summary>
        private void OnThumbnailQueryCompleted(DataSet ds)
        {
            m_requestTimer?.Stop();

            var table = GetResultTable(ds);
            if (table != null)
            {
                AddNewStillFrames(table, m_timeImageDic);
                var indexTimeDic = GetMatchedTimes(m_timeImageDic.Keys);

                // ToList copies the keys so the dictionary can be modified inside the loop. Times
                // that did not win any original slot are dropped, so the cache keeps at most one
                // image per slot.
                foreach (var k in m_timeImageDic.Keys
                    .Where(x => !indexTimeDic.Values.Contains(x)).ToList())
                {
                    m_timeImageDic.Remove(k);
                }

                UpdateContent(indexTimeDic, m_timeImageDic);

                CheckMissingFrames();
            }
            else
            {
                m_logger.TraceDebug("Request frames query returned result was empty");
            }
        }

        /// <summary>
        /// Run timer to update the preview at certain interval.
        /// </summary>
        public void Animate(bool value)
        {
            // The stored flag also gates RequestFrames, IncrementCurrentFrameIndex and
            // SetCurrentFrameForRender, so setting it false freezes the current frame.
            m_isAnimating = value;
            
            if (value)
            {
                // Start query right away.
                if (m_requestedTimes != null
                    && m_requestedTimes.Count > 0)
                {
                    // If the earliest wanted time is still in the future, the request waits until
                    // one second after it. Example: earliest 10:00:30 and now 10:00:00 gives a 31
                    // second delay.
                    var start = m_requestedTimes.Min();
                    if (start > DateTime.UtcNow)
                    {
                        var timeout = (start - DateTime.UtcNow).Duration();
                        SendRequestAfter(timeout.Add(TimeSpan.FromSeconds(1)));
                    }
                    else
                    {
                        // Earliest time already reached, so the query goes out at once, unless one
                        // is already running.
                        RequestFrames();
                    }
                }
            }
            else
            {
                m_frameAnimationTimer?.Stop();
                m_requestTimer?.Stop();
            }
        }

        /// <summary>
        /// Subscribe events and keep reference of proxy and metadata.  
        /// </summary>
        public void Initialize(IDatastoreProxy proxy, ITimeZoneService timeZoneService)
        {
            // Must run before SetContent, because rendering uses m_frameAnimationTimer and
            // requesting uses m_proxy.
            m_proxy = proxy;
            SubscribeProxy();

            m_timeZoneService = timeZoneService;
            // A DispatcherTimer ticks on the dispatcher thread that created it, so frame updates
            // stay on the thread that owns these dependency properties.
            m_frameAnimationTimer = new DispatcherTimer();
            m_frameAnimationTimer.Tick += (x, y) => OnFrameAnimationEvent();
        }

        /// <summary>
        /// Set the tile data.
        /// </summary>
        public void SetContent(IStillFrameContent content)
        {
            // Any content parked earlier is discarded in favour of the newest call.
            m_lastChangedContent = null;

            if (m_logger.IsDebugEnabled && content != null)
            {
                m_logger.TraceDebug("New content: {0}", content.Name);
            }

            // Passing the same instance again skips the reset and only reruns SetContentInternal.
            if (m_content != content)
            {
                CurrentFrame = null;
                if (m_content != null)
                {
                    // Clean up
                    m_content.ImageTimes.Clear();
                    // The old content's lists are emptied, so no images remain held by content
                    // this presenter no longer shows.
                    m_content.Images.Clear();
                    m_content.ImageIndices.Clear();
                }

                FramesReady = false;
                m_currentFrameIndex = -1;
                // While a query runs, the new content is parked and applied by the next result
                // event for m_queryId.
                if (m_isQuerying)
                {
                    m_lastChangedContent = content;
                    return;
                }
            }

            SetContentInternal(content);
        }

        #endregion

        #region Private

        /// <summary>
        /// Cache of decoded thumbnails keyed by frame timestamp, kept across queries and pruned to
        /// the times that matched a slot.
        /// </summary>
        private readonly Dictionary<DateTime, BitmapImage> m_timeImageDic =
            new Dictionary<DateTime, BitmapImage>();
        private DispatcherTimer m_frameAnimationTimer;
        private readonly ILogger m_logger;
        /// <summary>
        /// Position in m_content.Images; -1 means no frame has been chosen yet.
        /// </summary>
        private int m_currentFrameIndex = -1;
        private IDatastoreProxy m_proxy;
        private ITimeZoneService m_timeZoneService;
        private IStillFrameContent m_content;
        private DateTime m_currentFrameTime;
        private bool m_isAnimating;
        /// <summary>
        /// Set by RequestFrames and cleared when the matching QueryCompleted event arrives.
        /// </summary>
        private bool m_isQuerying;
        private IStillFrameContent m_lastChangedContent;
        /// <summary>
        /// Id returned by BeginReportQuery, used to pick this presenter's events out of the shared
        /// report manager.
        /// </summary>
        private int m_queryId;
        /// <summary>
        /// Counts CheckMissingFrames calls since the last render, capped at 10;
        /// SetCurrentFrameForRender resets it.
        /// </summary>
        private int m_queryRetries;
        /// <summary>
        /// Times to ask for in the next query; CheckMissingFrames replaces it with the
        /// still-missing times.
        /// </summary>
        private List<DateTime> m_requestedTimes;
        private DispatcherTimer m_requestTimer;
        private VideoFileDateTimeToStringConverter m_timeToStringConverter;

        public StillFramePresenter()
        {
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
        }

        /// <summary>
        /// Add thumbnail query results to dictionary.
        /// </summary>
        private void AddNewStillFrames(ThumbnailsDataTable table,
            Dictionary<DateTime, BitmapImage> timeImageDic)
        {
            // Rows without thumbnail bytes are skipped, and a repeated timestamp overwrites the
            // image cached earlier.
            foreach (var row in table.Rows.OfType<ThumbnailsRow>().Where(x => x != null && !x.IsThumbnailNull()))
            {
                var frame = CreateImage(row.Thumbnail);
                if (frame != null)
                {
                    timeImageDic[row.Timestamp] = frame;
                }
            }
        }

        /// <summary>
        /// Construct query for thumbnails with times and camera information.
        /// </summary>
        private ThumbnailQuery BuildQuery(
            IBOCamera camera,
            IEnumerable<DateTime> requestedTimes)
        {
            var query = new ThumbnailQuery(false);

            // Every requested time becomes one timestamp entry for the same camera.
            foreach (var requestedTime in requestedTimes)
            {
                query.AddTimestamp(camera.EntityGuid, requestedTime);
            }

            return query;
        }

        /// <summary>
        /// Check the content to see if any frames are missing
        /// and wait for results.
        /// </summary>
        private void CheckMissingFrames()
        {
            // check if there any missing frames
            var missings = m_content.OriginalTimes
                .Where((t, i) => !m_content.ImageIndices.Contains(i)).ToList();

            // Missing times are the original times whose index is absent from ImageIndices.
            // Example: five original times with ImageIndices {0, 2, 4} leaves the times at
            // positions 1 and 3.
            if (m_queryRetries < 10)
            {
                m_queryRetries++;
            }

            if (missings.Count > 0)
            {
                m_logger.TraceDebug($"Missing {missings.Count} frames. Number of retries = {m_queryRetries}");

                var now = DateTime.UtcNow;
                // After 10 checks without a render, retries go out every 3 seconds; otherwise the
                // request waits for the earliest missing time, or goes out at once if that time
                // has passed.
                var next = m_queryRetries >= 10
                    ? now.AddSeconds(3)
                    : missings.OrderBy(x => x).First();
                var nextRequestDelay = next >= now
                    ? (next - now).Duration()
                    : TimeSpan.FromSeconds(0);
                m_requestedTimes = missings;
                SendRequestAfter(nextRequestDelay);
            }
            else
            {
                m_logger.TraceDebug("No missing frames");
            }
        }

        /// <summary>
        /// Create <see cref="BitmapImage"/> from thumbnail bytes.
        /// </summary>
        private BitmapImage CreateImage(byte[] data)
        {
            // Returns null for null or empty data and for bytes that fail to decode, so
            // AddNewStillFrames skips that row.
            BitmapImage result = null;
            if (data != null && data.Length > 0)
            {
                var stream = new MemoryStream(data);
                try
                {
                    result = new BitmapImage();
                    result.BeginInit();
                    result.StreamSource = stream;
                    result.EndInit();
                }
                catch
                {
                    result = null;
                }
            }

            return result;
        }

        /// <summary>
        /// Find the matched frames time.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The matched frames could be less than the original frames.
        /// Because the still frame query only search for frames available,
        /// equal or before the requested time.
        /// </para>
        /// <para>
        /// For other cases, like requested time is 2PM and the next frame is at
        /// 1pm and 3pm. The request could return 1pm only or both 1pm and 3pm.
        /// So it should find the time has smaller time difference and update the
        /// matched frames time for the time.
        /// </para>
        /// <para>
        /// This method would construct a dictionary to record the original frames
        /// with and empty list and match the available frame times. It would
        /// update the map once the frame with less time different with the
        /// original frames is found.
        /// </para>
        /// </remarks>
        private Dictionary<int, DateTime> GetMatchedTimes(IEnumerable<DateTime> frameTimes)
        {
            // Example: originals [10:00, 10:05] and frames 10:01, 10:04, 10:06 give slot 0 = 10:01
            // and slot 1 = 10:04; 10:06 is also one minute from 10:05, and a tie keeps the earlier
            // pick. Aggregate needs OriginalTimes to be non-empty, which SetContentInternal
            // checks.
            var frames = new Dictionary<int, DateTime>();

            foreach (var frameTime in frameTimes)
            {
                if (frames.Values.Contains(frameTime))
                {
                    continue;
                }

                var nearestTime = m_content.OriginalTimes.Aggregate((x, y) =>
                    (y - frameTime).Duration() < (x - frameTime).Duration() ? y : x);

                var index = m_content.OriginalTimes.IndexOf(nearestTime);
                if (frames.ContainsKey(index))
                {
                    if ((nearestTime - frameTime).Duration() <
                        (nearestTime - frames[index]).Duration())
                    {
                        frames[index] = frameTime;
                    }
                }
                else
                {
                    frames[index] = frameTime;
                }
            }

            // Ordering by slot index makes UpdateContent fill the lists in original order, with
            // ImageIndices ascending.
            return frames.OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// A frame before the alarm and a frame at or after it use two different localized formats;
        /// both receive the converted time text and the absolute seconds from the alarm. Example: a
        /// frame 3 seconds before the alarm gives 3.
        /// </summary>
        private string GetRelativeTime(DateTime currentFrameTime)
        {
            if (m_content == null)
            {
                return null;
            }

            if (currentFrameTime < m_content.AlarmTime)
            {
                var beforeAlarmFormat = TLanguage.GetString(10044);
                return string.Format(beforeAlarmFormat,
                    m_timeToStringConverter.Convert(currentFrameTime, typeof(string), "Time", null),
                    (currentFrameTime - m_content.AlarmTime).Duration().TotalSeconds);
            }

            var afterAlarmFormat = TLanguage.GetString(10045);
            return string.Format(afterAlarmFormat,
                m_timeToStringConverter.Convert(currentFrameTime, typeof(string), "Time", null),
                (currentFrameTime - m_content.AlarmTime).Duration().TotalSeconds);
        }

        /// <summary>
        /// Copies the Thumbnails table into a new table; any other data set type, or a table with
        /// no rows, returns null.
        /// </summary>
        private ThumbnailsDataTable GetResultTable(DataSet ds)
        {
            var result = new ThumbnailsDataTable();

            if (ds is ThumbnailDataSet)
            {
                result.Merge(((ThumbnailDataSet)ds).Thumbnails);
            }

            if (result.Rows == null || result.Rows.Count == 0)
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Increment current frame index.
        /// </summary>
        private void IncrementCurrentFrameIndex()
        {
            // Wraps to the first image after the last. Example: with 3 images, index 2 becomes 0.
            if (m_content.Images.Count == 0 || !m_isAnimating)
            {
                return;
            }

            m_currentFrameIndex++;

            if (m_currentFrameIndex >= m_content.Images.Count)
            {
                m_currentFrameIndex = 0;
            }
        }

        /// <summary>
        /// Request still frames.
        /// </summary>
        private void RequestFrames()
        {
            // No query is sent without requested times, with an empty entity id, while paused, or
            // while another query is outstanding.
            if (m_requestedTimes == null
                || m_content.EntityGuid == Guid.Empty
                || (!m_isAnimating)
                || m_isQuerying)
            {
                return;
            }

            var camera = m_proxy.EntityManager.GetEntity<IBOCamera>(m_content.EntityGuid);
            if (camera != null)
            {
                var query = BuildQuery(camera, m_requestedTimes);
                // The returned id is kept so the event handlers can match results to this query.
                m_queryId = m_proxy.ReportManager.BeginReportQuery(query, 20000);
                m_logger.TraceDebug($"Request frames for camera: {camera.Name}");
                m_isQuerying = true;
            }
        }

        /// <summary>
        /// One timer is created lazily and reused; restarting it replaces any pending delay, and
        /// the tick stops it so it fires once per call.
        /// </summary>
        private void SendRequestAfter(TimeSpan nextRequestDelay)
        {
            if (m_requestTimer == null)
            {
                m_requestTimer = new DispatcherTimer();
                m_requestTimer.Tick += (x, y) =>
                {
                    m_requestTimer.Stop();
                    RequestFrames();
                };
            }

            m_requestTimer.Interval = nextRequestDelay;
            m_requestTimer.Start();
        }

        /// <summary>
        /// Only content with both Durations and OriginalTimes starts requesting and animating; the
        /// converter is set first because rendering needs it for DisplayedTime. Content that is set
        /// but has empty lists changes nothing else.
        /// </summary>
        private void SetContentInternal(IStillFrameContent content)
        {
            m_content = content;
            if (m_content != null
                && m_content.Durations.Count > 0
                && m_content.OriginalTimes.Count > 0)
            {
                SetConverter();
                CheckMissingFrames();
                // Reloads images the content already holds into the cache so the next result
                // merges with them.
                UpdateTimeImageDictionary();
                Animate(true);
                SetCurrentFrameForRender();
            }
            else if (m_content == null)
            {
                Animate(false);
            }
        }

        /// <summary>
        /// One converter is reused and pointed at the current content's entity each time content is
        /// applied.
        /// </summary>
        private void SetConverter()
        {
            if (m_timeToStringConverter == null)
            {
                m_timeToStringConverter = new VideoFileDateTimeToStringConverter();
            }

            m_timeToStringConverter.TimeZoneService = m_timeZoneService;
            m_timeToStringConverter.EntityGuid = m_content.EntityGuid;
            m_timeToStringConverter.VideoFile = null;
            m_timeToStringConverter.Collection = Guid.Empty;
        }

        /// <summary>
        /// Set current frame for render.
        /// </summary>
        private void SetCurrentFrameForRender()
        {
            // Without images, or while paused, nothing changes, which also leaves the animation
            // timer stopped.
            if (m_content.Images.Count == 0 || !m_isAnimating)
            {
                return;
            }

            // An index reset by a content change (-1) or left past the end after a rebuild falls
            // back to the first image.
            if (m_currentFrameIndex < 0 ||
                m_currentFrameIndex >= m_content.Images.Count)
            {
                m_currentFrameIndex = 0;
            }

            CurrentFrame = m_content.Images[m_currentFrameIndex];
            m_currentFrameTime = m_content.ImageTimes[m_currentFrameIndex];
            DisplayedTime = GetRelativeTime(m_currentFrameTime);
            FramesReady = true;
            if (m_isAnimating)
            {
                // Durations is indexed by original slot, not by image position. Example: image 1
                // holding slot 3 is shown for Durations[3] milliseconds.
                var index = m_content.ImageIndices[m_currentFrameIndex];
                m_frameAnimationTimer.Interval = TimeSpan.FromMilliseconds(m_content.Durations[index]);
                m_frameAnimationTimer.IsEnabled = true;
            }

            // A successful render counts as progress, so the retry counter starts over.
            m_queryRetries = 0;
        }

        private void SubscribeProxy()
        {
            if (m_proxy == null)
            {
                return;
            }

            // Both handlers attach to the report manager of the proxy given to Initialize.
            m_proxy.ReportManager.QueryResultReceived += OnProxyReportManagerQueryResultReceived;
            m_proxy.ReportManager.QueryCompleted += OnProxyReportManagerQueryCompleted;
        }

        private void UnsubscribeProxy()
        {
            if (m_proxy == null)
            {
                return;
            }

            // Removes the same two handlers from the same proxy.
            m_proxy.ReportManager.QueryResultReceived -= OnProxyReportManagerQueryResultReceived;
            m_proxy.ReportManager.QueryCompleted -= OnProxyReportManagerQueryCompleted;
        }

        /// <summary>
        /// The three content lists are rebuilt in step, so position i in each refers to the same
        /// frame; if nothing matched, the existing frames are left untouched.
        /// </summary>
        private void UpdateContent(
            Dictionary<int, DateTime> indexTimeDic,
            Dictionary<DateTime, BitmapImage> timeImageDic)
        {
            if (indexTimeDic.Count == 0 || timeImageDic.Count == 0)
            {
                return;
            }

            // Update content
            m_content.ImageTimes.Clear();
            m_content.Images.Clear();
            m_content.ImageIndices.Clear();

            foreach (var kvp in indexTimeDic)
            {
                m_content.ImageTimes.Add(kvp.Value);
                m_content.Images.Add(timeImageDic[kvp.Value]);
                m_content.ImageIndices.Add(kvp.Key);
            }

            UpdateCurrentFrameIndex();
            SetCurrentFrameForRender();
        }

        /// <summary>
        /// Keeps the same timestamp on screen after a rebuild if it survived, otherwise moves to
        /// the nearest remaining time; DateTime.MinValue means nothing was shown yet, so the index
        /// is left alone.
        /// </summary>
        private void UpdateCurrentFrameIndex()
        {
            var times = m_content.ImageTimes;

            if (times.Contains(m_currentFrameTime))
            {
                m_currentFrameIndex = times.IndexOf(m_currentFrameTime);
            }
            else if (m_currentFrameTime != DateTime.MinValue)
            {
                var clostest = times.Aggregate((x, y) =>
                    (y - m_currentFrameTime).Duration() < (x - m_currentFrameTime).Duration()
                        ? y
                        : x);
                m_currentFrameIndex = times.IndexOf(clostest);
            }
        }

        private void UpdateTimeImageDictionary()
        {
            // The index is reset so the first render after new content starts at the first image.
            m_timeImageDic.Clear();
            m_currentFrameIndex = -1;

            var count = m_content.ImageTimes.Count;
            // If the three lists differ in length, the cache stays empty rather than pairing times
            // with the wrong images.
            if (count != m_content.Images.Count || count != m_content.ImageIndices.Count)
            {
                return;
            }

            for (var i = 0; i < count; i++)
            {
                var time = m_content.ImageTimes[i];
                // Images that are not BitmapImage are not cached.
                var image = m_content.Images[i] as BitmapImage;
                if (image != null)
                {
                    m_timeImageDic[time] = image;
                }
            }
        }
        #endregion

        #endregion
    }
}
