using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using Lantedor.Media.Gateway.Controllers.Api;
using Lantedor.Media.Gateway.Role;
using Lantedor.Serialization;
using Lantedor.Utils;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Media.Gateway.Agent
{
    using Directory = System.IO.Directory;

    /// <summary>
    /// Agent configuration. This info is the one provided to the agent at boot time. Currently this info
    /// is provided as application args. This will become static upon creation.
    /// </summary>
    [DataContract]
    [BackwardCompatibilityIgnore(true)]
    public class AgentConfiguration
    {
        /// <summary>
        /// The set of video formats supported by the gateway and the web API.
        /// </summary>
        [DataMember]
        public List<SupportedVideoFormat> SupportedVideoFormats { get; } = new List<SupportedVideoFormat>();

        #region Properties
        /// <summary>
        /// Indicates if authenticated endpoint (RoleId/Device command) served with HTTPS and RTSP over SSL(RTSP/S)
        /// </summary>
        [DataMember]
        public bool SecureServer { get; set; }

        /// <summary>
        /// Represents the allowed GUIDs to connect to the agent
        /// </summary>
        [DataMember]
        public List<Guid> AllowedUsers { get; set; }

        /// <summary>
        /// The RoleEntity.ID value of the role requesting the API and that the server should instantiate.
        /// </summary>
        [DataMember]
        public Guid RoleEntityGuid { get; set; }

        /// <summary>
        /// The full GUID from the Directory (Provide better debugging/retracing)
        /// (/entities/{000000F1-0000-11DF-A004-00155DE02521})
        /// </summary>
        [DataMember]
        public string RoleFullUri { get; set; }

        /// <summary>
        /// The full GUID from the Directory of the WebRole doing the detection
        /// (/entities/{000000F1-0000-11DF-A004-00155DE02521})
        /// </summary>
        [DataMember]
        public string WebRoleDetectorFullUri { get; set; }

        /// <summary>
        /// The TCP end point of the agent where it will serve the HTTP API.
        /// </summary>
        [DataMember]
        public AgentIpEndPoints EndPoints { get; set; }

        /// <summary>
        /// The starting multicast endpoint for <see cref="Lantedor.Media.Gateway.Streaming.MulticastStream"/>. All ports are reserved at
        /// startup from this endpoint using <see cref="AgentIpEndPoints.EndPointsCount"/> as a count.
        /// Note that an IPv6 address will be part of the executable of later version. 
        /// </summary>
        [DataMember]
        public IPEndPoint StartMulticastEndPoint { get; set; }

        /// <summary>
        /// Player cache folder
        /// </summary>
        [DataMember]
        public string PlayerCacheFolder { get; set; }

        /// <summary>
        /// The working directory for the export workflow.
        /// </summary>
        [DataMember]
        public string ExportWorkingDirectory { get; set; }

        /// <summary>
        /// Life time of export files (Where the resource in the File storage role is deleted from the File storage)
        /// </summary>
        [DataMember]
        public TimeSpan ExportFilesLifetime { get; set; }

        /// <summary>
        /// The directory containing the executable of the agent.
        /// </summary>
        [DataMember]
        public string ApplicationPath { get; set; }

        /// <summary>
        /// The maximum number of concurrent export allowed.
        /// </summary>
        [DataMember]
        public int ConcurrentExportCountLimit { get; set; }

        /// <summary>
        /// The maximum number of queued export allowed.
        /// </summary>
        [DataMember]
        public int QueuedExportCountLimit { get; set; }

        /// <summary>
        /// The timeout of a queued export while waiting for execution.
        /// </summary>
        [DataMember]
        public TimeSpan ThrottledConcurrentExportTimeout { get; set; }

        /// <summary>
        /// Gets or sets a boolean value indicating whether the Intel Media SDK should be used.
        /// </summary>
        [DataMember]
        public bool UseIntelMediaSdk { get; set; }

        /// <summary>
        /// The UDP port used to serve the requests.
        /// </summary>
        [DataMember]
        public ushort LowerUdpPortBound { get; set; }

        /// <summary>
        /// The maximum port number reserved.
        /// </summary>
        [DataMember]
        public ushort UpperUdpPortBound { get; set; }

        /// <summary>
        /// Soft limit for the number of concurrent sessions
        /// This value influences the following parameters
        /// - LiveRequestTimeout
        /// - JpegUpdateRate
        /// - TimelinePollInterval
        /// </summary>
        [DataMember]
        public int SessionCountSoftLimit { get; set; }

        /// <summary>
        /// Maximum for live request (playback requests may exceed this value).
        /// </summary>
        /// <exception cref="InvalidOperationException">if the value hasn't been initialized.</exception>
        [DataMember]
        public int LiveRequestTimeout
        {
            // Returns the stored value only after the setter has run at least once; assigning 0
            // counts as initialized, only a missing assignment throws.
            get => GetInitializedValue(m_liveRequestTimeout);
            set => m_liveRequestTimeout = value;
        }

        /// <summary>
        /// Nullable so that "never set" stays distinct from a legitimate 0; the getter relies on
        /// that difference.
        /// </summary>
        private int? m_liveRequestTimeout;

        /// <summary>
        /// Maximum for live request queue buffer.
        /// </summary>
        /// <exception cref="InvalidOperationException">if the value hasn't been initialized.</exception>
        [DataMember]
        public int MaxQueuePacketCount
        {
            get => GetInitializedValue(m_maxQueuePacketCount);
            set => m_maxQueuePacketCount = value;
        }
        private int? m_maxQueuePacketCount;

        /// <summary>
        /// Frame jump before considering the stream as TimeDiscontinuity.
        /// </summary>
        /// <exception cref="InvalidOperationException">if the value hasn't been initialized.</exception>
        [DataMember]
        public int FrameJumpThreshold
        {
            get => GetInitializedValue(m_frameJumpThreshold);
            set => m_frameJumpThreshold = value;
        }
        private int? m_frameJumpThreshold;

        /// <summary>
        /// Maximum for length of sequence when package is base of relative time stamp.
        /// </summary>
        /// <exception cref="InvalidOperationException">if the value hasn't been initialized.</exception>
        [DataMember]
        public int RelativeSequenceLength
        {
            get => GetInitializedValue(m_relativeSequenceLength);
            set => m_relativeSequenceLength = value;
        }
        private int? m_relativeSequenceLength;

        /// <summary>
        /// If timeout < TimeSpan.Max update all jpeg stream periodically ignoring packets
        /// </summary>
        /// <exception cref="InvalidOperationException">if the value hasn't been initialized.</exception>
        [DataMember]
        public TimeSpan JpegUpdateRate
        {
            // A value set to TimeSpan.Zero is considered initialized and counts as set; only a
            // missing assignment throws.
            get => GetInitializedValue(m_jpegUpdateRate);
            set => m_jpegUpdateRate = value;
        }
        private TimeSpan? m_jpegUpdateRate;

        /// <summary>
        /// Gets or sets the maximum resolution allowed for JPEG stream
        /// </summary>
        /// <exception cref="InvalidOperationException">if the value hasn't been initialized.</exception>
        [DataMember]
        public Resolution JpegMaxResolution
        {
            // Resolution is held as a nullable value so that a never-assigned resolution throws
            // instead of yielding a default-constructed one.
            get => GetInitializedValue(m_jpegMaxResolution);
            set => m_jpegMaxResolution = value;
        }
        private Resolution? m_jpegMaxResolution;

        /// <summary>
        /// Gets or sets the maximum Cache size (in Gigabytes) on disk used for Signalr files.
        /// </summary>
        [DataMember]
        public int MaximumCacheSizeInGB { get; set; }

        /// <summary>
        /// Time interval between two cache cleanup.
        /// </summary>
        [DataMember]
        public TimeSpan CacheCleanupInterval { get; set; }

        /// <summary>
        /// Time between two polling to Archive for timeline (FX2: Timeline poll interval...)
        /// </summary>
        [DataMember]
        public TimeSpan TimelinePollInterval { get; set; }

        /// <summary>
        /// Gets or sets the number of Signalr message to queue per client.
        /// </summary>
        [DataMember]
        public int SignalrMessageQueueCount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating how long PTZ commands keep moving even after having losing contact.
        /// </summary>
        [DataMember]
        public TimeSpan PtzLifetime { get; set; }

        /// <summary>
        /// Size of buffer with encoded frames
        /// </summary>
        [DataMember]
        public int EncodedFrameBufferCapacity { get; set; }
        #endregion
        #region Methods
        /// <summary>
        /// Initializes an <see cref="AgentConfiguration" />.
        /// </summary>
        /// <param name="roleEntityGuid">The GUID of the role to provide through the API.</param>
        /// <param name="endPoints">The combination of several endpoints (UDP and TCP) where the agent will serve the API or publish data.</param>
        /// <param name="applicationPath">The executable path of the agent.</param>
        /// <param name="isAuthenticationEnabled">The flag indicating if Authentication should be enabled. Parameter <paramref name="allowedUsers"/> must be empty if user authentication is disabled.</param>
        /// <param name="allowedUsers">The GUIDs of the user allowed to connect to the API. Can be empty if user authentication is disabled.</param>
        /// <param name="startMulticastEndPoint">The starting multicast endpoint for <see cref="Lantedor.Media.Gateway.Streaming.MulticastStream"/>. All ports are reserved at
        /// startup from this endpoint using <see cref="AgentIpEndPoints.EndPointsCount"/> as a count.
        /// Note that an IPv6 address will be part of the executable of later version.</param>
        public AgentConfiguration(Guid roleEntityGuid, AgentIpEndPoints endPoints, string applicationPath, bool isAuthenticationEnabled, List<Guid> allowedUsers, IPEndPoint startMulticastEndPoint)
        {
            // Only allowedUsers is checked; the constructor accepts and stores the other
            // references unchanged, including null endpoints or path.
            Guard.ArgumentNotNull(allowedUsers, nameof(allowedUsers));

            RoleEntityGuid = roleEntityGuid;
            // The authentication flag passed in also decides SecureServer, so one switch covers
            // both authentication and the secured HTTPS and RTSP/S serving.
            SecureServer = isAuthenticationEnabled;
            // Stores the caller's list instance, not a copy, so later changes to that list also
            // change the allowed users seen here.
            AllowedUsers = allowedUsers;
            StartMulticastEndPoint = startMulticastEndPoint;
            EndPoints = endPoints;
            ApplicationPath = applicationPath;
        }
        #endregion
        #region Object overriden
        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // Builds one setting per line so the summary can be written to a log in a single call.
            StringBuilder builder = new StringBuilder();

            builder.AppendLine("RoleId={0}", RoleEntityGuid);
            builder.AppendLine("ApplicationPath={0}", ApplicationPath);
            // Logged under an authentication label although the value comes from SecureServer,
            // which the constructor sets from isAuthenticationEnabled.
            builder.AppendLine("IsRtspAuthenticationEnabled={0}", SecureServer);

            builder.AppendLine("RoleFullUri={0}", RoleFullUri);
            builder.AppendLine("EndPoints={0}", EndPoints);
            builder.AppendLine("StartMulticastEndPoint={0}", StartMulticastEndPoint);
            long usedDiskSize = 0;
            {
                // Sums only the files directly in the cache root; files in subfolders are not
                // counted. Directory.GetFiles throws if the folder does not exist, so printing
                // this summary needs the cache root to be present.
                var fileNames = Directory.GetFiles(GlobalMediaConfiguration.CacheRootLocation, "*.*");
                foreach (var file in fileNames)
                {
                    // Each file length is read separately, so a file deleted between the listing
                    // and this read makes FileInfo.Length throw.
                    usedDiskSize += new FileInfo(file).Length;
                }
            }
            // The cache size is measured on GlobalMediaConfiguration.CacheRootLocation, not on
            // PlayerCacheFolder, so the two paths are printed side by side.
            builder.AppendLine("PlayerCacheFolder={0}\r\n\t{1} ({2})", PlayerCacheFolder, GlobalMediaConfiguration.CacheRootLocation, FileSize.FromBytes(usedDiskSize).ToString());

            {
                long exportUsedDiskSize = 0;
                // Same top-level-only sum as the cache above, for the export folder; a null or
                // missing ExportWorkingDirectory makes GetFiles throw and ends the whole ToString
                // call.
                var fileNames = Directory.GetFiles(ExportWorkingDirectory, "*.*");
                foreach (var file in fileNames)
                {
                    exportUsedDiskSize += new FileInfo(file).Length;
                }
                builder.AppendLine("ExportWorkingDirectory={0} ({1})", ExportWorkingDirectory, FileSize.FromBytes(exportUsedDiskSize).ToString());
            }

            builder.AppendLine("ConcurrentExportCountLimit={0}", ConcurrentExportCountLimit);
            builder.AppendLine("QueuedExportCountLimit={0}", QueuedExportCountLimit);
            builder.AppendLine("ThrottledConcurrentExportTimeout={0}", ThrottledConcurrentExportTimeout);
            builder.AppendLine("ExportFilesLifetime={0}", ExportFilesLifetime);
            builder.AppendLine("UseIntelMediaSdk={0}", UseIntelMediaSdk);
            // These four getters throw when their value was never set, so the summary can only be
            // produced once all streaming tuning values have been assigned.
            builder.AppendLine("LiveRequestTimeout={0} seconds", LiveRequestTimeout);
            builder.AppendLine("MaxQueuePacketCount={0}", MaxQueuePacketCount);
            builder.AppendLine("FrameJumpThreshold={0} seconds", FrameJumpThreshold);
            builder.AppendLine("RelativeSequenceLength={0} seconds", RelativeSequenceLength);
            // Guards the division: a zero interval would give 1 / 0 = infinity, so the rate is
            // shown as 0 instead. A 200 ms interval gives 1 / 0.2 = 5 fps; a 2 second interval
            // gives 0.5 fps.
            builder.AppendLine("JpegUpdateRate={0} ({1} fps)", JpegUpdateRate, JpegUpdateRate.TotalMilliseconds != 0 ? 1 / JpegUpdateRate.TotalSeconds : 0);
            builder.AppendLine("JpegMaxResolution={0}", JpegMaxResolution);
            builder.AppendLine("MaximumCacheSize={0}GB", MaximumCacheSizeInGB);
            builder.AppendLine("CacheCleanupInterval={0}", CacheCleanupInterval.ToLogSpan());
            builder.AppendLine("TimelinePollInterval={0}", TimelinePollInterval.ToLogSpan());
            builder.AppendLine("SignalrMessageQueueCount={0}", SignalrMessageQueueCount);
            // The "c" format gives the invariant constant form such as 00:00:05, independent of
            // the current culture.
            builder.AppendLine("PtzLifetime={0}", PtzLifetime.ToString("c"));
            builder.AppendLine("EncodedFrameBufferCapacity={0}", EncodedFrameBufferCapacity);
            builder.AppendLine("SessionCountSoftLimit={0}", SessionCountSoftLimit);

            return builder.ToString();
        }
        /// <summary>
        /// Backs every nullable tuning property: a value never assigned reads as null here and
        /// makes the getter throw instead of returning 0 or TimeSpan.Zero, so a configuration path
        /// that forgets a setting fails on first read rather than running with a silent default.
        /// </summary>
        private static T GetInitializedValue<T>(T? nullable) where T : struct
        {
            // The only branch that returns; HasValue is true as soon as the matching setter has
            // run once.
            if (nullable.HasValue)
            {
                return nullable.Value;
            }

            // Throws even if the setting was only read for logging, so ToString also fails while
            // any of these values is unset.
            throw new InvalidOperationException("Agent config not initialized. Wrong usage of configuration found.");
        }
        #endregion
    }
}
