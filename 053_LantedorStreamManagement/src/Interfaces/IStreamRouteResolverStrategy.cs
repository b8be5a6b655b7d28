using System;
using System.Collections.Generic;
using Lantedor.Concurrency;
using Lantedor.StreamManagement.EventArgs;

namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Provides an interface to that specifies the logic for a stream route resolver.
    /// </summary>
    public interface IStreamRouteResolverStrategy : IDisposable
    {
        /// <summary>
        /// Calculates the best route among all possibilities for a particular route request and some transports
        /// </summary>
        /// <param name="request">The route to find</param>
        /// <param name="routeRequestEventArgs">RouteResolving statistics.</param>
        /// <returns>List of IStreamRoute</returns>
        IEnumerator<IContinuation> GetStreamRouteAsync(IStreamRouteRequest request, RouteRequestEventArgs routeRequestEventArgs);
    }
}
