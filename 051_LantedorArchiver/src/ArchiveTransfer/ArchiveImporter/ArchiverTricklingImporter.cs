/*
 * Pulls archived video for one stream from other archive servers and imports it here, one time
 * slice at a time. Trickle is an iterator: it yields continuations for its async steps, connects
 * through a fresh exporter, trims the list of owners and sources, and loads per-source completion
 * markers. From these it builds the ranges to request, removes what the database already holds,
 * and runs a synchronous export capped at a configured number of minutes. Exporter events come
 * back into this object to report progress and to reindex each finished batch of files. A
 * completion flag and an auto-reset event hold disposal of the exporter until the final statistics
 * arrive.
 */
namespace Lantedor.Archiver.ArchiveTransfer.ArchiveImporter
{
    using Diagnostics.Logging;
    using HealthMonitoring.Client;
    using HealthMonitoring.IArchiverContract;
    using Helpers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.NetworkInformation;
    using StreamManagement.Playback.Data;
    using Concurrency;
    using System.Threading;
    using System.Text;
    using VideoSurveillance.Common;
    using VideoSurveillance.Common.Enumerations;
    using Database.Data;
    using Common;
    using Video.IO.Helpers;
    using System.Threading.Tasks;
    using static Lantedor.Archiver.Entities.TransferGroup;
    using System.IO;
    using VideoSurveillance.Archiver.LegacyImporter;
    using Media.Export;
    using UnitExportWrapper;
    using Lantedor.VideoSurveillance.Archiving.DiskManagement;
    using Net;
    using Net.Streaming.Rtsp;
    using Net.Streaming.Rtsp.Client;
    using Network;
    using Archiver.Entities;
    using Archiver.Database;

    /// <summary>
    /// Each call to Trickle builds and tears down its own exporter, so this object holds no
    /// exporter between runs.
    /// </summary>
    public class ArchiverTricklingImporter : ArchiveImporter
    {
        #region Members

        /// <summary>
        /// Set only by CreateExporter and cleared by DisposeExporter; Trickle uses it between those
        /// calls.
        /// </summary>
        protected TricklingExporterEngine m_exporter;
        /// <summary>
        /// Starts unsignaled. OnStatisticsReceived signals it after m_exportCompleted is set, and
        /// the finally block of Trickle waits on it before disposing the exporter.
        /// </summary>
        private readonly AutoResetEvent m_statisticsAutoEvent;
        /// <summary>
        /// Set true in the finally block of Trickle; from then on, each statistics event also
        /// signals m_statisticsAutoEvent.
        /// </summary>
        private bool m_exportCompleted;

        #endregion

        #region Constructors

        public ArchiverTricklingImporter(Guid transferId, ITransferStreamConfig streamConfig, ITransferGroupConfig config, IExportOutputPathProvider exportOutputPathProvider,
            StreamOwner[] owners, LeakyBucket bucket)
            : base(transferId, streamConfig, config, bucket, owners, exportOutputPathProvider)
        {
            // Unsignaled, so a WaitOne in Trickle blocks until a statistics event arrives or the
            // timeout ends.
            m_statisticsAutoEvent = new AutoResetEvent(false);
            m_exportCompleted = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The exporter is torn down before the base disposal, and any error from it is logged as a
        /// warning so base.OnDispose still runs.
        /// </summary>
        protected override void OnDispose()
        {
            try
            {
                // DisposeExporter already catches its own errors; the outer catch only adds a
                // second guard.
                DisposeExporter();
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Error while trying to dispose ArchiveImporter object...");
            }
            base.OnDispose();
        }

        /// <summary>
        /// Forwards the exporter's percent complete, bit rate and total bytes through
        /// RaiseStatsUpdated. The event is signaled before the stats are raised, so the thread
        /// waiting in Trickle's finally may resume while this handler is still running.
        /// </summary>
        protected void OnStatisticsReceived(object sender, ExportStatisticsEventArgs e)
        {
            if (m_exportCompleted)
            {
                m_statisticsAutoEvent.Set();
            }
            // The exporter's bit rate is cast to ulong and wrapped as bits per second.
            RaiseStatsUpdated(e.ExportPercentComplete, BitRate.FromBitsPerSecond((ulong)e.BitRate), e.TotalBytesTransfered);
        }


        /// <summary>
        /// Runs for each batch of files the exporter finishes and reindexes each file under the
        /// batch's archive source. If the database connection is lost, it sets m_fDatabaseError,
        /// deletes every file in the batch and rethrows, so the exporter sees the failure.
        /// </summary>
        private void OnFilesCompleted(object sender, ExportFilesCompletedEventArgs e)
        {
            // The guard skips building the joined file list and the maximum end time when debug
            // tracing is off.
            if (Logger.IsDebugEnabled)
            {
                Logger.TraceDebug(new TraceEntry("Subtransfer completed for owner {0}, {1} files transfered (EndTime={2}) with {3} collection events",
                    e.ArchiveSource, e.Files.Count, e.LastFileEndTimes.Values.Max(), e.CollectionEvents.Count)
                {
                    DetailedMessage = " - " + e.Files.StringJoin("\n - "),
                });
            }

            try
            {
                foreach (ExportFileInfo file in e.Files)
                {
                    // Files are reindexed in batch order; if one fails, the files after it in the
                    // batch are not reached.
                    ReindexFile(file, e.ArchiveSource);
                }
            }
            catch (DBConnectionLost ex)
            {
                base.Logger.TraceError(ex, "Database error");
                // Trickle reads this flag after the export and turns the whole result into
                // RelatedDatabaseError.
                m_fDatabaseError = true;

                // Every file in the batch is deleted, including those already reindexed, so no
                // part of the batch counts as transferred.
                foreach (ExportFileInfo file in e.Files)
                {
                    // Make sure no file in the transfer is listed as completed
                    try
                    {
                        // Each delete error is swallowed on its own so the loop still tries the
                        // remaining files.
                        File.Delete(file.Filename);
                    }
                    catch (Exception) { }
                }

                // Rethrown with its original stack so the exporter that raised the event sees the
                // database failure.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged here and then rethrown to the exporter.
                Logger.TraceError(ex, "Exception OnFilesCompleted");
                throw;
            }
        }

        /// <summary>
        /// Disposing first keeps a previous exporter from staying subscribed, so no handler ends up
        /// attached twice. The new engine gets the friendly name, the media context, the
        /// second-hand archive transfer setting and the importer's leaky bucket.
        /// </summary>
        protected virtual void CreateExporter(string friendlyName, IArchiveTransferContext context)
        {
            DisposeExporter();


            bool allowSecondHand = Common.ArchiveTransferStaticConfiguration.Instance.AllowSecondHandArchiveTransfer;
            m_exporter = new TricklingExporterEngine(friendlyName, MediaContext, false, allowSecondHand, m_bucket);

            // Each handler attached here is detached in DisposeExporter; the two lists must stay
            // matched or a disposed exporter could still call into this object.
            m_exporter.StatisticsReceived += OnStatisticsReceived;
            m_exporter.ExportEnded += OnExportEnded;
            m_exporter.FilesCompleted += OnFilesCompleted;
            m_exporter.FileCreated += OnFileCreated;
            m_exporter.FileClosed += OnFileClosed;
            m_exporter.CollectionEventsReceived += OnCollectionEventsReceived;
        }

        /// <summary>
        /// Does nothing when no exporter exists. Handlers are detached before Dispose so no event
        /// reaches this object during teardown. The field is then set to null so later calls are
        /// no-ops. Errors are logged, not thrown, so it can run from finally blocks and OnDispose.
        /// </summary>
        protected void DisposeExporter()
        {
            try
            {
                if (m_exporter == null)
                    return;

                m_exporter.StatisticsReceived -= OnStatisticsReceived;
                m_exporter.ExportEnded -= OnExportEnded;
                m_exporter.FilesCompleted -= OnFilesCompleted;
                m_exporter.FileCreated -= OnFileCreated;
                m_exporter.FileClosed -= OnFileClosed;
                m_exporter.CollectionEventsReceived -= OnCollectionEventsReceived;
                m_exporter.Dispose();
                m_exporter = null;
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Error while trying to dispose exporter object...");
            }
        }

        /// <summary>
        /// Method to be overriden in derived class to inject custom transfer configuration for the exporter.
        /// </summary>
        protected virtual ArchiverTransferConfiguration GetTransferConfiguration(LeakyBucket bucket, IArchiveTransferContext context)
        {
            // The exporter is told to export every archive source, create a directory structure,
            // include watermarks and keep the configured minimum gap between sequences. It also
            // gets the importer's stream, sequence filter, archive sources and output path
            // provider, and the context's camera name and retention period.
            var config = new ArchiverTransferConfiguration(m_streamId, m_config.SequenceFilter, context.CameraName, PhysicalAddress.None, m_config.ArchiveSources, context.RetentionPeriod)
            {
                ArchiveSourcesMode = ArchiveSourcesMode.ExportAllArchiveSources,
                CreateDirectoryStructure = true,
                OutputPathProvider = m_exportOutputPathProvider,
                IncludeWatermarks = true,
                MinimumTimeBetweenSequencesSec = Common.ArchiveTransferStaticConfiguration.Instance.MinimumSecBetweenSeq
            };

            // Federated contexts pass their federated user level; all other contexts use level 1.
            byte userSecurityLevel = context.IsFederated ? context.FederatedUserLevel : (byte)1;
            // Added with Add, while the export reason on the next line is written through the
            // indexer.
            config.AdditionalParameters.Add("UserSecurityLevel", userSecurityLevel);

            // Setting export reason to scheduled on archiver
            config.AdditionalParameters["~~~ArchiverExportReason~~~"] = ArchiverExportReasons.Scheduled;

            // Trickle also calls this before creating the exporter; here it runs again each time a
            // configuration is built.
            UpdateSecurityInformationSource(context);

            return config;
        }

        /// <summary>
        /// Each yield return hands a continuation to the caller and resumes once it completes. The
        /// code checks CallbackException before EndContinuation and reads Result only after both.
        /// Every early exit sets context.TransferResult first.
        /// </summary>
        protected override IEnumerator<IContinuation> Trickle(CancellationToken cancelToken, IArchiveTransferContext context, LeakyBucket bucket)
        {
            // Per-run state is cleared so flags and collected files from an earlier run on this
            // importer don't affect this run's result.
            m_fOverlapError = false;
            m_fDatabaseError = false;
            m_listRecordingEvents.Clear();
            m_videoFiles.Clear();
            m_differentSources.Clear();

            StreamOwner[] owners = Owners;
            // All returns true for an empty array, so empty owners, null owners and owners that
            // are only this agent all end here with NoValidDataSourceSelf.
            if (owners == null || owners.All(x => x.OwnerId == GlobalArchiveTransferContext.AgentId))
            {
                context.TransferResult = new ArchiveTransferResult(TransferResultCode.NoValidDataSourceSelf);
                yield break;
            }

            UpdateSecurityInformationSource(context);

            // The transfer id becomes the exporter's friendly name.
            CreateExporter(TransferId.ToString(), context);

            // This agent's id is passed with the stream id. The result is either a list of archive
            // owners with their sources, or an RtspRequestStatus when the connection fails.
            var archiverListContinuation = Callflow.CreateContinuation(m_exporter.ConnectToAvailableArchiveSources(m_streamId, GlobalArchiveTransferContext.AgentId));

            yield return archiverListContinuation;

            List<Guid> listDisconnected = null;
            List<Guid> disconnectedMarkerOwners;
            Lantedor.Media.Export.ArchiverTransferConfiguration transferConfig;
            ExportRanges exportRanges;
            ExportRanges exportRangesNotFiltered;
            Dictionary<VideoSurveillance.Common.UniqueSource, HashSet<DateTimeRange>> lastOwnedSequenceEndTimePerSource;
            TimeSpan availableTime;

            // Any exit from this point, including yield break and cancellation, runs the finally
            // block that waits for statistics and disposes the exporter.
            try
            {
                if (archiverListContinuation.CallbackException != null)
                {
                    SetTransferResultFromException(context, archiverListContinuation.CallbackException);
                    yield break;
                }

                //Get the list of available archive sources and the sources that they contain
                archiverListContinuation.EndContinuation();
                // The as-cast gives null when the result is a request status rather than a list,
                // and the status is then mapped to a result.
                var archiverList = (archiverListContinuation.Result as List<KeyValuePair<ExportArchiveOwner, List<Source>>>);
                if (archiverList == null)
                {
                    //Error connecting to MR
                    SetTransferResultFromRtspRequestStatus(context, archiverListContinuation.Result as RtspRequestStatus);
                    yield break;
                }

                //FED / Federated user / User selection management
                if (!archiverList.Any())
                {
                    // No archiver answered at all, which is reported differently from archivers
                    // that answered without data.
                    context.TransferResult = new ArchiveTransferResult(TransferResultCode.NoValidDataSource);
                    yield break;
                }

                Logger.Debug?.Trace("Found the following archive servers: (Count:{0})\n - {1}\nOwners from BO:\n{2}", archiverList.Count,
                    archiverList.Select(x => x.Key.OwnerId).StringJoin("\n - "),
                    owners.Select(x => x.OwnerId.ToString() + " Fed: " + x.IsFederated.ToString()).StringJoin("\n"));


                // Example: config owners A, B and a federated F; archivers reported A and X.
                // Non-federated B is disconnected, and F is added below only if no federation
                // archiver was reported.
                listDisconnected = owners.Where(z => !z.IsFederated).Select(y => y.OwnerId).Except(archiverList.Select(x => x.Key.OwnerId)).ToList();

                if (owners.Any(x => x.IsFederated))
                {
                    if (!archiverList.Any(x => x.Key.IsFederation))
                    {
                        listDisconnected.AddRange(owners.Where(x => x.IsFederated).Select(y => y.OwnerId));
                    }
                }


                // This agent is never a source for its own import.
                archiverList.RemoveAll(x => x.Key.OwnerId == GlobalArchiveTransferContext.AgentId);
                // Only logs a mismatch: a non-federation archiver that has a source of
                // non-Recorded origin should already be listed in the configured owners.
                Logger.Assert(!archiverList.Where(z => !z.Key.IsFederation &&
                    z.Value != null && z.Value.Any(s => s.OriginType != OriginType.Recorded)).Select(x => x.Key.OwnerId).Except(owners.Select(y => y.OwnerId)).Any(),
                    $"List of owners in transfer group config not up to date\n For camera {TransferId} (group {m_config.Id}), MR says we have these owners:\n{archiverList.Select(x => x.Key.OwnerId).StringJoin("\n")}\nBut TransferGroup says we have these:\n{owners.Select(y => y.OwnerId).StringJoin("\n")}");


                //FED / Federated user / User selection management
                archiverList.RemoveAll(x => x.Value == null);

                // Every remaining archiver had a null source list.
                if (!archiverList.Any())
                {
                    context.TransferResult = new ArchiveTransferResult(TransferResultCode.NoDataFound);
                    yield break;
                }

                // Sources whose origin is this agent are dropped, which can leave an archiver with
                // an empty list.
                archiverList.ForEach(x => { x.Value.RemoveAll(s => s.OriginGuid == GlobalArchiveTransferContext.AgentId); });

                // Federation archivers are kept only when the context itself is federated.
                if (archiverList.Any(x => x.Key.IsFederation) && !context.IsFederated)
                {
                    Logger.Warning?.Trace("There should be no federated archive sources for {0} according to the config, but we have {1}. THEY WILL BE IGNORED!", TransferId,
                        archiverList.Where(x => x.Key.IsFederation).Select(y => y.Key.OwnerId).StringJoin(","));
                    archiverList.RemoveAll(x => x.Key.IsFederation);
                }

                if (Logger.IsDebugEnabled)
                {
                    if (archiverList.Any(x =>
                        !x.Value.Any()))
                    {
                        Logger.TraceDebug("These archivers are considered 'owners' of the current collection but don't have any sources:\n" +
                            archiverList.Where(x => !x.Value.Any()).Select(x => x.Key.OwnerId)
                            .StringJoin("\n"));
                    }
                }


                // Empty archivers, including those emptied just above, are removed after being
                // logged so they are never queried.
                archiverList.RemoveAll(x => !x.Value.Any());

                if (!archiverList.Any())
                {
                    context.TransferResult = new ArchiveTransferResult(TransferResultCode.NoSequences);
                    yield break;
                }

                {
                    //Added the 'New Fed' guid owner if applicable to the Transfer Group in BO
                    List<StreamOwner> newNoFedOwnersFromMediaRouter = new List<StreamOwner>();
                    // Non-federation archivers missing from the configured owners are added as
                    // non-federated owners, appended to the existing ones, and the full set is
                    // stored through UpdateOwners.
                    archiverList.Where(z => !z.Key.IsFederation).Select(x => x.Key.OwnerId).Except(owners.Select(y => y.OwnerId)).ForEach(o => newNoFedOwnersFromMediaRouter.Add(new StreamOwner(o, false)));
                    if (newNoFedOwnersFromMediaRouter.Any())
                    {
                        newNoFedOwnersFromMediaRouter.AddRange(owners.ToList());
                        UpdateOwners(newNoFedOwnersFromMediaRouter.ToArray());
                    }

                    if (Logger.IsInformationEnabled)
                    {
                        var log = $"final list has {archiverList.Count} owners and {archiverList.SelectMany(x => x.Value).Distinct().Count()} distinct sources";

                        var detailedMessage = new StringBuilder();
                        foreach (var ownerAndSources in archiverList)
                        {
                            var owner = ownerAndSources.Key;
                            var sources = ownerAndSources.Value;

                            detailedMessage.AppendLine($"Owner : {owner.OwnerId}");
                            detailedMessage.Append("  ");
                            detailedMessage.AppendLine(string.Join(Environment.NewLine + "  ", sources));
                        }

                        Logger.TraceInformation(new TraceEntry() { Message = log, DetailedMessage = detailedMessage.ToString() });
                    }

                    // Cutoff for this run. Example: last transfer started at 10:00 with
                    // MinutesToIgnore 5 gives 09:55, and nothing after 09:55 is requested.
                    DateTime mostRecentTimeToDownload = context.LastTransferStartedTime.AddMinutes(-m_config.MinutesToIgnore);

                    //Get completion markers (time up to which the transfer previously completed)
                    CallFlowContinuation retrieveMarkerCC = Callflow.CreateContinuation(GlobalArchiveTransferContext.TransferStatusPersistence.GetLastTransferMarkers(m_config.Id, context.CollectionId, Guid.Empty));
                    // Markers are loaded for this group and collection and hold, per source and
                    // archive source, the time up to which earlier transfers completed.
                    yield return retrieveMarkerCC;

                    if (retrieveMarkerCC.CallbackException != null)
                    {
                        SetTransferResultFromException(context, retrieveMarkerCC.CallbackException);
                        yield break;
                    }
                    retrieveMarkerCC.EndContinuation();
                    // A result that is not a marker list is treated as no markers.
                    m_markers = (retrieveMarkerCC.Result as List<TransferMarker>) ?? new List<TransferMarker>();

                    Logger.Debug?.Trace(m_markers.Count == 0 ? new TraceEntry("0 Markers from previous transfers") : new TraceEntry($"{m_markers.Count} Markers from previous transfers")
                    {
                        DetailedMessage = m_markers.StringJoin("\n")
                    });

                    //Iterate on all owners to find out missing time intervals between the last run (retention bug fix, etc), and update the sources' transfer status
                    exportRanges = new ExportRanges();
                    foreach (var ownerAndSources in archiverList)
                    {
                        foreach (var source in ownerAndSources.Value)
                        {
                            // A marker matches on encoder, usage, origin, media type and archive
                            // source; the source guid is not compared.
                            var marker = m_markers.FirstOrDefault(x => x.EncoderId == source.EncoderGuid &&
                                                                        x.UsageId == source.UsageGuid &&
                                                                        x.OriginId == source.OriginGuid &&
                                                                        x.MediaTypeId == source.MediaTypeGuid &&
                                                                        x.ArchiveSourceId == ownerAndSources.Key.OwnerId);
                            if (marker == null)
                            {
                                // A source seen for the first time starts at DateTime.MinValue, so
                                // its whole history up to the cutoff is requested. The marker is
                                // stored before continuing.
                                marker = new TransferMarker(m_config.Id, context.CollectionId, source.EncoderGuid, source.UsageGuid, source.OriginGuid, source.MediaTypeGuid, ownerAndSources.Key.OwnerId, DateTime.MinValue);
                                m_markers.Add(marker);

                                CallFlowContinuation updateMarkCC = Callflow.CreateContinuation(GlobalArchiveTransferContext.TransferStatusPersistence.UpdateTransferMarker(marker, DateTime.MinValue));
                                yield return updateMarkCC;
                                if (updateMarkCC.CallbackException != null)
                                {
                                    SetTransferResultFromException(context, updateMarkCC.CallbackException);
                                    yield break;
                                }
                                updateMarkCC.EndContinuation();
                            }

                            // Add range only if there's something to transfer (Mark < mostRecentTimeToDownload)
                            if (marker.CompletionMarker < mostRecentTimeToDownload)
                            {
                                // Example: marker 08:00 and cutoff 09:55 give one range from 08:00
                                // to 09:55; a marker at or after the cutoff adds nothing.
                                exportRanges.Set(ownerAndSources.Key, new VideoSurveillance.Common.UniqueSource(source.SourceGuid, source.EncoderGuid, source.UsageGuid, source.OriginGuid, source.MediaTypeGuid, source.OriginType),
                                    new List<DateTimeRange> { new DateTimeRange(marker.CompletionMarker, mostRecentTimeToDownload) });
                            }
                        }
                    }

                    Logger.Info?.Trace(new TraceEntry($"{m_markers.Count} Transfer Markers")
                    {
                        DetailedMessage = m_markers.StringJoin("\n")
                    });

                    //Nothing to transfer
                    if (!exportRanges.Any())
                    {
                        // Every marker is already at or past the cutoff.
                        context.TransferResult = new ArchiveTransferResult(TransferResultCode.NoSequences);
                        yield break;
                    }

                    //Compute disconnected owners (had a completion marker in transfer sources table, but were excluded when listing owners) which we couldn't transfer
                    disconnectedMarkerOwners = m_markers.Select(x => x.ArchiveSourceId).Distinct().Intersect(listDisconnected).ToList();
                    // Only owners that both had a stored marker and are disconnected count here;
                    // these are the ones that can make the result partially successful.
                    if (Logger.IsInformationEnabled && disconnectedMarkerOwners.Any())
                    {
                        Logger.TraceInformation("The following servers are unavailable (based on previous transfers): (Count:{0})\n - {1}",
                            disconnectedMarkerOwners.Count, disconnectedMarkerOwners.StringJoin("\n - "));
                    }

                    // Sanity check to make sure nothing changed w.r.t. the owners
                    Logger.Assert(exportRanges.OwnersCount() == archiverList.Count, "We did not request transfer from every available archiver");

                    Logger.Debug?.Trace(new TraceEntry("The following archivers are going to be queried for video transfer...")
                    {
                        DetailedMessage = " - " + exportRanges.Select(x => $"{x.Owner.OwnerId}: {x.Source}").StringJoin("\n - ")
                    });

                    // Checked before the range filtering and database work, which are the longer
                    // steps.
                    if (cancelToken.IsCancellationRequested)
                    {
                        context.TransferResult = new ArchiveTransferResult(TransferResultCode.Interrupted);
                        yield break;
                    }

                    //Extract ranges that were already transferred by the exporter
                    transferConfig = GetTransferConfiguration(bucket, context);

                    exportRangesNotFiltered = new ExportRanges();
                    // Both range collections go to the exporter along with the filter, timezone,
                    // minimum gap and federation level. The second collection, empty here, is read
                    // per owner and source in RemoveRangeAlreadyOwned, where it bounds the ranges
                    // kept.
                    m_exporter.UpdateRanges(exportRanges, exportRangesNotFiltered, m_config.SequenceFilter, context.Timezone, cancelToken, transferConfig.MinimumTimeBetweenSequencesSec, context.IsFederated, context.FederatedUserLevel);

                    if (Logger.IsInformationEnabled)
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (var sourceGroup in exportRanges.GroupBy(x => x.Owner))
                        {
                            var archiveSource = sourceGroup.Key.OwnerId;
                            // One line per archive source gives the total range count across its
                            // sources and the number of sources.
                            sb.AppendLine("Archive Source: {0} has {1} sequences for {2} sources", archiveSource, sourceGroup.Sum(x => x.Ranges.Count), sourceGroup.Count());
                            foreach (var entry in sourceGroup)
                            {
                                sb.AppendLine($"   -> {entry.Source} {entry.Ranges.Select(x => x.ToString(true)).StringJoin(",")}");
                            }
                        }
                        Logger.TraceInformation(new TraceEntry("Found {0} archive sources with a total of {1} subsequences to transfer",
                            exportRanges.Count, exportRanges.Sum(x => x.Ranges.Count))
                        {
                            DetailedMessage = sb.ToString()
                        });
                    }

                    // Remove any range outside of the retention period
                    RemoveRangeOutsideOfTheRetentionPeriod(exportRanges, transferConfig.RetentionPeriod);

                    // Remove any range that we already own
                    RemoveRangeAlreadyOwned(exportRanges, exportRangesNotFiltered, transferConfig.MinimumTimeBetweenSequencesSec, cancelToken);

                    // Get owned sequences time by source. Used when exporting to estimate progress.
                    lastOwnedSequenceEndTimePerSource = BuildOwnedSequenceEndTimeBySourceDictionary(exportRanges, cancelToken);

                    // Remove any source that don't have any range.
                    exportRanges.Where(x => !x.Ranges.Any()).ToList().ForEach(z => { exportRanges.Remove(z.Owner, z.Source); });
                }

                // Retention and ownership trimming may have emptied every source.
                if (!exportRanges.Any())
                {
                    context.TransferResult = new ArchiveTransferResult(TransferResultCode.NoSequences);
                    yield break;
                }

                if (cancelToken.IsCancellationRequested)
                {
                    context.TransferResult = new ArchiveTransferResult(TransferResultCode.Interrupted);
                    yield break;
                }

                // The same configured minutes also cap the gaps merged in RemoveRangeAlreadyOwned.
                availableTime = new TimeSpan(0, ArchiveTransferStaticConfiguration.Instance.ArchiveMinutesPerTransferForTrickle, 0);

                // Export sequences that we don't have yet.
                // Remaining are not in this transfer and are removed.
                m_exporter.ExportSync(transferConfig, exportRanges, availableTime, cancelToken, lastOwnedSequenceEndTimePerSource);

                // Runs after the synchronous export returns, so tracking for a file left open is
                // cleared before results are read.
                if (m_currentExportFileInfo != null)
                {
                    CleanCurrentExportFileInfo();
                }

                // m_differentSources is read under m_lock, the lock other code uses when it
                // touches this set.
                lock (m_lock)
                {
                    if (m_differentSources.Any())
                    {
                        RaiseSourcesImported(m_differentSources);
                    }
                }

                // Cancellation during the export reports Interrupted instead of the export's own
                // result.
                if (cancelToken.IsCancellationRequested)
                {
                    context.TransferResult = new ArchiveTransferResult(TransferResultCode.Interrupted);
                    yield break;
                }

                // The code starts as the default, then SetCodeFrom maps the export result onto it;
                // the error message is kept.
                context.TransferResult = new ArchiveTransferResult(default(TransferResultCode), m_exportResult.ErrorMessage);
                context.TransferResult.SetCodeFrom(m_exportResult.Result);

                Logger.Assert(context.TransferResult.Code != TransferResultCode.UnknownError, String.Format("Got code unknown error code {0} from export module", m_exportResult.Result));

                // A database error replaces whatever code the export gave.
                if (m_fDatabaseError)
                {
                    context.TransferResult.Code = TransferResultCode.RelatedDatabaseError;
                }

                // Only a success is downgraded: an overlap takes precedence, and disconnected
                // owners come second with their ids as the description.
                if (context.TransferResult.Code == TransferResultCode.Successful)
                {
                    if (m_fOverlapError)
                    {
                        Logger.Warning?.Trace("Detected overlapping sequences");
                        context.TransferResult.Code = TransferResultCode.SequenceOverlapFound;
                    }
                    else if (disconnectedMarkerOwners.Any())
                    {
                        Logger.Warning?.Trace("Transfer partially completed for {0}, some servers were unavailables: {1}", TransferId, disconnectedMarkerOwners.StringJoin(","));
                        context.TransferResult.Code = TransferResultCode.PartiallySuccessful;
                        context.TransferResult.Description = disconnectedMarkerOwners.StringJoin(",");
                    }
                }
            }
            finally
            {
                // The flag is set first so that any statistics event from here on signals the
                // event. The wait is at most one second and only when the exporter has not
                // reported its statistics complete, and then the exporter is disposed.
                m_exportCompleted = true;
                if (!m_exporter.StatisticsCompleted)
                {
                    m_statisticsAutoEvent.WaitOne(1000);
                }
                DisposeExporter();
            }
        }
        /// <summary>
        /// Runs one task per owner and source. Each task fetches the sequences the database already
        /// owns across the source's full span and replaces that source's ranges with what is still
        /// missing. A task that fails or gets no sequences leaves its ranges unchanged. WaitAll
        /// with the token throws OperationCanceledException if cancellation comes first.
        /// </summary>
        private void RemoveRangeAlreadyOwned(ExportRanges exportRanges, ExportRanges exportRangesNotFiltered, int minimumTimeBetweenSequencesSec, CancellationToken cancelToken)
        {
            var tasks = new List<Task>();
            foreach (var ranges in exportRanges)
            {
                // Example: ranges 08:00 to 09:00 and 10:00 to 11:00 give one query span from 08:00
                // to 11:00.
                var rangeToSync = new DateTimeRange(ranges.Ranges.Min(y => y.StartTime), ranges.Ranges.Max(y => y.EndTime));

                // The source is converted to the database type, with its origin type as an int.
                var sourceSql = new Database.Data.UniqueSource(ranges.Source.Collection, ranges.Source.Encoder, ranges.Source.Usage, ranges.Source.Origin, ranges.Source.MediaType, (int)ranges.Source.OriginType);

                //We'll use IDateTimeRanges to perform calculations
                var rangesAvailableForTrickling = ranges.Ranges.ToList<IDateTimeRange>();

                // Created unstarted so it is started only after it has been built; all tasks run
                // at the same time.
                var task = new Task(() =>
                {
                    try
                    {
                        List<TransferSequence> seqs = GlobalArchiveTransferContext.TransferStatusPersistence.GetSequences(sourceSql, rangeToSync.StartTime, rangeToSync.EndTime);
                        // Null and empty results both leave this source's ranges as they were.
                        if (seqs == null)
                        {
                            Logger.Warning?.Trace("asyncResult is not a valid AsyncResult<IList<TransferSequence>>.");
                        }
                        else if (seqs.Count == 0)
                        {
                            Logger.Info?.Trace($"No owned sequence for UniqueSource: {sourceSql} in Range starting from: {rangeToSync.StartTime} To: {rangeToSync.EndTime}");
                        }
                        else
                        {
                            List<DateTimeRange> rangesAlreadyOwned = new List<DateTimeRange>();
                            // Overlapping sequences pass through CheckAndCleanOverlapSequence
                            // before their times become owned ranges.
                            CheckAndCleanOverlapSequence(seqs).ForEach((s) => rangesAlreadyOwned.Add(new DateTimeRange(s.StartTime, s.EndTime)));

                            // Owned ranges are simplified using the configured minimum gap between
                            // sequences, in seconds.
                            rangesAlreadyOwned = rangesAlreadyOwned.Simplify(TimeSpan.FromSeconds(minimumTimeBetweenSequencesSec));

                            //Trickle intervals obtained by trimming the available ranges (from MediaRouter) by the owned ranges (from database)

                            var rangesToTrickle =
                                DateTimeRangeHelper.TrimListWithMasksInverted(rangesAvailableForTrickling, new List<IDateTimeRange>(rangesAlreadyOwned))
                                .Select(r => new DateTimeRange(r.StartTime, r.EndTime)).ToList().Intersection(exportRangesNotFiltered.Get(ranges.Owner, ranges.Source));

                            //Remove range less than 2 seconds
                            rangesToTrickle.RemoveAll(r => r.SpanBetweenBoundaries.TotalMilliseconds < 2000);

                            //Complement gives the "holes" in between owned ranges, gaps to trickle
                            var complementRange = rangesToTrickle.Complement().ToList();

                            //Remove complement ranges that are out of rangeToSync
                            complementRange.RemoveAll(r => r.StartTime < rangeToSync.StartTime || r.EndTime > rangeToSync.EndTime);

                            // The final list takes the ranges to trickle and merges in the gaps
                            // between them. A gap is kept only if it is shorter than the
                            // configured minutes, overlaps no owned range and lies inside one
                            // available range. Example: gap 08:30 to 08:40 with a 60-minute
                            // setting passes the length test.
                            var finalRangesToTrickle = rangesToTrickle.Merge(complementRange.Where(r =>
                                     r.SpanBetweenBoundaries.TotalMinutes < ArchiveTransferStaticConfiguration.Instance.ArchiveMinutesPerTransferForTrickle &&
                                     !rangesAlreadyOwned.Any(ro => ro.IsOverlaping(r)) && rangesAvailableForTrickling.Any(ra => ra.ContainsRange(r))).ToList());

                            // The old entry for this owner and source is removed and rebuilt from
                            // the final ranges.
                            exportRanges.Remove(ranges.Owner, ranges.Source);
                            finalRangesToTrickle.ForEach(range => exportRanges.Add(ranges.Owner, ranges.Source, new DateTimeRange(range.StartTime, range.EndTime)));
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceError(ex, $"Error during asynchronous {nameof(RemoveRangeAlreadyOwned)}()");
                    }
                });

                task.Start();

                tasks.Add(task);
            }

            // The returned ranges depend on every task finishing, so this waits for all of them or
            // for cancellation.
            Task.WaitAll(tasks.ToArray(), cancelToken);
        }
        #endregion
    }
}
