/*
 * Creates and destroys the media gateway agent service on a given server through the service
 * portal. Each call builds a host proxy from the server id. The agent is hosted in a fixed, named
 * service domain. A lost-notification handler is attached only when the service is newly created
 * and detached before the domain is destroyed.
 */
using System;
using Lantedor.Media.Gateway.Agent;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.ServiceInterfaces;

namespace Lantedor.Media.Gateway.Role
{
    /// <summary>
    /// Default implementation of the Agent factory
    /// </summary>
    internal class AgentFactory : IAgentFactory
    {
        private const string ProcessName = "Lantedor.MediaGateway";
        internal const string DomainName = "MediaGateway";
        internal const string FriendlyName = "MediaGateway";

        private readonly IServicePortal m_servicePortal;
        /// <summary>
        /// Exposed through CreationDelay.
        /// </summary>
        private static readonly TimeSpan s_retryDelay = TimeSpan.FromSeconds(30);
        /// <summary>
        /// One descriptor shared by all servers: the named domain, one app domain per service, in
        /// the named process.
        /// </summary>
        private static readonly ServiceDomainCreationInfo s_agentDomainInfo = new ServiceDomainCreationInfo(AssemblySet.DefaultId,
            DomainName, LoadingStrategyType.AppDomainPerService, ProcessName);

        public TimeSpan CreationDelay => s_retryDelay;

        public AgentFactory(IServicePortal servicePortal)
        {
            m_servicePortal = servicePortal;
        }

        public IMediaGatewayAgent CreateAgent(Guid serverId, EventHandler<ServiceLostEventArgs> onAgentLost, out bool created)
        {
            var serverHostProxy = m_servicePortal.CreateServiceHostProxy(Lantedor.ServiceModel.GSpot.GSpotProtocol.CreateUri(serverId.ToString()));
            // Returns the existing agent with created set to false when the service already runs
            // on that server.
            created = serverHostProxy.CreateServiceIfNotExist<MediaGatewayAgent, IMediaGatewayAgent>(s_agentDomainInfo, FriendlyName, out IMediaGatewayAgent agent);
            // The request timeout is set on the proxy whether or not the service was newly
            // created.
            ServiceProxy.SetRequestTimeout(agent, 60 * 1000);

            if (created)
            {
                // An already existing agent gets no lost handler from this call.
                ServiceProxy.SubscribeServiceLost(agent, onAgentLost);
            }
            return agent;
        }

        public void DestroyAgent(Guid serverId, IMediaGatewayAgent agent, EventHandler<ServiceLostEventArgs> onAgentLost)
        {
            try
            {
                // Detached first, so destroying the domain does not trigger the caller's lost
                // handler through this subscription.
                ServiceProxy.UnsubscribeServiceLost(agent, onAgentLost);

                var serverHostProxy = m_servicePortal.CreateServiceHostProxy(Lantedor.ServiceModel.GSpot.GSpotProtocol.CreateUri(serverId.ToString()));

                // Destroys the whole named domain on that server, not just the agent proxy.
                serverHostProxy.DestroyServiceDomain(DomainName);
            }
            catch (Exception)
            {  // ignore the exceptions if the server is already gone or permmision issue.
            }
        }
    }
}
