/*
 * Walks a stream route from its target toward its sources and, for each input subroute, asks
 * GetTransformationNode for a node to place between that subroute's root and the current node. A
 * node it returns is inserted at the front of the subroute, and the walk continues from that
 * inserted node. When nothing is returned, the walk goes no further along that input.
 */
using System;
using Lantedor.Platform;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;
using Lantedor.VideoSurveillance.Common.WeightedGraph;

namespace Lantedor.StreamManagement.Role.RouteResolving.RouteResolvingLayers
{
    internal sealed class TransformationLayer
    {
        public static void EvaluateTransformations(StreamRoute streamRoute)
        {
            if (streamRoute.TargetEndPoint == null)
                throw new InvalidOperationException("No Target was found, so impossible to evaluate Transformations.");

            EvaluateTransformations(streamRoute, streamRoute.TargetEndPoint);
        }


        private static void EvaluateTransformations(StreamRoute streamRoute, StreamRouteNode currentNode)
        {
            foreach (StreamSubRoute inputStream in currentNode.Inputs.Values)
            {
                StreamRouteNode rootNode = inputStream.Root.Node;

                StreamRouteNode transformationNode = GetTransformationNode(rootNode, currentNode);

                if (transformationNode != null)
                {
                    streamRoute.InsertNodeInSubroute(inputStream, transformationNode, 0, 0);

                    //select new root in case of more intricate graphs
                    EvaluateTransformations(streamRoute, transformationNode); 
                }
            }
        }

        private static StreamRouteNode GetTransformationNode(StreamRouteNode rootNode, StreamRouteNode targetNode)
        {
            return null;
        }
    }
}
