using System.Collections.Generic;
using System.Linq;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;

namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Provides an interface to set up modular route for a particular stream. 
    /// </summary>
    public interface IStreamRoute
    {
        /// <summary>
        /// Is the route from cache and is for sharing
        /// </summary>
        bool IsFromCache { get; set; }

        /// <summary>
        /// Gets route nodes for further setup route.
        /// </summary>
        List<StreamRouteNode> Nodes { get; }

        /// <summary>
        /// Gets whether or not a route is shareable
        /// </summary>
        bool IsShareableRoute { get; }

        /// <summary>
        /// Gets supported network transport.
        /// </summary>
        NetworkTransports SupportedTransport { get; }

        /// <summary>
        /// Gets the target end point (Stream Consumer) information
        /// </summary>
        StreamRouteNode TargetEndPoint { get; }

        /// <summary>
        /// Gets un available Lantedor Servers used by this route
        /// </summary>
        List<LantedorServer> UnavailableLantedorServers { get; }

        /// <summary>
        /// Copies current IStreamRoute object.
        /// </summary>
        /// <returns>Returns a copy of current IStreamRoute.</returns>
        IStreamRoute Copy();
    }
}
