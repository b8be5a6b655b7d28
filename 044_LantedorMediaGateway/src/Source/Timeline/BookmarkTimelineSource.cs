/*
 * Turns the bookmarks recorded for one camera into timeline events, and tells listeners when that
 * camera's bookmarks change. FetchAsync first checks the authenticated user's bookmark-report
 * privilege. It then runs a descending, time-bounded report query through the datastore proxy and
 * maps each row of every video-events table to a BookmarkEvent carrying its time and notes.
 * Separately, the constructor subscribes to routables from the same proxy, so each bookmark start
 * or stop event from this camera raises SourceInvalidated; OnDispose removes that subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lantedor;
using Lantedor.Diagnostics.Logging;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.DataSet.Video;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.AsyncResults;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Events;
using Event = Lantedor.Synergis.Routables.Events.Event;
using RoutableType = Lantedor.Synergis.Routables.RoutableType;
using EventType = Lantedor.Synergis.Common.Enumerations.EventType;

namespace Lantedor.Media.Gateway.Source.Timeline
{
    internal class BookmarkTimelineSource : Loggable, ITimelineSource
    {
        /// <summary>
        /// The same proxy serves the privilege check, the report query and the routable
        /// notifications.
        /// </summary>
        private readonly IDatastoreProxy m_proxy;
        private readonly Guid m_authenticatedUser;
        private readonly Guid m_cameraId;
        public event EventHandler SourceInvalidated;

        public BookmarkTimelineSource(IDatastoreProxy proxy, Guid authenticatedUser, Guid cameraId)
        {
            m_proxy = proxy;
            // Subscribing here means invalidations are reported from construction onward, even
            // before the first fetch.
            m_proxy.RoutableReceived += OnProxyRoutableReceived;
            m_authenticatedUser = authenticatedUser;
            m_cameraId = cameraId;
        }

        protected override void OnDispose()
        {
            // Removing the handler before base disposal stops the proxy from calling back into
            // this source once it is disposed.
            m_proxy.RoutableReceived -= OnProxyRoutableReceived;
            base.OnDispose();
        }

        public override string ToString()
        {
            return GetType().Name;
        }

        public async Task<IEnumerable<ITimelineEvent>> FetchAsync(IDateTimeRange scope, CancellationToken token)
        {
            // Check that user has permission to query bookmarks
            if(!m_proxy.SecurityManager.IsPrivilegeGranted(Privilege.VideoBookmarkReport, m_authenticatedUser))
            {
                Logger.Debug?.Trace($"User {m_authenticatedUser} does not have bookmark privilege");
                // A missing privilege yields an empty list rather than an error, so the caller
                // simply sees no bookmarks.
                return new List<ITimelineEvent>();
            }

            // The range is half-open, including the start and excluding the end: for a 10:00–11:00
            // scope, a bookmark at 10:00 is returned but one at 11:00 is not, so adjacent scopes
            // never both report a boundary bookmark.
            var timeRange = new DataRange<DateTime>(scope.StartTime, FieldRangeType.GreaterThanOrEqual, scope.EndTime, FieldRangeType.LessThan);

            var bookmarkEventQuery = new BookmarkEventQuery(false);
            bookmarkEventQuery.AddEntityToQuery(m_cameraId, EntityType.Camera);
            bookmarkEventQuery.SortOrder = SortingOption.SortDescending;
            bookmarkEventQuery.TimeRange = timeRange;

            Logger.Debug?.Trace($"Querying bookmarks for range {scope.ToString(true)}");

            ReportQueryAsyncResult queryResult = null;
            try
            {
                // The query times out after ten seconds; a cancellation exception is swallowed,
                // leaving queryResult null.
                queryResult = await m_proxy.ReportManager.QueryAsync(bookmarkEventQuery, TimeSpan.FromMilliseconds(10000), token);
            }
            catch (OperationCanceledException)
            {
            }

            var bookmarkEvents = new List<ITimelineEvent>();

            // Both a cancelled token and a missing result end in an empty list.
            if(token.IsCancellationRequested || queryResult == null)
            {
                return bookmarkEvents;
            }

            foreach (ReportQueryResultReceivedEventArgs queryRusult in queryResult.Results)
            {
                // Only the first table of each result is read, and a table of any other type is
                // skipped.
                var videoEventsDataTable = queryRusult.Result.Tables[0] as VideoEventDataSet.VideoEventsDataTable;
                if (videoEventsDataTable == null)
                {
                    continue;
                }

                var newEvents = videoEventsDataTable.Rows
                    .Cast<VideoEventDataSet.VideoEventsRow>()
                    .Select(row => new BookmarkEvent(row.EventTime, row.Notes));

                bookmarkEvents.AddRange(newEvents);
            }

            // The count goes in the message, and the full list goes in the detailed message.
            Logger.Info?.Trace(new TraceEntry($"Received {bookmarkEvents.Count} boomarks under range {scope.ToString(true)}...")
                .SetDetailedMessage(bookmarkEvents.StringJoin(Environment.NewLine)));

            return bookmarkEvents;
        }

        private void OnProxyRoutableReceived(object sender, RoutableReceivedEventArgs e)
        {
            // Three filters apply in turn: the routable must be an event, it must come from this
            // camera, and it must be a bookmark start or stop.
            if(e.Routable.RoutableType != RoutableType.Event)
            {
                return;
            }

            var ev = (Event) e.Routable;
            if(ev.SourceEntity != m_cameraId)
            {
                return;
            }

            if(ev.Type != EventType.BookmarkStarted && ev.Type != EventType.BookmarkStopped)
            {
                return; 
            }

            // No data is passed on, so listeners learn what changed by calling FetchAsync again.
            SourceInvalidated.Raise(this, EventArgs.Empty);
        }
    }
}
