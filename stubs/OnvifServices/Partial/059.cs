// Stands in, with Generated/, for the svcutil ONVIF proxy (onvif.xsd, ver10/schema): the data type
// members 059 OnvifCommon and its callers use that gen/types.txt does not list (the encoder options
// extension, the encoders' xs:any content, the DeviceEntity base of relays and inputs).
namespace OnvifServicesLatest
{
    public partial class VideoEncoderConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("Extension", Order=4)]
        public VideoEncoderOptionsExtension Extension { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoEncoderOptionsExtension
    {
        [System.Xml.Serialization.XmlElementAttribute("JPEG", Order=0)]
        public JpegOptions2 JPEG { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MPEG4", Order=1)]
        public Mpeg4Options2 MPEG4 { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("H264", Order=2)]
        public H264Options2 H264 { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class JpegOptions2 : JpegOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("BitrateRange", Order=0)]
        public IntRange BitrateRange { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Mpeg4Options2 : Mpeg4Options
    {
        [System.Xml.Serialization.XmlElementAttribute("BitrateRange", Order=0)]
        public IntRange BitrateRange { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class H264Options2 : H264Options
    {
        [System.Xml.Serialization.XmlElementAttribute("BitrateRange", Order=0)]
        public IntRange BitrateRange { get; set; }
    }

    public partial class VideoEncoderConfiguration
    {
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=10)]
        public System.Xml.XmlElement[] Any { get; set; }
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }

    public partial class AudioEncoderConfiguration
    {
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=7)]
        public System.Xml.XmlElement[] Any { get; set; }
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }
}

// RelayOutput and DigitalInput extend tt:DeviceEntity in onvif.xsd, as svcutil's classes do (their
// token is the base's; gen/types.txt leaves it out of them).
namespace OnvifServicesLatest
{
    public partial class RelayOutput : DeviceEntity { }
    public partial class DigitalInput : DeviceEntity { }
}
namespace OnvifServicesVer11.OnvifServiceReferencesVer11
{
    public partial class RelayOutput : DeviceEntity { }
    public partial class DigitalInput : DeviceEntity { }
}
namespace OnvifServicesSoap.OnvifServiceReferencesSoap
{
    public partial class RelayOutput : DeviceEntity { }
    public partial class DigitalInput : DeviceEntity { }
}
