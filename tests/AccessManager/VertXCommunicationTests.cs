/*
 * Tests the controller communication client against an in-process VertXController on loopback.
 * Client builds a connection from the controller's user name and a given password. Each test
 * connects with ConnectVertXAsync before any file or event call. The first test then uploads,
 * downloads and deletes a file, checks that an input change raised on the controller arrives
 * through Alarm, and checks that Disconnected fires when the controller goes away.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Devices;
using Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS;
using Xunit;

namespace Tests.AccessManager
{
    /// <summary>The controller's communication client against the VertX controller stand-in.</summary>
    public class VertXCommunicationTests
    {
        /// <summary>
        /// Gets a free port by binding to 0 and releasing it; another process could take the port
        /// before the controller binds it.
        /// </summary>
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Builds a client for a loopback endpoint that logs in with the controller's user name and
        /// the given password.
        /// </summary>
        private static ICommunicationClient Client(int port, string password)
        {
            return CommunicationClients.CreateCommunicationClient(new ConnectionParams(
                new NetworkCredential(VertXController.UserName, password, "127.0.0.1"), null,
                new IPEndPoint(IPAddress.Loopback, port), null));
        }

        [Fact]
        public async Task FilesGoBothWaysAndADoorInputChangeArrivesAsAnAlarm()
        {
            var port = FreePort();
            using (var controller = new VertXController())
            {
                controller.Start(IPAddress.Loopback, new[] { port });
                var alarms = new BlockingCollection<string>();
                var disconnected = new BlockingCollection<string>();
                var client = Client(port, VertXController.Password);
                client.Alarm += (s, e) => alarms.Add(e.Data.Data);
                client.Disconnected += (s, e) => disconnected.Add(e.Data);
                await client.ConnectVertXAsync(CancellationToken.None);
                // The client's MAC string has no separators.
                Assert.Equal("00068E405001", client.MacAddress.ToString());

                var local = Path.GetTempFileName();
                File.WriteAllText(local, "card 1\ncard 2\n");
                // The uploaded text is checked byte for byte in the controller's file table. The
                // local copy is then deleted, so the download must create it again.
                Assert.True(await client.UploadFileAsync("/mnt/data/cards", local, CancellationToken.None));
                Assert.Equal("card 1\ncard 2\n", Encoding.ASCII.GetString(controller.Files["/mnt/data/cards"]));
                File.Delete(local);
                await client.DownloadFileAsync("/mnt/data/cards", local, CancellationToken.None);
                Assert.Equal("card 1\ncard 2\n", File.ReadAllText(local));
                // The first delete returns true and the second false once the file is gone; a
                // download of the missing file must then throw.
                Assert.True(client.DeleteFile("/mnt/data/cards"));
                Assert.False(client.DeleteFile("/mnt/data/cards"));
                await Assert.ThrowsAnyAsync<Exception>(() => client.DownloadFileAsync("/mnt/data/cards", local, CancellationToken.None));

                controller.SetInput(1, true);
                Assert.True(alarms.TryTake(out var alarm, 5000));
                Assert.StartsWith("1060;", alarm);
                Assert.EndsWith(";1001;1", alarm);

                // The controller is disposed inside its own using block so that Disconnected fires
                // within 5 s. The using block calls Dispose again when it ends.
                controller.Dispose();
                Assert.True(disconnected.TryTake(out _, 5000));
                client.Dispose();
            }
        }

        [Fact]
        public async Task AWrongPasswordOrAControllerThatDoesNotAnswerFailsTheConnection()
        {
            var port = FreePort();
            using (var controller = new VertXController())
            {
                controller.Start(IPAddress.Loopback, new[] { port });
                // A wrong password must fail with a message that starts with Auth.
                var refused = await Assert.ThrowsAnyAsync<Exception>(() => Client(port, "wrong").ConnectVertXAsync(CancellationToken.None));
                Assert.StartsWith("Auth", refused.Message);
            }
            // A new free port has no listener, so the connection attempt fails with a socket
            // error.
            await Assert.ThrowsAnyAsync<SocketException>(() => Client(FreePort(), VertXController.Password).ConnectVertXAsync(CancellationToken.None));
        }
    }
}
