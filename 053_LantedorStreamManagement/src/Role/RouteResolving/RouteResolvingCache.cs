/*
 * Caches resolved stream routes in memory, keyed by the consumer subnet, the consumer and route
 * transports and the stream URI of each route request. Callers store a route with AddStreamRoute
 * and read it back with TryGetStreamRoute, which refreshes its last-used time. A timer on a
 * thread-pool thread drops entries idle longer than five minutes, and any static or stream
 * configuration update clears the whole cache. Every read and write locks the dictionary, because
 * the timer callback and the configuration events can run alongside callers.
 */
namespace Lantedor.StreamManagement.Role.RouteResolving
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading;
    using Lantedor.Sentinel.Common.Config.Enumerations;
    using Lantedor.StreamManagement.EventArgs;
    using Lantedor.StreamManagement.Interfaces;
    using Lantedor.StreamManagement.Role.DataLayer;

    internal class RouteResolvingCache : IDisposable, IRouteResolvingCache
    {
        /// <summary>
        /// Cache key built from a request's four values. Keys are rebuilt on every call, so a
        /// lookup finds an entry only when StreamRequest instances holding the same four values
        /// compare equal.
        /// </summary>
        internal class StreamRequest : Group<Guid, NetworkTransports, NetworkTransports, Uri>
        {
            public StreamRequest(Guid consumerSubnet, NetworkTransports consumerSupportedTransport, NetworkTransports routeSupportedTransport, Uri uri)
                : base(consumerSubnet, consumerSupportedTransport, routeSupportedTransport, uri)
            {
            }
        }

        /// <summary>
        /// Cached route plus the UTC time it was last stored or read, which the timer compares
        /// against the five-minute idle limit.
        /// </summary>
        internal class RouteCacheItem
        {
            public DateTime LastUsed
            {
                get;
                set;
            }

            public IStreamRoute StreamRoute
            {
                get;
                set;
            }

            public RouteCacheItem(IStreamRoute streamRoute, DateTime lastUsed)
            {
                StreamRoute = streamRoute;
                LastUsed = lastUsed;
            }
        }

        private readonly Dictionary<StreamRequest, RouteCacheItem> m_cache;
        private IConfigurationManager m_configurationManager;
        private bool m_disposed;
        private Timer m_timer;

        /// <summary>
        /// Used both as the timer's due time and period and as the idle limit, so an entry can
        /// outlive five minutes by up to one more timer period.
        /// </summary>
        private readonly TimeSpan CleanCacheTimespan = new TimeSpan(0, 5, 0);

        public RouteResolvingCache( IConfigurationManager configurationManager )
        {
            m_configurationManager = configurationManager;
            // Any configuration change may alter the routes, so both events empty the cache
            // instead of updating entries one by one.
            m_configurationManager.StaticConfigurationUpdated += OnStaticConfigurationUpdated;
            m_configurationManager.StreamConfigurationUpdated += OnStreamConfigurationUpdated;

            m_cache = new Dictionary<StreamRequest, RouteCacheItem>();
            // The first tick comes five minutes after construction and then every five minutes
            // after that.
            m_timer = new Timer(OnTimer, null, CleanCacheTimespan, CleanCacheTimespan);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The m_disposed flag makes repeated calls do nothing. Handlers are only detached on an
        /// explicit Dispose, and clearing the manager reference keeps the unsubscribe step from
        /// running twice.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing && m_configurationManager != null)
                {
                    m_configurationManager.StaticConfigurationUpdated -= OnStaticConfigurationUpdated;
                    m_configurationManager.StreamConfigurationUpdated -= OnStreamConfigurationUpdated;
                    m_configurationManager = null;
                }

                m_disposed = true;
            }
        }

        private void OnStaticConfigurationUpdated(object sender, System.EventArgs e)
        {
            ClearCache();
        }

        private void OnStreamConfigurationUpdated(object sender, System.EventArgs e)
        {
            ClearCache();
        }

        /// <summary>
        /// Keys are collected first and removed afterwards, because removing from a Dictionary
        /// while enumerating it throws. For example, with a five-minute period, an entry used one
        /// minute before a tick is 1 min idle and is kept; at the next tick it is 6 min idle and is
        /// removed.
        /// </summary>
        private void OnTimer(object state)
        {
            lock (m_cache)
            {
                var toRemove = new List<StreamRequest>();
                foreach (var cachedItem in m_cache)
                {
                    if (DateTime.UtcNow - cachedItem.Value.LastUsed > CleanCacheTimespan)
                    {
                        toRemove.Add(cachedItem.Key);
                    }
                }
                foreach (var request in toRemove)
                {
                    m_cache.Remove(request);
                }
            }
        }

        /// <summary>
        /// Storing under an existing key replaces the old route and resets its last-used time.
        /// </summary>
        public void AddStreamRoute(IStreamRouteRequest request, IStreamRoute streamRoute)
        {
            lock (m_cache)
            {
                var streamRequest = BuildStreamRequest(request);

                // Making sure when we get the cached item that the IsFromCache property is true; 
                streamRoute.IsFromCache = true;
                // The stored instance is the caller's own object, not a copy.
                m_cache[streamRequest] = new RouteCacheItem(streamRoute, DateTime.UtcNow);
            }
        }

        private static StreamRequest BuildStreamRequest(IStreamRouteRequest request)
        {
            return new StreamRequest(
                 request.ConsumerSubnet,
                 request.ConsumerSupportedTransport,
                 request.RouteSupportedTransport,
                 request.FusionStreamUri.Uri
            );
        }

        /// <summary>
        /// Returns null when no entry matches. A hit counts as use and pushes back expiry, and the
        /// caller gets the result of Copy() rather than the stored instance.
        /// </summary>
        public IStreamRoute TryGetStreamRoute(IStreamRouteRequest request)
        {
            lock (m_cache)
            {
                RouteCacheItem cachedItem;
                var streamRequest = BuildStreamRequest(request);

                if (m_cache.TryGetValue(streamRequest, out cachedItem))
                {
                    cachedItem.LastUsed = DateTime.UtcNow;
                    return cachedItem.StreamRoute.Copy();
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false when no entry matched the request.
        /// </summary>
        public bool RemoveStreamRoute(IStreamRouteRequest request)
        {
            lock (m_cache)
            {
                var streamRequest = BuildStreamRequest(request);
                return m_cache.Remove(streamRequest);
            }
        }

        public void ClearCache()
        {
            lock (m_cache)
            {
                m_cache.Clear();
            }
        }

        /// <summary>
        /// Builds a readable dump of every entry under the lock. The time to live is five minutes
        /// minus the idle time: last used 2 min 30 s ago gives 2 min 30 sec. An entry idle past
        /// five minutes that the timer has not yet removed shows a negative value, such as -1 min 0
        /// sec.
        /// </summary>
        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            lock (m_cache)
            {
                if (m_cache.Count > 0)
                {
                    foreach (var cachedRoute in m_cache)
                    {
                        var diff = DateTime.UtcNow - cachedRoute.Value.LastUsed;
                        var ttl = CleanCacheTimespan - diff;

                        stringBuilder.AppendLine("-- Request --");
                        stringBuilder.AppendFormat("\tConsumerSubnet:             {0}\r\n", cachedRoute.Key.Item1);
                        stringBuilder.AppendFormat("\tConsumerSupportedTransport: {0}\r\n", cachedRoute.Key.Item2);
                        stringBuilder.AppendFormat("\tRouteSupportedTransport:    {0}\r\n", cachedRoute.Key.Item3);
                        stringBuilder.AppendFormat("\tStreamUri:                  {0}\r\n", cachedRoute.Key.Item4);
                        stringBuilder.AppendLine("-- Route --");
                        stringBuilder.AppendFormat("\tLastUsed (UTC):             {0}\r\n", cachedRoute.Value.LastUsed);
                        stringBuilder.AppendFormat("\tTime to live:               {0} min {1} sec\r\n", ttl.Minutes, ttl.Seconds);
                        stringBuilder.AppendFormat("\tStreamRoute:                   \r\n");
                        // Indents every line of a multi-line route description under its heading,
                        // not only the first.
                        stringBuilder.AppendLine("\t\t" + cachedRoute.Value.StreamRoute.ToString().Replace("\r\n", "\r\n\t\t"));
                        stringBuilder.AppendLine("\r\n--------------------------------------------\r\n");
                    }
                }
                else
                {
                    stringBuilder.AppendLine("Cache empty");
                }
            }
            return stringBuilder.ToString();
        }
    }
}
