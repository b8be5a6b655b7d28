/*
 * Assigns a subnet to every node of a stream route, then inserts redirector nodes where a subroute
 * crosses subnets. The first walk, EvaluateSubnets, goes from the route's target toward its
 * sources and dispatches on node type: sources look up their owner's subnet, consumers only
 * recurse, and filters choose between their output's subnet and their inputs' subnets depending on
 * which subnets support stream filter agents. The second walk, EvaluateInterSubnets, needs those
 * subnets. For each subroute whose root and target differ, it asks a RouteGraph for an optimal
 * subnet path and adds one redirector per intermediate subnet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Diagnostics.Logging;
using Lantedor.Net.Streaming;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Configuration;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.RouteResolving.NetworkWeightedGraph;
using Lantedor.StreamManagement.Role.RouteResolving.NetworkWeightedGraph.Weight;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;
using Lantedor.StreamManagement.Common;
using Lantedor.StreamManagement.Interfaces;
using Lantedor.VideoSurveillance.Common.WeightedGraph;

#pragma warning disable 1591

namespace Lantedor.StreamManagement.Role.RouteResolving.RouteResolvingLayers
{
    #region class SubnetLayer

    internal class SubnetLayer : RouteResolvingLayer, ISubnetLayer
    {
        private readonly RouteGraph m_routeGraph;

        public SubnetLayer(IDataAccess dataAccess, ILogger logger, IRouteGraphCachingPolicy routeCachingPolicy) : base(dataAccess, logger)
        {
            m_routeGraph = new RouteGraph(routeCachingPolicy);
        }

        public void EvaluateSubnets(StreamRoute streamRoute, Uri uri)
        {
            if (streamRoute.TargetEndPoint == null)
                throw new InvalidOperationException("No Target was found, so impossible to evaluate Subnets.");

            EvaluateSubnets(streamRoute, streamRoute.TargetEndPoint);
            EvaluateInterSubnets(streamRoute, streamRoute.TargetEndPoint);
        }

        /// <summary>
        /// Returns the URI of the node's outputted fusion stream. Any node that is not a
        /// StreamSourceNode, or has no outputted stream, makes it throw.
        /// </summary>
        internal static Uri GetOutputtedStreamSource(StreamRouteNode node)
        {
            if (node is StreamSourceNode)
            {
                StreamSourceNode streamSourceNode = node as StreamSourceNode;
                if (streamSourceNode.OutputtedFusionStream == null)
                {
                    throw new InvalidOperationException("Except for stream consumer node, all nodes in a route should have a valid Source");
                }
                
                return streamSourceNode.OutputtedFusionStream.Uri;
            }
            
            throw new InvalidOperationException("At this point, all nodes should at least inherits from StreamSourceNode");
        }

        protected void AddSubnetsBetween(StreamRoute streamRoute, StreamSubRoute subRoute, StreamRouteNode rootNode, StreamRouteNode targetNode)
        {
            // The path is searched from the root node's subnet; the target's subnet is not passed
            // in, only the route itself.
            IEnumerable<Guid> optimalRouteNodes = GetOptimalSubnetRoute(streamRoute, rootNode.Subnet);

            // A path of zero or one subnet means no hop is needed. The subroute is marked as
            // default with TCP as both supported and computed transport, and no redirector is
            // added.
            if (optimalRouteNodes.Count() <= 1)
            {
                subRoute.SupportedTransport = NetworkTransports.TCP;
                subRoute.ComputedTransport = NetworkTransports.TCP;
                subRoute.IsDefault = true;
                return;
            }

            foreach (Guid node in optimalRouteNodes)
            {
                // Only intermediate subnets get a redirector. For a path A, B, C with the root in
                // A and the target in C, one redirector is created in B, and its URI is built from
                // the root node's outputted stream.
                if (node != rootNode.Subnet && node != targetNode.Subnet)
                {
                    var uri = FusionStreamUriBuilder.Create(GetOutputtedStreamSource(rootNode)).Build();

                    StreamRedirectorNode redirectorNode = new StreamRedirectorNode(streamRoute, uri, node);
                    // always insert before root node.
                    streamRoute.InsertNodeInSubroute(subRoute, redirectorNode, 0, 0);
                }
            }
        }

        protected void EvaluateInterSubnets(StreamRoute streamRoute, StreamRouteNode targetNode)
        {
            foreach (StreamSubRoute subRoute in targetNode.Inputs.Values)
            {
                // The root is read before any redirector is inserted, so the recursion below
                // continues from the original root node.
                StreamRouteNode rootNode = subRoute.Root.Node;
                if (rootNode.Subnet != targetNode.Subnet)
                {
                    AddSubnetsBetween(streamRoute, subRoute, rootNode, targetNode);

                }

                // Recursion happens for every input, even when no subnet boundary was crossed, so
                // the whole tree above the target is visited.
                EvaluateInterSubnets(streamRoute, rootNode);
            }
        }

        protected void EvaluateSubnetForStreamConsumer(StreamRoute streamRoute, StreamConsumerNode targetNode)
        {
            // The consumer's own subnet is not set here; only its inputs are evaluated.
            foreach (StreamSubRoute subRoute in targetNode.Inputs.Values)
            {
                StreamRouteNode rootNode = subRoute.Root.Node;

                EvaluateSubnets(streamRoute, rootNode);
            }
        }

        protected void EvaluateSubnetForStreamSource(StreamRoute streamRoute, StreamSourceNode targetNode)
        {
            // A subnet already set on the node is kept, and no lookup is made.
            if (targetNode.Subnet != Guid.Empty)
                return;

            targetNode.Subnet = DataAccess.StreamSource.GetSubnet(targetNode.MasterStreamOwner.OwnerId);

            // An unresolved subnet is only logged; the node keeps Guid.Empty and evaluation
            // continues.
            if (targetNode.Subnet == Guid.Empty)
                Logger.Warning?.Trace(string.Format("Unable to recover a subnet for the requested stream owner {0}. TargetNode {1}.", targetNode.MasterStreamOwner.OwnerId, targetNode));
        }

        protected void EvaluateSubnetForTransformationFilter(StreamRoute streamRoute, StreamFilterNode targetNode)
        {
            // The filter starts out in the subnet of the node its first output feeds, whatever
            // that node holds at this point.
            StreamRouteNode outNode = targetNode.Outputs[0].Target.Node;

            targetNode.Subnet = outNode.Subnet;
            foreach (StreamSubRoute subRoute in targetNode.Inputs.Values)
            {
                StreamRouteNode rootNode = subRoute.Root.Node;

                // By default, stream filter should evaluate in he same subnet than its source
                // unless there is a mainstream (in which case the priority is in the subnet of the stream consumer)
                // or a substream, in which case the priority is resolving the stream in the same subnet than its owner.
                if ((rootNode is StreamFilterNode) 
                    && ShouldRootBeInTargetSubnet(rootNode, targetNode))
                {
                    // An upstream filter with no subnet yet is placed in this filter's subnet
                    // before its own evaluation runs, provided that subnet supports stream filter
                    // agents.
                    rootNode.Subnet = targetNode.Subnet;
                }
                // Recursion fills in the root's subnet before the check below compares the two.
                EvaluateSubnets(streamRoute, rootNode);

                // The filter's subnet can change once per input, so with several inputs the last
                // input whose check passes decides.
                if (ShouldTargetBeInRootSubnet(rootNode, targetNode, streamRoute.IsShareableRoute))
                {
                    targetNode.Subnet = rootNode.Subnet;
                }
                
                if (targetNode.Subnet == Guid.Empty)
                {
                    // it's something weird if we end up here. As we could not find a subnet in which the stream filter should be instantiated; fail.
                    throw new UnassignableSubnetException("Cannot find a subnet with a LantedorServer supporting StreamFilter agents for targetNode.");
                }
            }
        }

        /// <summary>
        /// Dispatches on the node's Type and casts to match. Any other type throws
        /// ArgumentException.
        /// </summary>
        protected void EvaluateSubnets(StreamRoute streamRoute, StreamRouteNode targetNode)
        {
            if (targetNode.Type == StreamRouteNodeType.StreamFilter)
            {
                EvaluateSubnetForTransformationFilter(streamRoute, targetNode as StreamFilterNode);
            }
            else if (targetNode.Type == StreamRouteNodeType.StreamSource)
            {
                EvaluateSubnetForStreamSource(streamRoute, targetNode as StreamSourceNode);
            }
            else if (targetNode.Type == StreamRouteNodeType.StreamConsumer)
            {
                EvaluateSubnetForStreamConsumer(streamRoute, targetNode as StreamConsumerNode);
            }
            else
            {
                throw new ArgumentException("Unknown type of node while evaluating the subnets.");
            }
        }

        protected IEnumerable<Guid> GetOptimalSubnetRoute(StreamRoute streamRoute, Guid rootSubnet)
        {
            var buildContext = new RouteGraph.GraphBuildContext(streamRoute, rootSubnet, streamRoute.SupportedTransport);
            var path = m_routeGraph.FindOptimalPath(DataAccess, buildContext);
            // Each path node carries its subnet Guid in Context, so the result lists the path's
            // subnets.
            return path.Select(subnets => subnets.Context);
        }

        /// <summary>
        /// True only when the target's subnet supports stream filter agents and the root has no
        /// subnet yet.
        /// </summary>
        protected bool ShouldRootBeInTargetSubnet(StreamRouteNode rootNode, StreamRouteNode targetNode)
        {
            if (!IsSubnetSupportsStreamFilter(targetNode.Subnet))
            {
                return false;
            }
            
            return rootNode.Subnet == Guid.Empty;
        }

        /// <summary>
        /// Decides whether the filter moves to its input's subnet. If neither subnet supports
        /// filters it throws; if only the target does, the filter stays; if only the root does, it
        /// moves. When both do, it moves if its subnet is still empty, or if it has exactly one
        /// input and the route is shareable; for example, two inputs on a shareable route keep it
        /// in place.
        /// </summary>
        protected bool ShouldTargetBeInRootSubnet(StreamRouteNode rootNode, StreamRouteNode targetNode, bool isShareableRoute)
        {
            bool rootSubnetSupportsStreamFilter = IsSubnetSupportsStreamFilter(rootNode.Subnet);
            bool targetSubnetSupportsStreamFilter = IsSubnetSupportsStreamFilter(targetNode.Subnet);
            
            if (!rootSubnetSupportsStreamFilter && !targetSubnetSupportsStreamFilter)
            {
                // it's something weird if we end up here. As we could not find a subnet in which the stream filter should be instantiated; fail.
                throw new UnassignableSubnetException("Cannot find a subnet with a LantedorServer supporting StreamFilter agents for targetNode.");
            }
            
            if (!rootSubnetSupportsStreamFilter)
            {
                return false;
            }
            
            if (!targetSubnetSupportsStreamFilter)
            {
                return true;
            }
            
            return (targetNode.Subnet == Guid.Empty) || ((targetNode.Inputs.Count == 1) & isShareableRoute);
        }

        /// <summary>
        /// Support is looked up through the data layer on each call, for the StreamFilter agent
        /// type.
        /// </summary>
        private bool IsSubnetSupportsStreamFilter(Guid subnet) => DataAccess.LantedorServer.IsAgentSupportedOnSubnet(subnet, AgentTypes.StreamFilter);

        protected delegate void OnNodeAddedDelegate(Node<Subnet, RouteWeight> addedNode);
    }

    #endregion class SubnetLayer

    internal class UnassignableSubnetException : Exception
    {
        public UnassignableSubnetException(string message) : base(message) { }
    }

    internal class UnreachableSubnetsException : Exception
    {
        public UnreachableSubnetsException(Guid subnetA, Guid subnetB) : base($"No route can be established between subnet '{subnetA}' and '{subnetB}'") { }
    }
}
