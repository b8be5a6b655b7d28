using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.NetworkDetection;
using Xunit;
using Host = global::ServerHost.ServerHost;

namespace Tests.MediaRouter
{
    /// <summary>
    /// 053's network link test between the servers of its Directory file, both on 127.0.0.1: the
    /// tester creates its listener and sender services on each server's host through the server
    /// host's portal and keeps the links that answered.
    /// </summary>
    public class NetworkLinkTests
    {
        /// <summary>
        /// Binding to port 0 makes the OS pick a free port. The socket is released before
        /// returning, so the caller binds that port afterwards.
        /// </summary>
        private static int FreePort(bool udp)
        {
            if (udp)
                using (var socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                    return ((IPEndPoint)socket.Client.LocalEndPoint).Port;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Builds a server record whose RTSP port is a free TCP port and whose UDP range runs from
        /// a free UDP port to the one after it. The address string and subnet come from the caller.
        /// </summary>
        private static LantedorServer Server(string id, string address, Guid subnet)
        {
            int udp = FreePort(true);
            return new LantedorServer { Id = Guid.Parse(id), PrivateAddresses = address, Subnet = subnet, RtspPort = FreePort(false), UdpPortMin = udp, UdpPortMax = udp + 1 };
        }

        [Fact]
        public void The_link_test_between_two_servers_on_127_0_0_1_keeps_the_tcp_and_udp_links_that_answered_and_none_to_a_server_not_served()
        {
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // The host loads the role assembly and 053.xml from the output directory and writes
            // its log to TextWriter.Null. The host and the tester are both disposed when the block
            // ends.
            using (var host = new Host(Path.Combine(baseDirectory, "Lantedor.StreamManagement.Role.dll"), Path.Combine(baseDirectory, "directories", "053.xml"), TextWriter.Null))
            using (var tester = new NetworkConfigurationTester(host.Portal))
            {
                // Each server sits in its own subnet, so the two routes starting from the router's
                // subnet are the only links tested.
                Guid routerSubnet = Guid.NewGuid(), redirectorSubnet = Guid.NewGuid(), farSubnet = Guid.NewGuid();
                // The two servers of the Directory file, and one no host serves.
                var router = Server("5b1f0a6e-2c44-4f3a-9d0e-1a2b3c4d5e01", "127.0.0.1", routerSubnet);
                var redirector = Server("5b1f0a6e-2c44-4f3a-9d0e-1a2b3c4d5e02", "127.0.0.1", redirectorSubnet);
                var far = Server(Guid.NewGuid().ToString(), "127.0.0.2", farSubnet);
                var toRedirector = new NetworkRoute { Id = Guid.NewGuid(), SubnetFrom = routerSubnet, SubnetTo = redirectorSubnet };
                var toFar = new NetworkRoute { Id = Guid.NewGuid(), SubnetFrom = routerSubnet, SubnetTo = farSubnet };
                var subnets = new[] { routerSubnet, redirectorSubnet, farSubnet }.Select(id => new Subnet { Id = id }).ToList();

                // The multicast end point uses a free UDP port. Six seconds bounds how long the
                // test waits for answers.
                var result = tester.Detect(new[] { router, redirector, far }, subnets, new[] { toRedirector, toFar }, new IPEndPoint(IPAddress.Parse("239.192.0.1"), FreePort(true)), TimeSpan.FromSeconds(6));

                var links = result.RouteResults[toRedirector].ToList();
                Assert.Contains(links, link => link.SupportedConnection == ConnectionType.Tcp && link.Link.Destination.Equals(new IPEndPoint(IPAddress.Loopback, redirector.RtspPort)));
                Assert.Contains(links, link => link.SupportedConnection == ConnectionType.Unicast && link.Link.Destination.Equals(new IPEndPoint(IPAddress.Loopback, redirector.UdpPortMin)));
                Assert.Empty(result.RouteResults[toFar]);
                // The test's services are gone from the servers' hosts afterwards.
                Assert.False(host.Portal.CreateServiceHostProxy("gspot://" + redirector.Id).ServiceDomainExists("NetworkDetection"));
            }
        }
    }
}
