/*
 * Keeps a registry of media gateway agents, at most one per agent URI, and uses it to create and
 * remove agents, report their status and diagnostics, and choose which agent's endpoints a stream
 * request is sent to. CreateAgentAsync registers an AgentInfo, subscribes to its lost and state
 * events, then initializes it; DeleteAgent and Clear undo this. Every read or write of the
 * dictionary happens under a lock on the dictionary itself. Agent teardown, status queries and the
 * lost events raised by Clear run after that lock is released. Lost and state events from each
 * agent are re-raised with the collection as sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Gateway.Agent;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Sentinel.Resources;
using Lantedor.ServiceModel;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions.Diagnostic;

namespace Lantedor.Media.Gateway.Role
{
    /// <summary>
    /// Contains all the agent information
    /// </summary>
    internal class AgentCollection : Loggable
    {
        /// <summary>
        /// Keyed by agent URI; the dictionary is also the lock object for every member.
        /// </summary>
        readonly Dictionary<string, AgentInfo> m_agents = new Dictionary<string, AgentInfo>();
        private readonly IAgentFactory m_agentFactory;

        /// <summary>
        /// Indexer for agentUri
        /// </summary>
        public AgentInfo this[string agentUri]
        {
            get
            {
                lock (m_agents)
                {
                    // The dictionary indexer throws KeyNotFoundException for an unknown URI; it
                    // does not return null.
                    return m_agents[agentUri];
                }
            }
        }

        /// <summary>
        /// Check if all running agents are in listening state.
        /// </summary>
        public bool AllAgentsAreListening
        {
            get
            {
                lock (m_agents)
                {
                    // An empty collection yields true, because All over no elements is true.
                    return m_agents.Values.All(agentInfo => agentInfo.IsListening);
                }
            }
        }

        /// <summary>
        /// Raised both when a registered agent reports itself lost and by Clear, once per removed
        /// agent, with reason ServiceUnregistered.
        /// </summary>
        public event EventHandler<ServiceLostEventArgs> AgentLost;

        public event EventHandler<StateChangeEventArgs> AgentStateChanged;

        /// <summary>
        /// Constructor
        /// </summary>
        public AgentCollection(IAgentFactory agentFactory)
        {
            Guard.ArgumentNotNull(agentFactory, "agentFactory");
            m_agentFactory = agentFactory;
        }

        /// <summary>
        /// Free all agents from memory
        /// </summary>
        public void Clear()
        {
            List<AgentInfo> agents;
            // The snapshot is taken and the dictionary emptied in one locked step, so no lookup
            // sees a half-cleared collection.
            lock (m_agents)
            {
                agents = m_agents.Values.ToList();
                m_agents.Clear();
            }

            // Runs outside the lock; DeleteAgent's own Remove finds nothing, since the entry is
            // already gone.
            agents.ForEach(DeleteAgent);
            // Raised only after every agent has been deleted; DeleteAgent has already detached the
            // agents' own handlers, so these are the only lost events Clear produces.
            agents.ForEach(agentInfo => AgentLost.Raise(this, new ServiceLostEventArgs(agentInfo.Uri, ServiceLostReason.ServiceUnregistered)));
        }


        /// <summary>
        /// Creates a new agent for the specified server.
        /// </summary>
        public async Task CreateAgentAsync(AgentServer agentServer, AgentConfiguration agentConfig)
        {
            Guard.ArgumentNotNull(agentServer, "agentServer");
            Guard.ArgumentNotNull(agentConfig, "agentConfig");

            AgentInfo agentInfo = null;
            string agentUri;
            try
            {
                // The duplicate check below uses this URI, which is derived from the server id.
                agentUri = AgentInfo.GetAgentUri(agentServer.Id);
                lock (m_agents)
                {
                    if (m_agents.ContainsKey(agentUri))
                    {
                        // A duplicate request is logged and ignored rather than treated as an
                        // error.
                        Logger.TraceWarning("Did not create agent {0} on server {1}({2}). It is already in the list.", agentUri, agentServer.Name, agentServer.Id);
                        return;
                    }

                    // Created and added inside the same lock as the existence check, so two
                    // concurrent calls for one server cannot both add an entry.
                    agentInfo = new AgentInfo(agentUri, agentServer, agentConfig, m_agentFactory);
                    m_agents.Add(agentInfo.Uri, agentInfo);
                }

                // Handlers are attached only after the entry is in the dictionary and the lock is
                // released.
                agentInfo.AgentLost += OnAgentLost;
                agentInfo.StateChanged += OnAgentStateChanged;
            }
            catch (Exception ex)
            {
                // Logged, cleaned up if an AgentInfo already exists, then rethrown to the caller.
                Logger.TraceError(ex, "Failed to create an agent on {0}({1})", agentServer.Name, agentServer.Id);
                // Normally, we can deduce the state of the agent from the value of AgentInfo.AgentValue.
                // But in this case, the agentInfo is not pushed in the agents dictionary.
                // As a result, we delete the agentInfo if it was created.
                if (agentInfo != null)
                {
                    DeleteAgent(agentInfo);
                }
                // Rethrow ex so that we can support the GSpot to tell the caller about the exception.
                throw;
            }
            // Initialization sits outside the try, so an exception here reaches the caller without
            // DeleteAgent and leaves the entry registered.
            await agentInfo.InitializeAgentAsync();
        }

        /// <summary>
        /// Append important debug information to the sentinel debug window.
        /// </summary>
        /// <param name="sb">stringbuilder param</param>
        public void GetDebugStatus(StringBuilder sb)
        {
            List<Lantedor.Media.Gateway.Agent.IMediaGatewayAgent> agents;
            lock (m_agents)
            {
                // Writes a header with the agent count and a comma-separated list of server names.
                sb.AppendLine("{0} servers\r\n\t({1})\r\n", m_agents.Count, m_agents.Select(kvp => kvp.Value.ServerName).StringJoin(", "));
                // Agents whose Agent proxy is null are skipped and get no status line.
                agents = m_agents.Select(kvp => kvp.Value).Select(agentInfo => agentInfo.Agent).Where(agentInterface => agentInterface != null).ToList();
            }

            // All status requests are started together, outside the lock, so slow agents do not
            // hold it.
            List<Task<string>> statusTasks = agents.Select(x => x.GetAgentStatusAsync()).ToList();
            try
            {
                // Blocks the caller until every request finishes. WaitAll throws if any task
                // fails; that exception is discarded so each task's own outcome is reported below.
                Task.WaitAll(statusTasks.ToArray());
            }
            catch (Exception) { /* Exception should be handled below */ }
            foreach (Task<string> statusTask in statusTasks)
            {
                string agentStatus;
                try
                {
                    // Reading Result on a faulted task throws, which sends that task into the
                    // catch below.
                    agentStatus = statusTask.Result;
                }
                catch (Exception ex)
                {
                    // A socket failure becomes a short unreachable message with its error code;
                    // any other failure is written out in full.
                    if (ex.GetDeepestException() is SocketException socketException)
                    {
                        agentStatus = string.Format("Agent is unreachable for status report.\r\n{0}\r\nError code: {1}", socketException.Message, socketException.SocketErrorCode);
                    }
                    else
                    {
                        agentStatus = "The agent status request ended up throwing the following exception:\r\n" + ex.ToString();
                    }
                }
                sb.AppendLine(agentStatus);
            }
        }

        /// <summary>
        /// Returns the servers that currently have agents.
        /// </summary>
        /// <returns></returns>
        public List<Guid> GetServers()
        {
            lock (m_agents)
            {
                // Returns a new list with one server id per registered agent, so callers can
                // enumerate it without the lock.
                return m_agents.Values.Select(agentInfo => agentInfo.ServerId).ToList();
            }
        }

        /// <summary>
        /// Sends a diagnostic request to all the agents.
        /// </summary>
        public void DiagnoseAgents(DiagnosticResponse response)
        {
            // Each agent gives one of three outcomes: not running adds one failure item; listening
            // adds two success items, for the RTSP and HTTP ports; otherwise it adds two failure
            // items for those ports. An empty collection adds nothing.
            lock (m_agents)
            {
                foreach (AgentInfo agentInfo in m_agents.Values)
                {
                    if (!agentInfo.IsRunning)
                    {
                        // Localized format string filled with the server name and its default
                        // private address.
                        string message = string.Format(TLanguage.GetString(6836), string.Format("{0} ({1})", agentInfo.ServerName, agentInfo.Configuration.EndPoints.DefaultPrivateAddress));
                        response.LogItems.Add(new DiagnosticLogItem(message, Result.Failure, ""));
                    }
                    else if (agentInfo.IsListening)
                    {
                        string message = string.Format(TLanguage.GetString(6828), agentInfo.Configuration.EndPoints.RtspPort);
                        message = string.Format("{0} : {1}", agentInfo.ServerName, message);
                        response.LogItems.Add(new DiagnosticLogItem(message, Result.Successful, ""));

                        message = string.Format(TLanguage.GetString(12552), agentInfo.Configuration.EndPoints.HttpPort);
                        message = string.Format("{0} : {1}", agentInfo.ServerName, message);
                        response.LogItems.Add(new DiagnosticLogItem(message, Result.Successful, ""));
                    }
                    else
                    {
                        string message = string.Format(TLanguage.GetString(6829), agentInfo.Configuration.EndPoints.RtspPort);
                        message = string.Format("{0} : {1}", agentInfo.ServerName, message);
                        response.LogItems.Add(new DiagnosticLogItem(message, Result.Failure, ""));

                        message = string.Format(TLanguage.GetString(12551), agentInfo.Configuration.EndPoints.HttpPort);
                        message = string.Format("{0} : {1}", agentInfo.ServerName, message);
                        response.LogItems.Add(new DiagnosticLogItem(message, Result.Failure, ""));
                    }
                }
            }
        }

        /// <summary>
        /// Called when the agent notifies that it is listening on the specified addresses.
        /// </summary>
        public void SetServerListening(string agentUri, AgentIpEndPoints endPoints)
        {
            lock (m_agents)
            {
                AgentInfo agentInfo;
                // An unknown URI is logged and ignored here, whereas the indexer-based methods
                // throw.
                if (!m_agents.TryGetValue(agentUri, out agentInfo))
                {
                    Logger.TraceInformation("SetServerListening from {0} failed since agent uri cannot be found", agentUri);
                    return;
                }

                agentInfo.SetListeningAdresses(endPoints);
            }
        }

        /// <summary>
        /// Deletes an agent from memory
        /// </summary>
        private void DeleteAgent(AgentInfo agentInfo)
        {
            // Called by Clear after the entry is already removed, and by CreateAgentAsync when
            // creation fails.
            Lantedor.Guard.ArgumentNotNull(agentInfo, "agentInfo");

            try
            {
                lock (m_agents)
                {
                    // Removing an absent key is a no-op, so a repeated delete is harmless.
                    m_agents.Remove(agentInfo.Uri);
                }

                // Remove known agents
                agentInfo.AgentLost -= OnAgentLost;
                // Detached before DestroyAgent, so lost or state events raised during teardown are
                // not forwarded by this collection.
                agentInfo.StateChanged -= OnAgentStateChanged;

                agentInfo.DestroyAgent();
                agentInfo.Dispose();
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so Clear continues with the remaining agents
                // and CreateAgentAsync still rethrows its original exception.
                Logger.TraceWarning(ex, "Failed to delete agent {0}/{1} on server {2} ({3})...",
                    agentInfo.Configuration.EndPoints.DefaultPrivateAddress, agentInfo.Uri, agentInfo.ServerName, agentInfo.ServerId);
            }
        }

        #region Agent Event Handlers

        /// <summary>
        /// The agent is lost, reset the server link
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="serviceLostEventArgs"></param>
        void OnAgentLost(object sender, ServiceLostEventArgs serviceLostEventArgs)
        {
            Logger.TraceInformation("Agent {0} lost", serviceLostEventArgs.ServiceUri);
            // Re-raised with the collection as sender and the original arguments unchanged.
            AgentLost.Raise(this, serviceLostEventArgs);
        }

        void OnAgentStateChanged(object sender, StateChangeEventArgs e)
        {
            AgentStateChanged.Raise(this, e);
        }
        #endregion Agent Event Handlers

        public void AddServerConnection(string agentUri, StreamRequest streamRequest, StringId<SessionId> sessionId)
        {
            lock (m_agents)
            {
                // Throws KeyNotFoundException for an unknown URI; the call runs under the lock, so
                // it is serialized with all other collection operations.
                m_agents[agentUri].AddServerConnection(streamRequest, sessionId);
            }
        }

        public void RemoveServerConnection(string agentUri, StreamRequest streamRequest, StringId<SessionId> sessionId)
        {
            lock (m_agents)
            {
                m_agents[agentUri].RemoveServerConnection(streamRequest, sessionId);
            }
        }

        /// <summary>
        /// Asynchronously returns a Uri to the agent to be redirected to.
        /// </summary>
        /// <param name="agentUri">The requested agent</param>
        /// <param name="cameraId">Requested camera for viewing</param>
        /// <param name="addressFamily">The addres family of the request</param>
        /// <param name="protocol">The protocol of the request</param>
        /// <param name="streamUsage">The purpose of the request</param>
        /// <returns>The server the agent to be redirected to</returns>
        public AgentIpEndPoints RedirectRequest(string agentUri, Guid? cameraId, AddressFamily addressFamily, CommunicationProtocol protocol, RequestedStreamUsage streamUsage)
        {
            lock (m_agents)
            {
                // The agent that received the request; this throws if its URI is not registered.
                var initial = m_agents[agentUri];

                // With load balancing disabled, the request always stays on the receiving agent.
                if (RoleStaticConfiguration.Instance.DisableLoadBalancing)
                {
                    Logger.TraceInformation("Load balancing is disabled.");
                    return initial.Configuration.EndPoints;
                }

                // With one or no other agent there is nothing to balance across.
                if (m_agents.Count <= 1)
                {
                    Logger.Info?.Trace(new TraceEntry($"Request not redirected (not enough servers) from {initial.ResolveIpEndPoint(protocol)} : {cameraId} ")
                        .SetDetailedMessage(initial.Configuration.EndPoints?.ToString()));
                    return initial.Configuration.EndPoints;
                }

                // Candidates can include the receiving agent itself, and are kept in dictionary
                // order.
                var agentsWithRightAddressFamily = m_agents.Values.Where(a => a.SupportsAddressFamily(addressFamily)).ToList();
                var listeningAgentWithRightAddressFamily = agentsWithRightAddressFamily.Where(a => a.IsListening).ToList();

                // For anything but playback with a known camera, the first listening agent that
                // accepts the camera is chosen, before any load comparison.
                if (streamUsage != RequestedStreamUsage.Playback && cameraId != null)
                {
                    // Look for a server that might already have a camera connection since we don't want to have a delay switching servers.
                    // Only applicable for "live" stream usage.
                    var agent = listeningAgentWithRightAddressFamily.FirstOrDefault(agent1 => agent1.AcceptRedirection(cameraId.Value, streamUsage));
                    if (agent != null)
                    {
                        Logger.TraceInformation("Request redirected to existing connection from {0} -> {1} : {2} ",
                            initial.ResolveIpEndPoint(protocol), agent.ResolveIpEndPoint(protocol), cameraId);
                        return agent.Configuration.EndPoints;
                    }
                }

                List<AgentInfo> tmp;
                if (listeningAgentWithRightAddressFamily.Any())
                {
                    Logger.Info?.Trace(string.Format("Load balancing on {0} listening agents.", listeningAgentWithRightAddressFamily.Count));
                    // Sorted ascending by InputStreamCount; OrderBy is stable, so ties keep
                    // dictionary order.
                    tmp = listeningAgentWithRightAddressFamily.OrderBy(x => x.InputStreamCount).ToList();
                }
                else if (agentsWithRightAddressFamily.Any())
                {
                    Logger.Info?.Trace("None of the agents is listening. Load balancing on all available.");
                    // Non-listening agents are used only when no listening agent supports the
                    // address family.
                    tmp = agentsWithRightAddressFamily.OrderBy(x => x.InputStreamCount).ToList();
                }
                else
                {
                    Logger.Warning?.Trace(string.Format("None of the {0} agents can support the request for address family {1}. Using local agent.", m_agents.Count, addressFamily));
                    // No agent supports the family, so the receiving agent handles the request.
                    return initial.Configuration.EndPoints;
                }

                int minimum = tmp.First().InputStreamCount;
                // Redirects only when counts differ and the receiving agent is busier than the
                // least loaded one. Example: counts 3, 1 and 3 with the receiving agent at 3 give
                // distinct values {1,3} and 3 > 1, so the agent with 1 is picked; with all at 2
                // the request stays.
                if (tmp.Select(x => x.InputStreamCount).Distinct().Count() > 1 && initial.InputStreamCount > minimum)
                {
                    AgentInfo successor = tmp.First();
                    if (successor != initial)
                    {
                        Logger.TraceInformation("Request redirected to less busy server from {0} -> {1} : {2} ",
                            initial.ResolveIpEndPoint(protocol), successor.ResolveIpEndPoint(protocol), cameraId);
                        return successor.Configuration.EndPoints;
                    }
                }

                Logger.TraceInformation("Request not redirected from {0} : {1} ", initial.ResolveIpEndPoint(protocol), cameraId.ToString());
                return initial.Configuration.EndPoints;
            }
        }
    }
}
