using System;
using Lantedor.Media.Gateway.Agent;
using Lantedor.ServiceModel;

namespace Lantedor.Media.Gateway.Role
{
    /// <summary>
    /// Interface of the agent factory.
    /// </summary>
    interface IAgentFactory
    {
        /// <summary>
        /// Returns the agent's creation delay.
        /// </summary>
        TimeSpan CreationDelay { get; }

        /// <summary>
        /// Creates a new agent client.
        /// </summary>
        /// <param name="serverId">The agent server id.</param>
        /// <param name="onAgentLost">The method to be called if the channel to the agent is lost.</param>
        /// <param name="created">True if the agent was created otherwise false.</param>
        /// <returns>The agent proxy.</returns>
        IMediaGatewayAgent CreateAgent(Guid serverId, EventHandler<ServiceLostEventArgs> onAgentLost, out bool created);

        /// <summary>
        /// Uninitialize and destroy the agent.
        /// </summary>
        /// <param name="serverId">The agent server id.</param>
        /// <param name="agent">The agent proxy.</param>
        /// <param name="onAgentLost">The method attached to the on lost agent event.</param>
        void DestroyAgent(Guid serverId, IMediaGatewayAgent agent, EventHandler<ServiceLostEventArgs> onAgentLost);
    }
}
