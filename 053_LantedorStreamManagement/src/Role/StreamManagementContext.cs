using System;

using Lantedor.ServiceModel;
using Lantedor.StreamManagement.Common;
using Lantedor.StreamManagement.Configuration;
using Lantedor.StreamManagement.Interfaces;
using Lantedor.StreamManagement.Role.AgentManagement;
using Lantedor.StreamManagement.Role.Configuration;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.EntityManagement;
using Lantedor.StreamManagement.Role.Interfaces;
using Lantedor.StreamManagement.Role.MulticastManagement;
using Lantedor.StreamManagement.Role.RouteResolving;
using Lantedor.StreamManagement.Role.RouteResolving.NetworkWeightedGraph;
using Lantedor.StreamManagement.Role.Rtsp;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.StreamManagement.Role.RouteResolving.RouteResolvingLayers;

namespace Lantedor.StreamManagement.Role
{
    /// <summary>
    /// This class contains the business logic for the Stream Management
    /// role, but no connection to the outside world. The only partition
    /// is between this class and the role ProcessGalaxy class. The
    /// former needs to be as testable as possible.
    /// </summary>
    internal class StreamManagementContext : IStreamManagementContext
    {
        private readonly Guid m_streamManagementRoleGuid;
        private readonly ServicePortal m_servicePortal;

        private readonly ServiceModel.Publishing.ServiceDomain m_serviceDomain;

        private AgentManager m_agentManagerInstance;
        private IConfigurationManager m_configurationManager;
        private DataAccess m_dataAccess;
        private ILantedorServerController m_lantedorServerController;
        private bool m_isDisposed;
        private IRtspServerController m_rtspServerController;
        private ISdpResolver m_sdpResolver;
        private IStaticConfigurationProvider m_securityCenterProxyInterface;
        private IStreamRouteResolver m_streamRouteResolver;
        /// <summary>
        /// Entry point to the routable entities.
        /// </summary>
        public IAgentConfigurationProvider AgentConfigurationProvider
        {
            get
            {
                // This returns the same instance as the AgentManager property, exposed through a
                // narrower interface.
                return m_agentManagerInstance;
            }
        }

        /// <summary>
        /// AgentManager manages the agents that connects to this role instance.
        /// </summary>
        public IAgentManager AgentManager
        {
            get
            {
                return m_agentManagerInstance;
            }
        }

        /// <summary>
        /// Configuration Manager is used to build the configuration for other streaming roles such as
        /// Archiver or Lantedor Server. It is used to update routing configuration on those
        /// roles as well. This ConfigurationManager interface is always connected from
        /// one StreamManagement Instance (one that has aux port configured as main)
        /// </summary>
        public IConfigurationManager ConfigurationManager
        {
            get
            {
                return m_configurationManager;
            }
        }

        /// <summary>
        /// DataAccess object for Stream Management needs
        /// </summary>
        public Role.DataLayer.IDataAccess DataAccess
        {
            get
            {
                return m_dataAccess;
            }
        }

        /// <summary>
        /// LantedorServerController will strive to maintain a fully connected
        /// mesh of Lantedor Servers.
        /// </summary>
        public ILantedorServerController LantedorServerController
        {
            get
            {
                return m_lantedorServerController;
            }
        }

        /// <summary>
        /// MulticastAddressManager contains the logic to distribute
        /// multicast addresses to streams.
        /// </summary>
        public IMulticastAddressManager MulticastAddressManager
        {
            // This is public and settable, but Initialize always overwrites it with a new manager
            // built from the current DataAccess.
            get;
            set;
        }

        /// <summary>
        /// The RoleId of this StreamManagement role (same value as ProcessGalaxy.m_streamManagementRoleGuid)
        /// </summary>
        public Guid RoleId
        {
            get
            {
                return m_streamManagementRoleGuid;
            }
        }

        /// <summary>
        /// SdpResolver receives SDP resolution requests for
        /// playback and returns URLs.
        /// </summary>
        public ISdpResolver SdpResolver
        {
            get
            {
                return m_sdpResolver;
            }
        }

        /// <summary>
        /// ServiceDomain is used to create server-side end points
        /// that can serve both GWCF and standard SOAP clients.
        /// </summary>
        public ServiceModel.Publishing.ServiceDomain ServiceDomain
        {
            get
            {
                return m_serviceDomain;
            }
        }

        /// <summary>
        /// Interface to provide access to the Entity's / Video Encoders Streams.
        /// </summary>
        public virtual IStaticConfigurationProvider StaticConfigurationProvider
        {
            get
            {
                return m_securityCenterProxyInterface;
            }
        }

        /// <summary>
        /// This returns the same RTSP controller object as StreamConsumerInterface.
        /// </summary>
        public IStreamConfigurationProvider StreamConfigurationProvider
        {
            get
            {
                return m_rtspServerController;
            }
        }

        /// <summary>
        /// StreamConsumerInterface provides a set of methods that can be
        /// used to control the streaming of data to consumers.
        /// </summary>
        public virtual IStreamConsumerInterface StreamConsumerInterface
        {
            get
            {
                return m_rtspServerController;
            }
        }

        /// <summary>
        /// StreamRouteResolver breaks down complex streaming requests along
        /// routes that it manages.
        /// </summary>
        public IStreamRouteResolver StreamRouteResolver
        {
            get
            {
                return m_streamRouteResolver;
            }
        }

        /// <summary>
        /// StreamManagementContext constructor
        /// </summary>
        /// <param name="servicePortal">Has static methods to create servers and connection pools</param>
        /// <param name="serviceDomain">Contains the list of available transports</param>
        public StreamManagementContext(Guid streamManagementRoleGuid, ServicePortal servicePortal, ServiceModel.Publishing.ServiceDomain serviceDomain)
        {
            // None of the arguments are checked. A null serviceDomain only fails later, when a
            // builder reads its TrustManager.
            m_streamManagementRoleGuid = streamManagementRoleGuid;
            m_servicePortal = servicePortal;
            m_serviceDomain = serviceDomain;
        }

        /// <summary>
        /// Each context built this way gets its own new ServicePortal and ServiceDomain instead of
        /// sharing them.
        /// </summary>
        public StreamManagementContext(Guid streamManagementRoleGuid)
            : this(streamManagementRoleGuid, new ServicePortal(), new ServiceModel.Publishing.ServiceDomain())
        {
        }

        /// <summary>
        /// RoleId is Guid.Empty here. That empty value is also what gets passed to the static
        /// configuration provider and the LantedorServerController.
        /// </summary>
        public StreamManagementContext()
            : this(Guid.Empty)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            // This follows the standard dispose pattern. It stops any finalizer from running again
            // after explicit disposal.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls are no-ops, so Dispose can be called more than once.
            if (m_isDisposed)
                return;

            if (disposing)
            {
                // The fields are nulled after disposal, so the matching getters return null
                // afterwards. They also return null before Initialize has run.
                if (m_securityCenterProxyInterface != null)
                {
                    m_securityCenterProxyInterface.Dispose();
                    m_securityCenterProxyInterface = null;
                }
                if (m_streamRouteResolver != null)
                {
                    m_streamRouteResolver.Dispose();
                    m_streamRouteResolver = null;
                }
                if (m_dataAccess != null)
                {
                    m_dataAccess.Dispose();
                    m_dataAccess = null;
                }
                if (m_configurationManager != null)
                {
                    m_configurationManager.Dispose();
                    m_configurationManager = null;
                }
            }
            // This is set even when disposing is false. A later Dispose(true) then skips releasing
            // the components.
            m_isDisposed = true;
        }

        /// <summary>
        /// Initialize StreamManagementContext
        /// </summary>
        /// <param name="applicationConfiguration">Application configuration</param>
        public void Initialize(ApplicationConfiguration applicationConfiguration, IDatastoreProxy datastoreProxy, MulticastAllocationConfiguration multicastStartEndPoint, bool forceSecureComm)
        {
            // Initialized objects are important for building next objects
            // in order, we need to build the static config provider first
            IDatastoreProxy entityDatastoreProxy = applicationConfiguration.IsEntitySynchronizationEnabled ? datastoreProxy : null;
            // This must come first: BuildDataAccess hands the new DataAccess to this provider, and
            // BuildLantedorServerController and BuildAgentManager read it. When entity
            // synchronization is disabled, the provider gets a null datastore proxy.
            m_securityCenterProxyInterface = BuildStaticConfigurationProvider(entityDatastoreProxy, m_streamManagementRoleGuid);

            // This sets a process-wide singleton. Each call to Initialize repoints
            // StreamLocatorAvailabilityService at the newest DataAccess, even if another context
            // created the previous one.
            m_dataAccess = BuildDataAccess(applicationConfiguration);
            // Sets the DataAccess object as it is used by the routing object to get availability during routing
            StreamLocatorAvailabilityService.Instance.Initialize(m_dataAccess);

            // Building the LantedorServerController object that connects to other servers
            // need this built before configuring the AgentController
            m_lantedorServerController = BuildLantedorServerController(m_servicePortal, DataAccess);

            // Set Lantedor Server's Availability getter to the configured LantedorServerController
            m_dataAccess.LantedorServer.LantedorServerAvailabilityGetter = m_lantedorServerController;

            // This needs m_dataAccess already built. Only the start endpoint of the allocation
            // configuration is read here, and a null configuration throws before the agent manager
            // is built.
            MulticastAddressManager = new MulticastAddressManager(m_dataAccess, multicastStartEndPoint.StartMulticastEndPoint);

            // The agent manager must exist before BuildConfigurationManager and
            // BuildRouteResolvingStrategy run. Both read m_agentManagerInstance directly, and the
            // strategy builder dereferences it for the load balancing algorithm and the agent
            // cache.
            m_agentManagerInstance = BuildAgentManager(applicationConfiguration, DataAccess, LantedorServerController, MulticastAddressManager, this.StaticConfigurationProvider, forceSecureComm);

            //********************
            // INTERFACES CREATION
            //********************
            m_rtspServerController = BuildRtspServerController(applicationConfiguration);

            // Sdp Resolver
            m_sdpResolver = new SdpResolver(DataAccess);

            // Configuration Controller which synchronize streamm management configuration with aux connected roles
            m_configurationManager = BuildConfigurationManager(datastoreProxy, MulticastAddressManager);

            // RouteResolving cache which saved last used hashed routes
            IRouteResolvingCache routeResolvingCache = null;
            if (applicationConfiguration.IsRouteResolvingCacheEnabled)
            {
                // The cache is built from the ConfigurationManager property, so it must come after
                // BuildConfigurationManager. When the cache is disabled, the resolver receives
                // null.
                routeResolvingCache = new RouteResolvingCache(this.ConfigurationManager);
            }

            // Route Resolving Strategy
            IStreamRouteResolverStrategy routeResolverStrategy = BuildRouteResolvingStrategy(applicationConfiguration, m_dataAccess);

            // Route Resolving For multiple layers
            m_streamRouteResolver = BuildStreamRouteResolver(routeResolverStrategy, routeResolvingCache);
        }

        /// <summary>
        /// Method that will do the initialization of StreamManagementContext without security center proxy interface
        /// Usually used by S2S commands
        /// </summary>
        /// <param name="applicationConfiguration">Appliation configuration</param>
        public void Initialize(ApplicationConfiguration applicationConfiguration)
        {
            // The S2S path passes a null datastore proxy to both the static configuration provider
            // and the ConfigurationManager, whatever the entity synchronization flag says. It also
            // uses a loopback multicast start endpoint on port 1024 and disables the secure
            // communication requirement for agents.
            Initialize(applicationConfiguration, null, new MulticastAllocationConfiguration(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 1024)), false);
        }

        /// <summary>
        /// Builds the agent manager object used to manage agents registering to stream management
        /// </summary>
        /// <param name="applicationConfiguration">Application configuration that defines the agent manager behavior</param>
        /// <param name="dataAccess">Reference to the DataAccess object</param>
        /// <param name="lantedorServerController">Reference to the lantedor server controller</param>
        /// <param name="multicastAddressManager">Multicast manager to return a multicast endpoint to encoders that are asking for one</param>
        /// <param name="staticConfigurationProvider">Entity data provider</param>
        /// <param name="secureComm">True if encoder agents need to connect to this stream management through a SSL tunnel</param>
        /// <returns>AgentManager object that was created</returns>
        protected virtual AgentManager BuildAgentManager(ApplicationConfiguration applicationConfiguration, DataLayer.IDataAccess dataAccess, ILantedorServerController lantedorServerController, IMulticastAddressManager multicastAddressManager, IStaticConfigurationProvider staticConfigurationProvider, bool secureComm)
        {
            try
            {
                // This is the default used when no other algorithm is selected.
                ILoadBalancingAlgorithm loadBalancing = new Lantedor.StreamManagement.AgentManagement.LoadBalancing.NoLoadBalancing();
                // Any algorithm other than RoundRobin, including values added later, falls back to
                // NoLoadBalancing.
                if (applicationConfiguration.GetLantedorServerLoadBalancingAlgorithm() == ApplicationConfiguration.LoadBalancingAlgorithm.RoundRobin)
                {
                    loadBalancing = new Lantedor.StreamManagement.AgentManagement.LoadBalancing.RoundRobinLoadBalancing();
                }

                Lantedor.StreamManagement.Interfaces.IAgentCache agentCache = null;
                // When the cache is disabled, AgentManager receives a null cache. The route
                // resolving strategy reads this same value back through AgentManager.AgentCache.
                if (applicationConfiguration.IsLantedorServerCacheEnabled)
                {
                    agentCache = new AgentCache(dataAccess);
                }
                return new AgentManager(lantedorServerController, dataAccess, loadBalancing, agentCache, multicastAddressManager, staticConfigurationProvider, secureComm );
            }
            catch (Exception ex)
            {
                // The component name in the wrapper identifies which build step failed. The
                // original exception is kept as the inner exception.
                throw new StreamManagementContextInitializationException("AgentManager", ex);
            }
        }

        /// <summary>
        /// Override this method to inject a mock ConfigurationManager when testing StreamManagementContext.
        /// </summary>
        /// <param name="datastoreProxy">Proxy to Directory</param>
        /// <param name="multicastAddressManager">Multicast manager</param>
        /// <returns>The built configuration manager</returns>
        protected virtual IConfigurationManager BuildConfigurationManager(IDatastoreProxy datastoreProxy, IMulticastAddressManager multicastAddressManager)
        {
            try
            {
                // This uses StreamConfigurationProvider, which returns the RTSP server controller,
                // so BuildRtspServerController must already have run. It also reads
                // m_agentManagerInstance instead of the parameterless getter path, so it depends
                // on that field being assigned earlier in Initialize.
                return new ConfigurationManager(DataAccess, m_agentManagerInstance, StaticConfigurationProvider, StreamConfigurationProvider, datastoreProxy, multicastAddressManager);
            }
            catch (Exception ex)
            {
                throw new StreamManagementContextInitializationException("ConfigurationManager", ex);
            }
        }

        /// <summary>
        /// Override this method to inject a mock DataAccess when testing StreamManagementContext.
        /// </summary>
        /// <param name="applicationConfiguration">Application ocnfiguration</param>
        /// <returns>The built data access object</returns>
        protected virtual Role.DataLayer.DataAccess BuildDataAccess(ApplicationConfiguration applicationConfiguration)
        {
            try
            {
                Role.DataLayer.DataAccess dataAccess = new Role.DataLayer.DataAccess(applicationConfiguration.DatabaseServer,
                                                                 applicationConfiguration.DatabaseName,
                                                                 applicationConfiguration.DatabaseUser,
                                                                 applicationConfiguration.DatabasePassword.DecryptedPassword);
                // This dereferences m_securityCenterProxyInterface, so the static configuration
                // provider must be built before BuildDataAccess runs. If that builder was not
                // called first, or returns null, this throws and the failure is reported as a
                // "DataAccess" initialization error.
                this.m_securityCenterProxyInterface.SetDataAccess(dataAccess);

                return dataAccess;
            }
            catch (Exception ex)
            {
                throw new StreamManagementContextInitializationException("DataAccess", ex);
            }
        }

        /// <summary>
        /// Override this method to inject a mock LantedorServerController when testing StreamManagementContext.
        /// </summary>
        /// <param name="servicePortal">Service Portal, used to create connection pool object</param>
        /// <param name="dataAccess">Data Access needed to store and get the redirection URIs to Lantedor Server</param>
        /// <returns>The built Lantedor Server Controller</returns>
        protected virtual ILantedorServerController BuildLantedorServerController(ServicePortal servicePortal, IDataAccess dataAccess)
        {
            try
            {
                string trustedCertificate = string.Empty;

                // With no server certificate, an empty string is passed on instead of null. The
                // RTSP builder applies the same rule.
                if (m_serviceDomain.TrustManager.ServerCertificate != null)
                {
                    // RawData is Base64-encoded in groups of 3 bytes to 4 characters. For example,
                    // a 1000-byte certificate becomes 334 × 4 = 1336 characters.
                    trustedCertificate = Convert.ToBase64String(m_serviceDomain.TrustManager.ServerCertificate.RawData);
                }

                return new LantedorServerController(servicePortal, m_securityCenterProxyInterface, dataAccess, m_streamManagementRoleGuid, trustedCertificate);
            }
            catch (Exception ex)
            {
                throw new StreamManagementContextInitializationException("LantedorServerController", ex);
            }
        }

        /// <summary>
        /// Override this method to inject a mock RtspServerController when testing StreamManagementContext.
        /// </summary>
        /// <param name="applicationConfiguration">Application t have StreamAnnounce flag</param>
        /// <returns>The built RtspServerController</returns>
        protected virtual IRtspServerController BuildRtspServerController(ApplicationConfiguration applicationConfiguration)
        {
            try
            {
                string trustedCertificate = string.Empty;

                if (m_serviceDomain.TrustManager.ServerCertificate != null)
                {
                    trustedCertificate = Convert.ToBase64String(m_serviceDomain.TrustManager.ServerCertificate.RawData);
                }

                return new RtspServerController(applicationConfiguration.IsStreamAnnounceEnabled, trustedCertificate);
            }
            catch (Exception ex)
            {
                throw new StreamManagementContextInitializationException("RtspServerController", ex);
            }
        }

        /// <summary>
        /// Override this method to inject a mock IStaticConfigurationProvider when testing StreamManagementContext.
        /// </summary>
        /// <param name="datastoreProxy">Proxy to Directory</param>
        /// <returns>The built static configuration provider</returns>
        protected virtual IStaticConfigurationProvider BuildStaticConfigurationProvider(IDatastoreProxy datastoreProxy, Guid streamManagementRoleGuid)
        {
            try
            {
                // Unlike the other two builders, this one passes the certificate object itself,
                // which may be null, instead of a Base64 string.
                System.Security.Cryptography.X509Certificates.X509Certificate2 trustedCertificate = m_serviceDomain.TrustManager.ServerCertificate;
                return new SecurityCenterProxyInterface(datastoreProxy, streamManagementRoleGuid, trustedCertificate);
            }
            catch (Exception ex)
            {
                throw new StreamManagementContextInitializationException("SecurityCenterProxyInterface", ex);
            }
        }

        /// <summary>
        /// Overwrite this method to inject mock Route Resolving Strategy for StreamManagementContext
        /// </summary>
        /// <param name="applicationConfiguration">Application config</param>
        /// <param name="dataAccess">Data access</param>
        /// <returns>The route resolving strategy built</returns>
        protected virtual IStreamRouteResolverStrategy BuildRouteResolvingStrategy(ApplicationConfiguration applicationConfiguration, IDataAccess dataAccess)
        {
            // route graph caching policy
            IRouteGraphCachingPolicy graphCachingPolicy = !applicationConfiguration.IsRouteGraphCacheEnabled ?
                                (IRouteGraphCachingPolicy)new NoCachingPolicy() : new RouteGraphCustomCachingPolicy(dataAccess);

            // route resolving strategy
            switch (applicationConfiguration.RouteResolvingStrategy)
            {
                // Both modes build the same strategy type. Only the subnet layer factory differs,
                // so a new mode needs its own factory and its own case.
                case RouteResolvingStrategyMode.Graph:

                    return new StreamRouteResolverStrategy(dataAccess, graphCachingPolicy, m_agentManagerInstance.LoadBalancingAlgorithm, m_agentManagerInstance.AgentCache, new GraphSubnetLayerFactory());

                case RouteResolvingStrategyMode.Tree:

                    return new StreamRouteResolverStrategy(dataAccess, graphCachingPolicy, m_agentManagerInstance.LoadBalancingAlgorithm, m_agentManagerInstance.AgentCache, new TreeSubnetLayerFactory());

                default:
                    // Unlike the other builders, this method has no try/catch. An unsupported
                    // mode, or a failure while building the caching policy, surfaces unwrapped
                    // instead of as a StreamManagementContextInitializationException.
                    throw new NotSupportedException(applicationConfiguration.RouteResolvingStrategy + " is not a supported route resolving strategy");
            }
        }

        /// <summary>
        /// Override this method to inject a mock StreamRouteResolver when testing StreamManagementContext.
        /// </summary>
        /// <param name="strategy">Route Resolving Strategy</param>
        /// <param name="routeResolvingCache">Route resolving cache</param>
        /// <returns>The built Stream Route Resolver</returns>
        protected virtual IStreamRouteResolver BuildStreamRouteResolver(IStreamRouteResolverStrategy strategy, IRouteResolvingCache routeResolvingCache)
        {
            try
            {
                // A null cache is passed through as is when route resolving caching is disabled.
                return new StreamRouteResolver(strategy, routeResolvingCache);
            }
            catch (Exception ex)
            {
                throw new StreamManagementContextInitializationException("StreamRouteResolver", ex);
            }
        }
    }
}
