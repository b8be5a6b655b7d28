/*
 * Rewrites a stream route, walked from its target endpoint back toward its sources. It inserts
 * redirector nodes so media is multicast at least once per subnet or carried across subnets. It
 * cuts out explicit redirectors whose subnet cannot host one. Each insertion or removal changes
 * subroute end nodes, so the affected subroutes are re-evaluated through
 * NetworkRouteLayer.EvaluateSubNetworkRoute, which reads the subnet and network route tables plus
 * the route's temporary network routes. After each input is handled, ValidateTransport throws
 * UnsupportedRedirectionException if a subroute on the way has no computed transport. A second
 * recursive pass then assigns proxy servers to stream filter nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Diagnostics.Logging;
using Lantedor.Net.Streaming;
using Lantedor.Net.Streaming.Sdp.Media;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Common;
using Lantedor.StreamManagement.Configuration;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;

namespace Lantedor.StreamManagement.Role.RouteResolving.RouteResolvingLayers
{
    class RedirectorLayer : RouteResolvingLayer
    {
        public RedirectorLayer( IDataAccess dataAccess, ILogger logger )
            : base( dataAccess, logger )
        {
        }

        /// <summary>
        /// Removes the single node between targetNode and its upstream node and wires that upstream
        /// node straight to targetNode; both nodes must have exactly one input or this throws.
        /// </summary>
        public void BypassRootNode( StreamRoute streamRoute, StreamRouteNode targetNode, Uri uri )
        {
            StreamSourceNode rootNode = GetRootNode( targetNode );

            if( targetNode.Inputs.Count != 1 || rootNode.Inputs.Count != 1 )
            {
                throw new InvalidOperationException( "This was implemented only to work with redirectors (no multiple inputs). When transformations are added, update this!" );
            }

            // The direct link can only use what both old hops supported, e.g. Udp|Multicast
            // upstream and Udp|Tcp downstream leaves Udp; private addressing is kept only if both
            // hops used it.
            NetworkTransports transport = (NetworkTransports)( (byte)rootNode.Inputs[0].SupportedTransport & (byte)targetNode.Inputs[0].SupportedTransport );

            bool usePrivateAddress = rootNode.Inputs[0].UsePrivateAddress && targetNode.Inputs[0].UsePrivateAddress;

            // newRootNode is the node that fed the removed one, found before the removal.
            StreamSourceNode newRootNode = RemoveRootNode( streamRoute, targetNode );

            StreamSubRoute newSubRoute = streamRoute.Connect( newRootNode, 0, targetNode, 0 );

            // Routes are added in both directions with the same transport because
            // GetNetworkRouteInfo strips Tcp from the forward route and takes Tcp only from the
            // reverse one; it reads these only when the database has no route between the two
            // subnets.
            streamRoute.TemporaryNetworkRoutes.Add( new NetworkRoute()
            {
                SubnetFrom = newSubRoute.Root.Node.Subnet,
                SubnetTo = newSubRoute.Target.Node.Subnet,
                Transport = (byte)transport,
                UsePrivateAddress = usePrivateAddress
            } );

            streamRoute.TemporaryNetworkRoutes.Add( new NetworkRoute()
            {
                SubnetFrom = newSubRoute.Target.Node.Subnet,
                SubnetTo = newSubRoute.Root.Node.Subnet,
                Transport = (byte)transport,
                UsePrivateAddress = usePrivateAddress
            } );

            // Computes the new subroute's transports, using the temporary routes just added.
            NetworkRouteLayer.EvaluateSubNetworkRoute( Logger, DataAccess, streamRoute, newSubRoute, uri );
        }

        /// <summary>
        /// Does nothing when redirection is switched off in the application configuration;
        /// otherwise runs the redirector pass from the target endpoint, then the proxy-server pass
        /// over the resulting graph.
        /// </summary>
        public void EvaluateRedirectors( StreamRoute streamRoute, IFusionStreamUri uri )
        {
            if( !ApplicationConfiguration.Instance.IsRedirectionEnabled )
            {
                return;
            }

            if( streamRoute.TargetEndPoint == null )
            {
                throw new InvalidOperationException( "No Target was found, so impossible to evaluate Redirectors." );
            }

            EvaluateRedirectors( streamRoute, streamRoute.TargetEndPoint, uri );

            EvaluateRedirectorsWithProxyServers( streamRoute, streamRoute.TargetEndPoint, uri );
        }

        /// <summary>
        /// Returns the node feeding targetNode's only input, or null if targetNode is a
        /// StreamSource or that input's root is not a StreamSourceNode; more than one input throws.
        /// </summary>
        public StreamSourceNode GetRootNode( StreamRouteNode targetNode )
        {
            if( targetNode.Type == StreamRouteNodeType.StreamSource )
            {
                return null;
            }

            if( targetNode.Inputs.Count != 1 )
            {
                throw new InvalidOperationException( "This was implemented only to work with redirectors (no multiple inputs). When transformations are added, update this!" );
            }

            return targetNode.Inputs[0].Root.Node as StreamSourceNode;
        }

        /// <summary>
        /// Warning : this method remove the node but does not remove its associated subroute. Note that existing subroute still refer to it.
        /// </summary>
        public StreamSourceNode RemoveRootNode( StreamRoute streamRoute, StreamRouteNode targetNode )
        {
            // rootNode is the middle node to drop and newRootNode the node feeding it; a null
            // newRootNode means the middle node is the source itself, which cannot be removed.
            StreamSourceNode rootNode = GetRootNode( targetNode );

            StreamSourceNode newRootNode = GetRootNode( rootNode );

            if( newRootNode == null )
            {
                throw new InvalidOperationException( "Only remove node between a consumer and a source. Cannot remove the source node." );
            }

            streamRoute.RemoveNodeFromRoute( rootNode );

            return newRootNode;
        }

        /// <summary>
        /// True only if the target subnet's transports, narrowed by a consumer's own supported
        /// transports, still include Multicast; e.g. subnet Multicast|Udp with a Udp-only consumer
        /// gives false.
        /// </summary>
        protected static bool CanSendMulticastToTarget( StreamRouteNode targetNode, NetworkTransports targetSubnetTransport )
        {
            //If the node has no children (target node) it cannot receive multicast stream, we are sure.
            NetworkTransports targetSupportedTransport = targetSubnetTransport;

            if( targetNode is StreamConsumerNode )
            {
                targetSupportedTransport = targetSupportedTransport & ( (StreamConsumerNode)targetNode ).ConsumerSupportedTransport;
            }

            return ( targetSupportedTransport & NetworkTransports.Multicast ) == NetworkTransports.Multicast;
        }

        //Replaced from the Blade Called "ValidateTransportForSubNet"
        protected static void ValidateTransport( StreamRouteNode currentNode, StreamRouteNode sourceNode )
        {
            // Walks inputs from currentNode toward sourceNode and throws when a subroute on the
            // way has no computed transport; reaching sourceNode ends that branch, and a branch
            // that never meets it runs until nodes with no inputs.
            if( currentNode == sourceNode )
            {
                return;
            }

            //For every input of currentNode, check its associated output transport
            //Evaluate all leaves recursively
            foreach( StreamSubRoute subRoute in currentNode.Inputs.Values )
            {
                if( subRoute.ComputedTransport == NetworkTransports.None )
                {
                    throw new UnsupportedRedirectionException( string.Format( "Cannot establish route between subnet {0} and {1}. No common transport protocol was found.", subRoute.Root.Node.Subnet, currentNode.Subnet ) );
                }

                ValidateTransport( subRoute.Root.Node, sourceNode );
            }
        }

        /// <summary>
        /// Inserts a redirector in the root's subnet that carries the root's output stream, when
        /// that subnet can host a stream filter agent. If it cannot, federated streams get null and
        /// all others throw.
        /// </summary>
        protected StreamRedirectorNode AddRedirectorToRoute( StreamRoute streamRoute, StreamSubRoute subRoute, StreamSourceNode rootNode, IFusionStreamUri uri )
        {
            if( CanAddRedirectorInSubnet( rootNode ) )
            {
                StreamRedirectorNode redirector = new StreamRedirectorNode( streamRoute, rootNode. OutputtedFusionStream, rootNode.Subnet );

                StreamSubRoute sr = streamRoute.InsertNodeInSubroute( subRoute, redirector, 0, 0 );

                // Both the original subroute and the one returned by the insertion are
                // re-evaluated, since their end nodes changed.
                NetworkRouteLayer.EvaluateSubNetworkRoute( Logger, DataAccess, streamRoute, subRoute, uri.Uri );

                NetworkRouteLayer.EvaluateSubNetworkRoute( Logger, DataAccess, streamRoute, sr, uri.Uri );

                return redirector;
            }

            //We cannot do anything, and for federated streams, it's acceptable. (We are sure that the stream will be coming in at least one redirector in the subnet.
            if( !rootNode.IsFederatedStream )
            {
                throw new UnsupportedRedirectionException( string.Format( "Cannot add a required redirector in subnet '{0}'", rootNode.Subnet ) );
            }

            return null;
        }

        /// <summary>
        /// Unlike the overload above, this one does not check whether the subnet can host a
        /// redirector; its caller checks the target node's subnet first. The caller may insert a
        /// second redirector into the returned subroute.
        /// </summary>
        protected StreamSubRoute AddRedirectorToRoute( StreamRoute streamRoute, StreamSubRoute subRoute, Uri outputtedUri, Guid subnet, IFusionStreamUri uri )
        {
            //Same as above without StreamRouteNode as inputs.
            IFusionStreamUri outputtedFusionStream = FusionStreamUriBuilder.Create( outputtedUri ).Build();

            StreamRedirectorNode redirector = new StreamRedirectorNode( streamRoute, outputtedFusionStream, subnet );

            StreamSubRoute sr = streamRoute.InsertNodeInSubroute( subRoute, redirector, 0, 0 );

            NetworkRouteLayer.EvaluateSubNetworkRoute( Logger, DataAccess, streamRoute, subRoute, uri.Uri );

            NetworkRouteLayer.EvaluateSubNetworkRoute( Logger, DataAccess, streamRoute, sr, uri.Uri );

            return sr;
        }

        protected bool CanAddRedirectorInSubnet( StreamRouteNode routeNode )
        {
            return DataAccess.LantedorServer.IsAgentSupportedOnSubnet( routeNode.Subnet, AgentTypes.StreamFilter );
        }

        /// <summary>
        /// True only when both the subroute's supported transport and the root subnet's transport
        /// include Multicast.
        /// </summary>
        protected bool CanSendMulticastFromSubnet( StreamSubRoute subRoute, StreamSourceNode rootNode )
        {
            NetworkTransports rootSupportedTransport = GetSupportedTransport( rootNode );
            return ( subRoute.SupportedTransport & rootSupportedTransport & NetworkTransports.Multicast ) == NetworkTransports.Multicast;
        }

        /// <summary>
        /// For each input of targetNode, decides whether to insert a redirector or bypass an
        /// existing one, checks the transports, then recurses into the original root node, so
        /// inserted redirectors are not evaluated themselves.
        /// </summary>
        protected void EvaluateRedirectors( StreamRoute streamRoute, StreamRouteNode targetNode, IFusionStreamUri uri )
        {
            NetworkTransports targetTransport = GetSupportedTransport( targetNode );

            foreach( StreamSubRoute subRoute in targetNode.Inputs.Values )
            {
                StreamSourceNode rootNode = subRoute.Root.Node as StreamSourceNode;

                if( rootNode == null )
                {
                    throw new InvalidOperationException( "Every routes node from here should at least inherits from StreamSourceNode." );
                }

                //Precondition: The explicit redirectors that remain in the route are those that must be executed on a specific server.
                //We are accepting everything, so we need to bypass this kind of redirectors if we cannot add a redirector instead
                if( rootNode is StreamRedirectorNode && IsRedirectorNeededInSubnet( subRoute, rootNode ) && !CanAddRedirectorInSubnet( rootNode ) )
                {
                    // The explicit redirector cannot stay and no replacement fits in its subnet,
                    // so it is cut out; targetNode's inputs have changed, so the loop is left and
                    // the recursive call starts over on the new input.
                    BypassRootNode( streamRoute, targetNode, uri.Uri );

                    //Continue evaluating the new RootNode - Recursive call
                    EvaluateRedirectors( streamRoute, targetNode, uri );

                    return;
                }

                // Stays true when multicast works on both sides of a shareable subroute; false
                // sends control to the target-subnet or fallback redirector placement below.
                bool portCanBeShared = true;

                if( subRoute.IsShareable )
                {
                    //Port can be shared but we want to go in multicast at least 1 time on each subnet

                    //Precondition: For integration tries 'CanSendMulticastToTarget'.
                    if( CanSendMulticastToTarget( targetNode, targetTransport ) )
                    {
                        if( CanSendMulticastFromSubnet( subRoute, rootNode ) )
                        {
                            //Add redirector to subnet if all but last supports multicast
                            if( ( rootNode.OutputTransport & NetworkTransports.Multicast ) == 0 )
                            {
                                // Multicast is possible on both sides, but the root does not
                                // output it, so a redirector in the root subnet is added.
                                AddRedirectorToRoute( streamRoute, subRoute, rootNode, uri );
                            }
                        }
                        else
                        {
                            portCanBeShared = false;
                        }
                    }
                    else
                    {
                        portCanBeShared = false;
                    }

                    if( !portCanBeShared )
                    {
                        // If the target subnet can host a redirector, one goes there unless the
                        // target is a filter, plus one in a different root subnet that can host
                        // it. Otherwise a non-filter root on a route that requires a redirector
                        // without multicast gets one in its subnet.
                        if( CanAddRedirectorInSubnet( targetNode ) )
                        {
                            //Add a redirector on the target subnet - Precondition: Always make the last subroute multicast rerouted to itself.
                            StreamSubRoute newSubRoute = subRoute;

                            if( !( targetNode is StreamFilterNode ) )
                            {
                                // The target-subnet redirector re-outputs the root's stream, and
                                // the subroute it returns is the one the root-subnet redirector is
                                // inserted into.
                                newSubRoute = AddRedirectorToRoute( streamRoute, subRoute, rootNode.OutputtedFusionStream.Uri, targetNode.Subnet, uri );
                            }

                            // Target Subnet does not support Multicast. Add one in the root subnet
                            if( CanAddRedirectorInSubnet( rootNode ) && rootNode.Subnet != targetNode.Subnet && !( rootNode is StreamFilterNode ) )
                            {
                                AddRedirectorToRoute( streamRoute, newSubRoute, rootNode, uri );
                            }
                        }
                        else if( !( rootNode is StreamFilterNode ) && streamRoute.RequiresAtLeastOneRedirectorWhenNoMulticast )
                        {
                            //There is no target subnet redirector possible, we still add a redirector to bypass the "IAgentFactory.Current.AgentType == AgentTypes.StreamSource" restriction
                            AddRedirectorToRoute( streamRoute, subRoute, rootNode, uri );
                        }
                    }
                }
                else if( rootNode.Type == StreamRouteNodeType.StreamSource )
                {
                    //Precondition: If one of the destination of the camera source is not on the same subnet, on the same version, or the playback is limited, then add a redirector.
                    if( subRoute.Target.Node.Subnet != rootNode.Subnet || subRoute.Target.Node.Version != rootNode.Version || IsRedirectorNeededInSubnetBecauseOfPlaybackLimitation( rootNode ) )
                    {
                        // On a non-shareable route from a media source, a redirector is added when
                        // the target is in another subnet or at another version, or when the
                        // stream's owner servers are playback limited.
                        AddRedirectorToRoute( streamRoute, subRoute, rootNode, uri );
                    }
                }

                // Checks the hops from targetNode down to rootNode, including any redirector just
                // inserted between them.
                ValidateTransport( targetNode, rootNode );

                //Continue evaluating the new RootNode - Recursive call
                EvaluateRedirectors( streamRoute, rootNode, uri );
            }
        }

        /// <summary>
        /// Visits every node upstream of currentNode; only stream filter nodes are changed, and
        /// each must have exactly one output.
        /// </summary>
        protected void EvaluateRedirectorsWithProxyServers( StreamRoute streamRoute, StreamRouteNode currentNode, IFusionStreamUri uri )
        {
            if( currentNode is StreamFilterNode )
            {
                StreamFilterNode streamFilterNode = currentNode as StreamFilterNode;
                if( streamFilterNode.Outputs.Count != 1 )
                {
                    throw new InvalidOperationException( "There should be 1 output to a stream filter node." );
                }

                SetProxyServersForStreamFilterNode( currentNode, streamFilterNode );
            }

            foreach( StreamSubRoute route in currentNode.Inputs.Values )
            {
                //Continue evaluating the new RootNode - Recursive call
                EvaluateRedirectorsWithProxyServers( streamRoute, route.Root.Node, uri );
            }
        }

        /// <summary>
        /// The subnet's transport flags from the database, cast to NetworkTransports.
        /// </summary>
        protected NetworkTransports GetSupportedTransport( StreamRouteNode routeNode )
        {
            return (NetworkTransports)DataAccess.Subnet.Get( routeNode.Subnet ).Transport;
        }

        /// <summary>
        /// node is an explicit redirector; it is needed when multicast fails on its output subroute
        /// or on its first input subroute. The cast throws if that input's root is not a
        /// StreamSourceNode.
        /// </summary>
        private bool IsRedirectorNeededInSubnet( StreamSubRoute subRoute, StreamSourceNode node )
        {
            StreamSubRoute inputRoute = node.Inputs[0];

            StreamSourceNode rootNode = (StreamSourceNode)inputRoute.Root.Node;

            return !CanSendMulticastFromSubnet( subRoute, node ) || !CanSendMulticastFromSubnet( inputRoute, rootNode );
        }

        private bool IsRedirectorNeededInSubnetBecauseOfPlaybackLimitation( StreamSourceNode rootNode )
        {
            // Maps the root's stream owners to their distinct owning servers, then asks the data
            // layer whether those servers are playback limited.
            List<Guid> owners = DataAccess.StreamOwner.GetIn( rootNode.StreamOwners.Select( so => so.OwnerId ) ).Select( so => so.LantedorServer ).Distinct().ToList();
            return DataAccess.LantedorServer.IsAgentPlaybackLimitedOwnerServers( owners );
        }

        private void SetProxyServersForStreamFilterNode( StreamRouteNode currentNode, StreamFilterNode streamFilterNode )
        {
            //Configure the media filter proxy servers
            //If the streamFilter doesn't have any servers set in stream protocol, then we need to look for this specific network route info.
            if( !streamFilterNode.ProxyServers.Any() )
            {
                if( streamFilterNode.GetRootNode().Subnet != currentNode.Subnet || streamFilterNode.GetTargetNode().Subnet != currentNode.Subnet )
                {
                    NetworkRoute networkRoute = DataAccess.NetworkRoute.Get( streamFilterNode.GetRootNode().Subnet, streamFilterNode.GetTargetNode().Subnet ).FirstOrDefault();

                    if( networkRoute == null || !networkRoute.UsePrivateAddress )
                    {
                        streamFilterNode.ProxyServers = DataAccess.LantedorServer.GetProxyServers( currentNode.Subnet ).Select( o => o.Id ).ToList();
                    }
                }
            }
        }
    }
}
