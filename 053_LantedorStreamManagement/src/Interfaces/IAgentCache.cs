using Lantedor.StreamManagement.EventArgs;
using Lantedor.StreamManagement.Role.DataLayer;
using System;
using System.Net;

namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Provides an interface to the cache for the stream filter agents
    /// </summary>
    public interface IAgentCache
    {
        /// <summary>
        /// Raised when an agent cached location is changed
        /// </summary>
        event EventHandler<AgentLocationModifiedEventArgs> AgentLocationModified;

        /// <summary>
        /// Tries to get an agent for a particular output stream Uri on a specific subnet
        /// </summary>
        /// <param name="outputtedStreamUri">The outputted stream by this agent</param>
        /// <param name="subnet">Subnet that stream can be accessed from</param>
        /// <param name="agent">The found agent</param>
        bool TryGetAgent(string outputtedStreamUri, Guid subnet, out StreamFilterAgent agent);

        /// <summary>
        /// Updates a cached agent
        /// </summary>
        /// <param name="outputtedStreamUri">The outputted stream url</param>
        /// <param name="subnet">Subnet that stream can be accessed from</param>
        /// <param name="lantedorServer">The Lantedor Server that uses the agent</param>
        /// <param name="lantedorServiceId">Service id of the Lantedor Server to update</param>
        /// <param name="notifyUpdateIfNeeded">True to notify seeker if there is an update in IpAddress and Port of agent after update.<br/>
        ///                                    Ignored in the sense that the event is always raised if there is an update since it remedies a bug where consumers keep old listening port.</param>
        /// <param name="multicastAddress">The multicast address of the agent to update</param>
        /// <returns>The updated agent, null if doesn't exist</returns>
        StreamFilterAgent UpdateAgent(string outputtedStreamUri, Guid subnet, Guid lantedorServer, string lantedorServiceId, bool notifyUpdateIfNeeded, IPEndPoint multicastAddress);
    }
}
