/*
 * Runs the extension's jobs through the Host from the examples: the tests give it text commands
 * and read the lines it prints, against an in-process VertXController on loopback. Connected
 * starts the controller on 4050, 4070 and a free web port, builds a Host from vertx.xml that
 * writes into a Lines buffer, runs any given commands, and then runs web and connect. Each test
 * then issues commands and uses WaitFor to wait for a line holding an expected text. It checks the
 * controller's outputs, files, web settings, logical inputs and log. Each test disposes every Host
 * and controller it made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Devices;
using Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS;
using Xunit;
using Host = VertXHost.Host;

namespace Tests.AccessManager
{
    /// <summary>The VertX extension's jobs (038), run as examples/VertXHost runs them, against the controller stand-in.</summary>
    public class VertXExtensionJobsTests
    {
        /// <summary>
        /// The unit guid that every connect command names.
        /// </summary>
        const string Unit = "7e3b1c52-9d4a-4b8e-8f6b-2a1d5c3e4f01";
        /// <summary>
        /// The host's configuration file, read from the test binaries' folder.
        /// </summary>
        static readonly string Xml = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vertx.xml");

        /// <summary>
        /// Keeps every WriteLine under a lock, since the host may print from other threads. Write
        /// is dropped, so only whole lines are kept.
        /// </summary>
        class Lines : StringWriter
        {
            public readonly List<string> All = new List<string>();
            public override void WriteLine(string value) { lock (All) All.Add(value); }
            public override void Write(string value) { }
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>A controller on the ports the extension uses (4050, 4070) and a host connected to it.</summary>
        static (VertXController Controller, Host Host, Lines Output) Connected(params string[] before)
        {
            var controller = new VertXController();
            var web = FreePort();
            // Ports 4050 and 4070 are fixed rather than free, so tests that start a controller on
            // them must not overlap.
            controller.Start(IPAddress.Loopback, new[] { 4050, 4070, web });
            var output = new Lines();
            var host = new Host(Xml, output);
            // The commands in before run ahead of web and connect. This lets a test change things
            // through the host before it connects, as the offline logs test does with its input
            // command.
            foreach (var line in before.Concat(new[] { "web " + web, "connect " + Unit + " 127.0.0.1 " + VertXController.Password }))
                host.Execute(line);
            return (controller, host, output);
        }

        static string WaitFor(Lines output, string text, int seconds = 10)
        {
            // Polls every 50 ms for up to the given seconds and returns the first matching line.
            // On timeout it fails and lists every line printed so far.
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < end)
            {
                lock (output.All)
                {
                    var found = output.All.FirstOrDefault(l => l.Contains(text));
                    if (found != null)
                        return found;
                }
                Thread.Sleep(50);
            }
            lock (output.All)
                throw new Xunit.Sdk.XunitException("No line with \"" + text + "\" in:\n" + string.Join("\n", output.All));
        }

        static string File(VertXController controller, string path)
        {
            byte[] content;
            // Returns null for a missing file, so callers can tell absence from empty content.
            return controller.Files.TryGetValue(path, out content) ? Encoding.ASCII.GetString(content) : null;
        }

        [Fact]
        public void ConnectEnrolsTheUnitInSecureModeAndReadsItsBoards()
        {
            var (controller, host, output) = Connected();
            using (controller)
            using (host)
            {
                // Connecting both enrols the unit and reads its boards: the printed line carries
                // the MAC with colons, the firmware and the input, output and reader counts.
                Assert.Contains("Connected: Connected 00:06:8E:40:50:01 firmware 3.3.1.1168 inputs 8 outputs 4 readers 2", WaitFor(output, "Connected:"));
                // After enrolment, encryption is on, the server address is loopback and the key
                // begins with seed-.
                Assert.Equal("Yes", controller.WebConfig["EncComms"]);
                Assert.Equal("127.0.0.1", controller.WebConfig["ServerIP"]);
                Assert.StartsWith("seed-", controller.WebConfig["EncKey"]);
                Assert.NotNull(File(controller, "/etc/TZ"));
                Assert.Contains(controller.Log, m => m.StartsWith("0019;"));
            }
        }

        [Fact]
        public void ManualUnlockPulsesTheDoorStrikeAndItsEventArrives()
        {
            var (controller, host, output) = Connected();
            using (controller)
            using (host)
            {
                // The output is already on when the queued line is seen. The pair of event lines
                // that follows, the second awaited for up to 5 s, shows the pulse ending, after
                // which the output is off.
                host.Execute("unlock 1 1");
                Assert.Equal("Unlock: 1 queued", WaitFor(output, "Unlock:"));
                Assert.True(controller.Output(1));
                WaitFor(output, ";2001;1");
                WaitFor(output, ";2001;0", 5);
                Assert.False(controller.Output(1));
            }
        }

        [Fact]
        public void BuzzerOutputTurnsOnAndOff()
        {
            var (controller, host, output) = Connected();
            using (controller)
            using (host)
            {
                // The output is read right after Execute without waiting, so the test expects the
                // command to take effect before Execute returns.
                host.Execute("output 3 on");
                Assert.True(controller.Output(3));
                host.Execute("output 3 on");
                // Last picks the reply to the second on, which must report no change.
                Assert.Equal("Output: 3 on no change", output.All.Last(l => l.StartsWith("Output:")));
                host.Execute("output 3 off");
                Assert.False(controller.Output(3));
            }
        }

        [Fact]
        public void MaintenanceModeSetsTheOutputsLogicalInput()
        {
            var (controller, host, output) = Connected();
            using (controller)
            using (host)
            {
                host.Execute("maintenance 1 2 on");
                // The reply names the logical input number that the controller must then hold, and
                // off must remove it.
                Assert.Equal("Maintenance: 1 2 on logical input 16402 result 0", WaitFor(output, "Maintenance:"));
                Assert.Contains(16402u, controller.LogicalInputs);
                host.Execute("maintenance 1 2 off");
                Assert.DoesNotContain(16402u, controller.LogicalInputs);
            }
        }

        [Fact]
        public void LockdownIsPushedToTheUnitBySynchronization()
        {
            var (controller, host, output) = Connected();
            using (controller)
            using (host)
            {
                // Turning lockdown on sends it and asks for a lockdown sync. As in the full sync
                // test, offlinelogs runs before sync, and afterwards the schedules file must
                // contain Lockdown=1.
                host.Execute("lockdown on");
                Assert.Equal("Lockdown: on sent True", WaitFor(output, "Lockdown:"));
                WaitFor(output, "SyncRequested: Lockdown");
                host.Execute("offlinelogs");
                host.Execute("sync lockdown");
                WaitFor(output, "Synchronized: Lockdown");
                Assert.Contains("Lockdown=1", File(controller, "/mnt/flash/TaskConfig/Schedules"));
                // A repeated on followed by off must still send, so the last Lockdown line reads
                // off sent True.
                host.Execute("lockdown on");
                host.Execute("lockdown off");
                Assert.Equal("Lockdown: off sent True", output.All.Last(l => l.StartsWith("Lockdown:")));
            }
        }

        [Fact]
        public void AnAlarmOfTheControllerArrivesAsAnEvent()
        {
            var (controller, host, output) = Connected();
            using (controller)
            using (host)
            {
                // The test waits for the connection before raising the input, so the change
                // happens while the host is connected.
                WaitFor(output, "Connected:");
                controller.SetInput(2, true);
                Assert.Contains("Event: IOEventLogMessage", WaitFor(output, ";1002;1"));
            }
        }

        [Fact]
        public void OfflineSyncPushesTheCardDatabaseOfTheTwoCardholders()
        {
            var (controller, host, output) = Connected();
            using (controller)
            using (host)
            {
                host.Execute("offlinelogs");
                // A full sync writes one IdentDB line and one AccessDB line per cardholder,
                // indexed 0 and 1 in the same order. The log must also hold an entry that starts
                // with 0012; and ends with ;5;.
                host.Execute("sync all");
                Assert.StartsWith("Synchronized: All 2 cards", WaitFor(output, "Synchronized:"));
                // Lines are split on both CR and LF and empty ones are dropped, so either line
                // ending compares the same.
                var ident = File(controller, "/mnt/data/config/IdentDB").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                var access = File(controller, "/mnt/data/config/AccessDB").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(new[] { "H10301,12,1001,0", "H10301,12,1002,1" }, ident);
                Assert.Equal(new[] { "0,0d1e2f30-4152-4637-8849-5a6b7c8d9e01", "1,0d1e2f30-4152-4637-8849-5a6b7c8d9e02" }, access);
                Assert.Contains(controller.Log, m => m.StartsWith("0012;") && m.EndsWith(";" + 5 + ";"));
            }
        }

        [Fact]
        public void OfflineLogsBringTheEventsTheUnitKeptWhileOffline()
        {
            // The input command runs before connect. Offlinelogs must then report 0 entries and 1
            // input state, and no Event line for that input may appear.
            var (controller, host, output) = Connected("input 1 1");
            using (controller)
            using (host)
            {
                host.Execute("offlinelogs");
                Assert.Equal("OfflineLogs: downloaded 0 entries 1 input states", WaitFor(output, "OfflineLogs:"));
                Assert.DoesNotContain(output.All, l => l.Contains(";1001;1") && l.StartsWith("Event:"));
            }
        }

        /// <summary>The controller's network file set to DHCP, as its web setup would leave it.</summary>
        static void MakeDhcp()
        {
            // Opens a separate client on 4050 and overwrites the controller's network file with
            // BOOTPROTO=dhcp. It waits synchronously because the helper is not async.
            using (var client = CommunicationClients.CreateCommunicationClient(new ConnectionParams(
                new NetworkCredential(VertXController.UserName, VertXController.Password, "127.0.0.1"), null, new IPEndPoint(IPAddress.Loopback, 4050), null)))
            {
                client.ConnectVertXAsync(CancellationToken.None).Wait();
                Assert.True(client.UploadFileStream("/etc/sysconfig/network", new MemoryStream(Encoding.ASCII.GetBytes("BOOTPROTO=dhcp\n"))));
            }
        }

        [Fact]
        public void ADhcpUnitConnectsOnlyWhenItAnswersDiscovery()
        {
            var web = FreePort();
            // Two runs over the same web port: in one the controller also listens on 4070, and in
            // the other 4070 is replaced by a free port. The test expects the first to connect and
            // the second to fail with DhcpBroadcastMessageFailure.
            foreach (var ports in new[] { new[] { 4050, 4070, web }, new[] { 4050, FreePort(), web } })
            {
                var output = new Lines();
                using (var controller = new VertXController())
                using (var host = new Host(Xml, output))
                {
                    controller.Start(IPAddress.Loopback, ports);
                    // Must come after Start, because MakeDhcp connects to the controller on 4050.
                    MakeDhcp();
                    host.Execute("web " + web);
                    host.Execute("connect " + Unit + " 127.0.0.1 " + VertXController.Password);
                    if (ports[1] == 4070)
                        Assert.StartsWith("Connected: Connected", WaitFor(output, "Connected:"));
                    else
                        Assert.Equal("Failure: DhcpBroadcastMessageFailure", WaitFor(output, "Failure:"));
                }
            }
        }

        [Fact]
        public void AnUnknownDoorIsRefused()
        {
            var (controller, host, output) = Connected();
            using (controller)
            using (host)
            {
                // Door 9 is not known, so the host reports error -1 instead of queuing an unlock.
                host.Execute("unlock 9 3");
                Assert.Equal("Unlock: 9 error -1", WaitFor(output, "Unlock:"));
            }
        }

        [Fact]
        public void EnrolmentFailsForAUnitThatDoesNotAnswerOrRefusesThePassword()
        {
            var output = new Lines();
            using (var host = new Host(Xml, output))
            {
                // No controller is started, so connect must print both a Connection_Failure line
                // and an Error line.
                host.Execute("web " + FreePort());
                host.Execute("connect " + Unit + " 127.0.0.1 " + VertXController.Password);
                Assert.Equal("Failure: Connection_Failure", WaitFor(output, "Failure:"));
                Assert.StartsWith("Error: connect", WaitFor(output, "Error:"));
            }
            var web = FreePort();
            output = new Lines();
            using (var controller = new VertXController())
            using (var host = new Host(Xml, output))
            {
                controller.Start(IPAddress.Loopback, new[] { 4050, 4070, web });
                host.Execute("web " + web);
                host.Execute("connect " + Unit + " 127.0.0.1 wrong");
                Assert.Equal("Failure: AuthenticationFailure", WaitFor(output, "Failure:"));
                // After the refused password, the test expects nothing in the controller's log.
                Assert.Empty(controller.Log);
            }
        }
    }
}
