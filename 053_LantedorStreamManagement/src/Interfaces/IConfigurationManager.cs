using Lantedor.StreamManagement.EventArgs;
using Lantedor.StreamManagement.MulticastManagement;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.Interfaces;
using System;
using System.Collections.Generic;

namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Provides an interface to manage the configuration.
    /// </summary>
    public interface IConfigurationManager : IDisposable
    {
        /// <summary>
        /// The agent configuration has been updated.
        /// </summary>
        event EventHandler AgentConfigurationUpdated;

        /// <summary>
        /// Occurs when stream configuration has been updated
        /// </summary>
        event EventHandler<EntityUpdatedEventArgs<StreamSource>> StreamConfigurationUpdated;

        /// <summary>
        /// The static configuration has been updated.
        /// </summary>
        event EventHandler StaticConfigurationUpdated;

        /// <summary>
        /// Begins to assign multicast addresses to stream sources that may contain existing stream sources.<br/>
        /// If multicast address of a stream is not assigned, a new multicast address will be assigned to the stream.
        /// </summary>
        /// <param name="requestContext">Request context</param>
        /// <param name="sources">Stream sources to assign multicast address.</param>
        /// <param name="callback">Callback</param>
        /// <param name="state">state object</param>
        /// <returns>Async result</returns>
        IAsyncResult BeginAssignMulticastAddresses(IMediaRouterRequestContext requestContext, IList<StreamSource> sources, AsyncCallback callback, object state);

        /// <summary>
        /// Ends to assign multicast addresses to stream sources
        /// </summary>
        /// <param name="result">The aysnc result</param>
        IList<MulticastAssignation> EndAssignMulticastAddresses(IAsyncResult result);

        /// <summary>
        /// Update configuration on stream owners
        /// </summary>
        /// <param name="streamOwners">The stream owners to update configuration.</param>
        void UpdateStreamOwner(IList<StreamOwner> streamOwners);

        /// <summary>
        /// Remove all stream sources belonging to a specific owner.
        /// </summary>
        /// <param name="ownerId">The owner id</param>
        /// <param name="streamSources">Stream source to keep</param>
        void RemoveStreamSourcesBySpecificOwner(Guid ownerId, IList<StreamSource> streamSources);

        /// <summary>
        /// Update configuration on stream sources
        /// </summary>
        /// <param name="streamSources">The stream sources to update configuration.</param>
        void UpdateStreamSource(IList<StreamSource> streamSources);
    }
}
