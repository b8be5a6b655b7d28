// Written from its callers (GeographicMapCanvas, MappingHelper): a map provider as the system's map
// configuration keeps it: its id, kind, address and the credentials and licence key it is used with.
using System;
using System.Xml.Serialization;
using Lantedor.Platform.Maps.Helpers;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem
{
    public class XmlMapProviderConfiguration
    {
        [XmlAttribute]
        public Guid ProviderId { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public MappingType MappingType { get; set; }

        /// <summary>True for a tile server the customer gives by its address.</summary>
        [XmlAttribute]
        public bool IsCustom { get; set; }

        [XmlAttribute]
        public string UrlAddress { get; set; }

        [XmlAttribute]
        public string LicenseKey { get; set; }

        [XmlAttribute]
        public bool UseAuthentication { get; set; }

        [XmlAttribute]
        public string Username { get; set; }

        [XmlAttribute]
        public string Password { get; set; }
    }
}
