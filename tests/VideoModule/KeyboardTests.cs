using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using Lantedor.Directory.StandIn;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.VideoSurveillance.KeyboardProtocols.Protocols;
using Lantedor.VideoSurveillance.Module.Services;
using Xunit;

namespace Tests.VideoModule
{
    // The CCTV keyboard: a key line sent to the keyboard stand-in's port goes through 054's bridge (CctvExternalKeyboard,
    // on a dispatcher thread as the keyboard service runs it) and the keyboard the bridge built for the protocol, and
    // comes out as the bridge's matrix command event, the one 054's CctvKeyboardService subscribes to. The service
    // connects a keyboard only once the licence grants a keyboard seat, which the Directory stand-in refuses: the test
    // starts behind that gate, at CreateKeyboard's BuildKeyboardProtocol and the protocol's Connect (which opens the
    // port: the protocol class names the WPF settings view, which Mono cannot load). The service itself stops here under
    // Mono: it is a DependencyObject, whose Dispatcher Mono leaves null, and its command work names WPF input events; its
    // handling (SelectMonitor 3: tile 3 of the keyboard's monitor; GotoMonitor 1: camera 1) is followed through the code.
    public class KeyboardTests
    {
        [Fact]
        public void A_key_line_sent_to_the_keyboard_port_reaches_the_bridge_as_its_matrix_command()
        {
            Dispatcher keyboardThread = null;
            var started = new ManualResetEventSlim();
            new Thread(() => { keyboardThread = Dispatcher.CurrentDispatcher; started.Set(); Dispatcher.Run(); }) { IsBackground = true }.Start();
            started.Wait();

            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var line = new TextLineKeyboardPort(port);
            try
            {
                var bridge = new CctvExternalKeyboard(keyboardThread);
                var received = new BlockingCollection<KeyboardMatrixCommandReceivedEventArgs>();
                bridge.MatrixCommandReceived += (s, e) => received.Add(e);
                bridge.BuildKeyboardProtocol(TextLineKeyboard.ProtocolId);
                Assert.True(line.Open(bridge));

                using (var client = new TcpClient("127.0.0.1", port))
                {
                    byte[] key = Encoding.ASCII.GetBytes("SelectMonitor 3\r\n");
                    client.GetStream().Write(key, 0, key.Length);

                    KeyboardMatrixCommandReceivedEventArgs command;
                    Assert.True(received.TryTake(out command, TimeSpan.FromSeconds(10)));
                    Assert.Equal(MatrixCommand.SelectMonitor, command.MatrixCommand);
                    Assert.Equal(3, command.Arg1);
                    Assert.Equal(0, command.Arg2);

                    // GotoMonitor 1 shows camera 1: CctvKeyboardService's GotoMonitor finds the entity by that number (its logical id).
                    key = Encoding.ASCII.GetBytes("GotoMonitor 1\r\n");
                    client.GetStream().Write(key, 0, key.Length);
                    Assert.True(received.TryTake(out command, TimeSpan.FromSeconds(10)));
                    var proxy = DirectoryServer.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories", "client.xml")).Connect(ApplicationType.SecurityDesk);
                    Assert.True(proxy.Logon("operator", "operator"));
                    Assert.Equal(new Guid("b7e0c7d4-2a61-4f0e-9c55-0d7a1c2e3f41"), proxy.EntityManager.GetEntity<IBOEntity>(command.Arg1).EntityGuid);
                }
            }
            finally
            {
                line.Close();
                keyboardThread.InvokeShutdown();
            }
        }

        [Fact]
        public void Disposing_the_bridge_leaves_the_dispatcher_it_was_given_running()
        {
            Dispatcher keyboardThread = null;
            var started = new ManualResetEventSlim();
            new Thread(() => { keyboardThread = Dispatcher.CurrentDispatcher; started.Set(); Dispatcher.Run(); }) { IsBackground = true }.Start();
            started.Wait();
            try
            {
                new CctvExternalKeyboard(keyboardThread).Dispose();

                Assert.False(keyboardThread.HasShutdownStarted);
            }
            finally
            {
                keyboardThread.InvokeShutdown();
            }
        }
    }
}
