using Lantedor.Configuration;
using Lantedor.Configuration.Core;
using System;
using Common = Lantedor.StreamManagement.Common;


namespace Lantedor.StreamManagement.Configuration
{
    /// <summary>
    /// Class allowing to access application configuration file property values in a type safe way.
    /// </summary>
    [ConfigurationClass]
    internal class ApplicationConfiguration
    {
        #region Enumerations

        /// <summary>
        /// Enumeration of available load balancing algorithms.
        /// </summary>
        public enum LoadBalancingAlgorithm
        {
            /// <summary>
            /// No load balancing.
            /// </summary>
            None,

            /// <summary>
            /// No load balancing (the name the configuration change handler uses).
            /// </summary>
            NoLoadBalancing = None,

            /// <summary>
            /// Round-robin load balancing.
            /// </summary>
            RoundRobin
        }

        #endregion

        #region Properties

        /// <summary>
        /// Database name to use. Default is StreamLocatorSQL.
        /// </summary>
        [ConfigurationProperty(Name = @"Databasename", DefaultValue = @"StreamLocatorSQL", IsRequired = false)]
        public string DatabaseName { get; set; }

        /// <summary>
        /// Server name to use. Default is (local)\SQLExpress.
        /// </summary>
        [ConfigurationProperty(Name = @"DatabaseServer", DefaultValue = @"(local)\SQLExpress", IsRequired = false)]
        public string DatabaseServer { get; set; }

        /// <summary>
        /// Database user to use.
        /// </summary>
        [ConfigurationProperty(Name = @"DatabaseUser", IsRequired = false)]
        public string DatabaseUser { get; set; }
        
        /// <summary>
        /// Database user's password to use.
        /// </summary>
        [ConfigurationProperty(Name = @"DatabasePassword", IsRequired = false)]
        public EncryptedPassword DatabasePassword { get; set; }

        /// <summary>
        /// Lantedor server load balancing algorithm. Default is RoundRobin.
        /// </summary>
        [ConfigurationProperty(Name = @"LantedorServerLoadBalancingAlgorithm", DefaultValue = @"RoundRobin", IsRequired = false)]
        public string LantedorServerLoadBalancingAlgorithm { get; set; }

        /// <summary>
        /// Enables or not the Lantedor server cache. Default is True.
        /// </summary>
        [ConfigurationProperty(Name = @"IsLantedorServerCacheEnabled", DefaultValue = true, IsRequired = false)]
        public bool IsLantedorServerCacheEnabled { get; set; }

        /// <summary>
        /// Enables or not the route graph cache. Default is True.
        /// </summary>
        [ConfigurationProperty(Name = @"IsRouteGraphCacheEnabled", DefaultValue = true, IsRequired = false)]
        public bool IsRouteGraphCacheEnabled { get; set; }

        /// <summary>
        /// Enables or not the route resolving cache. Default is True.
        /// </summary>
        [ConfigurationProperty(Name = @"IsRouteResolvingCacheEnabled", DefaultValue = true, IsRequired = false)]
        public bool IsRouteResolvingCacheEnabled { get; set; }

        /// <summary>
        /// When set to False, the route resolver per default reports that routes are not available when receiving a RouteRequest.
        /// This can be overriden by the optional routes configured in the server admin such as static route to cisco ip camera
        /// or vms.adapters
        /// </summary>
        [ConfigurationProperty(Name = @"ServiceAvailable", DefaultValue = true, IsRequired = false)]
        public bool ServiceAvailable { get; set; }

        /// <summary>
        /// Enables or not the entity synchronization. Default is True.
        /// </summary>
        [ConfigurationProperty(Name = @"IsEntitySynchronizationEnabled", DefaultValue = true, IsRequired = false)]
        public bool IsEntitySynchronizationEnabled { get; set; }

        /// <summary>
        /// Enables or not the Rtsp Announce. Default is True
        /// </summary>
        [ConfigurationProperty(Name = @"IsStreamAnnounceEnabled", DefaultValue = true, IsRequired = false)]
        public bool IsStreamAnnounceEnabled { get; set; }

        /// <summary>
        /// Enables or not the network detail detection. Default is False.
        /// </summary>
        [ConfigurationProperty(Name = @"IsNetworkDetectionEnabled", DefaultValue = false, IsRequired = false)]
        public bool IsNetworkDetectionEnabled { get; set; }

        /// <summary>
        /// Whether to periodically update the lantedor server availability. Default is True.
        /// </summary>
        [ConfigurationProperty(Name = @"IsLantedorServerAvailabilityUpdateEnabled",
            DefaultValue = true, IsRequired = false)]
        public bool IsLantedorServerAvailabilityUpdateEnabled { get; set; }

        /// <summary>
        /// Delay (in seconds) allowed for the routes synchronization when the media router starts. Default is 15 seconds.
        /// </summary>
        [ConfigurationProperty(Name = @"NetworkDetectionTimeout", DefaultValue = 15, IsRequired = false)]
        public int NetworkDetectionTimeout { get; set; }

        /// <summary>
        /// Time allotted to detect physical network link in seconds. Default is 8 seconds.
        /// </summary>
        [ConfigurationProperty(Name = @"NetworkLinkDetectionTimeout", DefaultValue = 8, IsRequired = false)]
        public int NetworkLinkDetectionTimeout { get; set; }

        /// <summary>
        /// Interval used for physical network link detection in miliseconds. Default is 1 second ("1000") miliseconds.
        /// </summary>
        [ConfigurationProperty(Name = @"NetworkLinkDetectionInterval", DefaultValue = 1000, IsRequired = false)]
        public int NetworkLinkDetectionInterval { get; set; }

        /// <summary>
        /// Represents the singleton instance used to access configuration data.
        /// </summary>
        public static ApplicationConfiguration Instance
        {
            // Every caller shares the same section object, loaded from the MediaRouter
            // configuration section.
            get { return m_mrConfig.Section; }
        }

        /// <summary>
        /// Whether to enable redirection. Default is True.
        /// </summary>
        [ConfigurationProperty(Name = @"IsRedirectionEnabled", DefaultValue = true, IsRequired = false)]
        public bool IsRedirectionEnabled { get; set; }

        /// <summary>
        /// Max number of pending RouteRequests (waiting to be routed) before rejecting new requests. Default is 50.
        /// </summary>
        [ConfigurationProperty(Name = @"MaxPendingStreamRequestCount", DefaultValue = 50, IsRequired = false)]
        public int MaxPendingStreamRequestCount { get; set; }

        /// <summary>
        /// Amount of time allotted to route a local RouteRequest in milliseconds. Default is 5 seconds (5000).
        /// </summary>
        [ConfigurationProperty(Name = @"LocalStreamRequestTimeout", DefaultValue = 5000, IsRequired = false)]
        public int LocalStreamRequestTimeout { get; set; }

        /// <summary>
        /// Max number of local RouteRequest processed concurrently. Default is 50.
        /// </summary>
        [ConfigurationProperty(Name = @"MaxLocalStreamRequestConcurrency", DefaultValue = 50, IsRequired = false)]
        public int MaxLocalStreamRequestConcurrency { get; set; }

        /// <summary>
        /// Amount of time allotted to route a federated RouteRequest. Default is 15 seconds (15000).
        /// </summary>
        [ConfigurationProperty(Name = @"FederatedStreamRequestTimeout", DefaultValue = 15000, IsRequired = false)]
        public int FederatedStreamRequestTimeout { get; set; }

        /// <summary>
        /// Amount of time allotted between Fedrated Locator Availability checks. Default is 10 seconds (10000)
        /// </summary>
        [ConfigurationProperty(Name = @"FederatedLocatorAvailabilityCheckPeriod", DefaultValue = 10000, IsRequired = false)]
        public int FederatedLocatorAvailabilityCheckPeriod { get; set; }

        /// <summary>
        /// The amount of times a request has been sent to a locator without a response
        /// </summary>
        [ConfigurationProperty(Name = @"FederatedLocatorRetryBeforeBlacklist", DefaultValue = 0, IsRequired = false)]
        public int FederatedLocatorRetryBeforeBlacklist { get; set; }

        /// <summary>
        /// Max number of federated RouteRequest processed concurrently. Default is 50.
        /// </summary>
        [ConfigurationProperty(Name = @"MaxFederatedStreamRequestConcurrency", DefaultValue = 50, IsRequired = false)]
        public int MaxFederatedStreamRequestConcurrency { get; set; }

        /// <summary>
        /// Max number of concurrent requests for an RTSP Announce. An RTSP Announce request is created
        /// for each source with an archiver.  The number of source with archiver can become large
        /// and the RTSP Announce can take a while.  Default is 1.
        /// </summary>
        [ConfigurationProperty(Name = @"MaxRtspAnnounceConcurrency", DefaultValue = 1, IsRequired = false)]
        public int MaxRtspAnnounceConcurrency { get; set; }

        /// <summary>
        /// The minimum duration a stream must be displayed before it is removed from the archiver site.
        /// If, at the end of the request, the duration of the request is less than the minimum request duration,
        /// the request is not terminated but kept alive until the minimum display duration is reach.  The default is
        /// 0 (disabled).
        /// Note: Setting it to 0 disable the feature.  
        /// </summary>
        [ConfigurationProperty(Name = @"MinimumRequestDuration", DefaultValue = 0, IsRequired = false)]
        public int MinimumRequestDuration { get; set; }

        /// <summary>
        /// The maximum number of consecutive disconnection detected before removing a source.
        /// The default value is two (2).  Increasing this value will cause the applications
        /// connected to recover more faster, but the source availability might not be accurate
        ///  when set to a value biggest than 1.
        /// </summary>
        [ConfigurationProperty(Name = @"MaxDisconnectionCount", DefaultValue = 2, IsRequired = false)]
        public int MaxDisconnectionCount { get; set; }

        /// <summary>
        /// Maximum time to spend to process a stream owner announce request. Default is 45 seconds.
        /// </summary>
        [ConfigurationProperty(Name = @"AnnounceProcessingTimeout", DefaultValue = 45, IsRequired = false)]
        private int AnnounceProcessingTimeoutValue { get; set; }
        /// <summary>
        /// The configured value is in seconds; 45 gives a 45-second TimeSpan.
        /// </summary>
        public TimeSpan AnnounceProcessingTimeout { get { return TimeSpan.FromSeconds(AnnounceProcessingTimeoutValue); } }

        /// <summary>
        /// The time to keep unassociated sources before removing them from the database.  Default is 48 hours.
        /// </summary>
        [ConfigurationProperty(Name = @"DeleteUnusedSourceTimeout", DefaultValue = 48, IsRequired = false)]
        private int DeleteUnusedSourceTimeoutValue { get; set; }
        /// <summary>
        /// The configured value is in hours; 48 gives two days.
        /// </summary>
        public TimeSpan DeleteUnusedSourceTimeout { get { return TimeSpan.FromHours(DeleteUnusedSourceTimeoutValue); } }

        /// <summary>
        /// Whether to assign a unique multicast address per source.  If set to false, the Media Router will 
        /// uses the MulticastIpAddress specified for each sources.  Default is false.
        /// </summary>
        [ConfigurationProperty(Name = @"AssignUniqueMulticastIPAddress", DefaultValue = false, IsRequired = false)]
        public bool AssignUniqueMulticastIPAddress { get; set; }

        [ConfigurationProperty(Name = @"IsRouteGraphOptimizationEnabled", DefaultValue = false, IsRequired = false)]
        public bool IsRouteGraphOptimizationEnabled { get; set; }

        [ConfigurationProperty(Name = @"OptimizeCacheUsage", DefaultValue = false, IsRequired = false)]
        public bool OptimizeCacheUsage { get; set; }

        /// <summary>
        /// By default, routes are resolved through the route graph.
        /// </summary>
        [ConfigurationProperty(Name=@"RouteResolvingStrategy", DefaultValue=Common.RouteResolvingStrategyMode.Graph, IsRequired=false)]
        public Common.RouteResolvingStrategyMode RouteResolvingStrategy { get; set; }

        [ConfigurationProperty(Name = @"DeferSqlUpdates", DefaultValue = false, IsRequired = false)]
        public bool DeferSqlUpdates { get; set; }

        [ConfigurationProperty(Name = @"DeleteAllStreamOwnerAtStartUp", DefaultValue = true, IsRequired = false)]
        public bool DeleteAllStreamOwnerAtStartUp { get; set; }

        [ConfigurationProperty(Name = @"RemoveStreamOwnerAtDisconnection", DefaultValue = true, IsRequired = false)]
        public bool RemoveStreamOwnerAtDisconnection { get; set; }

        [ConfigurationProperty(Name = @"PreventFederatedPlayback", DefaultValue = false, IsRequired = false)]
        public bool PreventFederatedPlayback { get; set; }

        /// <summary>
        /// If set to true, private address will be used to identify subnet when resolving route.
        /// By default, it uses the public address.
        /// </summary>
        [ConfigurationProperty(Name = @"UsePrivateAddressForSubnet", DefaultValue = false, IsRequired = false)]
        public bool UsePrivateAddressForSubnet { get; set; }


        #endregion

        #region Configuration Management

        /// <summary>
        /// Gets the LantedorServerLoadBalancingAlgorithm property enum value.
        /// </summary>
        /// <returns>The enum equivalent of LoadBalancingAlgorithm.</returns>
        public LoadBalancingAlgorithm GetLantedorServerLoadBalancingAlgorithm()
        {
            // Any value that does not match RoundRobin, ignoring case, including null, empty or
            // misspelled values, falls back to no load balancing.
            LoadBalancingAlgorithm algorithm = LoadBalancingAlgorithm.None;

            // The comparison ignores case, so "roundrobin" also selects round-robin.
            if (String.Compare(LantedorServerLoadBalancingAlgorithm, Enum.GetName(typeof(LoadBalancingAlgorithm), LoadBalancingAlgorithm.RoundRobin), true) == 0)
            {
                algorithm = LoadBalancingAlgorithm.RoundRobin;
            }

            return algorithm;

        }
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public ApplicationConfiguration()
        {
            DatabaseServer = @"(local)\SQLExpress";
            DatabaseName = @"StreamLocatorSQL";

            IsRouteResolvingCacheEnabled = true;
            IsLantedorServerCacheEnabled = true;
            IsRouteGraphCacheEnabled = true;

            // The constructor sets 30 seconds, while the attribute default is 15; which one
            // applies depends on how the configuration loader fills the section.
            NetworkDetectionTimeout = 30;

            LantedorServerLoadBalancingAlgorithm = Enum.GetName(typeof(LoadBalancingAlgorithm), LoadBalancingAlgorithm.RoundRobin);

            // Never left null, so the password can be read even when it is not configured.
            DatabasePassword = new EncryptedPassword();
        }

        /// <summary>
        /// Singleton section container initialization.
        /// </summary>
        static ApplicationConfiguration()
        {
            // Loaded once per process in the static constructor; a failure here makes the type
            // unusable for the rest of the process.
            m_mrConfig = GlobalConfigurationManager.Instance.GetSectionContainer<ApplicationConfiguration>(@"MediaRouter");
        }

        private static readonly SectionContainer<ApplicationConfiguration> m_mrConfig;
        
    }
}
