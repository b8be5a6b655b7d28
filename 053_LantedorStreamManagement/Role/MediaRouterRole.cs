/*
 * Hosts the Media Router inside the role service. Loading reads the role's settings and then
 * starts a database layer. Its connection event builds the stream management context and starts
 * the RTSP locator, while a disconnection only adds a health diagnostic. Disposal stops the
 * locator manager first, then disposes the context and the database.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;
using Lantedor.RoleManagement;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.ServiceModel;
using Lantedor.StreamManagement.Configuration;
using Lantedor.StreamManagement.Role.Database;
using Lantedor.StreamManagement.Role.MulticastManagement;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Notifications;

namespace Lantedor.StreamManagement.Role
{
    /// <summary>
    /// The Media Router role's process class: once the role's database is connected it builds the
    /// stream management context (<see cref="StreamManagementContext"/>) and starts the stream
    /// locator's RTSP server on the role's port; disposing the role stops it. The RTSP port, the
    /// secure flag and the first multicast end point come from the role's configuration XML
    /// (&lt;RtspMediaRouter&gt;&lt;ListenPort/&gt;&lt;SecureServer/&gt;&lt;MulticastConfiguration&gt;&lt;StartMulticastEndPoint/&gt;...).
    /// </summary>
    [RoleServiceProperty("MediaRouterRole", LoadingStrategyType.Dynamic, IsSingleInstance = true, ProcessName = "Lantedor.MediaRouterRole")]
    [RoleProperty("{3D1C5B7A-8F0E-4C2B-9A61-5E7D2F4B8C10}", false, 0, 0, Images.SmallImage.NetworkRtsp, Images.LargeImage.NetworkRtsp)]
    public class MediaRouterRole : RoleService
    {
        /// <summary>
        /// Used whenever the role holds no configuration XML or omits ListenPort.
        /// </summary>
        private const int DefaultRtspPort = 554;
        private static readonly IPEndPoint s_defaultMulticastStart = new IPEndPoint(IPAddress.Parse("239.255.0.1"), 47806);

        /// <summary>
        /// These three stay null until a database connection has fired, and OnDisposeAsync
        /// tolerates that.
        /// </summary>
        private LocatorDatabaseLayer m_database;
        private StreamManagementContext m_context;
        private StreamLocatorManager m_streamLocatorManager;

        public int RtspPort { get; private set; }

        public bool Secure { get; private set; }

        public IPEndPoint StartMulticastEndPoint { get; private set; }

        protected override void OnRoleLoaded()
        {
            // Settings are read first so the port, secure flag and multicast start are in place
            // before any connection event can start the locator.
            ReadRoleConfiguration();
            var configuration = ApplicationConfiguration.Instance;
            m_database = new LocatorDatabaseLayer(SharedProxy, ServiceLogger);
            // Subscribed before Start so that a connection made during Start is not missed; every
            // DatabaseConnected runs StartStreamLocator.
            m_database.DatabaseConnected += (sender, e) => StartStreamLocator();
            m_database.DatabaseDisconnected += (sender, e) =>
                HealthComponent.AddDiagnostic("Database", new ErrorDiagnosticMessage(m_database.GetStatusMessage() + " (" + e.TransitionReason + ")", null));
            // Initialize comes before Start, giving the layer the role's id and domain before it
            // connects.
            m_database.Initialize(RoleEntityGuid, ServiceDomain);
            m_database.Start(configuration.DatabaseServer, configuration.DatabaseName, configuration.DatabaseUser, configuration.DatabasePassword.DecryptedPassword);
        }

        private void ReadRoleConfiguration()
        {
            // Defaults are set first so the early return below leaves them in place; Secure keeps
            // its default of false.
            RtspPort = DefaultRtspPort;
            StartMulticastEndPoint = s_defaultMulticastStart;
            var role = SharedProxy.EntityManager.GetEntity<IBORole>(RoleEntityGuid);
            if (role == null || string.IsNullOrWhiteSpace(role.SpecificXml))
                return;
            // Elements are read as direct children of the root, and malformed XML makes Parse
            // throw out of OnRoleLoaded.
            var xml = XElement.Parse(role.SpecificXml);
            // A missing element converts to null and falls back to the default, while non-numeric
            // text throws a FormatException. For example, <ListenPort>8554</ListenPort> gives
            // 8554.
            RtspPort = (int?)xml.Element("ListenPort") ?? DefaultRtspPort;
            Secure = (bool?)xml.Element("SecureServer") ?? false;
            var start = (string)xml.Element("MulticastConfiguration")?.Element("StartMulticastEndPoint");
            // When the element is missing or the helper returns null, the default start end point
            // is used.
            StartMulticastEndPoint = (start == null ? null : IpEndPointHelpers.Parse(start)) ?? s_defaultMulticastStart;
        }

        private void StartStreamLocator()
        {
            try
            {
                m_context = new StreamManagementContext(RoleEntityGuid, ServicePortal, ServiceDomain);
                // The Secure flag goes both to the context and to the manager's Start.
                m_context.Initialize(ApplicationConfiguration.Instance, SharedProxy, new MulticastAllocationConfiguration(StartMulticastEndPoint), Secure);
                m_streamLocatorManager = new StreamLocatorManager(m_context);
                // The manager's debug commands are reached through the role's domain.
                ServiceDomain.RegisterService("StreamLocatorManager", m_streamLocatorManager);
                m_streamLocatorManager.Start(RtspPort, Secure);
                HealthComponent.AddDiagnostic("StreamLocator", new SuccessDiagnosticMessage("Media Router listening on RTSP port " + RtspPort + "."));
            }
            catch (Exception ex)
            {
                // The failure is recorded as a health diagnostic and not rethrown, so the role
                // stays loaded while the locator is down.
                HealthComponent.AddDiagnostic("StreamLocator", new ErrorDiagnosticMessage("The Media Router could not start.", ex));
            }
        }

        protected override Task OnDisposeAsync()
        {
            if (m_streamLocatorManager != null)
            {
                // The manager is stopped and disposed before the context it was built on.
                m_streamLocatorManager.Stop();
                m_streamLocatorManager.Dispose();
            }
            m_context?.Dispose();
            m_database?.Dispose();
            // All the teardown is synchronous, so an already completed task is returned.
            return Task.FromResult(true);
        }
    }
}
