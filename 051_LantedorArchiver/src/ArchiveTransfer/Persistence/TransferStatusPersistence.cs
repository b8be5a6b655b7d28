/*
 * Stores archive-transfer state in the archiver database: recording events, video files, unique
 * sources, transfer markers and transfer results. It also rebuilds recorded time ranges from
 * start/stop events. Every query goes through the single ArchiverDatabase held in
 * m_archiverDatabase. Most methods pair a BeginX call with the static EndX right away, so they
 * block. The marker and result methods are iterators instead: they yield an AsyncContinuation and
 * read its callback value once resumed. A row count that differs from what was sent raises
 * DBConnectionLost, and Reconnect then replaces the database object. GetSequences passes queried
 * events to FillSequenceListFromQueryResult, which pairs starts with stops into TransferSequence
 * ranges and merges ranges whose gap is within the search precision.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Archiver.Database;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.Query;
using Lantedor.Archiver.ArchiveTransfer.Common;
using Lantedor.Concurrency;
using Lantedor.Diagnostics.Logging;
using Lantedor.Utils;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Archiver.ArchiveTransfer.Persistence
{
	public class TransferStatusPersistence : ITransferStatusPersistence
	{
		/// <summary>
		/// Compares events by value on timestamp, type, value, notes and XML data.
		/// UpdateCollectionEvent uses it with Except, so an incoming event that matches a stored
		/// row field by field is not inserted again.
		/// </summary>
		protected class CollEventComparator : IEqualityComparer<Event>
		{
			public bool Equals(Event x, Event y)
			{
				return (x.Timestamp == y.Timestamp && x.Type == y.Type && x.Value == y.Value && x.Notes == y.Notes && x.XmlData == y.XmlData);
			}
			public int GetHashCode(Event obj)
			{
				// Folds the same five fields that Equals compares, starting from 19 and
				// multiplying by 27 at each step, so events that are equal under Equals get equal
				// hashes.
				return ((((19*27 + obj.Timestamp.GetHashCode())*27 + obj.Type.GetHashCode())*27 + obj.Value.GetHashCode())*27 + obj.Notes.GetHashCode())*27 + obj.XmlData.GetHashCode();
			}
		}
		private Lantedor.Diagnostics.Logging.ILogger Logger { get; set; }
		private readonly OmnicastArchiverConfig m_archiverConfig;
		/// <summary>
		/// Batch size for inserts in AddEvents and UpdateCollectionEvent. For example, 320 events
		/// go out as batches of 150, 150 and 20.
		/// </summary>
		private const int MaxEventsToProcess = 150;
		/// <summary>
		/// Not readonly because Reconnect swaps in a new database object when the connection is
		/// down.
		/// </summary>
		private ArchiverDatabase m_archiverDatabase;
		/// <summary>
		/// Set once the first Dispose call has run, which makes any later call a no-op.
		/// </summary>
		private bool m_disposed;

		/// <summary>
		/// The start and stop events that bound one recording; either one may be missing. A missing
		/// start reads as DateTime.MinValue and a missing stop as DateTime.MaxValue. IsValid
		/// requires both events to be present and not of the Invalid type.
		/// </summary>
		internal class RecordingPair
		{
			public Event StartRecordingEvent { get; set; }
			public Event StopRecordingEvent { get; set; }
			public bool IsStartRecordingEventValid
			{
				get { return (StartRecordingEvent != null && StartRecordingEvent.Type != (int)EventType.Invalid); }
			}

			public bool IsStopRecordingEventValid
			{
				get { return (StopRecordingEvent != null) && StopRecordingEvent.Type != (int)EventType.Invalid; }
			}

			public bool IsValid
			{
				get { return this.IsStartRecordingEventValid && this.IsStopRecordingEventValid; }
			}

			public DateTime StartDateTime
			{
				get {return (this.StartRecordingEvent == null) ? DateTime.MinValue : this.StartRecordingEvent.Timestamp;}
			}

			public DateTime StopDateTime
			{
				get {return (this.StopRecordingEvent == null) ? DateTime.MaxValue : this.StopRecordingEvent.Timestamp;}
			}
		}

		/// <summary>
		/// Only creates the database object for the agent and does not connect it. Reconnect
		/// performs the connect, and UpdateConfig calls it on the instance it creates.
		/// </summary>
		public TransferStatusPersistence(OmnicastArchiverConfig config)
		{
			Logger = GlobalLogManager.CreateInstanceLogger(this, "TransferStatusPersistence");
			m_archiverConfig = config;
			m_archiverDatabase = new ArchiverDatabase(config.AgentId);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The database and the logger are disposed only on the explicit Dispose path; the logger
		/// is cast to IDisposable for this.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!m_disposed)
			{
				if (disposing)
				{
					Logger.TraceDebug("Disposing...");

					// Free managed resources.
					if (m_archiverDatabase != null)
					{
						m_archiverDatabase.Dispose();
					}
					((IDisposable)Logger).Dispose();
				}
				m_disposed = true;
			}
		}

		/// <summary>
		/// Inserts a batch of events for the source of the first event and returns how many were
		/// inserted. It returns 0 for a null or empty list, or when every event was removed. It
		/// first reads the stored events between the earliest and latest incoming timestamps,
		/// inclusive, and drops those the list also contains, using Event's own equality. If the
		/// batch holds start/stop recording events, the remaining stored events in that span are
		/// deleted, so the batch replaces them.
		/// </summary>
		public int AddEvents(List<Event> eventsList)
		{
			if (eventsList == null || !eventsList.Any())
			{
				return 0;
			}

			// These two bounds limit the overlap query and are also the exact join points tested
			// below.
			DateTime startTime = eventsList.Min(x => x.Timestamp);
			DateTime endTime = eventsList.Max(x => x.Timestamp);

			// Query the database for events closer to timerange to add to filter
			var searchCriteria = new EventSearchCriteria(startTime, endTime, null, 0, QueryCriteria.SearchComparison.GreaterOrEqual, QueryCriteria.SearchComparison.LessOrEqual) { EndTimeSearchComparison = QueryCriteria.SearchComparison.LessOrEqual };
			// Only the first event's source is queried, so events from other sources in the list
			// are never compared with stored rows.
			var result = m_archiverDatabase.BeginGetData<Event>(searchCriteria, eventsList.First().Source.ObjectToList());

			var eventOverlap = ArchiverDatabase.EndGetData<Event>(result);

			// Remove matching events from db query result to eliminate known events from list
			eventOverlap.RemoveAll(eventsList.Contains);

			// Deal with overlapping timestamp start stop
			// only if we have start stop both in the event list and in the db list
			if (eventsList.Any(x => x.Type == (int)EventType.StartStopRecording) && eventOverlap.Any())
			{
				// A stored Start and an incoming Stop at the batch end time mean the two ranges
				// meet. Dropping the incoming start/stop events at that exact time, while the stored Start is
				// deleted below, joins them into one recording. The check matches with
				// FuzzyEqualsSQL, but the removal needs an exact timestamp.
				if (eventOverlap.Any(x => x.Timestamp.FuzzyEqualsSQL(endTime) && x.Type == (int)EventType.StartStopRecording && x.Value == (int)StartStop.Start) &&
					 eventsList.Any(x => x.Timestamp.FuzzyEqualsSQL(endTime) && x.Type == (int)EventType.StartStopRecording && x.Value == (int)StartStop.Stop))
				{
					eventsList.RemoveAll(x => x.Timestamp == endTime && x.Type == (int)EventType.StartStopRecording);
				}
				// The mirror case at the batch start: a stored Stop and an incoming Start at
				// startTime mean the earlier stored recording ends where this one begins. Removing
				// the incoming start/stop events at exactly startTime, while the stored Stop is
				// deleted below, joins the two recordings.
				if (eventOverlap.Any(x => x.Timestamp.FuzzyEqualsSQL(startTime) && x.Type == (int)EventType.StartStopRecording && x.Value == (int)StartStop.Stop) &&
				    eventsList.Any(x => x.Timestamp.FuzzyEqualsSQL(startTime) && x.Type == (int)EventType.StartStopRecording && x.Value == (int)StartStop.Start))
				{
					eventsList.RemoveAll(x => x.Timestamp == startTime && x.Type == (int)EventType.StartStopRecording);
				}

				// Deletes every remaining stored event in the span, not only start/stop events. A
				// deleted count different from the list size is reported as a lost connection.
				int rowDeleted = ArchiverDatabase.EndDeleteData(m_archiverDatabase.BeginDeleteData(eventOverlap));
				if (rowDeleted != eventOverlap.Count)
				{
					throw new DBConnectionLost();
				}
			}

			// The removals above can leave the list empty, and then nothing is inserted.
			if (eventsList.Any())
			{
				// Captured before the loop because RemoveRange empties the list as the batches go
				// out.
				int numberOfRowsAdded = eventsList.Count;
				do
				{
					// With 320 events the expected counts are 150, 150 and then 20.
					int expectedAddedRows = eventsList.Count < MaxEventsToProcess ? eventsList.Count : MaxEventsToProcess;
					int rowsAdded = ArchiverDatabase.EndInsertData(m_archiverDatabase.BeginInsertData(eventsList.Take(MaxEventsToProcess)));

					// The sent batch is removed before the count is checked, so after a throw the
					// caller's list holds only the events that were never sent. The caller's list
					// is modified in either case.
					eventsList.RemoveRange(0, Math.Min(eventsList.Count, MaxEventsToProcess));

					if (rowsAdded != expectedAddedRows)
					{
						throw new DBConnectionLost();
					}
				} while (eventsList.Any());

				return numberOfRowsAdded;
			}

			return 0;
		}

		/// <summary>
		/// Inserts all files in one call and requires the inserted count to equal the list length.
		/// </summary>
		public int AddVideoFiles(List<VideoFile> videoFileList)
		{
			// Check if row is added
			int rowsAdded = ArchiverDatabase.EndInsertData(m_archiverDatabase.BeginInsertData(videoFileList));
			if (rowsAdded != videoFileList.Count)
			{
				throw new DBConnectionLost();
			}

			return rowsAdded;
		}

		/// <summary>
		/// Looks up the transfer markers and transfer results of the group, passing Guid.Empty for
		/// the other ids and an empty source list. A delete is issued only when its lookup returned
		/// rows.
		/// </summary>
		public void DeleteTransferGroupData(Guid transferGroupId)
		{
			var resultMarker = ArchiverDatabase.EndGetData<TransferMarker>(m_archiverDatabase.BeginGetData<TransferMarker>(new TransferMarkerSearchCriteria(transferGroupId, Guid.Empty, Guid.Empty), new List<UniqueSource>()));
			if(resultMarker != null && resultMarker.Any())
				m_archiverDatabase.BeginDeleteData(resultMarker);

			var resultResult = ArchiverDatabase.EndGetData<TransferResult>(m_archiverDatabase.BeginGetData<TransferResult>(new TransferResultSearchCriteria(transferGroupId, Guid.Empty), new List<UniqueSource>()));
			if (resultResult != null && resultResult.Any())
				m_archiverDatabase.BeginDeleteData(resultResult);
		}

		/// <summary>
		/// For each file, this reads the events of the first file's source between the file's start
		/// and end times, inclusive, then deletes those events and finally the file rows. Every
		/// query is begun before any result is read. Only the number of deleted file rows is
		/// returned, and an empty list returns 0.
		/// </summary>
		public int DeleteVideoFiles(List<VideoFile> listFiles)
		{
			int numberOfRowsDeleted = 0;
			if (listFiles.Any())
			{
				var results = new List<IAsyncResult>();

				foreach (var videoFile in listFiles)
				{
					results.Add(m_archiverDatabase.BeginGetData<Event>(
						new EventSearchCriteria(videoFile.StartTime, videoFile.EndTime, null, 0, QueryCriteria.SearchComparison.GreaterOrEqual, QueryCriteria.SearchComparison.LessOrEqual), listFiles.First().Source.ObjectToList()));
				}
				foreach (var res in results)
				{
					m_archiverDatabase.BeginDeleteData(ArchiverDatabase.EndGetData<Event>(res));
				}
				numberOfRowsDeleted = ArchiverDatabase.EndDeleteData(m_archiverDatabase.BeginDeleteData(listFiles));
			}
			return numberOfRowsDeleted;
		}

		public void Disconnect()
		{
			m_archiverDatabase.Disconnect();
		}

		/// <summary>
		/// Passes a null source list, so the only filter is InvalidVideoFileSearchCriteria.
		/// </summary>
		public List<VideoFile> GetInvalidVideoFiles()
		{
			return ArchiverDatabase.EndGetData<VideoFile>(m_archiverDatabase.BeginGetData<VideoFile>(new InvalidVideoFileSearchCriteria(), null));
		}

		/// <summary>
		/// Call-flow iterator. It first yields the continuation whose callback completes the query.
		/// When resumed, it yields a CallFlowReturn that carries the whole list of matching
		/// markers.
		/// </summary>
		public IEnumerator<IContinuation> GetLastTransferMarkers(Guid transferGroupId, Guid collectionId, Guid archiveSource)
		{
			Logger.Assert(transferGroupId != Guid.Empty, "Searching Transfer Marker with a transferGroupId empty guid");
			Logger.Assert(collectionId != Guid.Empty, "Searching Transfer Marker with a collectionId empty guid");

			Logger.Assert(m_archiverDatabase.IsConnected, "Database not connected");
			var getTransferMarkersContinuation = new AsyncContinuation();
			m_archiverDatabase.BeginGetData<TransferMarker>(new TransferMarkerSearchCriteria(transferGroupId, collectionId, archiveSource), new List<UniqueSource>(), getTransferMarkersContinuation.Callback);
			yield return getTransferMarkersContinuation;
			yield return
				new CallFlowReturn(ArchiverDatabase.EndGetData<TransferMarker>(getTransferMarkersContinuation.CallbackValue));
		}

		/// <summary>
		/// Same pattern as GetLastTransferMarkers, but the CallFlowReturn carries only the first
		/// result, or the default value when none match.
		/// </summary>
		public IEnumerator<IContinuation> GetLastTransferResult(Guid transferGroupId, Guid collectionId)
		{
			Logger.Assert(transferGroupId != Guid.Empty, "Searching Transfer Results with a transferGroupId empty guid");
			Logger.Assert(collectionId != Guid.Empty, "Searching Transfer Results with a collectionId empty guid");

			Logger.Assert(m_archiverDatabase.IsConnected, "Database not connected");
			var getTransferResultContinuation = new AsyncContinuation();
			m_archiverDatabase.BeginGetData<TransferResult>(new TransferResultSearchCriteria(transferGroupId, collectionId), new List<UniqueSource>(), getTransferResultContinuation.Callback);
			yield return getTransferResultContinuation;
			yield return
				new CallFlowReturn(ArchiverDatabase.EndGetData<TransferResult>(getTransferResultContinuation.CallbackValue).FirstOrDefault());
		}

		/// <summary>
		/// Reads the collection's sources whose origin type is GxMediaRouter and returns their
		/// origin guids, with duplicates removed.
		/// </summary>
		public List<Guid> GetPreviousRestoreSetGuids(Guid collectionId)
		{
			return ArchiverDatabase.EndGetData<UniqueSource>(m_archiverDatabase.BeginGetData<UniqueSource>(new SourceSearchCriteria(new SourceFilter(collectionId, Guid.Empty, Guid.Empty, Guid.Empty, Guid.Empty, OriginType.GxMediaRouter)), null)).Select(x => x.Origin).Distinct().ToList();
		}

		/// <summary>
		/// Same as GetPreviousRestoreSetGuids, but filters on the RestoredArchive origin type.
		/// </summary>
		public List<Guid> GetPreviousImportSetGuids(Guid collectionId)
		{
			return ArchiverDatabase.EndGetData<UniqueSource>(m_archiverDatabase.BeginGetData<UniqueSource>(new SourceSearchCriteria(new SourceFilter(collectionId, Guid.Empty, Guid.Empty, Guid.Empty, Guid.Empty, OriginType.RestoredArchive)), null)).Select(x => x.Origin).Distinct().ToList();
		}

		/// <summary>
		/// Reads the source's StartStopRecording and StopNoMoreSpace events between the two times,
		/// inclusive and oldest first. FillSequenceListFromQueryResult then turns them into
		/// sequences. Ascending order makes it pair each start with the stop that follows it.
		/// </summary>
		public List<TransferSequence> GetSequences(UniqueSource source, DateTime startTimeUtc, DateTime endTimeUtc)
		{
			// Exact date could be expressed by exploding the dates - somewhat overcomplicating things
			var searchCriteria = new EventSearchCriteria(startTimeUtc, endTimeUtc, new[] { (int)EventType.StartStopRecording, (int)EventType.StopNoMoreSpace }, 0, QueryCriteria.SearchComparison.GreaterOrEqual, QueryCriteria.SearchComparison.LessOrEqual)
			{
				StartTimeSearchComparison = QueryCriteria.SearchComparison.GreaterOrEqual,
				EndTimeSearchComparison = QueryCriteria.SearchComparison.LessOrEqual,
				DateTimeAscending = true 
			};

			Logger.TraceInformation("Launching video sequence search for source {0}\n{1}", source.Collection, searchCriteria);

			var archiverGetResult = m_archiverDatabase.BeginGetData<Event>(
				searchCriteria,
				new List<UniqueSource>() { source });

			return RecordingEventListToSequenceList(ArchiverDatabase.EndGetData<Event>(archiverGetResult), source, searchCriteria);
		}

		/// <summary>
		/// Builds a new source row and inserts it on every call, without looking for an existing
		/// one. Any inserted count other than 1 throws DBConnectionLost.
		/// </summary>
		public UniqueSource GetUniqueSource(Guid guidColl, Guid guidEnc, Guid guidUsage, Guid guidOrigin, Guid guidMediaType, int nOriginType)
		{
			UniqueSource source = new UniqueSource(guidColl, guidEnc, guidUsage, guidOrigin, guidMediaType, nOriginType);

			if (ArchiverDatabase.EndInsertData(m_archiverDatabase.BeginInsertData(new IWritableArchiverData[] { source })) != 1)
			{
				throw new DBConnectionLost();
			}

			return source;
		}

		public List<UniqueSource> SearchUniqueSources(SourceFilter sourceFilter)
		{
			return ArchiverDatabase.EndGetData<UniqueSource>(m_archiverDatabase.BeginGetData<UniqueSource>(new SourceSearchCriteria(sourceFilter), null));
		}

		public List<VideoFile> GetVideofiles(UniqueSource source, DateTime startTimeUtc, DateTime endTimeUtc)
		{
			return
				ArchiverDatabase.EndGetData<VideoFile>(m_archiverDatabase.BeginGetData<VideoFile>(
					new VideoFileSearchCriteria(startTimeUtc, endTimeUtc, DateTime.MaxValue, QueryCriteria.SearchComparison.GreaterOrEqual, QueryCriteria.SearchComparison.LessOrEqual, QueryCriteria.SearchComparison.LessOrEqual),
					source.ObjectToList()));
		}

		public bool IsOriginGuidOverlaping(Guid collectionGuid, Guid restoreGuid, DateTime startTime, DateTime endTime)
		{
			// Shrinks the range before the search. A 60 s range loses 15 s at each end and becomes
			// 30 s, a 10 s range loses 2 s at each end and becomes 6 s, and a range of 5 s or less
			// is kept as is.
			var timeSpanOverlap = endTime - startTime;
			// Add a bit of margin at the start and end, otherwise the two will always intersect on event's time.
			if (timeSpanOverlap > TimeSpan.FromSeconds(30))
			{
				startTime = startTime.AddSeconds(15);
				endTime = endTime.AddSeconds(-15);
			}
			else if (timeSpanOverlap > TimeSpan.FromSeconds(5))
			{
				startTime = startTime.AddSeconds(2);
				endTime = endTime.AddSeconds(-2);
			}

			// Looks only for Archiver-origin sources of the collection that carry the given
			// restore guid.
			var source = m_archiverDatabase.BeginGetData<UniqueSource>(
				new SourceSearchCriteria(new SourceFilter(collectionGuid, Guid.Empty, Guid.Empty, restoreGuid, Guid.Empty, OriginType.Archiver)), null);
			var sourceSet = ArchiverDatabase.EndGetData<UniqueSource>(source);

			// Without such a source no stored video can overlap, so the video file query is
			// skipped.
			if (!sourceSet.Any())
			{
				return false;
			}

			var videoFilesResults = m_archiverDatabase.BeginGetData<VideoFile>(
				new VideoFileSearchCriteria(endTime, startTime, DateTime.MinValue, QueryCriteria.SearchComparison.LessOrEqual, QueryCriteria.SearchComparison.Greater, QueryCriteria.SearchComparison.LessOrEqual), sourceSet);
			
			return ArchiverDatabase.EndGetData<VideoFile>(videoFilesResults).Any();
		}

		/// <summary>
		/// Reconnect to database after connection with a database is lost.
		/// </summary>
		public bool Reconnect()
		{
			// Only a disconnected database is replaced: it is disposed, and a new one is created
			// from the stored config and connected with its instance, name, user and password. The
			// return value is the connection state after the attempt, and a connected database is
			// left untouched.
			if (!m_archiverDatabase.IsConnected)
			{
				m_archiverDatabase.Dispose();
				m_archiverDatabase = new ArchiverDatabase(m_archiverConfig.AgentId);
				m_archiverDatabase.Connect(m_archiverConfig.DatabaseConfiguration.DatabaseInstance, m_archiverConfig.DatabaseConfiguration.DatabaseName, m_archiverConfig.DatabaseConfiguration.DatabaseUser, m_archiverConfig.DatabaseConfiguration.DatabasePassword);
			}
			return m_archiverDatabase.IsConnected;
		}

		/// <summary>
		/// Inserts only those events not already stored for the source within the list's time span,
		/// in batches of MaxEventsToProcess, and returns the sum of the reported insert counts. An
		/// empty list makes Min throw, so at least one event must be passed.
		/// </summary>
		public int UpdateCollectionEvent(UniqueSource source, List<Event> listEvents)
		{
			var archiverGetResult = m_archiverDatabase.BeginGetData<Event>(
				new EventSearchCriteria(
					listEvents.Min(x => x.Timestamp), listEvents.Max(x => x.Timestamp), null, 0, 
					QueryCriteria.SearchComparison.GreaterOrEqual, QueryCriteria.SearchComparison.LessOrEqual)
				{ EndTimeSearchComparison = QueryCriteria.SearchComparison.LessOrEqual }, source.ObjectToList());

			var dbEvents = ArchiverDatabase.EndGetData<Event>(archiverGetResult);
			// Except also collapses duplicates within listEvents, so two identical incoming events
			// are inserted once.
			var listEventsToAdd = listEvents.Except(dbEvents, new CollEventComparator()).ToList();

			int numberOfRowsAdded = 0;
			do
			{
				// The zero check lets the do loop run its single pass without an insert when every
				// event was already stored.
				numberOfRowsAdded += (listEventsToAdd.Count == 0 ? 0 : ArchiverDatabase.EndInsertData(m_archiverDatabase.BeginInsertData(listEventsToAdd.Take(MaxEventsToProcess))));

				listEventsToAdd.RemoveRange(0, Math.Min(listEventsToAdd.Count, MaxEventsToProcess));
				
			} while (listEventsToAdd.Any());

			return numberOfRowsAdded;
		}

		/// <summary>
		/// Returns this instance when the connection settings are unchanged. Otherwise it disposes
		/// this instance and returns a new, reconnected one, so the caller must switch to the
		/// returned object.
		/// </summary>
		public ITransferStatusPersistence UpdateConfig(OmnicastArchiverConfig config)
		{
			// Only dispose and re-instanciate a connection if some properties of the database config are changed.
			if (m_archiverDatabase.IsEquals(config.DatabaseConfiguration.DatabaseInstance,
				config.DatabaseConfiguration.DatabaseName, config.DatabaseConfiguration.DatabaseUser,
				config.DatabaseConfiguration.DatabasePassword))
			{
				return this;
			}
			Dispose();
			var newInstance = new TransferStatusPersistence(config);
			newInstance.Reconnect();
			return newInstance;
		}

		/// <summary>
		/// Moves CompletionMarker to newTime before any database call; the assert guards against
		/// moving it backwards. A RowNo of 0 or more updates the existing row, and a negative RowNo
		/// inserts it. Both paths yield once for the callback and require exactly one affected row,
		/// or DBConnectionLost is thrown.
		/// </summary>
		public IEnumerator<IContinuation> UpdateTransferMarker(TransferMarker transferMarkerDbRow, DateTime newTime)
		{
			Logger.Assert(newTime >= transferMarkerDbRow.CompletionMarker,
				string.Format("TransferMarker went to time {0}, it should only move forward {1}", newTime, transferMarkerDbRow));
			transferMarkerDbRow.CompletionMarker = newTime;

			var addEventContinuation = new AsyncContinuation();
			if (transferMarkerDbRow.RowNo >= 0)
			{
				m_archiverDatabase.BeginUpdateData(new[] { transferMarkerDbRow }, addEventContinuation.Callback);
				yield return addEventContinuation;

				addEventContinuation.EndContinuation();
				int ret = ArchiverDatabase.EndUpdateData(addEventContinuation.CallbackValue);
				if (ret != 1)
				{
					throw new DBConnectionLost();
				}
				yield break;
			}
			m_archiverDatabase.BeginInsertData(new[]{transferMarkerDbRow}, addEventContinuation.Callback);
			yield return addEventContinuation;

			addEventContinuation.EndContinuation();
			int rowCount = ArchiverDatabase.EndInsertData(addEventContinuation.CallbackValue);
			if (rowCount != 1)
			{
				throw new DBConnectionLost();
			}
		}

		/// <summary>
		/// Same update-or-insert choice by RowNo as UpdateTransferMarker, with no time check.
		/// Exactly one affected row is required on either path.
		/// </summary>
		public IEnumerator<IContinuation> UpdateTransferResult(TransferResult transferResultDbRow)
		{
			var addEventContinuation = new AsyncContinuation();
			if (transferResultDbRow.RowNo >= 0)
			{
				m_archiverDatabase.BeginUpdateData(new[] { transferResultDbRow }, addEventContinuation.Callback);
				yield return addEventContinuation;
				int rowCount = ArchiverDatabase.EndUpdateData(addEventContinuation.CallbackValue);
				if (rowCount != 1)
				{
					throw new DBConnectionLost();
				}
				yield break;
			}
			
			m_archiverDatabase.BeginInsertData(new[] { transferResultDbRow }, addEventContinuation.Callback);
			yield return addEventContinuation;

			int numberOfRowsUpdated = ArchiverDatabase.EndInsertData(addEventContinuation.CallbackValue);
			if (numberOfRowsUpdated != 1)
			{
				throw new DBConnectionLost();
			}
		}

		/// <summary>
		/// Exactly one updated row is required; any other count throws DBConnectionLost.
		/// </summary>
		public int UpdateVideoFile(VideoFile videoFile)
		{
			int rowsUpdated = ArchiverDatabase.EndUpdateData(m_archiverDatabase.BeginUpdateData(new List<VideoFile>() { videoFile }));

			if (rowsUpdated != 1)
			{
				throw new DBConnectionLost();
			}

			return rowsUpdated;
		}

		/// <summary>
		/// Any deleted count other than 1 throws, including 0 when the row is already gone.
		/// </summary>
		public void DeleteSource(UniqueSource source)
		{
			var sourceToDelete = new List<UniqueSource> { source };
			Logger.TraceInformation("DeleteSource: " + source);
			int rowsDeleted = ArchiverDatabase.EndDeleteData(m_archiverDatabase.BeginDeleteData(sourceToDelete));
			if (rowsDeleted != 1)
			{
				throw new DBConnectionLost();
			}
		}

		/// <summary>
		/// Scans from startIndex for the next event of the first kind: a Start when ascending, a
		/// Stop when descending. It then scans on for the opposite kind, and startIndex ends past
		/// both. For example, ascending over [Start@10, other, Stop@20, Start@30] from 0 gives the
		/// pair 10–20 with startIndex 3. Recording events of the wrong kind are skipped and
		/// consumed. On false, the pair keeps whatever was found; descending callers rely on this
		/// when only a stop exists.
		/// </summary>
		internal static bool GetNextRecordingPair(IList<Event> events, ref int startIndex, bool isAscending, out RecordingPair recordingPair)
		{
			recordingPair = new RecordingPair();

			Event nextEvent = GetNextRecordingEvent(events, ref startIndex, isAscending);
			if (nextEvent == null)
			{
				return false;
			}
			if (isAscending)
			{
				recordingPair.StartRecordingEvent = nextEvent;
			}
			else
			{
				recordingPair.StopRecordingEvent = nextEvent;
			}

			nextEvent = GetNextRecordingEvent(events, ref startIndex, !isAscending);
			if (nextEvent == null)
			{
				return false;
			}
			if (isAscending)
			{
				recordingPair.StopRecordingEvent = nextEvent;
			}
			else
			{
				recordingPair.StartRecordingEvent = nextEvent;
			}
			return true;
		}

		internal static Event GetNextStartRecordingEvent(IList<Event> events, ref int startIndex)
		{
			return GetNextRecordingEvent(events, ref startIndex, true);
		}

		internal static Event GetNextStopRecordingEvent(IList<Event> events, ref int startIndex)
		{
			return GetNextRecordingEvent(events, ref startIndex, false);
		}

		/// <summary>
		/// A pair without a valid stop is treated as still recording. Its stop is the current UTC
		/// time, or the search end time when one is set and earlier. For example, with now at
		/// 12:00:05 and EndTime at 12:00:00, the stop is 12:00:00.
		/// </summary>
		internal static DateTime GetStopDateTime(RecordingPair pair, EventSearchCriteria searchCriteria)
		{
			DateTime stopDateTime;
			if (!pair.IsStopRecordingEventValid)
			{
				// ".Millisecond" is rounded off, causing video to be sometime reported 1 ms early (until video shows up in archive). To protect against this "Microsecond" are set to 0.
				DateTime now = DateTime.UtcNow;
				// Rebuilds the time from its fields, which drops the ticks below one millisecond:
				// .1234567 s becomes .123 s.
				now = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond, now.Kind);
				// Take the EndTime if one was specified and the value is sooner than now.
				stopDateTime = (searchCriteria.IsEndTimeSet && searchCriteria.EndTime < now) ? searchCriteria.EndTime : now;
			}
			else
			{
				stopDateTime = pair.StopDateTime;
			}
			return stopDateTime;
		}

		/// <summary>
		/// Moves eventListIndex past non-recording events but leaves it on the first
		/// StartStopRecording or StopNoMoreSpace event. The caller can then read its Value and
		/// consume it with a GetNext method. Returns false at the end of the list; recordingEvent
		/// then holds the last non-recording event seen, or null.
		/// </summary>
		internal static bool PeekNextRecordingEvent(IList<Event> eventList, ref int eventListIndex, out Event recordingEvent)
		{
			recordingEvent = null;
			bool eventFound;
			do
			{
				eventFound = eventListIndex < eventList.Count;

				if (eventFound)
				{
					recordingEvent = eventList[eventListIndex];
					if (recordingEvent.Type != (int)EventType.StartStopRecording &&
						recordingEvent.Type != (int)EventType.StopNoMoreSpace)
					{
						++eventListIndex;
					}
				}
			} while (eventFound && (recordingEvent.Type != (int)EventType.StartStopRecording && recordingEvent.Type != (int)EventType.StopNoMoreSpace));

			return eventFound;
		}

		/// <summary>
		/// Turns the queried events into sequences. If a search start is set and the last stored
		/// start/stop event at or before it is a Start, that recording was already running, and it
		/// is used as an open start clipped to StartTime. The first pair is chosen by query
		/// direction. The loop then emits one sequence per pair, merges pairs whose gap is within
		/// DateTimePrecision, drops zero-length ranges and stops at MaximumResultsCount, where -1
		/// means no limit.
		/// </summary>
		internal List<TransferSequence> FillSequenceListFromQueryResult(UniqueSource source, 
														EventSearchCriteria sequenceSearchCriteria, 
														IList<Event> eventsList)
		{
			var sequenceList = new List<TransferSequence>();
			int eventListIndex = 0;
			bool queryOrderAscending = sequenceSearchCriteria.DateTimeAscending;
			int maxNumberOfSequence = sequenceSearchCriteria.MaximumResultsCount;
			Event lastRecordingEvent = null;

			if (sequenceSearchCriteria.IsStartTimeSet)
			{
				Logger.TraceInformation("Getting last recording event");
				// Get the latest recording event prior to or at the Search StartTime
				Event lastActiveRecordingEvent = GetLastRecordingEvent(source, sequenceSearchCriteria, QueryCriteria.SearchComparison.LessOrEqual);
				// The active recording start is before search start time.
				if (lastActiveRecordingEvent != null && lastActiveRecordingEvent.Value == (int)StartStop.Start)
				{
					lastRecordingEvent = lastActiveRecordingEvent;
					// Overwrites the event object's timestamp. A Start stored at 09:50 with a
					// search start of 10:00 therefore yields a sequence beginning at 10:00.
					lastRecordingEvent.SetTimestamp(sequenceSearchCriteria.StartTime);
				}
			}

			RecordingPair pair = new RecordingPair();
			bool pairFound = false;

			// In ascending mode (going from the start time to the end time)
			if (queryOrderAscending)
			{
				// The running recording is paired with the first Stop in the list. If there is
				// none, the pair keeps only its start and GetStopDateTime closes it. pairFound
				// stays false here, but the loop still runs because the start is valid.
				if (lastRecordingEvent != null)
				{
					Logger.TraceInformation("Getting next stop recording event");
					pair.StartRecordingEvent = lastRecordingEvent;
					var stopEvent = GetNextStopRecordingEvent(eventsList, ref eventListIndex);
					if (stopEvent != null)
					{
						pair.StopRecordingEvent = stopEvent;
					}
				}
				else
				{
					Logger.TraceInformation("Getting next recording pair");
					pairFound = GetNextRecordingPair(eventsList, ref eventListIndex, true, out pair);
				}
			}
			// In Descending mode (going from the end time to the start time)
			else
			{
				// Events arrive newest first, so the first recording event decides. A Start means
				// recording continues past the newest event, and the pair gets only that start;
				// otherwise the pair is read Stop first, then Start.
				Event eventFound;
				pairFound = PeekNextRecordingEvent(eventsList, ref eventListIndex, out eventFound);
				if (pairFound)
				{
					if (eventFound.Value == (int)StartStop.Start)
					{
						Logger.TraceInformation("Getting next start recording event");
						eventFound = GetNextStartRecordingEvent(eventsList, ref eventListIndex);
						pair.StartRecordingEvent = eventFound;
					}
					else
					{
						Logger.TraceInformation("Getting next recording pari");
						pairFound = GetNextRecordingPair(eventsList, ref eventListIndex, false, out pair);

						// Get the last recording state before the oldest event.
						//   propagate it to the new pair.
						if (!pairFound && lastRecordingEvent != null && pair.IsStopRecordingEventValid)
						{
							pair.StartRecordingEvent = lastRecordingEvent;
							lastRecordingEvent = null;
						}
					}
				}
				// Get the pair from the last recording state that gone outside the time interval to the last stop
				else if (lastRecordingEvent != null)
				{
					pair.StartRecordingEvent = lastRecordingEvent;
					lastRecordingEvent = null;
				}
			}

			// Determine the overlaping chunk duration.
			var lastPair = new RecordingPair();
			var precisionTimeSpan = sequenceSearchCriteria.DateTimePrecision;
			// The loop continues while a full pair was found or a start exists. A start without a
			// stop gives a sequence closed by GetStopDateTime.
			while (pairFound || pair.IsStartRecordingEventValid)
			{
				DateTime startTime = pair.StartDateTime;
				DateTime stopTime = GetStopDateTime(pair, sequenceSearchCriteria);

				// lastPair must hold both events, so nothing is merged into a sequence that was
				// closed by GetStopDateTime.
				if (lastPair.IsValid && sequenceList.Count > 0)
				{
					// Overlapping archives - simply extent the previous video interval!
					if ((queryOrderAscending && startTime - lastPair.StopDateTime <= precisionTimeSpan) ||
					    (!queryOrderAscending && lastPair.StartDateTime - stopTime <= precisionTimeSpan))
					{
						ExtendLastSequence(sequenceList, queryOrderAscending ? stopTime : startTime, queryOrderAscending);

						lastPair = pair;
						pairFound = GetNextRecordingPair(eventsList, ref eventListIndex, queryOrderAscending, out pair);
						
						// Get the last recording state before the oldest event.
						//   propagate it to the new pair.
						if (!pairFound && !queryOrderAscending && lastRecordingEvent != null && pair.IsStopRecordingEventValid)
						{
							pair.StartRecordingEvent = lastRecordingEvent;
							lastRecordingEvent = null;
							pairFound = true;
						}

						continue;
					}
				}

				// Checked after the merge branch, so pairs that merge still extend the last
				// sequence once the limit is reached; the loop ends at the first pair that would
				// add a new one.
				if (maxNumberOfSequence != -1 && sequenceList.Count >= maxNumberOfSequence)
				{
					break;
				}

				// A zero-length range is logged and skipped, but lastPair still advances to it.
				if (startTime == stopTime)
				{
					Logger.TraceWarning("Sequence with invalid range (at {0}) was detected and removed from the sequence list", stopTime.ToLogTime());
				}
				else
				{
					var newSequence = new TransferSequence(source, startTime, stopTime);
					sequenceList.Add(newSequence);
				}
				
				lastPair = pair;
				pairFound = GetNextRecordingPair(eventsList, ref eventListIndex, queryOrderAscending, out pair);

				// Get the last recording state before the oldest event.
				//   propagate it to the new pair.
				if (!pairFound && !queryOrderAscending && lastRecordingEvent != null && pair.IsStopRecordingEventValid)
				{
					pair.StartRecordingEvent = lastRecordingEvent;
					lastRecordingEvent = null;
					pairFound = true;
				}
			}

			return sequenceList;
		}

		/// <summary>
		/// Changes the end time (when fExtendEndDateTime is true) or the start time of the last
		/// sequence in place. It does nothing for an empty list or a null last item.
		/// </summary>
		private static void ExtendLastSequence(IList<TransferSequence> sequenceList, DateTime timestamp, bool fExtendEndDateTime)
		{
			if (sequenceList.Count == 0)
			{
				return;
			}

			TransferSequence sequenceToExtend = sequenceList[sequenceList.Count - 1];

			if (sequenceToExtend != null)
			{
				if (fExtendEndDateTime)
				{
					sequenceToExtend.EndTime = timestamp;
				}
				else
				{
					sequenceToExtend.StartTime = timestamp;
				}
			}
		}

		/// <summary>
		/// Consumes events from startIndex, including recording events of the other kind. It
		/// returns the next Start when isStartRecording is true and the next Stop otherwise. A
		/// StopNoMoreSpace event counts as a recording event, and its Value decides which kind it
		/// is. At the end of the list it returns null, with startIndex equal to Count.
		/// </summary>
		private static Event GetNextRecordingEvent(IList<Event> events, ref int startIndex, bool isStartRecording)
		{
			while (startIndex < events.Count)
			{
				Event recordingEvent = events[startIndex];
				++startIndex;

				if (recordingEvent.Type == (int)EventType.StartStopRecording || recordingEvent.Type == (int)EventType.StopNoMoreSpace)
				{
					// This is a recording event
					if ((recordingEvent.Value == (int)StartStop.Start) && isStartRecording)
					{
						return recordingEvent;
					}

					if ((recordingEvent.Value == (int)StartStop.Stop) && !isStartRecording)
					{
						return recordingEvent;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Reads a single start/stop event of the source near baseQuery.StartTime, with no upper
		/// time bound. The only call passes LessOrEqual, which gives the latest such event at or
		/// before StartTime, or null when there is none.
		/// </summary>
		private Event GetLastRecordingEvent(UniqueSource source, EventSearchCriteria baseQuery, 
					QueryCriteria.SearchComparison comparison)
		{
			var startStopQuery = new EventSearchCriteria(baseQuery.StartTime, DateTime.MaxValue,
					new[] { (int) EventType.StartStopRecording, (int) EventType.StopNoMoreSpace },
					0, QueryCriteria.SearchComparison.GreaterOrEqual, QueryCriteria.SearchComparison.LessOrEqual) 
			{ 
				// With Greater, the query runs ascending and excludes StartTime. Any other
				// comparison runs descending with LessOrEqual. Either way only one event comes back.
				DateTimeAscending = (comparison == QueryCriteria.SearchComparison.Greater)
			};
			startStopQuery.StartTimeSearchComparison = comparison == QueryCriteria.SearchComparison.Greater ? QueryCriteria.SearchComparison.Greater : QueryCriteria.SearchComparison.LessOrEqual;
			// Only attempt to get a single result
			startStopQuery.MaximumResultsCount = 1;
			// Get the latest recording event prior to or at the Search StartTime
			var archiverLastStartStopGetResult = m_archiverDatabase.BeginGetData<Event>(
										startStopQuery,
										new List<UniqueSource>() { source });

			var recordingEventList = ArchiverDatabase.EndGetData<Event>(archiverLastStartStopGetResult);
			if (recordingEventList.Count <= 0)
			{
				return null;
			}
			return recordingEventList[0];
		}

		/// <summary>
		/// Wraps FillSequenceListFromQueryResult with timing and information logging. The joined
		/// event and sequence dumps are built only when the information level is enabled.
		/// </summary>
		private List<TransferSequence> RecordingEventListToSequenceList(IList<Event> eventsList, UniqueSource source, EventSearchCriteria searchCriteria)
		{
			Logger.TraceDebug("Asynchronous GetSequence operation completed for source " + source);

			var stopWatch = new System.Diagnostics.Stopwatch();
			stopWatch.Start();

			if (Logger.IsInformationEnabled)
			{
				Logger.TraceInformation(new TraceEntry("Creating sequence list from recording {0} events...", 
										eventsList.Count){ DetailedMessage = " - " + eventsList.StringJoin("\n - ") });
			}

			var sequenceList = FillSequenceListFromQueryResult(source, searchCriteria, eventsList);
			
			stopWatch.Stop();
			if (Logger.IsInformationEnabled)
			{
				Logger.TraceInformation(new TraceEntry("Sequence list created from recording events (size: {1}). [Duration = {0} ms]",
							stopWatch.ElapsedMilliseconds, sequenceList.Count)
							{
								DetailedMessage = " - " + sequenceList.StringJoin("\n - ")				
							});
			}
			return sequenceList;
		}
	}
}
