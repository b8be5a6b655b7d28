/*
 * Backs up the local archiver agent's recordings of one camera by exporting, for each of its
 * sources, the time range between that source's stored completion marker and a cutoff before the
 * last transfer start. Trickle is an iterator of continuations. It checks that this agent is among
 * the group owners, creates the exporter, connects to archive sources, loads the persisted markers
 * and creates any missing ones, builds export ranges, then runs a blocking export and records the
 * outcome in context.TransferResult. While the export runs, the exporter's FilesCompleted event
 * moves the matching markers forward and adds produced file names to m_listBackupsets, which
 * become LastCreatedFiles on success. Once the connect continuation has resumed, the finally block
 * disposes the exporter however the iterator ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using Lantedor.Archiver.ArchiveTransfer.Common;
using Lantedor.Archiver.Database.Data;
using static Lantedor.Archiver.Entities.TransferGroup;
using Lantedor.Archiver.Interfaces;
using Lantedor.Concurrency;
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using static Lantedor.Extensions;
using Lantedor.Media.Export;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Net.Streaming.Rtsp.Client;
using Lantedor.Network;
using Lantedor.Platform.Common;
using Lantedor.Platform.DataModel;
using Lantedor.Platform.Entities;
using Lantedor.Platform.Objects;
using Lantedor.Security;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Wrappers;
using Lantedor.StreamManagement.Playback.Data;
using Lantedor.VideoSurveillance.Archiver.Common;
using Lantedor.VideoSurveillance.Archiver.Etl.UI;
using Lantedor.VideoSurveillance.Archiver.StreamProvider;
using Lantedor.VideoSurveillance.Archiving.DiskManagement;
using Lantedor.VideoSurveillance.BusinessObjects;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.Common.Interfaces;
using Lantedor.VideoSurveillance.DataModel;
using Lantedor.VideoSurveillance.Modules.CameraData;
using Lantedor.VideoSurveillance.PtzManagement;
using Lantedor.VideoSurveillance.Resources;
using Lantedor.VideoSurveillance.UnitControl.Host;
using Lantedor.Video.IO.Helpers;

namespace Lantedor.Archiver.ArchiveTransfer.ArchiveImporter
{
	/// <summary>
	/// Backup variant of ArchiveImporter that drives a TricklingExporterEngine and records its
	/// progress in persisted transfer markers.
	/// </summary>
	public class BackupArchiveImporter : ArchiveImporter
	{
		/// <summary>
		/// Set by CreateExporter and set back to null by DisposeExporter; Trickle and the event
		/// handlers rely on it being live between those two calls.
		/// </summary>
		protected TricklingExporterEngine m_exporter = null;
		/// <summary>
		/// Reset at the start of each Trickle run and filled by OnFilesCompleted with the paths of
		/// files that exist on disk.
		/// </summary>
		protected List<string> m_listBackupsets;

		public BackupArchiveImporter(
			Guid transferId, 
			ITransferStreamConfig streamConfig,
			ITransferGroupConfig config,
			IExportOutputPathProvider outputPathProvider,
			StreamOwner[] owners, 
			LeakyBucket bucket
		) : base(
			transferId,
			streamConfig,
			config,
			bucket,
			owners,
			outputPathProvider
		)
		{
		}

		#region Events
		/// <summary>
		/// Forwards exporter progress to the base class, converting the reported bit rate to a
		/// BitRate through an unsigned cast.
		/// </summary>
		protected void OnStatisticsReceived(object sender, ExportStatisticsEventArgs e)
		{
			RaiseStatsUpdated(e.ExportPercentComplete, BitRate.FromBitsPerSecond((ulong)e.BitRate), e.TotalBytesTransfered);
		}

		/// <summary>
		/// Called by the exporter each time a sub-transfer finishes; it collects the produced files
		/// and persists the new completion time for each source it reports.
		/// </summary>
		private void OnFilesCompleted(object sender, ExportFilesCompletedEventArgs e)
		{
			try
			{
				if (Logger.IsDebugEnabled)
				{
					Logger.TraceDebug(new TraceEntry("Subtransfer completed for owner {0}, {1} files transfered (EndTime={2}) with {3} collection events", e.ArchiveSource, e.Files.Count, e.LastFileEndTimes.Values.Max(), e.CollectionEvents.Count) { DetailedMessage = " - " + e.Files.StringJoin("\n - ") });
				}

				// Only files still present on disk count; if none exist, no marker is advanced, so
				// the next run exports the same period again.
				List<string> listBackupFiles = e.Files.Where(x => File.Exists(x.Filename)).Select(x => x.Filename).ToList();
				if (listBackupFiles.Any())
				{
					m_listBackupsets.AddRange(listBackupFiles);

					foreach (var lastCompleteComp in e.LastFileEndTimes)
					{
						// DateTime.MinValue means no end time was reported for that source, so its
						// marker is left unchanged.
						if (lastCompleteComp.Value != DateTime.MinValue)
						{
							var source = lastCompleteComp.Key;
							// Matching uses collection, encoder, usage, origin and media type;
							// unlike Trickle, it does not compare ArchiveSourceId.
							var correspondingMarker = m_markers.FirstOrDefault(x => x.CollectionId == source.Collection && x.EncoderId == source.Encoder && x.UsageId == source.Usage && x.OriginId == source.Origin && x.MediaTypeId == source.MediaType);
							if (correspondingMarker != null)
							{
								Logger.TraceInformation("Updating marker {0} with CompletionTime={1}", correspondingMarker, lastCompleteComp.Value);
								// The stored marker is 5 ms past the last file's end, e.g. an end
								// of 10:00:00.000 is saved as 10:00:00.005, so the next range
								// starts just after data already backed up.
								Callflow.Execute(GlobalArchiveTransferContext.TransferStatusPersistence.UpdateTransferMarker(correspondingMarker, lastCompleteComp.Value.AddMilliseconds(5)));
							}
							else
							{
								Logger.Assert(false, "Not in our marker list: " + source);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are logged rather than rethrown, so a failed marker update does not
				// propagate out of the exporter's event.
				Logger.TraceError(ex, "OnFilesCompleted");
			}
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Any previous exporter is disposed first so its handlers are detached before the new
		/// instance is subscribed to the same three events.
		/// </summary>
		protected virtual void CreateExporter(string friendlyName, IArchiveTransferContext context)
		{
			DisposeExporter();

			bool allowSecondHandTransfer = ArchiveTransferStaticConfiguration.Instance.AllowSecondHandArchiveTransfer;
			m_exporter = new TricklingExporterEngine(friendlyName, MediaContext, true, allowSecondHandTransfer, new LeakyBucket(0));
			m_exporter.StatisticsReceived += OnStatisticsReceived;
			m_exporter.ExportEnded += OnExportEnded;
			m_exporter.FilesCompleted += OnFilesCompleted;
		}

		/// <summary>
		/// Handlers are removed before Dispose so a disposed engine cannot call back into this
		/// importer; when m_exporter is already null the call does nothing.
		/// </summary>
		protected void DisposeExporter()
		{
			try
			{
				if (m_exporter != null)
				{
					m_exporter.StatisticsReceived -= OnStatisticsReceived;
					m_exporter.ExportEnded -= OnExportEnded;
					m_exporter.FilesCompleted -= OnFilesCompleted;
					m_exporter.Dispose();
					m_exporter = null;
				}
			}
			catch (Exception ex)
			{
				// A failure during disposal is only logged as a warning, so cleanup in Trickle's
				// finally block never throws.
				Logger.TraceWarning(ex, "Error while trying to dispose exporter object...");
			}
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Builds the backup export settings: listed sources only, directory structure created,
		/// sequences collapsed, watermarks included, output under a subfolder named after the
		/// group. It also refreshes the security information source on the context as a side
		/// effect.
		/// </summary>
		protected ArchiverTransferConfiguration GetTransferConfiguration(IArchiveTransferContext context)
		{
			var transferConfiguration = new ArchiverTransferConfiguration(
				GlobalArchiveTransferContext.ToValidLocalRtspEndpoint(m_streamId),
				m_config.SequenceFilter,
				TransferId.ToString(),
				PhysicalAddress.None,
				GlobalArchiveTransferContext.AgentId.ObjectToList(),
				context.RetentionPeriod)
			{
				OutputPathProvider = m_exportOutputPathProvider,
				ArchiveSourcesMode = ArchiveSourcesMode.IncludeListedSources,
				CreateDirectoryStructure = true,
				CollapseSequences = true,
				IsBackup = true,
				IncludeWatermarks = true,
				MinimumTimeBetweenSequencesSec = ArchiveTransferStaticConfiguration.Instance.MinimumSecBetweenSeq,
				OptionalSubfolder = m_config.Name
			};

			transferConfiguration.AdditionalParameters.Add("UserSecurityLevel", (byte)1);
			// Marks the export as an archive transfer through the additional parameter map.
			transferConfiguration.AdditionalParameters["~~~ArchiverExportReason~~~"] = ArchiverExportReasons.ArchiveTransfer;

			UpdateSecurityInformationSource(context);

			return transferConfiguration;
		}
		#endregion

		#region Protected overrides

		// Entry point for the trickling strategy
		protected override IEnumerator<IContinuation> Trickle(CancellationToken cancelToken, IArchiveTransferContext context, LeakyBucket bucket)
		{
			//Backupset
			m_listBackupsets = new List<string>();
			// Fails immediately with FailedWrongAgentSelection when Owners is null or no owner has
			// this agent's id, before any exporter is created.
			if (Owners == null || Owners.All(y => y.OwnerId != GlobalArchiveTransferContext.AgentId))
			{
				//If the agent is not part of the group, we shouldn't use this archive
				context.TransferResult = new ArchiveTransferResult(TransferResultCode.FailedWrongAgentSelection, String.Format(TLanguage.GetString(268435730), GlobalArchiveTransferContext.AgentId, TransferId), true);
				yield break;
			}

			UpdateSecurityInformationSource(context);
			CreateExporter(TransferId.ToString(), context);

			// Asks the exporter which archive sources the local agent can serve for this stream's
			// RTSP endpoint; the result is read after the continuation resumes.
			var connect = Callflow.CreateContinuation(
					m_exporter.ConnectToAvailableArchiveSources(GlobalArchiveTransferContext.ToValidLocalRtspEndpoint(m_streamId), GlobalArchiveTransferContext.AgentId, null)
				);

			yield return connect;

			try
			{
				// A failure in the connect call is turned into a transfer result by the base class
				// and ends the run.
				if (connect.CallbackException != null)
				{
					SetTransferResultFromException(context, connect.CallbackException);
					yield break;
				}

				connect.EndContinuation();

				// The connect result is either a list of owners with their sources or, on failure,
				// an RtspRequestStatus.
				var ownerList = connect.Result as List<KeyValuePair<ExportArchiveOwner, List<StreamManagement.Playback.Data.Source>>>;

				if (ownerList == null)
				{
					//check if we could access the GDAC, what happen when it's locked
					var status = connect.Result as RtspRequestStatus;
					// RTSP status 503 (Service Unavailable) is reported as FailedToConnectArchiver
					// with a localized message; any other status, including a null one, is mapped
					// by SetTransferResultFromRtspRequestStatus.
					if (status != null && (int)status.Status == 503)
					{
						//the DVR is locked
						context.TransferResult = new ArchiveTransferResult(TransferResultCode.FailedToConnectArchiver, TLanguage.GetString(268435731), true);
					}
					else
					{
						SetTransferResultFromRtspRequestStatus(context, status);
					}

					yield break;
				}

				// An empty owner list is also reported as FailedToConnectArchiver.
				if (!ownerList.Any())
				{
					context.TransferResult = new ArchiveTransferResult(TransferResultCode.FailedToConnectArchiver, TLanguage.GetString(268435731), true);
					yield break;
				}

				Logger.Debug
				?.Trace("Found the following archive servers: (Count:{0})\n - {1}\nOwners from BO:\n{2}", ownerList.Count, ownerList.Select(x => x.Key.OwnerId).StringJoin("\n - "), Owners.Select(x => x.OwnerId + " Fed: " + x.IsFederated).StringJoin("\n"));

				//We should only get the source of this local camera (or maybe the archived camera remotely)
				Logger.Assert(ownerList.Count <= 1, "For a backup we should only query the current archiver agent");

				ExportRanges exportRanges = new ExportRanges();

				// When the camera id is not in the group's ArchiveSources, only owners that are
				// listed there are kept.
				if (!m_config.ArchiveSources.Contains(TransferId))
				{
					// this archive source is no longer part of this transfer
					Logger.Assert(m_config.ArchiveSources.Contains(GlobalArchiveTransferContext.AgentId), $"This archiver agent ({GlobalArchiveTransferContext.AgentId}) and the camera {TransferId} are not specified in the ArchiveSource list of group {m_config.Id}. This object should not exist.");
					ownerList.RemoveAll(x => !m_config.ArchiveSources.Contains(x.Key.OwnerId)); // keep only archiver agents in this group
				}

				//If the camera is already archived in a remote archive, no need to backup this archive agent
				if (ownerList.Count != 1 || ownerList.First().Key.OwnerId != GlobalArchiveTransferContext.AgentId || ownerList.First().Value == null)
				{
					// Backup failed
					Logger.Warning
					?.Trace("We couldn't get the list of sources to backup, abort the operation");
					// Reached unless exactly one owner remains, that owner is this agent, and its
					// source list is not null.
					context.TransferResult = new ArchiveTransferResult(TransferResultCode.Failed, "", true);
					yield break;
				}

				//We assume there is a max of one archive source
				var owner = ownerList.First();
				// An owner with no sources has nothing to back up and is reported as
				// FailedToConnectArchiver.
				if (owner.Value.Count == 0)
				{
					Logger.Info
					?.Trace("There is no unique source, abort the operation {0}", TransferId);
					context.TransferResult = new ArchiveTransferResult(TransferResultCode.FailedToConnectArchiver, "", true);
					yield break;
				}

				Guid agentId = GlobalArchiveTransferContext.AgentId;
				// Loads the markers persisted by earlier runs for this group, collection and
				// agent.
				var callMarkers = Callflow.CreateContinuation(
						GlobalArchiveTransferContext.TransferStatusPersistence.GetLastTransferMarkers(m_config.Id, context.CollectionId, agentId)
					);
				yield return callMarkers;

				if (callMarkers.CallbackException != null)
				{
					SetTransferResultFromException(context, callMarkers.CallbackException);
					yield break;
				}
				callMarkers.EndContinuation();

				// A result that is not a marker list is treated as having no markers.
				m_markers = (callMarkers.Result as List<TransferMarker>) ?? new List<TransferMarker>();

				Logger.Debug
				?.Trace(m_markers.Count == 0 ? new TraceEntry("0 Markers from previous transfers") : new TraceEntry($"{m_markers.Count} Markers from previous transfers") { DetailedMessage = m_markers.StringJoin("\n") });

				// For a backup we kind of don't care from which sources we are coming, just export everything
				foreach (var source in ownerList.First().Value)
				{
					// A source without a marker for this agent gets one at DateTime.MinValue,
					// persisted right away, so its first range starts at the beginning of the
					// archive; each new marker is saved with its own awaited call.
					if (m_markers.FirstOrDefault(x => x.EncoderId == source.EncoderGuid && x.UsageId == source.UsageGuid && x.OriginId == source.OriginGuid && x.MediaTypeId == source.MediaTypeGuid && x.ArchiveSourceId == agentId) == null)
					{
						//First time we backup this source, so we create the default marker equals to zero.
						var m = new TransferMarker(m_config.Id, context.CollectionId, source.EncoderGuid, source.UsageGuid, source.OriginGuid, source.MediaTypeGuid, agentId, DateTime.MinValue);
						m_markers.Add(m);
						var call = Callflow.CreateContinuation(
							GlobalArchiveTransferContext.TransferStatusPersistence.UpdateTransferMarker(m, DateTime.MinValue)
						);
						yield return call;

						if (call.CallbackException != null)
						{
							SetTransferResultFromException(context, call.CallbackException);
							yield break;
						}

						call.EndContinuation();
					}
				}

				// Cancellation before the export is reported as FailedTimedOut.
				if (cancelToken.IsCancellationRequested)
				{
					context.TransferResult = new ArchiveTransferResult(TransferResultCode.FailedTimedOut, "", true);
					yield break;
				}

				// Last transfer time is the endtime of the last successful transfer
				DateTime lastTransferStartedTime = context.LastTransferStartedTime;

				// The oldest marker decides: with a last start of 12:00:00 and an oldest marker of
				// 11:59:30 the gap is 30 s, so the run ends as Success without exporting.
				// m_markers is never empty here because every source was given a marker above.
				if (lastTransferStartedTime - m_markers.Min(x => x.CompletionMarker) < TimeSpan.FromMinutes(1))
				{
					Logger.Info
					?.Trace("We won't backup less than 1 min of data");
					context.TransferResult = new ArchiveTransferResult(TransferResultCode.Success, "", true);
					yield break;
				}

				// Endtime of the trickling schedule
				DateTime backupEndTime = lastTransferStartedTime.AddMinutes(-m_config.MinutesToIgnore);

				// One range per source runs from its marker to the cutoff; e.g. with
				// MinutesToIgnore = 5 and a last start of 12:00, a marker at 11:00 gives
				// 11:00–11:55, while a marker at 11:57 adds no range.
				foreach (var source in ownerList.First().Value)
				{
					var marker = m_markers.FirstOrDefault(x => x.EncoderId == source.EncoderGuid && x.UsageId == source.UsageGuid && x.OriginId == source.OriginGuid && x.MediaTypeId == source.MediaTypeGuid && x.ArchiveSourceId == agentId);
					if (marker != null && marker.CompletionMarker < backupEndTime)
					{
						exportRanges.Set(owner.Key,
										 new Lantedor.VideoSurveillance.Common.UniqueSource(source.SourceGuid, source.EncoderGuid, source.UsageGuid, source.OriginGuid, source.MediaTypeGuid, source.OriginType),
										 new List<DateTimeRange> { new DateTimeRange(marker.CompletionMarker, backupEndTime) });
					}
				}

				// If every marker is already at or past the cutoff, nothing is exported and the
				// run is reported as FailedToConnectArchiver.
				if (!exportRanges.Any())
				{
					context.TransferResult = new ArchiveTransferResult(TransferResultCode.FailedToConnectArchiver, "", true);
					yield break;
				}

				ArchiverTransferConfiguration exportConfiguration = GetTransferConfiguration(context);
				// Passes the sequence filter, timezone and minimum gap between sequences to the
				// exporter together with the ranges; entries whose range list is empty are removed
				// below.
				m_exporter.UpdateRanges(exportRanges, null, m_config.SequenceFilter, context.Timezone, cancelToken, exportConfiguration.MinimumTimeBetweenSequencesSec, false, 255);

				if (cancelToken.IsCancellationRequested)
				{
					context.TransferResult = new ArchiveTransferResult(TransferResultCode.FailedTimedOut, "", true);
					yield break;
				}
				if (Logger.IsDebugEnabled)
				{
					StringBuilder traceMessage = new StringBuilder();

					// The debug trace groups ranges by owner and lists each source's ranges.
					foreach (var group in exportRanges.GroupBy(x => x.Owner))
					{
						Guid id = group.Key.OwnerId;
						traceMessage.AppendLine("Archive Source: {0} has {1} sequences for {2} sources", id, group.Sum(x => x.Ranges.Count), group.Count());
						foreach (var item in group)
						{
							traceMessage.AppendLine("   -> " + item.Source + " " + item.Ranges.StringJoin(","));
						}
					}

					Logger.TraceDebug(new TraceEntry("Found {0} archive sources with a total of {1} subsequences to transfer", exportRanges.Count, exportRanges.Sum(x => x.Ranges.Count)) { DetailedMessage = traceMessage.ToString() });
				}

				// Entries left with no ranges are removed so the export only covers sources that
				// have data.
				exportRanges.Where(a => !a.Ranges.Any()).ToList().ForEach(x => exportRanges.Remove(x.Owner, x.Source));

				if (!exportRanges.Any())
				{
					context.TransferResult = new ArchiveTransferResult(TransferResultCode.FailedToConnectArchiver, "", true);
					yield break;
				}
				if (cancelToken.IsCancellationRequested)
				{
					context.TransferResult = new ArchiveTransferResult(TransferResultCode.FailedTimedOut, "", true);
					yield break;
				}

				// The export may run for up to the configured number of minutes per backup
				// transfer.
				var timeToWaitForExport = new TimeSpan(0, ArchiveTransferStaticConfiguration.Instance.ArchiveMinutesPerTransferForBackup, 0);

				// Exporter is blocking
				m_exporter.ExportSync(exportConfiguration, exportRanges, timeToWaitForExport, cancelToken);

				// After a cancelled export no result is set here.
				if (cancelToken.IsCancellationRequested)
				{
					yield break;
				}

				// The result starts as None with the export's error message, then takes its code
				// from m_exportResult, which this class does not assign.
				context.TransferResult = new ArchiveTransferResult(TransferResultCode.None, m_exportResult.ErrorMessage, true);
				context.TransferResult.SetCodeFrom(m_exportResult.Result);
				// Only a successful run publishes the backed-up file names, joined with
				// semicolons.
				if (context.TransferResult.Code == TransferResultCode.Success)
				{
					//We don-have any files for failed copy
					context.LastCreatedFiles = String.Join(";", m_listBackupsets);
				}
			}
			finally
			{
				// Detaches handlers and disposes the exporter on every exit from the try block,
				// including early breaks and disposal of the iterator.
				DisposeExporter();
			}
		}

		#endregion
	}
}
