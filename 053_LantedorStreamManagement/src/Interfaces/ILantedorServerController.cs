using Lantedor.Concurrency;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.Interfaces;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;

namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Provides an interface to access LantedorServer available in the system.
    /// </summary>
    public interface ILantedorServerController : ILantedorServerAvailabilityGetter, IDisposable
    {
        /// <summary>
        /// Occurs when Lantedor Servers availability changed.
        /// </summary>
        event EventHandler<StreamManagement.Role.EventArgs.LantedorServerAvailableEventArgs> LantedorServersAvailable;

        /// <summary>
        /// Initializes Lantedor Server.
        /// </summary>
        /// <param name="lantedorServers">List Lantedor Server</param>
        void InitializeServers(IEnumerable<LantedorServer> lantedorServers);

        /// <summary>
        /// Initializes an agent on a specific Lantedor Server.
        /// </summary>
        /// <param name="lantedorServer">The lantedor server where to create the agent.</param>
        /// <param name="lantedorServiceId">Service id of the Lantedor Server where the agent is to be made</param>
        /// <param name="multicastEndPoint">Multicast end point assigned to this agent.</param>
        /// <param name="filterInputs">Filter input.</param>
        IEnumerator<IContinuation> InitializeAgentAsync(LantedorServer lantedorServer, string lantedorServiceId, StreamFilterNode streamFilterNode, IPEndPoint multicastEndPoint, Dictionary<int, IRedirectorInputInfo> filterInputs, bool secureComm, string originalUri);

        /// <summary>
        /// Updates an agent on a specific Lantedor Server.
        /// </summary>
        Task UpdateAgentAsync(LantedorServer lantedorServer);

        /// <summary>
        /// Stops all managed agents.
        /// </summary>
        /// <param name="lantedorServers">The Lantedor Server where agents are hosted.</param>
        void StopAgents(IEnumerable<LantedorServer> lantedorServers);

        /// <summary>
        /// Gets all agent controllers status
        /// </summary>
        /// <param name="lantedorServers">List of Lantedor Server</param>
        /// <returns>Xml status</returns>
        string GetXmlStatus(IList<LantedorServer> lantedorServers);

        /// <summary>
        /// Asynchronously stops agent
        /// </summary>
        /// <param name="lantedorServer">Lantedor server</param>
        /// <param name="lantedorServiceId">Service id of the Lantedor Server</param>
        /// <param name="callback">The async callback</param>
        /// <param name="context">The context</param>
        /// <returns>The async result</returns>
        IAsyncResult BeginStopAgent(LantedorServer lantedorServer, string lantedorServiceId, AsyncCallback callback, object context);

        /// <summary>
        /// Ends the asynchronous stopping of an agent
        /// </summary>
        /// <param name="asyncResult">The async result</param>
        void EndStopAgent(IAsyncResult asyncResult);

        /// <summary>
        /// Gets event raised when at least one Gsoap server is available.
        /// </summary>
        event EventHandler LantedorServerAvailabilityUpdated;
    }
}
