#pragma warning disable 0618
using Lantedor.Net.Streaming;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Interfaces;
using Lantedor.StreamManagement.Role.AgentManagement;
using Lantedor.StreamManagement.Role.Common;
using Lantedor.StreamManagement.Role.DataLayer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Lantedor.StreamManagement.Role.RouteResolving.StreamRouting
{
    /// <summary>
    /// StreamRoute class
    /// </summary>
    public class StreamRoute : IStreamRoute
    {
        /// <summary>
        /// Gets or sets a value indicating whether this route result is from cache.
        /// </summary>
        /// <value><c>true</c> if this route result is from cache; otherwise, <c>false</c>.</value>
        public bool IsFromCache { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this route result is shareable.
        /// </summary>
        /// <value><c>true</c> if this route result is shareable; otherwise, <c>false</c>.</value>
        public bool IsShareableRoute { get; protected set; }

        /// <summary>
        /// Gets the nodes list.
        /// </summary>
        /// <value>The nodes list.</value>
        public List<StreamRouteNode> Nodes { get; protected set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance requires at least one redirector when multicast unsupported.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance requires at least one redirector when multicast unsupported; otherwise, <c>false</c>.
        /// </value>
        public bool RequiresAtLeastOneRedirectorWhenNoMulticast { get; set; }

        /// <summary>
        /// Gets the supported network transports.
        /// </summary>
        public NetworkTransports SupportedTransport { get; protected set; }

        /// <summary>
        /// Gets the target endpoint.
        /// </summary>
        /// <value>The target endpoint.</value>
        public StreamRouteNode TargetEndPoint { get; protected set; }

        /// <summary>
        /// Gets a list of temporary network routes from stream source to target end point.
        /// </summary>
        /// <value>The temporary network routes.</value>
        public List<NetworkRoute> TemporaryNetworkRoutes { get; private set; }

        /// <summary>
        /// Gets the unavailable Lantedor servers.
        /// </summary>
        /// <value>The unavailable Lantedor servers.</value>
        public List<LantedorServer> UnavailableLantedorServers { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamRoute"/> class.
        /// </summary>
        public StreamRoute() : this(true, (NetworkTransports.Tcp | NetworkTransports.Udp | NetworkTransports.TcpHttp))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamRoute"/> class.
        /// </summary>
        /// <param name="isShareable"><c>true</c> if the route is shareable with another client</param>
        /// <param name="supportedTransport">Stream route supported transports</param>
        public StreamRoute(bool isShareable, NetworkTransports supportedTransport)
        {
            // Every collection starts empty rather than null, so callers and Copy can enumerate or
            // call ToList without null checks.
            Nodes = new List<StreamRouteNode>();
            SupportedTransport = supportedTransport;
            IsFromCache = false;
            IsShareableRoute = isShareable;
            TemporaryNetworkRoutes = new List<NetworkRoute>();
            UnavailableLantedorServers = new List<LantedorServer>();

            // Defaults to true; Copy carries the current value over, so a copy keeps whatever the
            // caller set.
            RequiresAtLeastOneRedirectorWhenNoMulticast = true;
        }

        /// <summary>
        /// Adds the node to the route.
        /// </summary>
        /// <param name="node">StreamRouteNode which should be added to the route.</param>
        public void AddNodeToRoute(StreamRouteNode node)
        {
            AddNodeToRoute(node, false);
        }

        /// <summary>
        /// Adds the node to the route.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="isTargetEndPoint">Specify if the node is the target end point.</param>
        public void AddNodeToRoute(StreamRouteNode node, bool isTargetEndPoint)
        {
            // Only the target end point is guarded against duplicates; a plain node is appended
            // even if it is already in Nodes.
            if (isTargetEndPoint)
            {
                if (TargetEndPoint != null)
                {
                    // A second target end point is rejected before anything is added, so a failed
                    // call leaves Nodes and TargetEndPoint unchanged.
                    throw new InvalidOperationException("Only one TargetEndpoint can exist in a StreamRoute");
                }

                TargetEndPoint = node;
            }

            Nodes.Add(node);
        }

        /// <summary>
        /// Connects the rootNode and the target node to a newly created sub route.
        /// </summary>
        /// <param name="rootNode">The root node.</param>
        /// <param name="rootOutputId">Id of the root output.</param>
        /// <param name="targetNode">The target node.</param>
        /// <param name="targetInputId">Id of the target input.</param>
        /// <returns>A newly created Sub Route.</returns>
        public StreamSubRoute Connect(StreamRouteNode rootNode, int rootOutputId, StreamRouteNode targetNode, int targetInputId)
        {
            var subRoute = new StreamSubRoute(this)
            {
                Root =
                {
                    Node = rootNode,
                    Id = rootOutputId
                },
                Target =
                {
                    Node = targetNode,
                    Id = targetInputId
                }
            };
            // Dictionary.Add throws on a duplicate id, so reusing an output or input id that is
            // already connected fails here. If the target add throws, the root output has already
            // been registered.
            rootNode.Outputs.Add(rootOutputId, subRoute);
            targetNode.Inputs.Add(targetInputId, subRoute);

            return subRoute;
        }

        /// <summary>
        /// Returns a deep copy of this instance
        /// </summary>
        /// <returns>A deep copy of this instance</returns>
        public IStreamRoute Copy()
        {
            // The list properties are copied shallowly with ToList, so the copy can add or remove
            // entries, but the NetworkRoute and LantedorServer objects themselves are shared.
            var copy = new StreamRoute
            {
                IsFromCache = IsFromCache,
                IsShareableRoute = IsShareableRoute,
                RequiresAtLeastOneRedirectorWhenNoMulticast = RequiresAtLeastOneRedirectorWhenNoMulticast,
                SupportedTransport = SupportedTransport,
                TemporaryNetworkRoutes = TemporaryNetworkRoutes.ToList(),
                UnavailableLantedorServers = UnavailableLantedorServers.ToList()
            };

            foreach (var node in Nodes)
            {
                // Node types not listed here are skipped and do not appear in the copy.
                switch (node.Type)
                {
                    case StreamRouteNodeType.StreamConsumer:
                        // The consumer node becomes the copy's TargetEndPoint, which assumes at
                        // most one consumer exists in the route.
                        copy.TargetEndPoint = new StreamConsumerNode((StreamConsumerNode)node);
                        copy.Nodes.Add(copy.TargetEndPoint);
                        break;
                    case StreamRouteNodeType.StreamFilter:
                        var filterNode = (StreamFilterNode)node;
                        // Redirectors are stored as filter nodes, so the filter id decides which
                        // copy constructor runs. The cast assumes every node carrying that id is a
                        // StreamRedirectorNode.
                        if (filterNode.StreamFilter == Guids.StreamFilterRedirector)
                        {
                            copy.Nodes.Add(new StreamRedirectorNode((StreamRedirectorNode)filterNode));
                        }
                        else
                        {
                            copy.Nodes.Add(new StreamFilterNode(filterNode));
                        }

                        break;
                    case StreamRouteNodeType.StreamSource:
                        copy.Nodes.Add(new StreamSourceNode((StreamSourceNode)node));
                        break;
                }
            }

            // For each copied node restablish route
            copy.Nodes.ForEach(x => x.SetRoute(copy));
            return copy;
        }

        /// <summary>
        /// Disconnect rootNode output and target node input.
        /// </summary>
        /// <param name="rootNode">The root node.</param>
        /// <param name="rootOutputId">Id of the root output.</param>
        /// <param name="targetNode">The target node.</param>
        /// <param name="targetInputId">Id of the target input.</param>
        public void Disconnect(StreamRouteNode rootNode, int rootOutputId, StreamRouteNode targetNode, int targetInputId)
        {
            // This only drops the dictionary entries on both ends. Removing an id that is absent
            // does nothing, and Nodes is left untouched.
            rootNode.Outputs.Remove(rootOutputId);
            targetNode.Inputs.Remove(targetInputId);
        }

        /// <summary>
        /// Inserts the node in the sub route, connecting the node's ouput 0 to subroot target id and subroot root output id to the subroots's target id.
        /// </summary>
        /// <param name="subRoute">The sub route.</param>
        /// <param name="newNode">The new node.</param>
        /// <param name="inputId">The new node's input id to be connected to existing subroot output id.</param>
        /// <param name="outputId">The new node's output id to be connected to existing subroot input id.</param>
        /// <returns>A new subroute between the new node and the existing subroot target node.</returns>
        public StreamSubRoute InsertNodeInSubroute(StreamSubRoute subRoute, StreamRouteNode newNode, int inputId, int outputId)
        {
            var existingRoot = subRoute.Root;
            var existingRootNode = existingRoot.Node;
            // The existing sub route object is kept and retargeted to start at the new node, while
            // a fresh sub route bridges the old root and the new node. Example: A->B becomes A->N
            // (new) and N->B (existing).
            var newSubroute = new StreamSubRoute(this);

            subRoute.Root = new StreamSubRoute.EndPoint
            {
                Node = newNode,
                Id = outputId
            };

            newSubroute.Root = existingRoot;
            newSubroute.Target.Node = newNode;
            newSubroute.Target.Id = inputId;

            // The old output entry is removed before the new one is written. The two ids are the
            // same because newSubroute.Root is existingRoot, so this is effectively a replacement.
            existingRootNode.Outputs.Remove(existingRoot.Id);
            existingRootNode.Outputs[newSubroute.Root.Id] = newSubroute;
            // Indexer assignment is used here rather than Add, so an id already present on the new
            // node is overwritten instead of throwing.
            newNode.Outputs[subRoute.Root.Id] = subRoute;
            newNode.Inputs[newSubroute.Target.Id] = newSubroute;

            Nodes.Add(newNode);

            return newSubroute;
        }

        /// <summary>
        /// Removes the node from route.
        /// </summary>
        /// <param name="node">The node.</param>
        public void RemoveNodeFromRoute(StreamRouteNode node)
        {
            // The values are snapshotted first because Disconnect removes entries from the
            // dictionary being enumerated.
            var oldSubrouteList = new List<StreamSubRoute>(node.Inputs.Values);
            foreach (var oldSubroute in oldSubrouteList)
            {
                Disconnect(oldSubroute.Root.Node, oldSubroute.Root.Id, oldSubroute.Target.Node, oldSubroute.Target.Id);
            }

            oldSubrouteList = new List<StreamSubRoute>(node.Outputs.Values);
            foreach (var oldSubroute in oldSubrouteList)
            {
                Disconnect(oldSubroute.Root.Node, oldSubroute.Root.Id, oldSubroute.Target.Node, oldSubroute.Target.Id);
            }

            // Nodes.Remove does not clear TargetEndPoint, so removing the target node leaves that
            // property still pointing at it.
            Nodes.Remove(node);
        }

        /// <summary>
        /// Sets the unavailable servers.
        /// </summary>
        /// <param name="unavailableServers">The unavailable servers.</param>
        public void SetUnavailableServers(IList<LantedorServer> unavailableServers)
        {
            // The given list is copied, so later changes to the caller's list do not affect this
            // route.
            UnavailableLantedorServers = new List<LantedorServer>(unavailableServers);
        }

        /// <summary>
        /// Returns an string containing the route definition in order to trace this route.
        /// </summary>
        public override string ToString()
        {
            var routeAsXml = new StreamRouteSerializer();
            using (var stringWriter = new StringWriter())
            {
                using (var writer = new XmlTextWriter(stringWriter))
                {
                    writer.Formatting = Formatting.Indented;
                    // The output is indented XML and is intended for tracing; it rebuilds the
                    // serialization on every call.
                    routeAsXml.SerializeStreamRouteToXml(this).WriteTo(writer);
                    return stringWriter.ToString();
                }
            }
        }
    }
}
#pragma warning restore 0618
