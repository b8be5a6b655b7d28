/*
 * Resolves a stream route for a request, first consulting an optional route cache and otherwise
 * building the route through a chain of resolving layers. StreamRouteResolver wraps a strategy.
 * Its call flow looks the request up in the cache under a lock. On a miss it runs the strategy's
 * call flow and stores the resulting route. StreamRouteResolverStrategy creates a fresh
 * StreamRoute and passes it through the endpoint, subnet, network-route, redirector and clean-up
 * layers in that order. It turns any failure into an UnresolvableRouteException with an error code
 * and diagnostic text. Both call flows yield a continuation, call EndContinuation, read its
 * Result, and finish by yielding a CallFlowReturn carrying the route.
 */
using System;
using System.Collections.Generic;
using Lantedor.StreamManagement.Common;
using Lantedor.StreamManagement.EventArgs;
using Lantedor.StreamManagement.Interfaces;
using Lantedor.StreamManagement.Role.Common;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;
using Lantedor.Concurrency;
using Lantedor.Diagnostics.Logging;
using Lantedor.VideoSurveillance.Common;
using System.Text;
using Lantedor.Net.Streaming;
using Lantedor.StreamManagement.Role.RouteResolving.RouteResolvingLayers;

namespace Lantedor.StreamManagement.Role.RouteResolving
{
    internal class StreamRouteResolver : IStreamRouteResolver
    {
        private bool m_isDisposed;
        private readonly IStreamRouteResolverStrategy m_streamRouteResolverStrategy;
        /// <summary>
        /// Guards the cache reference and every call made on the cache in lookup, insertion and
        /// removal, so a cache swapped through the setter cannot change between the null check and
        /// the call that follows it.
        /// </summary>
        private readonly object m_lockRouteCache = new object();
        private IRouteResolvingCache m_routeResolvingCache;
        public IRouteResolvingCache RouteResolvingCache
        {
            get { return m_routeResolvingCache; }
            set
            {
                lock (m_lockRouteCache) { m_routeResolvingCache = value; }
            }
        }

        /// <summary>
        /// The cache may be null: every use checks for null first, so passing null turns off
        /// caching and makes RemoveStreamRoute return false.
        /// </summary>
        public StreamRouteResolver(IStreamRouteResolverStrategy strategy, IRouteResolvingCache routeResolvingCache)
        {
            m_streamRouteResolverStrategy = strategy;
            m_routeResolvingCache = routeResolvingCache;
        }

        public IStreamRoute GetStreamRoute(IStreamRouteRequest request)
        {
            // Runs the asynchronous call flow to completion and returns its result. Default event
            // args carry the current request version onto the route's target endpoint.
            return Callflow.Execute(GetStreamRouteAsync(request, new RouteRequestEventArgs())) as IStreamRoute;
        }

        /// <summary>
        /// Caching applies only to requests that are shareable and not federated. The same
        /// condition gates both lookup and insertion, so other requests always go through the
        /// strategy and are never stored.
        /// </summary>
        public IEnumerator<IContinuation> GetStreamRouteAsync(IStreamRouteRequest request, RouteRequestEventArgs routeRequestEventArgs)
        {
            IStreamRoute route = null;
            // Check in cache, if we have a match in cache, send it as is
            lock (m_lockRouteCache)
            {
                if ((m_routeResolvingCache != null) && request.IsShareable && !request.FusionStreamUri.IsFederatedStream)
                {
                    // On a hit, the returned route's target endpoint is stamped with this
                    // request's version, so callers see the version they asked for rather than the
                    // one the route was first resolved with.
                    route = m_routeResolvingCache.TryGetStreamRoute(request);
                    if (route != null)
                        route.TargetEndPoint.Version = routeRequestEventArgs.RequestVersion;
                }
            }

            if (route == null)
            {
                //  Go through the whole process
                var routeTask = Callflow.CreateContinuation(m_streamRouteResolverStrategy.GetStreamRouteAsync(request, routeRequestEventArgs));
                // The lock is not held across this yield; it is taken again only after the
                // strategy finishes, so other requests can use the cache meanwhile.
                yield return routeTask;
                // An exception raised here leaves the method before the insertion below, so a
                // failed resolution is never cached.
                routeTask.EndContinuation();

                // A null result is passed through to the caller, but the null check in the
                // condition below keeps it out of the cache.
                route = routeTask.Result as IStreamRoute;
                lock (m_lockRouteCache)
                {
                    if ((m_routeResolvingCache != null) && (route != null) && request.IsShareable && !request.FusionStreamUri.IsFederatedStream)
                        m_routeResolvingCache.AddStreamRoute(request, route);
                }
            }

            yield return new CallFlowReturn(route);
        }

        /// <summary>
        /// Returns the cache's own answer, or false when no cache is set.
        /// </summary>
        public bool RemoveStreamRoute(IStreamRouteRequest request)
        {
            lock (m_lockRouteCache)
            {
                if (m_routeResolvingCache != null)
                    return m_routeResolvingCache.RemoveStreamRoute(request);
            }
            return false;
        }

        /// <summary>
        /// Disposes only the strategy, and only once; the cache is not disposed here.
        /// </summary>
        public void Dispose()
        {
            if (!m_isDisposed)
            {
                m_streamRouteResolverStrategy.Dispose();

                m_isDisposed = true;
            }
        }
    }

    #region StreamRouteResolverStrategy

    /// <summary>
    /// Resolves routes for requested streams
    /// </summary>
    internal class StreamRouteResolverStrategy : IStreamRouteResolverStrategy
    {
        /// <summary>
        /// Each layer is built once per strategy instance and shares the same data access and
        /// logger.
        /// </summary>
        private readonly CleanUpRouteLayer m_cleanUpLayer;
        private readonly IDataAccess m_dataAccess;
        private readonly EndPointLayer m_endPointLayer;
        private readonly NetworkRouteLayer m_networkRouteLayer;
        private readonly RedirectorLayer m_redirectorLayer;
        private readonly ISubnetLayer m_subnetLayer;
        private readonly IRouteGraphCachingPolicy m_cachingPolicy;
        private bool m_isDisposed;

        public StreamRouteResolverStrategy(IDataAccess dataAccess, IRouteGraphCachingPolicy routeCachingPolicy, ILoadBalancingAlgorithm loadBalancingAlgorithm, IAgentCache agentCache, SubnetLayerFactory subnetLayerFactory)
        {
            // The logger must exist before the layers are built, because every layer receives it
            // in its constructor.
            Logger = GlobalLogManager.CreateInstanceLogger(this);

            m_dataAccess = dataAccess;
            m_cachingPolicy = routeCachingPolicy;

            // Only the subnet layer comes from a factory and receives the caching policy; the
            // other layers are created directly.
            m_subnetLayer = subnetLayerFactory.Create(dataAccess, Logger, routeCachingPolicy);
            m_endPointLayer = new EndPointLayer(dataAccess, Logger);
            
            m_networkRouteLayer = new NetworkRouteLayer(dataAccess, Logger);
            m_redirectorLayer = new RedirectorLayer(dataAccess, Logger);

            m_cleanUpLayer = new CleanUpRouteLayer(dataAccess, Logger);
        }

        /// <summary>
        /// Gets the logger
        /// </summary>
        private ILogger Logger { get; set; }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Disposes the logger and, when one was given, the caching policy. The layers
            // themselves are not disposed.
            if (!m_isDisposed)
            {
                Logger.Dispose();

                if (m_cachingPolicy != null)
                    m_cachingPolicy.Dispose();

                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Resolves a stream route through the route resolving layers
        /// </summary>
        /// <param name="request">Stream route request</param>
        public IEnumerator<IContinuation> GetStreamRouteAsync(IStreamRouteRequest request, RouteRequestEventArgs routeRequestEventArgs)
        {
            //  Go get the route
            var getRouteTask = Callflow.CreateContinuation(GetStreamRouteInternalAsync(request, routeRequestEventArgs));
            yield return getRouteTask;
            Exception error = null;
            try
            {
                // EndContinuation is wrapped so that errors from the inner call flow are caught
                // here instead of escaping unclassified.
                getRouteTask.EndContinuation();
            }
            catch (AsyncException ex)
            {
                // An AsyncException is unwrapped to its inner exception, so the type checks below
                // test the exception that was actually raised.
                error = ex.InnerException;
            }
            catch (Exception ex)
            {
                error = ex;
            }

            // Maps each error type to a code. StreamNotFoundException becomes UriNotFound,
            // StreamOwnerNotFoundException becomes OwnerNotFound, and
            // UnsupportedRedirectionException becomes RouteUnavailable. Anything else stays Failed
            // and is logged as a warning only when warning logging is enabled.
            if (error != null)
            {
                RouteRequestErrorCode errorCode = RouteRequestErrorCode.Failed;
                var messageBuilder = new StringBuilder();
                var traceMessageBuilder = new StringBuilder();
                if (error is StreamNotFoundException)
                {
                    messageBuilder.AppendFormat("Stream request received for a stream that could not be found (Stream={0})", ((StreamNotFoundException)error).StreamSource);
                    traceMessageBuilder.AppendFormat("This usually means that the stream '{0}' was not annouced by an Archiver or that an error occured when the stream was announced.", ((StreamNotFoundException)error).StreamSource);
                    traceMessageBuilder.AppendLine();
                    traceMessageBuilder.AppendFormat("  Request details : {0}", Environment.NewLine);
                    traceMessageBuilder.AppendFormat("  FusionStreamUri : {0}{1}", request.FusionStreamUri, Environment.NewLine);
                    traceMessageBuilder.AppendFormat("     RTSP session : {0}{1}", request.RtspSession, Environment.NewLine);
                    traceMessageBuilder.AppendFormat("   Client network : {0}{1}", request.ConsumerSubnet, Environment.NewLine);
                    traceMessageBuilder.AppendFormat("        Client IP : {0}{1}", request.ConsumerPrivateAddress, Environment.NewLine);
                    Logger.TraceContextInformation(request.DebugContext, traceMessageBuilder, messageBuilder.ToString());
                    errorCode = RouteRequestErrorCode.UriNotFound;
                }
                else if (error is StreamOwnerNotFoundException)
                {
                    messageBuilder.AppendFormat("Stream request received for a stream without any owner (Stream={0})", ((StreamOwnerNotFoundException)error).StreamSource);
                    traceMessageBuilder.AppendFormat("  Request details : {0}", Environment.NewLine);
                    traceMessageBuilder.AppendFormat("  FusionStreamUri : {0}{1}", request.FusionStreamUri, Environment.NewLine);
                    traceMessageBuilder.AppendFormat("     RTSP session : {0}{1}", request.RtspSession, Environment.NewLine);
                    traceMessageBuilder.AppendFormat("   Client network : {0}{1}", request.ConsumerSubnet, Environment.NewLine);
                    traceMessageBuilder.AppendFormat("        Client IP : {0}{1}", request.ConsumerPrivateAddress, Environment.NewLine);
                    Logger.TraceContextInformation(request.DebugContext, traceMessageBuilder, messageBuilder.ToString());
                    errorCode = RouteRequestErrorCode.OwnerNotFound;
                }
                else if (error is UnsupportedRedirectionException)
                {
                    messageBuilder.AppendFormat(error.Message);
                    traceMessageBuilder.AppendFormat("This usually means that the stream must pass by a network where a redirector is required, but there is no LantedorServer available in this network to redirect the stream");
                    traceMessageBuilder.AppendLine();
                    traceMessageBuilder.AppendFormat("  Request details : {0}", Environment.NewLine);
                    traceMessageBuilder.AppendFormat("  FusionStreamUri : {0}{1}", request.FusionStreamUri, Environment.NewLine);
                    traceMessageBuilder.AppendFormat("     RTSP session : {0}{1}", request.RtspSession, Environment.NewLine);
                    traceMessageBuilder.AppendFormat("   Client network : {0}{1}", request.ConsumerSubnet, Environment.NewLine);
                    traceMessageBuilder.AppendFormat("        Client IP : {0}{1}", request.ConsumerPrivateAddress, Environment.NewLine);
                    Logger.TraceContextInformation(request.DebugContext, traceMessageBuilder, messageBuilder.ToString());
                    errorCode = RouteRequestErrorCode.RouteUnavailable;
                }
                else if (Logger.IsWarningEnabled)
                {
                    messageBuilder.AppendFormat("An error occured while client on machine '{0}' requested the stream {1}.",
                        request.ConsumerPrivateAddress ?? request.ConsumerPublicAddress, request.FusionStreamUri);
                    Logger.TraceContextWarning(request.DebugContext, error, messageBuilder.ToString());
                }

                // This always throws, so the final yield below is reached only when resolution
                // succeeded.
                throw new UnresolvableRouteException(messageBuilder + Environment.NewLine + traceMessageBuilder, error, errorCode);
            }

            yield return new CallFlowReturn(getRouteTask.Result);
        }

        /// <summary>
        /// Every layer mutates the same route object in turn. The endpoint layer is the only
        /// asynchronous step and must finish before the synchronous layers run. Clean-up runs last,
        /// so it sees every node the earlier layers added.
        /// </summary>
        private IEnumerator<IContinuation> GetStreamRouteInternalAsync(IStreamRouteRequest request, RouteRequestEventArgs routeRequestEventArgs)
        {
            // Create a sub route galaxy from source stream to consumer
            var route = new StreamRoute(request.IsShareable, request.RouteSupportedTransport);

            // The unavailable servers are recorded on the route before any layer runs. The
            // serializer later reads them back to emit them as XML.
            route.SetUnavailableServers(m_dataAccess.LantedorServer.GetUnavailableServers());

            //  Specify the endpoint of the stream. This is first step
            var evaluateEndPointTask = Callflow.CreateContinuation(m_endPointLayer.EvaluateEndPointsAsync(route, request.ConsumerSubnet, request, request.ConsumerSupportedTransport, routeRequestEventArgs.RequestVersion));
            yield return evaluateEndPointTask;
            // Ends the endpoint continuation before the next layers run; an error thrown here
            // propagates to GetStreamRouteAsync, which classifies it.
            evaluateEndPointTask.EndContinuation();

            // Evaluate sub galaxies that are necessary to deliver it
            m_subnetLayer.EvaluateSubnets(route, request.FusionStreamUri.Uri);

            //  Evaluate additional routes
            m_networkRouteLayer.EvaluateNetworkRoutes(route, request.FusionStreamUri.Uri);

            // Figure out if any redirectors need to be added to the galaxy
            m_redirectorLayer.EvaluateRedirectors(route, request.FusionStreamUri);

            // Prune unused routes
            m_cleanUpLayer.CleanUpRoute(route);

            // The route is returned without any check on what the layers produced.
            yield return new CallFlowReturn(route);
        }
    }
    #endregion StreamRouteResolverStrategy
}
