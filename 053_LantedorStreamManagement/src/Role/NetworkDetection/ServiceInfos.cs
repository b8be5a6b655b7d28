/*
 * Serializable description of a discovered service: host name or IP literal, port, domain and
 * service name. HostEndPoint turns the host into an IPv4 endpoint on demand.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;

namespace Lantedor.StreamManagement.Role.NetworkDetection
{
    [DataContract]
    internal sealed class ServiceInfos
    {
        [DataMember]
        public readonly string Domain;

        [DataMember]
        public readonly string HostName;

        [DataMember]
        public readonly int PortNumber;

        [DataMember]
        public readonly string ServiceName;

        public IPEndPoint HostEndPoint
        {
            get
            {
                IPAddress value;
                // An IP literal is used as is, and any other host name goes to DNS.
                if (!IPAddress.TryParse(HostName, out value))
                {
                    // Takes the first IPv4 address of the DNS result. First throws
                    // InvalidOperationException when none exists. Nothing is cached, so every read
                    // of HostEndPoint resolves again.
                    value = Dns.GetHostEntry(HostName).AddressList.Where(address => address.AddressFamily == AddressFamily.InterNetwork).First();
                }
                return new IPEndPoint(value, PortNumber);
            }
        }

        public ServiceInfos(string ip, int portNumber, string domain, string serviceName)
        {
            HostName = ip;
            PortNumber = portNumber;
            Domain = domain;
            ServiceName = serviceName;
        }
    }
}
