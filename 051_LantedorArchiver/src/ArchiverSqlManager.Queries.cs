// The event and file query handlers OnPlaybackQuery dispatches to (ArchiverEventQuery,
// ArchiverFileQuery), missing from the first commit, in the form of the sequence query beside
// them: the camera's unique sources, then 052's event or video file criteria on them, answered as
// rows of one data set.
namespace Lantedor.Archiver
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Lantedor.Archiver.Database;
    using Lantedor.Archiver.Database.Data;
    using Lantedor.Archiver.Database.Query;
    using Lantedor.Archiver.Entities;
    using Microsoft.Ccr.Core;
    using IteratorHandler = System.Collections.Generic.IEnumerator<Microsoft.Ccr.Core.ITask>;

    /// <summary>The completion of an event query: table Events (Source, Time, Type, Value, Notes).</summary>
    public class EventQueryCompletedEventArgs : ArchiverQueryCompletedEventArgs
    {
        public EventQueryCompletedEventArgs()
        {
            QueryType = ArchiverQueryType.GetEvents;
        }
    }

    /// <summary>The completion of a file query: table Files (Source, StartTime, EndTime, Path, Drive, Size).</summary>
    public class FileQueryCompletedEventArgs : ArchiverQueryCompletedEventArgs
    {
        public FileQueryCompletedEventArgs()
        {
            QueryType = ArchiverQueryType.GetFiles;
        }
    }

    partial class ArchiverSqlManager
    {
        /// <summary>The criteria of an event query: its times, and its types when it lists some.</summary>
        internal static EventSearchCriteria ToCriteria(ArchiverEventQuery query)
        {
            return new EventSearchCriteria(query.StartTime, query.EndTime, query.EventTypes != null && query.EventTypes.Count > 0 ? query.EventTypes.ToArray() : null)
            {
                MaximumResultsCount = query.MaxResults
            };
        }

        /// <summary>The criteria of a file query: the files that start before its end and end after its start.</summary>
        internal static VideoFileSearchCriteria ToCriteria(ArchiverFileQuery query)
        {
            return new VideoFileSearchCriteria(query.EndTime, query.StartTime, DateTime.MaxValue,
                QueryCriteria.SearchComparison.LessOrEqual, QueryCriteria.SearchComparison.GreaterOrEqual)
            {
                MaximumResultsCount = query.MaxResults
            };
        }

        private IteratorHandler ArchiverEventQuery(ArchiverEventQuery query)
        {
            var ds = new DataSet("Events");
            var table = ds.Tables.Add("Events");
            table.Columns.Add("Source", typeof(Guid));
            table.Columns.Add("Time", typeof(DateTime));
            table.Columns.Add("Type", typeof(int));
            table.Columns.Add("Value", typeof(int));
            table.Columns.Add("Notes", typeof(string));
            List<Event> events = null;
            var error = ArchiverQueryError.None;
            var port = new Port<IAsyncResult>();
            IAsyncResult asyncResult = null;
            ArchiverDatabase.BeginGetData<UniqueSource>(new SourceSearchCriteria(query.EntityIdentifier), new List<UniqueSource>(), port.Post, null);
            yield return Arbiter.Receive(false, port, value => asyncResult = value);
            try
            {
                var sources = ArchiverDatabase.EndGetDataThrowingIfNotConnected<UniqueSource>(asyncResult);
                // A camera with no source has recorded nothing (no source list would query them all).
                events = sources.Count == 0 ? new List<Event>() : ArchiverDatabase.EndGetDataThrowingIfNotConnected<Event>(ArchiverDatabase.BeginGetData<Event>(ToCriteria(query), sources, null, null));
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "SqlManager: the event query of {0} failed", query.EntityIdentifier);
                error = ArchiverQueryError.Failed;
            }
            foreach (var e in events ?? new List<Event>())
                table.Rows.Add(e.Source != null ? e.Source.Encoder : Guid.Empty, e.Time, e.Type, e.Value, e.Notes);
            ReturnQueryResult<EventQueryCompletedEventArgs, DataSet>(query, ds, error);
        }

        private IteratorHandler ArchiverFileQuery(ArchiverFileQuery query)
        {
            var ds = new DataSet("Files");
            var table = ds.Tables.Add("Files");
            table.Columns.Add("Source", typeof(Guid));
            table.Columns.Add("StartTime", typeof(DateTime));
            table.Columns.Add("EndTime", typeof(DateTime));
            table.Columns.Add("Path", typeof(string));
            table.Columns.Add("Drive", typeof(string));
            table.Columns.Add("Size", typeof(long));
            List<VideoFile> files = null;
            var error = ArchiverQueryError.None;
            var port = new Port<IAsyncResult>();
            IAsyncResult asyncResult = null;
            ArchiverDatabase.BeginGetData<UniqueSource>(new SourceSearchCriteria(query.EntityIdentifier), new List<UniqueSource>(), port.Post, null);
            yield return Arbiter.Receive(false, port, value => asyncResult = value);
            try
            {
                var sources = ArchiverDatabase.EndGetDataThrowingIfNotConnected<UniqueSource>(asyncResult);
                files = sources.Count == 0 ? new List<VideoFile>() : ArchiverDatabase.EndGetDataThrowingIfNotConnected<VideoFile>(ArchiverDatabase.BeginGetData<VideoFile>(ToCriteria(query), sources, null, null));
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "SqlManager: the file query of {0} failed", query.EntityIdentifier);
                error = ArchiverQueryError.Failed;
            }
            foreach (var f in files ?? new List<VideoFile>())
                table.Rows.Add(f.Source != null ? f.Source.Encoder : Guid.Empty, f.StartTime, f.EndTime, f.Path, f.Drive, f.Size);
            ReturnQueryResult<FileQueryCompletedEventArgs, DataSet>(query, ds, error);
        }
    }
}
