// Stands in, with Generated/, for the svcutil ONVIF proxy: the video source configuration's
// extension chain (tt:Extension/tt:Extension/xs:any) that 067 reads its per-camera values from.
namespace OnvifServicesLatest
{
    public partial class VideoSourceConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Extension", Order=4)]
        public VideoSourceConfigurationExtension Extension { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoSourceConfigurationExtension
    {
        [System.Xml.Serialization.XmlElementAttribute("Extension", Order=0)]
        public VideoSourceConfigurationExtension2 Extension { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoSourceConfigurationExtension2
    {
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=0)]
        public System.Xml.XmlElement[] Any { get; set; }
    }
}
