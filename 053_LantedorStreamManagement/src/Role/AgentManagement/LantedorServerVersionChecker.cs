/*
 * Classifies each server as either a 5.0 GA server or a later one and caches the answer per server
 * id. A cache hit is served under the read lock. On a miss the answer starts as
 * Version_After_5_0_GA, and a live probe runs only when the version provider reports exactly
 * 5.0.0.0. The probe creates a test redirector service, sends it the same configuration twice and
 * waits up to two seconds for a ServiceDestroyed event, which marks the server as 5.0 GA. The
 * result is stored under the write lock; because the read lock is released before probing, two
 * concurrent misses for the same server may both probe, and the last write wins.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Threading;
using Lantedor.Diagnostics.Logging;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.ServiceInterfaces;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Agent;
using Lantedor.StreamManagement.Agent.Configuration;
using Lantedor.StreamManagement.Agent.Interface;
using Lantedor.StreamManagement.Role.Common;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.Interfaces;
using Lantedor.Threading.Tasks;
using Constants = Lantedor.StreamManagement.Agent.Constants;
using StreamFilterAgent = Lantedor.StreamManagement.Agent.StreamFilterAgent;

namespace Lantedor.StreamManagement.Role.AgentManagement
{
    /// <summary>
    /// LantedorServerVersionChecker.
    /// </summary>
    public class LantedorServerVersionChecker
    {
        //============================================================
        // PRIVATE MEMBERS
        //============================================================

        /// <summary>
        /// Gets the m_service portal.
        /// </summary>
        /// <value>The m_service portal.</value>
        private readonly ServicePortal m_servicePortal;

        /// <summary>
        /// The m_ server version provider
        /// </summary>
        private readonly IServerVersionProvider m_serverVersionProvider;

        /// <summary>
        /// The version 5.0 GA 
        /// </summary>
        private static readonly Version Version50GA = new Version(5, 0, 0, 0);

        /// <summary>
        /// The m_versions cache
        /// </summary>
        private readonly Dictionary<Guid, LantedorServerVersion> m_versions;

        /// <summary>
        /// The m_read write lock
        /// </summary>
        private readonly ReaderWriterLockSlim m_readWriteLock;

        //============================================================
        // PUBLIC PROPERTIES
        //============================================================

        /// <summary>
        /// Gets or sets the instance logger.
        /// </summary>
        /// <value>The instance logger.</value>
        public IInstanceLogger Logger { get; set; }

        //============================================================
        // LIFECYCLE METHODS (CONSTRUCTION & DESTRUCTION)
        //============================================================

        /// <summary>
        /// Creates a new instance of the <see cref="LantedorServerVersionChecker"/> class.
        /// </summary>
        public LantedorServerVersionChecker(ServicePortal servicePortal, IServerVersionProvider serverVersionProvider)
        {
            Logger = GlobalLogManager.CreateInstanceLogger(this);

            m_versions = new Dictionary<Guid, LantedorServerVersion>();

            m_servicePortal = servicePortal;
            m_serverVersionProvider = serverVersionProvider;
            // Recursion support lets a thread that already holds the lock take it again.
            m_readWriteLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        }

        //============================================================
        // PUBLIC METHODS
        //============================================================

        /// <summary>
        /// GetVersion()
        /// </summary>
        /// <param name="lantedorServer">The lantedor server.</param>
        /// <returns>The version of the Lantedor server.</returns>
        public LantedorServerVersion GetVersion(LantedorServer lantedorServer)
        {
            LantedorServerVersion version;
            using(m_readWriteLock.ReadLock())
            {
                // Once a server is cached, its version is never checked again for the lifetime of
                // this object.
                if(m_versions.TryGetValue(lantedorServer.Id, out version))
                {
                    if(Logger.IsInformationEnabled)
                        Logger.TraceInformation("GetVersion() => Server version cached. Server={0}, Version={1}",
                            lantedorServer.Id, Enum.GetName(typeof (LantedorServerVersion), version));

                    return version;
                }
            }

            // Default value
            version = LantedorServerVersion.Version_After_5_0_GA;

            try
            {
                if(m_serverVersionProvider.GetServerVersion(lantedorServer.Id) == Version50GA)
                {
                    var serviceHostProxy = m_servicePortal.GetHostProxy(lantedorServer);
                    // The test service is named VersionTester in the redirector service domain and
                    // is created only if it does not already exist.
                    serviceHostProxy.CreateServiceIfNotExist<StreamFilterAgent>(Constants.RedirectorServiceDomainInfo, "VersionTester");
                    // The URIs are built by plain concatenation: the host URI followed by the
                    // domain id, and then "/VersionTester" for the service itself.
                    var proxyServiceDomainUri = serviceHostProxy.HostUri + Constants.RedirectorServiceDomainInfo.ServiceDomainId;
                    var proxyServiceProxy = m_servicePortal.CreateServiceProxy<IRedirectorService>(proxyServiceDomainUri + "/" + "VersionTester");
                    var serviceDomainProxy = m_servicePortal.CreateServiceDomainProxy(proxyServiceDomainUri);

                    var wait = new AutoResetEvent(false);

                    // The handler writes to the captured local variable, so the new value is
                    // visible to the code after WaitOne; it does not look at which service was
                    // destroyed.
                    EventHandler<ServiceEventArgs> serviceDomainProxyOnServiceDestroyed = (o, e) =>
                    {
                        //Original 5.0 Lantedor Servers will destroy service 
                        version = LantedorServerVersion.Version_5_0_GA;
                        wait.Set();
                    };
                    
                    // The handler is subscribed before initialization, so a service destroyed
                    // during either Initialize call is still seen.
                    serviceDomainProxy.ServiceDestroyed += serviceDomainProxyOnServiceDestroyed;

                        
                    var redirectorConfig = new StreamFilterAgentConfig
                    {
                        RtspPort = lantedorServer.RtspPort
                    };

                    // The configuration has one output path, fed by a single RTSP input over TCP,
                    // on the server's own RTSP port.
                    var inputList = new StreamInputList {new StreamInput("rtsp:///BackwardCompatibilityTest", NetworkTransports.Tcp)};
                    redirectorConfig.Outputs.Add("/BackwardCompatibilityTest", inputList);

                    // The same configuration is sent twice on purpose; the logged outcome is
                    // whether the second initialization destroyed the service. Each call blocks
                    // and rethrows a failure, which lands in the catch below.
                    proxyServiceProxy.InitializeAsync(redirectorConfig).WaitOrRethrow();
                    proxyServiceProxy.InitializeAsync(redirectorConfig).WaitOrRethrow();

                    // The wait is 2000 ms; a timeout leaves the default version in place.
                    bool noTimeOut = wait.WaitOne(2000); //Original 5.0 Lantedor Servers will destroy service

                    // clean up
                    wait.Dispose();
                    serviceDomainProxy.ServiceDestroyed -= serviceDomainProxyOnServiceDestroyed;

                    Logger.TraceInformation("GetVersion() => Service was {0} destroyed when initializing service twice. Server={1}", noTimeOut ? "" : "not", lantedorServer.Id);
                }
            }
            catch(Exception e)
            {
                // The exception is logged at information level and swallowed, so the default
                // version is cached for this server.
                Logger.TraceInformation(e, "GetVersion() => Exception occured for Server '{0}'", lantedorServer.Id);
            }

            if(Logger.IsInformationEnabled)
                Logger.TraceInformation("GetVersion() => Server={0}, Version={1}", lantedorServer.Id, Enum.GetName(typeof (LantedorServerVersion), version));

            using(m_readWriteLock.WriteLock())
            {
                m_versions[lantedorServer.Id] = version;
            }
            return version;
        }
    }
}
