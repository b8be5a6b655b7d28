// Stand-in for the redirector agent's assembly (Lantedor.StreamManagement.Agent); see RedirectorService.cs.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using Lantedor.StreamManagement.Configuration;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;

namespace Lantedor.StreamManagement.Agent.Configuration
{
    /// <summary>What the Media Router tells a redirector: its ports and limits, and the outputs (by path) with their inputs.</summary>
    public class StreamFilterAgentConfig
    {
        public StreamFilterAgentConfig()
        {
            Outputs = new Dictionary<string, StreamInputList>();
        }

        public int RtspPort { get; set; }
        public int RtpPort { get; set; }
        public int MinimumPort { get; set; }
        public int MaximumPort { get; set; }
        public IPEndPoint MulticastEndPoint { get; set; }
        public PhysicalAddress MulticastInterface { get; set; }
        public int MaximumLiveOutput { get; set; }
        public int MaximumPlaybackOutput { get; set; }
        public bool IsCommonBandwidthLimit { get; set; }
        public decimal LiveBandwidthSoftLimit { get; set; }
        public decimal LiveBandwidthHardLimit { get; set; }
        public decimal PlaybackBandwidthSoftLimit { get; set; }
        public decimal PlaybackBandwidthHardLimit { get; set; }
        public StreamTransmissionParameters StreamTransmissionParameters { get; set; }
        public StreamReceptionParameters StreamReceptionParameters { get; set; }
        public StreamRedirectionXml RedirectorConfiguration { get; set; }
        public bool SecureCommunication { get; set; }
        public Guid MediaRouterId { get; set; }
        public string MediaRouterCertificate { get; set; }
        public Guid ServerId { get; set; }
        public Guid ServerSubnet { get; set; }
        public string OriginalUri { get; set; }

        /// <summary>Each output's path (and query) with the inputs it reads.</summary>
        public Dictionary<string, StreamInputList> Outputs { get; private set; }
    }
}
