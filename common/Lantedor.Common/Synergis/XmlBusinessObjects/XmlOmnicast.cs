using System.IO;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    /// <summary>The role-specific XML of an Omnicast federation role.</summary>
    [XmlRoot("XmlOmnicast")]
    public class XmlOmnicast
    {
        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(XmlOmnicast));

        /// <summary>True when the federation redirects the federated video through its own server.</summary>
        public bool VideoRedirectionMode { get; set; }

        /// <summary>The redirectors the federated video goes through in redirection mode, in the order they are tried.</summary>
        public System.Collections.Generic.List<XmlOmnicastRedirector> Redirectors { get; set; } = new System.Collections.Generic.List<XmlOmnicastRedirector>();

        /// <summary>One redirector of the federation.</summary>
        public class XmlOmnicastRedirector
        {
            public System.Guid RedirectorId { get; set; }
        }

        /// <summary>The settings in the XML; defaults for an empty text.</summary>
        public static XmlOmnicast Deserialize(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml)) return new XmlOmnicast();
            using (var reader = new StringReader(xml))
            {
                return (XmlOmnicast)s_serializer.Deserialize(reader);
            }
        }

        public string Serialize()
        {
            using (var writer = new StringWriter())
            {
                s_serializer.Serialize(writer, this);
                return writer.ToString();
            }
        }
    }
}
