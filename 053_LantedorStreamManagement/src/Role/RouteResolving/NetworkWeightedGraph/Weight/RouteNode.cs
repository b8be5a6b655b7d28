#pragma warning disable 0618
using Lantedor.Sentinel.Common.Config.Enumerations;
using System.Diagnostics.CodeAnalysis;

namespace Lantedor.StreamManagement.Role.RouteResolving.NetworkWeightedGraph.Weight
{
    /// <summary>
    /// Contains weighted route info between 2 nodes.
    /// </summary>
    public class RouteNode
    {
        /// <summary>
        /// Gets or sets if the gateway is the default gateway for its network.
        /// </summary>
        public bool IsDefaultNetwork { get; set; }
        
        /// <summary>
        /// Supported transports
        /// </summary>
        public NetworkTransports SupportedTransportWithNextNode { get; set; }
        
        /// <summary>
        /// Gets or sets if the gateway is a supporting redirection.
        /// </summary>
        public bool SupportRedirection { get; set; }

        /// <summary>
        /// Parameterless constructor.
        /// </summary>
        public RouteNode()
        {
            
        }

        /// <summary>
        /// Deep copy constructor.
        /// </summary>
        /// <param name="copy"></param>
        public RouteNode(RouteNode copy)
        {
            // Every field is a value type, so this member-wise copy fully separates the copy from
            // the original.
            SupportRedirection = copy.SupportRedirection;
            SupportedTransportWithNextNode = copy.SupportedTransportWithNextNode;
            IsDefaultNetwork = copy.IsDefaultNetwork;
        }

        /// <summary>
        /// Clone method.
        /// </summary>
        /// <returns>A copy of this instance.</returns>
        public RouteNode Clone()
        {
            return new RouteNode(this);
        }
    }
}
#pragma warning restore 0618
