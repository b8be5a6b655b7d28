/*
 * Holds diagnostic snapshots of stream route resolution. A RouteRequestStatus records a consumer's
 * request, the resolved route, the stream returned to the consumer and one AgentSetupStatus per
 * server and service, and renders them as sectioned, indented text. MediaRouterStatus keeps the
 * newest ten route request statuses and the newest ten stop-redirection events in static queues
 * for later reading. A client IP filter, IPAddress.Any when unset, limits which route requests are
 * recorded and returned. AddRouteRequestStatusError marks a status as failed before recording it.
 */
using Lantedor.Net.Streaming;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Interfaces;
using Lantedor.StreamManagement.Role.AgentManagement;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;
using Lantedor.Synergis.Common.Enumerations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace Lantedor.StreamManagement.Role.Diagnostics
{
    /// <summary>
    /// Outcome of setting up an agent on one server for one service: the server selection, the
    /// creation result, the filter node whose output stream is listed, and the redirector inputs
    /// keyed by id.
    /// </summary>
    public class AgentSetupStatus
    {
        public AgentSetupStatus(IAgentCreationStatus agentCreationStatus, LantedorServerInfo lantedorServerInfo, StreamFilterNode streamFilterNode, Dictionary<int, IRedirectorInputInfo> inputs)
        {
            AgentCreationStatus = agentCreationStatus;
            LantedorServerInfo = lantedorServerInfo;
            StreamFilterNode = streamFilterNode;
            Inputs = inputs;
        }

        public IAgentCreationStatus AgentCreationStatus { get; set; }
        public LantedorServerInfo LantedorServerInfo { get; set; }
        public StreamFilterNode StreamFilterNode { get; set; }
        public Dictionary<int, IRedirectorInputInfo> Inputs { get; set; }

        public override string ToString()
        {
            var status = new StringBuilder();
            // Each line is a label padded to a column, then the value, ending in CRLF; multi-line
            // values such as address lists are joined with CRLF and passed through Tabify.
            status.AppendFormat("LantedorServer:       {0}\r\n", LantedorServerInfo.LantedorServer.Id);
            status.AppendFormat("Subnet:              {0}\r\n", LantedorServerInfo.LantedorServer.Subnet);
            status.AppendFormat("PublicAddress:       {0}\r\n", LantedorServerInfo.LantedorServer.PublicEndPoint);
            status.AppendFormat("PrivateAddresses:\r\n{0}\r\n", string.Join("\r\n", LantedorServerInfo.LantedorServer.PrivateAddressList.Addresses).Tabify());
            status.AppendFormat("RtspPort:            {0}\r\n", LantedorServerInfo.LantedorServer.RtspPort);
            status.AppendFormat("ServiceId:           {0}\r\n", LantedorServerInfo.LantedorServiceId);
            status.AppendFormat("ServerSelection:     {0}\r\n", LantedorServerInfo.SelectionReason);
            status.AppendFormat("NewService:          {0}\r\n", LantedorServerInfo.IsNewLantedorService ? "Yes" : "No");
            status.AppendFormat("Creation:            {0}\r\n", AgentCreationStatus.Result);
            // The error description is printed only when creation ended in
            // AgentCreationResult.Error.
            if (AgentCreationStatus.Result == AgentCreationResult.Error)
            {
                status.AppendFormat("CreationError:       {0}\r\n", AgentCreationStatus.ErrorDescritption);
            }

            status.AppendFormat("Output:              {0}\r\n", StreamFilterNode.OutputtedFusionStream);
            status.AppendFormat("Inputs:\r\n");
            foreach (var input in Inputs)
            {
                status.AppendFormat("\tId:          {0}\r\n", input.Key);
                status.AppendFormat("\tStreamUri:   {0}\r\n", input.Value.FusionStreamUri);
                // Every endpoint of the input's stream URI goes on its own line, passed to Tabify
                // with 2 so the list sits below the tab-indented input fields.
                status.AppendFormat("\tEndPoints:\r\n{0}\r\n", string.Join("\r\n", input.Value.FusionStreamUri.AllEndPoints).Tabify(2));
                status.AppendFormat("\tTransport:   {0}\r\n", input.Value.Transport);
            }

            return status.ToString();
        }
    }

    internal static class MediaRouterStatus
    {
        /// <summary>
        /// IPAddress.Any turns filtering off; any other address limits recording and reading to
        /// requests whose ConsumerPrivateAddress equals it.
        /// </summary>
        public static IPAddress ClientIPFilter { get; set; }
        public static bool IsFiltered => ClientIPFilter.Equals(IPAddress.Any) == false;

        private static readonly Queue<RouteRequestStatus> s_routeRequests;
        /// <summary>
        /// The same cap of 10 applies to both the route request queue and the stop-redirection
        /// queue.
        /// </summary>
        private const int MaxRequestCount = 10;

        private static readonly Queue<StopRedirectionEvent> s_stopRedirectionEvents;

        static MediaRouterStatus()
        {
            s_routeRequests = new Queue<RouteRequestStatus>();
            ClientIPFilter = IPAddress.Any;
            s_stopRedirectionEvents = new Queue<StopRedirectionEvent>();
        }

        internal static void AddRouteRequestStatus(RouteRequestStatus status)
        {
            // The queue itself is the lock object, so concurrent writers cannot both see Count at
            // 10 and both dequeue.
            lock(s_routeRequests)
            {
                //Keep only the latest MaxRequestCount requests
                if(s_routeRequests.Count == MaxRequestCount && (ClientIPFilter.Equals(IPAddress.Any) || ClientIPFilter.Equals(status.Request.ConsumerPrivateAddress)))
                {
                    s_routeRequests.Dequeue();
                }

                if(ClientIPFilter.Equals(IPAddress.Any) || ClientIPFilter.Equals(status.Request.ConsumerPrivateAddress))
                {
                    s_routeRequests.Enqueue(status);
                }
            }
        }

        /// <summary>
        /// Returns a new list, so callers can enumerate it while new statuses are queued.
        /// </summary>
        internal static List<RouteRequestStatus> GetLastRouteRequests()
        {
            if(ClientIPFilter.Equals(IPAddress.Any))
            {
                return new List<RouteRequestStatus>(s_routeRequests);
            }
            else
            {
                // Filtering again on read matters because the queue may hold statuses recorded
                // while the filter was Any or set to another address.
                return new List<RouteRequestStatus>(s_routeRequests.Where(o => ClientIPFilter.Equals(o.Request.ConsumerPrivateAddress)));
            }
        }

        public static List<StopRedirectionEvent> GetStopRedirectionEvents()
        {
            return new List<StopRedirectionEvent>(s_stopRedirectionEvents);
        }

        /// <summary>
        /// Keeps the newest ten events by dropping the oldest once ten are stored; the client IP
        /// filter does not apply here.
        /// </summary>
        public static void AddStopRedirectionEvent(Guid oldLantedorServer, Guid newLantedorServer, string lantedorServiceId)
        {
            if(s_stopRedirectionEvents.Count >= MaxRequestCount)
            {
                s_stopRedirectionEvents.Dequeue();
            }

            // The event's Timestamp and Success come from its constructor, not from this call.
            s_stopRedirectionEvents.Enqueue(new StopRedirectionEvent() { OldLantedorServer = oldLantedorServer, NewLantedorServer = newLantedorServer, LantedorServiceId = lantedorServiceId });
        }

        public static void AddRouteRequestStatusError(RouteRequestStatus status, string description)
        {
            // The error is set first, so the queued status already carries Success false and the
            // description.
            status.SetError(description);
            AddRouteRequestStatus(status);
        }
    }

    /// <summary>
    /// Records one move of a service from an old server to a new one; the constructor stamps local
    /// time and Success true, and ToString leaves Success out.
    /// </summary>
    internal class StopRedirectionEvent
    {
        public DateTime Timestamp { get; set; }
        public Guid OldLantedorServer { get; set; }
        public Guid NewLantedorServer { get; set; }
        public string LantedorServiceId { get; set; }
        public bool Success { get; set; }

        public StopRedirectionEvent()
        {
            Timestamp = DateTime.Now;
            Success = true;
        }

        public override string ToString()
        {
            var status = new StringBuilder();
            status.AppendFormat("When:                {0}\r\n", Timestamp);
            status.AppendFormat("OldLantedorServer:    {0}\r\n", OldLantedorServer);
            status.AppendFormat("NewLantedorServer:    {0}\r\n", NewLantedorServer);
            status.AppendFormat("LantedorServiceId:    {0}\r\n", LantedorServiceId);

            return status.ToString();
        }
    }

    /// <summary>
    /// Diagnostic record for one route request; ToString is the form read by the diagnostic output,
    /// so every field set here shows up there.
    /// </summary>
    public class RouteRequestStatus
    {
        public bool FromCache { get; set; }
        public IStreamRouteRequest Request { get; set; }
        public IStreamRoute Route { get; set; }
        public DateTime Timestamp { get; set; }
        public Dictionary<Group<Guid, string>, AgentSetupStatus> AgentSetupStatusList { get; set; }
        public bool Success { get; set; }
        public string ErrorDescription { get; set; }
        public ConsumerInputInfo ConsumerInput { get; set; }

        public RouteRequestStatus()
        {
            // Creates the agent map and a default consumer input, then ResetStatus sets Success
            // true, an empty error and the current local time.
            AgentSetupStatusList = new Dictionary<Group<Guid, string>, AgentSetupStatus>();
            ConsumerInput = new ConsumerInputInfo();
            ResetStatus();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the defaults exist before the request, route
        /// and cache flag are stored.
        /// </summary>
        public RouteRequestStatus(IStreamRouteRequest request, IStreamRoute route, bool fromCache) : this()
        {
            Request = request;
            Route = route;
            FromCache = fromCache;
        }

        public void AddAgentSetupStatus(AgentSetupStatus agentSetupStatus)
        {
            // ToString locks the same dictionary, so rendering never runs while an agent status is
            // being added.
            lock(AgentSetupStatusList)
            {
                // The key pairs server id with service id; a second status for the same pair
                // replaces the first.
                AgentSetupStatusList[new Group<Guid, string>(agentSetupStatus.LantedorServerInfo.LantedorServer.Id, agentSetupStatus.LantedorServerInfo.LantedorServiceId)] = agentSetupStatus;
            }
        }

        public void AddAgentSetupStatus(LantedorServerInfo lantedorServerInfo, IAgentCreationStatus agentCreationStatus, StreamFilterNode streamFilterNode, Dictionary<int, IRedirectorInputInfo> inputs)
        {
            AddAgentSetupStatus(new AgentSetupStatus(agentCreationStatus, lantedorServerInfo, streamFilterNode, inputs));
        }

        public void ResetStatus()
        {
            ErrorDescription = string.Empty;
            // Resetting also refreshes Timestamp, so a reused status is dated from its last reset.
            Timestamp = DateTime.Now;
            Success = true;
        }

        public void SetError(string description)
        {
            Success = false;
            ErrorDescription = description;
        }

        /// <summary>
        /// Replaces the whole consumer input; the certificate and security token are stored but
        /// ToString does not print them.
        /// </summary>
        public void SetConsumerInput(IFusionStreamUri fusionStreamUri, NetworkTransports transport, IPEndPoint multicastAddress, string certificate, string securityToken)
        {
            ConsumerInput = new ConsumerInputInfo
            {
                FusionStreamUri = fusionStreamUri,
                Transport = transport,
                MulticastAddress = multicastAddress,
                Certificate = certificate,
                SecurityToken = securityToken
            };
        }

        /// <summary>
        /// Sections in order: timestamp, request, error when Success is false, then, only when
        /// Route is set, the route with its cache flag, the response to the consumer and the agent
        /// statuses split by outcome.
        /// </summary>
        public override string ToString()
        {
            var status = new StringBuilder();
            status.AppendFormat("When:                {0}\r\n", Timestamp);
            status.AppendFormat("-----------------------------------\r\n");
            status.AppendFormat("Request\r\n");
            status.AppendFormat("-----------------------------------\r\n");
            status.AppendFormat("{0}\r\n", Request.ToString().Tabify());
            if (Success == false)
            {
                status.AppendFormat("-----------------------------------\r\n");
                status.AppendFormat("Error\r\n");
                status.AppendFormat("-----------------------------------\r\n");
                status.AppendFormat("{0}\r\n\r\n", ErrorDescription.Tabify());
            }
            // With no route, the consumer response and agent sections are left out even if agent
            // statuses were added.
            if (Route != null)
            {
                status.AppendFormat("-----------------------------------\r\n");
                status.AppendFormat("Resolved route\r\n");
                status.AppendFormat("-----------------------------------\r\n");
                status.AppendFormat("\tRouteFromCache:      {0} (note that the route is cached on a DESCRIBE request)\r\n", FromCache ? "Yes" : "No");
                status.AppendFormat("{0}\r\n", Route.ToString().Tabify());

                status.AppendFormat("-----------------------------------\r\n");
                status.AppendFormat("Response to consumer\r\n");
                status.AppendFormat("-----------------------------------\r\n");
                status.AppendFormat("\tStreamUri:   {0}\r\n", ConsumerInput.FusionStreamUri);
                status.AppendFormat("\tEndPoints:\r\n{0}\r\n", string.Join("\r\n", ConsumerInput.FusionStreamUri.AllEndPoints).Tabify(2));
                status.AppendFormat("\tTransport:   {0}\r\n", ConsumerInput.Transport);
                status.AppendFormat("\tMulticastIP: {0}\r\n", ConsumerInput.MulticastAddress);

                lock (AgentSetupStatusList)
                {
                    status.AppendFormat("-----------------------------------\r\n");
                    status.AppendFormat("Initialized LantedorServers\r\n");
                    status.AppendFormat("-----------------------------------\r\n");
                    // Both queries run lazily inside the lock and are each enumerated twice, once
                    // by Count and once by the loop that prints them.
                    var successCreations = AgentSetupStatusList.Values.Where(o => o.AgentCreationStatus.IsSucceeded);
                    var errorCreations = AgentSetupStatusList.Values.Where(o => o.AgentCreationStatus.IsSucceeded == false);

                    if (successCreations.Count() == 0)
                    {
                        status.AppendFormat("None\r\n");
                    }
                    foreach (var creationStatus in successCreations)
                    {
                        status.AppendFormat("-----------------------------------\r\n");
                        status.AppendFormat("{0}\r\n", creationStatus.ToString().Tabify());
                    }

                    status.AppendFormat("-----------------------------------\r\n");
                    status.AppendFormat("Invalid LantedorServers\r\n");
                    status.AppendFormat("-----------------------------------\r\n");

                    if (errorCreations.Count() == 0)
                    {
                        status.AppendFormat("\tNone\r\n");
                    }

                    foreach (var creationStatus in errorCreations)
                    {
                        status.AppendFormat("-----------------------------------\r\n");
                        status.AppendFormat("{0}\r\n", creationStatus.ToString().Tabify());
                    }
                }
            }

            return status.ToString();
        }

        public class ConsumerInputInfo
        {
            public IFusionStreamUri FusionStreamUri { get; set; }
            public NetworkTransports Transport { get; set; }
            public IPEndPoint MulticastAddress { get; set; }
            public string Certificate { get; set; }
            public string SecurityToken { get; set; }

            /// <summary>
            /// Defaults: FusionStreamUriBuilder.Empty, the Unknown transport and a multicast
            /// endpoint of IPAddress.Any with port 0, so ToString has values to print when
            /// SetConsumerInput was never called.
            /// </summary>
            public ConsumerInputInfo()
            {
                FusionStreamUri = FusionStreamUriBuilder.Empty;
                Transport = Sentinel.Common.Config.Enumerations.NetworkTransports.Unknown;
                MulticastAddress = new IPEndPoint(IPAddress.Any, 0);
            }
        }
    }
}
