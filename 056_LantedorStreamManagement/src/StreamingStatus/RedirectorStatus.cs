namespace Lantedor.StreamManagement.StreamingStatus
{
    using System.Runtime.Serialization;
    using Lantedor.Serialization;

    /// <summary>
    /// Information about Redirector internal workings
    /// </summary>
    [DataContract]
    [BackwardCompatibilityIgnore(true)] // Include new properties into remote controller.
    public class RedirectorStatus
    {
        /// <summary>
        /// Gets or sets LantedorServerStatus
        /// </summary>
        [DataMember]
        public LantedorServerStatus LantedorServerStatus { get; set; }

        /// <summary>
        /// Gets or sets LantedorServiceId
        /// </summary>
        [DataMember]
        public string LantedorServiceId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Debugger status
        /// </summary>
        [DataMember]
        public bool IsDebuggerAttached
        {
            get;
            set;
        }

        /// <summary>
        /// Whether the responsiveness watcher is checking that we are up (should be true)
        /// </summary>
        [DataMember]
        public bool IsRegisteredToResponsivenessWatcher
        {
            get;
            set;
        }

        /// <summary>
        /// Time of last received ping (as string)
        /// </summary>
        [DataMember]
        public string LastPing
        {
            get;
            set;
        }

        /// <summary>
        /// Time it took to answer last ping (duration that last ping was blocked) in milliseconds
        /// </summary>
        [DataMember]
        public int PingDuration
        {
            get;
            set;
        }

        /// <summary>
        /// Listening RTSP port
        /// </summary>
        [DataMember]
        public int RtspPort
        {
            get;
            set;
        }

        /// <summary>
        /// Listening RTP port
        /// </summary>
        [DataMember]
        public int RtpPort
        {
            get;
            set;
        }

        /// <summary>
        /// Time before we are pinged (in milliseconds).
        /// </summary>
        [DataMember]
        public int ResponsivenessWatcherPingTimeout
        {
            get;
            set;
        }

        /// <summary>
        /// Time before successive pings are not received, and we are killed.
        /// </summary>
        [DataMember]
        public int ResponsivenessWatcherTimeout
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets StreamInputStatus
        /// </summary>
        [DataMember]
        public StreamInputStatus StreamInputStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets StreamOutputStatus
        /// </summary>
        [DataMember]
        public StreamOutputStatus StreamOutputStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the thread status.
        /// </summary>
        [DataMember]
        public string ThreadStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the machine name of the redirector.
        /// </summary>
        [DataMember]
        public string MachineName
        {
            get;
            set;
        }

        /// <summary>
        /// True if both Playback and LIVE streams count towards the same bandwidth limit.
        /// </summary>
        [DataMember]
        public bool IsCommonBandwidthLimit
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the soft limit of live streams across all redirectors.
        /// </summary>
        [DataMember]
        public decimal LiveBandwidthSoftLimit
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the forced limit of live streams across all redirectors.
        /// </summary>
        [DataMember]
        public decimal LiveBandwidthHardLimit
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the soft limit of playback streams across all redirectors.
        /// </summary>
        [DataMember]
        public decimal PlaybackBandwidthSoftLimit
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the forced limit of playback streams across all redirectors.
        /// </summary>
        [DataMember]
        public decimal PlaybackBandwidthHardLimit
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RedirectorStatus"/> class.
        /// </summary>
        public RedirectorStatus()
        {
            // Default values
            this.ThreadStatus = "Not tested";
            // -1 marks a watchdog timeout that has not been filled in yet; ToString prints it as
            // "-1 ms", so readers of the text must treat negative values as unknown.
            this.ResponsivenessWatcherPingTimeout = -1;
            this.ResponsivenessWatcherTimeout = -1;
            // The nested statuses are created here so ToString can call ToString on them without a
            // null check; assigning null to any of them later makes ToString throw.
            this.StreamInputStatus = new StreamInputStatus();
            this.StreamOutputStatus = new StreamOutputStatus();
            this.LantedorServerStatus = new LantedorServerStatus();

            // RtspPort starts at -1 to mean no port reported, while RtpPort keeps the int default
            // of 0, so the two unset values print differently.
            this.RtspPort = -1;
        }

        /// <summary>
        /// Using a StringBuilder and providing a formatted output.
        /// </summary>
        /// <returns>Formatted string.</returns>
        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();

            // Each label is padded to the same width so the values line up in one column; keep the
            // padding when adding a field.
            sb.AppendFormat("RtspPort:                            {0}\r\n", this.RtspPort);
            sb.AppendFormat("RtpPort:                             {0}\r\n", this.RtpPort);
            sb.AppendFormat("LantedorServiceId:                    {0}\r\n", this.LantedorServiceId);
            sb.AppendLine("LantedorServer:");
            // Tabify indents the nested block so it reads as a child of the heading line above it.
            sb.AppendFormat("{0}\r\n", this.LantedorServerStatus.ToString().Tabify());
            sb.AppendLine("StreamInput:");
            sb.AppendFormat("{0}\r\n", this.StreamInputStatus.ToString().Tabify());
            sb.AppendLine("StreamOutput:");
            sb.AppendFormat("{0}\r\n", this.StreamOutputStatus.ToString().Tabify());
            sb.AppendFormat("ThreadStatus:                        {0}\r\n", this.ThreadStatus);
            sb.AppendFormat("LastPing:                            {0}\r\n", this.LastPing);
            sb.AppendFormat("PingDuration:                        {0} ms\r\n", this.PingDuration);
            sb.AppendFormat("IsRegisteredToResponsivenessWatcher: {0}\r\n", this.IsRegisteredToResponsivenessWatcher);
            sb.AppendFormat("ResponsivenessWatcherPingTimeout:    {0} ms\r\n", this.ResponsivenessWatcherPingTimeout);
            sb.AppendFormat("ResponsivenessWatcherTimeout:        {0} ms\r\n", this.ResponsivenessWatcherTimeout);
            sb.AppendFormat("IsDebuggerAttached:                  {0}\r\n", this.IsDebuggerAttached);
            sb.AppendFormat("MachineName:                         {0}\r\n", this.MachineName);
            sb.AppendLine("BandwidthControl:");
            // Only the hard limits are printed; the soft limits are carried in the contract but
            // never appear in this text.
            sb.AppendFormat(" IsCommonBandwidthLimit:             {0}\r\n", this.IsCommonBandwidthLimit);
            // The label says LiveBandwidthLimit, but the value is the hard limit, and the unit is
            // printed as kbps.
            sb.AppendFormat(" LiveBandwidthLimit:                 {0} kbps\r\n", this.LiveBandwidthHardLimit);
            sb.AppendFormat(" PlaybackBandwidthLimit:             {0} kbps\r\n", this.PlaybackBandwidthHardLimit);
            return sb.ToString();
        }
    }
}
