/*
 * Models a route as an ordered list of nodes. Each node records whether it supports redirection,
 * whether it is on the default network, and which transport it uses toward the next node. Routes
 * start as two-node segments and grow through Add. CompareTo ranks them using counts that
 * ExtractInfo computes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Sentinel.Common.Config.Enumerations;

namespace Lantedor.StreamManagement.Role.RouteResolving.NetworkWeightedGraph.Weight
{
    public class RouteWeight
    {
        public List<RouteNode> Nodes { get; set; }

        /// <summary>
        /// Requires at least two nodes, or the indexer throws. The parameterless constructor leaves
        /// Nodes null, so Nodes must be assigned before any of these accessors is used.
        /// </summary>
        public RouteNode BeforeLastNode { get { return Nodes[Nodes.Count - 2]; } }
        public RouteNode FirstNode { get { return Nodes.First(); } }
        public RouteNode LastNode { get { return Nodes.Last(); } }

        /// <summary>
        /// Builds a fresh list from the Clone of each source node, so the copy never shares the
        /// source's list.
        /// </summary>
        public RouteWeight(RouteWeight copy)
        {
            Nodes = new List<RouteNode>();
            copy.Nodes.ForEach(o =>
            {
                Nodes.Add(o.Clone());
            });
        }

        /// <summary>
        /// The root node carries the transport toward the target. The target's transport is left at
        /// the enum's zero value, so ExtractInfo counts it under no transport unless Add later sets
        /// one.
        /// </summary>
        public RouteWeight(NetworkTransports transport, bool rootSupportRedirection, bool rootIsDefault, bool targetSupportRedirection, bool targetIsDefault)
        {
            Nodes = new List<RouteNode>()
            {
                new RouteNode()
                {
                    SupportRedirection =  rootSupportRedirection,
                    SupportedTransportWithNextNode = transport,
                    IsDefaultNetwork = rootIsDefault,
                },
                new RouteNode()
                {
                    SupportRedirection = targetSupportRedirection,
                    IsDefaultNetwork = targetIsDefault,
                },
            };
        }


        /// <summary>
        /// Leaves Nodes null for the caller to fill.
        /// </summary>
        public RouteWeight()
        {
        }

        /// <summary>
        /// The test uses this route's second-to-last node and the segment's first node. Unless both
        /// carry Multicast, the copy's last node takes the segment's first transport, and a clone
        /// of the segment's last node is appended. Interior nodes of the segment are dropped.
        /// Example: [A Tcp, B] plus [B' Udp, C] gives [A Tcp, B Udp, C]. If A and B' both carry
        /// Multicast, the result is just a copy of [A, B].
        /// </summary>
        public RouteWeight Add(RouteWeight routeWeightToAdd)
        {
            //Add the routeWeight path. 

            var newWeight = Clone();

            // If last node connection wasn't carrying and the first node of the node in parameter doesn't start with a Multicast network.
            if ((BeforeLastNode.SupportedTransportWithNextNode & routeWeightToAdd.FirstNode.SupportedTransportWithNextNode & NetworkTransports.Multicast) == 0)
            {
                newWeight.LastNode.SupportedTransportWithNextNode = routeWeightToAdd.FirstNode.SupportedTransportWithNextNode;
                newWeight.Nodes.Add(routeWeightToAdd.LastNode.Clone());
            }

            return newWeight;
        }

        public RouteWeight Clone()
        {
            return new RouteWeight(this);
        }

        /// <summary>
        /// Is inferior 1
        /// Is superior -1
        /// Is equal 0
        /// </summary>
        /// <param name="otherRouteWeight"></param>
        /// <returns></returns>
        public int CompareTo(RouteWeight otherRouteWeight)
        {
            // Criteria are tried in order, and the first difference decides. Each of these gives
            // 1: more nodes, more default-network nodes, an invalid route, fewer multicast links,
            // fewer UDP links, fewer TCP links. For example, a three-node route compared with a
            // two-node route returns 1, whatever the transports.
            bool thisIsValidRoute, otherIsValidRoute;
            int thisHopCount, otherHopCount;
            int thisDefaultCount, thisMulticastCount, thisUdpCount, thisTcpCount;
            int otherDefaultCount, otherMulticastCount, otherUdpCount, otherTcpCount;

            this.ExtractInfo(out thisIsValidRoute, out thisHopCount, out thisMulticastCount, out thisUdpCount, out thisTcpCount, out thisDefaultCount);
            otherRouteWeight.ExtractInfo(out otherIsValidRoute, out otherHopCount, out otherMulticastCount, out otherUdpCount, out otherTcpCount, out otherDefaultCount);

            //hop
            if (thisHopCount != otherHopCount)
            {
                return thisHopCount > otherHopCount ? 1 : -1;
            }

            if (thisDefaultCount != otherDefaultCount)
            {
                return thisDefaultCount > otherDefaultCount ? 1 : -1;
            }

            //valid route
            if (thisIsValidRoute != otherIsValidRoute)
            {
                return thisIsValidRoute == false ? 1 : -1;
            }

            //MulticastCount
            if (thisMulticastCount != otherMulticastCount)
            {
                return thisMulticastCount < otherMulticastCount ? 1 : -1;
            }

            //UDP
            if (thisUdpCount != otherUdpCount)
            {
                return thisUdpCount < otherUdpCount ? 1 : -1;
            }

            //TCP
            if (thisTcpCount != otherTcpCount)
            {
                return thisTcpCount < otherTcpCount ? 1 : -1;
            }

            return 0;


        }

        public override string ToString()
        {
            bool isValidRoute;
            int hopCount, multicastCount, udpCount, tcpCount, defaultCount;
            ExtractInfo(out isValidRoute, out hopCount, out multicastCount, out udpCount, out tcpCount, out defaultCount);
            return String.Format("NetworkWeight: IsValidRoute={0}, HopCount={1}, MulticastCount={2}, UdpCount={3}, TcpCount={4}, Default={5}", isValidRoute, hopCount, multicastCount, udpCount, tcpCount, defaultCount);
        }

        /// <summary>
        /// Hop count is the node count, not the link count. A route is valid only if every node
        /// other than the first and last supports redirection. Each node adds to at most one
        /// transport counter, checked Multicast, then UDP, then TCP. So a node flagged Multicast
        /// and Udp counts only as multicast.
        /// </summary>
        private void ExtractInfo(out bool isValidRoute, out int hopCount, out int multicastCount, out int udpCount, out int tcpCount, out int defaultCount)
        {
            hopCount = Nodes.Count;
            isValidRoute = true;
            multicastCount = 0;
            udpCount = 0;
            tcpCount = 0;
            defaultCount = 0;
            var firstNode = FirstNode;
            var lastNode = LastNode;
            foreach (var currentNode in Nodes)
            {
                if (currentNode != firstNode && currentNode != lastNode && !currentNode.SupportRedirection)
                {
                    isValidRoute = false;
                }

                if (currentNode.IsDefaultNetwork)
                {
                    defaultCount++;
                }

                if ((currentNode.SupportedTransportWithNextNode & NetworkTransports.Multicast) != 0)
                {
                    multicastCount++;
                }
                else if ((currentNode.SupportedTransportWithNextNode & NetworkTransports.Udp) != 0)
                {
                    udpCount++;
                }
                else if ((currentNode.SupportedTransportWithNextNode & NetworkTransports.Tcp) != 0)
                {
                    tcpCount++;
                }
            }
        }
    }
}
