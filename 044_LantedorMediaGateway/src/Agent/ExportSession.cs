/*
 * Runs one camera export as a background pipeline. It waits for a slot from the request limiter,
 * then uses the proxy to fetch the user's archive viewing limitation, the camera's export stream
 * id and the camera's name. It exports video to a file, converts and encrypts it when asked, and
 * zips the resulting files. StartExport launches ExportAsync once, and OpenStreamAsync awaits the
 * resulting zip path and opens it for reading, while Cancel and disposal share one cancellation
 * source. Progress from each stage goes through IncreaseProgressStepAsync, which maps per-stage
 * percentages onto overall progress through the statistics aggregator under an async lock and
 * sends them to the notification client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Concurrency.Tasks;
using Lantedor.Directory.Proxy;
using Lantedor.Synergis.Common.Extensions;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Conversion;
using Lantedor.Media.Events;
using Lantedor.Media.Export;
using Lantedor.Media.Gateway.Controllers;
using Lantedor.Media.Gateway.Controllers.Hubs;
using Lantedor.Media.Objects;
using Lantedor.Threading.Tasks;
using Lantedor.VideoSurveillance.DataModel;
using Lantedor.VideoSurveillance.Interfaces.Video;
using static Lantedor.Media.Gateway.Controllers.Hubs.SignalREvent;
using StreamMode = Lantedor.Media.Export.StreamMode;

namespace Lantedor.Media.Gateway.Agent
{
    using Directory = System.IO.Directory;

    /// <summary>
    /// A derived class that passes requireConversion as true must override
    /// BuildConversionParameters, because the base version throws NotSupportedException, which
    /// ExportAsync then reports as UnknownError through its generic catch.
    /// </summary>
    internal abstract class ExportSession : Loggable
    {
        #region Private fields
        private readonly IMediaGatewayAgentProxy m_proxy;

        private readonly IRequestLimiter m_requestLimiter;
        private readonly IMediaExporterFactory m_mediaExporterFactory;
        private readonly string m_exportDirectory;
        private readonly Guid m_cameraId;
        private readonly Guid m_userId;
        private readonly DateTimeRange m_timeRange;
        private readonly ExportNotificationClient m_notificationClient;

        private readonly bool m_requireConversion;
        private readonly bool m_requireEncryption;
        /// <summary>
        /// Null until StartExport runs, so OpenStreamAsync and ContinueWith must only be called
        /// after StartExport.
        /// </summary>
        private Task<string> m_exportTask;
        private readonly CancellationTokenSource m_cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Created unsignalled and set by the exporter's ExportEnded handler in ExportStepAsync;
        /// nothing resets it, so it serves the single export step of this session.
        /// </summary>
        private readonly AsyncManualResetEvent m_exportEndedEvent = new AsyncManualResetEvent(false);

        /// <summary>
        /// List of open streams that will be closed when the session is disposed. 
        /// </summary>
        private readonly List<Stream> m_openStreams = new List<Stream>();

        /// <summary>
        /// Lock used to lock the increases done in <see cref="IncreaseProgressStepAsync"/>.
        /// </summary>
        private readonly AsyncLock m_progressLock = new AsyncLock();

        /// <summary>
        /// Statistics aggregator used to show progress. 
        /// </summary>
        private readonly StatisticsAggregator m_statisticsAggregator = new StatisticsAggregator();

        /// <summary>
        /// Current progress steps value.
        /// </summary>
        private int m_currentProgressSteps = -1;

        /// <summary>
        /// Each stage gets the same weight of 100 in the aggregator, and the values passed to
        /// IncreaseProgressStepAsync while running are percentages within the current stage.
        /// </summary>
        protected const  int ExportProgressStepCount = 100;
        protected const int ConversionProgressStepCount = 100;
        protected const int EncryptionProgressStepCount = 100;
        protected const int CompressionProgressStepCount = 100;

        #endregion

        #region Public abstract and virtual properties.
        /// <summary>
        /// False before StartExport, and true once the export task has finished, whether it
        /// succeeded, failed or was cancelled.
        /// </summary>
        public bool IsCompleted => m_exportTask?.IsCompleted ?? false;

        /// <summary>
        /// Extension of the raw exported file; the archive is always named after the camera with
        /// ".zip".
        /// </summary>
        protected virtual string ExportFileExtension => ".g64x";
        #endregion

        #region Constructor

        protected ExportSession(
            IMediaGatewayAgentProxy proxy,
            IRequestLimiter requestLimiter,
            IMediaExporterFactory mediaExporterFactory,
            string exportDirectory,
            Guid cameraId,
            Guid userId,
            DateTimeRange timeRange,
            ExportNotificationClient notificationClient,
            bool requireConversion,
            bool requireEncryption)
        {
            // Only the proxy is checked here; the other arguments are stored as given, and a null
            // notification client is tolerated by ReportProgressAsync.
            Guard.ArgumentNotNull(proxy, nameof(proxy));

            // These two are registered through AddDisposableMember, which is why OnDispose does
            // not dispose them itself.
            AddDisposableMember(m_exportEndedEvent);
            AddDisposableMember(m_cancellationTokenSource);

            m_proxy = proxy;
            m_requestLimiter = requestLimiter;
            m_mediaExporterFactory = mediaExporterFactory;
            m_exportDirectory = exportDirectory;
            m_cameraId = cameraId;
            m_userId = userId;
            m_timeRange = timeRange;
            m_notificationClient = notificationClient;
            m_requireConversion = requireConversion;
            m_requireEncryption = requireEncryption;
            // The aggregator gets one range per stage that will run; for example, with conversion
            // but no encryption it receives 100, 100, 100 for export, conversion and compression.
            m_statisticsAggregator.Initialize(GetProgressSteps(requireConversion, requireEncryption));
            Logger.Info?.Trace($"{GetType().Name} > Creating for camera {cameraId} over range {timeRange.ToString(true)}");
        }
        #endregion

        #region Private/internal methods

        /// <summary>
        /// Returns all the steps used in <see cref="StatisticsAggregator"/> for progress reporting.
        /// </summary>
        /// <remarks>
        /// This steps are always the same for every jobs.
        /// </remarks>
        private IEnumerable<double> GetProgressSteps(bool hasConversion, bool hasEncryption)
        {
            // The order of these ranges must match the order of MoveToNextRange calls in
            // ExportAsync, or progress would be attributed to the wrong stage.
            yield return ExportProgressStepCount;

            if (hasConversion)
            {
                yield return ConversionProgressStepCount;
            }

            if (hasEncryption)
            {
                yield return EncryptionProgressStepCount;
            }

            yield return CompressionProgressStepCount;
        }

        /// <summary>
        /// Replaces every character that is not allowed in a file name with an underscore.
        /// </summary>
        private static string ToSafeFileName(string name)
        {
            // Null or empty names come back unchanged, which leaves the export file named only by
            // its extension, such as ".g64x", because concatenation treats null as empty.
            if (string.IsNullOrEmpty(name))
                return name;

            var invalidChars = Path.GetInvalidFileNameChars();
            var chars = name.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                // For example, "Lobby/Door" becomes "Lobby_Door", because '/' is an invalid
                // file-name character.
                if (Array.IndexOf(invalidChars, chars[i]) >= 0)
                    chars[i] = '_';
            }
            return new string(chars);
        }

        /// <summary>
        /// Opens and return the stream of the exported file. 
        /// </summary>
        /// <remarks>
        /// If the export task is not completed, this method will wait until it is completed, then the stream is opened.
        /// </remarks>
        public async Task<Stream> OpenStreamAsync()
        {
            // Awaiting the export task rethrows its failure or cancellation, so callers see the
            // same ExportException, ConversionException or cancellation that ended the pipeline.
            var resultPath = await m_exportTask;

            var fileStream = File.OpenRead(resultPath);
            // Each call opens a new read stream on the zip; all of them stay open until the
            // session is disposed.
            m_openStreams.Add(fileStream); // Add it to the openStreams so it's closed when this class will be disposed.
            return fileStream;
        }

        #endregion


        #region Public methods
        public void StartExport()
        {
            // A session can be started only once.
            if (m_exportTask != null)
                throw new InvalidOperationException("This export session is already started");

            m_exportTask = ExportAsync();
        }

        public void ContinueWith(Action continuation)
        {
            // The continuation runs whatever the outcome of the export (success, fault or
            // cancellation), and the task returned by ContinueWith is not kept.
            m_exportTask.ContinueWith(task =>
            {
                continuation();
                return;
            });
        }

        public void Cancel()
        {
            Logger.Debug?.Trace("Cancelling");
            // The token is observed by the request limiter wait, by the wait for ExportEnded in
            // ExportStepAsync, and by the converter.
            m_cancellationTokenSource.Cancel();
        }

        protected override void OnDispose()
        {
            Logger.Debug?.Trace("Disposing");
            // Cancelling first signals any running stage to stop before its files are removed
            // below.
            Cancel();

            // Close any opened stream.
            try
            {
                foreach (var stream in m_openStreams)
                {
                    stream.Dispose();
                }
            }
            catch
            {
                // We are disposing...
            }

            // Cleanup export directory.
            try
            {
                if (Directory.Exists(m_exportDirectory))
                {
                    // A recursive delete removes the exported file, any converted or encrypted
                    // files, and the zip, so streams returned by OpenStreamAsync must not be used
                    // after disposal.
                    Directory.Delete(m_exportDirectory, true);
                }
            }
            catch (Exception ex)
            {
                Logger.Warning?.Trace(ex, $"Could not delete export directory {m_exportDirectory}.");
            }

            m_progressLock.Dispose();

            base.OnDispose();
        }

        /// <summary>
        /// Proceed to the export, do the conversion and any other requested operations.
        /// </summary>
        /// <exception cref="ExportException">When export fails</exception>
        /// <exception cref="ConversionException">When conversion fails.</exception>
        private async Task<string> ExportAsync()
        {
            try
            {
                // Yielding makes StartExport return without running any part of the pipeline
                // synchronously on the caller's thread.
                await Task.Yield();

                var cancellationToken = m_cancellationTokenSource.Token;
                // The limiter slot is held for the whole pipeline and released when this block
                // exits, on success or on an exception.
                using (await m_requestLimiter.TakeOneAsync(
                    requestThrottledCallback: async () =>
                    {
                        // A throttled request is reported with a non-Running status, so
                        // IncreaseProgressStepAsync sends it with progress 1 rather than 0.
                        await IncreaseProgressStepAsync(0,
                            status: ExportStatus.RequestIsThrottled
                        );
                    },
                    requestDeniedCallback: async () =>
                    {
                        // A denied request completes the aggregator and reports
                        // TooManyConcurrentRequestsError.
                        m_statisticsAggregator.Complete();
                        await IncreaseProgressStepAsync(100,
                            status: ExportStatus.TooManyConcurrentRequestsError
                        );
                    },
                    cancellationToken: cancellationToken)
                )
                {
                    TimeSpan archiveViewingLimitation;

                    try
                    {
                        // Any failure to read the limitation is reported as
                        // InsufficientPrivilegeWithinTimeRange, whatever its actual cause.
                        archiveViewingLimitation = await m_proxy.GetUserArchiveViewingLimitationAsync(m_userId).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        throw new ExportException(ExportResult.InsufficientPrivilegeWithinTimeRange, ex);
                    }

                    var streamId = await m_proxy.GetCameraExportStreamIdAsync(m_cameraId, Guid.Empty).ConfigureAwait(false);

                    if (streamId == null)
                    {
                        throw new ExportException(ExportResult.CameraNotFound, "No stream url could be retrieved.");
                    }

                    var cameraName = ToSafeFileName(await m_proxy.GetCameraNameAsync(m_cameraId).ConfigureAwait(false));

                    // A relative export directory is resolved against the process's current
                    // directory, and the same absolute path is used for every file below.
                    var exportDirectory = Path.GetFullPath(m_exportDirectory);
                    var exportPath = Path.Combine(exportDirectory, cameraName + ExportFileExtension);
                    var zipPath = Path.Combine(exportDirectory, cameraName + ".zip");

                    Logger.Debug?.Trace($"Creating directory : {exportDirectory}");
                    Directory.CreateDirectory(exportDirectory);

                    // Enters the first range, the export stage.
                    m_statisticsAggregator.MoveToNextRange();

                    await ExportStepAsync(
                        cancellationToken,
                        archiveViewingLimitation,
                        streamId,
                        exportDirectory,
                        exportPath
                        ).ConfigureAwait(false);

                    // Moves progress to the end of the export range before the next stage starts,
                    // in case the exporter's last statistics fell short of 100.
                    await IncreaseProgressStepAsync(
                        100,
                        status: ExportStatus.Running
                    ).ConfigureAwait(false);

                    List<string> convertedFilePaths;
                    if (m_requireConversion)
                    {
                        m_statisticsAggregator.MoveToNextRange();

                        convertedFilePaths = await ConvertAsync(m_proxy, new VideoFile(exportPath, true), exportDirectory, cameraName, cancellationToken).ConfigureAwait(false);

                        await IncreaseProgressStepAsync(
                            100,
                            status: ExportStatus.Running
                        ).ConfigureAwait(false);
                    }
                    else
                    {
                        // Without conversion, the raw export file path is wrapped through
                        // ObjectToList and passed on to encryption and compression.
                        convertedFilePaths = exportPath.ObjectToList<string>();
                    }

                    if (m_requireEncryption)
                    {
                        m_statisticsAggregator.MoveToNextRange();

                        convertedFilePaths = await EncryptAsync(convertedFilePaths).ConfigureAwait(false);

                        await IncreaseProgressStepAsync(
                            100,
                            status: ExportStatus.Running
                        ).ConfigureAwait(false);
                    }

                    // Enters the compression range, which is always the last one.
                    m_statisticsAggregator.MoveToNextRange();

                    Logger.Debug?.Trace("Compression started");
                    // Compression runs synchronously, reports no intermediate progress and does
                    // not check the cancellation token.
                    Compress(zipPath, convertedFilePaths);

                    // The aggregator is completed before the Success report, which is sent with
                    // progress 1.
                    m_statisticsAggregator.Complete();
                    await IncreaseProgressStepAsync(
                        100,
                        status: ExportStatus.Success
                    ).ConfigureAwait(false);

                    Logger.Debug?.Trace($"Preparing to send file {zipPath}");

                    return zipPath;
                }
            }
            catch (ConversionException cex)
            {
                // Each failure path completes the aggregator, reports a terminal status and then
                // rethrows, so the export task ends faulted or cancelled rather than returning a
                // path.
                m_statisticsAggregator.Complete();
                Logger.Warning?.Trace(cex, "Conversion exception occured");

                // Conversion results other than the three listed ones, including
                // SourceFileNotFound for a null conversion result, are reported as UnknownError.
                switch (cex.Result)
                {
                    case ConversionResult.NoVideo:
                        await IncreaseProgressStepAsync(
                            100,
                            status: ExportStatus.NoVideoError
                        );
                        break;
                    case ConversionResult.EncryptedVideo:
                        await IncreaseProgressStepAsync(
                            100,
                            status: ExportStatus.EncryptedError
                        );
                        break;
                    case ConversionResult.UnsupportedVideoTypeOrCodec:
                        await IncreaseProgressStepAsync(
                            100,
                            status: ExportStatus.CodecNotSupportedError
                        );
                        break;
                    default:
                        await IncreaseProgressStepAsync(
                            100,
                            status: ExportStatus.UnknownError
                        );
                        break;
                }
                throw;
            }
            catch (ExportException exex)
            {
                m_statisticsAggregator.Complete();
                Logger.Warning?.Trace(exex, "Export exception occured");

                // Both connection-limit results share one status, and any other export result,
                // including ExportTechnicalError, becomes UnknownError.
                switch (exex.Result)
                {
                    case ExportResult.NoVideoStreamWithinTimeRange:
                        await IncreaseProgressStepAsync(
                            100,
                            status: ExportStatus.NoVideoError
                        );
                        break;
                    case ExportResult.EncryptionTechnicalError:
                        await IncreaseProgressStepAsync(
                            100,
                            status: ExportStatus.EncryptedError
                        );
                        break;
                    case ExportResult.CameraNotFound:
                        await IncreaseProgressStepAsync(
                            100,
                            status: ExportStatus.CameraNotFoundError
                        );
                        break;
                    case ExportResult.TooManyConnectionsTechnicalError:
                    case ExportResult.MaxConnectionLimitReached:
                        await IncreaseProgressStepAsync(
                            100,
                            status: ExportStatus.TooManyConnectionsError
                        );
                        break;
                    case ExportResult.InsufficientPrivilegeWithinTimeRange:
                        await IncreaseProgressStepAsync(
                            100,
                            status: ExportStatus.InsufficientPrivilegeError
                        );
                        break;
                    default:
                        await IncreaseProgressStepAsync(
                            100,
                            status: ExportStatus.UnknownError
                        );
                        break;
                }
                throw;
            }
            catch (OperationCanceledException ocex)
            {
                m_statisticsAggregator.Complete();
                Logger.Info?.Trace(ocex, "Operation cancelled exception occured");

                await IncreaseProgressStepAsync(
                    100,
                    status: ExportStatus.Cancelled
                );
                // Rethrowing the cancellation exception from this async method leaves the export
                // task in the cancelled state.
                throw;
            }
            catch (Exception ex)
            {
                m_statisticsAggregator.Complete();
                Logger.Warning?.Trace(ex, "An unknown exception occured");

                await IncreaseProgressStepAsync(
                    100,
                        status: ExportStatus.UnknownError
                );
                throw;
            }
        }


        protected virtual G64ExportConfiguration BuildExportConfiguration(string streamId, string exportDirectory,
            string exportPath)
        {
            // The exporter receives the camera, stream, time range and user, and writes to
            // exportPath inside exportDirectory.
            return new G64ExportConfiguration(m_cameraId,
                streamId,
                m_proxy.Proxy,
                "Media Gateway Exporter",
                System.Net.NetworkInformation.PhysicalAddress.None,
                new List<Guid>(),
                exportPath)
            {
                TimeRange = m_timeRange,
                OutputPath = exportDirectory,
                UserGuid = m_userId
            };
        }

        protected virtual Task<List<string>> EncryptAsync(List<string> convertedFilePaths)
        {
            // By default encryption returns the same file list; an override can return the paths
            // of encrypted files to be zipped instead.
            return Task.FromResult(convertedFilePaths);
        }

        protected virtual BaseConversionParameters BuildConversionParameters(VideoFile inputFile, string outputDirectory,
            string outputName)
        {
            throw new NotSupportedException("Conversion is not supported by this export session.");
        }

        private async Task ExportStepAsync(CancellationToken cancellationToken, TimeSpan archiveViewingLimitation, string streamId,
            string exportDirectory, string exportPath)
        {
            // A new exporter is created for this step and disposed of when the step ends, which
            // also drops the handlers attached below.
            using (var exporter = m_mediaExporterFactory.Create())
            {
                int currentExportProgress = 0;

                await IncreaseProgressStepAsync(
                    currentExportProgress,
                    status: ExportStatus.Running
                );

                ExportResult? exportResult = null;

                // The result is stored before the event is set, so the waiting code below reads
                // the final result once it wakes.
                exporter.ExportEnded += (_, args) =>
                {
                    exportResult = args.Result;
                    m_exportEndedEvent.Set();
                };

                exporter.StatisticsReceived += (_, exportStatistics) =>
                {
                    Logger.Performance?.Trace($"Export statistics received : {exportStatistics.ExportPercentComplete}");

                    // Reports only when progress has grown by about one point, and truncates to an
                    // integer; for example, after 40, a value of 40.5 is skipped and 41.7 is
                    // reported as 41.
                    if (exportStatistics.ExportPercentComplete - currentExportProgress > 0.99)
                    {
                        currentExportProgress = (int)exportStatistics.ExportPercentComplete;
                        // Reports are fired without waiting, and the progress lock inside
                        // IncreaseProgressStepAsync serializes them.
                        Lantedor.Threading.Tasks.TaskEx.FireAndForget(IncreaseProgressStepAsync(
                            currentExportProgress,
                            status: ExportStatus.Running
                        ));
                    }
                };

                Logger.Debug?.Trace("Export started");

                var exportConfig = BuildExportConfiguration(streamId, exportDirectory, exportPath);
                exportConfig.AdditionalParameters["ApplicationGuid"] = m_userId;
                exportConfig.AdditionalParameters["SETUP_ArchiveViewingLimitation2"] = archiveViewingLimitation;
                // Not awaited: completion is signalled only through ExportEnded, and statistics
                // arrive through the handlers above.
                exporter.ExportAsync(exportConfig);

                // A false result is treated as cancellation if the token was cancelled, and
                // otherwise as an export that never ended, which is reported as UnknownError.
                var exportSuccessful = await m_exportEndedEvent.WaitAsync(cancellationToken).ConfigureAwait(false);

                if (!exportSuccessful)
                {
                    Logger.Debug?.Trace($"Export did not finish, was cancelled : {cancellationToken.IsCancellationRequested}");

                    cancellationToken.ThrowIfCancellationRequested();

                    throw new ApplicationException("Export never ended!");
                }

                // SuccessWithLatentFrames counts as success; a missing result is raised as
                // ExportTechnicalError.
                if (exportResult != ExportResult.Success && exportResult != ExportResult.SuccessWithLatentFrames)
                {
                    Logger.Debug?.Trace($"Export finished with error result : {exportResult}");

                    throw new ExportException(exportResult ?? ExportResult.ExportTechnicalError);
                }
            }
        }

        private async Task<List<string>> ConvertAsync(IMediaGatewayAgentProxy proxy, VideoFile inputFile,
            string outputDirectory, string cameraName, CancellationToken cancellationToken)
        {

            using (var converter = new MediaConverter())
            {
                int currentProgress = 0;

                converter.ProgressUpdated += (_, progress) =>
                {
                    Logger.Performance?.Trace($"Conversion progress received : {progress.ProgressPercentage}");

                    // Progress is passed on only when it rises, so repeated or lower percentages
                    // from the converter are ignored.
                    if (currentProgress < progress.ProgressPercentage)
                    {
                        currentProgress = progress.ProgressPercentage;

                        Lantedor.Threading.Tasks.TaskEx.FireAndForget(IncreaseProgressStepAsync(
                            currentProgress,
                            status: ExportStatus.Running

                        ));
                    }
                };

                Logger.Debug?.Trace("Building conversion parameters");
                // In the base class this call throws NotSupportedException.
                var conversionParameters = BuildConversionParameters(inputFile, outputDirectory, cameraName);

                Logger.Debug?.Trace("Initializing converter");
                converter.Initialize(conversionParameters, proxy.Proxy);

                Logger.Debug?.Trace("Starting conversion");
                var conversionResult = await converter.ConvertAsync(cancellationToken).ConfigureAwait(false);

                // A cancellation requested during conversion discards even a successful result.
                cancellationToken.ThrowIfCancellationRequested();

                // As with export, SuccessWithLatentFrames is accepted, and a null result is raised
                // as SourceFileNotFound.
                if (conversionResult == null || (conversionResult.Result != ConversionResult.Success && conversionResult.Result != ConversionResult.SuccessWithLatentFrames))
                {
                    Logger.Info?.Trace($"Conversion finished with error : {conversionResult?.Result} | {conversionResult?.ErrorMessage}");

                    throw new ConversionException(
                        conversionResult?.Result ?? ConversionResult.SourceFileNotFound,
                        conversionResult?.ErrorMessage,
                        conversionResult?.Exception);
                }

                // The converter's output files replace the raw export as the inputs for encryption
                // and compression.
                return conversionResult.FileNames;
            }
        }

        private void Compress(string zipPath, List<string> convertedFilePaths)
        {
            // Create mode requires that the zip does not exist yet; a leftover archive at the same
            // path makes this call fail.
            using (var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                for(int i = 0; i < convertedFilePaths.Count; i++)
                {
                    string file = convertedFilePaths[i];
                    Logger.Debug?.Trace($"Compression >> Adding file {i}/{convertedFilePaths.Count} : {file} ");
                    // Files are stored without compression, and each entry is named by its file
                    // name only, so the folder structure is flattened.
                    archive.CreateEntryFromFile(file, Path.GetFileName(file), CompressionLevel.NoCompression);
                }
            }
        }

        /// <summary>
        /// Increases the progress by the given step, and reports it to the notification client.  
        /// </summary>
        /// <remarks>
        /// This method is thread safe. It uses <see cref="AsyncLock"/> because <see cref="StatisticsAggregator"/> is not thread safe. 
        /// </remarks>
        /// <param name="progressStep">The progress step to increase by.</param>
        /// <param name="status">The current status.</param>
        protected async Task IncreaseProgressStepAsync(
            int progressStep,
            ExportStatus status)
        {
            using (await m_progressLock.LockAsync())
            {
                if (status == ExportStatus.Running)
                {
                    // The per-stage value is normalized by the aggregator onto the whole job and
                    // treated as a percentage, so the client receives a fraction between 0 and 1.
                    var roundedProgressSteps = (int)Math.Round(m_statisticsAggregator.NormalizeProgress(progressStep));

                    // Starting from -1 ensures the first Running report is always sent, and later
                    // reports that round to the same overall value are dropped.
                    if (m_currentProgressSteps != roundedProgressSteps)
                    {
                        m_currentProgressSteps = roundedProgressSteps;

                        await ReportProgressAsync(roundedProgressSteps / 100f, status);
                    }
                }
                else
                {
                    // Terminal statuses, and the throttled status, always go out with progress 1
                    // and are never deduplicated.
                    await ReportProgressAsync(1, status);
                }
            }
        }

        private async Task ReportProgressAsync(float progress, ExportStatus status)
        {
            Logger.Performance?.Trace($"Reporting progress: Status {status}, progress : {progress}");

            // Without a notification client, progress is still tracked but nothing is sent.
            if (m_notificationClient != null)
            {
                await m_notificationClient.ReportProgressAsync(new ExportProgress() { Progress = progress, Status = status });
            }
        }
        #endregion
    }
}
