using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Concurrency;
using Lantedor.Diagnostics.Logging;
using Lantedor.Net.Streaming;
using Lantedor.StreamManagement.Interfaces;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;

namespace Lantedor.StreamManagement.Role.RouteResolving.RouteResolvingLayers
{
    /// <summary>
    /// This class is the entry-point for the endpoint evaluation layer.
    /// </summary>
    internal class EndPointLayer : RouteResolvingLayer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EndPointLayer"/> class.
        /// </summary>
        /// <param name="dataAccess">The data access.</param>
        public EndPointLayer(IDataAccess dataAccess, ILogger logger)
            : base(dataAccess,logger)
        {
        }

        /// <summary>
        /// Evaluates the end points asynchronous.
        /// </summary>
        /// <param name="streamRoute">The stream route.</param>
        /// <param name="consumerSubnet">The consumer subnet.</param>
        /// <param name="request">The request.</param>
        /// <param name="targetVersion">The minimal video descriptor version required of the destination endpoint.</param>
        public IEnumerator<IContinuation> EvaluateEndPointsAsync(StreamRoute streamRoute, Guid consumerSubnet, IStreamRouteRequest request, Sentinel.Common.Config.Enumerations.NetworkTransports consumerSupportedTransport, Version targetVersion)
        {
            Logger.TraceInformation("Evaluating end points between consumer in subnet '{0}' and FusionStreamUri '{1}'", consumerSubnet, request.FusionStreamUri);

            // 1. Create a node that will materialize the actual target
            StreamRouteNode targetNode = CreateNodeFromConsumerInfo(streamRoute, consumerSubnet, consumerSupportedTransport);
            // The target node carries the minimal descriptor version required of the destination
            // endpoint.
            targetNode.Version = targetVersion;

            // 2. Iterate through the complete search
            FusionStreamUriBuilder fusionStreamUriBuilder = FusionStreamUriBuilder.Create(request.FusionStreamUri);

            // Yielding hands the nested call to the call flow. EndContinuation runs after it
            // resumes, and only then is Result read.
            CallFlowContinuation continuation = Callflow.CreateContinuation(CreateNodeFromStreamUriAsync(streamRoute, fusionStreamUriBuilder));
            yield return continuation;
            continuation.EndContinuation();

            // Result is the node built from the request URI, which is a filter, a source or
            // another node kind. The builder may have been changed while source info was fetched,
            // so the request URI is rebuilt from it afterwards.
            StreamRouteNode previousNode = (StreamRouteNode)continuation.Result;

            // Set some variables that have been eventually modified.
            request.FusionStreamUri = fusionStreamUriBuilder.Build();

            // 3. Connect our node with the target
            streamRoute.Connect(previousNode, 0, targetNode, 0);

            // 4. Recursively evaluate all the other inputs
            continuation = Callflow.CreateContinuation(EvaluateEndPointsAsync(streamRoute, previousNode));
            // Filter inputs are expanded only after the top node is connected to the target, so
            // the whole tree hangs under the consumer.
            yield return continuation;
            continuation.EndContinuation();
        }

        /// <summary>
        /// Creates the node from consumer information.
        /// </summary>
        /// <param name="streamRoute">The stream route.</param>
        /// <param name="consumerSubnet">The consumer subnet.</param>
        protected StreamRouteNode CreateNodeFromConsumerInfo(StreamRoute streamRoute, Guid consumerSubnet, Sentinel.Common.Config.Enumerations.NetworkTransports consumerSupportedTransport)
        {
            Logger.TraceInformation("Creating stream consumer node => {0}", consumerSubnet);

            StreamConsumerNode node = new StreamConsumerNode(streamRoute, consumerSubnet, consumerSupportedTransport);
            streamRoute.AddNodeToRoute(node, true);

            return node;
        }

        /// <summary>
        /// Creates the node from a service or a stream source (recursively)
        /// </summary>
        /// <param name="streamRoute">The stream route.</param>
        /// <param name="fusionStreamUriBuilder">The fusion stream URI.</param>
        protected IEnumerator<IContinuation> CreateNodeFromStreamUriAsync(StreamRoute streamRoute, FusionStreamUriBuilder fusionStreamUriBuilder)
        {
            // The URI is built from the builder's current state. Source info lookup below gets the
            // builder itself and may change it after this snapshot.
            IFusionStreamUri fusionStreamUri = fusionStreamUriBuilder.Build();

            // The subnet is left as Guid.Empty here. For source nodes, TreeSubnetLayer fills it in
            // later from the stream owner.
            StreamRouteNode node = StreamRouteNodeBuilder.BuildStreamNode(streamRoute, fusionStreamUri.SourceType, fusionStreamUri, Guid.Empty);

            // Make sure the node is within our stream route..
            streamRoute.AddNodeToRoute(node);

            // The node kind decides the follow-up. A filter gets its id and output transport, a
            // source gets its locators and owner info, and other kinds are returned as built.
            if (node is StreamFilterNode)
            {
                Logger.TraceInformation("Creating stream filter node for stream uri '{0}'", fusionStreamUri);

                StreamFilterNode streamFilterNode = node as StreamFilterNode;
                // Update the node with filter id.
                streamFilterNode.StreamFilter = fusionStreamUri.Path.CollectionId;

                // Update the filter input
                UpdateFilterInputsAndOutputs(fusionStreamUri, streamFilterNode);
            }
            else if (node is StreamSourceNode)
            {
                Logger.TraceInformation("Creating stream source node for stream uri '{0}'", fusionStreamUri);

                // Update the source info
                CallFlowContinuation c = Callflow.CreateContinuation(UpdateSourceInfoAsync((node as StreamSourceNode), fusionStreamUriBuilder));
                yield return c;
                c.EndContinuation();
            }

            // CallFlowReturn hands the node back as the continuation Result that callers cast to
            // StreamRouteNode.
            yield return new CallFlowReturn(node);
        }

        /// <summary>
        /// Evaluates the end points asynchronous.
        /// </summary>
        /// <param name="streamRoute">The stream route.</param>
        /// <param name="currentNode">The current node.</param>
        protected IEnumerator<IContinuation> EvaluateEndPointsAsync(StreamRoute streamRoute, StreamRouteNode currentNode)
        {
            // Only filter nodes have inputs to expand. Sources and other nodes end the recursion.
            if (currentNode is StreamFilterNode)
            {
                StreamFilterNode streamFilterNode = currentNode as StreamFilterNode;
                foreach (var filterInputs in streamFilterNode.FilterInputs)
                {
                    // The key is the filter's input slot. The node built from the input's URI is
                    // connected to that slot, and its own inputs are expanded depth-first before
                    // the next key.
                    int inputId = filterInputs.Key;
                    FusionStreamUriBuilder filterStreamUri = FusionStreamUriBuilder.Create(filterInputs.Value);

                    // Create node
                    CallFlowContinuation continuation = Callflow.CreateContinuation(CreateNodeFromStreamUriAsync(streamRoute, filterStreamUri));
                    yield return continuation;
                    continuation.EndContinuation();

                    StreamRouteNode inputNode = (StreamRouteNode)continuation.Result;

                    // Connect node
                    streamRoute.Connect(inputNode, 0, currentNode, inputId);

                    // Evaluate inputnode
                    continuation = Callflow.CreateContinuation(EvaluateEndPointsAsync(streamRoute, inputNode));
                    yield return continuation;
                    continuation.EndContinuation();
                }
            }
        }

        /// <summary>
        /// Updates the filter inputs and outputs.
        /// </summary>
        /// <param name="fusionStreamUri">The fusion stream URI.</param>
        /// <param name="filterNode">The filter node.</param>
        protected void UpdateFilterInputsAndOutputs(IFusionStreamUri fusionStreamUri, StreamFilterNode filterNode)
        {
            // The stored filter definition is looked up by the filter's path URI.
            StreamFilter streamFilter = DataAccess.StreamFilter.Get(fusionStreamUri.Path.Uri());

            // The conversion goes through the underlying byte value, so it assumes both transport
            // enumerations use the same numeric values.
            filterNode.OutputTransport = (Sentinel.Common.Config.Enumerations.NetworkTransports)(byte)streamFilter.OutputTransport;

            Logger.TraceInformation("Setting OutputTransport = '{0}' for stream filter node", filterNode.OutputTransport);
        }

        /// <summary>
        /// Updates the source info.
        /// </summary>
        /// <param name="sourceNode">The source node.</param>
        /// <param name="fusionStreamUriBuilder">The fusion URI.</param>
        protected IEnumerator<IContinuation> UpdateSourceInfoAsync(StreamSourceNode sourceNode, FusionStreamUriBuilder fusionStreamUriBuilder)
        {
            // Update StreamLocators
            sourceNode.StreamLocatorIds = fusionStreamUriBuilder.QueryBuilder.StreamLocators.ToList();

            // Get the owner's information. We materialize his source info to allow caching of the results.
            CallFlowContinuation continuation = Callflow.CreateContinuation(StreamSourceInfoGetter.GetStreamSourceInfoAsync(sourceNode, fusionStreamUriBuilder.QueryBuilder.StreamOwner, fusionStreamUriBuilder));
            // The builder is passed along so the source info lookup can adjust the query, and the
            // caller rebuilds the request URI from it afterwards.
            yield return continuation;
            continuation.EndContinuation();
        }
    }
}
