using Lantedor.ServiceModel.Publishing;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.Interfaces;
using System;

namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Provides an entry point for the management of:
    /// <list type="bullet">
    /// <item>
    /// <term>Configuration</term>
    /// <description> It is declined in two sort of configurations:
    /// <list type="bullet">
    /// <item>
    /// <term>Static</term>
    /// <description>Static network configuration such as subnets and routes is received from stream locator service. Stream locator service reads information from database and pushes it to the system. </description></item>
    /// <item><term>Dynamic</term><description>Every configuration regarding streams and Lantedor Servers is received from stream owners and from redirector service.</description></item>
    /// </list></description>
    /// </item>
    /// <item>
    /// <term>Route</term>
    /// <description>This manage stream route resolving and route creation.</description>
    /// </item>
    /// <item>
    /// <term>Agent</term>
    /// <description>This manage agents on Lantedor Servers.</description>
    /// </item>
    /// </list>
    /// </summary>
    public interface IStreamManagementContext : IDisposable
    {
        /// <summary>
        /// Gets the configuration manager
        /// </summary>
        IConfigurationManager ConfigurationManager { get; }

        /// <summary>
        /// Gets the agent manager
        /// </summary>
        IAgentManager AgentManager { get; }

        /// <summary>
        /// Gets the SDP resolver
        /// </summary>
        ISdpResolver SdpResolver { get; }

        /// <summary>
        /// Gets the data access
        /// </summary>
        IDataAccess DataAccess { get; }

        /// <summary>
        /// Gets the agent configuration provider
        /// </summary>
        /// <remarks>
        /// Do not instantiate yourself but let the <see cref="StreamManagementContext"/> do it for you.
        /// </remarks>
        IAgentConfigurationProvider AgentConfigurationProvider { get; }

        /// <summary>
        /// Gets the static configuration provider
        /// </summary>
        IStaticConfigurationProvider StaticConfigurationProvider { get; }

        /// <summary>
        /// Gets the stream configuration provider
        /// </summary>
        /// <remarks>
        /// Do not instantiate yourself but let the <see cref="StreamManagementContext"/> do it for you.
        /// </remarks>
        IStreamConfigurationProvider StreamConfigurationProvider { get; }

        /// <summary>
        /// Gets the Lantedor Server controller
        /// </summary>
        ILantedorServerController LantedorServerController { get; }

        /// <summary>
        /// Gets the role login id
        /// </summary>
        Guid RoleId { get; }

        /// <summary>
        /// Gets the singleton ServiceDomain of this process.
        /// </summary>
        /// <remarks>
        /// To ensure proper reconnection, all WCF services must be hosted in the proper service domain.
        /// </remarks>
        ServiceDomain ServiceDomain { get; }

        /// <summary>
        /// Gets the stream consumer interface that manages incoming request from StreamConsumer
        /// </summary>
        IStreamConsumerInterface StreamConsumerInterface { get; }

        /// <summary>
        /// Gets the stream route resolver
        /// </summary>
        /// <remarks>
        /// Do not instantiate yourself but let the <see cref="StreamManagementContext"/> do it for you.
        /// </remarks>
        IStreamRouteResolver StreamRouteResolver { get; }
    }
}
