using System;

namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Define the interface for caching policy.
    /// </summary>
    public interface IRouteGraphCachingPolicy : IDisposable
    {
        /// <summary>
        /// Gets the data version tag of the caching policy.
        /// </summary>
        /// <remarks>Each caching policy must implement a data version tag, which can be used to indicate if a cached route has to be refetched.</remarks>
        long GetDataVersionTag();

        /// <summary>
        /// Create a copy of the object
        /// </summary>
        /// <returns>A copy of the object</returns>
        IRouteGraphCachingPolicy Clone();
    }
}
