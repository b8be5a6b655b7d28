/*
 * Checks that SimpleSyslogServer receives a UDP datagram on its port and reports it with the
 * sender's address and the text without its trailing newline.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Lantedor.Diagnostics;
using Xunit;

namespace Tests.AccessManager
{
    public class SyslogTests
    {
        [Fact]
        public void ALineFromAControllerArrivesWithItsSender()
        {
            int port;
            // Binding to port 0 makes the system pick a free port. The probe is then released so
            // the server can bind that port, and another process could take it in between.
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            var lines = new BlockingCollection<SimpleSyslogServer.SyslogLine>();
            using (var server = new SimpleSyslogServer(port))
            using (var controller = new UdpClient())
            {
                server.Messages += lines.Add;
                var text = "<134>Dec 13 17:40:00 vertx door 1 forced open\n";
                controller.Send(Encoding.ASCII.GetBytes(text), text.Length, new IPEndPoint(IPAddress.Loopback, port));
                Assert.True(lines.TryTake(out var line, 5000));
                // The expected line is the sent text minus its final "\n".
                Assert.Equal(IPAddress.Loopback, line.Source);
                Assert.Equal("<134>Dec 13 17:40:00 vertx door 1 forced open", line.Line);
            }
        }
    }
}
