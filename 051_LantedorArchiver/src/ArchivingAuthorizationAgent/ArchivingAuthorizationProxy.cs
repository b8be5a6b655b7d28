/*
 * Keeps a local table of encoder statuses keyed by encoder id and mirrors each change to a remote
 * archiving authorization agent service whenever a connection to that service exists. Initialize
 * checks the configuration and starts the first connection attempt, which runs through
 * WorkerThread.Push. A failed attempt re-arms a one-shot timer that tries again. On connecting,
 * the proxy registers its AgentId, subscribes to service loss and to the agent's ArchivingChanged
 * event, sends its priority and replays the cached encoder state. Incoming archiving decisions for
 * this AgentId update the cache and are raised again through ArchivingChanged. Losing the service
 * drops the connection and starts a new attempt at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Lantedor.Archiver.Common;
using Lantedor.Archiver.Common.HeathMonitoring;
using Lantedor.Diagnostics.Logging;
using Lantedor.Sentinel.Resources;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.ServiceInterfaces;

namespace Lantedor.Archiver.ArchivingAuthorizationAgent
{
    /// <summary>
    /// This class is a proxy to the archiving authorization agent.
    /// </summary>
    public class ArchivingAuthorizationProxy : IDisposable
    {
        #region Constructors / Finalizer

        /// <summary>
        /// Constructor of the class.
        /// </summary>
        public ArchivingAuthorizationProxy(Guid agentId)
        {
            IsDisposed = false;
            // Built with only a callback, so the timer stays idle until
            // ConnectToArchivingAuthorizationAgent re-arms it with Change after a failed attempt.
            StartTimer = new Timer(ConnectToArchivingAuthorizationAgent);
            Logger = GlobalLogManager.CreateInstanceLogger(this, agentId.ToString());
            // Equality of encoder ids in the cache is decided by FairGuidComparer.Default.
            EncoderStatuses = new Dictionary<Guid, EncoderStatus>(FairGuidComparer.Default);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the agent's id.
        /// </summary>
        /// <value>
        /// The agent's id.
        /// </value>
        public Guid AgentId { get; set; }

        /// <summary>
        /// The default of 1 lets Initialize pass its priority check for a non-primary archiver
        /// unless a caller sets zero or less.
        /// </summary>
        private int m_archivingPriority = 1;
        /// <summary>
        /// Gets or sets the archiver's priority.
        /// </summary>
        /// <value>
        /// The archiver's priority.
        /// </value>
        public int ArchivingPriority {
            get { return m_archivingPriority; }
            set {
                m_archivingPriority = value;
                // Pushes the new value to the agent right away if connected; SetPriority logs and
                // swallows failures, so this setter never throws for a remote error.
                SetPriority();
            }
        }

        /// <summary>
        /// Gets or sets the connect To Archiving Authorization Agent Frequency.
        /// </summary>
        /// <value>
        /// The connect to Archiving Authorization Agent frequency.
        /// </value>
        public int ConnectToArchivingAuthorizationAgentFrequency { get; set; }

        private bool m_isConnectedToRole;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is connected to role.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is connected to role; otherwise, <c>false</c>.
        /// </value>
        public bool IsConnectedToRole {
            get {
                return m_isConnectedToRole;
            }

			set {
                m_isConnectedToRole = value;
                if (!m_isConnectedToRole)
                {
                    // Only the change to false acts: every cached encoder is then asked to become
                    // master, matching what AddEncoders does for new encoders while no role is
                    // connected. Setting true sends nothing.
                    SetMastershipness(new MastershipChangeRequests( EncoderStatuses.Values.Select(
                        encoder => new MastershipChangeRequest(encoder.EncoderId, true))) );
                }
            }
        }

        private bool m_isPrimaryArchiver;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is Primary Archiver.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is Primary Archiver; otherwise, <c>false</c>.
        /// </value>
        public bool IsPrimaryArchiver {
            get {
                return m_isPrimaryArchiver;
            }
            set {
                m_isPrimaryArchiver = value;
                // Changing primary status changes the value sent, since a primary archiver always
                // reports priority 1.
                SetPriority();
            }
        }

        /// <summary>
        /// Gets or sets the service portal.
        /// </summary>
        /// <value>
        /// The service portal.
        /// </value>
        public ServicePortal ServicePortal { get; set; }

        /// <summary>
        /// Gets or sets the worker thread proxy.
        /// </summary>
        /// <value>
        /// The worker thread proxy.
        /// </value>
        public IArchiverAgentWorkerThread WorkerThread { get; set; }

        /// <summary>
        /// Null while disconnected; every outgoing call checks for null first, so updates made
        /// meanwhile reach only the local cache and are replayed on reconnect.
        /// </summary>
        private IArchivingAuthorizationAgent ArchivingAuthorizationAgent { get; set; }

        /// <summary>
        /// Set by Initialize and used as the context of every health monitor message, so it must be
        /// set before the first connection attempt.
        /// </summary>
        private string Context { get; set; }

        /// <summary>
        /// Local cache that survives disconnections; its contents are resent to the agent after
        /// each successful connection.
        /// </summary>
        private Dictionary<Guid, EncoderStatus> EncoderStatuses { get; set; }

        /// <summary>
        /// Once true, timer callbacks and service-lost reconnects stop at the top of
        /// ConnectToArchivingAuthorizationAgent.
        /// </summary>
        private bool IsDisposed { get; set; }

        private ILogger Logger { get; set; }

        private Timer StartTimer { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds encoders to archive.
        /// Using this method, the archiving authorization agent will control who should archive the encoders.
        /// </summary>
        public void AddEncoders(List<Guid> encoders)
        {
            // The detailed message joins every id, so it is built only when information tracing is
            // on.
            if (Logger.IsInformationEnabled)
            {
                Logger.TraceInformation(new TraceEntry(string.Format("{0}: {1} encoders", "AddEncoders", encoders.Count))
                {
                    DetailedMessage = string.Join(Environment.NewLine,
                        encoders.Select(x => string.Format("encoder:{0}", x)))
                });
            }

            foreach (Guid encoderId in encoders)
            {
                try
                {
                    EncoderStatus existingStatus;
                    // A fresh status replaces any existing one, but IsMaster is carried over, so
                    // re-adding an encoder keeps its mastership while its other fields take the
                    // new EncoderStatus's values.
                    EncoderStatus encoderStatus = new EncoderStatus(encoderId);
                    if (EncoderStatuses.TryGetValue(encoderId, out existingStatus))
                    {
                        encoderStatus.IsMaster = existingStatus.IsMaster;
                    }
                    // The indexer inserts or overwrites, so a duplicate id in the list just
                    // repeats the same update.
                    EncoderStatuses[encoderId] = encoderStatus;
                }
                catch (Exception ex)
                {
                    Logger.TraceWarning(ex, "Error in AddEncoders");
                }
            }

            try
            {
                if (ArchivingAuthorizationAgent != null)
                {
                    // The whole list is forwarded, including ids that were already cached; a
                    // remote failure is only logged and the local cache keeps the new entries.
                    ArchivingAuthorizationAgent.AddEncoders(AgentId, encoders);
                }
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Error in AddEncoders.");
            }

            // Not connected to the role. Set all encoders master (archive).
            if (!IsConnectedToRole)
            {
                // SetMastershipness filters against the cache, so only encoders stored by the loop
                // above take part.
                SetMastershipness(new MastershipChangeRequests( encoders.Select(
                    encoder => new MastershipChangeRequest(encoder, true))) );
            }
        }

        /// <summary>
        /// Gets a description of the state of the proxy.
        /// </summary>
        /// <returns></returns>
        public string GetState()
        {
            // One block per cached encoder; an empty cache yields just the header line.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(" ArchivingAuthorizationProxy:");
            foreach (EncoderStatus encoderStatus in EncoderStatuses.Values)
            {
                // The label reads CollectionId but the value printed is the encoder id.
                builder.AppendFormat("    CollectionId:{0}\r\n", encoderStatus.EncoderId);
                builder.AppendFormat("        IsRunning:{0}\r\n", encoderStatus.IsRunning);
                builder.AppendFormat("        IsMaster:{0}\r\n", encoderStatus.IsMaster);
                builder.AppendFormat("        IsRedundant:{0}\r\n", encoderStatus.IsRedundant);
                builder.AppendFormat("        WantArchiving:{0}\r\n", encoderStatus.WantArchiving);
                builder.AppendFormat("        IsArchivingAllowed:{0}\r\n", encoderStatus.IsArchivingAllowed);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <exception cref="System.ArgumentException"></exception>
        public void Initialize()
        {
            Logger.TraceDebug("Initialize");
            // Each guard covers a value that the connection code reads without further checks.
            Guard.NotEmptyGuid(AgentId, "AgentId");
            Guard.NotNull(ServicePortal, "ServicePortal");
            Guard.NotNull(WorkerThread, "WorkerThread");
            // A primary archiver may leave ArchivingPriority at zero because SetPriority sends 1
            // for it; for example, priority 0 with IsPrimaryArchiver false throws here, while the
            // same value with IsPrimaryArchiver true passes.
            if (!IsPrimaryArchiver && ArchivingPriority <= 0)
            {
                Logger.TraceWarning("The int parameter 'ArchivingPriority' was not set and it is not a primary archiver.");
                throw new ArgumentException("The int parameter 'ArchivingPriority' was not set and it is not a primary archiver.");
            }
            // This value becomes the due time, in milliseconds, of the retry timer, so zero or
            // less is rejected.
            if (ConnectToArchivingAuthorizationAgentFrequency <= 0)
            {
                Logger.TraceWarning("The int parameter 'ConnectToArchivingAuthorizationAgentFrequency' was not set.");
                throw new ArgumentException("The int parameter 'ConnectToArchivingAuthorizationAgentFrequency' was not set.");
            }

            // Built before connecting because the success and warning health messages sent during
            // connection use it.
            Context = string.Format("ArchivingAuthorizationAgent start {0}", AgentId);
            // The first attempt is passed to WorkerThread.Push; connection failures inside it are
            // logged and retried by the timer, not thrown to the caller.
            ConnectToArchivingAuthorizationAgent(null);
        }

        /// <summary>
        /// Removes the encoders.
        /// </summary>
        public void RemoveEncoders(List<Guid> encoders)
        {
            if (Logger.IsInformationEnabled)
            {
                Logger.TraceInformation(new TraceEntry(string.Format("{0}: {1} encoders", "RemoveEncoders", encoders.Count))
                {
                    DetailedMessage = string.Join(Environment.NewLine,
                        encoders.Select(x => string.Format("encoder:{0}", x)))
                });
            }

            foreach (Guid encoderId in encoders)
            {
                try
                {
                    // Dictionary.Remove returns false for an unknown id rather than throwing, so
                    // unknown ids are simply ignored locally.
                    EncoderStatuses.Remove(encoderId);
                }
                catch (Exception ex)
                {
                    Logger.TraceWarning(ex, "Error in RemoveEncoders");
                }
            }

            try
            {
                if (ArchivingAuthorizationAgent != null)
                {
                    // The full list is forwarded even for ids that were not cached.
                    ArchivingAuthorizationAgent.RemoveEncoders(AgentId, encoders);
                }
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Error in RemoveEncoders.");
            }
        }

        /// <summary>
        /// Set if the agent is trying to be the master to the agent.
        /// The arbitration will be done by the Archiving Authorization Agent.
        /// </summary>
        public void SetMastershipness(MastershipChangeRequests changeRequests)
        {
            if (Logger.IsInformationEnabled)
            {
                Logger.TraceInformation(new TraceEntry(string.Format("{0} : {1} changeRequests", "SetMastershipness", changeRequests.Count))
                {
                    DetailedMessage = string.Join(Environment.NewLine,
                        changeRequests.Select(x => string.Format("entity:{0} Master:{1}", x.EntityId, x.Master)))
                });
            }

            // Requests for encoders not in the cache are dropped both locally and remotely; for
            // example, requests for cached A and unknown B update and send only A. ToList
            // evaluates the filter once, so the cache and the agent see the same set.
            List<MastershipChangeRequest> requests = changeRequests.Where(request => EncoderStatuses.ContainsKey(request.EntityId)).ToList();

            foreach (MastershipChangeRequest request in requests)
            {
                try
                {
                    EncoderStatuses[request.EntityId].IsMaster = request.Master;
                }
                catch (Exception ex)
                {
                    Logger.TraceWarning(ex, "Error in SetMastershipness");
                }
            }

            try
            {
                if (ArchivingAuthorizationAgent != null)
                {
                    // Sent even when filtering left the list empty.
                    ArchivingAuthorizationAgent.SetMastershipness(AgentId, new MastershipChangeRequests(requests));
                }
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Error in SetMastershipness.");
            }
        }

        /// <summary>
        /// Sets if the encoder is redundant.
        /// The arbitration will be done by the Archiving Authorization Agent.
        /// </summary>
        public void SetRedundant(RedundantChangeRequests changeRequests)
        {
            if (Logger.IsInformationEnabled)
            {
                Logger.TraceInformation(new TraceEntry(string.Format("{0}: {1} changeRequests:", "SetRedundant", changeRequests.Count))
                {
                    DetailedMessage = string.Join(Environment.NewLine,
                        changeRequests.Select(x => string.Format("entity:{0} IsRedundant:{1}", x.EntityId, x.IsRedundant)))
                });
            }

            // Same filtering as SetMastershipness: only cached encoders are updated and forwarded.
            List<RedundantChangeRequest> requests = changeRequests.Where(request => EncoderStatuses.ContainsKey(request.EntityId)).ToList();

            foreach (RedundantChangeRequest request in requests)
            {
                try
                {
                    // IsRedundant is stored so it can be replayed to the agent after a reconnect.
                    EncoderStatuses[request.EntityId].IsRedundant = request.IsRedundant;
                }
                catch (Exception ex)
                {
                    Logger.TraceWarning(ex, "Error in SetRedundant");
                }
            }

            try
            {
                if (ArchivingAuthorizationAgent != null)
                {
                    ArchivingAuthorizationAgent.SetRedundant(AgentId, new RedundantChangeRequests(requests));
                }
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Error in SetRedundant.");
            }
        }

        ///<summary>
        /// Sets if the encoder is running.
        /// This should always be true, if false the Archiving Authorization Agent will assume
        /// that the sequencing is timed-out and take over.
        ///</summary>
        public void SetRunningState(RunningStateChangeRequests changeRequests)
        {
            if (Logger.IsInformationEnabled)
            {
                Logger.TraceInformation(new TraceEntry(string.Format("{0}: {1} changeRequests", "SetRunningState", changeRequests.Count))
                {
                    DetailedMessage = string.Join(Environment.NewLine,
                        changeRequests.Select(x => string.Format("entity:{0} IsRunning:{1}", x.EntityId, x.IsRunning)))
                });
            }

            // Only cached encoders are kept; the stored IsRunning decides which encoders are
            // re-added to the agent after a reconnect.
            List<RunningStateChangeRequest> requests = changeRequests.Where(request => EncoderStatuses.ContainsKey(request.EntityId)).ToList();

            foreach (RunningStateChangeRequest request in requests)
            {
                try
                {
                    EncoderStatuses[request.EntityId].IsRunning = request.IsRunning;
                }
                catch (Exception ex)
                {
                    Logger.TraceWarning(ex, "Error in SetRunningState");
                }
            }

            try
            {
                if (ArchivingAuthorizationAgent != null)
                {
                    ArchivingAuthorizationAgent.SetRunningState(AgentId, new RunningStateChangeRequests(requests));
                }
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Error in SetRunningState.");
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when [Archiving Authorization have changed].
        /// </summary>
        public event EventHandler<ArchivingChangeRequestsEventArgs> ArchivingChanged;

        /// <summary>
        /// Occurs when [Archiving Authorization Proxy got connected].
        /// </summary>
        /// <remarks>
        /// This event is called when the proxy was successfully connected to the ArchivingAuthorizationAgent,
        /// the first time and after each disconnection following a ServiceLostEvent.
        /// </remarks>
        public event EventHandler ArchivingAuthorizationProxyConnected;

        #endregion

        #region Private Methods

        /// <summary>
        /// Connects to the Archiving Authorization Agent service.
        /// </summary>
        private void ConnectToArchivingAuthorizationAgent(object state)
        {
            // Stops retries and service-lost reconnects once the proxy has been disposed.
            if (IsDisposed)
            {
                return;
            }

            // All connection work, including the replay and the connected event, runs inside the
            // action given to WorkerThread.
            WorkerThread.Push(() =>
            {
                try
                {
                    // When a connection already exists the action does nothing, and the check
                    // below sees a non-null agent, so no retry is scheduled.
                    if (ArchivingAuthorizationAgent == null)
                    {
                        Logger.TraceDebug("Connecting to ArchivingAuthorizationAgent...");
                        ServiceHostProxy serviceHostProxy = ServicePortal.CreateServiceHostProxy("/");

                        ServiceDomainCreationInfo creationInfo = new ServiceDomainCreationInfo
                        {
                            AssemblySetId = AssemblySet.DefaultId,
                            LoadingStrategy = LoadingStrategyType.SharedNewProcess,
                            ServiceDomainId = "ArchivingAuthorizationDomain",
                            ProcessName = "LantedorArchivingAuthorization"
                        };

                        IArchivingAuthorizationAgent archivingAuthorizationAgent;
                        // Obtains the agent service, creating it in the described service domain
                        // only if it does not exist yet.
                        serviceHostProxy.CreateServiceIfNotExist<global::Lantedor.Archiver.ArchivingAuthorizationAgent.ArchivingAuthorizationAgent, IArchivingAuthorizationAgent>(creationInfo, "ArchivingAuthorizationAgent", out archivingAuthorizationAgent);

                        // The field is assigned before SetPriority and the replay below because
                        // both check it for null.
                        ArchivingAuthorizationAgent = archivingAuthorizationAgent;
                        // Service loss now runs OnArchivingAuthorizationAgentLost, which drops
                        // this connection and starts a new attempt.
                        ServiceProxy.SubscribeServiceLost(archivingAuthorizationAgent, OnArchivingAuthorizationAgentLost);
                        ArchivingAuthorizationAgent.Register(AgentId);
                        ArchivingAuthorizationAgent.ArchivingChanged += OnArchivingChanged;

                        // The current priority is sent after registration, so changes made while
                        // disconnected are not lost.
                        SetPriority();

                        string startingMessage = string.Format(TLanguage.GetString(10345), Environment.MachineName);
                        WorkerThread.SendHealthMonitorMessage(HealthMessage.Success(Context, startingMessage));
                        Logger.TraceDebug(string.Format("ArchivingAuthorizationAgent successfully started on {0}", Environment.MachineName));

                        // Replays the cache: AddEncoders receives only running encoders, while
                        // mastership and redundancy go out for every cached encoder. For example,
                        // with A running and B not, the agent gets AddEncoders [A] and mastership
                        // and redundancy for both A and B.
                        if (EncoderStatuses.Count > 0)
                        {
                            ArchivingAuthorizationAgent.AddEncoders(AgentId, EncoderStatuses.Values.Where(encoder => encoder.IsRunning).Select(encoder => encoder.EncoderId).ToList());
                            ArchivingAuthorizationAgent.SetMastershipness(AgentId, new MastershipChangeRequests ( EncoderStatuses.Values.Select(
                                encoder => new MastershipChangeRequest(encoder.EncoderId, encoder.IsMaster))) );
                            ArchivingAuthorizationAgent.SetRedundant(AgentId,
                                                                     new RedundantChangeRequests( EncoderStatuses.Values.Select(
                                                                         encoder => new RedundantChangeRequest(encoder.EncoderId, encoder.IsRedundant))) );
                        }
                        // Raised on the worker thread after the replay; an exception from a
                        // handler falls into the catch below and tears down the new connection.
                        if (ArchivingAuthorizationProxyConnected != null)
                        {
                            ArchivingAuthorizationProxyConnected(this, EventArgs.Empty);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure during setup unsubscribes and clears the agent field, so the
                    // check below schedules another attempt.
                    DisconnectFromArchivingAuthorizationAgent(
                        string.Format("ArchivingAuthorizationAgent failed to start by agent {0}.", AgentId),
                        string.Format(TLanguage.GetString(10347), AgentId),
                        e);
                }

                // Keep trying to connect.
                if (ArchivingAuthorizationAgent == null)
                {
                    // A period of 0 makes the timer fire once; each failed attempt re-arms it. For
                    // example, a frequency of 5000 retries after five seconds, and again five
                    // seconds after each further failure.
                    StartTimer.Change(ConnectToArchivingAuthorizationAgentFrequency, 0);
                }
            });
        }

        /// <summary>
        /// Disconnecting from ArchivingAuthorization.
        /// </summary>
        private void DisconnectFromArchivingAuthorizationAgent(string traceMessage, string displayMessage, Exception e)
        {
            // The exception is null when called for a lost service.
            Logger.TraceWarning(e, traceMessage);
            WorkerThread.SendHealthMonitorMessage(HealthMessage.Warning(Context, displayMessage, e));

            // Unsubscribing before clearing the field stops late events from the old agent
            // reaching this proxy.
            if (ArchivingAuthorizationAgent != null)
            {
                ArchivingAuthorizationAgent.ArchivingChanged -= OnArchivingChanged;
                ServiceProxy.UnsubscribeServiceLost(ArchivingAuthorizationAgent, OnArchivingAuthorizationAgentLost);
                ArchivingAuthorizationAgent = null;
            }
        }
        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first.
            if (!IsDisposed)
            {
                // Managed members are released only on the disposing path; the false path just
                // marks the proxy disposed.
                if (disposing)
                {
                    if (ArchivingAuthorizationAgent != null)
                    {
                        ArchivingAuthorizationAgent.ArchivingChanged -= OnArchivingChanged;
                        ServiceProxy.UnsubscribeServiceLost(ArchivingAuthorizationAgent, OnArchivingAuthorizationAgentLost);
                        ArchivingAuthorizationAgent = null;
                    }
                    Logger.Dispose();
                    // Disposing the timer stops pending retries; any attempt already queued on the
                    // worker thread returns early because IsDisposed is set below.
                    StartTimer.Dispose();
                }
                IsDisposed = true;
            }
        }



        /// <summary>
        /// Invokes the ArchivingChanged event.
        /// </summary>
        private void InvokeArchivingChanged(IEnumerable<ArchivingChangeRequest> requests)
        {
            // A handler exception is logged here so it does not escape into the agent's event
            // dispatch.
            try
            {
                if (ArchivingChanged != null)
                {
                    ArchivingChanged(this, new ArchivingChangeRequestsEventArgs(requests));
                }
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Error in InvokeArchivingChanged");
            }
        }



        /// <summary>
        /// Called when [Archiving Authorization Agent is lost].
        /// </summary>
        private void OnArchivingAuthorizationAgentLost(object sender, ServiceLostEventArgs args)
        {
            // No exception is passed; the service URI and reason go into both the trace and the
            // health message.
            DisconnectFromArchivingAuthorizationAgent(
                string.Format("Service lost {0} {1}.", args.ServiceUri, args.Reason),
                string.Format(TLanguage.GetString(10346), args.ServiceUri, args.Reason),
                null);
            // Reconnects at once through the worker thread instead of waiting for the timer.
            ConnectToArchivingAuthorizationAgent(null);
        }

        /// <summary>
        /// Called when [Archiving has changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="ArchivingChangeRequestsEventArgs"/> instance containing the event data.</param>
        private void OnArchivingChanged(object sender, ArchivingChangeRequestsEventArgs args)
        {
            // Only decisions addressed to this AgentId are applied.
            List<ArchivingChangeRequest> requests = args.Requests.Where(request => request.AgentId == AgentId).ToList();

            if (Logger.IsInformationEnabled)
            {
                Logger.TraceInformation(new TraceEntry(string.Format("{0}: {1} requests", "OnArchivingChanged", requests.Count))
                {
                    DetailedMessage = string.Join(Environment.NewLine,
                        requests.Select(x => string.Format("entity:{0} CanArchive:{1}", x.EntityId, x.CanArchive)))
                });
            }

            foreach (ArchivingChangeRequest request in requests)
            {
                try
                {
                    // The indexer throws for an encoder missing from the cache; that item is
                    // logged and skipped while the others still apply.
                    EncoderStatuses[request.EntityId].ArchivingAllowed = request.CanArchive;
                }
                catch (Exception ex)
                {
                    Logger.TraceWarning(ex, string.Format("Error in OnArchivingChanged EntityId:{0}", request?.EntityId));
                }
            }

            // Subscribers receive every filtered request, including those whose encoder was not
            // found in the cache.
            InvokeArchivingChanged(requests);
        }

        /// <summary>
        /// Sets the priority.
        /// </summary>
        private void SetPriority()
        {
            try
            {
                if (ArchivingAuthorizationAgent != null)
                {
                    // A primary archiver always reports 1 regardless of ArchivingPriority; for
                    // example, ArchivingPriority 5 with IsPrimaryArchiver true sends 1.
                    ArchivingAuthorizationAgent.SetPriority(AgentId, IsPrimaryArchiver ? 1 : ArchivingPriority);
                }
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Error in SetPriority.");
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // No finalizer is declared, so this call only keeps to the usual dispose pattern.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
