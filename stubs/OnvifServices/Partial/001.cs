// Stands in, with Generated/, for the svcutil ONVIF proxy (onvif.xsd ver10/schema, media ver10
// wsdl): the profile extension levels that 001 NordaDex keeps its vendor configurations in, and the
// message members it sends, that gen/types.txt does not list. ONVIF names and namespaces as the
// schema and WSDL give them.
namespace OnvifServicesLatest
{
    public partial class ProfileExtension
    {
        [System.Xml.Serialization.XmlElementAttribute("Extension", Order=2)]
        public ProfileExtension2 Extension { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ProfileExtension2
    {
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=0)]
        public System.Xml.XmlElement[] Any { get; set; }
    }
}

namespace OnvifServicesLatest.Media
{
    public partial class AddAudioEncoderConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ConfigurationToken", Order=1)]
        public string ConfigurationToken { get; set; }
    }

    public partial class AddAudioSourceConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ConfigurationToken", Order=1)]
        public string ConfigurationToken { get; set; }
    }
}
