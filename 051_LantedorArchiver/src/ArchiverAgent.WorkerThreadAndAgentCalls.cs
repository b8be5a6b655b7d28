// The members the other three pieces of ArchiverAgent call and no file of the first commit holds:
// its constructor, its worker thread's queue, its health messages, and the IArchiverAgent and
// IDatabaseManager members the role calls through ArchiverAgentBridge. Written from those callers.
using Lantedor.Archiver.Common.HeathMonitoring;
using Lantedor.Archiver.Database;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.Query;
using Lantedor.Archiver.Entities;
using Lantedor.Archiver.Managers;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.ServiceInterfaces;
using Lantedor.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using StreamUsage = Lantedor.Synergis.Common.Enumerations.StreamUsage;
using Timer = System.Timers.Timer;

namespace Lantedor.Archiver
{
    public partial class ArchiverAgent
    {
        /// <summary>Work pushed before the role hands the agent its configuration; run once it has.</summary>
        private readonly List<Action> m_pendingWork = new List<Action>();

        private readonly object m_workLock = new object();

        private List<Entity> m_specialEntities = new List<Entity>();

        /// <summary>
        /// Built by the service domain (CreateServiceIfNotExist). The agent's work runs on one
        /// worker thread; what is pushed before <see cref="Initialize"/> waits for it.
        /// </summary>
        public ArchiverAgent()
        {
            m_healthMessages = new Dictionary<string, HealthMessage>();
            AllStreamUsages = new List<StreamUsage>();
            m_reannounceThreshold = TimeSpan.FromSeconds(30);
            // The agent's services queue their work on the agent's worker thread.
            m_ptzManager = new PtzManager { WorkerThread = this };
            m_queryManager = new QueryManager { WorkerThread = this };
            m_testHookManager = new TestHookManager { WorkerThread = this };
            m_videoFileImporterManager = new VideoFileImporterManager { WorkerThread = this };
            m_archiverManager = new ArchiverManager();
            m_timerUnitControlProxyConnect = new Timer(5000) { AutoReset = false };
            m_timerDatabaseOwnershipVerification = new Timer(60000);
            m_timerDelayedDump = new Timer(60000) { AutoReset = false };
        }

        #region IArchiverAgentWorkerThread

        /// <summary>Runs the work on the agent's worker thread, after what was pushed before it.</summary>
        public void Push(Action functor)
        {
            lock (m_workLock)
            {
                if (WorkerThread == null)
                {
                    m_pendingWork.Add(functor);
                    return;
                }
            }
            WorkerThread.Push(functor);
        }

        /// <summary>Runs the work on the worker thread and waits for it; runs it in place when called from that thread.</summary>
        public void PushAndBlock(Action functor)
        {
            var worker = WorkerThread;
            if (worker == null || worker.IsSameThread)
            {
                functor();
                return;
            }
            worker.EndWorkItem(worker.BeginWorkItem(functor));
        }

        /// <summary>Runs the agent's last work on its worker thread and waits for it.</summary>
        private void End(Action functor)
        {
            PushAndBlock(functor);
        }

        /// <summary>
        /// Sends a health message to the role once: a message whose context already stands with
        /// the same type and text is not sent again, and a success replaces what stood.
        /// </summary>
        public void SendHealthMonitorMessage(HealthMessage message)
        {
            if (message == null)
                return;
            lock (m_healthMessages)
            {
                HealthMessage previous;
                if (m_healthMessages.TryGetValue(message.Context, out previous) &&
                    previous.Type == message.Type && previous.Message == message.Message)
                    return;
                if (previous == null && message.Type == HealthMessageType.Success)
                    return;
                if (message.Type == HealthMessageType.Success)
                    m_healthMessages.Remove(message.Context);
                else
                    m_healthMessages[message.Context] = message;
            }
            ServiceLogger.TraceInformation("Health: {0}", message);
            var handler = HealthMonitoring;
            if (handler != null)
                handler(this, new HealthMonitoringArgs(message));
        }

        /// <summary>Clears, with a success each, the messages standing under a context that contains the text.</summary>
        public void RemoveHealthMonitorMessageContaining(string text)
        {
            List<HealthMessage> cleared;
            lock (m_healthMessages)
            {
                cleared = m_healthMessages.Values.Where(x => x.Context.Contains(text)).ToList();
            }
            foreach (var message in cleared)
                SendHealthMonitorMessage(HealthMessage.Success(message.Context, string.Empty, message.SourceId));
        }

        #endregion

        /// <summary>The agent id of a service domain named "ArchiverAgent_{guid}"; Guid.Empty for another name.</summary>
        internal static Guid GetAgentIdFromUri(string serviceDomainId)
        {
            var match = Regex.Match(serviceDomainId ?? string.Empty, AgentDomainPattern);
            Guid id;
            return match.Success && Guid.TryParse(match.Groups["agent"].Value, out id) ? id : Guid.Empty;
        }

        #region IArchiverAgent

        /// <summary>
        /// Takes the role's configuration and entities, then starts the worker thread, which runs
        /// the start OnInitialize pushed and anything pushed since.
        /// </summary>
        public void Initialize(OmnicastArchiverConfig config, List<Entity> specialEntities)
        {
            if (config == null)
                throw new ArgumentNullException("config");
            List<Action> pending;
            lock (m_workLock)
            {
                if (WorkerThread != null)
                {
                    Push(() => UpdateConfig(config));
                    return;
                }
                m_archiverConfig = config;
                m_specialEntities = specialEntities ?? new List<Entity>();
                if (AgentId == Guid.Empty)
                    AgentId = config.AgentId;
                m_archiverGuid = config.AgentId;
                CreateComponents(config);
                WorkerThread = new WorkerThread("ArchiverAgent " + config.AgentId);
                WorkerThread.UnhandledException += WorkerThreadUnhandledException;
                pending = new List<Action>(m_pendingWork);
                m_pendingWork.Clear();
            }
            ServiceLogger.TraceInformation("Archiver agent {0} initialized with {1} entities.", config.AgentId, m_specialEntities.Count);
            foreach (var work in pending)
                WorkerThread.Push(work);
        }

        /// <summary>Links the agent to its role's service.</summary>
        public void AssociateWithRole(string roleServiceUri, Guid roleGuid)
        {
            Push(() =>
            {
                if (m_roleService != null)
                    ServiceProxy.UnsubscribeServiceLost<ILantedorService>(m_roleService, OnRoleLost);
                m_roleServiceUri = roleServiceUri;
                m_roleService = ServicePortal.CreateServiceProxy<ILantedorService>(roleServiceUri);
                ServiceProxy.SubscribeServiceLost(m_roleService, OnRoleLost);
                if (m_sqlManager != null)
                    m_sqlManager.AssociateWithRole(roleGuid);
            });
        }

        /// <summary>The role has subscribed to the agent's events: what was held for it is sent.</summary>
        public void OnRoleSubscribed()
        {
            Push(() =>
            {
                List<HealthMessage> standing;
                lock (m_healthMessages)
                {
                    standing = m_healthMessages.Values.ToList();
                }
                var handler = HealthMonitoring;
                if (handler != null)
                    foreach (var message in standing)
                        handler(this, new HealthMonitoringArgs(message));
                var transferHandler = TransferStatusHealthEvent;
                List<TransferStatusHealthEventArgs> held;
                lock (m_transferStatusHealthEvents)
                {
                    held = m_transferStatusHealthEvents.ToList();
                    m_transferStatusHealthEvents.Clear();
                }
                if (transferHandler != null)
                    foreach (var e in held)
                        transferHandler(this, e);
            });
        }

        /// <summary>Takes a new configuration of the role and hands it to the engine and the transfers.</summary>
        public void UpdateConfig(OmnicastArchiverConfig config)
        {
            if (config == null)
                throw new ArgumentNullException("config");
            Push(() =>
            {
                m_archiverConfig = config;
                if (m_omnicastArchiver != null)
                    m_omnicastArchiver.UpdateConfig(config);
                if (m_archiveTransferManager != null)
                    m_archiveTransferManager.UpdateDiskGroup(config);
                ArchiverAgentPluginLoader.UpdatePluginsConfig(config);
            });
        }

        /// <summary>Announces the streams of the entities again, at most once per threshold each.</summary>
        public void ReAnnounceStreams(IEnumerable<Guid> entities)
        {
            var list = (entities ?? Enumerable.Empty<Guid>()).ToList();
            Push(() =>
            {
                var now = DateTime.UtcNow;
                foreach (var entity in list)
                {
                    DateTime last;
                    if (m_reannounce.TryGetValue(entity, out last) && now - last < m_reannounceThreshold)
                        continue;
                    m_reannounce[entity] = now;
                    if (m_streamProvider != null)
                        m_streamProvider.ReAnnounceStream(entity);
                }
            });
        }

        /// <summary>Asks the database which of the collections hold no archive any more, and tells the role of those.</summary>
        public void VerifyIfCollectionsEmpty(List<Guid> collectionsToCheck)
        {
            var collections = collectionsToCheck ?? new List<Guid>();
            Push(() =>
            {
                if (m_sqlManager == null || collections.Count == 0)
                    return;
                try
                {
                    var found = ArchiverDatabase.EndGetDataThrowingIfNotConnected<CollectionIdWithEmptinessState>(
                        m_sqlManager.ArchiverDatabase.BeginGetData<CollectionIdWithEmptinessState>(
                            new CollectionSearchCriteria(collections), new List<UniqueSource>(), null, null));
                    var empty = found.Where(x => x.IsEmpty).Select(x => x.CollectionId).ToList();
                    var handler = DeadGhostsFound;
                    if (empty.Count > 0 && handler != null)
                        handler(this, new DeadGhostsFoundEventArgs(AgentId, empty));
                }
                catch (Exception ex)
                {
                    ServiceLogger.TraceWarning(ex, "Could not verify whether {0} collections are empty.", collections.Count);
                }
            });
        }

        #endregion

        /// <summary>Points the agent's database at a new configuration.</summary>
        public void SetConfiguration(IDatabaseConfiguration databaseConfiguration)
        {
            Push(() =>
            {
                if (m_archiverConfig != null)
                    m_archiverConfig.DatabaseConfiguration = databaseConfiguration;
                if (m_sqlManager != null)
                    m_sqlManager.Start(databaseConfiguration);
            });
        }

        /// <summary>The role's service is gone: the agent keeps archiving and waits for the role to associate again.</summary>
        private void OnRoleLost(object sender, ServiceLostEventArgs e)
        {
            Push(() =>
            {
                ServiceLogger.TraceWarning("The role service {0} is lost.", m_roleServiceUri);
                m_roleService = null;
            });
        }

        private void WorkerThreadUnhandledException(object sender, ExceptionEventArgs e)
        {
            ServiceLogger.TraceError(e.Exception, "Unhandled exception on the archiver agent's worker thread.");
        }
    }
}
