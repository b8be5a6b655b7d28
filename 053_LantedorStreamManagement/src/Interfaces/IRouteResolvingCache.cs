namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Provides an interface to cache to store calculated streamed routes.
    /// </summary>
    public interface IRouteResolvingCache
    {
        /// <summary>
        /// Adds stream route to the cache.
        /// </summary>
        /// <param name="request">Request used to calculate the stream route.</param>
        /// <param name="streamRoute">The stream route to cache.</param>
        void AddStreamRoute(IStreamRouteRequest request, IStreamRoute streamRoute);

        /// <summary>
        /// Tries to get stream route from cache. Only returns stream route if all caching policies in the cache request are valid.
        /// </summary>
        /// <param name="request">The route to stream route to retrieve.</param>
        /// <returns>Stream route if found, null otherwise.</returns>
        IStreamRoute TryGetStreamRoute(IStreamRouteRequest request);

        /// <summary>
        /// Removes a stream route from the cache.
        /// </summary>
        /// <param name="request">The route to remove</param>
        /// <returns>True if the route has been removed and false if not</returns>
        bool RemoveStreamRoute(IStreamRouteRequest request);

        /// <summary>
        /// Removes all entries in the cache.
        /// </summary>
        void ClearCache();
    }
}
