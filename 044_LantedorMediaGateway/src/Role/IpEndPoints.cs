using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using Lantedor.Net;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Media.Gateway.Role
{
    /// <summary>
    /// Simple class representing an encapsulation of external ip addresses/ports that can be reach a VMS agent.
    /// </summary>
    [DataContract]
    public class AgentIpEndPoints
    {
        [DataMember]
        public int HttpPort { get; private set; }
        [DataMember]
        public int HttpsPort { get; private set; }
        [DataMember]
        public int RtspPort { get; set; }
        /// <summary> May be null </summary>
        [DataMember]
        private string StringPublicAddress
        {
            // IPAddress is not a data contract, so the address travels as its string form. A null
            // or empty string maps back to no public address.
            get { return m_publicAddress?.ToString(); }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    m_publicAddress = null;
                    return;
                }

                // Malformed text throws FormatException and fails the whole deserialization.
                m_publicAddress = IPAddress.Parse(value);
            }
        }
        [DataMember]
        private List<string> StringPrivateAddresses
        {
            // List order is kept across serialization because the first entry is the default
            // private address.
            get { return m_privateAddresses.Select(e => e.ToString()).ToList(); }
            // Every entry is parsed, so one malformed string fails the whole deserialization.
            set { m_privateAddresses = value.Select(IPAddress.Parse).ToList(); }
        }

        private List<IPAddress> m_privateAddresses;
        /// <summary> May be null </summary>
        private IPAddress m_publicAddress;

        /// <summary> Convenience property to access the anticipated connectable or default private address </summary>
        public IPAddress DefaultPrivateAddress => m_privateAddresses.FirstOrDefault();

        /// <summary>
        /// Ports are assigned before the null guard. ToList takes a new list, so later changes to
        /// the caller's sequence do not leak in. The IPAddress instances themselves are shared, not
        /// cloned.
        /// </summary>
        public AgentIpEndPoints(IEnumerable<IPAddress> privateAddresses, IPAddress publicAddress, int httpPort, int httpsPort, int rtspPort)
        {
            HttpPort = httpPort;
            HttpsPort = httpsPort;
            RtspPort = rtspPort;

            Guard.ArgumentNotNull(privateAddresses, "privateAddresses");
            m_privateAddresses = privateAddresses.ToList();
            m_publicAddress = publicAddress;
        }

        /// <summary>
        /// Gets its own list through ToList in the main constructor, so the two instances never
        /// share a list.
        /// </summary>
        public AgentIpEndPoints(AgentIpEndPoints other)
            : this(other.m_privateAddresses, other.m_publicAddress, other.HttpPort, other.HttpsPort, other.RtspPort)
        {
        }

        /// <summary>
        /// Performs a deep copy of the 'other' instance while overriding the private addresses.
        /// </summary>
        public AgentIpEndPoints(AgentIpEndPoints other, IEnumerable<IPAddress> privateAdressesOverride)
            : this(privateAdressesOverride, other.m_publicAddress, other.HttpPort, other.HttpsPort, other.RtspPort)
        {
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return Equals(obj as AgentIpEndPoints);
        }

        /// <inheritdoc />
        public bool Equals(AgentIpEndPoints other)
        {
            if (other == null)
            {
                return false;
            }
            // SequenceEqual is order-sensitive, so the same private addresses in a different order
            // compare unequal. This matters because the first one is the default.
            return HttpPort == other.HttpPort
               && HttpsPort == other.HttpsPort
               && RtspPort == other.RtspPort
               && Equals(m_publicAddress, other.m_publicAddress)
               && m_privateAddresses.SequenceEqual(other.m_privateAddresses);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The hash is order-sensitive to match SequenceEqual. Multiplication binds tighter
            // than XOR, and overflow wraps silently in the default unchecked context.
            var privateAddressesHash = m_privateAddresses.Aggregate(0, (hash, address) => hash * 397 ^ address.GetHashCode());
            // Ports 80, 443, 554 start as 80*397=31760, then 31760^443=32171, and so on. A null
            // public address contributes 0.
            return (((HttpPort * 397 ^ HttpsPort) * 397 ^ RtspPort) * 397 ^ (m_publicAddress?.GetHashCode() ?? 0)) * 397 ^ privateAddressesHash;
        }

        public static AgentIpEndPoints FromServerEntity(IBOServer server, int rtspPort, int? httpPortOverride = null, int? httpsPortOverride = null)
        {
            // Only 1 to 65535 is accepted; 0 and negatives are rejected.
            if (rtspPort <= 0 || rtspPort > UInt16.MaxValue)
            {
                throw new ArgumentException($"{nameof(rtspPort)} must be set to a valid port value");
            }

            var privateAddressList = new List<IPAddress>();

            // When routing is forced onto the public address, no private addresses are collected.
            // Only the public endpoint is offered, and the server must have one configured.
            if (!RoleStaticConfiguration.Instance.ForceRoutingPublicAddress)
            {
                privateAddressList.AddRange(server.PrivateAddresses.Where(pa => pa.IsEnabled).Select(pa => pa.IPAddress));
            }
            else if (string.IsNullOrEmpty(server.PublicEndPoint))
            {
                throw new InvalidOperationException("Cannot force routing on public address since server does not have one configured.");
            }

            IPAddress publicIp = null;
            // An unparsable public endpoint silently leaves the public address null. This also
            // happens when routing is forced, as long as the string is non-empty.
            if (IpEndPointHelpers.TryParse(server.PublicEndPoint, out IPEndPoint endpoint))
            {
                publicIp = endpoint?.Address;
            }
            // Explicit port overrides take precedence over the ports configured on the server.
            return new AgentIpEndPoints(privateAddressList, publicIp, httpPortOverride ?? server.WebPort, httpsPortOverride ?? server.SecureWebPort, rtspPort);
        }

        /// <summary> Create a list converting addresses to IpEndPoints by matching them with a port. Public endpoint will always appear first. </summary>
        public List<IPEndPoint> GetEndPoints(int port)
        {
            var endPoints = new List<IPEndPoint>();

            // The public endpoint is added first so callers try it before any private address.
            if (m_publicAddress != null)
            {
                endPoints.Add(new IPEndPoint(m_publicAddress, port));
            }

            endPoints.AddRange(m_privateAddresses.Select(ip => new IPEndPoint(ip, port)));

            return endPoints;
        }

        /// <summary>
        /// Overridden so the messages contains relevant information
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.AppendLine($"    Ports => Rtsp={RtspPort}, Http={HttpPort}, Https={HttpsPort}");
            builder.AppendLine($"Addresses => {m_privateAddresses.StringJoin(", ")}");

            return builder.ToString();
        }

        /// <summary> Return true if there is at least 1 private or public address matching the address family passed in argument </summary>
        public bool SupportsAddressFamily(AddressFamily addressFamily)
        {
            // A null public address yields null, which never equals a family, so only the private
            // list decides.
            return m_publicAddress?.AddressFamily == addressFamily
                || m_privateAddresses.Any(privateAddress => privateAddress.AddressFamily == addressFamily);
        }
    }

    /// <summary>
    /// Represent public facing server as a plain old C# object, bypassing the extremely heavy
    /// costs of using <see cref="IBOServer"/>
    /// </summary>
    class AgentServer
    {
        /// <summary>
        /// Wraps the entity and exposes only the id, name and version reads below.
        /// </summary>
        private readonly IBOServer m_boServer;

        public Guid Id
        {
            get { return m_boServer.EntityGuid; }
        }

        /// <summary>
        /// Gets the name of the server
        /// </summary>
        public string Name
        {
            get { return m_boServer.Name; }
        }

        /// <summary>
        /// Gets the VMS version.
        /// </summary>
        public System.Version MajorVersion
        {
            get { return m_boServer.MajorVersion; }
        }

        public AgentServer(IBOServer boServer)
        {
            // Fails fast here so the property getters can assume a wrapped entity.
            Guard.ArgumentNotNull(boServer, "boServer");

            m_boServer = boServer;
        }
    }
}
