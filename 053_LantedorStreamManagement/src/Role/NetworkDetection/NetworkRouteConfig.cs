using System.Collections.Generic;
using System.Net;
using Lantedor.StreamManagement.Role.DataLayer;

namespace Lantedor.StreamManagement.Role.NetworkDetection
{
    /// <summary>
    /// Describes how one route is tested. It holds the source endpoints plus separate TCP and UDP
    /// destination endpoints, since the two transports can use different ports.
    /// </summary>
    internal sealed class NetworkRouteConfig
    {
        private readonly IList<IPEndPoint> m_endPointFroms;
        private readonly NetworkRoute m_route;
        private readonly IList<IPEndPoint> m_tcpEndPointTos;
        private readonly IList<IPEndPoint> m_udpEndpointTos;

        /// <summary>
        /// Gets the source end points.
        /// </summary>
        /// <value>The source end points.</value>
        public IList<IPEndPoint> EndPointFroms
        {
            get { return m_endPointFroms; }
        }

        /// <summary>
        /// Gets the route.
        /// </summary>
        /// <value>The route.</value>
        public NetworkRoute Route
        {
            get { return m_route; }
        }

        /// <summary>
        /// Gets the tcp links to use.
        /// </summary>
        /// <value>The tcp links to use.</value>
        public IList<IPEndPoint> TcpEndPointTos
        {
            get { return m_tcpEndPointTos; }
        }

        /// <summary>
        /// Gets the udp links to use.
        /// </summary>
        /// <value>The udp links to use.</value>
        public IList<IPEndPoint> UdpEndpointTos
        {
            get { return m_udpEndpointTos; }
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="mNetworkRoute"></param>
        /// <param name="mEndPointFroms"></param>
        /// <param name="mTcpEndPointTos"></param>
        /// <param name="mUdpEndpointTos"></param>
        public NetworkRouteConfig(NetworkRoute mNetworkRoute, IList<IPEndPoint> mEndPointFroms, IList<IPEndPoint> mTcpEndPointTos, IList<IPEndPoint> mUdpEndpointTos)
        {
            // The lists are stored by reference and are not copied. Changes the caller makes later
            // are seen through the properties.
            m_route = mNetworkRoute;
            m_udpEndpointTos = mUdpEndpointTos;
            m_tcpEndPointTos = mTcpEndPointTos;
            m_endPointFroms = mEndPointFroms;
        }
    }
}
