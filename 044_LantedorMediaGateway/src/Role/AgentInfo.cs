using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Gateway.Agent;
using Lantedor.Media.Gateway.Utility;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.GSpot;
using Lantedor.Threading.Tasks;

namespace Lantedor.Media.Gateway.Role
{
    /// <summary>
    /// Represents information about an agent running on a <see cref="Server"/>.
    /// </summary>
    internal class AgentInfo : Loggable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AgentInfo"/> class.
        /// </summary>
        /// <param name="agentUri">The agent's service URI (the name of the service, no server name).</param>
        /// <param name="agentServer">The <see cref="AgentServer"/> on which the agent is running.</param>
        /// <param name="configuration">The configuration of the server.</param>
        /// <param name="agentFactory">A factory that builds agents.</param>
        public AgentInfo(string agentUri, AgentServer agentServer, AgentConfiguration configuration, IAgentFactory agentFactory) :
            base(agentServer?.Name)
        {
            Guard.ArgumentNotNullOrEmptyString(agentUri, nameof(agentUri));
            Guard.ArgumentNotNull(agentServer, nameof(agentServer));
            Guard.ArgumentNotNull(configuration, nameof(configuration));
            Guard.ArgumentNotNull(agentFactory, nameof(agentFactory));
            m_agentServer = agentServer;
            Uri = agentUri;
            Configuration = configuration;
            m_agentFactory = agentFactory;
        }

        #endregion Constructors

        #region Properties

        private readonly IAgentFactory m_agentFactory;
        private readonly AgentServer m_agentServer;
        private Task m_initializationTask;
        private readonly Dictionary<InputStreamIdentifier, List<StringId<SessionId>>> m_streamingState = new Dictionary<InputStreamIdentifier, List<StringId<SessionId>>>();
        private readonly object m_initializationLock = new object();

        /// <summary>
        /// The version from which GSpot support for the media gateway agent is available
        /// </summary>
        public static readonly Version MinimumServerVersion = new Version(5, 6);

        /// <summary>
        /// Default max number of redirections per unique stream per agent.
        /// </summary>
        public const int DefaultMaximumRedirectedCount = 10;

        /// <summary>
        /// Gets the service URI of the remote <see cref="AgentServer"/> (no server name specified at the beginning).
        /// </summary>
        /// <value>The service's URI.</value>
        public string Uri { get; }

        /// <summary>
        /// Gets the agent's listening state
        /// </summary>
        /// <value>True if agent is listening, False otherwise.</value>
        public bool IsListening { get; private set; }

        /// <summary>
        /// Gets the the running state of the agent
        /// </summary>
        /// <value>True if agent is running, False otherwise.</value>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// Gets the <see cref="IMediaGatewayAgent"/> of this server.
        /// </summary>
        public IMediaGatewayAgent Agent { get; private set; }

        /// <summary>
        /// Gets the ID of the <see cref="AgentServer"/> on which the agent is running.
        /// </summary>
        public Guid ServerId => m_agentServer.Id;

        /// <summary>
        /// Gets the <see cref="AgentServer"/> name.
        /// </summary>
        public string ServerName => m_agentServer.Name;

        /// <summary>
        /// Gets the configuration of this service.
        /// </summary>
        /// <value>The configuration.</value>
        public AgentConfiguration Configuration { get; }

        /// <summary>
        /// Gets the number of Input streams using this agent.
        /// </summary>
        public int InputStreamCount => m_streamingState.Count;

        #endregion Properties

        #region Events

        /// <summary>
        /// Fired when the agent is considered lost. The event might be raised before we have the chance to reconnect, so
        /// consumers should not release/cleanup resources when this event is raised, but rather when DestroyAgent() is called.
        /// </summary>
        public event EventHandler<ServiceLostEventArgs> AgentLost;

        /// <summary>
        /// Fired when the state of the server has changed.
        /// </summary>
        public event EventHandler<StateChangeEventArgs> StateChanged;

        #endregion Events

        #region Methods

        /// <summary>
        /// Gets the service URI of the <see cref="AgentServer"/> with the specified ID.
        /// </summary>
        /// <param name="serverId">The server identifier.</param>
        /// <returns>The service URI.</returns>
        public static string GetAgentUri(Guid serverId)
        {
            return GSpotProtocol.CreateUri(serverId.ToString(), "MediaGateway", "MediaGateway").TrimEnd('/');
        }

        /// <summary>
        /// Destroys the agent.
        /// </summary>
        public void DestroyAgent()
        {
            // Clearing the streaming state first means no redirection is accepted for sessions on
            // an agent that is going away.
            ClearStreamingState();
            if (Agent != null)
            {
                Agent.StateChanged -= OnStateChanged;
                m_agentFactory.DestroyAgent(ServerId, Agent, OnAgentLost);
            }
            Logger.TraceInformation("Destroyed agent {0}/{1} on server {2} ({3})", Configuration.EndPoints.DefaultPrivateAddress, Uri, ServerName, ServerId);
        }

        /// <summary>
        /// Initializes the agent.
        /// </summary>
        public Task InitializeAgentAsync()
        {
            Task task;
            lock (m_initializationLock)
            {
                // Only one initialization loop runs per instance; concurrent callers share the
                // same task. The lock makes the check and the assignment a single step, so two
                // callers cannot both start a loop.
                task = m_initializationTask ?? (m_initializationTask = InitializeAgentLoopAsync());
            }
            return task;
        }

        /// <summary>
        /// Retries creation and initialization every CreationDelay until the agent initializes or
        /// the instance is disposed. A server below MinimumServerVersion never gets an agent; each
        /// pass only raises WrongServerVersion again.
        /// </summary>
        private async Task InitializeAgentLoopAsync()
        {
            while (!IsDisposed)
            {
                if (m_agentServer.MajorVersion >= MinimumServerVersion)
                {
                    try
                    {
                        CreateAgent();
                        // IsRunning is set before InitializeAsync, so it is already true while
                        // initialization is still in flight.
                        IsRunning = true;
                        try
                        {
                            await Agent.InitializeAsync(Configuration);
                            Logger.TraceDebug("Initialized agent {0}/{1} on server {2} ({3})", Configuration.EndPoints.DefaultPrivateAddress, Uri, ServerName, ServerId);
                            // Success leaves the loop, and the task is cleared under the lock
                            // below. A later InitializeAgentAsync, such as the one made from
                            // OnAgentLost, then starts a fresh loop instead of reusing a completed
                            // task.
                            break;
                        }
                        catch (Exception e)
                        {
                            Logger.TraceError(e, "Failed to initialize agent {0}/{1} on server {2} ({3}). Will try again in {4} seconds...", Configuration.EndPoints.DefaultPrivateAddress, Uri, ServerName, ServerId, m_agentFactory.CreationDelay.TotalSeconds);
                            try
                            {
                                // A failed initialization tears the agent down so the next pass
                                // creates a new one. A failure of the teardown itself is only
                                // logged so that the retry loop keeps going.
                                DestroyAgent();
                            }
                            catch (Exception e2)
                            {
                                Logger.Info?.Trace(e2, "Failed to destroy the agent {0}/{1} on server {2} ({3}) after failing to start/initialize it.", Configuration.EndPoints.DefaultPrivateAddress, Uri, ServerName, ServerId);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.TraceWarning(e, "Failed to create agent {0}/{1} on server {2} ({3}). Will try again in {4} seconds...", Configuration.EndPoints.DefaultPrivateAddress, Uri, ServerName, ServerId, m_agentFactory.CreationDelay.TotalSeconds);
                        IsRunning = false;
                    }
                }
                else
                {
                    StateChanged.Raise(this, new StateChangeEventArgs(Uri, ServerState.WrongServerVersion));
                }
                await Task.Delay(m_agentFactory.CreationDelay);
            }
            // The task is reset also when the loop ends by disposal, so m_initializationTask never
            // points to a finished loop.
            lock (m_initializationLock)
            {
                m_initializationTask = null;
            }
        }

        /// <summary>
        /// Updates the internal state of the agent with a new server connection.
        /// </summary>
        public void AddServerConnection(StreamRequest streamRequest, StringId<SessionId> sessionId)
        {
            // Sessions are grouped per camera and stream usage. The same session ID added twice is
            // stored twice, and each copy counts toward the redirection limit.
            InputStreamIdentifier inputStreamId = new InputStreamIdentifier(streamRequest.CameraId, streamRequest.StreamUsage);
            lock (m_streamingState)
            {
                if (!m_streamingState.TryGetValue(inputStreamId, out var activeSessions))
                {
                    activeSessions = new List<StringId<SessionId>>();
                    m_streamingState[inputStreamId] = activeSessions;
                }
                activeSessions.Add(sessionId);
            }
            Logger.TraceDebug("AddServerConnection from {0} : {1}", Configuration.EndPoints.DefaultPrivateAddress, inputStreamId);
        }

        /// <summary>
        /// Updates the internal state of the agent when a server connection is closed.
        /// </summary>
        public void RemoveServerConnection(StreamRequest streamRequest, StringId<SessionId> sessionId)
        {
            InputStreamIdentifier inputStreamId = new InputStreamIdentifier(streamRequest.CameraId, streamRequest.StreamUsage);
            lock (m_streamingState)
            {
                if (m_streamingState.TryGetValue(inputStreamId, out var activeSessions))
                {
                    if (activeSessions.Remove(sessionId))
                    {
                        // An entry is removed as soon as its last session goes, so
                        // InputStreamCount only counts streams with at least one session.
                        if (activeSessions.Count == 0)
                        {
                            m_streamingState.Remove(inputStreamId);
                        }
                    }
                    else
                    {
                        Logger.TraceDebug("While removing server connection, a session ({0}) was not found.", sessionId);
                    }
                }
                else
                {
                    // This happens normally after ClearStreamingState, on agent loss or destroy,
                    // because sessions opened before then still close later.
                    Logger.TraceDebug("Could not find server connection {0}. Did the role/agent just restarted?", inputStreamId);
                }
            }
            Logger.TraceDebug("RemoveServerConnection from {0} : {1}", Configuration.EndPoints.DefaultPrivateAddress, inputStreamId);
        }

        /// <summary>
        /// Should a redirection request to this agent be accepted?
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="streamUsage"></param>
        /// <returns></returns>
        public bool AcceptRedirection(Guid cameraId, RequestedStreamUsage streamUsage)
        {
            // Only streams tracked by AddServerConnection can be redirected, so playback requests
            // are rejected outright.
            if (streamUsage == RequestedStreamUsage.Playback)
            {
                throw new ArgumentException("Can't redirect for playback", nameof(streamUsage));
            }

            InputStreamIdentifier inputStreamId = new InputStreamIdentifier(cameraId, streamUsage);
            lock (m_streamingState)
            {
                if (m_streamingState.TryGetValue(inputStreamId, out var activeSessions))
                {
                    // Redirection joins a stream this agent already serves. Example: with 9
                    // sessions on the stream it is accepted, with 10 it is refused. A stream the
                    // agent does not serve is always refused.
                    return (activeSessions.Count < DefaultMaximumRedirectedCount) && IsListening;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the state of the <see cref="IMediaGatewayAgent"/> of this server.
        /// </summary>
        /// <returns>The server's state.</returns>
        public ServerState GetState()
        {
            if (Agent != null)
            {
                try
                {
                    // This blocks the caller until the agent answers. Any failure falls through to
                    // a state derived from the server version.
                    return Agent.GetStateAsync().GetResultOrRethrow();
                }
                catch (Exception e)
                {
                    Logger.TraceWarning(e, "Failed to get agent state for {0}/{1} on server {2} ({3})...", Configuration.EndPoints.DefaultPrivateAddress, Uri, ServerName, ServerId);
                }
            }
            if (m_agentServer.MajorVersion < MinimumServerVersion)
            {
                return ServerState.WrongServerVersion;
            }
            else
            {
                return ServerState.Shutdown;
            }
        }

        /// <summary>
        /// Resolves the endpoint of the specified protocol on the agent.
        /// </summary>
        /// <param name="protocol">The .</param>
        /// <returns>The endpoint if agent supports this protocol, null otherwise</returns>
        public string ResolveIpEndPoint(CommunicationProtocol protocol)
        {
            if (!IsListening)
            {
                throw new InvalidOperationException("Cannot resolve RTSP end point since server is not yet listening on agent " + Uri);
            }
            int port;
            switch (protocol)
            {
                case CommunicationProtocol.Rtsp:
                    port = Configuration.EndPoints.RtspPort;
                    break;
                case CommunicationProtocol.Http:
                    port = Configuration.EndPoints.HttpPort;
                    break;
                case CommunicationProtocol.Https:
                    port = Configuration.EndPoints.HttpsPort;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(protocol), protocol, null);
            }
            // Only the first endpoint for the port is returned, even when the agent listens on
            // several addresses.
            return Configuration.EndPoints.GetEndPoints(port).First().ToString();
        }

        /// <summary>
        /// Does the agent supports communicating with clients with the specified IP address family?
        /// </summary>
        /// <param name="addressFamily"></param>
        /// <returns></returns>
        public bool SupportsAddressFamily(AddressFamily addressFamily)
        {
            return Configuration.EndPoints.SupportsAddressFamily(addressFamily);
        }

        private void ClearStreamingState()
        {
            lock (m_streamingState)
            {
                m_streamingState.Clear();
            }
        }

        private void CreateAgent()
        {
            Agent = m_agentFactory.CreateAgent(ServerId, OnAgentLost, out bool agentCreated);
            // The factory returned an agent that already existed for this server. It is destroyed
            // and creation fails, so the retry loop tries again later. The throw in finally still
            // runs if DestroyAgent throws and replaces that exception.
            if (!agentCreated)
            {
                try
                {
                    DestroyAgent();
                }
                finally
                {
                    throw new Exception($"The agent already exists on {ServerId}");
                }
            }

            // The subscription is removed in DestroyAgent, which keeps a destroyed agent's events
            // from reaching this instance.
            Agent.StateChanged += OnStateChanged;
            Logger.TraceInformation("Created agent {0}/{1} on server {2} ({3})", Configuration.EndPoints.DefaultPrivateAddress, Uri, ServerName, ServerId);
        }

        private void OnAgentLost(object sender, ServiceLostEventArgs e)
        {
            Logger.TraceWarning("Lost agent {0}/{1} on server {2} ({3})", Configuration.EndPoints.DefaultPrivateAddress, Uri, ServerName, ServerId);
            // The flags and the streaming state are reset before AgentLost is raised, so handlers
            // already see the agent as unavailable.
            IsRunning = false;
            IsListening = false;
            ClearStreamingState();
            AgentLost.Raise(this, e);
            // Reconnection starts right away. If a loop is already running, that loop's task is
            // reused instead of starting a second one.
            InitializeAgentAsync().FireAndForget();
        }

        /// <summary>
        /// Starting sets only IsRunning. IsListening becomes true only on Listening, and it becomes
        /// false only on the stopped states listed first.
        /// </summary>
        private void OnStateChanged(object sender, StateChangeEventArgs e)
        {
            switch (e.State)
            {
                case ServerState.Shutdown:
                case ServerState.WrongServerVersion:
                case ServerState.WaitingForDirectoryConnection:
                case ServerState.Disposed:
                    IsRunning = false;
                    IsListening = false;
                    break;

                case ServerState.Starting:
                    IsRunning = true;
                    break;

                case ServerState.Listening:
                    IsListening = true;
                    break;
            }
            StateChanged.Raise(this, e);
        }

        public void SetListeningAdresses(AgentIpEndPoints endPoints)
        {
            // This replaces the endpoints used by ResolveIpEndPoint and by the log lines of this
            // instance.
            Configuration.EndPoints = endPoints;
            Logger.Info?.Trace(new TraceEntry($"agent at {endPoints.DefaultPrivateAddress} is now listening...").SetDetailedMessage(endPoints.ToString()));
        }

        #endregion Methods
    }
}
