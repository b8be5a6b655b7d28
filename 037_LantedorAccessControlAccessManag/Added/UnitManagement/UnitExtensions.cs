using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.AccessControl.AccessManager;
using Lantedor.AccessControl.AccessManager.Services;
using Lantedor.AccessControl.Domain.Interfaces;
using Lantedor.AccessControl.Extensions;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors;
using Lantedor.AccessControl.Extensions.Interfaces;
using Lantedor.Diagnostics.Logging;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.DeviceExtension.VertX;
using Unity;
using Extension = Lantedor.AccessControl.Extensions.HID.VertX.Secure.Extension;

namespace Lantedor.AccessControl.UnitManagement
{
    /// <summary>
    /// The on-premises unit management: one device extension per unit of the role, connected to
    /// the unit (the role's units connect when the subsystem starts, a unit is enrolled by its
    /// address), the unit's events and disconnections taken from it, and discovery of the units on
    /// their discovery port. The extension of this build is the VertX secure extension (038): the
    /// units' extension type number is the one their Directory entities carry, under which it is
    /// registered with the device extension manager.
    /// </summary>
    public class UnitExtensions : IUnitConnectionAgentFactory, IUnitAddServer, IUnitDiscoveryManager, IOutPortOfExtensionEvents, IDisposable
    {
        /// <summary>The VertX control port (fixed by the unit).</summary>
        public const int ControlPort = 4050;

        private static readonly TimeSpan ConnectionTimeout = TimeSpan.FromSeconds(60);

        private readonly IDatastoreProxy m_proxy;
        private readonly IAccessControlDataModel m_dataModel;
        private readonly IUnitRepository m_units;
        private readonly Guid m_role;
        private readonly ILogger m_logger;
        private readonly ConcurrentDictionary<Guid, Extension> m_extensions = new ConcurrentDictionary<Guid, Extension>();
        private DiscoveryConfiguration m_discovery;

        private readonly IDiscoveryConfigurationSource m_network;

        public UnitExtensions(IDatastoreProxy proxy, IAccessControlDataModel dataModel, IUnitRepository units, IDiscoveryConfigurationSource network, [Dependency("Role")] Guid role)
        {
            m_network = network;
            m_proxy = proxy;
            m_dataModel = dataModel;
            m_units = units;
            m_role = role;
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
            DeviceExtensionBase.AccessManagerRole = role;
            // The web setup is reached over HTTPS unless VERTX_SETUP ("scheme:port") points it elsewhere.
            var setup = (Environment.GetEnvironmentVariable("VERTX_SETUP") ?? string.Empty).Split(':');
            if (setup.Length == 2)
            {
                VertxSetupAccessor.Scheme = setup[0];
                VertxSetupAccessor.Port = int.Parse(setup[1]);
            }
        }

        /// <summary>Each unit event the extensions report: the unit and the event.</summary>
        public event Action<Guid?, EventLogMessage> UnitEvent;

        /// <summary>Each unit that connected (true) or was lost or failed to connect (false), with why.</summary>
        public event Action<Guid, bool, string> UnitConnectionChanged;

        /// <summary>Registers the extension under the type of each unit of the role, then connects them.</summary>
        public void Start()
        {
            foreach (var unit in m_units.Units)
            {
                var type = m_units.GetUnitByGuid(unit)?.Configuration.ExtensionType ?? 0;
                DeviceExtensionManager.Instance.Register(type, () => new Descriptor { ExtensionType = type });
                Create(unit, null, m_units, type);
            }
        }

        /// <summary>The extension of a connected unit.</summary>
        /// <exception cref="InvalidOperationException">The unit is not connected.</exception>
        public Extension Connected(Guid unit)
        {
            Extension extension;
            if (!m_extensions.TryGetValue(unit, out extension))
                throw new InvalidOperationException("The unit " + unit + " is not connected.");
            return extension;
        }

        /// <summary>Starts connecting the unit; the agent's task ends with the connection's outcome.</summary>
        public IUnitConnectionAgent Create(Guid unitGuid, string serialNumber, IUnitRepository unitRepository, byte extensionType)
        {
            var bo = m_proxy.EntityManager.GetEntity<IBOAccessControlUnit>(unitGuid);
            IPAddress address;
            if (bo == null || !IPAddress.TryParse(bo.IPAddress ?? string.Empty, out address))
                return new Agent(Task.FromResult(Failed(unitGuid, "the unit has no address")));
            return new Agent(ConnectAsync(unitGuid, new IPEndPoint(address, ControlPort), bo.Username, PlainPassword(bo.Password), bo.SpecificExtensionXml));
        }

        /// <summary>Enrols the role's unit at the target's address.</summary>
        public void EnrollUnit(Guid sourceApplication, Guid requestId, byte extensionType, IUnitConnectionInfo target)
        {
            var unit = m_units.Units.FirstOrDefault(u => m_proxy.EntityManager.GetEntity<IBOAccessControlUnit>(u)?.IPAddress == target.EndPoint.Address.ToString());
            if (unit == Guid.Empty)
            {
                m_logger.TraceWarning("Enrolment {0} of {1}: the role holds no unit at that address.", requestId, target.EndPoint);
                return;
            }
            Create(unit, null, m_units, extensionType);
        }

        public bool CanDiscover(IDeviceExtensionDescriptor descriptor, out string details)
        {
            details = descriptor == null ? "no extension reads the unit" : null;
            return descriptor != null;
        }

        public void ProcessDiscoveryConfiguration(DiscoveryConfiguration config)
        {
            m_discovery = config;
        }

        /// <summary>Asks each unit of the role on its discovery port (4070) and reports which answer.</summary>
        public void TriggerDiscovery()
        {
            foreach (var unit in m_units.Units)
            {
                var bo = m_proxy.EntityManager.GetEntity<IBOAccessControlUnit>(unit);
                IPAddress address;
                if (bo == null || !IPAddress.TryParse(bo.IPAddress ?? string.Empty, out address))
                    continue;
                // From the address the discovery configuration binds (the role's network card).
                using (var udp = new UdpClient(new IPEndPoint(m_discovery?.LocalBindAddress ?? IPAddress.Any, 0)))
                {
                    var request = Encoding.ASCII.GetBytes("discover;");
                    udp.Send(request, request.Length, new IPEndPoint(address, 4070));
                    var found = udp.Client.Poll(2000000, SelectMode.SelectRead);
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    var answer = found ? Encoding.ASCII.GetString(udp.Receive(ref from)) : null;
                    m_logger.TraceInformation("Discovery of unit {0} at {1}: {2}", bo.Name, address, answer ?? "no answer");
                    Discovered?.Invoke(unit, answer);
                }
            }
        }

        /// <summary>Each unit asked by a discovery, with its answer (null when it did not answer).</summary>
        public event Action<Guid, string> Discovered;

        public void OnUnitEvent(Guid? unitGuid, EventLogMessage message)
        {
            m_logger.TraceInformation("Unit {0} event {1}", unitGuid, message);
            UnitEvent?.Invoke(unitGuid, message);
        }

        public void OnUnitDisconnected(Guid? unitGuid, string reason)
        {
            Extension extension;
            if (unitGuid.HasValue && m_extensions.TryRemove(unitGuid.Value, out extension))
            {
                extension.Dispose();
                UnitConnectionChanged?.Invoke(unitGuid.Value, false, reason);
            }
        }

        public void OnDescriptorUpdated(Guid? unitGuid, string xmlData)
        {
            m_logger.TraceDebug("Unit {0}: descriptor updated", unitGuid);
        }

        public void OnFirmwareUpgrade(Guid? unitGuid, string state, DateTime timestampUtc, string details)
        {
            m_logger.TraceInformation("Unit {0} firmware upgrade {1}: {2}", unitGuid, state, details);
        }

        /// <summary>The unit's extension asks for a synchronization (a lockdown to push, ...): it is run at once.</summary>
        public void OnOfflineSynchronizationRequested(Guid? unitGuid, OfflineSynchronizationOperationType type)
        {
            Extension extension;
            if (!unitGuid.HasValue || !m_extensions.TryGetValue(unitGuid.Value, out extension))
                return;
            Task.Run(async () =>
            {
                try
                {
                    var result = await extension.SynchronizeAsync(new OfflineSynchronizationInfo(unitGuid.Value, type), CancellationToken.None).ConfigureAwait(false);
                    m_logger.TraceInformation("Unit {0} synchronized ({1}): {2} cards", unitGuid, type, result.CredentialCount);
                }
                catch (Exception ex)
                {
                    m_logger.TraceWarning(ex, "Unit {0}: the synchronization it asked for ({1}) failed", unitGuid, type);
                }
            });
        }

        public void Dispose()
        {
            foreach (var unit in m_extensions.Keys.ToList())
            {
                Extension extension;
                if (m_extensions.TryRemove(unit, out extension))
                    extension.Dispose();
            }
        }

        private async Task<bool> ConnectAsync(Guid unit, IPEndPoint endPoint, string user, string password, string descriptorXml)
        {
            var descriptor = new Descriptor { UniqueID = unit.ToString(), Nickname = m_units.GetUnitByGuid(unit)?.Name };
            if (!string.IsNullOrEmpty(descriptorXml))
                descriptor.XmlData = descriptorXml;
            var extension = new Extension(m_proxy, m_dataModel, descriptor, this, "AccessManager") { UnitGuid = unit };
            var info = new VertXExtensionConnectionInfo(endPoint, user ?? "admin", password, descriptor.SharedSeed ?? unit.ToString("N"), null, true);
            try
            {
                using (var cancel = new CancellationTokenSource(ConnectionTimeout))
                {
                    var progress = new Progress(m_logger, unit);
                    // The address the role binds (its server's network card), which the unit is told to report to.
                    var localBind = m_network.Current?.LocalBindAddress ?? IPAddress.Any;
                    var result = await extension.ConnectAsync(m_role, localBind, progress, cancel.Token, new ExtensionConnectionParameters(info), false).ConfigureAwait(false);
                    if (!(result is ExtensionConnectionResult.Connected))
                    {
                        extension.Dispose();
                        return Failed(unit, progress.Failure ?? "the unit did not connect");
                    }
                }
            }
            catch (Exception ex)
            {
                extension.Dispose();
                return Failed(unit, (ex is AggregateException ? ex.InnerException : ex).Message);
            }
            m_extensions[unit] = extension;
            m_units.GetUnitByGuid(unit).State.LastKnownConnectionInfo = info;
            m_logger.TraceInformation("Unit {0} connected at {1}", unit, endPoint);
            UnitConnectionChanged?.Invoke(unit, true, null);
            // The events the unit kept while it was offline come first (a synchronization waits for them).
            using (var cancel = new CancellationTokenSource(ConnectionTimeout))
            {
                var logs = await extension.ProcessOfflineLogs(cancel.Token).ConfigureAwait(false);
                m_logger.TraceInformation("Unit {0} offline logs: {1}, {2} entries, {3} input states", unit, logs.Success ? "downloaded" : "failed",
                    logs.LogEntries?.Length ?? 0, logs.InputLogEntries?.Count ?? 0);
            }
            return true;
        }

        private bool Failed(Guid unit, string reason)
        {
            m_logger.TraceWarning("Unit {0} did not connect: {1}", unit, reason);
            UnitConnectionChanged?.Invoke(unit, false, reason);
            return false;
        }

        private static string PlainPassword(System.Security.SecureString password)
        {
            return password == null ? null : new NetworkCredential(string.Empty, password).Password;
        }

        /// <summary>A unit's connection under way; its task ends true once the unit is connected.</summary>
        public sealed class Agent : IUnitConnectionAgent
        {
            public Agent(Task<bool> connection)
            {
                Connection = connection;
            }

            public Task<bool> Connection { get; }
        }

        private sealed class Progress : ICreationProgressReport
        {
            private readonly ILogger m_logger;
            private readonly Guid m_unit;

            public Progress(ILogger logger, Guid unit)
            {
                m_logger = logger;
                m_unit = unit;
            }

            public string Failure { get; private set; }

            public void ReportStep(int stringId, string[] arguments)
            {
                m_logger.TraceDebug("Unit {0} connection step {1} {2}", m_unit, stringId, string.Join(" ", arguments ?? new string[0]));
            }

            public void ReportFailure(string error)
            {
                Failure = error;
            }
        }
    }
}
