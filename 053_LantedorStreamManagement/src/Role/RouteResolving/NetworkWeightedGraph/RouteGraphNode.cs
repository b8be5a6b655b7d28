#pragma warning disable 0618
using Lantedor.StreamManagement.Role.RouteResolving.NetworkWeightedGraph.Weight;
using Lantedor.VideoSurveillance.Common.WeightedGraph;
using System;

namespace Lantedor.StreamManagement.Role.RouteResolving.NetworkWeightedGraph
{
    /// <summary>
    /// RouteGraphNode Class
    /// </summary>
    public class RouteGraphNode : Node<Guid, RouteWeight>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RouteGraphNode"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public RouteGraphNode(Guid context) : base(context)
        {
        }
    }
}
#pragma warning restore 0618
