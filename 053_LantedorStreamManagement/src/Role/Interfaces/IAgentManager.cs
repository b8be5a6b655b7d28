using System;
using System.Collections.Generic;
using Lantedor.StreamManagement.Common;
using Lantedor.Concurrency;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Interfaces;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;

namespace Lantedor.StreamManagement.Role.Interfaces
{
    /// <summary>
    /// Defines an interface for agent manager.
    /// </summary>
    public interface IAgentManager : IDisposable
    {
        /// <summary>
        /// Gets the IP information for next hop.
        /// </summary>
        /// <param name="streamRouteRequest">Initial route request<see cref="IStreamRouteRequest"/></param>
        /// <param name="inSubRoute">Sub route from selected route.</param>
        /// <param name="requestedTransport">Requested transport.</param>
        /// <param name="selectedLantedorServers">list of LantedorServer associated with nodes of the route. Robustness<see cref="AgentController.SelectBestLantedorServer"/></param>
        /// <param name="rootServerId">LantedorServer id of the first node of the sub-route. This is not the first node of the route, but it is the start of sub route</param>
        /// <returns>stream redirection information.</returns>
        IEnumerator<IContinuation> GetRedirectInfo(IStreamRouteRequest streamRouteRequest, StreamSubRoute inSubRoute, NetworkTransports requestedTransport, IDictionary<Guid, LantedorServer> selectedLantedorServers, Guid rootServerId);


        /// <summary>
        /// Gets the content of the agent bank in XML format.
        /// </summary>
        /// <returns>Returns the content of the agent bank in XML format.</returns> 
        string GetXmlStatus();

        /// <summary>
        /// Gets or set the load balancing algorithm
        /// </summary>
        ILoadBalancingAlgorithm LoadBalancingAlgorithm { get; set; }

        /// <summary>
        /// Gets or set the agent cache
        /// </summary>
        IAgentCache AgentCache { get; set; }

        /// <summary>
        /// Gets the best supported transport
        /// </summary>
        /// <param name="transport">The transport to pickup</param>
        NetworkTransports GetBestTransport(NetworkTransports transport);

        /// <summary>
        /// Initializes Lantedor Server.
        /// </summary>
        /// <param name="lantedorServers">List Lantedor Server</param>
        void InitializeServers(IEnumerable<LantedorServer> lantedorServers);

        /// <summary>
        /// Stops agents
        /// </summary>
        /// <param name="agentIds">Agent ids to stop</param>
        /// <remarks>Does nothing if agentIds is null or 0<see cref="Guid"/> agent is not know yet.</remarks>
        void StopAgents(IEnumerable<Guid> agentIds);

        /// <summary>
        /// Sets up a route for a particular request.
        /// </summary>
        /// <param name="streamRouteRequest">Initial route request<see cref="IStreamRouteRequest"/></param>
        /// <param name="streamRoute">The selected stream route for the initial route request.</param>
        /// <returns>IEnumerator&lt;IContinuation&gt;</returns>
        IEnumerator<IContinuation> SetupRouteAsync(IStreamRouteRequest streamRouteRequest, IStreamRoute streamRoute);
    }
}
