/*
 * Builds a MediaSource for each stream request. Every source gets the proxy, agent configuration
 * and subnet id given to the constructor, plus one BookmarkProxyRegistry that the factory creates,
 * shares across all its sources and disposes in Dispose.
 */
using Lantedor.Media.Gateway.Agent;
using Lantedor.Media.Gateway.Source.Timeline;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using System;

namespace Lantedor.Media.Gateway.Source
{
    internal class MediaSourceFactory : IMediaSourceFactory, IDisposable
    {
        private readonly IDatastoreProxy m_proxy;
        private readonly AgentConfiguration m_agentConfiguration;
        private readonly Guid m_subnetId;
        private readonly BookmarkProxyRegistry m_bookmarkProxyRegistry;

        #region Constructors

        public MediaSourceFactory(IDatastoreProxy proxy, AgentConfiguration agentConfiguration, Guid subnetId)
        {
            Guard.ArgumentNotNull(proxy, nameof(proxy));
            Guard.ArgumentNotNull(agentConfiguration, nameof(agentConfiguration));

            m_proxy = proxy;
            m_agentConfiguration = agentConfiguration;
            m_subnetId = subnetId;
            // A single registry is built here and passed to every MediaSource that
            // CreateMediaSource returns.
            m_bookmarkProxyRegistry = new BookmarkProxyRegistry(proxy);
        }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            // Disposes the registry that every created source still references.
            m_bookmarkProxyRegistry.Dispose();
        }

        #endregion

        #region IMediaSourceFactory implementation

        public IMediaSource CreateMediaSource(StreamRequest streamRequest)
        {
            // Each call returns a new source; this factory does no caching.
            return new MediaSource(m_proxy, m_agentConfiguration, streamRequest, m_bookmarkProxyRegistry, m_subnetId);
        }

        #endregion
    }
}
