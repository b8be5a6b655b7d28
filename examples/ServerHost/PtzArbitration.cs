using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using Lantedor.Diagnostics.Logging;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.VideoSurveillance.PtzManagement;

namespace ServerHost
{
    /// <summary>
    /// The PTZ arbitration an archiver agent runs (055): a PtzManagementAgent over a
    /// PtzDataProxyBridge that reaches the RemotePtzDataProxy service by its URI, as the agent's
    /// PtzManager sets it up; each typed PTZ command is validated by it.
    /// </summary>
    internal sealed class PtzArbitration : IDisposable
    {
        private readonly ServerHost m_host;
        private PtzDataProxyBridge m_bridge;
        private PtzManagementAgent m_agent;

        public PtzArbitration(ServerHost host)
        {
            m_host = host;
        }

        /// <summary>
        /// ptzagent URI: starts the agent on the data proxy service at URI.
        /// ptz USER CAMERA COMMANDTYPE [P1 [P2 [P3]]]: validates one command (names or GUIDs).
        /// </summary>
        public void Execute(string verb, string[] args)
        {
            if (verb == "ptzagent")
            {
                Dispose();
                m_bridge = new PtzDataProxyBridge(m_host.Portal);
                m_bridge.SetPtzProxyServiceUri(args[0]);
                var watch = Stopwatch.StartNew();
                while (!m_bridge.Connected && watch.Elapsed < TimeSpan.FromSeconds(10))
                    Thread.Sleep(50);
                m_agent = new PtzManagementAgent(m_bridge, GlobalLogManager.GetClassLogger(typeof(PtzArbitration)));
                m_agent.EventSent += (sender, e) => m_host.Print("PtzEvent", ServerHost.Describe(e.Event));
                m_host.Print("PtzAgent", args[0], m_bridge.Connected ? "connected" : "not connected");
                return;
            }
            if (m_agent == null)
                throw new InvalidOperationException("No PTZ agent: start one with ptzagent URI.");
            var command = new PtzCommand(
                (Guid)UserCommands.Convert(args[1], typeof(Guid), m_host.ResolveEntity),
                (Guid)UserCommands.Convert(args[0], typeof(Guid), m_host.ResolveEntity),
                (PtzCommandType)Enum.Parse(typeof(PtzCommandType), args[2], true),
                args.Length > 3 ? int.Parse(args[3], CultureInfo.InvariantCulture) : 0,
                args.Length > 4 ? int.Parse(args[4], CultureInfo.InvariantCulture) : 0,
                args.Length > 5 ? args[5] : null);
            m_host.Print("ValidatePtzCommand", args[0], args[1], command.CommandType, m_agent.ValidatePtzCommand(command));
        }

        public void Dispose()
        {
            if (m_agent != null) m_agent.Dispose();
            if (m_bridge != null) m_bridge.Dispose();
            m_agent = null;
            m_bridge = null;
        }

        /// <summary>A PTZ command as a client application sends it (the host is that application).</summary>
        private sealed class PtzCommand : IPtzCommand
        {
            private static readonly Guid s_hostApplication = Guid.NewGuid();

            public PtzCommand(Guid cameraId, Guid userId, PtzCommandType commandType, int parameter1, int parameter2, string parameter3)
            {
                CameraId = cameraId;
                UserId = userId;
                CommandType = commandType;
                Parameter1 = parameter1;
                Parameter2 = parameter2;
                Parameter3 = parameter3;
            }

            public Guid CameraId { get; private set; }
            public Guid UserId { get; private set; }
            public Guid UserAppId { get { return s_hostApplication; } }
            public PtzCommandType CommandType { get; private set; }
            public int Parameter1 { get; private set; }
            public int Parameter2 { get; private set; }
            public string Parameter3 { get; private set; }
        }
    }
}
