// The archiver agent's link to its server's unit-control service (missing from the first
// commit; written from the agent's calls). It finds the service at the server's
// "UnitControl/UnitControl" address, associates the agent and turns the service's notices into
// the agent's events; it passes PTZ commands and stream requests on.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantedor.Archiver;
using Lantedor.Archiver.Common.EventArgs;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.GSpot;
using Lantedor.VideoSurveillance.UnitControl.AgentToHostInterface;
using Lantedor.VideoSurveillance.UnitControl.AgentToUnitControlInterface;

namespace Lantedor.VideoSurveillance.UnitControl.UnitControlAgentProxy
{
    /// <summary>A camera's encryption rollover counter, as its unit reports it.</summary>
    public class EncryptionKeyRocEventArgs : System.EventArgs
    {
        public EncryptionKeyRocEventArgs(Guid encoderId, uint roc)
        {
            EncoderId = encoderId;
            Roc = roc;
        }

        public Guid EncoderId { get; private set; }
        public uint Roc { get; private set; }
    }

    /// <summary>
    /// The service proxy in m_service is the only shared state. Connect sets it, Detach clears it
    /// on service loss or Dispose, and it is always read under m_lock. Calls made through Service
    /// throw InvalidOperationException while it is null.
    /// </summary>
    public sealed class UnitControlProxy : IPtzControl, IDisposable
    {
        /// <summary>
        /// Combined with the agent's guid, these two ids form ServiceUri.
        /// </summary>
        public const string ServiceDomainId = "UnitControl";
        public const string ServiceId = "UnitControl";

        /// <summary>
        /// Guards only m_service; subscribing and raising events happen outside the lock.
        /// </summary>
        private readonly object m_lock = new object();
        private readonly Guid m_agentId;
        private readonly ServicePortal m_portal;
        /// <summary>
        /// Null while not connected.
        /// </summary>
        private IUnitControlAgentService m_service;

        public UnitControlProxy(Guid agentId, ServicePortal portal)
        {
            m_agentId = agentId;
            m_portal = portal;
        }

        public bool IsConnected { get { lock (m_lock) return m_service != null; } }

        /// <summary>The cameras the service announced when the agent associated.</summary>
        public IList<Guid> Cameras { get; private set; } = new List<Guid>();

        public event EventHandler AssociateWithArchiverAgentCompleted;
        public event EventHandler<EntityDiscoveredEventArgs> EntityDiscovered;
        public event EventHandler<Lantedor.EventArgs<Guid>> EntityLost;
        public event EventHandler<RemoveEntityEventArgs> EntityRemoved;
        public event EventHandler<Lantedor.EventArgs<Guid>> EntityUpdated;
        public event EventHandler<Lantedor.EventArgs<Tuple<Guid, bool>>> MastershipChanged;
        public event EventHandler UnitControlHostLost;
        public event EventHandler<EncryptionKeyRocEventArgs> EncryptionKeyRoc;
        public event EventHandler<Lantedor.EventArgs<Guid>> EncryptionKeyFrameRequested;
        public event EventHandler<UnitControlPtzCoordinatesEventArgs> PtzCoordinates;
        public event EventHandler<Lantedor.EventArgs<string>> DiagNodeOutput;
        public event EventHandler<Lantedor.EventArgs<string>> UcDiagNodeFound;
        public event EventHandler<Lantedor.EventArgs<Tuple<Guid, int>>> UnitTransferProgress;
        public event EventHandler<Lantedor.EventArgs<Tuple<Guid, int>>> UnitTransferCompleted;
        public event EventHandler<Lantedor.EventArgs<Guid>> QueryCompleted;
        public event EventHandler OnConnect;
        public event EventHandler OnDisconnect;

        /// <summary>The service's address on the agent's server.</summary>
        public string ServiceUri
        {
            get { return GSpotProtocol.CreateUri(m_agentId, ServiceDomainId, ServiceId); }
        }

        /// <summary>
        /// Links to the service when it is published: associates the agent, raises OnConnect and
        /// AssociateWithArchiverAgentCompleted, and each announced camera as discovered. False
        /// while the service is not there (the agent tries again on its timer).
        /// </summary>
        public bool Connect()
        {
            IUnitControlAgentService service;
            lock (m_lock)
            {
                // When already linked, Connect returns true without associating again, so repeated
                // calls on the agent's timer are harmless.
                if (m_service != null)
                    return true;
                if (!m_portal.IsPublished(ServiceUri))
                    return false;
                // The proxy is stored under the lock before the handlers are attached, so a
                // concurrent Connect sees it and returns true instead of creating a second proxy.
                service = m_service = m_portal.CreateServiceProxy<IUnitControlAgentService>(ServiceUri);
            }
            service.EntityDiscovered += OnServiceEntityDiscovered;
            service.EntityLost += OnServiceEntityLost;
            service.EntityRemoved += OnServiceEntityRemoved;
            service.PtzCoordinates += OnServicePtzCoordinates;
            // On service loss, OnServiceLost detaches and raises the disconnect events, which
            // leaves m_service null so that a later Connect can link again.
            ServiceProxy.SubscribeServiceLost(service, OnServiceLost);
            OnConnect?.Invoke(this, System.EventArgs.Empty);
            // A null answer becomes an empty list, so neither the loop below nor readers of
            // Cameras ever meet null.
            Cameras = service.AssociateWithArchiverAgent(m_agentId) ?? new List<Guid>();
            AssociateWithArchiverAgentCompleted?.Invoke(this, System.EventArgs.Empty);
            // Cameras announced at association are raised after
            // AssociateWithArchiverAgentCompleted; cameras found later arrive through
            // OnServiceEntityDiscovered.
            foreach (var camera in Cameras)
                EntityDiscovered?.Invoke(this, new EntityDiscoveredEventArgs(camera));
            return true;
        }

        /// <summary>Passes the command on; refused (InvalidOperationException) while not connected.</summary>
        public void ControlPtz(Guid encoderId, int commandType, int parameter1, int parameter2, string parameter3)
        {
            Service.ControlPtz(encoderId, commandType, parameter1, parameter2, parameter3);
        }

        /// <summary>Starts receiving the camera's frames; disposing the answer stops them.</summary>
        public IDisposable OpenStream(Guid encoderId, Action<DateTime, byte[]> frameReceiver)
        {
            // Like ControlPtz, this throws InvalidOperationException while not connected.
            return Service.OpenStream(encoderId, frameReceiver);
        }

        public Task<string> QueryStreamingStateAsync(Guid deviceId, Guid streamId)
        {
            // The proxy is taken on the caller's thread, so a missing connection throws here and
            // not inside the task. The query then runs on the thread pool against the proxy as it
            // was at the time of the call.
            var service = Service;
            return Task.Run(() => service.QueryStreamingState(deviceId, streamId));
        }

        private IUnitControlAgentService Service
        {
            get
            {
                lock (m_lock)
                {
                    if (m_service == null)
                        throw new InvalidOperationException("The unit control service is not connected.");
                    return m_service;
                }
            }
        }

        /// <summary>
        /// The service's notices are raised again with this proxy as the sender and the entity id
        /// wrapped in the agent's event argument types; PTZ coordinates pass on unchanged.
        /// </summary>
        private void OnServiceEntityDiscovered(object sender, UnitControlEntityEventArgs e)
        {
            EntityDiscovered?.Invoke(this, new EntityDiscoveredEventArgs(e.EntityId));
        }

        private void OnServiceEntityLost(object sender, UnitControlEntityEventArgs e)
        {
            EntityLost?.Invoke(this, new Lantedor.EventArgs<Guid>(e.EntityId));
        }

        private void OnServiceEntityRemoved(object sender, UnitControlEntityEventArgs e)
        {
            EntityRemoved?.Invoke(this, new RemoveEntityEventArgs(e.EntityId));
        }

        private void OnServicePtzCoordinates(object sender, UnitControlPtzCoordinatesEventArgs e)
        {
            PtzCoordinates?.Invoke(this, e);
        }

        private void OnServiceLost(object sender, ServiceLostEventArgs e)
        {
            // Detach runs first, so IsConnected is already false when the handlers of OnDisconnect
            // and UnitControlHostLost run.
            Detach();
            OnDisconnect?.Invoke(this, System.EventArgs.Empty);
            UnitControlHostLost?.Invoke(this, System.EventArgs.Empty);
        }

        private void Detach()
        {
            IUnitControlAgentService service;
            lock (m_lock)
            {
                // The field is swapped to null under the lock, so only one caller gets the proxy;
                // a service loss racing Dispose therefore unsubscribes only once.
                service = m_service;
                m_service = null;
            }
            if (service == null)
                return;
            service.EntityDiscovered -= OnServiceEntityDiscovered;
            service.EntityLost -= OnServiceEntityLost;
            service.EntityRemoved -= OnServiceEntityRemoved;
            service.PtzCoordinates -= OnServicePtzCoordinates;
            ServiceProxy.UnsubscribeServiceLost(service, OnServiceLost);
        }

        public void Dispose()
        {
            // Disposal only detaches: no disconnect events are raised, and the proxy object itself
            // is not disposed here.
            Detach();
        }
    }
}
