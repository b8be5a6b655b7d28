// Stands in for the unit-control service of the driver host (not here), which 051's archiver
// agent reaches at gspot://{server}/UnitControl/UnitControl through UnitControlProxy. It announces
// the cameras of its server in the Directory (Cameras whose Parents name the server), hands each
// opened stream the frames of the StreamEncoder device stand-in (stubs/Devices), polled at 5 per
// second, and passes PTZ commands on to that device, raising the position it answers. The
// device's end point is the setting UNITCONTROL_DEVICE (default 127.0.0.1:8051).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using Lantedor.ServiceModel.GSpot;
using Lantedor.ServiceModel.Publishing;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.VideoSurveillance.UnitControl.AgentToUnitControlInterface;

namespace Lantedor.VideoSurveillance.UnitControl.StandIn
{
    public sealed class UnitControlService : LantedorService, IUnitControlAgentService
    {
        public const int FramesPerSecond = 5;

        private readonly IDatastoreProxy m_directory;
        private readonly object m_lock = new object();
        private readonly Dictionary<Guid, int> m_openStreams = new Dictionary<Guid, int>();

        public UnitControlService(IDatastoreProxy directory)
        {
            m_directory = directory;
            DeviceEndPoint = Environment.GetEnvironmentVariable("UNITCONTROL_DEVICE") ?? "127.0.0.1:8051";
        }

        /// <summary>"address:port" of the StreamEncoder device stand-in.</summary>
        public string DeviceEndPoint { get; set; }

        /// <summary>The agents that associated so far.</summary>
        public IList<Guid> AssociatedAgents { get; } = new List<Guid>();

        public event EventHandler<UnitControlEntityEventArgs> EntityDiscovered;
        public event EventHandler<UnitControlEntityEventArgs> EntityLost;
        public event EventHandler<UnitControlEntityEventArgs> EntityRemoved;
        public event EventHandler<UnitControlPtzCoordinatesEventArgs> PtzCoordinates;

        /// <summary>The cameras of this service's server in the Directory.</summary>
        public IList<Guid> AssociateWithArchiverAgent(Guid agentId)
        {
            Guid server;
            Guid.TryParse(ServiceDomain == null ? string.Empty : GSpotProtocol.GetHost(ServiceDomain.Uri), out server);
            var entities = m_directory.EntityManager;
            var cameras = entities.GetEntityList(EntityType.Camera)
                .Select(id => entities.GetEntity<IBOEntity>(id))
                .Where(camera => camera != null && camera.Parents.Contains(server))
                .Select(camera => camera.EntityGuid)
                .ToList();
            ServiceLogger.TraceInformation("UnitControl stand-in: agent {0} associated, {1} camera(s)", agentId, cameras.Count);
            lock (m_lock)
                AssociatedAgents.Add(agentId);
            return cameras;
        }

        public string QueryStreamingState(Guid deviceId, Guid streamId)
        {
            lock (m_lock)
                return m_openStreams.ContainsKey(deviceId) ? "Streaming" : "Stopped";
        }

        /// <summary>Hands the receiver the device's frames of the camera until the answer is disposed.</summary>
        public IDisposable OpenStream(Guid encoderId, Action<DateTime, byte[]> frameReceiver)
        {
            lock (m_lock)
            {
                int count;
                m_openStreams.TryGetValue(encoderId, out count);
                m_openStreams[encoderId] = count + 1;
            }
            return new Stream(this, encoderId, frameReceiver);
        }

        /// <summary>Passes the command to the device; its answer (the camera's position) is raised as PtzCoordinates.</summary>
        public void ControlPtz(Guid encoderId, int commandType, int parameter1, int parameter2, string parameter3)
        {
            float zoom;
            float.TryParse(parameter3, NumberStyles.Float, CultureInfo.InvariantCulture, out zoom);
            var answer = Request("ptz?camera=" + encoderId + "&command=" + commandType + "&p1=" + parameter1 + "&p2=" + parameter2 + "&p3=" + zoom.ToString(CultureInfo.InvariantCulture));
            var position = System.Text.Encoding.ASCII.GetString(answer).Split(' ').Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
            PtzCoordinates?.Invoke(this, new UnitControlPtzCoordinatesEventArgs(encoderId, position[0], position[1], position[2]));
        }

        protected override void OnDispose()
        {
            EntityDiscovered = null;
            EntityLost = null;
            EntityRemoved = null;
            PtzCoordinates = null;
        }

        private byte[] Request(string pathAndQuery)
        {
            using (var client = new WebClient())
                return client.DownloadData("http://" + DeviceEndPoint + "/" + pathAndQuery);
        }

        private void Closed(Guid encoderId)
        {
            lock (m_lock)
            {
                int count;
                if (m_openStreams.TryGetValue(encoderId, out count) && count > 1)
                    m_openStreams[encoderId] = count - 1;
                else
                    m_openStreams.Remove(encoderId);
            }
        }

        private sealed class Stream : IDisposable
        {
            private readonly UnitControlService m_service;
            private readonly Guid m_encoderId;
            private readonly Action<DateTime, byte[]> m_receiver;
            private readonly Timer m_timer;
            private int m_busy;
            private int m_disposed;

            public Stream(UnitControlService service, Guid encoderId, Action<DateTime, byte[]> receiver)
            {
                m_service = service;
                m_encoderId = encoderId;
                m_receiver = receiver;
                m_timer = new Timer(Poll, null, 0, 1000 / FramesPerSecond);
            }

            public void Dispose()
            {
                if (Interlocked.Exchange(ref m_disposed, 1) != 0)
                    return;
                m_timer.Dispose();
                m_service.Closed(m_encoderId);
            }

            private void Poll(object state)
            {
                if (m_disposed != 0 || Interlocked.Exchange(ref m_busy, 1) != 0)
                    return;
                try
                {
                    byte[] frame;
                    string time;
                    using (var client = new WebClient())
                    {
                        frame = client.DownloadData("http://" + m_service.DeviceEndPoint + "/frame?camera=" + m_encoderId);
                        time = client.ResponseHeaders["X-Frame-Time"];
                    }
                    DateTime frameTime;
                    if (!DateTime.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out frameTime))
                        frameTime = DateTime.UtcNow;
                    if (m_disposed == 0)
                        m_receiver(frameTime, frame);
                }
                catch (WebException ex)
                {
                    m_service.ServiceLogger.TraceWarning(ex, "UnitControl stand-in: no frame of {0} from {1}", m_encoderId, m_service.DeviceEndPoint);
                }
                finally
                {
                    Interlocked.Exchange(ref m_busy, 0);
                }
            }
        }
    }
}
