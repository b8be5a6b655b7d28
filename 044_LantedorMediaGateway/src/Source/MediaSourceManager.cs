namespace Lantedor.Media.Gateway.Source
{
	using Lantedor.Concurrency.Tasks;
	using Lantedor.Diagnostics.Logging;
	using Lantedor.Media.Gateway.Agent;
	using Lantedor.Media.Gateway.Role;
	using Lantedor.Media.Gateway.Source.Writers;
	using Lantedor.Media.Gateway.Utility;
	using Lantedor.Net.Streaming.Rtsp.Header;
	using Lantedor.Net.Streaming.Sdp;
	using Lantedor.Synergis.Common.Enumerations;
	using Lantedor.Threading.Tasks;
	using Lantedor.VideoSurveillance.Common.Definitions;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Threading.Tasks;

	/// <summary>
	/// Class used to manage video sessions, media source, media source repository, and stream writers.
	/// </summary>
	internal class MediaSourceManager
	{
		private readonly ILogger m_logger;
		private readonly IMediaSessionAgent m_agent;
		private readonly IMediaSourceFactory m_mediaSourceFactory;
		private readonly AsyncLock m_sessionLock = new AsyncLock("media source manager");
		private readonly Dictionary<StringId<SessionId>, MediaOutputSession> m_sessions = new Dictionary<StringId<SessionId>, MediaOutputSession>();
		private readonly MediaSourceRepository m_repository = new MediaSourceRepository();
		private readonly HashSet<IMediaSource> m_mediaSources = new HashSet<IMediaSource>();
		private readonly Dictionary<GuidId<IStreamWriter>, IStreamWriter> m_writers = new Dictionary<GuidId<IStreamWriter>, IStreamWriter>();
		private readonly List<Task> m_cleanupTasks = new List<Task>();

		/// <summary>
		/// Initializes a new instance of the <see cref="MediaSourceManager"/> class.
		/// </summary>
		public MediaSourceManager(IMediaSessionAgent agent, IMediaSourceFactory mediaSourceFactory)
		{
			Guard.ArgumentNotNull(agent, nameof(agent));
			Guard.ArgumentNotNull(mediaSourceFactory, nameof(mediaSourceFactory));

			m_agent = agent;
			m_mediaSourceFactory = mediaSourceFactory;
			m_logger = GlobalLogManager.CreateInstanceLogger(this);
		}

		/// <summary>
		/// Event triggered when a session is teared down
		/// </summary>
		public event EventHandler<EventArgs<StringId<SessionId>>> OnSessionTeardown;

		/// <summary>
		/// Gets the number of session
		/// </summary>
		public int SessionCount => m_sessions.Count;

		/// <summary>
		/// Gets the number of media source
		/// </summary>
		public int SourceCount => m_mediaSources.Count;

		/// <summary>
		/// Gets the number of writers
		/// </summary>
		public int WriterCount => m_writers.Values.Count;

		/// <summary>
		/// Gets a lock on the sessions.
		/// </summary>
		private IDisposable SessionLock => m_sessionLock.LockAsync().Result;

		/// <summary>
		/// Dispose all resources
		/// </summary>
		/// <returns>Await the task to ensure all sessions are disposed properly</returns>
		public async Task DisposeAsync()
		{
			m_logger.Debug?.Trace("Disposing");

			List<StringId<SessionId>> sessions;
			using (await m_sessionLock.LockAsync())
			{
				sessions = m_sessions.Keys.ToList();
			}

			// Sessions are copied under the lock and torn down outside it, because TeardownAsync
			// takes the same lock and removes entries from the dictionary.
			foreach (var sessionId in sessions)
			{
				try
				{
					await TeardownAsync(sessionId);
				}
				catch (Exception ex)
				{
					m_logger.Warning?.Trace(ex, $"DisposeAsync > Couldn't dispose session {sessionId}...");
				}
			}

			// The repository is disposed after all sessions so sessions are not left referring to
			// sources it has released.
			await m_repository.DisposeAsync();

			List<Task> cleanupTasks;
			lock (m_cleanupTasks)
			{
				// The list is copied and cleared under the lock because completing tasks remove
				// themselves from it concurrently.
				cleanupTasks = m_cleanupTasks.ToList();
				m_cleanupTasks.Clear();
			}

			await Task.WhenAll(cleanupTasks);

			// The session lock is disposed last since the teardowns and cleanup tasks awaited
			// above all take it.
			m_sessionLock.Dispose();
			m_logger.Dispose();
		}

		/// <summary>
		/// Generate the SDP asynchronously
		/// </summary>
		/// <param name="streamRequest">The info about requested stream</param>
		/// <param name="retryOnFailure">True to retry once with a new media source on failure, false to (re)throw exception otherwise</param>
		/// <exception cref="ArgumentNullException">Argument <paramref name="streamRequest"/> can't be null</exception>
		/// <exception cref="MediaSourceException">Problem with the source...</exception>
		/// <exception cref="Lantedor.Media.Gateway.Controllers.Api.StreamUnavailableException">The video source is offline or irretrievable</exception>
		/// <exception cref="OperationCanceledException">The operation got canceled before fully completing</exception>
		/// <returns>The generated session descriptor</returns>
		public async Task<SessionDescriptor> GenerateSdpAsync(StreamRequest streamRequest, bool retryOnFailure = true)
		{
			var id = new InputStreamIdentifier(streamRequest.CameraId, streamRequest.StreamUsage, streamRequest.UserGuid, streamRequest.Format);

			m_logger.Debug?.Trace($"Generating SDP for {id}");

			IMediaSource mediaSource;
			try
			{
				// The trailing true asks the repository for its create-or-reuse mode used for
				// descriptions; SetupAsync passes false. A failed source is removed below so the
				// next request does not reuse it.
				mediaSource = await m_repository.GetOrCreateMediaSourceAsync(streamRequest, () => CreateMediaSourceAsync(streamRequest), true);
			}
			catch (Exception ex)
			{
				m_logger.TraceWarning(ex, "Repository failed to supply a media source...");
				throw;
			}

			try
			{
				return await mediaSource.GenerateSdpAsync(streamRequest);
			}
			catch (OperationCanceledException)
			{
				// Only the caller whose Remove succeeds disposes the source, so a source shared
				// through the repository is disposed at most once from this path.
				var removed = await m_repository.Remove(streamRequest);
				if (removed)
				{
					await mediaSource.DisposeAsync();
				}

				m_logger.Debug?.Trace($"SDP generation for {id} got cancelled");
				throw;
			}
			catch (Exception ex)
			{
				var removed = await m_repository.Remove(streamRequest);
				if (removed)
				{
					await mediaSource.DisposeAsync();
				}

				// Retries at most once: the recursive call passes false, so a second
				// initialization failure is logged and rethrown instead of looping.
				if (retryOnFailure && ex.GetDeepestException() is MediaComponentInitializationException)
				{
					m_logger.Debug?.Trace(ex, "Media component initialization failed while generating SDP. Will try with a new one...");
					return await GenerateSdpAsync(streamRequest, false);
				}

				m_logger.TraceWarning(ex, "Could not generate SDP...");
				throw;
			}
		}

		/// <summary>
		/// Setup (creation or configuration) of a video session
		/// </summary>
		/// <param name="streamWriterFactory">The factory to use for session</param>
		/// <param name="sessionId">Unique identifier of the session</param>
		/// <param name="streamRequest">The stream request</param>
		/// <param name="licenseKind">Type of license used</param>
		/// <returns>Information for the client on the session</returns>
		public async Task<RtspHeaderTransport> SetupAsync(IStreamWriterFactory streamWriterFactory, StringId<SessionId> sessionId, StreamRequest streamRequest, LicenseKind licenseKind)
		{
			m_logger.Debug?.Trace("Setup session {0} for camera {1} stream {2}.", sessionId, streamRequest.CameraId, streamRequest.StreamUsage);

			var created = false;

			// The flag records whether this call built a new source; a reused source was
			// initialized with another request's transcoding settings, so the new ones are applied
			// to it below.
			var mediaSource = await m_repository.GetOrCreateMediaSourceAsync(streamRequest, () =>
			{
				created = true;
				return CreateMediaSourceAsync(streamRequest);
			}, false);

			if (!created && streamRequest.TranscodingParameters != null)
			{
				await mediaSource.SetTranscodingParametersAsync(streamRequest.SupportedVideoFormats, streamRequest.TranscodingParameters);
			}

			var output = await streamWriterFactory.CreateOutputAsync(mediaSource, sessionId);
			if (output == null)
			{
				m_logger.TraceWarning("Could not create the output stream writer for session {0}.", sessionId);
				// The source is never registered in the session tables on this path, so it is
				// released here; the disposal runs in the background and the caller sees only the
				// transport error.
				mediaSource.DisposeAsync().FireAndForget();
				throw new InvalidTransportException();
			}

			using (await m_sessionLock.LockAsync())
			{
				// Registration, event subscription and session creation happen under one lock so
				// status, teardown and lookups never see a session whose source or writer is half
				// registered.
				var added = m_mediaSources.Add(mediaSource);
				mediaSource.StreamStopped += OnMediaSourceStoppedUnexpectedly;

				m_logger.Assert(added, "New media source was not successfully added, another with the same hash already exists!");

				var session = new MediaOutputSession(mediaSource, new SessionInfo(sessionId, output, licenseKind));
				m_sessions.Add(session.SessionId, session);

				// The source keeps the session id so the StreamStopped handler can find which
				// session to tear down.
				mediaSource.SessionId = session.SessionId;

				// Several sessions can share one writer; it is registered and subscribed to once,
				// and TeardownAsync drops it only when its last session releases it.
				if (!m_writers.ContainsKey(output.UniqueId))
				{
					output.OnChannelDropped += Writer_OnChannelDropped;
					m_writers.Add(output.UniqueId, output);
				}
			}

			try
			{
				// The session is already registered at this point, so on failure it is torn down
				// in the background to release licence, writer and source before rethrowing.
				await m_agent.AddServerConnectionAsync(streamRequest, sessionId);
			}
			catch (Exception ex)
			{
				m_logger.TraceError(ex, "Error while adding server connection for stream request {0}", streamRequest);
				TryTeardownAsync(sessionId).FireAndForget();
				throw;
			}

			return output.Transport;
		}

		/// <summary>
		/// Play a new session for the current session
		/// </summary>
		/// <param name="sessionId">The id of the session</param>
		/// <param name="streamRequest">The stream request info</param>
		/// <returns>The confirmed streaming info</returns>
		public async Task<StreamRequestResponse> PlayAsync(StringId<SessionId> sessionId, StreamRequest streamRequest)
		{
			var session = GetExistingSession(sessionId);
			using (LockOrThrow(session, nameof(PlayAsync)))
			{
				// The writer is marked started before playback begins, even if PlayAsync below
				// then fails and the session is torn down.
				session.Writer.Started = true;

				m_logger.Debug?.Trace("Play session {0}", sessionId);
				try
				{
					return await session.MediaSource.PlayAsync(streamRequest);
				}
				catch (Exception ex)
				{
					m_logger.TraceWarning(ex, "Error on play...");
					TryTeardownAsync(sessionId).FireAndForget();
					throw;
				}
			}
		}

		/// <summary>
		/// Pause a session
		/// </summary>
		/// <param name="sessionId">The Id of the session to pause</param>
		public async Task PauseAsync(StringId<SessionId> sessionId)
		{
			var session = GetExistingSession(sessionId);
			using (LockOrThrow(session, nameof(PauseAsync)))
			{
				m_logger.Debug?.Trace("Pausing session {0}", sessionId);
				try
				{
					await session.MediaSource.PauseAsync();
				}
				catch (Exception ex)
				{
					m_logger.TraceWarning(ex, "Error on pause...");
					TryTeardownAsync(sessionId).FireAndForget();
					throw;
				}
			}
		}

		/// <summary>
		/// Resumes streaming for a paused session 
		/// </summary>
		/// <param name="sessionId">The if of the session</param>
		/// <returns>Return the current play speed and time for the session</returns>
		public async Task<StreamRequestResponse> ResumeAsync(StringId<SessionId> sessionId)
		{
			var session = GetExistingSession(sessionId);
			using (LockOrThrow(session, nameof(ResumeAsync)))
			{
				m_logger.Debug?.Trace("Resuming session {0}", sessionId);
				try
				{
					return await session.MediaSource.ResumeAsync();
				}
				catch (Exception ex)
				{
					m_logger.TraceWarning(ex, "Error on resume...");
					TryTeardownAsync(sessionId).FireAndForget();
					throw;
				}
			}
		}

		/// <summary>
		/// Sets the timeline range of a playback session.
		/// </summary>
		/// <param name="sessionId">The id of the session</param>
		/// <param name="range">The time range of the visible timeline</param>
		public async Task SetTimelineRangeAsync(StringId<SessionId> sessionId, IDateTimeRange range)
		{
			var session = GetExistingSession(sessionId);
			using (LockOrThrow(session, nameof(SetTimelineRangeAsync)))
			{
				m_logger.Debug?.Trace("Set timeline range {0}", range);
				try
				{
					await session.MediaSource.SetTimelineRangeAsync(range);
				}
				catch (Exception ex)
				{
					m_logger.TraceWarning(ex, "Error on set timeline range...");
					TryTeardownAsync(sessionId).FireAndForget();
					throw;
				}
			}
		}

		/// <summary>
		/// Sets the loop range for playback session
		/// </summary>		
		/// <param name="sessionId">The id of the session</param>
		/// <param name="range">The loop range</param>
		public async Task SetLoopRangeAsync(StringId<SessionId> sessionId, IDateTimeRange range)
		{
			var session = GetExistingSession(sessionId);
			using (LockOrThrow(session, nameof(SetLoopRangeAsync)))
			{
				m_logger.Debug?.Trace("Set loop range {0}", range);
				try
				{
					await session.MediaSource.SetLoopRangeAsync(range);
				}
				catch (Exception ex)
				{
					m_logger.TraceWarning(ex, "Error on SetLoopRange...");
					TryTeardownAsync(sessionId).FireAndForget();
					throw;
				}
			}
		}

		/// <summary>
		/// Seek a specific session at a specific time with a specific speed
		/// </summary>
		/// <param name="sessionId">The id of the session</param>
		/// <param name="seekTime">The time to seek to</param>
		/// <param name="speed">The playback speed</param>
		/// <param name="generation">The generation that initiated the seek</param>
		/// <returns>Return the current play speed and time for the session</returns>
		public async Task<StreamRequestResponse> SeekAsync(StringId<SessionId> sessionId, DateTime seekTime, PlaySpeed speed, Generation generation)
		{
			var session = GetExistingSession(sessionId);

			m_logger.Debug?.Trace("Seeking session {0} at {1}. Speed change={2}. Generation={3} ", sessionId, seekTime, speed, generation);

			// Seek is a playback request cloned from the session's original request, starting at
			// seekTime with an open end; it does not take the session lock itself because
			// PlayAsync does.
			var streamRequest = new StreamRequest(session.MediaSource.StreamRequest, new StreamRequestTime(seekTime, DateTime.MaxValue))
			{
				PlaySpeedChange = speed,
				StreamUsage = RequestedStreamUsage.Playback,
				AwaitFirstFrame = false,
				Generation = generation
			};

			return await PlayAsync(sessionId, streamRequest);
		}

		/// <summary>
		/// Gets or sets the play speed of the session
		/// </summary>
		/// <param name="sessionId">The Id of the session</param>
		/// <param name="speed">The speed</param>
		/// <param name="generation">The generation of the new speed</param>
		public async Task SetSpeedAsync(StringId<SessionId> sessionId, PlaySpeed speed, Generation generation)
		{
			var session = GetExistingSession(sessionId);
			using (LockOrThrow(session, nameof(SetSpeedAsync)))
			{
				m_logger.Debug?.Trace("Change speed of session {0} at {1} Gen#{2}", sessionId, speed, generation);
				try
				{
					await session.MediaSource.SetPlaySpeedAsync(speed, generation);
				}
				catch (Exception ex)
				{
					m_logger.TraceWarning(ex, $"Error on set speed {speed} with generation#{generation}...");
					TryTeardownAsync(sessionId).FireAndForget();
					throw;
				}
			}
		}

		/// <summary>
		/// Next Frame function call while in timewarp mode
		/// </summary>
		/// <param name="sessionId">The Id of the session</param>
		public async Task NextFrameAsync(StringId<SessionId> sessionId)
		{
			var session = GetExistingSession(sessionId);
			using (LockOrThrow(session, nameof(NextFrameAsync)))
			{
				m_logger.Debug?.Trace("Play next frame session {0}", sessionId);
				try
				{
					await session.MediaSource.NextFrameAsync();
				}
				catch (Exception ex)
				{
					m_logger.TraceWarning(ex, "Error on nxet frame...");
					TryTeardownAsync(sessionId).FireAndForget();
					throw;
				}
			}
		}

		/// <summary>
		/// Previous Frame function call while in timewarp mode
		/// </summary>
		/// <param name="sessionId">The id of the session</param>
		public async Task PreviousFrameAsync(StringId<SessionId> sessionId)
		{
			var session = GetExistingSession(sessionId);
			using (LockOrThrow(session, nameof(PreviousFrameAsync)))
			{
				m_logger.Debug?.Trace("Play previous frame session {0}", sessionId);
				try
				{
					await session.MediaSource.PreviousFrameAsync();
				}
				catch (Exception ex)
				{
					m_logger.TraceWarning(ex, "Error on previous frame...");
					TryTeardownAsync(sessionId).FireAndForget();
					throw;
				}
			}
		}

		/// <summary>
		/// Unhandled exception can occur when teaing down a session because we often it in "fire and forget" context
		/// </summary>
		/// <param name="sessionId">The id of the session</param>
		public async Task TryTeardownAsync(StringId<SessionId> sessionId)
		{
			try
			{
				// The teardown task is tracked before being awaited so DisposeAsync can wait for
				// teardowns started from event handlers and fire-and-forget paths.
				var cleanupTask = TeardownAsync(sessionId);
				AddToPendingCleanup(cleanupTask);
				await cleanupTask;
			}
			catch (Exception ex)
			{
				m_logger.TraceWarning(ex, "Exception while executing teardown of session {0}", sessionId);
			}
		}

		/// <summary>
		/// Teardown a session, IMPORTANT!: This function should NEVER throw, it will leak memory and cause issues everywhere!
		/// </summary>
		/// <param name="sessionId">The id of the session to teardown</param>
		public async Task TeardownAsync(StringId<SessionId> sessionId)
		{
			// The session is looked up and removed under the lock; a null result means a second teardown for
			// the same session (channel drop, stop event and command failure can all trigger one),
			// which is then ignored.
			MediaOutputSession mediaSession;
			using (await m_sessionLock.LockAsync())
			{
				if (m_sessions.TryGetValue(sessionId, out mediaSession))
				{
					m_sessions.Remove(sessionId);
				}
			}
			if (mediaSession == null)
			{
				m_logger.Debug?.Trace($"Received two teardowns for session {sessionId}");
				return;
			}

			// Disposing Info at the end releases the per-session command lock and session
			// resources even if a later step throws.
			using (mediaSession.Info)
			{
				m_logger.Debug?.Trace("Tearing down session {0}", sessionId);

				// Remove the session from pending sessions
				using (await m_sessionLock.LockAsync())
				{
					// The session is removed first so concurrent commands get
					// SessionNotFoundException instead of acting on a source being disposed.
					m_sessions.Remove(sessionId);
				}

				// Release license
				await m_agent.ReleaseLicenseAsync(sessionId, mediaSession.Info.LicenseKind);

				var mediaSource = mediaSession.MediaSource;
				// Unsubscribing before disposal keeps the source's own stop event from starting
				// another teardown of this session.
				mediaSource.StreamStopped -= OnMediaSourceStoppedUnexpectedly;
				var writer = mediaSession.Writer;

				IDisposable toDispose = null;

				using (await m_sessionLock.LockAsync())
				{
					// Release output reference. Dispose if last client using output.
					if (writer.Release(sessionId) == 0)
					{
						writer.OnChannelDropped -= Writer_OnChannelDropped;
						m_writers.Remove(writer.UniqueId);
						toDispose = writer;
					}

					m_logger.Info?.Trace("Closing source {0}", mediaSource);

					// Remove from exiting media stream
					m_mediaSources.Remove(mediaSource);
				}

				// The repository entry is removed before the source is disposed so no new request
				// picks up a source that is shutting down.
				await m_repository.Remove(mediaSource.StreamRequest);

				// Dispose media source
				await mediaSource.DisposeAsync();

				await m_agent.RemoveServerConnectionAsync(mediaSource.StreamRequest, sessionId);

				// The writer is disposed only after the source and the server connection are gone,
				// so the source no longer feeds it.
				toDispose?.Dispose();

				m_logger.Debug?.Trace("Session teared downed. (writer got disposed={0})", (toDispose != null));
				OnSessionTeardown.Raise(this, new EventArgs<StringId<SessionId>>(sessionId));
			}
		}

		/// <summary>
		/// Set the transcoding parameters for a media source
		/// </summary>
		/// <param name="sessionId">The id of the session</param>
		/// <param name="supportedVideoFormats">The supported video formats of the client for this sesssion</param>
		/// <param name="transcodingParameters">The new transcoding parameters</param>
		public async Task SetTranscodingParametersAsync(StringId<SessionId> sessionId, List<Controllers.Api.SupportedVideoFormat> supportedVideoFormats, TranscodingParameters transcodingParameters)
		{
			var session = GetExistingSession(sessionId);
			using (LockOrThrow(session, nameof(SetTranscodingParametersAsync)))
			{
				m_logger.Debug?.Trace($"Change transcoding parameters of session {sessionId} at {transcodingParameters} for {supportedVideoFormats.StringJoin(", ")}");
				try
				{
					await session.MediaSource.SetTranscodingParametersAsync(supportedVideoFormats, transcodingParameters);
				}
				catch (Exception ex)
				{
					m_logger.TraceWarning(new TraceEntry(ex, $"Error when updating the transcoding parameters...").SetDetailedMessage("{0}", transcodingParameters));
					TryTeardownAsync(sessionId).FireAndForget();
					throw;
				}
			}
		}

		/// <summary>
		/// Controls the ptz of the camera
		/// </summary>
		/// <param name="sessionId">The id of the session</param>
		/// <param name="command">The controls to send</param>
		/// <param name="arg1">Optional first argument</param>
		/// <param name="arg2">Optional second argument</param>
		public void ControlPtz(StringId<SessionId> sessionId, PtzCommandType command, int arg1, int arg2)
		{
			var session = GetExistingSession(sessionId);
			try
			{
				// PTZ is sent without the per-session command lock, so it can run alongside a play
				// or seek on the same session.
				session.MediaSource.ControlPtz(command, arg1, arg2);
			}
			catch (Exception ex)
			{
				m_logger.TraceWarning(new TraceEntry(ex, $"Error when sending PtzCommand={command} arg1={arg1} arg2={arg2}"));
				TryTeardownAsync(sessionId).FireAndForget();
				throw;
			}
		}

		/// <summary>
		/// Gets session information
		/// </summary>
		/// <param name="sessionId">The id of the session</param>
		public SessionInfo GetSessionInformation(StringId<SessionId> sessionId)
		{
			return GetExistingSession(sessionId).Info;
		}

		/// <summary>
		/// Gets session informations using a callback on <see cref="SessionInfo"/> to filter found sessions
		/// </summary>
		/// <param name="searchCriteria">The callback to use in <c>Where</c> Linq extension on using values of sessions</param>
		/// <returns>All the information of the matching sessions based on the callback received</returns>
		public List<SessionInfo> GetSessionsInformations(Predicate<SessionInfo> searchCriteria)
		{
			// SessionLock blocks on the async lock with Result, so this and the other synchronous
			// members must not be called while this thread already holds the session lock.
			using (SessionLock)
			{
				return m_sessions
					.Values
					.Where(s => searchCriteria(s.Info))
					.Select(s => s.Info)
					.ToList();
			}
		}

		/// <summary>
		/// Gets a descriptive string for the current status of the manager
		/// </summary>
		/// <param name="agentProxy">The media gateway agent</param>
		/// <returns>The status</returns>
		public string GetStatus(IMediaGatewayAgentProxy agentProxy)
		{
			var sb = new StringBuilder();
			using (SessionLock)
			{
				foreach (var source in m_mediaSources)
				{
					sb.AppendLine(2, $"Camera {agentProxy.GetName(source.CameraId)}");
					sb.Append(source.GetSourceStatus(3));
					sb.Append(source.GetWriterStatus(3));
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Get the session for a specific sessionId or throw if now found
		/// </summary>
		/// <param name="sessionId">The id of the session</param>
		private MediaOutputSession GetExistingSession(StringId<SessionId> sessionId)
		{
			MediaOutputSession session;

			using (SessionLock)
			{
				m_sessions.TryGetValue(sessionId, out session);

				if (session == null)
				{
					m_logger.TraceWarning("Session {0} could not be found.", sessionId);
					throw new SessionNotFoundException(sessionId);
				}
			}

			return session;
		}

		/// <summary>
		/// Called when the media source has completed
		/// </summary>
		/// <param name="sender">The IMediaSource that has completed.</param>
		/// <param name="e">Never used</param>
		private void OnMediaSourceStoppedUnexpectedly(object sender, EventArgs e)
		{
			// The sender is always an IMediaSource that had this handler attached in SetupAsync,
			// which also set its SessionId.
			StringId<SessionId> sessionId = ((IMediaSource)sender).SessionId;
			TryTeardownAsync(sessionId).FireAndForget();
		}

		/// <summary>
		/// This callback cleans up the media source after an output channel is flushed.
		/// </summary>
		private void Writer_OnChannelDropped(object sender, EventArgs e)
		{
			// This handler is attached only in SetupAsync to writers from the factory; the cast
			// assumes they are StreamWriter instances.
			var writer = (StreamWriter)sender;

			List<StringId<SessionId>> sessionIds;

			// Find the session id of the affected output writer
			using (SessionLock)
			{
				// Ids are collected under the lock and torn down afterwards, because teardown
				// takes the same lock and removes sessions from the dictionary.
				sessionIds = m_sessions
					.Values
					.Where(session => session.Writer.UniqueId.Equals(writer.UniqueId))
					.Select(session => session.SessionId)
					.ToList();
			}

			// Teardown the session that was abandoned
			foreach (var sessionId in sessionIds)
			{
				m_logger.Info?.Trace("Writer_OnChannelDropped: Channel dropped, closing session {0}", sessionId);
				TryTeardownAsync(sessionId).FireAndForget();
			}
		}

		/// <summary>
		/// Creates and initializes a media source
		/// </summary>
		/// <param name="streamRequest">The stream request</param>
		/// <returns>An initialized media source</returns>
		private async Task<IMediaSource> CreateMediaSourceAsync(StreamRequest streamRequest)
		{
			var mediaSource = m_mediaSourceFactory.CreateMediaSource(streamRequest);

			try
			{
				await mediaSource.InitializeAsync();
			}
			catch (Exception ex)
			{
				m_logger.TraceWarning(ex, "Error while creating a media source (first)...");

				try
				{
					// A source that failed to initialize is disposed here so it is not leaked; a
					// dispose error is only logged so the caller still sees the original
					// initialization exception.
					await mediaSource.DisposeAsync();
				}
				catch (Exception exDispose)
				{
					m_logger.TraceError(exDispose, "Error while disposing a media source (subsequent)...");
				}
				throw;
			}

			return mediaSource;
		}

		/// <summary>
		/// Assert that the lock on the session is present and raises a friendly exception otherwise
		/// </summary>
		/// <param name="mediaSession">The session to lock</param>
		/// <param name="functionName">The information for the exception</param>
		/// <returns>The lock so the caller can easily use <c>using</c> without requiring a temporary variable</returns>
		/// <exception cref="InvalidOperationException">The lock could not be established</exception>
		private IDisposable LockOrThrow(MediaOutputSession mediaSession, string functionName)
		{
			Guard.ArgumentNotNull(mediaSession, nameof(mediaSession));
			Guard.ArgumentNotNullOrEmptyString(functionName, nameof(functionName));

			// TryLock returns null when another command holds the session, so commands on one
			// session fail fast instead of queuing; each command then runs inside this token.
			var token = mediaSession.Info.TryLock(functionName);
			if (token == null)
			{
				var message = $"Concurrent call ({functionName} while processing {mediaSession.Info.CurrentFunctionName}) on session {mediaSession.SessionId}. Wait for previous command to complete.";
				m_logger.TraceWarning(message);

				throw new InvalidOperationException(message);
			}

			return token;
		}

		/// <summary>
		/// Adds a task to a list of pending source cleanup tasks.
		/// </summary>
		/// <param name="task">Task that was started to cleanup a source.</param>
		private void AddToPendingCleanup(Task task)
		{
			// Add the task to the set of in-flight clean-up tasks.
			lock (m_cleanupTasks)
			{
				m_cleanupTasks.Add(task);
			}

			// Once done, remove the task from the set of pending clean-up tasks.
			task.ContinueWithInline(t =>
			{
				lock (m_cleanupTasks)
				{
					m_cleanupTasks.Remove(t);
				}
			}).FireAndForget();
		}
	}
}
