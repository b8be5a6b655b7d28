// Written from its callers in 039 (the access-control tab's credential request print reasons).
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.SystemConfig
{
    /// <summary>The credential request settings kept in the system configuration: the print reasons an operator picks from, in order.</summary>
    [XmlRoot("CredentialRequest")]
    public class CredentialRequestXml
    {
        [XmlArray("PrintReasons"), XmlArrayItem("Reason")]
        public List<string> PrintReasons { get; set; } = new List<string>();

        public string Serialize()
        {
            return Lantedor.Serialization.XmlHelpers.Serialize(this, false, false);
        }

        /// <summary>The settings read from XML text; none (no reason) for empty text.</summary>
        public static CredentialRequestXml Deserialize(string xml)
        {
            return string.IsNullOrEmpty(xml) ? new CredentialRequestXml() : Lantedor.Serialization.XmlHelpers.Deserialize<CredentialRequestXml>(xml) ?? new CredentialRequestXml();
        }
    }
}
