/*
 * Records generated archive files in the archiver database and removes them again. Indexing runs
 * in two steps: InitializeIndexingArchive stores a video file row whose end time equals its start
 * time, and FinalizeIndexingArchive later reads the real end time and size from the file on disk
 * and updates that row. InsertRecordingEvent and AddBookmarks add events in batches of 100, while
 * DeleteIndexedArchives removes files, video rows and events over the covered time span. Most
 * database calls resolve the source through GetSource and block on the asynchronous result. The
 * add and finalize paths rethrow failures wrapped in ApplicationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Entities.Entities;
using Lantedor.Collections.Generic;
using Lantedor.Media.TimeSlicing;
using Lantedor;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Playback.Data;
using Lantedor.StreamManagement.Provider.Data;
using Lantedor.StreamManagement.Provider.Playback.Searching;
using Lantedor.Utils;
using Lantedor.Video.IO;
using Lantedor.Video.IO.Helpers;
using Event = Lantedor.StreamManagement.Playback.Data.Event;
using VideoFile = Lantedor.StreamManagement.Playback.Data.VideoFile;

namespace Lantedor.Archiver.ArchiveGeneration
{
    internal abstract class ArchiveIndexerBase<T> where T : ArchiveVideoFileBase
    {
        protected readonly ArchiverPersistence m_database;
        protected readonly Guid m_videoEncoderId;
        protected readonly Guid m_originId;
        /// <summary>
        /// Protection settings applied to every VideoFile built from an archive, both on the
        /// initial insert and on the final update.
        /// </summary>
        protected readonly DateTime m_protectionEndDate;
        protected bool m_isProtectionInfinite;
        protected int m_protectionStatus;

        /// <summary>
        /// Event data values: a recording event carries 1 at a sequence start and 0 at its end,
        /// while marker and bookmark events carry 0.
        /// </summary>
        protected const int NoDataValue = 0;
        protected const int BatchSize = 100;
        protected const int RecordingEndedValue = 0;
        protected const int RecordingStartedValue = 1;

        /// <summary>
        /// Virtual so a subclass can file its records under another source. The default passes the
        /// encoder id as both of the first two identifiers, with archiving usage, video media and
        /// camera origin.
        /// </summary>
        protected virtual UniqueSource GetSource(ArchiverPersistence database)
        {
            return database.GetOrCreateSource(
                m_videoEncoderId,
                m_videoEncoderId,
                StreamingType.Archiving,
                m_originId,
                StreamingType.Video,
                VideoSurveillance.Common.Enumerations.OriginType.Camera);
        }

        public ArchiveIndexerBase(ArchiverPersistence database, Guid videoEncoderId, Guid originId, DateTime protectionEndDate, bool fInfProtec, int nProtectStatus)
        {
            m_database = database;
            m_videoEncoderId = videoEncoderId;
            m_originId = originId;
            m_protectionEndDate = protectionEndDate;
            m_isProtectionInfinite = fInfProtec;
            m_protectionStatus = nProtectStatus;
        }

        /// <summary>
        /// Must run before FinalizeIndexingArchive for the same file, which updates the row added
        /// here. The subclass hook runs only after the insert has completed, and an exception from
        /// either the insert or the hook surfaces as ApplicationException.
        /// </summary>
        public void InitializeIndexingArchive(T videoFile)
        {
            try
            {
                UniqueSource source = GetSource(m_database);
                var protectVideoFile = videoFile.GetVideoFile(m_protectionEndDate, m_isProtectionInfinite, m_protectionStatus, false);
                // While indexing the file, the video file have a start date = end date, this way we can validate if the file is empty
                protectVideoFile.EndTime = protectVideoFile.StartTime;
                // EndInvoke blocks until the insert finishes, so the hook below always runs after
                // the row exists.
                m_database.BeginAddVideoFile(source, protectVideoFile, dummy => { }, null).EndInvoke();

                InitializeIndexingArchiveImpl(videoFile);
            }
            catch (Exception exception)
            {
                throw new ApplicationException("Exception while trying to add the VideoFile to the database", exception);
            }
        }

        /// <summary>
        /// Empty by default; overrides receive the same archive object after its placeholder row is
        /// stored.
        /// </summary>
        public virtual void InitializeIndexingArchiveImpl(T persistedArchive)
        {
        }

        public virtual void FinalizeIndexingArchive(T videoFile)
        {
            FinalizeIndexingArchive(videoFile, false);
        }

        /// <summary>
        /// Reads the size of the file on disk, so the file must exist here; a missing file makes
        /// FileInfo.Length throw, and the error comes out wrapped.
        /// </summary>
        protected void FinalizeIndexingArchive(T videoFile, bool markVideoFilesEncrypted)
        {
            try
            {
                UniqueSource source = GetSource(m_database);
                videoFile.FileSize = new System.IO.FileInfo(videoFile.FilePath).Length;

                // Need to get the real end time of the file as it could be cut by a removeDisk of the media folder
                using (var archive = ArchiveFile.OpenG64Archive(videoFile.FilePath, null))
                {
                    var fileEndTime = ArchiveFileHelper.FindRealEndTime(archive, G64FrameType.All);

                    // MinValue and MaxValue mean no usable end was found; in that case the end
                    // times recorded during writing are kept.
                    if (fileEndTime != DateTime.MaxValue && fileEndTime != DateTime.MinValue)
                    {
                        // Update FileEndTime and SequenceEndTime
                        videoFile.EndTime = fileEndTime;
                        // Only the sequence that ends last is trimmed: sequences ending at 10:00
                        // and 10:05 with a file end of 10:03 become 10:00 and 10:03.
                        videoFile.Sequences.MaxBy(x => x.EndTime).EndTime = fileEndTime;
                    }
                }
                // The search window uses videoFile.EndTime after the correction above.
                // markVideoFilesEncrypted reaches GetVideoFile only here, and the public overload
                // always passes false.
                var endIndexingAsyncResult = m_database.BeginUpdateVideoFiles(new List<VideoFile>() { videoFile.GetVideoFile(m_protectionEndDate, m_isProtectionInfinite, m_protectionStatus, markVideoFilesEncrypted) }, new VideoFileSearchCriteria(source.Encoder, null) { StartTime = videoFile.StartTime, EndTime = videoFile.EndTime }, dummy => { }, null);
                m_database.EndUpdateVideoFiles(endIndexingAsyncResult);
            }
            catch (Exception exception)
            {
                throw new ApplicationException("Exception while trying to finalize the video file indexing in the database", exception);
            }
        }

        public virtual void InsertRecordingEvent(List<T> videoFile)
        {
            InsertRecordingEvent(videoFile, ArchiverEventType.RecordingEnded);
        }

        /// <summary>
        /// Sequences of all given files are flattened into one list and passed through Simplify
        /// with a two-second span before events are built, so files are handled together. Each
        /// resulting sequence yields four events in this order: the recording event with value 1 at
        /// its start, the start-time marker, the end-time marker, and the recording event with
        /// value 0 at its end.
        /// </summary>
        protected void InsertRecordingEvent(List<T> videoFiles, ArchiverEventType recordingEventType)
        {
            try
            {
                UniqueSource source = GetSource(m_database);

                // For example, 30 sequences make 120 events, sent as one batch of 100 and one of
                // 20.
                foreach (var events in videoFiles.SelectMany(videoFile => videoFile.Sequences).ToList().Simplify(TimeSpan.FromSeconds(2))
                    .SelectMany(
                        videoSequence =>
                        new[]
                        {
                            new Event(recordingEventType, videoSequence.StartTime, RecordingStartedValue, "", ""),
                            new Event(ArchiverEventType.EventRecordingStartTime, videoSequence.StartTime, NoDataValue, "", ""),
                            new Event(ArchiverEventType.EventRecordingEndTime, videoSequence.EndTime, NoDataValue, "", ""),
                            new Event(recordingEventType, videoSequence.EndTime, NoDataValue, "", ""),

                        }).Batch(BatchSize))
                {
                    // Each batch of at most 100 events waits up to one minute; a batch still
                    // running after that raises a timeout error.
                    var asyncResult = m_database.BeginAddEvents(source, events.ToList(), dummy => { }, null);
                    if (!asyncResult.AsyncWaitHandle.WaitOne(TimeSpan.FromMinutes(1)))
                    {
                        throw new TimeoutException("Adding the recording events to the database did not complete in time");
                    }
                    // Reached only after the wait succeeded; a timeout throws before EndAddEvents
                    // and is rewrapped by the catch below.
                    m_database.EndAddEvents(asyncResult);
                }
            }
            catch (Exception exception)
            {
                throw new ApplicationException("Exception while trying to finalize the video file indexing in the database", exception);
            }
        }

        public void FinalizeIndexingArchives(List<T> videoFiles)
        {
            FinalizeIndexingArchives(videoFiles, false);
        }

        /// <summary>
        /// Files are finalized one after another, so the first failure stops the loop and later
        /// files are left unfinalized.
        /// </summary>
        public void FinalizeIndexingArchives(List<T> videoFiles, bool markVideoFilesEncrypted)
        {
            foreach (var videoFile in videoFiles)
            {
                FinalizeIndexingArchive(videoFile, markVideoFilesEncrypted);
            }
        }

        /// <summary>
        /// Deletes the files from disk first, then the database video rows and events between the
        /// earliest start and the latest end of the list. An empty list passes the disk step but
        /// then makes Min throw InvalidOperationException.
        /// </summary>
        public void DeleteIndexedArchives(List<T> persistedArchives)
        {
            DeleteVideoFiles(persistedArchives);

            var source = GetSource(m_database);
            var startTime = persistedArchives.Min(x => x.StartTime);
            var endTime = persistedArchives.Max(x => x.EndTime);
            var videoFileSearchCriteria = new VideoFileSearchCriteria(source.Encoder, null) { StartTime = startTime, EndTime = endTime };
            m_database.DeleteVideoFiles(source, videoFileSearchCriteria, null);

            var eventSearchCriteria = new EventSearchCriteria(source.Encoder, null) { StartTime = startTime, EndTime = endTime };
            var eventSearchParameters = new EventSearchParameters(0, eventSearchCriteria, 0u);
            var events = m_database.GetEvents(source, eventSearchParameters);
            m_database.BeginDeleteEvents(source, events.ToList(), dummy => { }, null);
        }

        /// <summary>
        /// Virtual so subclasses can remove more files. Missing files are skipped. Each distinct
        /// parent directory is then deleted only if it exists and holds no entries, and only that
        /// immediate directory, never its parents.
        /// </summary>
        protected virtual void DeleteVideoFiles(List<T> archiveVideoFiles)
        {
            HashSet<string> directories = new HashSet<string>();
            foreach (var archiveVideoFile in archiveVideoFiles)
            {
                if (System.IO.File.Exists(archiveVideoFile.FilePath))
                {
                    System.IO.File.Delete(archiveVideoFile.FilePath);
                }

                var directoryName = System.IO.Path.GetDirectoryName(archiveVideoFile.FilePath);
                if (!string.IsNullOrEmpty(directoryName))
                {
                    directories.Add(directoryName);
                }
            }

            foreach (var directory in directories)
            {
                if (System.IO.Directory.Exists(directory) && !System.IO.Directory.EnumerateFileSystemEntries(directory).Any())
                {
                    System.IO.Directory.Delete(directory);
                }
            }
        }

        /// <summary>
        /// Uses its own source, with the encoder id in all four identifier slots and the
        /// collection-events stream type, instead of GetSource. Each timestamp becomes one Bookmark
        /// event whose description carries the time formatted by ToLogTime. Batches of up to 100
        /// are awaited one at a time with no timeout.
        /// </summary>
        public void AddBookmarks(IEnumerable<DateTime> bookmarks)
        {
            try
            {
                UniqueSource source = m_database.GetOrCreateSource(
                    m_videoEncoderId,
                    m_videoEncoderId,
                    m_videoEncoderId,
                    m_videoEncoderId,
                    StreamingType.CollectionEvents,
                    VideoSurveillance.Common.Enumerations.OriginType.Camera);

                foreach (var bookmarkEvents in bookmarks.Select(
                        bookmarkDateTime =>
                        new Event(
                            ArchiverEventType.Bookmark,
                            bookmarkDateTime,
                            NoDataValue,
                            $"Admin: Bookmark at {bookmarkDateTime.ToLogTime(true)}",
                            "")).Batch(BatchSize))
                {
                    var asyncResult = m_database.BeginAddEvents(source, bookmarkEvents.ToList(), dummy => { }, null);
                    m_database.EndAddEvents(asyncResult);
                }
            }
            catch (Exception exception)
            {
                throw new ApplicationException("Exception while trying to add the bookmarks to the database", exception);
            }
        }

        /// <summary>
        /// True if the sequence search for this encoder between startTime and endTime, with every
        /// encryption flag included, returns anything. The call blocks until the search completes.
        /// </summary>
        public bool IsArchiveExistent(DateTime startTime, DateTime endTime)
        {
            var source = GetSource(m_database);
            var criteria = new SequenceSearchCriteria(m_videoEncoderId, null) { Encryption = SequenceSearchEncryptionFlags.All, StartTime = startTime, EndTime = endTime };

            var operationSequences = m_database.BeginGetSequences(source, criteria, dummy => { }, null);
            return m_database.EndGetSequences(operationSequences).Any();
        }
    }
}
