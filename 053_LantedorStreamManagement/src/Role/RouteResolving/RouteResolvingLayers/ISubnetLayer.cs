using System;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;

namespace Lantedor.StreamManagement.Role.RouteResolving.RouteResolvingLayers
{
    /// <summary>
    /// Registers, for each subnet a route crosses, the stream sources located there, keyed by the
    /// given uri.
    /// </summary>
    internal interface ISubnetLayer
    {
        /// <summary>
        /// Registers stream sources located into each subnet of <paramref name="route"/>.
        /// </summary>
        /// <param name="route">Route stream.</param>
        /// <param name="uri">Uri to use to register stream route.</param>
        void EvaluateSubnets(StreamRoute route, Uri uri);
    }
}
