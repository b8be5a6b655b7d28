using System.Collections.Generic;
using Lantedor.Diagnostics.Logging;
using Lantedor.Net.Streaming;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;
using NetworkTransports = Lantedor.Sentinel.Common.Config.Enumerations.NetworkTransports;

namespace Lantedor.StreamManagement.Role.RouteResolving.RouteResolvingLayers
{
    /// <summary>
    /// This class is in charge of cleaning extra useless nodes
    /// </summary>
    internal class CleanUpRouteLayer : RouteResolvingLayer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CleanUpRouteLayer"/> class.
        /// </summary>
        /// <param name="dataAccess">The data access.</param>
        public CleanUpRouteLayer(IDataAccess dataAccess, ILogger logger)
            : base(dataAccess, logger)
        {
        }

        /// <summary>
        /// Cleans up route.
        /// </summary>
        /// <param name="streamRoute">The stream route.</param>
        public void CleanUpRoute(StreamRoute streamRoute)
        {
            // Cleanup walks upstream starting from the consumer, so it cannot run without a target
            // and throws instead.
            if (streamRoute.TargetEndPoint == null)
            {
                throw new System.InvalidOperationException("No Target was found, so impossible to evaluate CleanUp.");
            }

            CleanUnnecessaryRedirectors(streamRoute, streamRoute.TargetEndPoint);
        }

        /// <summary>
        /// Cleans the unnecessary redirectors.
        /// </summary>
        /// <param name="streamRoute">The stream route.</param>
        /// <param name="currentNode">The current node.</param>
        private static void CleanUnnecessaryRedirectors(StreamRoute streamRoute, StreamRouteNode currentNode)
        {
            // Save the inputs in case of node removal obviously.
            List<StreamSubRoute> inputs = new List<StreamSubRoute>(currentNode.Inputs.Values);

            // 1. Evaluate if the node can be removed
            if ((currentNode is StreamRedirectorNode) &&
                currentNode.Inputs.Count == 1 &&
                currentNode.Outputs.Count == 1)
            {
                // Both neighbours are captured before removal, because removing the redirector
                // detaches its subroutes.
                StreamRouteNode inputNode = currentNode.Inputs[0].Root.Node;
                StreamRouteNode outputNode = currentNode.Outputs[0].Target.Node;

                // 1.1 Evaluate that TCP transfer is active on both sides (unicast, i.e. the one to get rid off)
                if ((currentNode.Inputs[0].ComputedTransport & NetworkTransports.Tcp) != NetworkTransports.None
                    && (currentNode.Outputs[0].ComputedTransport & NetworkTransports.Tcp) != NetworkTransports.None)
                {
                    // This is read before removal so the bypass link reconnects to the same input
                    // slot of the downstream node.
                    int subrouteOutputId = currentNode.Outputs[0].Target.Id;

                    // 1.2 Remove the node
                    streamRoute.RemoveNodeFromRoute(currentNode);

                    // The redirector is bypassed with a direct link from its upstream node's
                    // output 0 to the downstream node, marked as accepting every transport.
                    StreamSubRoute link = streamRoute.Connect(inputNode, 0, outputNode, subrouteOutputId);
                    link.ComputedTransport = NetworkTransports.All;
                    link.SupportedTransport = link.ComputedTransport;
                }
            }

            // 2. Go through the other nodes
            foreach (StreamSubRoute input in inputs)
            {
                // The recursion uses the inputs saved before any removal, so it still continues
                // upstream after a redirector has been bypassed.
                StreamSourceNode streamSourceNode = input.Root.Node as StreamSourceNode;
                CleanUnnecessaryRedirectors(streamRoute, streamSourceNode);
            }
        }
    }
}
