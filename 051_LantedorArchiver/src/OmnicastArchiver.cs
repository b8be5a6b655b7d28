// The archiver's wrapper of its recording engine (IOmnicastArchiver; missing from the first
// commit, written from its callers: ArchiverAgent, ArchiverManager, QueryManager, the test hooks).
// It creates the engine through OmnicastArchiverBuilder and configures it with the settings XML
// (GxArchiverConfig), keeps the cameras with their mastership, records those it is master of,
// and for each camera it records hands the engine the camera's stream from the unit-control
// service. Archive queries go to the transfers or the archiver's database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Archiver.ArchiveGeneration;
using Lantedor.Archiver.Common;
using Lantedor.Archiver.Common.EventArgs;
using Lantedor.Archiver.Common.HeathMonitoring;
using Lantedor.Archiver.Common.Interfaces;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Entities;
using Lantedor.Archiver.Entities.Entities;
using Lantedor.Diagnostics.Logging;
using Lantedor.VideoSurveillance.Common.Security;
using Lantedor.VideoSurveillance.UnitControl.UnitControlAgentProxy;

namespace Lantedor.Archiver
{
    /// <summary>
    /// Keeps all mutable state behind m_lock and raises its events after leaving the lock, so
    /// listeners never run while it is held. Recordings start only while the state is Running, and
    /// only for cameras in m_cameras. Mastership alone (m_masters) starts nothing until Start or
    /// SetRecordingMastership finds the camera known and the engine running.
    /// </summary>
    public sealed class OmnicastArchiver : IOmnicastArchiver, Lantedor.Archiver.Entities.Interfaces.IQueryable
    {
        /// <summary>
        /// Guards m_streams, m_cameras, m_masters, m_sources, m_engine, m_engineConfig and m_state.
        /// </summary>
        private readonly object m_lock = new object();
        private readonly ILogger m_logger;
        private readonly SecurityTokenRequester m_tokenRequester;
        /// <summary>
        /// Maps each camera to its open stream handle from ArchivableProxy. A recorded camera has
        /// an entry only if the proxy was connected when recording started, or OnConnect has run
        /// since. Disposing the handle closes the stream.
        /// </summary>
        private readonly Dictionary<Guid, IDisposable> m_streams = new Dictionary<Guid, IDisposable>();
        /// <summary>
        /// The cameras the archiver knows; StartRecording refuses any other.
        /// </summary>
        private readonly HashSet<Guid> m_cameras = new HashSet<Guid>();
        /// <summary>
        /// May hold cameras that are not in m_cameras, because SetRecordingMastership stores
        /// requests for any id. Start and SetRecordingMastership record only cameras that are in
        /// both sets.
        /// </summary>
        private readonly HashSet<Guid> m_masters = new HashSet<Guid>();
        /// <summary>
        /// Filled by RegisterSource and emptied by RemoveUnusedSources; what counts as a duplicate
        /// is decided by UniqueSource's own equality.
        /// </summary>
        private readonly HashSet<UniqueSource> m_sources = new HashSet<UniqueSource>();
        /// <summary>
        /// Created once by the first Start and kept afterwards. Stop shuts it down without clearing
        /// the field, and a later Start initializes the same instance again.
        /// </summary>
        private IGxArchiver m_engine;
        private GxArchiverConfig m_engineConfig;
        /// <summary>
        /// Starts NotRunning and is moved only through Start, Stop and SetState; StartRecording
        /// requires Running.
        /// </summary>
        private ArchiverRunningState m_state = ArchiverRunningState.NotRunning;
        private ArchiveGenerationManager m_archiveGenerationManager;
        private bool m_databaseLost;
        private bool m_diskLost;

        /// <summary>
        /// Only the configuration is required. The engine is not created here but by Start.
        /// </summary>
        public OmnicastArchiver(OmnicastArchiverConfig config, SecurityTokenRequester tokenRequester)
        {
            if (config == null)
                throw new ArgumentNullException("config");
            OmnicastArchiverConfig = config;
            m_tokenRequester = tokenRequester;
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
        }

        /// <summary>
        /// Read from the current configuration, so it follows UpdateConfig and goes into every
        /// running-state event.
        /// </summary>
        public Guid AgentId { get { return OmnicastArchiverConfig.AgentId; } }

        public OmnicastArchiverConfig OmnicastArchiverConfig { get; set; }

        public bool IsRunning { get { lock (m_lock) return m_state == ArchiverRunningState.Running; } }

        public bool IsDisposed { get; private set; }

        /// <summary>The unit-control service that hands the streams the engine records.</summary>
        public UnitControlProxy ArchivableProxy { get; set; }
        public UnitControlProxy PlaybackToSinkProxy { get; set; }
        public UnitControlProxy UnitQueryableProxy { get; set; }

        /// <summary>Runs the archive generations the role asks for; set by the agent once its persistence is there.</summary>
        public ArchiveGenerationManager ArchiveGenerationManager
        {
            get { return m_archiveGenerationManager; }
            // Setting the manager applies the current disk groups and file length to it straight
            // away; setting null stores null and applies nothing.
            set
            {
                m_archiveGenerationManager = value;
                ConfigureArchiveGeneration();
            }
        }

        /// <summary>Runs the transfers the trickling actions ask for (restores, edge transfers); set by the agent once its transfers are there.</summary>
        public Lantedor.Archiver.ArchiveTransfer.ArchiveTransferManager ArchiveTransferManager { get; set; }

        /// <summary>Answers the archive queries from the archiver's database; set by the agent with the transfers.</summary>
        public IArchiverSqlManager SqlManager { get; set; }

        /// <summary>The cameras the archiver knows, and whether the engine records each.</summary>
        public IDictionary<Guid, bool> Cameras
        {
            get
            {
                // A new dictionary is built under the lock on each read; every camera shows false
                // while no engine has been created.
                lock (m_lock)
                    return m_cameras.ToDictionary(c => c, c => m_engine != null && m_engine.IsRecording(c));
            }
        }

        /// <summary>The engine's own status line.</summary>
        public string EngineStatus
        {
            get { lock (m_lock) return m_engine == null ? "NotCreated" : m_engine.GetStatus(); }
        }

        public event EventHandler<OmnicastEventArgs> OmnicastArchiverEventSent;
        public event EventHandler<RecordingStateChangedEventArgs> RecordingStateChanged;
        public event EventHandler<ArchiverRunningStateChangedArgs> ArchiverRunningStateChanged;
        public event EventHandler<TransferVideoErrorEventArgs> TransferVideoError;
        public event EventHandler<SecurityTokenRequestEventArgs> SecurityTokenRequested;
        public event EventHandler<EntityDiscoveredEventArgs> EntityDiscovered;
        public event EventHandler<EntityConfigurationChangedEventArgs> EntityConfigurationChanged;
        public event EventHandler<EntityRemovedByArchiverEventArgs> EntityRemoved;
        public event EventHandler<EventArgs<Tuple<int, string>>> ThreadPing;
        public event EventHandler<EventArgs<int>> UnregisterThread;
        public event EventHandler<OmnicastArchiverHealthEventArgs> HealthMessage;
        public event EventHandler<OmnicastArchiverClearHealthEventArgs> ClearHealthMessagesContaining;
        public event EventHandler<OmnicastArchiverSourceUnregisteredEventArgs> SourceUnregistered;
        public event EventHandler<System.EventArgs> RequestAutoDestroy;

        #region Start and stop

        public Task StartAsync()
        {
            // Runs Start on the thread pool. An engine failure does not fault the task, since
            // Start catches it and reports NotRunning.
            return Task.Run(() => Start());
        }

        /// <summary>Creates the engine, configures it with the settings XML and starts recording the cameras it is master of so far.</summary>
        public void Start()
        {
            Exception error = null;
            // Starting is announced before the engine is touched. StartRecording refuses every
            // camera until the state becomes Running.
            SetState(ArchiverRunningState.Starting, null);
            try
            {
                lock (m_lock)
                {
                    // A restart reuses the engine created by an earlier Start and only initializes
                    // it again.
                    if (m_engine == null)
                        m_engine = OmnicastArchiverBuilder.CreateArchiver();
                    // Rebuilt from the current configuration on every start, so changes that
                    // UpdateConfig stored while the engine was stopped take effect here.
                    m_engineConfig = new GxArchiverConfig(OmnicastArchiverConfig);
                    m_engine.Initialize(m_engineConfig);
                }
                // Reports the id of whichever thread runs Start, which is a thread-pool thread
                // when StartAsync is used.
                ThreadPing?.Invoke(this, new EventArgs<Tuple<int, string>>(Tuple.Create(Environment.CurrentManagedThreadId, "OmnicastArchiver")));
            }
            catch (Exception ex)
            {
                error = ex;
                m_logger.TraceError(ex, "The recording engine did not start.");
                // The failure is both logged and sent as an error health message; the state then
                // returns to NotRunning, carrying the exception.
                HealthMessage?.Invoke(this, new OmnicastArchiverHealthEventArgs("Archiver start", "Archiver", ex.Message, HealthMessageType.Error));
            }
            // Running must be set before the loop below, since StartRecording refuses to record
            // unless the state is Running.
            SetState(error == null ? ArchiverRunningState.Running : ArchiverRunningState.NotRunning, error);
            List<Guid> masters;
            lock (m_lock)
                masters = m_masters.Where(m_cameras.Contains).ToList();
            // On failure nothing is recorded, but m_masters is kept, so the next successful Start
            // records those cameras.
            if (error == null)
                foreach (var camera in masters)
                    StartRecording(camera, RecordingInitiator.None, TimeSpan.Zero);
        }

        public Task StopAsync()
        {
            // Runs Stop on the thread pool.
            return Task.Run(() => Stop());
        }

        /// <summary>Stops every recording and shuts the engine down.</summary>
        public void Stop()
        {
            // From here StartRecording refuses every camera, since the state is no longer Running.
            SetState(ArchiverRunningState.Stopping, null);
            List<IDisposable> streams;
            lock (m_lock)
            {
                // The handles are taken and the map is cleared under the lock, then the handles
                // are disposed outside it. No RecordingStateChanged is raised for the cameras
                // stopped this way.
                streams = m_streams.Values.ToList();
                m_streams.Clear();
                if (m_engine != null)
                    m_engine.Shutdown();
            }
            foreach (var stream in streams)
                stream.Dispose();
            // The id is that of the thread running Stop, which need not be the thread Start pinged
            // from.
            UnregisterThread?.Invoke(this, new EventArgs<int>(Environment.CurrentManagedThreadId));
            SetState(ArchiverRunningState.NotRunning, null);
        }

        private void SetState(ArchiverRunningState state, Exception error)
        {
            // The state is written under the lock and announced after leaving it, with the agent
            // id of the current configuration.
            lock (m_lock)
                m_state = state;
            ArchiverRunningStateChanged?.Invoke(this, new ArchiverRunningStateChangedArgs(AgentId, state, error));
        }

        public void UpdateConfig(OmnicastArchiverConfig config, ArchiverAgentConfigChanges changes)
        {
            if (config == null)
                throw new ArgumentNullException("config");
            // The new configuration is always stored, but the engine is reconfigured only when it
            // exists, is running and something changed. Otherwise the next Start picks the
            // configuration up, since it rebuilds GxArchiverConfig from OmnicastArchiverConfig.
            lock (m_lock)
            {
                OmnicastArchiverConfig = config;
                ConfigureArchiveGeneration();
                if (m_engine != null && m_state == ArchiverRunningState.Running && changes != ArchiverAgentConfigChanges.None)
                {
                    m_engineConfig = new GxArchiverConfig(config);
                    m_engine.UpdateConfiguration(m_engineConfig);
                }
            }
        }

        /// <summary>The test archives are written on the disks, in files of the length, that the configuration gives.</summary>
        private void ConfigureArchiveGeneration()
        {
            // Read once, so the check and the call use the same configuration.
            var config = OmnicastArchiverConfig;
            if (m_archiveGenerationManager != null && config != null)
                m_archiveGenerationManager.SetFileConfiguration(config.DiskGroups, config.DefaultDiskGroup, config.ArchiveFileLength, config.RoleName);
        }

        /// <summary>A new configuration of the role: the engine takes the settings that changed.</summary>
        public void UpdateConfig(OmnicastArchiverConfig config)
        {
            // The argument is evaluated before the overload stores the new configuration, so
            // GetChanges compares the old configuration with the new one. With no old
            // configuration, the change counts as Archiver.
            UpdateConfig(config, OmnicastArchiverConfig == null ? ArchiverAgentConfigChanges.Archiver : OmnicastArchiverConfig.GetChanges(config));
        }

        #endregion

        #region Recording

        /// <summary>
        /// Records the camera: the engine is told, and the camera's stream from the unit-control
        /// service is handed to it. A camera the archiver does not know is refused.
        /// </summary>
        public void StartRecording(Guid camera, RecordingInitiator initiator, TimeSpan length)
        {
            IGxArchiver engine;
            lock (m_lock)
            {
                // An unknown camera throws ArgumentException and an engine that is not running
                // throws InvalidOperationException. A camera already being recorded returns
                // without events and without a second stream. The engine is told inside the lock,
                // so two callers cannot both start the same camera.
                if (!m_cameras.Contains(camera))
                    throw new ArgumentException(string.Format("The camera {0} is not archived by this archiver.", camera), "camera");
                engine = m_engine;
                if (engine == null || m_state != ArchiverRunningState.Running)
                    throw new InvalidOperationException("The recording engine is not running.");
                if (engine.IsRecording(camera))
                    return;
                engine.StartRecording(camera);
            }
            var proxy = ArchivableProxy;
            // With no connected proxy, the engine records but gets no frames yet. OnConnect opens
            // the stream later, since it picks recorded cameras that have no handle.
            if (proxy != null && proxy.IsConnected)
            {
                // The callback holds the engine read under the lock, so frames go to that instance
                // for as long as the stream stays open.
                var stream = proxy.OpenStream(camera, (time, data) => engine.WriteFrame(camera, time, data));
                lock (m_lock)
                    m_streams[camera] = stream;
            }
            m_logger.TraceInformation("Recording of {0} started ({1}).", camera, initiator);
            // Raised even when no stream could be opened, since the engine itself is recording.
            RecordingStateChanged?.Invoke(this, new RecordingStateChangedEventArgs(camera, true));
            OmnicastArchiverEventSent?.Invoke(this, new OmnicastEventArgs(camera, "RecordingStarted"));
        }

        public void StopRecording(Guid camera, RecordingInitiator initiator, TimeSpan lengthBeforeStop)
        {
            IDisposable stream;
            lock (m_lock)
            {
                // A camera that is not being recorded, or no engine at all, returns silently
                // without events. This lets RemoveEntity and SetRecordingMastership call it for
                // any camera.
                if (m_engine == null || !m_engine.IsRecording(camera))
                    return;
                // The handle is taken out under the lock and disposed after leaving it; a camera
                // recorded without a stream has no handle to dispose.
                if (m_streams.TryGetValue(camera, out stream))
                    m_streams.Remove(camera);
                m_engine.StopRecording(camera);
            }
            if (stream != null)
                stream.Dispose();
            m_logger.TraceInformation("Recording of {0} stopped ({1}).", camera, initiator);
            RecordingStateChanged?.Invoke(this, new RecordingStateChangedEventArgs(camera, false));
            OmnicastArchiverEventSent?.Invoke(this, new OmnicastEventArgs(camera, "RecordingStopped"));
        }

        /// <summary>The cameras the role gives the archiver; those it knew and no longer gets are dropped.</summary>
        public void SetEntityConfig(Entities.Entity[] entities)
        {
            // Only camera entities count, and a null array counts as empty, which drops every
            // known camera. With known {A, B} and entities {B, C}, A goes through RemoveEntity, C
            // is added and announced, and B is left as it is.
            var cameras = (entities ?? new Entities.Entity[0]).Where(e => e.Type == Lantedor.Synergis.Common.Enumerations.EntityType.Camera).Select(e => e.Guid).ToList();
            List<Guid> added, removed;
            lock (m_lock)
            {
                // Both lists come from one snapshot; the changes are then applied camera by
                // camera, each under its own lock.
                added = cameras.Where(c => !m_cameras.Contains(c)).ToList();
                removed = m_cameras.Where(c => !cameras.Contains(c)).ToList();
            }
            foreach (var camera in removed)
                RemoveEntity(camera, false);
            foreach (var camera in added)
            {
                // An added camera is not recorded here even if it is in m_masters; that waits for
                // the next Start or a mastership request.
                lock (m_lock)
                    m_cameras.Add(camera);
                EntityConfigurationChanged?.Invoke(this, new EntityConfigurationChangedEventArgs(camera));
            }
        }

        /// <summary>A camera the unit-control service announced: the archiver knows it from then on.</summary>
        public void AddCamera(Guid camera)
        {
            bool added;
            lock (m_lock)
                added = m_cameras.Add(camera);
            if (added)
                EntityDiscovered?.Invoke(this, new EntityDiscoveredEventArgs(camera));
        }

        public void RemoveEntity(Guid entity, bool deleteVideoFiles)
        {
            // The recording is stopped first, while the camera may still be known; StopRecording
            // returns quietly if the camera was not being recorded.
            StopRecording(entity, RecordingInitiator.None, TimeSpan.Zero);
            bool removed;
            lock (m_lock)
            {
                removed = m_cameras.Remove(entity);
                // The mastership is dropped with the camera, so a camera known again later is not
                // recorded until it is made master again. EntityRemoved follows only if the camera
                // was known.
                m_masters.Remove(entity);
            }
            if (removed)
                EntityRemoved?.Invoke(this, new EntityRemovedByArchiverEventArgs(entity));
        }

        /// <summary>
        /// The cameras this archiver is master of record, and those it stands by for: a camera it
        /// becomes master of is recorded as at the start, one it stands by for is no longer recorded.
        /// </summary>
        public void SetRecordingMastership(MastershipChangeRequests mastership)
        {
            // A null request list does nothing.
            if (mastership == null)
                return;
            foreach (var request in mastership)
            {
                bool known;
                lock (m_lock)
                {
                    // Mastership is remembered even for an unknown camera or a stopped engine;
                    // Start records the camera later if it is known by then.
                    if (request.Master)
                        m_masters.Add(request.EntityId);
                    else
                        m_masters.Remove(request.EntityId);
                    // Taken in the same lock as the mastership change.
                    known = m_cameras.Contains(request.EntityId) && m_state == ArchiverRunningState.Running;
                }
                // A StandBy request always stops the recording, which does nothing when the camera
                // is not being recorded. A master request records only a known camera on a running
                // engine, and StartRecording does nothing more if it is already recording. The
                // event is raised for every request either way.
                if (!request.Master)
                    StopRecording(request.EntityId, RecordingInitiator.None, TimeSpan.Zero);
                else if (known)
                    StartRecording(request.EntityId, RecordingInitiator.None, TimeSpan.Zero);
                OmnicastArchiverEventSent?.Invoke(this, new OmnicastEventArgs(request.EntityId, request.Master ? "MasterOfRecord" : "StandBy"));
            }
        }

        public bool IsMasterOfRecord(Guid camera)
        {
            lock (m_lock)
                return m_masters.Contains(camera);
        }

        public void BoostQuality(Guid camera, BoostQuality quality)
        {
            // A null quality counts as disabled and gives BoostQualityOff.
            OmnicastArchiverEventSent?.Invoke(this, new OmnicastEventArgs(camera, quality != null && quality.Enabled ? "BoostQualityOn" : "BoostQualityOff"));
        }

        public void AddEditBookmark(Guid camera, DateTime? timestamp, string description, bool edit, bool forPlayback)
        {
            // The event tells only the camera and whether the bookmark was edited or added.
            OmnicastArchiverEventSent?.Invoke(this, new OmnicastEventArgs(camera, edit ? "BookmarkEdited" : "BookmarkAdded"));
        }

        public void DeleteBookmark(Guid camera, DateTime timestamp)
        {
            OmnicastArchiverEventSent?.Invoke(this, new OmnicastEventArgs(camera, "BookmarkDeleted"));
        }

        public void StartProtection(Guid camera, TimeSpan applyingProtectionFor, TimeSpan protectionLength)
        {
            OmnicastArchiverEventSent?.Invoke(this, new OmnicastEventArgs(camera, "ProtectionStarted"));
        }

        public void StopProtection(Guid camera, TimeSpan stopApplyingProtectionIn)
        {
            OmnicastArchiverEventSent?.Invoke(this, new OmnicastEventArgs(camera, "ProtectionStopped"));
        }

        public void ProtectFile(Guid camera, string filePath, DateTime fileStartTime, DateTime fileStopTime, TimeSpan protectionLength)
        {
            OmnicastArchiverEventSent?.Invoke(this, new OmnicastEventArgs(camera, "FileProtected"));
        }

        public void UnprotectFile(Guid camera, string filePath, DateTime fileStartTime, DateTime fileStopTime)
        {
            OmnicastArchiverEventSent?.Invoke(this, new OmnicastEventArgs(camera, "FileUnprotected"));
        }

        public void DeleteFile(Guid camera, string filePath)
        {
            // A missing file, or a null path, for which File.Exists returns false, still raises
            // FileDeleted. An I/O or access failure in File.Delete throws, and then no event is
            // raised.
            if (System.IO.File.Exists(filePath))
                System.IO.File.Delete(filePath);
            OmnicastArchiverEventSent?.Invoke(this, new OmnicastEventArgs(camera, "FileDeleted"));
        }

        public void UpdateStats(bool quick)
        {
        }

        /// <summary>Transfers are not done by the engine stand-in: the request is answered as failed.</summary>
        public void TransferVideo(Guid sourceEncoder, Guid destinationEncoder, string destinationEncoderName, Guid context)
        {
            // The request's context goes back in the error, so the requester can match the answer
            // to its request.
            TransferVideoError?.Invoke(this, new TransferVideoErrorEventArgs(default(TransferVideoErrorEventArgs.TransferVideoStatusCode), context));
        }

        /// <summary>
        /// Hands a restore to the transfers' BeginRestore (its camera as the collection restored to),
        /// and an edge transfer's start or stop to its group.
        /// </summary>
        public void StartTricklingAction(TricklingAction tricklingCommand)
        {
            var transfers = ArchiveTransferManager;
            var restore = tricklingCommand as VideoRestoreAction;
            var edge = tricklingCommand as EdgeTransferAction;
            // A restore is checked first, then an edge transfer: a started edge transfer is forced
            // to start and a stopped one is cancelled. Without transfers, or for any other action,
            // only the event below is raised. The restore list is copied into a new list for
            // BeginRestore.
            if (transfers != null && restore != null)
                transfers.BeginRestore(restore.FriendlyName, restore.TransferGroupId,
                    new List<Lantedor.Archiver.Entities.Entities.Application.VideoRestoreAction.Restore>(restore.Restores), restore.Protection, restore.EncoderId, Guid.Empty);
            else if (transfers != null && edge != null && edge.Start)
                transfers.ForceStartTransfer(edge.TransferGroupId);
            else if (transfers != null && edge != null)
                transfers.CancelTransfer(edge.TransferGroupId);
            // A null command matches neither cast above and raises nothing.
            if (tricklingCommand != null)
                OmnicastArchiverEventSent?.Invoke(this, new OmnicastEventArgs(tricklingCommand.EncoderId, tricklingCommand.Start ? "TricklingStarted" : "TricklingStopped"));
        }

        public DateTime GetAgentUtcTime()
        {
            return DateTime.UtcNow;
        }

        public void BlockCamera(Guid videoEncoderGuid, bool isBlocking, DateTime startTime, DateTime endTime, int blockLevel, int userLevel)
        {
            OmnicastArchiverEventSent?.Invoke(this, new OmnicastEventArgs(videoEncoderGuid, isBlocking ? "CameraBlocked" : "CameraUnblocked"));
        }

        public void AbortArchiveGeneration(bool revert)
        {
            // Without a manager there is nothing to abort, and the call does nothing.
            if (m_archiveGenerationManager != null)
                m_archiveGenerationManager.Abort(revert);
        }

        public ArchiveGenerationManager.ArchiveGenerationStatus GenerateArchive(List<ArchiveGenerationCamera> cameras, ArchiveGenerationConfiguration archiveGenerationConfiguration, int frameRate, int bitRate)
        {
            // Without the manager the call throws instead of returning a status.
            if (m_archiveGenerationManager == null)
                throw new InvalidOperationException("The archive generation is not available before the archiver's database is.");
            return m_archiveGenerationManager.BeginGeneration(cameras, archiveGenerationConfiguration, frameRate, bitRate);
        }

        public ArchiveGenerationProgress GetArchiveGenerationProgress()
        {
            // Without a manager the progress is 0 of 0.
            int current = 0, total = 0;
            if (m_archiveGenerationManager != null)
                m_archiveGenerationManager.GetArchiveGenerationProgress(out current, out total);
            return new ArchiveGenerationProgress(current, total);
        }

        public void RevokeCertificate(Dictionary<string, List<Guid>> certificates)
        {
        }

        public void SetSecurityToken(string token, DateTime tokenValidity, Guid context)
        {
        }

        #endregion

        #region Engine queries

        public event EventHandler<ArchiverQueryCompletedEventArgs> QueryCompleted;

        /// <summary>
        /// A query is handed to where it is answered: the state of the transfers to the transfers,
        /// the others (recorded sequences, events, files) to the archiver's database, whose answers
        /// the agent's query manager passes on.
        /// </summary>
        public void LaunchQuery(IArchiverQuery query)
        {
            if (query == null)
                throw new ArgumentNullException("query");
            // Transfer-state queries go to ArchiveTransferManager and every other query to
            // SqlManager; each must be set before a query of its kind arrives.
            if (query is IArchiverTransferStateQuery)
                ArchiveTransferManager.BeginStateQuery((IArchiverTransferStateQuery)query);
            else
                SqlManager.LaunchQuery(query);
        }

        public void CancelQuery(IArchiverQuery query)
        {
            // Same split as LaunchQuery; a null query is not a transfer-state query, so it goes to
            // SqlManager.
            if (query is IArchiverTransferStateQuery)
                ArchiveTransferManager.CancelQuery(query);
            else
                SqlManager.CancelQuery(query);
        }

        #endregion

        #region Sources, console and connection notices

        public void RemoveUnusedSources(IEnumerable<UniqueSource> sources)
        {
            // The input is copied first, and null counts as empty. SourceUnregistered is raised
            // only for sources that were registered, so a source given twice is announced once.
            foreach (var source in (sources ?? Enumerable.Empty<UniqueSource>()).ToList())
            {
                bool removed;
                lock (m_lock)
                    removed = m_sources.Remove(source);
                if (removed)
                    SourceUnregistered?.Invoke(this, new OmnicastArchiverSourceUnregisteredEventArgs(source));
            }
        }

        public void RegisterSource(Guid collection, Guid encoder, Guid mediaType, Guid origin, int originType, Guid usage)
        {
            lock (m_lock)
                m_sources.Add(new UniqueSource(collection, encoder, usage, origin, mediaType, originType));
        }

        public void DatabaseLost(bool isLost)
        {
            m_databaseLost = isLost;
            ReportLoss("Archiver database", isLost);
        }

        public void DiskLost(bool isLost)
        {
            m_diskLost = isLost;
            ReportLoss("Archiver disk", isLost);
        }

        private void ReportLoss(string context, bool isLost)
        {
            // A loss sends an error health message under the context. Recovery clears the messages
            // containing that same context string, so each clear matches its loss.
            if (isLost)
                HealthMessage?.Invoke(this, new OmnicastArchiverHealthEventArgs(context, context, context + " lost.", HealthMessageType.Error));
            else
                ClearHealthMessagesContaining?.Invoke(this, new OmnicastArchiverClearHealthEventArgs(context));
        }

        public void DirectoryConnectionRecovered()
        {
            // Clears by the text Directory, the same context DirectoryConnectionLost reports
            // under.
            ClearHealthMessagesContaining?.Invoke(this, new OmnicastArchiverClearHealthEventArgs("Directory"));
        }

        public void DirectoryConnectionLost()
        {
            HealthMessage?.Invoke(this, new OmnicastArchiverHealthEventArgs("Directory", "Directory", "Directory connection lost.", HealthMessageType.Warning));
        }

        public void EnableOmnicastArchiverConsole(bool enableConsole)
        {
            // Changes the stored configuration object itself, then lets UpdateConfig apply it; a
            // stopped engine gets the change at the next Start.
            OmnicastArchiverConfig.TelnetConfiguration.Enabled = enableConsole;
            UpdateConfig(OmnicastArchiverConfig, ArchiverAgentConfigChanges.Telnet);
        }

        /// <summary>A console command: the engine answers its status; other commands are not served by the engine stand-in.</summary>
        public void OmnicastArchiverConsoleCommand(string archiverCommand)
        {
            // The command is only logged, together with the engine's status line.
            m_logger.TraceInformation("Console command {0}: {1}", archiverCommand, EngineStatus);
        }

        public void OnUnitControlHostRecovered()
        {
            ClearHealthMessagesContaining?.Invoke(this, new OmnicastArchiverClearHealthEventArgs("Unit control"));
        }

        public void OnUnitControlHostLost()
        {
            List<IDisposable> streams;
            lock (m_lock)
            {
                // The streams are dropped but the engine keeps recording, with no
                // RecordingStateChanged raised. OnConnect later finds these cameras recording
                // without a handle and opens their streams again.
                streams = m_streams.Values.ToList();
                m_streams.Clear();
            }
            foreach (var stream in streams)
                stream.Dispose();
        }

        public void OnDiagNodeOutput(object sender, EventArgs<string> e)
        {
            m_logger.TraceDebug("Unit control diagnostic: {0}", e.Data);
        }

        public void OnUcDiagNodeFound(object sender, EventArgs<string> e)
        {
            m_logger.TraceDebug("Unit control diagnostic node: {0}", e.Data);
        }

        public void OnUnitTransferProgress(object sender, EventArgs<Tuple<Guid, int>> e)
        {
            m_logger.TraceDebug("Unit transfer {0}: {1}%", e.Data.Item1, e.Data.Item2);
        }

        public void OnUnitTransferCompleted(object sender, EventArgs<Tuple<Guid, int>> e)
        {
            m_logger.TraceInformation("Unit transfer {0} completed ({1}).", e.Data.Item1, e.Data.Item2);
        }

        public void OnUnitQueryCompleted(object sender, EventArgs<Guid> e)
        {
            m_logger.TraceDebug("Unit query {0} completed.", e.Data);
        }

        /// <summary>The unit-control service is there: the cameras being recorded get their streams again.</summary>
        public void OnConnect(object sender, System.EventArgs e)
        {
            var proxy = ArchivableProxy;
            List<Guid> recording;
            lock (m_lock)
                recording = m_engine == null ? new List<Guid>() : m_cameras.Where(c => m_engine.IsRecording(c) && !m_streams.ContainsKey(c)).ToList();
            if (proxy == null)
                return;
            foreach (var camera in recording)
            {
                var engine = m_engine;
                var stream = proxy.OpenStream(camera, (time, data) => engine.WriteFrame(camera, time, data));
                lock (m_lock)
                    m_streams[camera] = stream;
            }
        }

        public void OnDisconnect(object sender, System.EventArgs e)
        {
            // A disconnect is handled the same way as a lost unit-control host.
            OnUnitControlHostLost();
        }

        #endregion

        public void Dispose()
        {
            // A second Dispose does nothing. The engine is stopped only if it is not already
            // NotRunning, and the engine configuration and the logger are disposed after that.
            if (IsDisposed)
                return;
            IsDisposed = true;
            if (m_state != ArchiverRunningState.NotRunning)
                Stop();
            if (m_engineConfig != null)
                m_engineConfig.Dispose();
            m_logger.Dispose();
        }
    }
}
