using Lantedor.Configuration;
using Lantedor.Configuration.Core;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Gateway.Agent;
using Lantedor.Media.Gateway.Controllers.Api;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.VideoSurveillance.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Lantedor.Media.Gateway.Role
{
    /// <summary>
    /// Static configuration class for the Media Gateway role
    /// <para/>Ranges are used for simplified the deserialization process
    /// </summary>
    [ConfigurationClass(DefaultName = s_gconfigFileName)]
    internal class RoleStaticConfiguration
    {
        /// <summary>
        /// Fallback pair used when the configured lower port bound exceeds the upper one; both must
        /// stay in ushort range because the attributes cast them.
        /// </summary>
        private const int DefaultLowerUdpPortBound = 6000;
        private const int DefaultUpperUdpPortBound = 6500;

        /// <summary>
        /// Instance of the configuration
        /// </summary>
        public static RoleStaticConfiguration Instance
        {
            get
            {
                return s_section.Section;
            }
        }

        /// <summary>
        /// Gets or sets the player cache folder.
        /// </summary>
        [ConfigurationProperty(DefaultValue = "MediaGatewayCache")]
        public string PlayerCacheFolder
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the export directory where sessions request to export gets their result files in.
        /// </summary>
        [ConfigurationProperty(DefaultValue = "MediaGatewayExport")]
        public string ExportWorkingDirectory
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the amount of time a export file is kept on disk before being deleted after a service session has been released or media player and/or session closed.
        /// </summary>
        [ConfigurationProperty(DefaultValue = "00:15:00")]
        public TimeSpan ExportFilesLifetime
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the max. number of active export
        /// </summary>
        [ConfigurationProperty(DefaultValue = "4")]
        public int ConcurrentExportCountLimit
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the max. export queue length
        /// </summary>
        [ConfigurationProperty(DefaultValue = "20")]
        public int QueuedExportCountLimit
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the time a export will wait in queue before a timeout is raised.
        /// </summary>
        [ConfigurationProperty(DefaultValue = "01:00:00")]
        public TimeSpan ThrottledConcurrentExportTimeout
        {
            get;
            set;
        }

        /// <summary>
        /// If Intel SDK should be used to downscale the frame
        /// </summary>
        [ConfigurationProperty(DefaultValue = true)]
        public bool UseIntelMediaSdk
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the supported video formats.
        /// </summary>
        [ConfigurationCollection]
        [ConfigurationCollectionItem(Name = "SupportedFormat")]
        public List<SupportedVideoFormatConfiguration> PreferredVideoFormats { get; set; } = new List<SupportedVideoFormatConfiguration>();

        /// <summary>
        /// Max. live request timeout in second
        /// </summary>
        [ConfigurationProperty(DefaultValue = 30)]
        public int LiveRequestTimeout
        {
            get;
            set;
        }

        /// <summary>
        /// Maximum number of queued media packets before we forcefully cleanup output queue when not consumed
        /// </summary>
        [ConfigurationProperty(DefaultValue = 3000)]
        public int MaxQueuePacketCount
        {
            get;
            set;
        }

        /// <summary>
        /// Number of frame needs to be jumped over before we start summarizing the freezing feedback received back to LantedorVision toward the camera (1 X-Summary over Y frames).
        /// </summary>
        [ConfigurationProperty(DefaultValue = 5)]
        public int FrameJumpThreshold
        {
            get;
            set;
        }

        /// <summary>
        /// Number of frame between Start and End Of Burning frame for the camera.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 300)]
        public int RelativeSequenceLength
        {
            get;
            set;
        }

        /// <summary>
        ///  Number of second for the next retry wait
        /// </summary>
        [ConfigurationProperty(DefaultValue = 30)]
        public int ServerInitializeRetryPeriod
        {
            get;
            set;
        }

        /// <summary>
        /// Number of message that the Message Queue will contain. We flush messages if we have reached this maximum number of messages in queue.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 200)]
        public int SignalrMessageQueueCount
        {
            get;
            set;
        }

        /// <summary>
        /// Forcing the content of the routing header to possess the preknown public address when it is empty
        /// </summary>
        [ConfigurationProperty(DefaultValue = false)]
        public bool ForceRoutingPublicAddress
        {
            get;
            set;
        }

        /// <summary>
        /// Disable the load balancing
        /// </summary>
        [ConfigurationProperty(DefaultValue = false)]
        public bool DisableLoadBalancing
        {
            get;
            set;
        }

        /// <summary>
        /// Maximum duration a service session is kept alive after the media player or client has been disconnected.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 30)]
        public int InternalSessionTimeout
        {
            get;
            set;
        }

        /// <summary>
        /// Enable the possibility to do a basic deinterlacing
        /// </summary>
        [ConfigurationProperty(DefaultValue = false)]
        public bool EnableDeinterlacing
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the maximum disk space used by the MediaGateway client cache (in GB).
        /// </summary>
        [ConfigurationProperty(DefaultValue = 16)]
        public int MaximumCacheSizeInGB
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the time interval between each cleanup of the MediaGateway client cache.
        /// </summary>
        [ConfigurationProperty(Name = "CacheCleanupIntervalInSeconds", DefaultValue = "30")]
        public int CacheCleanupIntervalInSeconds
        {
            get;
            set;
        }

        /// <summary>
        ///   Gets the interval to restart asking for JPEGs for a requested Playback or File Usage.
        /// </summary>
        /// <value>Returned values are clamped so that regardless of configuration, the result is in [1, +inf[ range.</value>
        public TimeSpan JpegUpdateRate
        {
            // Clamped to at least 1 ms, so a configured 0 or negative value gives a 1 ms interval
            // rather than a zero or negative TimeSpan.
            get { return TimeSpan.FromMilliseconds(Math.Max(JpegUpdateRateInMs, 1)); }
        }

        /// <summary>
        /// Private, so it is read only through JpegUpdateRate; GetNonDefaultValue cannot reach it
        /// because it looks up public properties only.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 125)]
        private int JpegUpdateRateInMs { get; set; }

        private int m_jpegWidth;
        /// <summary>
        /// Gets or sets the maximum width, of a jpeg captured from a live camera encoded video
        /// </summary>
        [ConfigurationProperty(DefaultValue = 320)]
        public int JpegWidth
        {
            get
            {
                return m_jpegWidth;
            }
            set
            {
                // Values below 80 are raised to 80; with the default of 320 the stored width is
                // 320, and a configured 50 becomes 80.
                m_jpegWidth = value < 80 ? 80 : value; //don't want this to go less than 80 px
            }
        }

        private int m_jpegHeight;
        /// <summary>
        /// Gets or sets the maximum height of a jpeg captured from a live camera encoded video
        /// </summary>
        [ConfigurationProperty(DefaultValue = 240)]
        public int JpegHeight
        {
            get
            {
                return m_jpegHeight;
            }
            set
            {
                // Values below 60 are raised to 60, keeping the default 320x240 shape and a
                // minimum of 80x60.
                m_jpegHeight = value < 60 ? 60 : value; //don't want this to go less than 60 px
            }
        }

        /// <summary>
        /// Gets the maximum resolution allow to resize jpegs captured from a live camera encoded video
        /// </summary>
        public Resolution JpegMaxResolution
        {
            get
            {
                // A new Resolution is built on every read from the already clamped width and
                // height.
                return new Resolution(JpegWidth, JpegHeight);
            }
        }

        /// <summary>
        /// Gets or sets the timeline poll interval.
        /// </summary>
        /// <value>The timeline poll interval.</value>
        [ConfigurationProperty(DefaultValue = "00:00:05")]
        public TimeSpan TimelinePollInterval
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the PTZ lifetime.
        /// </summary>
        /// <value>The PTZ lifetime.</value>
        [ConfigurationProperty(DefaultValue = "00:02:00")]
        public TimeSpan PtzLifetime
        {
            get;
            set;
        }

        /// <summary>
        /// Disable authentication
        /// </summary>
        [ConfigurationProperty(DefaultValue = false)]
        public bool DisableAuthentication
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the encoded frame buffer capacity.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 6)]
        public int EncodedFrameBufferCapacity { get; set; }

        /// <summary>
        /// Gets or sets the lower udp port bound.
        /// </summary>
        [ConfigurationProperty(DefaultValue = (ushort)DefaultLowerUdpPortBound)]
        public ushort LowerUdpPortBound { get; set; }

        /// <summary>
        /// Gets or sets the upper udp port bound.
        /// </summary>
        [ConfigurationProperty(DefaultValue = (ushort)DefaultUpperUdpPortBound)]
        public ushort UpperUdpPortBound { get; set; }

        /// <summary>
        /// Gets the inner construct configuration file name
        /// </summary>
        private const string s_gconfigFileName = "MediaGateway";
        private static readonly SectionContainer<RoleStaticConfiguration> s_section;
        /// <summary>
        /// Runs once, on first use of Instance or any static member, so a duplicate format error
        /// surfaces there and stops the type from initializing.
        /// </summary>
        static RoleStaticConfiguration()
        {
            // The section is loaded from the configuration file named by s_gconfigFileName;
            // Instance always returns this same section.
            s_section = GlobalConfigurationManager.Instance.GetSectionContainer<RoleStaticConfiguration>(s_gconfigFileName);

            // Do some static configuration processing here
            if (s_section.Section.PreferredVideoFormats.Count == 0)
            {
                // An empty format list means H264 is preferred, then Mjpeg; the order matters
                // because it is copied as is into the agent configuration.
                s_section.Section.PreferredVideoFormats.AddRange(new[]
                                                                 {
                                                                     new SupportedVideoFormatConfiguration { Format = SupportedVideoFormat.H264 },
                                                                     new SupportedVideoFormatConfiguration { Format = SupportedVideoFormat.Mjpeg }
                                                                 });
            }
            else if (s_section.Section.PreferredVideoFormats.Select(cfg => cfg.Format).Distinct().Count() != s_section.Section.PreferredVideoFormats.Count)
            {
                // Two entries with the same format, for example H264 listed twice, make Distinct
                // shorten the count and abort startup here.
                throw new ApplicationSettingsException("Duplicate were found in supported video formats gconfig configuration. Fix them to start the media gateway");
            }
        }

        /// <summary>
        /// Number of connections allowed per server. 0 for no limit.
        /// </summary>
        /// <value>The allowed connections.</value>
        [ConfigurationProperty(DefaultValue = 0)]
        public int SessionCountSoftLimit { get; set; }

        /// <summary>
        /// Initializes config with default/role configuration files.
        /// </summary>
        /// <param name="config">The configuration object to initialize with configuration file settings.</param>
        public void InitializeAgentConfig(AgentConfiguration config)
        {
            // Copies every setting into the agent configuration; OverwriteWithAgentSpecificConfig
            // is meant to run after this, so its values win.
            config.LiveRequestTimeout = LiveRequestTimeout;
            config.MaxQueuePacketCount = MaxQueuePacketCount;
            config.FrameJumpThreshold = FrameJumpThreshold;
            config.RelativeSequenceLength = RelativeSequenceLength;
            config.JpegUpdateRate = JpegUpdateRate;
            config.JpegMaxResolution = JpegMaxResolution;

            //Max size of the cache in GB
            config.MaximumCacheSizeInGB = MaximumCacheSizeInGB;
            //Time between each cleanup of MediaGateway cache.
            config.CacheCleanupInterval = TimeSpan.FromSeconds(CacheCleanupIntervalInSeconds);

            config.PlayerCacheFolder = PlayerCacheFolder;
            config.ExportFilesLifetime = ExportFilesLifetime;

            config.ConcurrentExportCountLimit = ConcurrentExportCountLimit;
            config.QueuedExportCountLimit = QueuedExportCountLimit;
            config.ThrottledConcurrentExportTimeout = ThrottledConcurrentExportTimeout;

            config.UseIntelMediaSdk = UseIntelMediaSdk;

            config.ExportWorkingDirectory = ExportWorkingDirectory;

            config.TimelinePollInterval = TimelinePollInterval;
            config.SignalrMessageQueueCount = SignalrMessageQueueCount;

            config.PtzLifetime = PtzLifetime;

            // AddRange appends, so calling this twice on the same config duplicates the formats.
            config.SupportedVideoFormats.AddRange(PreferredVideoFormats.Select(cfg => cfg.Format));

            config.EncodedFrameBufferCapacity = EncodedFrameBufferCapacity;

            // When udp port bounds are not in valid range we use default values
            if (LowerUdpPortBound > UpperUdpPortBound)
            {
                GlobalLogManager.GetClassLogger(typeof(RoleStaticConfiguration)).TraceError($"MediaGateway.gconfig port bound are invalid: [{LowerUdpPortBound} - {UpperUdpPortBound}]. Fallbacking to default values: [{DefaultLowerUdpPortBound} - {DefaultUpperUdpPortBound}].");
                config.LowerUdpPortBound = DefaultLowerUdpPortBound;
                config.UpperUdpPortBound = DefaultUpperUdpPortBound;
            }
            else
            {
                config.LowerUdpPortBound = LowerUdpPortBound;
                config.UpperUdpPortBound = UpperUdpPortBound;
            }

            config.SessionCountSoftLimit = SessionCountSoftLimit;
        }


        /// <summary>
        /// Replace specific configuration values with role/agent specific gconfig values if it's specified. Otherwise, keep generic value
        /// Role/Agent specific configuration are based on the fact that the role/agent specific gconfig mirrors the template and have same property name
        /// </summary>
        /// <param name="config">The configuration object to initialize with configuration file settings.</param>
        public void OverwriteWithAgentSpecificConfig(AgentConfiguration config)
        {
            // The type is passed so GetNonDefaultValue can read the attribute defaults by
            // reflection on this class.
            var roleSpecificConfig = GetType();

            // Only a value that differs from its attribute default counts as an override; a value
            // set equal to the default leaves the earlier value in place.
            var maximumCacheSizeInGB = GetNonDefaultValue<int?>(roleSpecificConfig, nameof(MaximumCacheSizeInGB));
            if (maximumCacheSizeInGB.HasValue)
            {
                config.MaximumCacheSizeInGB = maximumCacheSizeInGB.Value;
            }

            var playerCacheFolder = GetNonDefaultValue<string>(roleSpecificConfig, nameof(PlayerCacheFolder));
            // An empty string, and the default folder name itself, both leave the earlier folder
            // unchanged.
            if (!string.IsNullOrEmpty(playerCacheFolder))
            {
                // Relative folders are resolved against the current directory at the time of this
                // call, not the executable folder.
                config.PlayerCacheFolder = System.IO.Path.IsPathRooted(playerCacheFolder)
                    ? playerCacheFolder
                    : System.IO.Path.Combine(Environment.CurrentDirectory, playerCacheFolder);
            }

            var useIntelMediaSdk = GetNonDefaultValue<bool?>(roleSpecificConfig, nameof(UseIntelMediaSdk));
            if (useIntelMediaSdk.HasValue)
            {
                config.UseIntelMediaSdk = useIntelMediaSdk.Value;
            }

            var lowerPortBound = GetNonDefaultValue<ushort?>(roleSpecificConfig, nameof(LowerUdpPortBound));
            var upperPortBound = GetNonDefaultValue<ushort?>(roleSpecificConfig, nameof(UpperUdpPortBound));
            // Ports are taken only as a pair; if either bound still equals its default, neither is
            // applied, and no order check is done here.
            if (lowerPortBound.HasValue && upperPortBound.HasValue)
            {
                config.LowerUdpPortBound = lowerPortBound.Value;
                config.UpperUdpPortBound = upperPortBound.Value;
            }

            var softLimit = GetNonDefaultValue<int?>(roleSpecificConfig, nameof(SessionCountSoftLimit));
            if (softLimit.HasValue)
            {
                config.SessionCountSoftLimit = softLimit.Value;
            }
        }

        /// <summary>
        /// Get the non default value of the specific property.
        /// </summary>
        /// <typeparam name="T">The type of the expected value</typeparam>
        /// <param name="currentType">The current assembly</param>
        /// <param name="propertyName">The property name</param>
        /// <returns>The stored value if different than the default one</returns>
        /// <exception cref="ArgumentException">Throws when the propertyName is not a property of the current type or doesn't have a ConfigurationProperty attribute</exception>
        private static T GetNonDefaultValue<T>(Type currentType, string propertyName)
        {
            // Only public instance properties are found, so a private configured property throws
            // here.
            var propertyInfo = currentType.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (propertyInfo == null)
            {
                throw new ArgumentException($"{propertyName} is not a property of {currentType.Name}");
            }

            var configurationProperty = propertyInfo.GetCustomAttribute<ConfigurationPropertyAttribute>();
            if (configurationProperty == null)
            {
                throw new ArgumentException($"{propertyName} does not have attribute {nameof(ConfigurationPropertyAttribute)}");
            }

            var configurationValue = propertyInfo.GetValue(Instance);
            // Compared with object.Equals on boxed values, so the default must have the same
            // runtime type as the property; "30" as a string never equals an int 30 and is always
            // treated as changed.
            if (!Equals(configurationValue, configurationProperty.DefaultValue))
            {
                // The cast needs T to match the property type, for example int? for an int
                // property; a mismatched T throws InvalidCastException.
                return (T)configurationValue;
            }

            // For nullable or reference T this is null, meaning no override.
            return default(T);
        }
    }
}
