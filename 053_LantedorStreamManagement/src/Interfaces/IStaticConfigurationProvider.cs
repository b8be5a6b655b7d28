using Lantedor.Concurrency;
using Lantedor.Data;
using Lantedor.StreamManagement.EventArgs;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.Interfaces;
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Provides an interface to get static configuration such as type of network used or network access point.
    /// </summary>
    public interface IStaticConfigurationProvider : IServerVersionProvider, IDisposable
    {
        /// <summary>
        /// Called when a Lantedor Server on the network has been modified.
        /// </summary>
        event EventHandler<EntityUpdatedEventArgs<LantedorServer>> LantedorServerUpdated;

        /// <summary>
        /// Called when a network route connecting two subnets has been modified.
        /// </summary>
        event EventHandler<EntityUpdatedEventArgs<NetworkRoute>> NetworkRouteUpdated;

        /// <summary>
        /// Called when a subnet has been modified.
        /// </summary>
        event EventHandler<EntityUpdatedEventArgs<Subnet>> SubnetUpdated;

        /// <summary>
        /// Called when a stream source has been changed.
        /// </summary>
        event EventHandler<EntityUpdatedEventArgs<StreamLocator>> StreamLocatorUpdated;

        /// <summary>
        /// Called when a Lantedor Server on the network has been removed.
        /// </summary>
        event EventHandler<EntityRemovedEventArgs<Guid>> LantedorServerRemoved;

        /// <summary>
        /// Called when a network route connecting two subnets has been removed.
        /// </summary>
        event EventHandler<EntityRemovedEventArgs<Guid>> NetworkRouteRemoved;


        /// <summary>
        /// Called when a subnet has been removed.
        /// </summary>
        event EventHandler<EntityRemovedEventArgs<Guid>> SubnetRemoved;

        /// <summary>
        /// Called when a stream entity has been removed.
        /// </summary>
        event EventHandler<EntityRemovedEventArgs<Guid>> StreamSourceRemoved;

        /// <summary>
        /// Occurs when the staic configuration provider's state has been updated.
        /// </summary>
        event EventHandler<Lantedor.EventArgs<IStaticConfigurationProviderStatus>> StatusUpdated;

        /// <summary>
        /// Occurs when a stream owner has been removed.
        /// </summary>
        event EventHandler<EntityRemovedEventArgs<Guid>> StreamOwnerRemoved;

        /// <summary>
        /// Occurs when an invalid ipv4 address has been detected on machine configuration.
        /// <see cref="Lantedor.EventArgs"/>
        /// In this case, <see cref="GetRelatedSubnet(IPAddress)"/> will throw an error. Since this method runs
        /// from a thread pool, the exception will crash the process and we definitely don't want that.
        /// </summary>
        event EventHandler<Lantedor.EventArgs<IList<string>>> InvalidNetworkDetectionChange;

        /// <summary>
        /// Starts the static configuration provider.
        /// </summary>
        void Start();

        /// <summary>
        /// Asynchronously starts the static configuration provider.
        /// </summary>
        /// <param name="callback">Callback</param>
        /// <param name="state">State</param>
        /// <returns>The <see cref="IAsyncResult"/></returns>
        IAsyncResult BeginStart(AsyncCallback callback, object state);

        /// <summary>
        /// Gets the subnet based on ip Address
        /// </summary>
        /// <param name="address">The ip Address</param>
        /// <returns>the subnet</returns>
        Task<Guid> GetRelatedSubnet(IPAddress address);

        /// <summary>
        /// Ends asynchronous starting of the static configuration provider
        /// </summary>
        /// <param name="result">The aysnc result</param>
        void EndStart(IAsyncResult result);

        /// <summary>
        /// Updates the list of Lantedor Servers with a new one.
        /// </summary>
        /// <param name="servers">List of Lantedor Servers.</param>
        void UpdateServers(IList<LantedorServer> servers);

        /// <summary>
        /// Set the data access
        /// </summary>
        /// <param name="dataAccess">The data access</param>
        void SetDataAccess(IDataAccess dataAccess);

        /// <summary>
        /// Gets the current state of the staic configuration provider.
        /// </summary>
        IStaticConfigurationProviderStatus CurrentState { get; }

        /// <summary>
        /// Gets the local Role id
        /// </summary>
        Guid RoleId { get; }

        /// <summary>
        /// Gets the Media Router certificate
        /// </summary>
        X509Certificate2 RoleCertificate { get; }

        /// <summary>
        /// Gets the certificate of the entity passed in
        /// </summary>
        /// <param name="entityId">id of the entity</param>
        string GetCertificate(Guid entityId);

        /// <summary>
        /// Get the certificate of a server
        /// </summary>
        /// <param name="serverId">id of the server</param>
        string GetLantedorServerCertificate(Guid serverId);

        /// <summary>
        /// Get the certificate of the owner
        /// </summary>
        /// <param name="streamOwnerId">id of the owner</param>
        string GetStreamOwnerCertificate(Guid streamOwnerId);

        /// <summary>
        /// Getting the federaion security token
        /// </summary>
        /// <param name="federationId">id of the federation</param>
        /// <param name="encoderId">id of the encoder </param>
        /// <param name="isPtzAgent">Flag to determine whether token belongs to a ptz agent</param>
        IEnumerator<IContinuation> GetFederationSecurityToken(Guid federationId, Guid encoderId, bool isPtzAgent);
    }
}
