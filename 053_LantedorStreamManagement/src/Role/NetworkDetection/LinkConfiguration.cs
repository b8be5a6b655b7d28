using System;
using System.Net;
using System.Runtime.Serialization;

namespace Lantedor.StreamManagement.Role.NetworkDetection
{
    /// <summary>
    /// Defines a link assumption against the network configuration.
    /// </summary>
    [DataContract]
    public class LinkConfiguration
    {
        /// <summary>
        /// Gets the link.
        /// </summary>
        /// <value>The link.</value>
        [DataMember] public readonly NetworkLink Link;

        /// <summary>
        /// Gets the supported connections.
        /// </summary>
        /// <value>The supported connections.</value>
        [DataMember] public readonly ConnectionType SupportedConnection;

        /// <summary>
        /// Gets the GUID.
        /// </summary>
        /// <value>The GUID.</value>
        [DataMember] public readonly Guid Guid;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <param name="supportedConnections"></param>
        public LinkConfiguration(IPEndPoint source, IPEndPoint destination, ConnectionType supportedConnections) : this(new NetworkLink(source, destination), supportedConnections)
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="link"></param>
        /// <param name="supportedConnections"></param>
        public LinkConfiguration(NetworkLink link, ConnectionType supportedConnections) : this(link, supportedConnections, Guid.NewGuid())
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="link"></param>
        /// <param name="supportedConnections"></param>
        /// <param name="guid"></param>
        public LinkConfiguration(NetworkLink link, ConnectionType supportedConnections, Guid guid)
        {
            // Guid identifies this assumption across serialization. The shorter constructors
            // always generate a new one.
            SupportedConnection = supportedConnections;
            Link = link;
            Guid = guid;
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
        /// </returns>
        public override string ToString()
        {
            return string.Format("ID : {0}, Link : {1}, source : {2}, destination : {3}", Guid, SupportedConnection, Link.Source, Link.Destination);
        }
    }

    /// <summary>
    /// Multicast links configuration.
    /// </summary>
    [DataContract]
    internal class MulticastLinkConfiguration : LinkConfiguration
    {
        /// <summary>
        /// Only the string form is serialized. The parsed endpoint is rebuilt on first access,
        /// because the DataContract serializer does not run constructors.
        /// </summary>
        [DataMember] private readonly string m_multicastEndPointString;
        private IPEndPoint m_multicastEndPoint;

        /// <summary>
        /// Gets the multicast end point.
        /// </summary>
        /// <value>The multicast end point.</value>
        public IPEndPoint MulticastEndPoint
        {
            get
            {
                if (m_multicastEndPoint == null)
                {
                    // Expects "address:port". An IPv6 endpoint string contains several colons and
                    // does not split into these two parts.
                    string[] buffer = m_multicastEndPointString.Split(':');
                    m_multicastEndPoint = new IPEndPoint(IPAddress.Parse(buffer[0]), int.Parse(buffer[1]));
                }

                return m_multicastEndPoint;
            }
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="link"></param>
        /// <param name="multicastEndPoint"></param>
        public MulticastLinkConfiguration(NetworkLink link, IPEndPoint multicastEndPoint) : base(new NetworkLink(link.Source, new IPEndPoint(link.Destination.Address, multicastEndPoint.Port)), ConnectionType.Multicast)
        {
            m_multicastEndPointString = multicastEndPoint.ToString();
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"></see> that represents the current <see cref="T:System.Object"></see>.
        /// </returns>
        public override string ToString()
        {
            return base.ToString() + string.Format(" MulticastAddress : {0}", MulticastEndPoint);
        }
    }
}
