using System;

namespace Lantedor.StreamManagement.Role.RouteResolving.RouteResolvingLayers
{
    /// <summary>
    /// Exception thrown when the media router cannot figure out how to resolve the path to the new route. 
    /// </summary>
    class InvalidStreamUriException : Exception
    {
        /// <summary>
        /// Raised when no route can be resolved for a stream address.
        /// </summary>
        public InvalidStreamUriException(string message) : base(message)
        {
        }
    }
}
