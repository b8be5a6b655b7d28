using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Diagnostics.Logging;
using Lantedor.Net.Streaming;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Configuration;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;

namespace Lantedor.StreamManagement.Role.RouteResolving.RouteResolvingLayers
{
    /// <summary>
    /// Resolves the transports each subroute may use from subnet and network route data, walking
    /// from the target endpoint back towards the sources.
    /// </summary>
    class NetworkRouteLayer : RouteResolvingLayer
    {
        public NetworkRouteLayer( IDataAccess dataAccess, ILogger logger )
            : base( dataAccess, logger )
        {
        }

        //Replaced from Blade Called "SetTransportForSubrouteWithToNodeSubnet"
        public static void EvaluateSubNetworkRoute( ILogger logger, IDataAccess dataAccess, StreamRoute streamRoute, StreamSubRoute subRoute, Uri uri )
        {
            if( !(subRoute.Root.Node is StreamSourceNode) )
            {
                throw new InvalidOperationException( "The root node must inherits from StreamSourceNode" );
            }

            logger.TraceInformation( "Evaluating network subroutes between node {{{0}}} and node {{{1}}}", subRoute.Root.Node, subRoute.Target.Node );

            //This method is guaranted to be called once for a sub route. It's also always called after the redirectors are evaluated.
            IFusionUriPath uriPath = UriPathBuilder.Create( uri ).Build();

            // The check above guarantees this cast never yields null.
            StreamSourceNode rootNode = (subRoute.Root.Node as StreamSourceNode);

            StreamRouteNode targetNode = subRoute.Target.Node;

            NetworkTransports supportedTransport;

            bool usePrivateAddress;

            //We always call the getter with the first parameter of type StreamOutput. Should always be a valid uri pattern but double check it.

            bool isInvertedStream = StreamingType.IsStreamOutput( uriPath.MediaType );

            // For a stream output the media flows from target to root, so the subnets are swapped
            // when looking up network routes.
            if( isInvertedStream )
            {
                GetNetworkRouteInfo( logger, dataAccess, streamRoute, targetNode.Subnet, rootNode.Subnet, out supportedTransport, out usePrivateAddress );
            }
            else
            {
                GetNetworkRouteInfo( logger, dataAccess, streamRoute,  rootNode.Subnet, targetNode.Subnet, out supportedTransport, out usePrivateAddress );
            }

            subRoute.SupportedTransport = supportedTransport;

            subRoute.ComputedTransport = supportedTransport; // The ComputedTransport should never contains more transport than the supported transport.

            subRoute.UsePrivateAddress = usePrivateAddress;

            // ComputedTransport is narrowed by ANDing in turn with the output transport, the
            // client transports and the route's transports. For example, route Multicast|Udp and
            // output Udp|Tcp leave Udp.
            subRoute.ComputedTransport = (NetworkTransports)( (byte)subRoute.ComputedTransport & (byte)GetOutputTransport( isInvertedStream, rootNode, targetNode ) );

            subRoute.ComputedTransport = ComputeWithClientSupportedTransport( rootNode, targetNode, subRoute.ComputedTransport );

            subRoute.ComputedTransport = (NetworkTransports)( (byte)subRoute.ComputedTransport & (byte)streamRoute.SupportedTransport );

            // A subroute stays shareable only if both it and the whole route are shareable.
            subRoute.IsShareable &= streamRoute.IsShareableRoute;

            subRoute.IsDefault = false;

            // When nothing remains, filters and federated streams fall back to TCP and others to
            // UDP. IsDefault marks the fallback, so this method never leaves ComputedTransport at
            // None.
            if( subRoute.ComputedTransport == NetworkTransports.None )
            {
                if( rootNode is StreamFilterNode || rootNode.IsFederatedStream )
                {
                    // Our filter doesn't support to be chained
                    subRoute.SupportedTransport = NetworkTransports.Tcp;
                    subRoute.ComputedTransport = NetworkTransports.Tcp;
                    subRoute.IsDefault = true;
                }
                else
                {
                    // The old Fusion did not validated the video receivers and senders and defaulted to TCP to overcome this issue.
                    subRoute.SupportedTransport = NetworkTransports.Udp;
                    subRoute.ComputedTransport = NetworkTransports.Udp;
                    subRoute.IsDefault = true;
                }
            }

            logger.TraceInformation( new TraceEntry( string.Format( "SubRoute computedTransport='{0}' isShareable='{1}'", subRoute.ComputedTransport, subRoute.IsShareable ) ) { DetailedMessage = string.Format( "Route={0}", subRoute.StreamRoute ) } );
        }

        /// <summary>
        /// A non-consumer target keeps only the Multicast, Udp and Tcp bits of the computed
        /// transport. For a consumer fed by a real source with no overlap, the client's own
        /// transports are returned. For example, computed Multicast and client Udp|Tcp give
        /// Udp|Tcp.
        /// </summary>
        private static NetworkTransports ComputeWithClientSupportedTransport( StreamSourceNode rootNode, StreamRouteNode targetNode, NetworkTransports computedTransport )
        {
            NetworkTransports clientSupportedTransports = NetworkTransports.Multicast | NetworkTransports.Udp | NetworkTransports.Tcp;

            StreamConsumerNode consumerNode = targetNode as StreamConsumerNode;

            if( consumerNode != null )
            {
                clientSupportedTransports = clientSupportedTransports & consumerNode.ConsumerSupportedTransport;

                //A client (targetNode) can consume data from 2 type of nodes.
                //1. Nodes that generate the media
                //2. Nodes that receive media to do some sort of processing
                if( rootNode.Type == StreamRouteNodeType.StreamSource )
                {
                    //In the case of the node generating the media, the targetNode output transport should match the rootNode output transport.
                    //Otherwise, we don't have to do this check because the payload protocol will be removed.
                    if( ( computedTransport & clientSupportedTransports ) == NetworkTransports.None )
                    {
                        return clientSupportedTransports;
                    }
                }
            }

            return computedTransport & clientSupportedTransports;
        }

        /// <summary>
        /// An inverted stream's root cannot choose its output, so a consumer target's transports
        /// stand in for it.
        /// </summary>
        private static NetworkTransports GetOutputTransport( bool isInvertedStream, StreamSourceNode rootNode, StreamRouteNode targetNode )
        {
            if( isInvertedStream && targetNode is StreamConsumerNode )
            {
                //Inverted stream have a root node that cannot select their transport output. We take the targetNode node supported transport.
                return ( (StreamConsumerNode) targetNode ).ConsumerSupportedTransport;
            }

            return rootNode.OutputTransport;
        }

        public void EvaluateNetworkRoutes( StreamRoute streamRoute, Uri uri )
        {
            if( streamRoute.TargetEndPoint == null )
            {
                throw new InvalidOperationException( "No Target was found, so impossible to evaluate NetworkRoutes." );
            }

            EvaluateNetworkRoutes( streamRoute, streamRoute.TargetEndPoint, uri );
        }

        /// <summary>
        /// Depth first: each input subroute is evaluated before its root's own inputs. A node
        /// reached by several paths has its inputs evaluated once per path.
        /// </summary>
        protected void EvaluateNetworkRoutes( StreamRoute streamRoute, StreamRouteNode currentNode, Uri uri )
        {
            Logger.TraceInformation( "Evaluating network routes for node {{{0}}}", currentNode );

            foreach( StreamSubRoute subroute in currentNode.Inputs.Values )
            {
                StreamRouteNode rootNode = subroute.Root.Node;

                EvaluateSubNetworkRoute( Logger, DataAccess, streamRoute, subroute, uri );

                EvaluateNetworkRoutes( streamRoute, rootNode, uri );
            }
        }

        //Replaced the blade called "GetRouteTransportInfo"
        private static void GetNetworkRouteInfo( ILogger logger, IDataAccess dataAccess, StreamRoute streamRoute, Guid rootSubnetId, Guid targetSubnetId, out NetworkTransports supportedTransport, out bool usePrivateAddress )
        {
            // Outputs are preset so every early return yields None and no private address.
            supportedTransport = NetworkTransports.None;

            usePrivateAddress = false;

            logger.TraceInformation( "RootSubnet={0} TargetSubnet={1}", rootSubnetId, targetSubnetId );

            // Within one subnet there is no network route, so only that subnet's transport
            // applies.
            if( rootSubnetId == targetSubnetId )
            {
                //No network routes to go from x to x. TCP is selected.
                Subnet subnet = dataAccess.Subnet.Get( rootSubnetId );

                if( subnet == null )
                {
                    logger.TraceWarning( " Unable to find subnet in database. Subnet={0}", rootSubnetId );

                    return;
                }

                supportedTransport = (NetworkTransports)subnet.Transport;

                logger.TraceInformation( "Route supported transport='{0}'", supportedTransport );

                return;
            }

            Subnet rootSubnet = dataAccess.Subnet.Get( rootSubnetId );

            if( rootSubnet == null )
            {
                logger.TraceWarning( " Unable to find subnet in database. Subnet={0}", rootSubnetId );

                return;
            }

            Subnet targetSubnet = dataAccess.Subnet.Get( targetSubnetId );

            if( targetSubnet == null )
            {
                logger.TraceWarning( " Unable to find subnet in database. Subnet={0}", targetSubnetId );

                return;
            }

            Guid rootToTargetId = Guid.Empty;

            Guid targetToRootId = Guid.Empty;

            //Get NetworkRoute for media from root to target

            IList<NetworkRoute> networkRoutes = dataAccess.NetworkRoute.Get( rootSubnetId, targetSubnetId );

            //If network routes is not yet saved in database check list of temporary network routes
            if( !networkRoutes.Any() )
            {
                // Stored routes win. Temporary ones, such as those BypassRootNode adds, are read
                // only when the database has none for this direction.
                networkRoutes = streamRoute.TemporaryNetworkRoutes.Where( r => r.SubnetFrom == rootSubnetId && r.SubnetTo == targetSubnetId ).ToList();
            }

            // Only the first route is used. Its TCP bit is then cleared whether it came from the
            // database or the temporary list.
            if( networkRoutes.Count > 0 )
            {
                NetworkRoute networkRoute = networkRoutes[0];

                rootToTargetId = networkRoute.Id;

                supportedTransport = (NetworkTransports)networkRoute.Transport;

                usePrivateAddress = networkRoute.UsePrivateAddress;
            }

            //Remove transport TCP received from router option.

            // The old Fusion did not validated the video receivers and senders and defaulted to TCP to overcome this issue. strFlags = 254

            supportedTransport = (NetworkTransports)( (byte)supportedTransport & ( 0xff - (byte) NetworkTransports.Tcp ) );

            //Get NetworkRoute for media from target to root.
            //For sending feedback_video, pan_scan,... 
            networkRoutes = dataAccess.NetworkRoute.Get( targetSubnetId, rootSubnetId );

            //If network routes is not yet saved in database check list of temporary network routes
            if( !networkRoutes.Any() )
            {
                networkRoutes = streamRoute.TemporaryNetworkRoutes.Where( r => r.SubnetFrom == targetSubnetId && r.SubnetTo == rootSubnetId ).ToList();
            }

            // TCP comes only from the reverse route's TCP bit. For example, forward Multicast|Tcp
            // and reverse Tcp give Multicast|Tcp. With no reverse route the result is Multicast.
            if( networkRoutes.Count > 0 )
            {
                NetworkRoute networkRoute = networkRoutes[0];

                targetToRootId = networkRoute.Id;

                //Only the TCP transport is transmitted in the return NetworkRoute
                supportedTransport = (NetworkTransports)( (byte)supportedTransport | ( networkRoute.Transport & (byte)NetworkTransports.Tcp ) );
            }

            //Make sure transports (TCP, Multicast, ...) that are not in the Subnets table are discarded
            supportedTransport = (NetworkTransports)( (byte)supportedTransport & rootSubnet.Transport );

            // After both subnet masks, a transport survives only if both subnets allow it.
            supportedTransport = (NetworkTransports)( (byte)supportedTransport & targetSubnet.Transport );

            logger.TraceInformation( "Root->Target:NetworkRouteId='{0}' Target->Root:NetworkRouteId='{1}' supportedTransport='{2} usePrivateAddress='{3}'. Note that Tcp transport is computed with the reverse route.", rootToTargetId, targetToRootId, supportedTransport, usePrivateAddress );
        }
    }
}
