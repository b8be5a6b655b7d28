/*
 * Restores the contents of a G64x backup or export archive into archiver storage and indexes them
 * in the persistence layer. Trickle opens the container, checks its type and time window, and
 * reserves a restore GUID for each source origin. For each subfile inside the requested window it
 * then allocates a destination file, records it, extracts the bytes and stores its events. While
 * extraction runs, a 100 ms timer reports progress and bit rate from byte counters shared under
 * m_lockTask. Restore GUIDs are reserved in a static list shared by every instance and released in
 * Trickle's finally block.
 */
using Lantedor.Archiver.ArchiveTransfer.Common;
using Lantedor.Archiver.Common;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Entities;
using Lantedor.Concurrency;
using Lantedor.Media.Export;
using Lantedor.Memory;
using Lantedor.Net;
using Lantedor.Net.Streaming;
using Lantedor.Network;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Video.IO;
using Lantedor.Video.IO.Helpers;
using Lantedor.VideoSurveillance.Archiving.DiskManagement;
using Lantedor.VideoSurveillance.Common.Enumerations;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;

namespace Lantedor.Archiver.ArchiveTransfer.ArchiveImporter
{
	public class RestoreArchiveImporter : ArchiveImporter
	{
		/// <summary>
		/// Interval of the progress timer; each tick raises one stats update.
		/// </summary>
		private const double ProgressTimerPeriodMs = 100.0;
		private readonly System.Timers.Timer m_timer;
		/// <summary>
		/// Sum of the declared sizes of every subfile in the archive, including ones later skipped
		/// as out of range. It is the denominator for progress, and zero disables the timer's
		/// reporting.
		/// </summary>
		private long m_lTotalFileSize;
		/// <summary>
		/// Bytes copied so far for the file being extracted. It is passed by reference to
		/// ExtractFile, read by the timer thread and reset to zero once each file completes.
		/// </summary>
		private long m_lCurrentFileBytesCopied;
		private long m_lTotalBytesCopied;
		/// <summary>
		/// Byte total seen at the previous timer tick, so each tick feeds only the difference to
		/// the bit rate computation.
		/// </summary>
		private long m_bitratePreviousSize;
		private CancellationToken m_cancelToken;
		private readonly MemoryBufferPool m_bufferPool = new MemoryBufferPool("BackupRestorer");
		private readonly object m_lockTask = new object();
		private readonly IFileAllocator m_fileAllocator;
		private readonly BitRateComputation m_bitrateComp = new BitRateComputation();
		/// <summary>
		/// Destination sources resolved during this run, keyed by UniqueSource.GetHashCode. Each
		/// source is fetched from persistence at most once per key, and the values are reported and
		/// used for video events at the end.
		/// </summary>
		private readonly Dictionary<int, UniqueSource> restoredSources = new Dictionary<int, UniqueSource>();
		/// <summary>
		/// Destination paths allocated in this run. AbortRestore deletes them, and on success they
		/// are joined into context.LastCreatedFiles.
		/// </summary>
		private readonly List<string> restoredFiles = new List<string>();
		/// <summary>
		/// Guards s_listRestoreGuidsInUse. Both fields are static, so GUID reservations are visible
		/// across all concurrent importers.
		/// </summary>
		private static readonly object s_lock = new object();
		private static readonly List<Guid> s_listRestoreGuidsInUse = new List<Guid>();
		private readonly ITransferGroupConfig restoreConfig;

		/// <summary>
		/// Path of the G64x archive to restore, taken from the stream id.
		/// </summary>
		private string FileToRestore
		{
			get;
			set;
		}

		private ITransferStatusPersistence Persistence
		{
			get
			{
				return GlobalArchiveTransferContext.TransferStatusPersistence;
			}
		}

		/// <summary>
		/// Sets up the restore without starting anything; the timer is created here but only runs
		/// inside Trickle.
		/// </summary>
		public RestoreArchiveImporter(Guid transferId, ITransferStreamConfig streamConfig, ITransferGroupConfig config, IFileAllocator fileAllocator, LeakyBucket bucket)
			: base(transferId, streamConfig, config, bucket, null, null)
		{
			restoreConfig = config;
			Guard.ArgumentNotNull(restoreConfig, "restoreConfig");
			FileToRestore = streamConfig.StreamId;
			m_fileAllocator = fileAllocator;
			m_timer = new System.Timers.Timer(ProgressTimerPeriodMs);
			m_timer.Elapsed += OnTimerElapsed;
		}

		/// <summary>
		/// Runs the whole restore and reports the outcome through context.TransferResult. Every
		/// failure result is built with retry set to true. Success is set either at the end or
		/// early, when the archive does not overlap the requested window.
		/// </summary>
		protected override IEnumerator<IContinuation> Trickle(CancellationToken mCancelToken, IArchiveTransferContext context, LeakyBucket bucket)
		{
			DateTime end = m_config.ProtectionEnd;
			string file = FileToRestore;
			m_lTotalFileSize = 0L;
			m_cancelToken = mCancelToken;
			restoredFiles.Clear();
			restoredSources.Clear();
			m_bitrateComp.Reset();
			restoreConfig.GetTimeRange(m_streamId, out var startTimeRestore, out var endTimeRestore);
			Guid guidRestoreSet = m_config.Id;
			Dictionary<Guid, Guid> originToRestoreGuid = new Dictionary<Guid, Guid>();
			Guard.NotEmptyGuid(guidRestoreSet, "guidRestoreSet");
			bool restoreSuccess = false;
			// A missing or empty path fails before the timer starts, so the finally block below
			// does not run for this case.
			if (string.IsNullOrEmpty(file) || !File.Exists(file))
			{
				context.TransferResult = new ArchiveTransferResult(TransferResultCode.InvalidInputFile, string.Format(TLanguage.GetString("RestoreCorruptedFile"), file), retry: true);
				yield break;
			}
			else
			{
				m_timer.Start();
				try
				{
					using (IG64xArchiveReader reader = ArchiveFile.OpenG64xArchive(file))
					{
						// The archive-type restriction applies only when EnforceBackupTypeCheck is
						// enabled; otherwise any archive type is accepted.
						if (reader.ArchiveType != G64xArchive.ArchiveType.Backup && reader.ArchiveType != G64xArchive.ArchiveType.Export && ArchiveTransferStaticConfiguration.Instance.EnforceBackupTypeCheck)
						{
							context.TransferResult = new ArchiveTransferResult(TransferResultCode.InvalidInputFile, string.Format(TLanguage.GetString("RestoreNotBackup"), file, reader.ArchiveType), retry: true);
							yield break;
						}
						// The archive lies entirely outside the requested window: the run reports
						// success at 100% with no created files.
						if (reader.StartTime > endTimeRestore || reader.EndTime < startTimeRestore)
						{
							Logger.TraceDebug("Nothing to do for G64x {0}, we want {1}->{2} but the file contains {3}->{4}", file, startTimeRestore, endTimeRestore, reader.StartTime, reader.EndTime);
							context.LastCreatedFiles = string.Empty;
							RaiseStatsUpdated(100.0, BitRate.FromBytesPerSecond(0UL), 0L);
							context.TransferResult = new ArchiveTransferResult(TransferResultCode.Success, "", retry: true);
							yield break;
						}
						Guid archiveEntityId = reader.EntityId;
						// The caller's collection id and camera name win; archive values only fill
						// them when they are empty.
						if (context.CollectionId == Guid.Empty)
						{
							context.CollectionId = archiveEntityId;
						}
						if (string.IsNullOrEmpty(context.CameraName))
						{
							context.CameraName = reader.EntityName;
						}
						Guid guidSavedCollection = context.CollectionId;
						List<G64xArchive.ArchiveFileInfo> listFiles = reader.Files;
						m_lTotalFileSize = listFiles.Select((G64xArchive.ArchiveFileInfo x) => x.FileSize).Sum();
						List<G64xArchive.ProtectedFile> listProtectedFiles = null;
						// Per-file protection data is used only for Backup archives that carry
						// specific data, and only when the group sets no protection end
						// (MinValue). If deserialization fails, the exception is swallowed and the
						// list stays null, so every file falls back to that group value.
						if (reader.ArchiveType == G64xArchive.ArchiveType.Backup && reader.SpecificData != null && end == DateTime.MinValue)
						{
							try
							{
								G64xArchive.BackupSpecificData backupSpecificData = G64xArchive.BackupSpecificData.Deserialize(reader.SpecificData);
								listProtectedFiles = backupSpecificData.ProtectedFiles;
							}
							catch (Exception)
							{
							}
						}
						if (!listFiles.Any() || m_lTotalFileSize == 0L)
						{
							context.TransferResult = new ArchiveTransferResult(TransferResultCode.InvalidInputFile, TLanguage.GetString("RestoreEmptyG64"), retry: true);
							yield break;
						}
						// Each origin needs one restore GUID, computed over the clamped window.
						// For example, an archive covering 10:00–12:00 with a request for
						// 11:00–13:00 gives 11:00–12:00. In RestoreGuid mode, an origin that
						// overlaps a previous restore set gets a failure result and is left out of
						// the map.
						if (restoreConfig.ArchiveTransferType == TransferGroup.Type.RestoreGuid)
						{
							foreach (Lantedor.VideoSurveillance.Common.UniqueSource us in reader.Sources)
							{
								Guid generatedRestoreGuid = TakeAvailableRestoreGuidWithoutOverlap(guidSavedCollection, us.Origin, (reader.StartTime > startTimeRestore) ? reader.StartTime : startTimeRestore, (reader.EndTime < endTimeRestore) ? reader.EndTime : endTimeRestore);
								if (generatedRestoreGuid == Guid.Empty)
								{
									Logger.TraceError("Restore video file {0} is overlapping with another archive", FileToRestore);
									context.TransferResult = new ArchiveTransferResult(TransferResultCode.InvalidInputFile, string.Format(TLanguage.GetString("RestoreOverlapingFile"), FileToRestore), retry: true);
								}
								else
								{
									originToRestoreGuid[us.Origin] = generatedRestoreGuid;
								}
							}
							// If no origin received a GUID, the run stops and keeps any overlap
							// result set above.
							if (originToRestoreGuid.Count == 0)
							{
								yield break;
							}
						}
						else
						{
							foreach (Lantedor.VideoSurveillance.Common.UniqueSource source in reader.Sources)
							{
								// A GUID is reserved only once per origin, even if several sources
								// in the archive share that origin.
								if (!originToRestoreGuid.ContainsKey(source.Origin))
								{
									originToRestoreGuid[source.Origin] = TakeAvailableRestoreGuid(guidSavedCollection, source.Origin, (reader.StartTime > startTimeRestore) ? reader.StartTime : startTimeRestore, (reader.EndTime < endTimeRestore) ? reader.EndTime : endTimeRestore);
								}
							}
						}
						Logger.TraceInformation("Restore set informations: CollectionId={0} StartTime={1} EndTime={2} GeneratedGuid:{3} Origins:{4} TotalSize:{5}", guidSavedCollection, startTimeRestore, endTimeRestore, guidRestoreSet, string.Join(", ", originToRestoreGuid.Values), m_lTotalFileSize);
						List<IG64Event> collectionEvents = reader.GetEventsFromSource(new Lantedor.VideoSurveillance.Common.UniqueSource(archiveEntityId, archiveEntityId, archiveEntityId, archiveEntityId, StreamingType.CollectionEvents));
						List<IG64Event> videoEvents = new List<IG64Event>();
						// SplitCollectionEvents fills videoEvents and returns the remaining
						// collection events. The video ones are attached later to each restored
						// video source.
						List<IG64Event> collectionEventsNoVideo = ArchiveImporter.SplitCollectionEvents(collectionEvents, videoEvents);
						// Collection events are reindexed over the span of the subfiles whose
						// declared times overlap the requested window.
						IEnumerable<G64xArchive.ArchiveFileInfo> filesInRange = listFiles.Where((G64xArchive.ArchiveFileInfo info) => info.StartTime <= endTimeRestore && info.EndTime >= startTimeRestore);
						DateTime ceStart = filesInRange.Min((G64xArchive.ArchiveFileInfo info) => info.StartTime);
						DateTime ceEnd = filesInRange.Max((G64xArchive.ArchiveFileInfo info) => info.EndTime);
						ReindexCollectionEvents(guidSavedCollection, collectionEventsNoVideo, ceStart, ceEnd);
						foreach (G64xArchive.ArchiveFileInfo fileinfo in listFiles)
						{
							m_cancelToken.ThrowIfCancellationRequested();
							Logger.TraceDebug("Processing file {0}/{1}, '{2}'", listFiles.IndexOf(fileinfo) + 1, listFiles.Count, fileinfo.FileName);
							// The subfile's source index selects the origin, which maps to the
							// restore GUID that becomes the encoder part of the destination
							// source.
							Guid encoderGuid = originToRestoreGuid[reader.Sources[fileinfo.SourceId].Origin];
							Guid collectionGuid;
							Guid eventEncoderGuid;
							Guid usageGuid;
							Guid mediaTypeGuid;
							DateTime fileStartTime;
							DateTime fileEndTime;
							string strCollection;
							string strEncoder;
							OCTimeZoneInfo ocTimeZone;
							List<IG64Event> eventList;
							try
							{
								using (IG64ArchiveReader subReader = reader.OpenFile(fileinfo.FileName, m_bufferPool))
								{
									fileStartTime = ArchiveFileHelper.FindRealStartTime(subReader);
									fileEndTime = ArchiveFileHelper.FindRealEndTime(subReader);
									// MinValue or MaxValue means the real bounds could not be read
									// from the subfile, so it is skipped. Later code relies on the
									// real start and end times written into fileinfo.
									if (fileStartTime == DateTime.MinValue || fileEndTime == DateTime.MaxValue)
									{
										Logger.TraceInformation("Invalid subfile {0}, we want {1}->{2} but this file contains {3}->{4}", fileinfo.FileName, startTimeRestore, endTimeRestore, fileStartTime, fileEndTime);
										continue;
									}
									fileinfo.StartTime = fileStartTime;
									fileinfo.EndTime = fileEndTime;
									if (fileStartTime > endTimeRestore || fileEndTime < startTimeRestore)
									{
										Logger.TraceDebug("Nothing to do for subfile {0}, we want {1}->{2} but this file contains {3}->{4}", fileinfo.FileName, startTimeRestore, endTimeRestore, fileStartTime, fileEndTime);
										continue;
									}
									collectionGuid = subReader.Header.CollectionGuid;
									eventEncoderGuid = subReader.Header.EncoderGuid;
									usageGuid = subReader.Header.UsageGuid;
									mediaTypeGuid = subReader.Header.MediaTypeGuid;
									// The encoder name replaces the collection name when there is
									// no saved collection or the header has no collection name.
									strCollection = ((guidSavedCollection == Guid.Empty || string.IsNullOrEmpty(subReader.Header.CollectionName)) ? subReader.Header.EncoderName : subReader.Header.CollectionName);
									strEncoder = subReader.Header.EncoderName;
									ocTimeZone = subReader.Header.TheOcTimeZoneInfo;
									eventList = subReader.GetEvents().ToList();
								}
							}
							catch (Exception e)
							{
								Logger.TraceError(e, "Invalid subfile {0} in {1}", fileinfo.FileName, file);
								continue;
							}
							// A header collection that differs from the container's entity is
							// fatal. It reaches the generic catch, which aborts with Fail.
							if (archiveEntityId != collectionGuid)
							{
								throw new Exception($"Mismatch between the collection guid from file header ({archiveEntityId}) and the one from the actual g64 ({collectionGuid})");
							}
							UniqueSource targetUS = new UniqueSource(guidSavedCollection, eventEncoderGuid, usageGuid, encoderGuid, mediaTypeGuid, 3);
							UniqueSource usDst;
							// The cache key is the hash of the target source built from the same
							// values passed to GetUniqueSource.
							if (!restoredSources.TryGetValue(targetUS.GetHashCode(), out usDst))
							{
								usDst = Persistence.GetUniqueSource(guidSavedCollection, eventEncoderGuid, usageGuid, encoderGuid, mediaTypeGuid, 3);
								restoredSources.Add(usDst.GetHashCode(), usDst);
							}
							try
							{
								// A false return skips this subfile. An InvalidOperationException
								// turns into CloseFilesBeforeOperation and aborts the whole
								// restore.
								if (!TryToAvoidFileOverlaps(usDst, fileStartTime, fileEndTime, fileinfo.FileName))
								{
									continue;
								}
							}
							catch (InvalidOperationException)
							{
								context.TransferResult = new ArchiveTransferResult(TransferResultCode.CloseFilesBeforeOperation, "", retry: true);
								AbortRestore();
								yield break;
							}
							// The description's start time is the subfile's real start, converted
							// into the archive's recorded time zone.
							ExportedFileDescription exportedFileDescription = new ExportedFileDescription(fileinfo.FileSize, guidSavedCollection, strCollection, eventEncoderGuid, strEncoder, mediaTypeGuid, TimeZoneInfo.ConvertTime(fileinfo.StartTime, OmnicastTimezoneUtilities.ConvertOmnicastTimezone(ocTimeZone)), false);
							ExportFilePathInfo exportFilePathInfo;
							try
							{
								// The allocation is asynchronous in form, but End is called
								// immediately, so it blocks until a path is produced or an
								// exception is thrown.
								IAsyncResult ar = m_fileAllocator.BeginAllocateArchiveFile(exportedFileDescription, ArchiverExportReasons.RestoreCSV, null, null, "");
								exportFilePathInfo = m_fileAllocator.EndAllocateArchiveFile(ar);
							}
							catch (Exception e2)
							{
								context.TransferResult = new ArchiveTransferResult(TransferResultCode.Fail, e2.Message, retry: true);
								AbortRestore();
								yield break;
							}
							string dstFileName;
							// The allocation counts as usable only when the status is Success and
							// the file exists on disk. Any other status is mapped to a result
							// code, and the files created so far are deleted.
							if (exportFilePathInfo.Status == ExportFilePathStatus.Success && File.Exists(exportFilePathInfo.FileFullPath))
							{
								dstFileName = exportFilePathInfo.FileFullPath;
								restoredFiles.Add(dstFileName);
								Logger.TraceDebug("Created file '{0}' with Size={1} (prealloc:{2}), Encoder={3}, MediaType={4} to be extracted here: '{5}'", fileinfo.FileName, fileinfo.FileSize, exportFilePathInfo.IsFilePreallocated, eventEncoderGuid, StreamingType.FriendlyName(mediaTypeGuid), dstFileName);
							}
							else
							{
								switch (exportFilePathInfo.Status)
								{
								case ExportFilePathStatus.OutOfSpace:
									context.TransferResult = new ArchiveTransferResult(TransferResultCode.NotEnoughSpace, string.Format(TLanguage.GetString("RestoreNotEnoughSpace"), fileinfo.FileSize), retry: true);
									break;
								case ExportFilePathStatus.PathNotFound:
									context.TransferResult = new ArchiveTransferResult(TransferResultCode.ArchiveUnavailable, string.Format(TLanguage.GetString("RestorePathUnavailable"), fileinfo.FileName), retry: true);
									break;
								default:
									context.TransferResult = new ArchiveTransferResult(TransferResultCode.InsufficientServerPermissions, string.Format(TLanguage.GetString("RestoreInsufficientPermission"), exportFilePathInfo.Status), retry: true);
									break;
								}
								AbortRestore();
								yield break;
							}
							// The protection end defaults to the group value. A matching
							// protected-file entry replaces it with MaxValue when it is infinite,
							// or with its own end time otherwise.
							DateTime protectionEnd = end;
							if (listProtectedFiles != null && listProtectedFiles.Any((G64xArchive.ProtectedFile x) => x.Filename == fileinfo.FileName))
							{
								G64xArchive.ProtectedFile protectedFile = listProtectedFiles.First((G64xArchive.ProtectedFile x) => x.Filename == fileinfo.FileName);
								protectionEnd = (protectedFile.IsInfinite ? DateTime.MaxValue : protectedFile.ProtectionEndTime);
							}
							// Lock value 1 is used when no protection end applies, and 2
							// otherwise.
							int fileLockValue = (protectionEnd == DateTime.MinValue) ? 1 : 2;
							string strDrive = Path.GetPathRoot(dstFileName);
							// Ensures the drive string ends with a backslash, for example when the
							// root returned is a UNC share without one.
							if (strDrive != null && !strDrive.EndsWith("\\"))
							{
								strDrive += "\\";
							}
							// The record is created before extraction with end equal to start and
							// size zero. The explicit expiry is passed only for a finite
							// protection end, and the infinite flag is set only for MaxValue.
							VideoFile vf = new VideoFile(usDst, fileinfo.StartTime, fileinfo.StartTime, dstFileName, strDrive, fileLockValue, (protectionEnd == DateTime.MaxValue || protectionEnd == DateTime.MinValue) ? null : new DateTime?(protectionEnd), protectionEnd == DateTime.MaxValue, 0L, null, false);
							Logger.TraceDebug("File '{0}' will be indexed in DB with Source={{{1}}}, starting extraction...", fileinfo.FileName, usDst);
							Persistence.AddVideoFiles(vf.ObjectToList());
							// Extraction honours the cancellation token and the leaky bucket. Its
							// running count is exposed to the timer through
							// m_lCurrentFileBytesCopied.
							long bytesWritten = reader.ExtractFile(fileinfo.FileName, dstFileName, out m_lCurrentFileBytesCopied, m_cancelToken, bucket);
							// The completed total and the per-file counter change together under
							// the lock, so the timer never counts a finished file twice.
							lock (m_lockTask)
							{
								m_lTotalBytesCopied += bytesWritten;
								m_lCurrentFileBytesCopied = 0L;
							}
							Logger.TraceDebug("File '{0}' extracted, {1} bytes written to disk. {2} events will be reindexed...", fileinfo.FileName, bytesWritten, eventList.Count);
							List<Event> events = new List<Event>(eventList.Select((IG64Event x) => new Event(usDst, (int)x.Type, x.Timestamp, x.Value, x.Note, x.XmlData)));
							Persistence.AddEvents(events);
							// Once the bytes are written, the record receives its real end time
							// and size.
							vf.UpdateEndTimeAndSize(fileinfo.EndTime, bytesWritten);
							Persistence.UpdateVideoFile(vf);
						}
						// Video-type collection events are copied onto every restored video
						// source.
						foreach (UniqueSource videoSource in restoredSources.Values.Where((UniqueSource x) => x.MediaType == StreamingType.Video))
						{
							Persistence.AddEvents(videoEvents.Select((IG64Event x) => new Event(videoSource, (int)x.Type, x.Timestamp, x.Value, x.Note, x.XmlData)).ToList());
						}
						context.LastCreatedFiles = string.Join(";", restoredFiles);
						RaiseSourcesImported(restoredSources.Values);
						restoreSuccess = true;
					}
				}
				catch (OperationCanceledException)
				{
					AbortRestore();
					context.TransferResult = new ArchiveTransferResult(TransferResultCode.Cancelled, "", retry: true);
					yield break;
				}
				catch (Database.DBConnectionLost)
				{
					AbortRestore();
					context.TransferResult = new ArchiveTransferResult(TransferResultCode.LostConnectionToDB, "", retry: true);
					yield break;
				}
				catch (Exception e3)
				{
					AbortRestore();
					context.TransferResult = new ArchiveTransferResult(TransferResultCode.Fail, e3.Message, retry: true);
					yield break;
				}
				finally
				{
					m_timer.Stop();
					originToRestoreGuid.Values.ForEach(ReleaseRestoreGuid);
					if (restoreSuccess && restoreConfig.DeleteFileOnSuccess)
					{
						File.Delete(file);
					}
				}
			}
			// The final update forces progress to 100%, because skipped subfiles keep the running
			// percentage below it.
			m_bitrateComp.Compute();
			RaiseStatsUpdated(100.0, m_bitrateComp.BitRate, m_lTotalBytesCopied);
			context.TransferResult = new ArchiveTransferResult(TransferResultCode.Success, "", retry: true);
		}

		protected override void OnDispose()
		{
			m_bufferPool?.Dispose();
		}

		/// <summary>
		/// Derives a GUID by hashing the origin repeatedly until a value is neither reserved nor
		/// overlapping the window in persistence, then reserves it. The first candidate is
		/// HashGuid(origin), the next HashGuid of that, and so on.
		/// </summary>
		private static Guid TakeAvailableRestoreGuid(Guid collGuid, Guid originGuid, DateTime startTime, DateTime endTime)
		{
			Guid generatedGuid = originGuid;
			lock (s_lock)
			{
				do
				{
					generatedGuid = GuidUtilities.HashGuid(generatedGuid);
				}
				while (s_listRestoreGuidsInUse.Contains(generatedGuid) || GlobalArchiveTransferContext.TransferStatusPersistence.IsOriginGuidOverlaping(collGuid, generatedGuid, startTime, endTime));
				s_listRestoreGuidsInUse.Add(generatedGuid);
			}
			return generatedGuid;
		}

		/// <summary>
		/// Picks a GUID for RestoreGuid mode. If the collection has previous restore sets and none
		/// of them overlaps the window, the first unreserved one is reused, or a new GUID is made
		/// when all are reserved. If any of them overlaps, Empty is returned. With no previous
		/// sets, the given GUID is used, or a new one if it is already reserved. Non-empty results
		/// are reserved.
		/// </summary>
		private static Guid TakeAvailableRestoreGuidWithoutOverlap(Guid collGuid, Guid restoreGuid, DateTime startTime, DateTime endTime)
		{
			Guid attemptedGuid = restoreGuid;
			List<Guid> previousRestoreSetGuids = GlobalArchiveTransferContext.TransferStatusPersistence.GetPreviousRestoreSetGuids(collGuid);
			lock (s_lock)
			{
				if (previousRestoreSetGuids.Any())
				{
					if (!previousRestoreSetGuids.Where((Guid x) => GlobalArchiveTransferContext.TransferStatusPersistence.IsOriginGuidOverlaping(collGuid, x, startTime, endTime)).ToList().Any())
					{
						attemptedGuid = previousRestoreSetGuids.Except(s_listRestoreGuidsInUse).FirstOrDefault();
						if (attemptedGuid == Guid.Empty)
						{
							attemptedGuid = Guid.NewGuid();
						}
					}
					else
					{
						attemptedGuid = Guid.Empty;
					}
				}
				else if (s_listRestoreGuidsInUse.Contains(attemptedGuid))
				{
					attemptedGuid = Guid.NewGuid();
				}
				if (attemptedGuid != Guid.Empty)
				{
					s_listRestoreGuidsInUse.Add(attemptedGuid);
				}
			}
			return attemptedGuid;
		}

		/// <summary>
		/// Removes a reservation. Releasing a GUID that is not reserved, including Empty, has no
		/// effect.
		/// </summary>
		private static void ReleaseRestoreGuid(Guid restoreGuid)
		{
			lock (s_lock)
			{
				if (s_listRestoreGuidsInUse.Contains(restoreGuid))
				{
					s_listRestoreGuidsInUse.Remove(restoreGuid);
				}
			}
		}

		/// <summary>
		/// Deletes every destination file allocated in this run. A failed delete is ignored, so the
		/// rest are still attempted.
		/// </summary>
		private void AbortRestore()
		{
			foreach (string f in restoredFiles)
			{
				try
				{
					File.Delete(f);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Runs on the timer's thread. The zero check avoids dividing by an unknown total before
		/// the archive is read.
		/// </summary>
		private void OnTimerElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
		{
			if (m_lTotalFileSize != 0L)
			{
				long totalBytesCopied;
				lock (m_lockTask)
				{
					totalBytesCopied = Interlocked.Read(ref m_lCurrentFileBytesCopied) + m_lTotalBytesCopied;
				}
				// Example: with 250 of 1000 bytes copied, progress is 250*100/1000 = 25.
				int progressValue = (int)(totalBytesCopied * 100 / m_lTotalFileSize);
				m_bitrateComp.AddBytes((uint)(totalBytesCopied - m_bitratePreviousSize));
				m_bitratePreviousSize = totalBytesCopied;
				m_bitrateComp.Compute();
				RaiseStatsUpdated(progressValue, m_bitrateComp.BitRate, totalBytesCopied);
			}
		}
	}
}
