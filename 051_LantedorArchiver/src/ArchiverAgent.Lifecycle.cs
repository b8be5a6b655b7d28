/*
 * Starts up and shuts down the archiver agent. OnInitialize queues one delegate that settles the
 * agent id against the service domain, builds the archiver and the unit control proxy, wires the
 * stream provider and managers to them, registers the domain services and finally starts the
 * archiver. OnDispose undoes this: it raises IsDisposing under a lock, disposes plugins, then
 * detaches handlers and releases each component inside a delegate passed to End, and always
 * destroys the process instance at the end. The fields m_omnicastArchiver and m_unitControlProxy
 * are assigned during initialization and read by the host-lost and host-recovered handlers, which
 * turn connection changes into health messages. Registration with the diagnostic domain is retried
 * on a thread-pool thread.
 */
using Lantedor.Archiver.Common;
using Lantedor.Archiver.Common.HeathMonitoring;
using Lantedor.Archiver.Common.Interfaces;
using Lantedor.Concurrency;
using Lantedor.HealthMonitoring;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.RoleManagement.Utilities.Services;
using Lantedor.Sentinel.Resources;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.Publishing;
using Lantedor.ServiceModel.Publishing.Core;
using Lantedor.ServiceModel.ServiceInterfaces;
using Lantedor.VideoSurveillance.UnitControl.UnitControlAgentProxy;
using Lantedor.StreamManagement.Provider.BlockCamera;
using System;
using System.Threading;

namespace Lantedor.Archiver
{
    /// <summary>
    ///     OmniCast archiver agent.
    /// </summary>
    public partial class ArchiverAgent
        : LantedorService
        , IDiagnosticToolService
        , IDisposable
        , IArchiverAgent
        , IDatabaseManager
        , IArchiverAgentDebug
        , IArchiverAgentService
        , IArchiverAgentWorkerThread
    {
        /// <summary>
        /// Method called after the close of the archiver agent service.
        /// </summary>
        protected override void OnDispose()
        {
            // The flag is raised under m_disposeLock before any component is touched, so it is
            // already set while every teardown step below runs.
            lock (m_disposeLock)
            {
                IsDisposing = true;
            }

            // Any exception from the teardown is only logged as a warning. Worker thread disposal
            // and base.OnDispose sit in the same try after End, so a throw inside End skips them.
            // The finally block still destroys the process instance in every case.
            try
            {
                ServiceLogger.TraceInformation("Archiver agent disposing.");

                // Plugins, which OnInitialize loads with m_archiverConfig, are released before the
                // components they were loaded alongside are torn down.
                ArchiverAgentPluginLoader.DisposePlugins();

                // Component teardown is handed to End as one delegate. Each component's event
                // handlers are detached before that component is disposed, so this agent stops
                // receiving its events before the component is released.
                End(delegate
                {
                    ServiceDomain.TrustManager.CurrentServerCertificateChanged -= OnServerCertificateChanged;
                    m_timerDelayedDump.Elapsed -= OnTimerDelayedDump;
                    m_processInstanceCleaner.Dispose();

                    // The role service is unsubscribed from service-lost notifications only when
                    // it was set, and the field is cleared afterwards.
                    if (m_roleService != null)
                    {
                        ServiceProxy.UnsubscribeServiceLost<ILantedorService>(m_roleService, OnRoleLost);
                        m_roleService = null;
                    }

                    // The stream provider initialization timer is disposed and cleared only if it
                    // exists.
                    if (m_timerStreamProviderInitialization != null)
                    {
                        m_timerStreamProviderInitialization.Dispose();
                        m_timerStreamProviderInitialization = null;
                    }

                    // The transfer manager is asked to stop first, through Callflow.Execute on its
                    // StopAsync task, then its six handlers are detached and it is disposed.
                    if (m_archiveTransferManager != null)
                    {
                        Callflow.Execute(m_archiveTransferManager.StopAsync());

                        m_archiveTransferManager.UniqueSourcesImported -= OnSourcesImportedByTricklingOrRestore;
                        m_archiveTransferManager.HealthMessage -= OnOmnicastArchiverHealthMessage;
                        m_archiveTransferManager.TransferStatusHealthEvent -= OnOmnicastTransferStatusHealthEvent;
                        m_archiveTransferManager.ClearHealthMessagesContaining -= OnOmnicastArchiverClearHealthContaining;
                        m_archiveTransferManager.BackupPresenceNotification -= OnBackupPresenceNotification;
                        m_archiveTransferManager.CameraBlocked -= OnCameraBlocked;

                        m_archiveTransferManager.Dispose();
                    }

                    // Only the proxy references and handlers are removed from the archiver here.
                    // It stays in m_omnicastArchiver so the unit control block below can still
                    // detach the handlers that point at its methods. It is stopped and cleared
                    // only at the end of this delegate.
                    if (m_omnicastArchiver != null)
                    {
                        m_omnicastArchiver.ArchivableProxy = null;
                        m_omnicastArchiver.PlaybackToSinkProxy = null;
                        m_omnicastArchiver.UnitQueryableProxy = null;

                        m_omnicastArchiver.ArchiverRunningStateChanged -= OnArchiverRunningStateChanged;
                        m_omnicastArchiver.ThreadPing -= OnOmnicastArchiverThreadPing;
                        m_omnicastArchiver.UnregisterThread -= OnOmnicastArchiverUnregisterThread;
                        m_omnicastArchiver.HealthMessage -= OnOmnicastArchiverHealthMessage;
                        m_omnicastArchiver.ClearHealthMessagesContaining -= OnOmnicastArchiverClearHealthContaining;
                        m_omnicastArchiver.RequestAutoDestroy -= OnOmnicastArchiverRequestAutoDestroy;
                        m_omnicastArchiver.SourceUnregistered -= OnSourceUnregistered;
                        m_omnicastArchiver.EntityDiscovered -= OnEntityDiscovered;
                    }

                    // The responsiveness watcher is created in OnInitialize and is disposed and
                    // cleared here.
                    if (m_responsivenessWatcher != null)
                    {
                        m_responsivenessWatcher.Dispose();
                        m_responsivenessWatcher = null;
                    }

                    // One health monitoring session for AgentId is used to unregister both status
                    // providers, each one before it is disposed, so the session is not left
                    // holding a released provider.
                    var healthMonitorSession = HealthMonitoringSession.Open(AgentId);

                    if (m_archiveUsageStatusProvider != null)
                    {
                        healthMonitorSession.Unregister(m_archiveUsageStatusProvider);
                        m_archiveUsageStatusProvider.Dispose();
                        m_archiveUsageStatusProvider = null;
                    }

                    if (m_archiverStatusProvider != null)
                    {
                        healthMonitorSession.Unregister(m_archiverStatusProvider);
                        m_archiverStatusProvider.Dispose();
                        m_archiverStatusProvider = null;
                    }

                    if (m_healthMonitorObserver != null)
                    {
                        m_healthMonitorObserver.Dispose();
                        m_healthMonitorObserver = null;
                    }

                    // This detaches every handler that OnInitialize attached to the unit control
                    // proxy, then disposes the proxy and clears the field.
                    if (m_unitControlProxy != null)
                    {
                        m_unitControlProxy.AssociateWithArchiverAgentCompleted -= OnAssociateWithArchiverAgentCompleted;
                        m_unitControlProxy.EntityDiscovered -= OnEntityDiscovered;
                        m_unitControlProxy.EntityLost -= OnEntityLost;
                        m_unitControlProxy.EntityRemoved -= OnEntityRemoved;
                        m_unitControlProxy.EntityUpdated -= OnUcEntityUpdated;
                        m_unitControlProxy.MastershipChanged -= OnControlMastershipnessChange;
                        m_unitControlProxy.UnitControlHostLost -= OnUnitControlHostLost;

                        m_unitControlProxy.EncryptionKeyRoc -= OnEncryptionKeyRocUpdated;
                        m_unitControlProxy.PtzCoordinates -= OnPtzCoordinates;
                        m_unitControlProxy.EncryptionKeyFrameRequested -= OnEncryptionKeyFrameRequested;

                        // These seven handlers were attached as method groups of the
                        // m_omnicastArchiver instance, so they can only be removed while that
                        // field still holds it. This is why the archiver reference is cleared
                        // last.
                        if (m_omnicastArchiver != null)
                        {
                            m_unitControlProxy.DiagNodeOutput -= m_omnicastArchiver.OnDiagNodeOutput;
                            m_unitControlProxy.UcDiagNodeFound -= m_omnicastArchiver.OnUcDiagNodeFound;
                            m_unitControlProxy.UnitTransferProgress -= m_omnicastArchiver.OnUnitTransferProgress;
                            m_unitControlProxy.UnitTransferCompleted -= m_omnicastArchiver.OnUnitTransferCompleted;
                            m_unitControlProxy.QueryCompleted -= m_omnicastArchiver.OnUnitQueryCompleted;
                            m_unitControlProxy.OnConnect -= m_omnicastArchiver.OnConnect;
                            m_unitControlProxy.OnDisconnect -= m_omnicastArchiver.OnDisconnect;
                        }

                        m_unitControlProxy.Dispose();
                        m_unitControlProxy = null;
                    }

                    // UnitControl Proxy connect timer
                    m_timerUnitControlProxyConnect.Elapsed -= OnTimerUnitControlProxyConnect;
                    // The connect timer started in OnInitialize has its Elapsed handler removed
                    // before it is disposed.
                    m_timerUnitControlProxyConnect.Dispose();

                    // StreamProvider
                    m_streamProvider.OnControlPtz -= OnControlPtz;
                    // These are the twelve stream provider handlers attached in OnInitialize; all
                    // are detached before the provider is disposed.
                    m_streamProvider.OnGrantEncryptedStream -= OnGrantEncryptedStream;
                    m_streamProvider.OnKeyFrameRequested -= OnKeyFrameRequested;
                    m_streamProvider.OnMulticastAssigned -= OnMulticastAssigned;
                    m_streamProvider.OnSetCameraName -= OnSetCameraName;
                    m_streamProvider.OnStartStream -= OnStartStream;
                    m_streamProvider.OnStopStream -= OnStopStream;
                    m_streamProvider.StreamStatus -= OnStreamStatus;
                    m_streamProvider.MediaRouterConnectionLost -= OnMediaRouterConnectionLost;
                    m_streamProvider.MediaRouterConnectionRecovered -= OnMediaRouterConnectionRecovered;

                    m_streamProvider.StreamRequestFailed -= OnStreamRequestFailed;
                    m_streamProvider.EncryptionList -= OnEncryptionList;

                    m_streamProvider.Dispose();

                    // The null-conditional call skips disposal when no token validator exists.
                    m_tokenValidator?.Dispose();

                    //Deregister the overlay stream provider
                    m_overlayStreamProvider.RocUpdated -= OnEncryptionKeyRocUpdated;
                    // The overlay provider's RocUpdated handler shares OnEncryptionKeyRocUpdated
                    // with the unit control proxy's EncryptionKeyRoc event.
                    m_overlayStreamProvider.Dispose();

                    //Deregister the encryption stream provider
                    m_encryptionStreamProvider.EncryptionMasterKeyUpdated -= OnEncryptionMasterKeyUpdated;
                    m_encryptionStreamProvider.EncryptionCollectionUpdated -= OnEncryptionCollectionUpdated;
                    m_encryptionStreamProvider.Dispose();

                    // BlockCameraManager
                    m_blockCameraManager.BlockCameraUpdated -= OnBlockCameraUpdated;
                    // The block camera manager is created in OnInitialize; both of its handlers
                    // are removed before it is disposed.
                    m_blockCameraManager.BlockingStateChanged -= OnBlockingStateChanged;
                    m_blockCameraManager.Dispose();

                    // ARC Standalone SQL manager
                    m_sqlManager.DatabaseNotificationReceived -= OnArchiverDatabaseLayerNotificationRaised;
                    // The SQL manager is stopped only after its six notification handlers are
                    // removed, and disposed after stopping. This pairs with the Start call made
                    // with the database configuration during initialization.
                    m_sqlManager.DatabaseUsage -= OnArchiverDatabaseLayerDatabaseUsageRaised;
                    m_sqlManager.AvailableDiskSpace -= OnArchiverDatabaseLayerAvailableDiskSpaceRaised;
                    m_sqlManager.DatabaseStateChanged -= OnDatabaseStateChanged;
                    m_sqlManager.DroppingCurrentDatabase -= OnDroppingCurrentDatabase;
                    m_sqlManager.UniqueSourcesUnused -= OnUnusedUniqueSourcesFoundInDb;
                    m_sqlManager.Stop();
                    m_sqlManager.Dispose();

                    // Abort archive generation before closing down the Archiver
                    m_archiveGenerationManager.Abort(false);

                    // Archiver persistence is disposed after archive generation is aborted.
                    m_archiverPersistence.Dispose();

                    // Unregister services handled by this archiver agent
                    ServiceDomain.DestroyService("PTZ");
                    // These service names match the RegisterService calls in OnInitialize,
                    // including TestHookServiceId. A name changed on only one side would leave
                    // that service registered.
                    ServiceDomain.DestroyService("Queryable");
                    ServiceDomain.DestroyService("VideoFileImporter");
                    ServiceDomain.DestroyService("Archiver");
                    ServiceDomain.DestroyService(TestHookServiceId);


                    // Archiving Authorization Agent
                    ArchivingAuthorizationProxy.ArchivingChanged -= OnArchivingChanged;
                    // The authorization proxy's two handlers are removed before it is disposed.
                    // Its AgentId and Initialize call are set up during initialization.
                    ArchivingAuthorizationProxy.ArchivingAuthorizationProxyConnected -= OnArchivingAuthorizationProxyConnected;
                    ArchivingAuthorizationProxy.Dispose();

                    // Token Requester
                    TokenRequester.Dispose();

                    // Stop the omnicastArchiver.
                    // Dispose is called only if the omnicastArchiver stopped in the allocated time.
                    if (!ArchiverAgentConfiguration.Default.BrutalKillProcess)
                    {
                        if (m_omnicastArchiver != null)
                        {
                            // When BrutalKillProcess is off, the archiver is given
                            // Settings.ArchiverDisposeTimeout to stop. A false result from Wait
                            // means the timeout passed, and only a warning is logged. The
                            // reference is dropped in either case.
                            if (m_omnicastArchiver.StopAsync().Wait(Settings.ArchiverDisposeTimeout))
                            {
                                m_omnicastArchiver.Dispose();
                            }
                            else
                            {
                                ServiceLogger.TraceWarning("The OmnicastArchiver didn't stop properly in the allowed time ({0}ms).", Settings.ArchiverDisposeTimeout);
                            }

                            m_omnicastArchiver = null;
                        }
                    }
                    else
                    {
                        // When BrutalKillProcess is on, the archiver is neither stopped nor
                        // disposed. The process is destroyed with brutalKill set, and the finally
                        // block later calls DestroyProcess again without it.
                        DestroyProcess(brutalKill: true);
                        ServiceLogger.TraceWarning("Archiver agent will be killed as requested by the configuration.");
                    }
                });

                // After End returns, the worker thread's exception handler is removed, and the
                // thread is disposed and cleared before the base class disposes.
                WorkerThread.UnhandledException -= WorkerThreadUnhandledException;
                WorkerThread.Dispose();
                WorkerThread = null;

                ServiceLogger.TraceInformation("Archiver agent disposed.");
                base.OnDispose();
            }
            catch (Exception ex)
            {
                ServiceLogger.TraceWarning(ex, "The OmnicastArchiver didn't stop properly.");
            }
            finally
            {
                //Stop and Destroy the current process instance when disposing the ArchiverAgent
                DestroyProcess(brutalKill: false);
            }
        }

        /// <summary>
        /// Reports a restored UnitControl connection. A localized string is formatted with the
        /// configured host name, logged, and sent as a success health message under the "Unit
        /// control" title, then the archiver is notified.
        /// </summary>
        private void OnUnitControlHostRecovered()
        {
            var msg = string.Format(TLanguage.GetString(268435793), m_archiverConfig.HostName);

            ServiceLogger.TraceInformation("Archiver connected to UnitControl service on server {0}", m_archiverConfig.HostName);

            SendHealthMonitorMessage(HealthMessage.Success("Unit control", msg, AgentId));

            // m_omnicastArchiver is assigned only inside the initialization delegate and cleared
            // during disposal, so the forward is skipped outside that window.
            if (m_omnicastArchiver != null)
            {
                m_omnicastArchiver.OnUnitControlHostRecovered();
            }
        }

        /// <summary>
        /// Raised by the proxy's UnitControlHostLost event. It mirrors OnUnitControlHostRecovered
        /// with a warning under the same "Unit control" title and the configured host name.
        /// </summary>
        private void OnUnitControlHostLost(object sender, System.EventArgs e)
        {
            var msg = string.Format(TLanguage.GetString(268435794), m_archiverConfig.HostName);

            ServiceLogger.TraceWarning("Archiver lost connection to UnitControl service on server {0}", m_archiverConfig.HostName);

            SendHealthMonitorMessage(HealthMessage.Warning("Unit control", msg, AgentId));

            if (m_omnicastArchiver != null)
            {
                m_omnicastArchiver.OnUnitControlHostLost();
            }
        }

        protected override void OnInitialize()
        {
            // Base initialization runs before the global domain is set or any setup is queued.
            base.OnInitialize();

            // The global service host domain is set only when none is set yet, so an already
            // assigned domain is kept.
            if (!GlobalServiceHost.IsServiceDomainSet)
            {
                GlobalServiceHost.SetServiceDomain(ServiceDomain);
            }

            // All remaining setup is queued as one delegate through Push. AgentId is settled first
            // because plugins, the stream provider, the authorization proxy, the archiver, the
            // unit control proxy and the managers all receive it.
            Push(delegate
            {
                // Assert reports a missing domain id but does not stop execution. The null check
                // below keeps the id reconciliation from running without a domain.
                ServiceLogger.Assert(ServiceDomain != null && !string.IsNullOrWhiteSpace(ServiceDomain.ServiceDomainId), "ServiceDomainId not set.");

                if (ServiceDomain != null)
                {
                    Guid domainAgentId = GetAgentIdFromUri(ServiceDomain.ServiceDomainId);
                    // When the id derived from the domain differs, the domain wins. For example,
                    // on a first start AgentId is Guid.Empty and the domain yields G. No error is
                    // logged, both ids become G, and the configuration is persisted. A differing
                    // non-empty AgentId is also logged as an error before being overwritten.
                    if (AgentId != domainAgentId)
                    {
                        if (AgentId != Guid.Empty)
                        {
                            ServiceLogger.TraceError("AgentId != GetAgentIdFromCurrentDomain() !!");
                        }

                        AgentId = domainAgentId;               // In case the ServiceDomainID changed since the first call so this has to be taken into account to avoid issues when the same archiver agent is applied to a new GCS instance
                        m_archiverConfig.AgentId = domainAgentId; // Keep the configuration in sync with the new agent id
                        UpdatePersistedConfig();
                    }
                }

                // Load Archiver Plugins
                ArchiverAgentPluginLoader.LoadPlugins(m_archiverConfig);

                //Set the StreamProvider's archiver agent guid
                m_streamProvider.ArchiverAgentGuid = AgentId;

                // Set Archiving Authorization Agent proxy AgentId
                ArchivingAuthorizationProxy.AgentId = AgentId;

                // Instanciate new ARC
                var omnicastArchiver = new OmnicastArchiver(m_archiverConfig, TokenRequester);
                // The field is set at once because every later step, from handler wiring to the
                // managers and services, reads m_omnicastArchiver.
                m_omnicastArchiver = omnicastArchiver;

                // Start the ARC standalone component and handle events
                m_sqlManager.Start(m_archiverConfig.DatabaseConfiguration);

                // NetEntities Proxy API
                m_unitControlProxy = new UnitControlProxy(AgentId, ServicePortal);

                // This is the same handler set OnDispose removes. The seven from DiagNodeOutput
                // through OnDisconnect go straight to archiver methods; the rest go to this agent.
                m_unitControlProxy.AssociateWithArchiverAgentCompleted += OnAssociateWithArchiverAgentCompleted;
                m_unitControlProxy.EntityDiscovered += OnEntityDiscovered;
                m_unitControlProxy.EntityLost += OnEntityLost;
                m_unitControlProxy.EntityRemoved += OnEntityRemoved;
                m_unitControlProxy.EntityUpdated += OnUcEntityUpdated;
                m_unitControlProxy.MastershipChanged += OnControlMastershipnessChange;
                m_unitControlProxy.UnitControlHostLost += OnUnitControlHostLost;
                m_unitControlProxy.DiagNodeOutput += m_omnicastArchiver.OnDiagNodeOutput;
                m_unitControlProxy.UcDiagNodeFound += m_omnicastArchiver.OnUcDiagNodeFound;
                m_unitControlProxy.UnitTransferProgress += m_omnicastArchiver.OnUnitTransferProgress;
                m_unitControlProxy.UnitTransferCompleted += m_omnicastArchiver.OnUnitTransferCompleted;
                m_unitControlProxy.QueryCompleted += m_omnicastArchiver.OnUnitQueryCompleted;
                m_unitControlProxy.OnConnect += m_omnicastArchiver.OnConnect;
                m_unitControlProxy.OnDisconnect += m_omnicastArchiver.OnDisconnect;
                m_unitControlProxy.EncryptionKeyRoc += OnEncryptionKeyRocUpdated;
                m_unitControlProxy.EncryptionKeyFrameRequested += OnEncryptionKeyFrameRequested;
                m_unitControlProxy.PtzCoordinates += OnPtzCoordinates;

                // Inject NetEntities Proxy API in ARC
                m_omnicastArchiver.ArchivableProxy = m_unitControlProxy;
                // One proxy instance serves all three archiver roles. OnDispose sets these three
                // properties back to null before detaching the archiver's handlers.
                m_omnicastArchiver.PlaybackToSinkProxy = m_unitControlProxy;
                m_omnicastArchiver.UnitQueryableProxy = m_unitControlProxy;

                // Legacy archiver setup
                m_timerUnitControlProxyConnect.Start();

                // The archiver's handlers are attached well before m_omnicastArchiver.Start near
                // the end of this delegate.
                m_omnicastArchiver.ArchiverRunningStateChanged += OnArchiverRunningStateChanged;
                m_omnicastArchiver.ThreadPing += OnOmnicastArchiverThreadPing;
                m_omnicastArchiver.UnregisterThread += OnOmnicastArchiverUnregisterThread;
                m_omnicastArchiver.HealthMessage += OnOmnicastArchiverHealthMessage;
                m_omnicastArchiver.ClearHealthMessagesContaining += OnOmnicastArchiverClearHealthContaining;
                m_omnicastArchiver.RequestAutoDestroy += OnOmnicastArchiverRequestAutoDestroy;
                m_omnicastArchiver.SourceUnregistered += OnSourceUnregistered;
                m_omnicastArchiver.EntityDiscovered += OnEntityDiscovered;

                // Connect the omnicastArchiver to the ArchiverManager
                m_archiverManager.SetOmnicastArchiver(AgentId, m_omnicastArchiver);
                // The archiver manager receives the archiver keyed by AgentId, and its role,
                // mastership and camera-blocked events are routed to this agent. The query manager
                // also gets the SQL manager started above and the transfer manager.
                m_archiverManager.EntityConfigurationChangedByRole += OnEntityConfigurationChangedByRole;
                m_archiverManager.MastershipnessChange += OnArchivingMastershipnessChange;
                // Archiving authorization Agent
                m_archiverManager.CameraBlocked += OnCameraBlocked;
                // Connect the omnicastArchiver to the QueryManager
                m_queryManager.SetOmnicastArchiver(AgentId, m_omnicastArchiver, m_sqlManager, m_archiveTransferManager);

                // Connect the omnicastArchiver with Ptz
                m_ptzManager.SetPtzControl(AgentId, m_unitControlProxy);

                // TestHooks
                m_testHookManager.SetOmnicastArchiver(AgentId, m_omnicastArchiver);

                // The video file importer service is backed by m_archiveTransferManager, the same
                // object OnDispose stops and disposes.
                m_videoFileImporterManager.AgentId = AgentId;
                m_videoFileImporterManager.VideoFileImporter = m_archiveTransferManager;
                m_streamProvider.OnControlPtz += OnControlPtz;
                m_streamProvider.OnGrantEncryptedStream += OnGrantEncryptedStream;
                m_streamProvider.OnKeyFrameRequested += OnKeyFrameRequested;
                m_streamProvider.OnMulticastAssigned += OnMulticastAssigned;
                m_streamProvider.OnSetCameraName += OnSetCameraName;
                m_streamProvider.OnStartStream += OnStartStream;
                m_streamProvider.OnStopStream += OnStopStream;
                m_streamProvider.StreamStatus += OnStreamStatus;
                m_streamProvider.MediaRouterConnectionLost += OnMediaRouterConnectionLost;
                m_streamProvider.MediaRouterConnectionRecovered += OnMediaRouterConnectionRecovered;
                m_streamProvider.StreamRequestFailed += OnStreamRequestFailed;
                m_streamProvider.EncryptionList += OnEncryptionList;

                // Services become reachable through the domain only after the components behind
                // them are wired.
                ServiceDomain.RegisterService("PTZ", m_ptzManager);
                ServiceDomain.RegisterService("Queryable", m_queryManager);
                ServiceDomain.RegisterService("VideoFileImporter", m_videoFileImporterManager);
                ServiceDomain.RegisterService("Archiver", m_archiverManager);

                // Register TestHooks the last one so that every other component is ready when we allow call in the TestHookManager.
                ServiceDomain.RegisterService(TestHookServiceId, m_testHookManager);

                // A new watcher is created on each initialization; its unresponsiveness event is
                // routed to OnUnresponsivenessDetected.
                m_responsivenessWatcher = new OmnicastArchiverResponsivenessWatcher(ServiceLogger);
                m_responsivenessWatcher.UnresponsivenessDetected += OnUnresponsivenessDetected;

                // Blocking
                m_blockCameraManager = new BlockCameraManager(m_archiverConfig.AgentId, m_archiverConfig.DatabaseConfiguration);
                // The block camera manager takes m_archiverConfig.AgentId, which the
                // reconciliation above keeps equal to AgentId.
                m_blockCameraManager.BlockCameraUpdated += OnBlockCameraUpdated;
                m_blockCameraManager.BlockingStateChanged += OnBlockingStateChanged;

                //Stream Provider Initialization
                InitializeStreamProvider();

                //Register Diagnostic Tool Service so that it can get the archiver agent state
                ConnectToDiagnosticDomain();

                // Archiving Authorization Agent
                try
                {
                    // A failed authorization proxy start is not fatal. It is logged and sent as a
                    // warning health message naming AgentId, and startup goes on to start the
                    // archiver.
                    ArchivingAuthorizationProxy.Initialize();
                }
                catch (Exception ex)
                {
                    string healthmessage = "ArchivingAuthorizationAgent start " + AgentId.ToString();
                    string healthcontext = string.Format(TLanguage.GetString(10347), AgentId.ToString());
                    ServiceLogger.TraceWarning(ex, "ArchivingAuthorizationAgent failed to start by agent {0}.", AgentId.ToString());
                    SendHealthMonitorMessage(HealthMessage.Warning(healthmessage, healthcontext, ex, AgentId));
                }

                // The archiver starts only after proxies, handlers, managers, services and stream
                // provider setup are in place. The duplicate process check runs after it.
                m_omnicastArchiver.Start();

                //Check for a  duplicate ArchiverAgent process
                CheckForDuplicateProcessInstance();
            });
        }

        /// <summary>
        /// Registration runs on a thread-pool thread so its sleeps between retries do not hold up
        /// the initialization delegate.
        /// </summary>
        private void ConnectToDiagnosticDomain()
        {
            ThreadPool.QueueUserWorkItem(c =>
            {
                bool registered = false;
                int retry = 0;

                // RegisterDiagnosticToolService is called before the retry count is tested. With
                // DiagnosticDomainConnectionAttempts = 3, retries pass the test at 0, 1, 2 and 3,
                // giving five calls and four sleeps before the fifth failure ends the loop.
                while (!(registered = RegisterDiagnosticToolService()) && retry <= DiagnosticDomainConnectionAttempts)
                {
                    retry++;
                    ServiceLogger.TraceInformation($"Could not register to the DiagnosticDomain. Retry attempt #{retry} in {DiagnosticDomainReconnectionTimeout} ms.");
                    Thread.Sleep(DiagnosticDomainReconnectionTimeout);
                }

                // registered holds the result of the last call and is true as soon as one call
                // succeeds.
                if (registered)
                {
                    ServiceLogger.TraceInformation("Archiver Agent successfully register to the DiagnosticDomain");
                }
                else
                {
                    ServiceLogger.TraceError("Could not register to the DiagnosticDomain. Aborting connection attempts.");
                }
            });
        }
    }
}
