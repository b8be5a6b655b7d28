/*
 * Imports one media file into an archive collection as an enumerator of continuations that the
 * base importer drives. It checks that the file can be read, then asks a per-file importer service
 * for the media dates and streams. It reserves an origin guid whose time range does not overlap
 * earlier import sets, prepares destination files for video and, when possible, audio, and runs
 * the import on the service. Finally it writes the resulting files and events to persistence. Each
 * remote call is begun with a continuation callback, yielded, then ended, so the steps resume in
 * order. Origin guids in use are shared by all instances in a static list under a lock. Every
 * failure exit after the service lookup goes through Cleanup, which releases the guid and deletes
 * any files allocated so far.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.IO;
using System.Linq;
using System.Threading;
using Lantedor.Archiver.ArchiveTransfer.ArchiveImporter.MediaImporterService;
using Lantedor.Archiver.ArchiveTransfer.Common;
using Lantedor.Archiver.Database.Data;
using Lantedor.Concurrency;
using Lantedor.Net.Streaming;
using Lantedor.ServiceModel;
using Lantedor.Video.IO.Helpers;
using Lantedor.Media.Export;
using Lantedor.VideoSurveillance.Archiving.DiskManagement;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Resources;
using UniqueSource = Lantedor.Archiver.Database.Data.UniqueSource;

namespace Lantedor.Archiver.ArchiveTransfer.ArchiveImporter
{
    /// <summary>
    /// Represents an archive import operation
    /// </summary>
    public class ImportArchiveImporter : ArchiveImporter
    {
        /// <summary>
        /// Event kind numbers written by UpdatePersistence: LiveEvent at both ends of the imported
        /// range, FrameMarkerEvent at its start and NoFrameMarkerEvent at its end.
        /// </summary>
        private const int LiveEvent = 2;
        private const int FrameMarkerEvent = 7;
        private const int NoFrameMarkerEvent = 8;
        /// <summary>
        /// Passed as the last argument both when building the UniqueSource lookup keys and when
        /// asking persistence for the video and audio sources.
        /// </summary>
        private const int ImportSourceSide = 6;

        /// <summary>
        /// Origin guids held by any running import in the process; static, so all instances share
        /// it, and guarded by s_lock. TakeAvailableImportGuidWithoutOverlap adds entries and
        /// ReleaseImportGuid, called from Cleanup, removes them.
        /// </summary>
        private static readonly List<Guid> s_listImportGuidsInUse = new List<Guid>();
        private static readonly object s_lock = new object();

        /// <summary>
        /// Full paths of the destination files allocated during the current Trickle run. On success
        /// they are joined into context.LastCreatedFiles; on failure AbortImport deletes them.
        /// </summary>
        private readonly List<string> m_importedFiles = new List<string>();
        private readonly ImportGroupConfig m_importConfig;
        private readonly IFileAllocator m_fileAllocator;
        private readonly BitRateComputation m_bitrateComp = new BitRateComputation();
        private CancellationTokenRegistration m_cancellationTokenRegistration;
        /// <summary>
        /// Length of the source file, used by OnTransferProgressEvent as the 100 percent mark; zero
        /// disables progress reporting.
        /// </summary>
        private long m_importFileSize;
        /// <summary>
        /// Last cumulative byte count reported by the service, so that only the new bytes since the
        /// previous event are fed into the bitrate computation.
        /// </summary>
        private long m_bitratePreviousSize;
        /// <summary>
        /// Taken from the stream config; Trickle also treats it as true for AVI files.
        /// </summary>
        private bool m_assumeDatesAsLocal;

        private string FileToImport { get; set; }
        /// <summary>
        /// Read from the global transfer context on each access rather than cached.
        /// </summary>
        private ITransferStatusPersistence Persistence { get { return GlobalArchiveTransferContext.TransferStatusPersistence; } }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="transferId">Unique identifier of the transfer</param>
        /// <param name="streamConfig">Configuration that describe the stream to export</param>
        /// <param name="config">Configuration that describe the transfer group</param>
        /// <param name="fileAllocator">The file allocator used to allocate file space</param>
        /// <param name="bucket">Speed control object for different imports</param>
        public ImportArchiveImporter(Guid transferId, ITransferStreamConfig streamConfig, ITransferGroupConfig config,
                                     IFileAllocator fileAllocator, LeakyBucket bucket)
            : base(transferId, streamConfig, config, bucket, null, null)
        {
            // The as cast yields null when config is not an ImportGroupConfig, which the guard
            // below then checks.
            m_importConfig = config as ImportGroupConfig;

            Guard.ArgumentNotNull(m_importConfig, "importConfig");

            // The stream id is used directly as the path of the file to import.
            FileToImport = streamConfig.StreamId;
            m_fileAllocator = fileAllocator;

            var importStreamConfig = streamConfig as ImportStreamConfig;

            // A missing stream config, or one that is not an ImportStreamConfig, leaves this
            // false.
            m_assumeDatesAsLocal = importStreamConfig != null && importStreamConfig.AssumeDatesAsLocal;
        }

        /// <summary>
        /// Allows the derived type to control how the export enumerator is generated and limits control of the importer base class.
        /// </summary>
        /// <param name="mCancelToken">Cancellation token</param>
        /// <param name="context">ArchiveTransfer context informations</param>
        /// <param name="bucket">Bucket used for bandwidth throttling</param>
        /// <returns>Yield-Return enumerator for producing file write continuations</returns>
        protected override IEnumerator<IContinuation> Trickle(CancellationToken mCancelToken, IArchiveTransferContext context, LeakyBucket bucket)
        {
            // Cleared first so that LastCreatedFiles and AbortImport only see files from this run.
            m_importedFiles.Clear();

            var collectionGuid = m_importConfig.Id;
            var usageGuid = m_importConfig.Id;
            var encoderGuid = StreamingType.Archiving;
            var importSetGuid = m_config.Id;

            Guard.NotEmptyGuid(importSetGuid, "importSetGuid");
            Guard.NotEmptyGuid(collectionGuid, "collectionGuid");

            // Stays empty until a guid is reserved, and Cleanup only releases a non-empty guid, so
            // exits before the reservation release nothing.
            Guid originGuid = Guid.Empty;
            long totalBytesCopied = 0;
            IFileImporterService fileImporter = null;

            // The lambda captures the fileImporter variable, not its value, so a cancel that comes
            // before the service exists does nothing and a later cancel aborts the running service
            // import.
            Action abortCancelAction = () =>
            {
                if (fileImporter != null)
                {
                    fileImporter.AbortImport();
                }
            };

            long videoBytesCopied = 0;
            long audioBytesCopied = 0;
            // Stays null when audio is unsupported, has invalid dates or its destination could not
            // be prepared; this decides the audio path passed to StartImport.
            VideoFile audioDstFile = null;

            bool assumeDatesAsLocal = false;
            // True whenever the file has audio that will not end up in the archive. It is passed
            // to StartImport and later sends the source file to FailedAudioImports instead of
            // deleting it.
            bool importAudio = false;

            // Only logs the lost connection; the same handler is passed to GetFileService and
            // later to TerminateService.
            EventHandler<ServiceLostEventArgs> serviceLostHandler = (sender, e) =>
            {
                Logger.TraceError("Connection lost to FileImporterService for import: {0}", this.FileToImport);
            };

            // Kept in a field so Cleanup can dispose the registration on every path that reaches
            // it.
            m_cancellationTokenRegistration = mCancelToken.Register(abortCancelAction);
            m_bitrateComp.Reset();
            m_bitratePreviousSize = 0;
            // The result starts as success; each later failure overwrites the code and message
            // before leaving.
            context.TransferResult = new ArchiveTransferResult(TransferResultCode.Succeeded, String.Empty, false);

            // Set to true only when the collection had no earlier import sets; failure cleanup
            // deletes the sources only in that case.
            bool sourcesCreated = false;
            UniqueSource videoSource = null;
            UniqueSource audioSource = null;
            // Keyed by the source hash code; the values left in it at the end are reported through
            // RaiseSourcesImported.
            var sourcesByHash = new Dictionary<int, UniqueSource>();

            if (String.IsNullOrEmpty(FileToImport) || !File.Exists(FileToImport))
            {
                context.TransferResult.Code = TransferResultCode.FileCannotBeOpened;
                context.TransferResult.Exception = TLanguage.GetString(ST.ArchiveTransferFileDoesNotExist, FileToImport);
                yield break;
            }

            try
            {
                var fileInfo = new FileInfo(FileToImport);
                // Keep VideoDateAsLocalTime property only for AVI, otherwise it will break old archives for older cameras that have a wrong timezone
                assumeDatesAsLocal = m_assumeDatesAsLocal || fileInfo.Extension.IndexOf("avi", StringComparison.InvariantCultureIgnoreCase) >= 0;
                // To force UnauthorizedAccess
                fileInfo.OpenRead().Dispose();
                // The full file length, passed to PrepareDestinationFile as the approximate
                // destination size; it is not a running byte count.
                totalBytesCopied = fileInfo.Length;
                m_importFileSize = fileInfo.Length;
            }
            catch (Exception)
            {
                context.TransferResult.Code = TransferResultCode.FileCannotBeOpened;
                context.TransferResult.Exception = TLanguage.GetString(ST.ArchiveTransferCannotReadFile, FileToImport);
                Cleanup(originGuid, fileImporter, serviceLostHandler, videoSource, audioSource, sourcesCreated, false);
                yield break;
            }

            // One importer service per file; a null result ends the import as Failed.
            fileImporter = FileImporterServiceHelpers.GetFileService(FileToImport, serviceLostHandler);
            if (fileImporter == null)
            {
                Logger.TraceError("Failed to create FileImporterService for import: {0}", this.FileToImport);
                context.TransferResult.Code = TransferResultCode.Failed;
                context.TransferResult.Exception = TLanguage.GetString(ST.FailedToCreateFileImporterService, FileToImport);
                Cleanup(originGuid, fileImporter, serviceLostHandler, videoSource, audioSource, sourcesCreated, false);
                yield break;
            }

            var asyncContinuation = new AsyncContinuation();
            // The delegate lets ServiceProxy begin the call asynchronously; the yield below
            // suspends this enumerator until the callback fires, and EndCallWithResult then gives
            // the response.
            var getImportingFileInfoFunc = (Func<bool, string, ImportFileInfo>)fileImporter.GetImportingFileInfo;
            IAsyncResult importInfoAsyncCall = ServiceProxy.BeginCall(getImportingFileInfoFunc, assumeDatesAsLocal, context.Timezone.Id,
                asyncContinuation.Callback, null);
            yield return asyncContinuation;

            FileImporterServiceHelpers.ServiceResponse<ImportFileInfo> result =
                    FileImporterServiceHelpers.EndCallWithResult<ImportFileInfo>(importInfoAsyncCall);

            var mediaInfo = result.result;

            // Because of the short-circuit, mediaInfo is only read when the call itself succeeded.
            if (!result.success || !mediaInfo.IsFileOpened)
            {
                string msg = string.Empty;

                if (result.exception != null)
                {
                    msg = string.Format("{0} : {1}", result.exception.Message,
                        result.exception.InnerException != null ? result.exception.InnerException.Message : "");
                }

                Logger.TraceError("Failed to read video file for import: {0} {1}", this.FileToImport, msg);

                context.TransferResult.Code = TransferResultCode.FileCannotBeOpened;
                context.TransferResult.Exception = TLanguage.GetString(ST.ArchiveTransferFileCannotBeOpened, FileToImport);
                Cleanup(originGuid, fileImporter, serviceLostHandler, videoSource, audioSource, sourcesCreated, false);
                yield break;
            }

            if (!mediaInfo.IsVideoStreamPresent)
            {
                Logger.TraceError("Import video file does not contain any supported video: {0}", this.FileToImport);
                context.TransferResult.Code = TransferResultCode.FileCannotBeOpened;
                context.TransferResult.Exception = TLanguage.GetString(ST.ArchiveTransferFileCannotBeOpened, FileToImport);
                Cleanup(originGuid, fileImporter, serviceLostHandler, videoSource, audioSource, sourcesCreated, false);
                yield break;
            }

            if (!mediaInfo.ValidDatesAndDurations)
            {
                Logger.TraceError("Import video file contains invalid dates: {0}  video start date: {1} video end date: {2}", this.FileToImport, mediaInfo.VideoStartDate, mediaInfo.VideoEndDate);
                context.TransferResult.Code = TransferResultCode.FileCannotBeOpened;
                context.TransferResult.Exception = TLanguage.GetString(ST.ArchiveTransferFileCannotBeOpened, FileToImport);
                Cleanup(originGuid, fileImporter, serviceLostHandler, videoSource, audioSource, sourcesCreated, false);
                yield break;
            }

            bool audioIsSupported = mediaInfo.IsAudioSupported;

            // Audio that exists but is unsupported is flagged right away, and only the video is
            // imported.
            importAudio = mediaInfo.IsAudioStreamPresent && !audioIsSupported;
            if (importAudio)
            {
                Logger.TraceWarning("import file {0} contains audio, but we do not support it. Only the video will be imported. The original file will be moved to FailedAudioImports", this.FileToImport);
            }

            DateTime videoStartDate = mediaInfo.VideoStartDate;
            DateTime videoEndDate = mediaInfo.VideoEndDate;
            DateTime audioStartDate = mediaInfo.AudioStartDate;
            DateTime audioEndDate = mediaInfo.AudioEndDate;

            // The import range starts as the video range and is widened to cover the audio when
            // audio is supported. For example, video 10:00 to 10:30 with audio 09:59 to 10:31
            // gives 09:59 to 10:31.
            DateTime importationStartDate = videoStartDate;
            DateTime importationEndDate = videoEndDate;

            if (audioIsSupported)
            {
                importationStartDate = (DateTime.Compare(videoStartDate, audioStartDate) < 0)
                                         ? videoStartDate
                                         : audioStartDate;
                importationEndDate = (DateTime.Compare(videoEndDate, audioEndDate) > 0) ? videoEndDate : audioEndDate;
            }

            // Reserves an origin guid for the whole import range; an empty guid means the range
            // overlaps an existing import set.
            originGuid = TakeAvailableImportGuidWithoutOverlap(collectionGuid, importSetGuid, importationStartDate,
                                                               importationEndDate);
            if (originGuid == Guid.Empty)
            {
                Logger.TraceError("Import video file {0} is overlapping with another archive", FileToImport);
                context.TransferResult.Code = TransferResultCode.ArchiveTransferInvalidSet;
                context.TransferResult.Exception = TLanguage.GetString(ST.ArchiveTransferFileCannotBeOpened, FileToImport);
                Cleanup(originGuid, fileImporter, serviceLostHandler, videoSource, audioSource, sourcesCreated, false);
                yield break;
            }
            
            Logger.TraceInformation("Import set informations: CollectionId={0} StartTime={1} EndTime={2} GeneratedGuid:{3} Origin:{4} TotalSize:{5}"
                , collectionGuid, importationStartDate, importationEndDate, importSetGuid, originGuid, totalBytesCopied);

            // Cancellation is checked here, before any destination file is allocated; a cancel
            // after this point goes through abortCancelAction instead.
            if (mCancelToken.IsCancellationRequested)
            {
                context.TransferResult.Code = TransferResultCode.Canceled;
                context.TransferResult.Exception = TLanguage.GetString(ST.UserCanceled, FileToImport);
                Cleanup(originGuid, fileImporter, serviceLostHandler, videoSource, audioSource, sourcesCreated, false);
                yield break;
            }

            // The source is looked up by hash first and only fetched from persistence on a miss.
            var videoSourceKey = new UniqueSource(collectionGuid, usageGuid, encoderGuid, originGuid, StreamingType.Video, ImportSourceSide);

            if (!sourcesByHash.TryGetValue(videoSourceKey.GetHashCode(), out videoSource))
            {
                // Checked after the guid reservation, against the import sets already in the
                // database for this collection.
                sourcesCreated = !Persistence.GetPreviousImportSetGuids(collectionGuid).Any();
                videoSource = Persistence.GetUniqueSource(collectionGuid, usageGuid, encoderGuid, originGuid, StreamingType.Video, ImportSourceSide);
                // Stored under the hash of the source returned by persistence, not the hash of the
                // lookup key.
                sourcesByHash.Add(videoSource.GetHashCode(), videoSource);
            }

            if (audioIsSupported)
            {
                // A missing start or end, or a zero-length audio range, means the audio cannot be
                // placed. No audio destination is prepared and the file counts as a failed audio
                // import.
                if (audioStartDate == DateTime.MinValue || audioEndDate == DateTime.MinValue || audioStartDate == audioEndDate)
                {
                    Logger.TraceWarning("Import file contains invalid audio dates. The original file will be moved to FailedAudioImports: {0} audio start date: {1} audio end date: {2}", this.FileToImport, audioStartDate, audioEndDate);
                    importAudio = true;
                }
                else
                {
                    var audioSourceKey = new UniqueSource(collectionGuid, usageGuid, encoderGuid, originGuid, StreamingType.AudioIn, ImportSourceSide);

                    if (!sourcesByHash.TryGetValue(audioSourceKey.GetHashCode(), out audioSource))
                    {
                        audioSource = Persistence.GetUniqueSource(collectionGuid, usageGuid, encoderGuid, originGuid, StreamingType.AudioIn, ImportSourceSide);
                        sourcesByHash.Add(audioSource.GetHashCode(), audioSource);
                    }

                    // Prepare audio destination file
                    var audioFilePreparation = Callflow.CreateContinuation(
                        PrepareDestinationFile(context, audioSource, audioStartDate, audioEndDate, totalBytesCopied, fileImporter, serviceLostHandler));
                    yield return audioFilePreparation;
                    audioDstFile = audioFilePreparation.GetCallflowResult().Result as VideoFile;
                    if (audioDstFile == null)
                    {
                        Logger.TraceWarning("Error while importing audio of import file {0}. The original file will be moved to FailedAudioImports.", this.FileToImport);
                        // A failed audio preparation may have left a failure code in the context,
                        // so it is reset and only the video import goes on.
                        if (!context.TransferResult.Succeeded)
                        {
                            Logger.TraceWarning("Error while importing audio of import file {0}. {1} {2}.", this.FileToImport, context.TransferResult.Code, context.TransferResult.Exception);
                            // Reset the context, we will not abort the importation if we are just unable to import audio
                            context.TransferResult.Code = TransferResultCode.Succeeded;
                            context.TransferResult.Exception = String.Empty;
                        }
                        importAudio = true;
                    }
                }
            }

            // The video destination uses the video dates only, not the widened import range.
            var videoFilePreparation = Callflow.CreateContinuation(
                PrepareDestinationFile(context, videoSource, videoStartDate, videoEndDate, totalBytesCopied, fileImporter, serviceLostHandler));
            yield return videoFilePreparation;
            var videoDstFile = videoFilePreparation.GetCallflowResult().Result as VideoFile;

            // For its own failures, PrepareDestinationFile has already written the code and
            // message into the context, so here the error is only logged and cleaned up.
            if (videoDstFile == null)
            {
                Logger.TraceError("Error while importing file: {0}", FileToImport);
                Cleanup(originGuid, fileImporter, serviceLostHandler, videoSource, audioSource, sourcesCreated, false);
                yield break;
            }
            // An empty audio path tells StartImport there is no audio destination.
            string audioDstPath = audioDstFile == null ? string.Empty : audioDstFile.Path;

            // Subscribed before StartImport so that progress during the copy is reported; Cleanup
            // unsubscribes.
            fileImporter.TransferProgressEvent += OnTransferProgressEvent;

            asyncContinuation = new AsyncContinuation();
            var startImportFunc = (Func<string, string, bool, ImportationResults>)fileImporter.StartImport;
            // Video path, audio path (possibly empty) and the failed-audio flag go to the service,
            // which writes into the allocated destination files.
            IAsyncResult startImportAsyncCall = ServiceProxy.BeginCall(startImportFunc, videoDstFile.Path, audioDstPath, importAudio,
                asyncContinuation.Callback, null);
            yield return asyncContinuation;

            FileImporterServiceHelpers.ServiceResponse<ImportationResults> importResponse =
                    FileImporterServiceHelpers.EndCallWithResult<ImportationResults>(startImportAsyncCall);

            var importResults = importResponse.result;

            if (!importResponse.success || !importResults.VideoImported)
            {
                string msg = string.Empty;

                if (importResponse.exception != null)
                {
                    msg = string.Format("{0} : {1}", importResponse.exception.Message,
                        importResponse.exception.InnerException != null ? importResponse.exception.InnerException.Message : "");
                }

                context.TransferResult.Code = TransferResultCode.FileCannotBeOpened;
                context.TransferResult.Exception = TLanguage.GetString(ST.ArchiveTransferFileCannotBeOpened, FileToImport);
                Logger.TraceError("Error while importing file: {0} {1}", this.FileToImport, msg);
                Cleanup(originGuid, fileImporter, serviceLostHandler, videoSource, audioSource, sourcesCreated, false);
                yield break;
            }

            // Actual written sizes, used both for the persistence records and for the final stats.
            videoBytesCopied = importResults.VideoFileSize;
            audioBytesCopied = importResults.AudioFileSize;
            // Recomputed from the service's answer: true whenever the file has audio that the
            // service did not import, whatever the flag held before.
            importAudio = mediaInfo.IsAudioStreamPresent && !importResults.AudioImported;
            bool audioTruncated = importResults.AudioTruncated;

            // The audio is recorded only when it was imported and a destination file exists; a
            // truncated audio file is still recorded here.
            if (!importAudio && audioDstFile != null)
            {
                UpdatePersistence(audioDstFile, audioSource, importResults.RealAudioStartDate, importResults.RealAudioEndDate, audioBytesCopied);
            }

            // Failed or truncated audio downgrades the result to SucceededWithWarnings but does
            // not stop the video from being recorded.
            if (importAudio || audioTruncated)
            {
                context.TransferResult.Code = TransferResultCode.SucceededWithWarnings;
                context.TransferResult.Description = TLanguage.GetString(ST.ArchiveTransferAudioImportFailed);
                Logger.TraceWarning("Failed to import audio for file: {0}{1}", this.FileToImport, audioTruncated ? ", Audio truncated" : "");
            }

            // The video is recorded with the real start and end dates reported by the service, not
            // the dates read before the import.
            UpdatePersistence(videoDstFile, videoSource, importResults.RealVideoStartDate, importResults.RealVideoEndDate, videoBytesCopied);

            context.LastCreatedFiles = String.Join(";", m_importedFiles.ToArray());

            // A source whose audio was not imported is removed, so that only sources with data are
            // reported.
            if (importAudio && audioSource != null)
            {
                sourcesByHash.Remove(audioSource.GetHashCode());
            }

            RaiseSourcesImported(sourcesByHash.Values);

            var progress = 100;

            // success true: the guid is released, the registration disposed and the service
            // terminated, while the files and sources are kept.
            Cleanup(originGuid, fileImporter, serviceLostHandler, videoSource, audioSource, sourcesCreated, true);

            // Delete source file if copy succeeded
            if (m_importConfig.DeleteFileOnSuccess)
            {
                // With failed or truncated audio, the source file is moved into a
                // FailedAudioImports folder beside it instead of being deleted.
                if (importAudio || audioTruncated)
                {
                    var sourceInfo = new FileInfo(FileToImport);
                    if (sourceInfo.Exists)
                    {
                        // Create FailedAudioImport directory
                        if (sourceInfo.Directory != null)
                        {
                            // Builds "<source folder>\FailedAudioImports\" with a trailing
                            // backslash, so the file name can be appended directly.
                            string failedAudioDir = string.Format(@"{0}\{1}\", sourceInfo.Directory, "FailedAudioImports");
                            System.IO.Directory.CreateDirectory(failedAudioDir);
                            string fullFailedAudioFilePath = string.Format("{0}{1}", failedAudioDir,
                                                                           sourceInfo.Name);

                            // On a name clash a counter is added before the extension. For
                            // example, clip.avi becomes clip_1.avi, and if that also exists,
                            // clip_2.avi.
                            if (File.Exists(fullFailedAudioFilePath))
                            {
                                int fileIndex = 1;
                                while (File.Exists(fullFailedAudioFilePath))
                                {
                                    fullFailedAudioFilePath = string.Format("{0}{1}_{2}{3}", failedAudioDir,
                                                                            Path.GetFileNameWithoutExtension(sourceInfo.Name),
                                                                            fileIndex++, sourceInfo.Extension);
                                }
                            }
                            sourceInfo.MoveTo(fullFailedAudioFilePath);

                            // The audio destination is deleted unless the audio was only
                            // truncated, in which case the truncated audio file is kept.
                            if (audioDstFile != null && !audioTruncated)
                            {
                                File.Delete(audioDstFile.Path);
                            }

                            Logger.TraceWarning("There was an error while importing audio of import file {0}. The original file will be moved to {1}.", this.FileToImport, fullFailedAudioFilePath);
                        }
                    }
                }
                else
                {
                    File.Delete(FileToImport);
                }
            }

            // The final stats report 100 percent and the total written video and audio bytes.
            m_bitrateComp.Compute();
            RaiseStatsUpdated(progress, m_bitrateComp.BitRate, videoBytesCopied + audioBytesCopied);
        }



        /// <summary>
        /// Records a finished destination file. The file is added first, then the four events
        /// bracketing its range, then its real start, end and size are set and the row is updated.
        /// </summary>
        private void UpdatePersistence(VideoFile dstFile, UniqueSource source, DateTime startDate, DateTime endDate, long bytesCopied)
        {
            Persistence.AddVideoFiles(Extensions.ObjectToList<VideoFile>(dstFile));

            List<Event> events = new List<Event>();
            // Live and frame marker events at startDate open the range, and the matching pair at
            // endDate closes it.
            events.Add(new Event(source, LiveEvent, startDate, 1, "", ""));
            events.Add(new Event(source, FrameMarkerEvent, startDate, 0, "", ""));
            events.Add(new Event(source, LiveEvent, endDate, 0, "", ""));
            events.Add(new Event(source, NoFrameMarkerEvent, endDate, 0, "", ""));
            Persistence.AddEvents(events);

            // The VideoFile was created with startDate as both its start and end, so here both are
            // replaced with the real values.
            dstFile.UpdateStartTime(startDate);
            dstFile.UpdateEndTimeAndSize(endDate, bytesCopied);

            Persistence.UpdateVideoFile(dstFile);
        }

        /// <summary>
        /// Allocates and describes one destination file for a source. It checks for overlaps, sends
        /// the media info to the service, allocates space, then returns the VideoFile through
        /// CallFlowReturn. Every failure sets the context result and ends without a return value.
        /// </summary>
        private IEnumerator<IContinuation> PrepareDestinationFile(
            IArchiveTransferContext context, UniqueSource source, DateTime startDate, DateTime endDate, long approxFileSize,
            IFileImporterService fileImporter, EventHandler<ServiceLostEventArgs> serviceLostHandler)
        {
            // The name is built from the collection name, media type and local start time; it is
            // used for the overlap check and the log messages.
            var fileName = ArchivePathUtilities.BuildArchiveFilename(m_importConfig.CollectionName, source.MediaType, startDate.ToLocalTime(),
                                                          false, int.MaxValue, false, 0);

            // An overlap, or an InvalidOperationException during the check, ends with
            // ArchiveTransferInvalidSet and no file.
            if (IsFileOverlapping(source, startDate, endDate, fileName))
            {
                context.TransferResult.Code = TransferResultCode.ArchiveTransferInvalidSet;
                yield break;
            }

            VideoFile dstFile = null;

            ulong dstEncoderHash;
            // The hash of the context timezone id becomes the TimezoneIndex; the daylight and
            // standard date arrays are left all zero.
            OmnicastTimezoneHashGenerator.TryGenerateOmnicastTimezoneHash(context.Timezone.Id, out dstEncoderHash);

            var timeInfo = new OCTimeZoneInfo
            {
                DaylightDate = new ushort[4],
                StandardDate = new ushort[4],
                TimezoneIndex = dstEncoderHash
            };


            // The description carries the full source length as its size and the start date
            // converted into that timezone.
            var exportFileDescription = new ExportedFileDescription(approxFileSize, source.Collection,
                    m_importConfig.CollectionName, source.Encoder, m_importConfig.CollectionName, source.MediaType,
                    TimeZoneInfo.ConvertTime(startDate, timeInfo.ConvertOmnicastTimezone()), false);

            // The collection, media type, encoder, origin and usage ids go to the service before
            // the allocation, so the file it writes matches this source.
            var fileInfo = new MediaImportInfo
            {
                CollectionGuid = exportFileDescription.CollectionId,
                CollectionName = exportFileDescription.CollectionName,
                MediaTypeGuid = exportFileDescription.MediaType,
                EncodeGuid = exportFileDescription.EncoderId,
                EncoderName = exportFileDescription.EncoderName,
                TimezoneId = context.Timezone.Id,
                OriginGuid = source.Origin,
                UsageGuid = source.Usage
            };

            var asyncContinuation = new AsyncContinuation();
            var setMediaFileInfoAction = (Action<MediaImportInfo>)fileImporter.SetMediaFileInfo;
            IAsyncResult fileImporterAsyncCall = ServiceProxy.BeginCall(setMediaFileInfoAction, fileInfo,
                asyncContinuation.Callback, null);
            yield return asyncContinuation;

            FileImporterServiceHelpers.ServiceResponse<int> statusResult =
                FileImporterServiceHelpers.EndCall(fileImporterAsyncCall);

            // Failing to set the media info on the service ends the preparation with
            // DestinationFileNotCreated.
            if (!statusResult.success)
            {
                string msg = string.Empty;

                if (statusResult.exception != null)
                {
                    msg = string.Format("{0} : {1}", statusResult.exception.Message,
                        statusResult.exception.InnerException != null ? statusResult.exception.InnerException.Message : "");
                }

                context.TransferResult.Code = TransferResultCode.DestinationFileNotCreated;
                context.TransferResult.Exception = "Unable to SetMediaFileInfo in FileImporterService";
                Logger.TraceError("Error while importing file: {0}. Cannot SetMediaFileInfo in FileImporterService : {1}", fileName, msg);
                yield break;
            }

            ExportFilePathInfo filePathInfo;
            try
            {
                // End is called right after Begin, so the allocation blocks within this step
                // instead of yielding.
                IAsyncResult result = m_fileAllocator.BeginAllocateArchiveFile(exportFileDescription, ArchiverExportReasons.Manual,
                   null, null, "");

                filePathInfo = m_fileAllocator.EndAllocateArchiveFile(result);
            }
            catch (Exception err)
            {
                context.TransferResult.Code = TransferResultCode.DestinationFileNotCreated;
                context.TransferResult.Exception = err.Message;

                Logger.TraceError("Error while importing file: {0}. Cannot allocate the file: {1}", FileToImport, fileName);
                yield break;
            }

            string fullDestinationFile;
            // Success needs both a Succeeded status and an existing file; a Succeeded status whose
            // file is missing falls to the default branch below.
            if (filePathInfo.Status == ExportFilePathStatus.Succeeded && File.Exists(filePathInfo.FileFullPath))
            { // No warning no error
                fullDestinationFile = filePathInfo.FileFullPath;

                // Recorded now so that AbortImport deletes the file if any later step fails.
                m_importedFiles.Add(fullDestinationFile);

                Logger.TraceDebug("Created file '{0}' with Size={1} (prealloc:{2}), Encoder={3}, MediaType={4} to be extracted here: '{5}'",
                    fileName, exportFileDescription.FileSize, filePathInfo.IsFilePreallocated, exportFileDescription.EncoderId, StreamingType.FriendlyName(exportFileDescription.MediaType), fullDestinationFile);
            }
            else
            {
                switch (filePathInfo.Status)
                {
                    case ExportFilePathStatus.NotEnoughSpace:
                        Logger.TraceError("Error while importing file: {0}. Not enough space to write the destination file: {1}", FileToImport, fileName);
                        context.TransferResult.Code = TransferResultCode.NotEnoughSpaceOnDestination;
                        context.TransferResult.Exception = TLanguage.GetString(ST.ArchiveTransferNeedMoreSpaceOnDestination, approxFileSize);
                        break;

                    case ExportFilePathStatus.CannotAllocateClusters:
                        Logger.TraceError("Error while importing file: {0}. Cannot find a place to allocate the file: {1}", FileToImport, fileName);
                        context.TransferResult.Code = TransferResultCode.ArchiveTransferFileCannotFindProperCluster;
                        context.TransferResult.Exception = TLanguage.GetString(ST.ArchiveTransferNotEnoughSpaceOnDestination, fileName);
                        break;

                    default:
                        Logger.TraceError("Error while importing file: {0}. Cannot allocate the file: {1} {2}", FileToImport, fileName, filePathInfo.Status);
                        context.TransferResult.Code = TransferResultCode.ArchiveTransferFileCannotBeAllocated;
                        context.TransferResult.Exception = TLanguage.GetString(ST.ArchiveTransferDestinationCannotBeOpened, filePathInfo.Status);
                        break;
                }

                yield break;
            }

            // The root is made to end with a backslash. For example, a UNC root "\\server\share"
            // becomes "\\server\share\", while "D:\" stays unchanged.
            string pathRoot = Path.GetPathRoot(fullDestinationFile);
            if (pathRoot != null && !pathRoot.EndsWith(@"\"))
            {
                pathRoot += @"\";
            }
            // Start and end are both startDate for now; UpdatePersistence sets the real range once
            // the import is done.
            dstFile = new VideoFile(source, startDate, startDate, fullDestinationFile, pathRoot, 1, null, false, 0, null, false);

            Logger.TraceDebug("File '{0}' will be indexed in DB with Source={{{1}}}, starting extraction...", fileName, source);

            // Hands the file back to the caller, which reads it through GetCallflowResult.
            yield return new CallFlowReturn(dstFile);
        }

        /// <summary>
        /// Returns the origin guid to use for an import range, or an empty guid if the range
        /// overlaps an existing import set. The database query runs outside the lock, while the
        /// decision and the reservation happen under it.
        /// </summary>
        private static Guid TakeAvailableImportGuidWithoutOverlap(Guid collGuid, Guid importGuid,
                                                                  DateTime startTime, DateTime endTime)
        {
            var giveGuid = importGuid;

            List<Guid> imporSetGuidspInDB = GlobalArchiveTransferContext.TransferStatusPersistence.GetPreviousImportSetGuids(collGuid);

            lock (s_lock)
            {
                // When import sets exist, an overlap with any of them gives an empty guid.
                // Otherwise the first database guid not held by a running import is reused, or a
                // new guid is made. For example, with A and B in the database and A in use, the
                // result is B.
                if (imporSetGuidspInDB.Any()) // An Import set already exist in the DB
                {
                    // If File TimeFrame does not overlap DB TimeFrame
                    if (!imporSetGuidspInDB.Where(x => GlobalArchiveTransferContext.TransferStatusPersistence.IsOriginGuidOverlaping(collGuid, x, startTime, endTime)).ToList().Any())
                    {
                        // Pick up any first not use Guid , save time by returning directly the guid without storing/managing it
                        giveGuid = imporSetGuidspInDB.Except(s_listImportGuidsInUse).FirstOrDefault();
                        if (giveGuid == Guid.Empty)
                        {
                            giveGuid = Guid.NewGuid();
                        }
                    }
                    else
                    {
                        giveGuid = Guid.Empty;
                    }
                }
                // No Guid in DB, we need this guid in DB, we use the computed one hoping it's unused in DB (low probability it exist)
                else if (s_listImportGuidsInUse.Contains(giveGuid))
                { // Try to find any Non desired/Non-used Guid
                    giveGuid = Guid.NewGuid();
                }

                // Any guid returned is marked as in use until ReleaseImportGuid removes it.
                if (giveGuid != Guid.Empty)
                {
                    s_listImportGuidsInUse.Add(giveGuid);
                }
            }

            return giveGuid;
        }

        private static void ReleaseImportGuid(Guid importGuid)
        {
            lock (s_lock)
            {
                // Remove takes out a single occurrence; a guid that is not in the list is ignored.
                if (s_listImportGuidsInUse.Contains(importGuid))
                {
                    s_listImportGuidsInUse.Remove(importGuid);
                }
            }
        }

        private void AbortImport()
        {
            // Each allocated destination file is deleted, and errors are swallowed so the
            // remaining files are still tried.
            foreach (var file in m_importedFiles)
            {
                try { File.Delete(file); }
                catch (Exception) { /* It's ok, we don't care */ }
            }
        }

        [Pure]
        private bool IsFileOverlapping(UniqueSource source, DateTime startDate, DateTime endDate, string fileName)
        {
            try
            {
                // An InvalidOperationException from the check is treated the same as an overlap.
                return !TryToAvoidFileOverlaps(source, startDate, endDate, fileName);
            }
            catch (InvalidOperationException)
            {
                return true;
            }
        }

        /// <summary>
        /// Releases the reserved guid, disposes the cancellation registration, unsubscribes from
        /// progress and terminates the service. On failure it also deletes the allocated files and,
        /// when this run's collection had no earlier import sets, the sources.
        /// </summary>
        private void Cleanup(Guid originGuid, IFileImporterService fileImporter, EventHandler<ServiceLostEventArgs> serviceLostHandler,
            UniqueSource videoSource, UniqueSource audioSource, bool sourcesCreated, bool success)
        {
            if (originGuid != Guid.Empty) { ReleaseImportGuid(originGuid); }

            m_cancellationTokenRegistration.Dispose();
            if (fileImporter != null)
            {
                fileImporter.TransferProgressEvent -= OnTransferProgressEvent;

                FileImporterServiceHelpers.TerminateService(fileImporter, serviceLostHandler);
            }
            if (!success)
            {
                AbortImport();
                if ((videoSource != null) && sourcesCreated)
                {
                    Persistence.DeleteSource(videoSource);
                }
                if ((audioSource != null) && sourcesCreated)
                {
                    Persistence.DeleteSource(audioSource);
                }
            }
        }

        private void OnTransferProgressEvent(object sender, TransferProgressEventArgs transferProgressEventArgs)
        {
            // A zero file size would divide by zero below, so progress is not reported.
            if (m_importFileSize == 0)
                return;

            var totalBytesCopied = transferProgressEventArgs.TotalBytesTransfered;
            // Progress is a whole percentage clamped to 100; for example, 50 MB copied out of 200
            // MB gives 25.
            int progress = (int)((totalBytesCopied * 100) / m_importFileSize);
            if (progress > 100)
                progress = 100;

            // Update speed
            m_bitrateComp.AddBytes((uint)(totalBytesCopied - m_bitratePreviousSize));
            m_bitratePreviousSize = totalBytesCopied;
            m_bitrateComp.Compute();

            RaiseStatsUpdated(progress, m_bitrateComp.BitRate, totalBytesCopied);
        }
    }
}
