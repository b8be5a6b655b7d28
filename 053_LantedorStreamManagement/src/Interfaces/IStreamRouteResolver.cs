using System;
using System.Collections.Generic;
using Lantedor.StreamManagement.EventArgs;
using Lantedor.Concurrency;

namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Defines an interface for stream route resolving
    /// </summary>
    public interface IStreamRouteResolver : IDisposable
    {
        /// <summary>
        /// Gets or sets the route resolving cache
        /// </summary>
        IRouteResolvingCache RouteResolvingCache { get; set; }

        /// <summary>
        /// Gets agent controller for a particular subnet and output url
        /// </summary>
        /// <param name="request">Wrapper describing request for a stream route.</param>
        /// <returns>Stream route if any found, null otherwise.</returns>
        IStreamRoute GetStreamRoute(IStreamRouteRequest request);


        /// <summary>
        /// Gets the stream route for the provided route request asynchronously.
        /// </summary>
        /// <param name="request">Stream route request.</param>
        /// <param name="routeRequestEventArgs">RouteResolving statistics.</param>
        /// <returns>IEnumerator&lt;IContinuation&gt;</returns>
        IEnumerator<IContinuation> GetStreamRouteAsync(IStreamRouteRequest request, RouteRequestEventArgs routeRequestEventArgs);

        /// <summary>
        /// Removes a stream route from the cache.
        /// </summary>
        /// <param name="request">The route to remove</param>
        /// <returns>True if the route has been removed, false if not</returns>
        bool RemoveStreamRoute(IStreamRouteRequest request);
    }
}
