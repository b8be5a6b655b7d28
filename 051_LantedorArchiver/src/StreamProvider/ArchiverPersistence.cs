// The archive persistence of the archiver's own components (archive generation, thumbnails;
// missing from the first commit, written from their calls): the playback data objects they
// build (video files, events, sequences) are stored through the archiver database of 052, which
// takes its own data objects; the two are converted here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Archiver.Database;
using Lantedor.Archiver.Database.Data;
using Lantedor.StreamManagement.Playback.Data;
using Lantedor.Video.IO;
using Lantedor.StreamManagement.Provider.Playback.Searching;
using Lantedor.VideoSurveillance.Common.Enumerations;
using DbEvent = Lantedor.Archiver.Database.Data.Event;
using DbVideoFile = Lantedor.Archiver.Database.Data.VideoFile;
using DbEventSearchCriteria = Lantedor.Archiver.Database.Query.EventSearchCriteria;
using DbVideoFileSearchCriteria = Lantedor.Archiver.Database.Query.VideoFileSearchCriteria;
using Event = Lantedor.StreamManagement.Playback.Data.Event;
using VideoFile = Lantedor.StreamManagement.Playback.Data.VideoFile;
using VideoFileSearchCriteria = Lantedor.StreamManagement.Playback.Data.VideoFileSearchCriteria;

namespace Lantedor.StreamManagement.Provider.Data
{
    /// <summary>
    /// Converts between the playback objects (video files, events, sequences) and the database's
    /// records, and wraps each database call. Every operation goes through the one ArchiverDatabase
    /// this object creates and disposes.
    /// </summary>
    public class ArchiverPersistence : IArchivePersistence
    {
        private readonly ArchiverDatabase m_database;

        public ArchiverPersistence(Guid agentGuid)
        {
            DatabaseOwner = agentGuid;
            m_database = new ArchiverDatabase(agentGuid);
        }

        public Guid DatabaseOwner { get; }

        public bool IsConnected { get { return m_database.IsConnected; } }

        /// <summary>
        /// Passes the connection parameters straight to the database; IsConnected reflects the
        /// database's own state.
        /// </summary>
        public void Connect(string instance, string databaseName, string user, string password)
        {
            m_database.Connect(instance, databaseName, user, password);
        }

        /// <summary>The source of those guids, numbered in the database (created there when it is missing).</summary>
        public UniqueSource GetOrCreateSource(Guid collection, Guid encoder, Guid usage, Guid origin, Guid mediaType, OriginType originType)
        {
            // OriginType is stored as its integer value. The same source object handed to
            // GetUniqueSourceId is returned, so the caller gets it as it stands after that call.
            var source = new UniqueSource(collection, encoder, usage, origin, mediaType, (int)originType);
            m_database.GetUniqueSourceId(source, true);
            return source;
        }

        public AsyncResult<int> BeginAddVideoFile(UniqueSource source, VideoFile file, AsyncCallback callback, object state)
        {
            // Begin and End of the insert run back to back on a worker thread through Run. The
            // caller gets an AsyncResult<int> at once, and it completes with the insert's result
            // or its exception.
            return Run(() => ArchiverDatabase.EndInsertData(m_database.BeginInsertData(new[] { ToDb(source, file) })), callback, state);
        }

        public IAsyncResult BeginUpdateVideoFiles(List<VideoFile> files, VideoFileSearchCriteria criteria, AsyncCallback callback, object state)
        {
            // Fallback source for files that carry no Source of their own. Only its first two
            // guids are set, both from the criteria's collection; the rest are empty and the
            // origin type is 0.
            var source = new UniqueSource(criteria.SourceCollection, criteria.SourceCollection, Guid.Empty, Guid.Empty, Guid.Empty, 0);
            // A file keeps its own source when it has one, converted field by field with the
            // origin type as an int; otherwise it takes the fallback above. Callback and state
            // pass unchanged to the database's update, which EndUpdateVideoFiles ends.
            return m_database.BeginUpdateData(files.Select(f => ToDb(f.Source != null ? new UniqueSource(f.Source.SourceGuid, f.Source.EncoderGuid, f.Source.UsageGuid, f.Source.OriginGuid, f.Source.MediaTypeGuid, (int)f.Source.OriginType) : source, f)).ToList(), callback, state);
        }

        public int EndUpdateVideoFiles(IAsyncResult result)
        {
            return ArchiverDatabase.EndUpdateData(result);
        }

        /// <summary>Deletes the records of the source's files that the criteria's time range selects.</summary>
        public int DeleteVideoFiles(UniqueSource source, VideoFileSearchCriteria criteria, object state)
        {
            // Blocking, in two steps: the records are read with the criteria's start and end and
            // DateTime.MaxValue as the third bound, limited to this one source, and then deleted.
            // The count returned is the delete's.
            var files = ArchiverDatabase.EndGetDataThrowingIfNotConnected<DbVideoFile>(m_database.BeginGetData<DbVideoFile>(
                new DbVideoFileSearchCriteria(criteria.StartTime, criteria.EndTime, DateTime.MaxValue), new List<UniqueSource> { source }, null, state));
            return ArchiverDatabase.EndDeleteData(m_database.BeginDeleteData(files));
        }

        public IAsyncResult BeginAddEvents(UniqueSource source, List<Event> events, AsyncCallback callback, object state)
        {
            // One database record per playback event, all under the same source; EndAddEvents ends
            // the insert.
            return m_database.BeginInsertData(events.Select(e => ToDb(source, e)).ToList(), callback, state);
        }

        public int EndAddEvents(IAsyncResult result)
        {
            return ArchiverDatabase.EndInsertData(result);
        }

        public IAsyncResult BeginDeleteEvents(UniqueSource source, List<Event> events, AsyncCallback callback, object state)
        {
            // Each event is converted as in BeginAddEvents, and every record carries the given
            // source.
            return m_database.BeginDeleteData(events.Select(e => ToDb(source, e)).ToList(), callback, state);
        }

        /// <summary>The source's events that the parameters' criteria select (time range and types).</summary>
        public List<Event> GetEvents(UniqueSource source, EventSearchParameters parameters)
        {
            var criteria = parameters.Criteria;
            // A null and an empty type array both reach the database criteria as null.
            var types = criteria.TypesIntArray;
            var events = ArchiverDatabase.EndGetDataThrowingIfNotConnected<DbEvent>(m_database.BeginGetData<DbEvent>(
                new DbEventSearchCriteria(criteria.StartTime, criteria.EndTime, types != null && types.Length > 0 ? types : null),
                new List<UniqueSource> { source }, null));
            // The integer Type is cast back to ArchiverEventType; Time, Value, Notes and
            // Description fill the event's remaining constructor arguments in that order.
            return events.Select(e => new Event((ArchiverEventType)e.Type, e.Time, e.Value, e.Notes, e.Description)).ToList();
        }

        /// <summary>The source's recorded spans in the criteria's time range: one sequence a video file.</summary>
        public AsyncResult<List<Sequence>> BeginGetSequences(UniqueSource source, SequenceSearchCriteria criteria, AsyncCallback callback, object state)
        {
            // The read runs on a worker thread through Run. Each file record yields one sequence
            // holding only its start and end times, so overlapping or adjacent files stay separate
            // sequences.
            return Run(() => ArchiverDatabase.EndGetDataThrowingIfNotConnected<DbVideoFile>(m_database.BeginGetData<DbVideoFile>(
                    new DbVideoFileSearchCriteria(criteria.StartTime, criteria.EndTime, DateTime.MaxValue), new List<UniqueSource> { source }, null))
                .Select(f => new Sequence { StartTime = f.StartTime, EndTime = f.EndTime }).ToList(), callback, state);
        }

        public List<Sequence> EndGetSequences(IAsyncResult result)
        {
            // The cast requires the result returned by BeginGetSequences; any other IAsyncResult
            // throws InvalidCastException.
            return ((AsyncResult<List<Sequence>>)result).EndInvoke();
        }

        private static DbVideoFile ToDb(UniqueSource source, VideoFile file)
        {
            // DateTime.MinValue on the playback side stands for no date and becomes null for the
            // database. Every other value, MaxValue included, passes as is.
            return new DbVideoFile(source, file.StartTime, file.EndTime, file.FilePath, file.Drive, file.ProtectionStatus,
                file.ProtectionEndDate == DateTime.MinValue ? (DateTime?)null : file.ProtectionEndDate, file.IsProtectionInfinite, file.FileSize,
                file.LostDateTime == DateTime.MinValue ? (DateTime?)null : file.LostDateTime, file.Encrypted);
        }

        private static DbEvent ToDb(UniqueSource source, Event e)
        {
            // The fields are passed in this order: TypeInt, Timestamp, Value, Note and XmlData.
            return new DbEvent(source, e.TypeInt, e.Timestamp, e.Value, e.Note, e.XmlData);
        }

        /// <summary>
        /// Turns a blocking call into the Begin/End form. The AsyncResult is returned at once and
        /// completed from the thread pool with either the work's value or the exception it threw,
        /// so no exception escapes the task.
        /// </summary>
        private static AsyncResult<T> Run<T>(Func<T> work, AsyncCallback callback, object state)
        {
            var result = new AsyncResult<T>(callback, state);
            Task.Run(() =>
            {
                try
                {
                    result.Complete(work());
                }
                catch (Exception ex)
                {
                    result.Complete(ex);
                }
            });
            return result;
        }

        public void Dispose()
        {
            // Disposes the database created in the constructor; the connection goes with it.
            m_database.Dispose();
        }
    }
}
