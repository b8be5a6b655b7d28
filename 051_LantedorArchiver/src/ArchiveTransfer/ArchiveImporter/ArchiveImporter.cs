/*
 * Base class for importers that pull recorded archive sequences from a remote source, write them
 * as G64 files and index those files, their events and transfer markers in the transfer-status
 * database. ImportArchive wraps the subclass's Trickle iterator in a continuation, and the export
 * engine then calls back into this class. OnFileCreated registers each new file with a provisional
 * database row. OnFileClosed calls ReindexFile, which reads the file's real start and end,
 * resolves overlaps with files already indexed, stores its events and advances the matching
 * transfer marker. State shared across these callbacks includes m_currentExportFileInfo,
 * m_videoFiles, m_differentSources and m_listRecordingEvents; the first three are touched under
 * m_lock. A file must be created before it is closed, m_markers must be set before any file
 * closes, and CleanCurrentExportFileInfo undoes a file that was opened but never closed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Archiver.ArchiveTransfer.Common;
using Lantedor.Archiver.Database;
using Lantedor.Archiver.Database.Data;
using static Lantedor.Archiver.Entities.TransferGroup;
using Lantedor.Concurrency;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media;
using Lantedor.Media.BlockingCamera;
using Lantedor.Media.Export;
using Lantedor.Media.Exporters;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Net.Streaming.Rtsp.Client;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.StreamManagement.Provider.BlockCamera;
using Lantedor.StreamManagement.Security;
using Lantedor.Threading.Tasks;
using Lantedor.Utils;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Video.IO;
using Lantedor.Video.IO.Helpers;
using ArchiverEntities = Lantedor.Archiver.Entities;
using UniqueSource = Lantedor.Archiver.Database.Data.UniqueSource;
using CommonUniqueSource = Lantedor.VideoSurveillance.Common.UniqueSource;
using DbEvent = Lantedor.Archiver.Database.Data.Event;
using PlaybackEvent = Lantedor.StreamManagement.Playback.Data.Event;

namespace Lantedor.Archiver.ArchiveTransfer.ArchiveImporter
{
    /// <summary>
    /// Subclasses supply Trickle, which drives the export. This base class reacts to the export
    /// engine's notifications and keeps the database and markers in step with the files written to
    /// disk.
    /// </summary>
    public abstract class ArchiveImporter : Loggable, IArchiveImporter
    {
        /// <summary>
        /// Raised through RaiseStatsUpdated with percent complete, bitrate and total bytes
        /// transferred.
        /// </summary>
        public event EventHandler<ImportStatisticsEventArgs> ImportStatisticsUpdated;
        /// <summary>
        /// Raised through RaiseSourcesImported.
        /// </summary>
        public event EventHandler<UniqueSourcesImportedEventArgs> UniqueSourcesImported;
        /// <summary>
        /// Raised by ReindexCollectionEvents once for each blocking range that is neither filtered
        /// out nor skipped.
        /// </summary>
        public event EventHandler<BlockCameraEventArgs> CameraBlocked;


        /// <summary>
        /// Replaced wholesale by UpdateOwners; null when the constructor received none.
        /// </summary>
        protected Archiver.Entities.TransferGroup.StreamOwner[] Owners { get; private set; }
        /// <summary>
        /// Taken from the stream config, whereas TransferId comes from the constructor's transferId
        /// argument.
        /// </summary>
        public Guid TransferGuid { get; private set; }
        protected const string FilenameSeparator = ";";
        /// <summary>
        /// Added to a file's end time when the transfer marker is advanced, so the marker points 5
        /// ms past the last indexed frame.
        /// </summary>
        protected const int MinTimeBetweenFramesMs = 5;

        /// <summary>
        /// SplitCollectionEvents holds events of these types back in m_listRecordingEvents instead
        /// of reindexing them as collection events; ReindexFile later stores them against the video
        /// file whose end time reaches them.
        /// </summary>
        private static readonly ArchiverEventType[] recordingTypes = { ArchiverEventType.MotionStart, ArchiverEventType.MotionStop };

        /// <summary>
        /// Shared group config. ImportArchive may write AdditionnalRangeStartTime on it, so the
        /// change is visible to every holder of the same object.
        /// </summary>
        protected readonly ITransferGroupConfig m_config;
        protected readonly Guid TransferId;
        /// <summary>
        /// Passed to Trickle on each ImportArchive call.
        /// </summary>
        protected readonly LeakyBucket m_bucket;
        /// <summary>
        /// Serializes OnFileCreated and OnFileClosed, which both read and write
        /// m_currentExportFileInfo, m_differentSources and m_videoFiles.
        /// </summary>
        protected readonly object m_lock = new object();
        /// <summary>
        /// Cache of UniqueSource rows keyed in practice by collection, encoder, usage, origin and
        /// media type, so each combination is fetched from the database only once per importer.
        /// </summary>
        protected readonly HashSet<UniqueSource> m_differentSources = new HashSet<UniqueSource>();
        /// <summary>
        /// Files registered by OnFileCreated and not yet reindexed. ReindexFile removes the
        /// matching entry and does nothing for a file missing from this list.
        /// </summary>
        protected readonly List<VideoFile> m_videoFiles = new List<VideoFile>();
        /// <summary>
        /// Held for subclasses; may be null when the constructor received none.
        /// </summary>
        protected readonly IExportOutputPathProvider m_exportOutputPathProvider;
        /// <summary>
        /// Motion start/stop events waiting for a video file whose end time reaches them.
        /// OnCollectionEventsReceived fills it and ReindexFile drains it.
        /// </summary>
        protected readonly List<IG64Event> m_listRecordingEvents = new List<IG64Event>();

        /// <summary>
        /// Replaced by UpdateStreamId while the importer stays alive.
        /// </summary>
        protected string m_streamId;
        /// <summary>
        /// Shared with MediaContext, so later updates or invalidations of this object are seen
        /// through the media context too.
        /// </summary>
        private readonly SecurityInformationSource m_securityInformationSource;
        protected readonly MediaContext MediaContext;

        /// <summary>
        /// Non-null only between OnFileCreated and OnFileClosed for the same file; a value still
        /// present later tells CleanCurrentExportFileInfo that a file was never closed.
        /// </summary>
        protected ExportFileInfo m_currentExportFileInfo = null;
        /// <summary>
        /// Must be assigned before ReindexFile runs, because ReindexFile searches it to advance the
        /// marker of each closed file.
        /// </summary>
        protected List<TransferMarker> m_markers;
        /// <summary>
        /// Set by ReindexFile when TryToAvoidFileOverlaps throws; this class never clears it.
        /// </summary>
        protected bool m_fOverlapError = false;
        protected bool m_fDatabaseError = false;
        /// <summary>
        /// Last value passed to OnExportEnded, which may be null.
        /// </summary>
        protected ExportEndedEventArgs m_exportResult;

        // Trickling section

        /// <summary>
        /// Search recorded files for sequences that the ArchiveTransfer must export
        /// </summary>
        protected abstract IEnumerator<IContinuation> Trickle(CancellationToken mCancelToken, IArchiveTransferContext context, LeakyBucket bucket);

        // Methods
        protected ArchiveImporter(Guid transferId, ITransferStreamConfig streamConfig, ITransferGroupConfig config, LeakyBucket bucket, StreamOwner[] owners = null, IExportOutputPathProvider exportOutputPathProvider = null) : base(transferId.ToString())
        {
            // TransferId is the constructor's transferId, while TransferGuid is read from the
            // stream config; the two are kept apart.
            TransferId = transferId;
            m_streamId = streamConfig.StreamId;
            TransferGuid = streamConfig.TransferGuid;
            m_config = config;
            m_bucket = bucket;
            Owners = owners;
            m_exportOutputPathProvider = exportOutputPathProvider;

            // Built from the stream's token strategy and the group certificate. MediaContext
            // receives the same instance, so later UpdateInformationsAsync or InvalidateAsync
            // calls affect both.
            m_securityInformationSource = new SecurityInformationSource(transferId.ToString(),
                                                                        streamConfig.Strategy, config.Certificate);

            MediaContext = new MediaContext(transferId.ToString())
            {
                SecurityInfo = m_securityInformationSource
            };
        }

        /// <summary>
        /// Handler for the export engine's end notification; it only logs the result and stores it
        /// in m_exportResult for subclasses to inspect.
        /// </summary>
        protected void OnExportEnded(object sender, ExportEndedEventArgs e)
        {
            // e may be null, in which case the log shows "null" and m_exportResult becomes null.
            Logger.TraceDebug("OnExportEnded>> Result: {0}", e != null ? e.Result.ToString() : "null");
            m_exportResult = e;
        }

        /// <summary>
        /// Motion start/stop events are moved into m_listRecordingEvents, and the rest are
        /// reindexed with TransferId as the collection. No time window is passed, so blocking
        /// ranges are neither clipped nor skipped.
        /// </summary>
        protected void OnCollectionEventsReceived(object sender, ExportCollectionEventsEventArgs e)
        {
            ReindexCollectionEvents(TransferId, SplitCollectionEvents(e.CollectionEvents, m_listRecordingEvents));
        }

        /// <summary>
        /// Handler run when the export engine closes a file. Under m_lock it logs the file's
        /// events, clears the current file, optionally marks the file read-only and then reindexes
        /// it.
        /// </summary>
        protected void OnFileClosed(object sender, ExportFileClosedEventArgs e)
        {
            lock (m_lock)
            {
                // The detail text walks every event, so it is built only when information tracing
                // is enabled.
                if (Logger.IsInformationEnabled)
                {
                    if (e.FileInfo.Events.Any())
                    {
                        var message = new StringBuilder(256);

                        foreach (var frameEvent in e.FileInfo.Events)
                        {
                            message.AppendFormat("{0} {1}({2})\r\n", frameEvent.Timestamp.ToString("O"), frameEvent.Type, frameEvent.Value);
                        }

                        Logger.TraceInformation(new TraceEntry("OnFileClosed: {0} events (see details)", e.FileInfo.Events.Count)
                        {
                            DetailedMessage = message.ToString()
                        });
                    }
                    else
                    {
                        Logger.TraceInformation("OnFileClosed: no events");
                    }
                }

                // Cleared before reindexing, so even if ReindexFile throws,
                // CleanCurrentExportFileInfo will not treat this closed file as still open.
                m_currentExportFileInfo = null;

                // Mark the files as ReadOnly to prevent the owner from deleting it during Trickle
                // ExportEngine keeps the file opened until the end of the transfer
                // This leaves a chance to the Role to mark the file for deletion
                try
                {
                    // A failure here is only logged as a warning; reindexing runs either way.
                    if (GlobalArchiveTransferContext.CloseWithReadOnly)
                    {
                        var attributes = File.GetAttributes(e.FileInfo.Filename);
                        // ReadOnly is OR-ed into the existing attributes, so the other attribute
                        // flags are kept.
                        attributes |= FileAttributes.ReadOnly;
                        File.SetAttributes(e.FileInfo.Filename, attributes);
                    }
                }
                catch (Exception ex)
                {
                    Logger.TraceWarning(ex, "Error while trying to set readonly attribute on " + e.FileInfo.Filename);
                }

                try
                {
                    // Any exception is logged with the file and archive source, then rethrown to
                    // whoever raised the close event.
                    ReindexFile(e.FileInfo, e.ArchiveSource);
                }
                catch (Exception ex)
                {
                    Logger.TraceError(ex, $"Exception OnFileClosed during ReindexFile: FileInfo:{e.FileInfo}  ArchiveSource:{e.ArchiveSource}");
                    throw;
                }
            }
        }

        /// <summary>
        /// Handler run when the export engine starts a new file. It records the file as current and
        /// registers a VideoFile row whose start and end are both the start time.
        /// </summary>
        protected void OnFileCreated(object sender, ExportFileCreatedEventArgs e)
        {
            lock (m_lock)
            {
                // Only one export file is expected to be open at a time; creating a second file
                // before the first closes trips this assertion.
                Logger.Assert(m_currentExportFileInfo == null, "m_currentExportFileInfo is not null (should never happen since we are doing synchronized export)");
                m_currentExportFileInfo = e.FileInfo;

                // A cached source matches only when all five ids are equal.
                var source = m_differentSources.FirstOrDefault(src => src.Collection == e.FileInfo.CollectionGuid && src.Encoder == e.FileInfo.EncoderGuid && src.Usage == e.FileInfo.UsageGuid && src.Origin == e.FileInfo.OriginGuid && src.MediaType == e.FileInfo.MediaTypeGuid);
                if (source == null)
                {
                    // FileAccessManager transfers look sources up with origin type
                    // ArchiveTransferFam and all others with ArchiveTransfer; ReindexFile applies
                    // the same rule. Only non-null results are cached, so a miss is retried for
                    // the next file.
                    source = GlobalArchiveTransferContext.TransferStatusPersistence.GetUniqueSource(
                        e.FileInfo.CollectionGuid, e.FileInfo.EncoderGuid, e.FileInfo.UsageGuid, e.FileInfo.OriginGuid, e.FileInfo.MediaTypeGuid,
                        m_config.ArchiveTransferType == ArchiverEntities.TransferGroup.Type.FileAccessManager
                            ? (int)OriginType.ArchiveTransferFam
                            : (int)OriginType.ArchiveTransfer);

                    if (source != null)
                    {
                        m_differentSources.Add(source);
                    }
                }

                // Without a valid source the file is neither tracked nor stored, and ReindexFile
                // later returns early for it because its path is not in m_videoFiles.
                if (source != null && source.IsValid())
                {
                    // Path.GetPathRoot returns the drive root of the file, for example "D:\" for
                    // "D:\Archives\a.g64". A trailing backslash is appended when the root lacks
                    // one, so "D:" becomes "D:\".
                    string parentDirectory = Path.GetPathRoot(e.FileInfo.Filename);
                    if (parentDirectory != null && !parentDirectory.EndsWith(@"\"))
                    {
                        parentDirectory += @"\";
                    }

                    // The end time equals the start time and the size is 0 until ReindexFile reads
                    // the finished file and calls UpdateEndTimeAndSize.
                    var video = new VideoFile(source, e.StartTime, e.StartTime, e.FileInfo.Filename, parentDirectory,
                                              e.FileInfo.ProtectionStatus, e.FileInfo.ProtectionDateTime, e.FileInfo.InfiniteProtection, 0, null, e.FileInfo.Encrypted);

                    // Kept in memory so that ReindexFile can find this entry by exact path when
                    // the file closes.
                    m_videoFiles.Add(video);

                    GlobalArchiveTransferContext.TransferStatusPersistence.AddVideoFiles(video.ObjectToList());
                }
            }
        }

        /// <summary>
        /// Import archives from source to targetFolder
        /// </summary>
        /// <param name="m_cancelToken">The Cancellation Token</param>
        /// <param name="context"><see cref="IArchiveTransferContext"/> to use</param>
        public IContinuation ImportArchive(CancellationToken m_cancelToken, IArchiveTransferContext context)
        {
            // Reset at the start of every import.
            context.LastCreatedFiles = "";
            // In "last X minutes" mode, the additional range start becomes MinutesToIgnore minutes
            // before the last transfer start. For example, a last start at 10:00 with
            // MinutesToIgnore 15 gives 09:45. This writes to the shared config.
            if (m_config.SequenceFilter.UseAdditionnalRange && m_config.SequenceFilter.AdditionnaRangeIsLastXMinutes)
                m_config.SequenceFilter.AdditionnalRangeStartTime = context.LastTransferStartedTime.AddMinutes(-m_config.MinutesToIgnore);
            // Trickle is an iterator, so none of its body runs here; the returned continuation
            // drives it step by step.
            return Callflow.CreateContinuation(Trickle(m_cancelToken, context, m_bucket));
        }

        public void UpdateOwners(Archiver.Entities.TransferGroup.StreamOwner[] owners)
        {
            Owners = owners;
        }

        /// <summary>
        /// The stream id changes at once. Invalidation of the security information is started
        /// without being awaited, so this method returns before it finishes.
        /// </summary>
        public void UpdateStreamId(string streamId, ITokenRenewalStrategyFactory strategy)
        {
            m_streamId = streamId;

            TaskEx.FireAndForget(m_securityInformationSource.InvalidateAsync(strategy));
        }

        /// <summary>
        /// Duplicate transfers pass the group certificate as both arguments, and every other type
        /// passes it with null as the second argument. The update is started but not awaited.
        /// </summary>
        protected void UpdateSecurityInformationSource(IArchiveTransferContext context)
        {
            if (context.TransferGroupConfig.ArchiveTransferType == Archiver.Entities.TransferGroup.Type.Duplicate)
            {
                TaskEx.FireAndForget(m_securityInformationSource.UpdateInformationsAsync(context.TransferGroupConfig.Certificate, context.TransferGroupConfig.Certificate));
            }
            else
            {
                TaskEx.FireAndForget(m_securityInformationSource.UpdateInformationsAsync(context.TransferGroupConfig.Certificate, null));
            }
        }

        /// <summary>
        /// Logs the count and raises UniqueSourcesImported with the given collection.
        /// </summary>
        protected void RaiseSourcesImported(ICollection<UniqueSource> uniqueSources)
        {
            Logger.TracePerformance("{0} sources were imported", uniqueSources.Count);
            UniqueSourcesImported.Raise(this, new UniqueSourcesImportedEventArgs(uniqueSources));
        }

        /// <summary>
        /// The log divides by 1048576 (1024 × 1024) to show megabytes, so 5242880 bytes logs as
        /// 5.00MB; the event still carries the raw byte count.
        /// </summary>
        protected void RaiseStatsUpdated(double percentComplete, Network.BitRate bitrate, long totalBytesTransfered)
        {
            if (Logger.IsPerformanceEnabled)
            {
                Logger.TracePerformance("Received import stats: {0}% completed (bitrate: {1} kb/s, DataTransfered:{2}MB)",
                percentComplete.ToString("F1"), bitrate.KilobitsPerSecond.ToString("F2"), (totalBytesTransfered / 1048576.0).ToString("F2"));
            }

            ImportStatisticsUpdated.Raise(this, new ImportStatisticsEventArgs(percentComplete, bitrate, totalBytesTransfered));
        }

        /// <summary>
        /// DBConnectionLost maps to DatabaseConnectionLost with an empty message. Any other
        /// exception is logged and maps to InvalidRequest carrying the exception's message. Both
        /// results pass true as the third argument.
        /// </summary>
        protected void SetTransferResultFromException(IArchiveTransferContext context, Exception ex)
        {
            if (ex is DBConnectionLost)
            {
                context.TransferResult = new ArchiveTransferResult(TransferResultCode.DatabaseConnectionLost, "", true);
            }
            else
            {
                Logger.TraceError(ex, "Unknown error during trickling/Backup.");
                context.TransferResult = new ArchiveTransferResult(TransferResultCode.InvalidRequest, ex.Message, true);
            }
        }

        /// <summary>
        /// Maps an RTSP request outcome to a transfer result. A null status means the camera
        /// connection failed, a connection error gives RetrieveSessionsRequestFailed, and otherwise
        /// the response status picks the code.
        /// </summary>
        protected void SetTransferResultFromRtspRequestStatus(IArchiveTransferContext context, RtspRequestStatus rtspResult)
        {
            if (rtspResult == null)
            {
                context.TransferResult = new ArchiveTransferResult(TransferResultCode.CameraConnectionFailed, TLanguage.GetString(268435728), true);
            }
            else
            {
                if (rtspResult.Error != RtspConnectionError.None)
                {
                    // The localized message gets the error name in single quotes plus the server's
                    // message in parentheses; the parenthesized part is left out when the message
                    // is null or empty.
                    context.TransferResult = new ArchiveTransferResult(TransferResultCode.RetrieveSessionsRequestFailed,
                                                    string.Format(TLanguage.GetString(268435729), "'" + rtspResult.Error + "'",
                                                                      string.IsNullOrEmpty(rtspResult.ErrorMessage) ? string.Empty : "(" + rtspResult.ErrorMessage + ")"), true);
                }
                else
                {
                    Logger.TraceInformation(new TraceEntry("SetTransferResultFromRtspRequestStatus - Status: {0}", rtspResult.Status));
                    switch (rtspResult.Status)
                    {
                        // RecordingInProgress and the two not-owned statuses pass the server's
                        // error message through unchanged. Any other status value falls to
                        // DescribeRequestFailed with the status quoted in the message.
                        case RtspResponseStatusCodes.RecordingInProgress:
                            context.TransferResult = new ArchiveTransferResult(TransferResultCode.RecordingInProgress, rtspResult.ErrorMessage, true);
                            break;
                        case RtspResponseStatusCodes.NotFound:
                        case RtspResponseStatusCodes.LiveMediaSubsessionUnavailable:
                            context.TransferResult = new ArchiveTransferResult(TransferResultCode.PlaybackSessionNotOwned, rtspResult.ErrorMessage, true);
                            break;
                        default:
                            context.TransferResult = new ArchiveTransferResult(TransferResultCode.DescribeRequestFailed,
                                                                                    string.Format(TLanguage.GetString(268435729), "'" + rtspResult.Status + "'",
                                                                                    string.IsNullOrEmpty(rtspResult.ErrorMessage) ? string.Empty : "(" + rtspResult.ErrorMessage + ")"), true);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reindex all the events (from motion, to calendarevents) only for the CollectionGuid given
        /// </summary>
        /// <param name="collection">Source collection of the events</param>
        /// <param name="collectionEvents">Events to analyze</param>
        /// <param name="startTime">Specify the start time of the current transfer (null if not in sequence range mode)</param>
        /// <param name="endTime">specify the end time of the current transfer (null if not in sequence range modee)</param>
        protected void ReindexCollectionEvents(Guid collection, List<IG64Event> collectionEvents, DateTime? startTime = null, DateTime? endTime = null)
        {
            // The detailed event list is built only when debug tracing is enabled, although the
            // entry itself is logged at information level.
            if (Logger.IsDebugEnabled)
                Logger.TraceInformation(new TraceEntry("Reindexing {0} collection events...", collectionEvents.Count)
                {
                    DetailedMessage = " - " + collectionEvents.Select(x => string.Concat("Type:", x.Type, " Value:", x.Value, " Time:", x.Timestamp, " Note:", x.Note)).StringJoin("\n - ")
                });

            // Events whose type value is 1545 or 1546 are turned into blocking ranges by
            // MediaBlockingConfiguration; all other events are stored as collection events.
            var blockingEvents = collectionEvents.Where(x => (int) x.Type == 1545 || (int) x.Type == 1546).ToList();

            if (blockingEvents.Any())
            {
                var mediaBlockingConfig = new MediaBlockingConfiguration(blockingEvents.Select(x => new PlaybackEvent(x.Type, x.Timestamp, x.Value, x.Note, x.XmlData)));

                foreach (BlockingRange blockingRange in mediaBlockingConfig.BlockingRanges)
                {
                    // Ranges at the maximum block level, or with no start (DateTime.MinValue),
                    // raise nothing.
                    if (blockingRange.BlockLevel != byte.MaxValue && blockingRange.Start != DateTime.MinValue)
                    {
                        var skipEvent = false;

                        // With a transfer window, a range that misses the window is skipped and
                        // one that meets it is clipped to it. For example, with a 10:00–11:00
                        // window, a range from 09:30 with End = MaxValue is raised as 10:00–11:00.
                        // Without a window, ranges are raised unchanged.
                        if (null != startTime && null != endTime)
                        {
                            // The bounds are inclusive, so a range ending exactly at startTime
                            // still counts as intersecting.
                            if (startTime.Value <= blockingRange.End && endTime.Value >= blockingRange.Start)
                            {

                                // Fix frame time if need
                                if (blockingRange.End == DateTime.MaxValue || blockingRange.End > endTime.Value)
                                {
                                    blockingRange.End = endTime.Value;
                                }

                                if (blockingRange.Start < startTime)
                                {
                                    blockingRange.Start = startTime.Value;
                                }
                            }
                            else
                            {
                                skipEvent = true;
                            }
                        }

                        if (skipEvent == false)
                        {
                            CameraBlocked.Raise(this,
                                new BlockCameraEventArgs(collection, true, blockingRange.Start, blockingRange.End, blockingRange.BlockLevel, blockingRange.UserLevel));

                            Logger.TraceInformation("Found blocked range for {0}, start={1}, end={2}, level={3}, user={4}",
                                collection, blockingRange.Start, blockingRange.End, blockingRange.BlockLevel, blockingRange.UserLevel);
                        }
                    }
                }
            }

            // Except removes the blocking events. Because it is a set operation, it also collapses
            // duplicate entries among the remaining events.
            collectionEvents = collectionEvents.Except(blockingEvents).ToList();

            if (collectionEvents.Any())
            {
                // The collection id fills all four id slots, and CollectionEvents is the media
                // type.
                var uniqueSource = GlobalArchiveTransferContext.TransferStatusPersistence.GetUniqueSource(collection, collection, collection, collection,
                    StreamingType.CollectionEvents, 1);

                var eventsToSave = collectionEvents.Select(x => new DbEvent(uniqueSource, (int)x.Type, x.Timestamp, x.Value, x.Note, x.XmlData)).ToList();

                // The returned count may be lower than the number of events sent; the log text
                // attributes the gap to duplicate removal.
                int count = GlobalArchiveTransferContext.TransferStatusPersistence.UpdateCollectionEvent(uniqueSource, eventsToSave);
                Logger.TraceInformation("{0} (of {1}) collection events were reindexed in the database after dupplicate removal (collection={2})", count, collectionEvents.Count, collection);
            }
        }

        /// <summary>
        /// Verify if a file is overlapping with another. Two videoFiles are ovelapping if
        /// they have the same source, and their timespans overlap
        /// Exemple:
        /// ---------------- ----------------          Accepted
        ///       fileA             fileB
        /// 
        /// ------------------
        ///       fileA
        /// ------------------                         REFUSED
        ///       fileB
        /// 
        ///      ------------
        ///         fileB
        ///    ---------------                          REFUSED
        ///          fileA
        /// ---------------                            REFUSED
        ///       fileA
        ///            -------
        ///             fileB
        ///             -------                        REFUSED
        ///               fileA
        /// 
        ///          -----------
        ///            fileC
        /// -----------                                Accepted
        ///     fileA
        ///                --------------
        ///                    fileC
        ///                   ---------------         REFUSED
        ///                         fileB
        /// 
        /// For this case, return false, delete flags for video found in archvie, mark it for deletion.
        /// </summary>
        /// <returns>True if the new video file is valid, False otherwise</returns>
        protected bool TryToAvoidFileOverlaps(UniqueSource source, DateTime fileStartTime, DateTime fileEndTime, string fileName)
        {
            // Fetches the indexed files of the same source that fall within the new file's time
            // range. The new file's own row, matched by path, is removed from that list.
            ITransferStatusPersistence db = GlobalArchiveTransferContext.TransferStatusPersistence;
            List<VideoFile> videoFiles = db.GetVideofiles(source, fileStartTime, fileEndTime);

            //Remove the current file from the list
            videoFiles.RemoveAll(x => x.Path == fileName);

            // Rows whose start is at or after their end are treated as broken. Their files are
            // deleted best-effort and their rows removed before any comparison, so they never
            // block the new file.
            List<VideoFile> invalidFiles = videoFiles.Where(x => x.StartTime >= x.EndTime).ToList();
            if (invalidFiles.Any())
            {
                foreach (VideoFile invalidFile in invalidFiles)
                {
                    try
                    {
                        if (File.Exists(invalidFile.Path))
                            File.Delete(invalidFile.Path);
                    }
                    catch (Exception)
                    {
                        // ignored when someone else has the file in an exclusive mode.
                    }
                    videoFiles.Remove(invalidFile);
                }

                db.DeleteVideoFiles(invalidFiles);
            }

            // If no other file remains, the new file is accepted as is.
            if (videoFiles.Any())
            {
                //Do not use this function to reindex a known file
                videoFiles.RemoveAll(x => Math.Abs((x.StartTime - fileStartTime).TotalSeconds) < 1 &&
                                          Math.Abs((x.EndTime - fileEndTime).TotalSeconds) < 1);
                // When every remaining file matches the new one within one second at both ends,
                // the new file duplicates an indexed one and is rejected. For example, an existing
                // file 10:00:00.4–10:05:00.2 rejects a new file 10:00:00.0–10:05:00.0.
                if (!videoFiles.Any())
                {
                    Logger.TraceInformation("Identical pre-existing file(s) found, skipping {0}", fileName);
                    return false;
                }

                // Look for an existing file with the same start time
                if (videoFiles.All(x => Math.Abs((x.StartTime - fileStartTime).TotalSeconds) < 1))
                {
                    if (videoFiles.Any(x => x.EndTime >= fileEndTime))
                    {
                        Logger.TraceInformation("We won't reindex {0} because we found a longer file: \n{1}", fileName, videoFiles.StringJoin("\n"));
                        return false;
                    }

                    Logger.TraceInformation("We will reindex {0} because we found no longer file: \n{1}", fileName, videoFiles.StringJoin("\n"));
                    foreach (VideoFile videoFile in videoFiles)
                    {
                        try
                        {
                            File.Delete(Path.Combine(videoFile.Drive, videoFile.Path));
                        }
                        catch (Exception ex)
                        {
                            Logger.TraceError(ex, "Exception while trying to delete file " + Path.Combine(videoFile.Drive, videoFile.Path));
                        }
                    }

                    db.DeleteVideoFiles(videoFiles);
                    //When indexing an exported file with only a few frames in it, the last I_FRAME might
                    //appears a few frames after supposed 'real' end of video... Even if removing the last I_FRAME
                    //would give the exact same file, remove the previous file as a precution.
                    //Deleting the last video should result in a rexport of the sequence.  
                }
                else if (videoFiles.All(x => x.StartTime > fileStartTime && x.EndTime < fileEndTime))
                {
                    // Reached only when every remaining file lies strictly inside the new one, for
                    // example 10:01–10:02 inside a new 10:00–10:05. Those files and rows are
                    // removed and the new file is kept.
                    Logger.TraceInformation("We will reindex {0} because we found no larger file: \n{1}", fileName, videoFiles.StringJoin("\n"));
                    foreach (VideoFile videoFile in videoFiles)
                    {
                        try
                        {
                            File.Delete(Path.Combine(videoFile.Drive, videoFile.Path));
                        }
                        catch (Exception ex)
                        {
                            Logger.TraceError(ex, "Exception while trying to delete file " + Path.Combine(videoFile.Drive, videoFile.Path));
                        }
                    }

                    db.DeleteVideoFiles(videoFiles);
                }
                else
                {
                    // A file that strictly contains the new one wins: an existing 09:59–10:06
                    // rejects a new 10:00–10:05.
                    if (videoFiles.Any(x => x.StartTime < fileStartTime && x.EndTime > fileEndTime))
                    {
                        Logger.TraceInformation("We won't reindex {0} because we found a larger file: \n{1}", fileName, videoFiles.StringJoin("\n"));
                        return false;
                    }

                    // Any other mix, such as a partial overlap of 09:58–10:02 with a new
                    // 10:00–10:05, throws. ReindexFile catches this, deletes the new file and sets
                    // m_fOverlapError.
                    Logger.TraceWarning(new TraceEntry("File {0} is overlapping with some file, aborting operation", fileName)
                    {
                        DetailedMessage = "StartTime:{0:} EndTime:{1} OverlappingFiles:\n{2}",
                        DetailedMessageArguments = new object[]
                        {
                            fileStartTime.ToString("dd/MM/yyyy HH:mm:ss.fff"),
                            fileEndTime.ToString("dd/MM/yyyy HH:mm:ss.fff"),
                            videoFiles.StringJoin("\n")
                        }
                    });

                    throw new InvalidOperationException("File " + fileName + " is overlapping with some file, aborting operation");
                }
            }

            // Also returned when no other file of the source was found in the range.
            return true;
        }

        /// <summary>
        /// Split Recordings Events from other
        /// </summary>
        protected static List<IG64Event> SplitCollectionEvents(IEnumerable<IG64Event> source, List<IG64Event> listRecordings)
        {
            // listRecordings is appended to, never cleared, and source is enumerated once.
            Guard.ArgumentNotNull(listRecordings, "listRecordings");

            var eventsToReindex = new List<IG64Event>();
            foreach (var collectionEvent in source)
            {
                // MotionStart and MotionStop go to listRecordings; every other event is returned,
                // in its original order.
                if (recordingTypes.Contains(collectionEvent.Type) == false)
                {
                    eventsToReindex.Add(collectionEvent);
                }
                else
                {
                    listRecordings.Add(collectionEvent);
                }
            }

            return eventsToReindex;
        }

        /// <summary>
        /// Fix the missing  3001 rounding problem
        /// </summary>
        protected List<TransferSequence> CheckAndCleanOverlapSequence(List<TransferSequence> sequences)
        {
            // Two sequences whose starts and whose ends each differ by at most 3000 ms are treated
            // as the same sequence, and the later one is dropped.
            const int millisecondsToIgnoreOverlap = 3000;
            // The caller's list is sorted in place, and the kept entries are the caller's own
            // objects, so widening a kept sequence also changes it in the input.
            var cleanedSequence = new List<TransferSequence>();

            //First of all, sort the sequences by start timestamp
            sequences.Sort(DateTimeRange.DateTimeRangeComparison);

            // Each sequence is compared only with the last kept one.
            foreach (TransferSequence newSequence in sequences)
            {
                // If this is the first sequence
                if (cleanedSequence.Count == 0)
                {
                    cleanedSequence.Add(newSequence);
                    continue;
                }

                // Skip these sequences if there are almost equal
                if (AlmostEqualOrEqual(cleanedSequence.Last().StartTime, newSequence.StartTime, millisecondsToIgnoreOverlap)
                    && AlmostEqualOrEqual(cleanedSequence.Last().EndTime, newSequence.EndTime, millisecondsToIgnoreOverlap))
                    continue;

                // If this sequence starts when the last cleaned one ends, extend the
                // cleaned sequence
                if (AlmostEqualOrEqual(newSequence.StartTime, cleanedSequence.Last().EndTime, (5 * 1000)))
                {
                    // A start within 5 s of the last kept end merges the two. For example, kept
                    // 10:00–10:10 and next 10:10:04–10:20 give 10:00–10:20.
                    cleanedSequence.Last().EndTime = newSequence.EndTime;
                    continue;
                }

                // If this sequence ends when the last cleaned one starts, extend the
                // cleaned sequence back
                if (AlmostEqualOrEqual(newSequence.EndTime, cleanedSequence.Last().StartTime, (5 * 1000)))
                {
                    // An end within 5 s of the last kept start moves the kept start back to the
                    // new sequence's start.
                    cleanedSequence.Last().StartTime = newSequence.StartTime;
                    continue;

                    //If not, and if we are working with sequences with a boundary, just ignore
                    //all sequences that are shorter than 2 seconds
                }

                // A sequence that merges with nothing is kept only when SpanBetweenBoundaries is
                // at least 2000 ms; shorter ones are dropped.
                if (newSequence.SpanBetweenBoundaries.TotalMilliseconds >= 2000)
                {
                    cleanedSequence.Add(newSequence);
                }
            }

            return cleanedSequence;
        }

        /// <summary>
        /// TimeHelper.AbsoluteValue makes the argument order irrelevant. The test is inclusive, so
        /// a gap of exactly the threshold counts as equal.
        /// </summary>
        private static bool AlmostEqualOrEqual(DateTime firstDate, DateTime secondDate, int millisecondsToIgnoreOverlap)
        {
            if (TimeHelper.AbsoluteValue(firstDate - secondDate).TotalMilliseconds <= millisecondsToIgnoreOverlap)
                return true;
            return false;
        }

        /// <summary>
        /// Undoes a file that OnFileCreated opened but OnFileClosed never closed; it returns
        /// immediately when no file is open.
        /// </summary>
        protected void CleanCurrentExportFileInfo()
        {
            if (m_currentExportFileInfo == null)
                return;

            //A file was opened but no end of file was received.
            //Connection probably lost...
            //Clean disk and DB.

            Logger.TraceInformation("A file got opened but never got closed, we most likely lost connection, cleaning disk and DB");
            // The ids of the open file form a source that is queried over the full time range; the
            // results are then filtered by exact path.
            UniqueSource sql = new UniqueSource(m_currentExportFileInfo.CollectionGuid,
                                                m_currentExportFileInfo.EncoderGuid, m_currentExportFileInfo.UsageGuid, m_currentExportFileInfo.OriginGuid,
                                                m_currentExportFileInfo.MediaTypeGuid, (int)OriginType.ArchiveTransfer);
            List<VideoFile> invalidfiles = GlobalArchiveTransferContext.TransferStatusPersistence.GetVideofiles(sql, DateTime.MinValue, DateTime.MaxValue).Where(video => video.Path.Equals(m_currentExportFileInfo.Filename)).ToList();

            // First() throws if no row matched the path.
            Logger.Assert(invalidfiles.Count != 0, string.Format("Could not retreive videoFile {0} from the DB", m_currentExportFileInfo.Filename));
            Logger.Assert((invalidfiles.Count < 2), string.Format("Found multiple entries for videoFile {0} in the DB", m_currentExportFileInfo.Filename));

            VideoFile fileToDelete = invalidfiles.First();
            Logger.Assert(!File.Exists(fileToDelete.Path), string.Format("The file {0} will be removed from the database but still remain in the folder.", fileToDelete.Path));
            try
            {
                // A database failure is logged and swallowed. Only the row is deleted here, not
                // the file on disk.
                GlobalArchiveTransferContext.TransferStatusPersistence.DeleteVideoFiles(invalidfiles);
            }
            catch (Exception ex)
            {
                Logger.TraceInformation(ex, "unable to delete invalid video files {0} from database", fileToDelete.Path);
            }

            // Cleared even when the delete failed, so the next OnFileCreated starts with no
            // current file.
            m_currentExportFileInfo = null;
        }

        //Remove all ExportRange outside of the retention period. Also shrink range that start outside of the period
        protected void RemoveRangeOutsideOfTheRetentionPeriod(ExportRanges exportRanges, int retentionPeriod)
        {
            // A period of -1 disables retention filtering entirely.
            if (retentionPeriod == -1) return;

            // The cutoff is the current UTC time minus the period in days. For example, with 30
            // days, ranges ending more than 30 days ago are removed and earlier starts are moved
            // up to the cutoff. Range objects are modified in place.
            var retentionDate = DateTime.UtcNow - TimeSpan.FromDays(retentionPeriod);

            var newExportRanges = new ExportRanges();
            foreach (var owners in exportRanges)
            {
                // remove ranges outside of the retention period and shrink ranges that start before the retention period
                foreach (var dtr in owners.Ranges.ToList())
                {
                    // Ranges is walked through a ToList copy, so removing from it inside the loop
                    // is allowed. A range ending exactly at the cutoff is kept.
                    if (dtr.EndTime < retentionDate)
                    {
                        // delete
                        owners.Ranges.Remove(dtr);
                    }
                    else if (dtr.StartTime < retentionDate)
                    {
                        // truncate
                        dtr.StartTime = retentionDate;
                    }
                }

                // remove empty ownersRanges
                if (!owners.Ranges.Any())
                {
                    // Owners left with no range are collected in a second ExportRanges and removed
                    // from exportRanges after the loop, because exportRanges is being enumerated
                    // here.
                    newExportRanges.Add(owners.Owner, owners.Source, null);
                }
            }

            // because we are altering the collection when iterating for an unknown reason....
            newExportRanges.ToList().ForEach(er => exportRanges.Remove(er.Owner, er.Source));
        }

        // This is a function to build a Dictionary in the context of a cancellation token.
        // It is used in many case and the code was repeated.
        protected Dictionary<CommonUniqueSource, HashSet<DateTimeRange>> BuildOwnedSequenceEndTimeBySourceDictionary(ExportRanges exportRanges, CancellationToken cancelToken)
        {
            // Runs one background task per owner/source in exportRanges. Each task queries the
            // owned sequences over that source's overall span, widened by 5 s on each side, and
            // the results are merged into one dictionary.
            var tasks = new List<Task>();

            var ownedSequenceBySource = new ConcurrentDictionary<CommonUniqueSource, HashSet<DateTimeRange>>();

            // Min and Max throw on an owner whose Ranges is empty. For example, ranges 10:00–10:10
            // and 10:30–10:40 are queried as 09:59:55–10:40:05.
            foreach (var item in exportRanges.Select(ownerRanges => new { ownerRanges, rangeToQuery = new DateTimeRange(ownerRanges.Ranges.Min(y => y.StartTime) - new TimeSpan(0,0,5), ownerRanges.Ranges.Max(y => y.EndTime) + new TimeSpan(0,0,5)) })
                .Select(c => new { c, sourceSql = new UniqueSource(c.ownerRanges.Source.Collection, c.ownerRanges.Source.Encoder, c.ownerRanges.Source.Usage, c.ownerRanges.Source.Origin, c.ownerRanges.Source.MediaType, (int)c.ownerRanges.Source.OriginType)})
                .Select(x => new { x, source = x.c.ownerRanges.Source }))
            {
                // Exceptions inside a task are logged and swallowed, so a source whose query fails
                // simply gets no entry.
                var bgworker = new Task(() =>
                {
                    try
                    {
                        var asyncResult = GlobalArchiveTransferContext.TransferStatusPersistence.GetSequences(item.x.sourceSql, item.x.c.rangeToQuery.StartTime, item.x.c.rangeToQuery.EndTime);
                        if (asyncResult == null)
                        {
                            if (Logger.IsWarningEnabled)
                                Logger.TraceWarning("asyncResult is not a valid AsyncResult<IList<TransferSequence>>.");
                        }
                        else if (asyncResult.Count == 0)
                        {
                            if (Logger.IsInformationEnabled)
                                Logger.TraceInformation(string.Format("No owned sequence for UniqueSource: {0} in Range starting from: {1} To: {2}",
                                    item.x.sourceSql, item.x.c.rangeToQuery.StartTime, item.x.c.rangeToQuery.EndTime));
                        }
                        else
                        {
                            // Every returned sequence of a source is added to that source's set,
                            // creating the set on first use.
                            asyncResult.ForEach(x => ownedSequenceBySource.AddOrUpdate(
                                item.source,
                                new HashSet<DateTimeRange> { new DateTimeRange(x.StartTime, x.EndTime) },
                                oldValue =>
                                {
                                    oldValue.Add(new DateTimeRange(x.StartTime, x.EndTime));
                                    return oldValue;
                                }));
                        }
                    }
                    catch (Exception ex)
                    {
                        if (Logger.IsErrorEnabled)
                            Logger.TraceError(ex, "Error during asynchronous BuildOwnedSequenceEndTimeBySourceDictionary()");
                    }
                });

                tasks.Add(bgworker);
                bgworker.Start();
            }

            // Waits for every task. Cancelling the token makes WaitAll throw
            // OperationCanceledException without stopping the tasks.
            Task.WaitAll(tasks.ToArray(), cancelToken);

            // Copied into a plain Dictionary for the caller.
            return ownedSequenceBySource.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        /// <summary>
        /// Reindex the G64 files that have been recorded, until no monitoring thread for the
        /// transfer. Update markers at the same time.
        /// </summary>
        protected virtual void ReindexFile(ExportFileInfo fileinfo, Guid archiveSource)
        {
            // Resolves the source as OnFileCreated does, with the same origin-type rule on a cache
            // miss; unlike OnFileCreated, it caches only valid sources.
            var uniqueSource = m_differentSources.FirstOrDefault(src => src.Collection == fileinfo.CollectionGuid && src.Encoder == fileinfo.EncoderGuid && src.Usage == fileinfo.UsageGuid && src.Origin == fileinfo.OriginGuid && src.MediaType == fileinfo.MediaTypeGuid);
            if (uniqueSource == null)
            {
                Logger.TraceWarning("The file's source ({0}) wasn't previously fetched from the DB", fileinfo.Filename);
                uniqueSource = GlobalArchiveTransferContext.TransferStatusPersistence.GetUniqueSource(fileinfo.CollectionGuid,
                    fileinfo.EncoderGuid, fileinfo.UsageGuid, fileinfo.OriginGuid, fileinfo.MediaTypeGuid,
                    m_config.ArchiveTransferType == ArchiverEntities.TransferGroup.Type.FileAccessManager
                        ? (int)OriginType.ArchiveTransferFam
                        : (int)OriginType.ArchiveTransfer);

                if (uniqueSource != null && uniqueSource.IsValid())
                {
                    m_differentSources.Add(uniqueSource);
                }
            }

            // Matched by exact path. Because the entry is removed, a second close of the same file
            // returns early without doing anything.
            var trickledVideo = m_videoFiles.FirstOrDefault(x => x.Path == fileinfo.Filename);

            if (trickledVideo != null)
            {
                m_videoFiles.Remove(trickledVideo);
            }
            else
            {
                //This means this file matched prerequisites for indexing, but was already registered previously
                return;
            }


            // Without a valid source, the branch at the end deletes the file and its row, and no
            // marker is updated.
            if (uniqueSource != null && uniqueSource.IsValid())
            {
                DateTime fileEndTime;
                long fileSize;
                DateTime fileStartTime;

                try
                {
                    // The start time comes from the header when present and is otherwise scanned
                    // from the frames. The end time is always scanned, and the size is read while
                    // the reader is open.
                    using (IG64ArchiveReader reader = ArchiveFile.OpenG64Archive(fileinfo.Filename))
                    {
                        fileSize = new FileInfo(fileinfo.Filename).Length;
                        fileStartTime = reader.Header.StartTimeUtc ??
                                        ArchiveFileHelper.FindRealStartTime(reader, G64FrameType.Any);
                        fileEndTime = ArchiveFileHelper.FindRealEndTime(reader, G64FrameType.Any);
                    }
                }
                catch (FileNotFoundException)
                {
                    //File was deleted by the export.. it can happen if no frame were written in the file
                    //and the export did not generate a header 
                    Logger.TraceWarning("Trying to reindex a deleted file.\n" +
                                        " - File size: {0}\n" +
                                        " - File name: {1}\n" +
                                        " - If no frame was written in the file, it could be deleted by the archive writer.",
                                        trickledVideo.Size, fileinfo.Filename);
                    GlobalArchiveTransferContext.TransferStatusPersistence.DeleteVideoFiles(trickledVideo.ObjectToList());
                    return;
                }

                // A MinValue start or a MaxValue end is treated as an unusable file. The file and
                // its row are dropped and the marker is not advanced.
                if (fileStartTime == DateTime.MinValue || fileEndTime == DateTime.MaxValue)
                {
                    Logger.TraceInformation("Invalid subfile {0}, this file contains {1}->{2}", fileinfo.Filename, fileStartTime, fileEndTime);

                    // delete physical file
                    if (File.Exists(fileinfo.Filename))
                    {
                        File.Delete(fileinfo.Filename);
                    }
                    // remove file from the database.
                    GlobalArchiveTransferContext.TransferStatusPersistence.DeleteVideoFiles(trickledVideo.ObjectToList());
                    return;
                }

                try
                {
                    // On acceptance, the row receives the real end time and size. On rejection,
                    // such as a duplicate or a shorter file, the new file and its row are removed
                    // instead.
                    if (TryToAvoidFileOverlaps(uniqueSource, fileStartTime, fileEndTime, fileinfo.Filename))
                    {
                        trickledVideo.UpdateEndTimeAndSize(fileEndTime, fileSize);
                        GlobalArchiveTransferContext.TransferStatusPersistence.UpdateVideoFile(trickledVideo);

                        // on va chercher les le 5 derniers mile seconds pour eviter d'avoir des problemes
                        // d'arondissement car sql server a une precision de 3.33 ms
                        var sqlTimeSpanAccuracy = new TimeSpan(0, 0, 0, 0, 4);

                        // Keeps events earlier than fileEndTime plus 4 ms. With an end of
                        // 10:05:00.000, an event at 10:05:00.003 is kept and one at 10:05:00.004
                        // is not.
                        var result = fileinfo.Events.Where(x => x.Timestamp - fileEndTime < sqlTimeSpanAccuracy)
                                             .Select(trickledEvent =>
                                                     new DbEvent(uniqueSource, (int)trickledEvent.Type,
                                                                                           trickledEvent.Timestamp, trickledEvent.Value, trickledEvent.Note, trickledEvent.XmlData))
                                             .ToList();

                        // When some events fall after the end, the latest ForcedStop or
                        // UnchangedPeriod of the whole event list, if any, is copied to the end
                        // time with value 0 and an empty note and data.
                        if (result.Count < fileinfo.Events.Count)
                        {
                            // Trouver le dernier event
                            var lastEvent = fileinfo.Events.OrderBy(x => x.Timestamp).LastOrDefault(x => x.Type == ArchiverEventType.ForcedStop || x.Type == ArchiverEventType.UnchangedPeriod);

                            // Ajouter un event artificiel si necessaire. (ne figure pas dans le fichier .g64)
                            if (lastEvent != null)
                            {
                                result.Add(new DbEvent(uniqueSource, (int)lastEvent.Type, fileEndTime, 0, "", ""));
                            }
                        }

                        // Add events
                        if (result.Any())
                        {
                            GlobalArchiveTransferContext.TransferStatusPersistence.AddEvents(result);
                        }

                        // On considere que un sous fichier contient un event de recording ssi le type de media du fichier est video
                        // Est il pertinent -> Les fichiers audio n'ont pas d'events d'enregistrement
                        if (fileinfo.MediaTypeGuid == StreamingType.Video)
                        {
                            // add recording events that came before the end of the subfile (trick for clips not a clean second)
                            var recordingEvents = m_listRecordingEvents.Where(y => y.Timestamp <= fileEndTime).Select(x =>
                                new DbEvent(uniqueSource, (int)x.Type, x.Timestamp, x.Value, x.Note, x.XmlData)).ToList();

                            // Pending motion events up to the file end are stored under this
                            // file's source and then dropped from the list; later events wait for
                            // a following video file.
                            GlobalArchiveTransferContext.TransferStatusPersistence.AddEvents(recordingEvents);
                            m_listRecordingEvents.RemoveAll(y => y.Timestamp <= fileEndTime);
                        }
                    }
                    else
                    {
                        // The file overlap another one or something
                        if (File.Exists(fileinfo.Filename))
                        {
                            File.Delete(fileinfo.Filename);
                        }

                        GlobalArchiveTransferContext.TransferStatusPersistence.DeleteVideoFiles(trickledVideo.ObjectToList());
                    }
                }
                catch (InvalidOperationException)
                {
                    // SQL error, it means we are overlapping but we don't know why.
                    // Delete the new file, but we should set an error status to the transfer.

                    if (File.Exists(fileinfo.Filename))
                    {
                        File.Delete(fileinfo.Filename);
                    }
                    GlobalArchiveTransferContext.TransferStatusPersistence.DeleteVideoFiles(trickledVideo.ObjectToList());
                    // The flag records that the transfer hit an unexplained overlap; the reindex
                    // itself continues to the marker update.
                    m_fOverlapError = true;
                }

                // This also runs after the file was rejected or deleted for overlap, so the marker
                // still advances past this file.
                if (fileEndTime != DateTime.MinValue)
                {
                    // update marker in db witch each subfile
                    // we hope that reindex file in identical to add all in db at the end (with the MarkersLoading thread killed)
                    var marker = m_markers.FirstOrDefault(x => x.CollectionId == fileinfo.CollectionGuid &&
                                                               x.EncoderId == fileinfo.EncoderGuid &&
                                                               x.UsageId == fileinfo.UsageGuid &&
                                                               x.OriginId == fileinfo.OriginGuid &&
                                                               x.MediaTypeId == fileinfo.MediaTypeGuid &&
                                                               x.ArchiveSourceId == archiveSource);

                    // The marker must match all five ids and the archive source. Its completion
                    // time becomes the file end plus MinTimeBetweenFramesMs, so an end of
                    // 10:05:00.000 gives 10:05:00.005.
                    if (marker != null)
                    {
                        Logger.TraceInformation("Updating marker {0} with CompletionTime={1}", marker, fileEndTime);
                        Callflow.Execute(GlobalArchiveTransferContext.TransferStatusPersistence.UpdateTransferMarker(marker, fileEndTime.AddMilliseconds(MinTimeBetweenFramesMs)));
                    }
                    else
                    {
                        Logger.TraceWarning("Could not find the marker of owner {0} in list\n - {1}", archiveSource, m_markers.StringJoin("\n - "));
                    }
                }
            }
            else
            {
                // The file is removed from disk if present and its row deleted; the marker is not
                // updated.
                Logger.TraceWarning("Could not get the uniqueSource for reindexing archive files coll:{0} media:{1}", fileinfo.CollectionGuid, fileinfo.MediaTypeGuid);

                // delete the physical file, in the hope it was a valid file, it could be retrieved from an other transfer
                if (File.Exists(fileinfo.Filename))
                {
                    File.Delete(fileinfo.Filename);
                }

                // remove file from the database.
                GlobalArchiveTransferContext.TransferStatusPersistence.DeleteVideoFiles(trickledVideo.ObjectToList());
            }
        }
    }
}
