/*
 * Records encrypted archives and their key files in the archiver database. Each key file is stored
 * as a video file row under a synthetic encryption-key source for its certificate, obtained
 * through GetSource. Indexing first adds a zero-length row per key file, finalizing later rewrites
 * it with the archive's times, file size and protection settings, and event insertion writes
 * per-certificate events built from merged sequences. Deletion removes archive and key files, then
 * any parent folders left empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lantedor.Archiver.Database.Data;
using Lantedor.Collections.Generic;
using Lantedor.Video.IO.Helpers;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Playback;
using Lantedor.StreamManagement.Playback.Data;
using Event = Lantedor.StreamManagement.Playback.Data.Event;
using VideoFile = Lantedor.StreamManagement.Playback.Data.VideoFile;
using Lantedor.StreamManagement.Provider.Data;
using Lantedor.Video.IO;
using Lantedor.Video.IO.Helpers;
using Lantedor.VideoSurveillance.Common.Enumerations;
using System.IO;
using Lantedor;
namespace Lantedor.Archiver.ArchiveGeneration
{
	internal class EncryptedArchiveIndexer : ArchiveIndexerBase<EncryptedArchive>
	{
		public EncryptedArchiveIndexer(ArchiverPersistence database, Guid videoEncoderId, Guid originId, DateTime protectionEndDate, bool fInfProtec, int nProtectStatus) : base(database, videoEncoderId, originId, protectionEndDate, fInfProtec, nProtectStatus)
		{
		}

		public override void InitializeIndexingArchiveImpl(EncryptedArchive encryptedArchive)
		{
			try
			{
				// First throws on an empty sequence list, and the catch below wraps that; with
				// sequences starting 10:05 and 10:00, 10:00 is used for both start and end.
				var sequenceStartTime = encryptedArchive.Sequences.OrderBy(range => range.StartTime).First().StartTime;

				foreach (var encryptionKey in encryptedArchive.KeyFiles)
				{
					var source = GetSource(m_database, encryptionKey.CertificateId);
					// EndInvoke blocks until each add completes, so key files are added one at a
					// time; the callback does nothing.
					m_database.BeginAddVideoFile(source, new VideoFile
					{
						StartTime = sequenceStartTime,
						EndTime = sequenceStartTime,
						FilePath = encryptionKey.FilePath,
						Drive = encryptionKey.Drive,
						Encrypted = true
					}, dummy =>
					{
						return;
					}, null).EndInvoke();
				}
			}
			catch (Exception e)
			{
				throw new ApplicationException("Exception while trying to add the VideoFile to the database", e);
			}
		}

		public override void FinalizeIndexingArchive(EncryptedArchive videoFile)
		{
			try
			{
				// Certificate ids are made distinct so the dictionary below holds one source per
				// certificate even when several key files share it.
				var certificateIds = videoFile.KeyFiles.Select(k => k.CertificateId).Distinct().ToList();
				// The archive itself is finalized through the base overload before its key file
				// rows are updated.
				FinalizeIndexingArchive(videoFile, true);

				var sources = certificateIds.ToDictionary(id => id, id => GetSource(m_database, id));

				foreach (var encryptionKey in videoFile.KeyFiles)
				{
					var source = sources[encryptionKey.CertificateId];
					// The row is matched by the certificate's source and the archive start time;
					// FileInfo.Length reads the size from disk and throws if the key file is
					// missing, which is wrapped below.
					var result = m_database.BeginUpdateVideoFiles(new List<VideoFile>
						{
							new VideoFile
							{
								StartTime = videoFile.StartTime,
								EndTime = videoFile.EndTime,
								FilePath = encryptionKey.FilePath,
								Drive = encryptionKey.Drive,
								FileSize = new FileInfo(encryptionKey.FilePath).Length,
								LostDateTime = DateTime.MinValue,
								ProtectionEndDate = m_protectionEndDate,
								IsProtectionInfinite = m_isProtectionInfinite,
								ProtectionStatus = m_protectionStatus,
								Encrypted = true
							}
						},
						new VideoFileSearchCriteria(source.Collection,
							new StreamSourceFilter(source.Encoder, source.Usage, source.Origin, source.MediaType, OriginType.Unknown))
						{
							StartTime = videoFile.StartTime,
							EndTime = videoFile.StartTime
						}
						, dummy => { }, null);

					// Waiting here means each key file update finishes before the next starts.
					m_database.EndUpdateVideoFiles(result);
				}
			}
			catch (Exception e)
			{
				throw new ApplicationException("Exception while trying to finalize the video file indexing in the database", e);
			}
		}

		/// <summary>
		/// Inserts the recording events for the archives, then, for each certificate, merges the sequences
		/// of its key files and adds start and stop events for every merged sequence to the certificate's source.
		/// </summary>
		public override void InsertRecordingEvent(List<EncryptedArchive> encryptedArchives)
		{
			InsertRecordingEvent(encryptedArchives, ArchiverEventType.MotionStop);

			// One source is fetched or created per distinct certificate across all archives.
			var certificateIdsSources = encryptedArchives.SelectMany(archive => archive.KeyFiles.Select(keyFile => keyFile.CertificateId)).Distinct().ToList().ToDictionary(certificateId => certificateId, certificateId => GetSource(m_database, certificateId));

			// Get original encryption key sequences organized by certificateId
			var certificateIdSequencesPairs = encryptedArchives.SelectMany(archive => archive.KeyFiles.Select(keyFile => new
			{
				CertificateId = keyFile.CertificateId,
				Sequences = archive.Sequences
			}));
			// Group the archives by certificateId, so we can simplify and generate event sequences
			var certificateIdSequencesList = certificateIdSequencesPairs.GroupBy(pair => pair.CertificateId, pair => pair.Sequences);

			foreach (var certificateIdSequences in certificateIdSequencesList)
			{
				// Simplify will combine sequences that are barely overlap or overlap. 
				var simplifiedSequences = certificateIdSequences.SelectMany(sequenceList => sequenceList).ToList().Simplify(TimeSpan.FromSeconds(2));
				var source = certificateIdsSources[certificateIdSequences.Key];

				// Generate the start and stop events for every sequence.
				// The events are added in batches of 100, waiting for each batch to complete.
				foreach (var sourceEventBatch in simplifiedSequences.SelectMany(videoSequence => new List<Event>
				{
					new Event(ArchiverEventType.MotionStart, videoSequence.StartTime, 1, "", ""),
					new Event(ArchiverEventType.VideoLossStart, videoSequence.StartTime, 0, "", ""),
					new Event(ArchiverEventType.VideoLossStop, videoSequence.EndTime, 0, "", ""),
					new Event(ArchiverEventType.MotionStart, videoSequence.EndTime, 0, "", "")
				}).Batch(100))
				{
					// The wait is capped at 60 seconds per batch; a batch still running after that
					// raises a timeout error.
					var asyncResult = m_database.BeginAddEvents(source, sourceEventBatch.ToList(), dummy =>
					{
						return;
					}, null);
					if (!asyncResult.AsyncWaitHandle.WaitOne(60000))
					{
						throw new TimeoutException("Adding the encryption key events to the database did not complete in time");
					}
					// EndAddEvents is reached only after the wait handle has signalled.
					m_database.EndAddEvents(asyncResult);
				}
			}
		}

		/// <summary>
		/// The encoder id fills both of the first two arguments; an existing source is returned
		/// when one already matches.
		/// </summary>
		private UniqueSource GetSource(ArchiverPersistence database, Guid certificateId)
		{
			//The only relevant part of the source here should be the certificate ID and the origin
			return database.GetOrCreateSource(m_videoEncoderId, m_videoEncoderId, certificateId, m_originId, StreamingType.EncryptionKey, OriginType.Synthetic);
		}

		protected override void DeleteVideoFiles(List<EncryptedArchive> archiveVideoFiles)
		{
			// A set keeps a folder shared by several archives from being checked twice.
			var paths = new HashSet<string>();
			foreach (var archive in archiveVideoFiles)
			{
				if (File.Exists(archive.FilePath))
				{
					File.Delete(archive.FilePath);
				}
				foreach (var keyFile in archive.KeyFiles)
				{
					if (File.Exists(keyFile.FilePath))
					{
						File.Delete(keyFile.FilePath);
					}
				}
				// Only the archive file's folder is collected, not key file folders; a null or
				// empty result, as for a root path, is skipped.
				var directory = Path.GetDirectoryName(archive.FilePath);
				if (!string.IsNullOrEmpty(directory))
				{
					paths.Add(directory);
				}
			}
			foreach (var directory in paths)
			{
				// Directory.Delete without recursion throws on a non-empty folder, so only folders
				// with no remaining entries are removed.
				if (System.IO.Directory.Exists(directory) && !System.IO.Directory.EnumerateFileSystemEntries(directory).Any())
				{
					System.IO.Directory.Delete(directory);
				}
			}
		}
	}
}
