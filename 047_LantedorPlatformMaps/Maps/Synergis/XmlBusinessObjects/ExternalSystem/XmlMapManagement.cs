// Written from its caller (GeographicMapCanvas): the system's map configuration (its providers and KML
// layers), kept as XML in the system configuration.
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem
{
    [XmlRoot("MapManagement")]
    public class XmlMapManagement
    {
        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(XmlMapManagement));

        [XmlArray("MapProviders")]
        [XmlArrayItem("MapProvider")]
        public List<XmlMapProviderConfiguration> MapProviders { get; set; } = new List<XmlMapProviderConfiguration>();

        [XmlArray("MapLayers")]
        [XmlArrayItem("MapLayer")]
        public List<XmlMapLayerConfiguration> MapLayers { get; set; } = new List<XmlMapLayerConfiguration>();

        /// <summary>The configuration the XML holds; an empty one for no XML.</summary>
        public static XmlMapManagement Deserialize(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return new XmlMapManagement();
            }
            using (var reader = new StringReader(xml))
            {
                return (XmlMapManagement)s_serializer.Deserialize(reader);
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
