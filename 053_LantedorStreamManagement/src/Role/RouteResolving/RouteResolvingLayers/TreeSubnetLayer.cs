using System;
using System.Collections.Generic;
using Lantedor.Diagnostics.Logging;
using Lantedor.Net.Streaming;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;

namespace Lantedor.StreamManagement.Role.RouteResolving.RouteResolvingLayers
{
    /// <summary>
    /// This class is in charge of subnet evaluations
    /// </summary>
    internal class TreeSubnetLayer : RouteResolvingLayer, ISubnetLayer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TreeSubnetLayer"/> class.
        /// </summary>
        /// <param name="dataAccess">The data access.</param>
        public TreeSubnetLayer(IDataAccess dataAccess, ILogger logger)
            : base(dataAccess, logger)
        {
        }

        #region Implementation of ISubnetLayer

        /// <summary>
        /// Evaluate subnets between the consumer and the source, and insert a redirector for each intermediate subnet.
        /// </summary>
        /// <param name="streamRoute"> Used to catch the consumer and also the requested stream.</param>
        public void EvaluateSubnets(StreamRoute streamRoute, Uri uri)
        {
            // The consumer is the starting point for finding the subnet path, so a route without a
            // target cannot be evaluated.
            if (streamRoute.TargetEndPoint == null)
            {
                throw new System.InvalidOperationException("No Target was found, so impossible to evaluate Subnets.");
            }

            StreamRouteNode consumerNode = streamRoute.TargetEndPoint;
            StreamSubRoute consumerSubRoute = consumerNode.GetInputSubRoute();
            // The root of the consumer's input subroute is the node that directly feeds the
            // consumer.
            StreamRouteNode sourceNode = consumerSubRoute.Root.Node;

            StreamSourceNode castedSourceNode = sourceNode as StreamSourceNode;
            
            // With the null-conditional operator, a node that is not a source gives null, which
            // never equals Guid.Empty, so only sources with no subnet yet are looked up.
            if (castedSourceNode?.Subnet == Guid.Empty)
            {
                castedSourceNode.Subnet = DataAccess.StreamSource.GetSubnet(castedSourceNode.MasterStreamOwner.OwnerId);
                // If the lookup still finds no subnet, a warning is logged and evaluation
                // continues with Guid.Empty as the source subnet.
                if (castedSourceNode.Subnet == Guid.Empty)
                {
                    Logger.Warning?.Trace(string.Format("Unable to recover a subnet for the requested stream owner {0}. TargetNode {1}.",
                    castedSourceNode.MasterStreamOwner.OwnerId, consumerNode));
                }
            }

            IEnumerable<Guid> route = DataAccess.NetworkRoute
                .GetHierarchicalRoute(consumerNode.Subnet, sourceNode.Subnet);

            foreach (Guid subnetId in route)
            {
                // The source and consumer subnets are already covered by those nodes, so only
                // intermediate subnets get a redirector.
                if (subnetId == sourceNode.Subnet || subnetId == consumerNode.Subnet)
                    continue;

                // Each redirector republishes the stream that the source node outputs.
                IFusionStreamUri streamUri = FusionStreamUriBuilder
                    .Create(SubnetLayer.GetOutputtedStreamSource(sourceNode))
                    .Build();

                StreamRedirectorNode streamRedirectorNode = new StreamRedirectorNode(streamRoute, streamUri, subnetId);
                streamRoute.InsertNodeInSubroute(consumerSubRoute, streamRedirectorNode, 0, 0);
            }
        }

        #endregion
    }
}
