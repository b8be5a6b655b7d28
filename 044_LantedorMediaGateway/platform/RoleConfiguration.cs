// The Media Gateway role's configuration as the Directory keeps it on the role entity: the
// public part (RtspMediaRouterXml, the role's specific XML) and the private part
// (MediaGatewaySharedConfigXml, the users allowed on the RTSP interface). Written from the role's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    /// <summary>The RTSP port of the agent on one server, when it is not the role's listen port.</summary>
    public class RtspAgentXml
    {
        public Guid ServerId { get; set; }
        public int? RtspPort { get; set; }

        public override bool Equals(object obj) => obj is RtspAgentXml other && other.ServerId == ServerId && other.RtspPort == RtspPort;

        public override int GetHashCode() => ServerId.GetHashCode();
    }

    public class MulticastConfigurationXml
    {
        /// <summary>The first multicast address and port the role hands out, as "address:port".</summary>
        [XmlElement("StartMulticastEndPoint")]
        public string StartMulticastEndPointText { get; set; } = "239.255.0.1:47806";

        [XmlIgnore]
        public IPEndPoint StartMulticastEndPoint
        {
            get
            {
                var separator = StartMulticastEndPointText.LastIndexOf(':');
                return new IPEndPoint(IPAddress.Parse(StartMulticastEndPointText.Substring(0, separator)), int.Parse(StartMulticastEndPointText.Substring(separator + 1)));
            }
        }
    }

    [XmlRoot("RtspMediaRouter")]
    public class RtspMediaRouterXml
    {
        public int ListenPort { get; set; } = 654;
        public bool UseDefaultPorts { get; set; } = true;
        public int HttpPort { get; set; } = 80;
        public int HttpsPort { get; set; } = 443;
        public string WebApplicationPath { get; set; } = "Media";
        public bool SecureServer { get; set; }
        public MulticastConfigurationXml MulticastConfiguration { get; set; } = new MulticastConfigurationXml();
        [XmlArrayItem("Agent")]
        public List<RtspAgentXml> AgentsConfiguration { get; set; } = new List<RtspAgentXml>();

        /// <exception cref="InvalidOperationException">The XML is not a role configuration.</exception>
        public static RtspMediaRouterXml Deserialize(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return new RtspMediaRouterXml();
            using (var reader = new StringReader(xml))
                return (RtspMediaRouterXml)new XmlSerializer(typeof(RtspMediaRouterXml)).Deserialize(reader);
        }

        public override bool Equals(object obj)
        {
            return obj is RtspMediaRouterXml other && other.ListenPort == ListenPort && other.UseDefaultPorts == UseDefaultPorts
                   && other.HttpPort == HttpPort && other.HttpsPort == HttpsPort && other.WebApplicationPath == WebApplicationPath
                   && other.SecureServer == SecureServer && other.MulticastConfiguration?.StartMulticastEndPointText == MulticastConfiguration?.StartMulticastEndPointText
                   && other.AgentsConfiguration.SequenceEqual(AgentsConfiguration);
        }

        public override int GetHashCode() => ListenPort;
    }

    [XmlRoot("MediaGatewaySharedConfig")]
    public class MediaGatewaySharedConfigXml
    {
        [XmlArrayItem("User")]
        public List<Guid> AllowedUsers { get; set; } = new List<Guid>();

        public override bool Equals(object obj) => obj is MediaGatewaySharedConfigXml other && other.AllowedUsers.SequenceEqual(AllowedUsers);

        public override int GetHashCode() => AllowedUsers.Count;
    }
}
