// Written from its caller (GeographicMapCanvas): a KML layer the system's map configuration offers.
using System;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem
{
    public class XmlMapLayerConfiguration
    {
        [XmlAttribute]
        public Guid Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Url { get; set; }

        [XmlAttribute]
        public bool IsActive { get; set; }
    }
}
