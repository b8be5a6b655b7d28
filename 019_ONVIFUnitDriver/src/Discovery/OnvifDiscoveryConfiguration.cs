/*
 * Holds one XML-serialized discovery setting, the element OnlyRelevantManufacturer, as a string.
 */
using System.Xml.Serialization;

namespace ONVIFUnitDriver.Discovery
{
    [XmlRoot("OnvifDiscoveryConfiguration")]
    [System.Serializable]
    public class OnvifDiscoveryConfiguration
    {
        [XmlElement("OnlyRelevantManufacturer")]
        public string OnlyRelevantManufacturer { get; set; }
    }
}
