// Stands in, with Generated/, for the svcutil ONVIF proxy as 020 SamsungUnitDriver uses it: the
// H.264 options that the camera recommends for profiles carrying audio, which ONVIF's schema does
// not hold (a vendor element read after the schema's own, in the schema namespace of its parent).
namespace OnvifServicesLatest
{
    public partial class H264Options
    {
        [System.Xml.Serialization.XmlElementAttribute("AudioEncodingOptions", Order=5)]
        public AudioEncodingOption[] AudioEncodingOptions { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioEncodingOption
    {
        [System.Xml.Serialization.XmlElementAttribute("resolution", Order=0)]
        public VideoResolution resolution { get; set; }
    }
}
