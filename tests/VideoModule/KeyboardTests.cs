using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using Lantedor.Directory.StandIn;
using Lantedor.Epsilon.Common.Interfaces.Commands;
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
    // port: the protocol class names the WPF settings view, which Mono cannot load). The service's command handler stops
    // here under Mono: it is a DependencyObject, whose Dispatcher Mono leaves null, and its command work names WPF input
    // events; its handling (SelectMonitor 3: tile 3 of the keyboard's monitor; GotoMonitor 1: camera 1) is followed
    // through the code, and its monitor command step is run below.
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

        // A Listen or Talk key goes from the service's matrix command handler (whose dispatched work names WPF input
        // events, so Mono cannot run it: followed through the code) to its monitor command step, run here: with an
        // analog monitor selected, the key looks up the workspace command to run on the monitor's controller.
        [Fact]
        public void Listen_and_Talk_on_an_analog_monitor_toggle_listening_and_talking()
        {
            var workspace = new AnalogMonitorWorkspace();
            var service = new CctvKeyboardService();
            service.Initialize((Lantedor.Workspace.IWorkspace)workspace.GetTransparentProxy());
            service.SetCommandContext("7", "", "");
            MethodInfo send = typeof(CctvKeyboardService).GetMethod("SendGenericMatrixCommandAction", BindingFlags.Instance | BindingFlags.NonPublic);

            send.Invoke(service, new object[] { MatrixCommand.Listen, 0, 0 });
            send.Invoke(service, new object[] { MatrixCommand.Talk, 0, 0 });

            Assert.Equal(new[] { WorkspaceCommands.ToggleListen, WorkspaceCommands.ToggleTalk }, workspace.Commands);
        }

        // One stand-in answers as the workspace and all the keyboard service reaches through it (proxy, entity manager,
        // command manager and its commands, services): the one monitor, 7, is analog, and the commands note the id
        // looked up (a workspace command and the video service name WPF types Mono cannot load, so none is found).
        private sealed class AnalogMonitorWorkspace : RealProxy, IRemotingTypeInfo
        {
            public readonly List<Guid> Commands = new List<Guid>();

            public AnalogMonitorWorkspace() : base(typeof(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)) { }

            public string TypeName { get; set; }

            public bool CanCastTo(Type fromType, object o) => true;

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var method = (MethodInfo)call.MethodBase;
                object value = method.ReturnType.IsInterface ? GetTransparentProxy() : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
                if (call.MethodName == "get_LogicalID")
                    value = 7;
                else if (call.MethodName == "GetEntityList")
                    value = new List<Guid> { Guid.NewGuid() };
                else if (call.MethodName == "GetEntity" || call.MethodName == "Get")
                    value = method.GetGenericArguments()[0] == typeof(IBOAnalogMonitor) ? value : null;
                else if (call.MethodName == "TryGetValue")
                {
                    Commands.Add((Guid)call.GetArg(0));
                    return new ReturnMessage(false, new object[] { call.GetArg(0), null }, 2, call.LogicalCallContext, call);
                }
                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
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
