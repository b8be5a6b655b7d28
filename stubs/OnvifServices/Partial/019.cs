// Stands in, with Generated/, for the svcutil ONVIF proxy (onvif.xsd ver10/schema, imaging ver20 wsdl):
// the data types and message members that 019 ONVIFUnitDriver uses and gen/types.txt does not list
// (imaging options, settings and focus moves). Members added to generated classes are ordered after
// theirs. ONVIF names and namespaces as the schemas give them.
namespace OnvifServicesLatest
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum BacklightCompensationMode
    {
        [System.Xml.Serialization.XmlEnumAttribute("OFF")]
        OFF,
        [System.Xml.Serialization.XmlEnumAttribute("ON")]
        ON,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum ExposureMode
    {
        [System.Xml.Serialization.XmlEnumAttribute("AUTO")]
        AUTO,
        [System.Xml.Serialization.XmlEnumAttribute("MANUAL")]
        MANUAL,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum WhiteBalanceMode
    {
        [System.Xml.Serialization.XmlEnumAttribute("AUTO")]
        AUTO,
        [System.Xml.Serialization.XmlEnumAttribute("MANUAL")]
        MANUAL,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum WideDynamicMode
    {
        [System.Xml.Serialization.XmlEnumAttribute("OFF")]
        OFF,
        [System.Xml.Serialization.XmlEnumAttribute("ON")]
        ON,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum ImageStabilizationMode
    {
        [System.Xml.Serialization.XmlEnumAttribute("OFF")]
        OFF,
        [System.Xml.Serialization.XmlEnumAttribute("ON")]
        ON,
        [System.Xml.Serialization.XmlEnumAttribute("AUTO")]
        AUTO,
        [System.Xml.Serialization.XmlEnumAttribute("Extended")]
        Extended,
    }

    public partial class ImagingSettings20
    {
        [System.Xml.Serialization.XmlElementAttribute("BacklightCompensation", Order=6)]
        public BacklightCompensation20 BacklightCompensation { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Exposure", Order=7)]
        public Exposure20 Exposure { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("WideDynamicRange", Order=8)]
        public WideDynamicRange20 WideDynamicRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("WhiteBalance", Order=9)]
        public WhiteBalance20 WhiteBalance { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Extension", Order=10)]
        public ImagingSettingsExtension20 Extension { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class BacklightCompensation20
    {
        [System.Xml.Serialization.XmlElementAttribute("Mode", Order=0)]
        public BacklightCompensationMode Mode { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Level", Order=1)]
        public float Level { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LevelSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Exposure20
    {
        [System.Xml.Serialization.XmlElementAttribute("Mode", Order=0)]
        public ExposureMode Mode { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Iris", Order=1)]
        public float Iris { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IrisSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class WideDynamicRange20
    {
        [System.Xml.Serialization.XmlElementAttribute("Mode", Order=0)]
        public WideDynamicMode Mode { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Level", Order=1)]
        public float Level { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LevelSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class WhiteBalance20
    {
        [System.Xml.Serialization.XmlElementAttribute("Mode", Order=0)]
        public WhiteBalanceMode Mode { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("CrGain", Order=1)]
        public float CrGain { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CrGainSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("CbGain", Order=2)]
        public float CbGain { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CbGainSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ImagingSettingsExtension20
    {
        [System.Xml.Serialization.XmlElementAttribute("ImageStabilization", Order=0)]
        public ImageStabilization ImageStabilization { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ImageStabilization
    {
        [System.Xml.Serialization.XmlElementAttribute("Mode", Order=0)]
        public ImageStabilizationMode Mode { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Level", Order=1)]
        public float Level { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LevelSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ImagingOptions20
    {
        [System.Xml.Serialization.XmlElementAttribute("BacklightCompensation", Order=0)]
        public BacklightCompensationOptions20 BacklightCompensation { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Brightness", Order=1)]
        public FloatRange Brightness { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ColorSaturation", Order=2)]
        public FloatRange ColorSaturation { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Contrast", Order=3)]
        public FloatRange Contrast { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Exposure", Order=4)]
        public ExposureOptions20 Exposure { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Focus", Order=5)]
        public FocusOptions20 Focus { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IrCutFilterModes", Order=6)]
        public IrCutFilterMode[] IrCutFilterModes { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Sharpness", Order=7)]
        public FloatRange Sharpness { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("WideDynamicRange", Order=8)]
        public WideDynamicRangeOptions20 WideDynamicRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("WhiteBalance", Order=9)]
        public WhiteBalanceOptions20 WhiteBalance { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Extension", Order=10)]
        public ImagingOptions20Extension Extension { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class BacklightCompensationOptions20
    {
        [System.Xml.Serialization.XmlElementAttribute("Mode", Order=0)]
        public BacklightCompensationMode[] Mode { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Level", Order=1)]
        public FloatRange Level { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ExposureOptions20
    {
        [System.Xml.Serialization.XmlElementAttribute("Mode", Order=0)]
        public ExposureMode[] Mode { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Iris", Order=1)]
        public FloatRange Iris { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class FocusOptions20
    {
        [System.Xml.Serialization.XmlElementAttribute("AutoFocusModes", Order=0)]
        public AutoFocusMode[] AutoFocusModes { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class WideDynamicRangeOptions20
    {
        [System.Xml.Serialization.XmlElementAttribute("Mode", Order=0)]
        public WideDynamicMode[] Mode { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Level", Order=1)]
        public FloatRange Level { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class WhiteBalanceOptions20
    {
        [System.Xml.Serialization.XmlElementAttribute("Mode", Order=0)]
        public WhiteBalanceMode[] Mode { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("YrGain", Order=1)]
        public FloatRange YrGain { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("YbGain", Order=2)]
        public FloatRange YbGain { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ImagingOptions20Extension
    {
        [System.Xml.Serialization.XmlElementAttribute("ImageStabilization", Order=0)]
        public ImageStabilizationOptions ImageStabilization { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ImageStabilizationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("Mode", Order=0)]
        public ImageStabilizationMode[] Mode { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Level", Order=1)]
        public FloatRange Level { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class MoveOptions20
    {
        [System.Xml.Serialization.XmlElementAttribute("Absolute", Order=0)]
        public AbsoluteFocusOptions Absolute { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Continuous", Order=1)]
        public ContinuousFocusOptions Continuous { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AbsoluteFocusOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("Position", Order=0)]
        public FloatRange Position { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Speed", Order=1)]
        public FloatRange Speed { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ContinuousFocusOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("Speed", Order=0)]
        public FloatRange Speed { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class FocusMove
    {
        [System.Xml.Serialization.XmlElementAttribute("Absolute", Order=0)]
        public AbsoluteFocus Absolute { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Continuous", Order=1)]
        public ContinuousFocus Continuous { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AbsoluteFocus
    {
        [System.Xml.Serialization.XmlElementAttribute("Position", Order=0)]
        public float Position { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Speed", Order=1)]
        public float Speed { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SpeedSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ContinuousFocus
    {
        [System.Xml.Serialization.XmlElementAttribute("Speed", Order=0)]
        public float Speed { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ImagingStatus20
    {
        [System.Xml.Serialization.XmlElementAttribute("FocusStatus20", Order=0)]
        public FocusStatus20 FocusStatus20 { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class FocusStatus20
    {
        [System.Xml.Serialization.XmlElementAttribute("Position", Order=0)]
        public float Position { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MoveStatus", Order=1)]
        public MoveStatus MoveStatus { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum PTZPresetTourOperation
    {
        [System.Xml.Serialization.XmlEnumAttribute("Start")]
        Start,
        [System.Xml.Serialization.XmlEnumAttribute("Stop")]
        Stop,
        [System.Xml.Serialization.XmlEnumAttribute("Pause")]
        Pause,
        [System.Xml.Serialization.XmlEnumAttribute("Extended")]
        Extended,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum AudioConnectionType
    {
        [System.Xml.Serialization.XmlEnumAttribute("RTPUnicast")]
        RTPUnicast,
        [System.Xml.Serialization.XmlEnumAttribute("RTPMulticast")]
        RTPMulticast,
    }

    public partial class AudioDecoderConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Multicast", Order=3)]
        public MulticastConfiguration Multicast { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ConnectionType", Order=4)]
        public AudioConnectionType ConnectionType { get; set; }
    }

    public partial class MetadataConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Events", Order=7)]
        public EventSubscription Events { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class EventSubscription
    {
        [System.Xml.Serialization.XmlElementAttribute("Filter", Order=0)]
        public FilterType Filter { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SubscriptionPolicy", Order=1)]
        public System.Xml.XmlElement SubscriptionPolicy { get; set; }
    }

    public partial class VideoEncoder2ConfigurationOptions
    {
        [System.Xml.Serialization.XmlAttributeAttribute("ConstantBitRateSupported")]
        public bool ConstantBitRateSupported { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConstantBitRateSupportedSpecified { get; set; }
    }

    public partial class EndpointReferenceType
    {
        [System.Xml.Serialization.XmlElementAttribute("ReferenceParameters", Order=1)]
        public ReferenceParametersType ReferenceParameters { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Metadata", Order=2)]
        public MetadataType Metadata { get; set; }
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=3)]
        public System.Xml.XmlElement[] Any { get; set; }
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.w3.org/2005/08/addressing")]
    public partial class ReferenceParametersType
    {
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=0)]
        public System.Xml.XmlElement[] Any { get; set; }
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.w3.org/2005/08/addressing")]
    public partial class MetadataType
    {
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=0)]
        public System.Xml.XmlElement[] Any { get; set; }
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }

    public partial class AttributedURIType
    {
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }

    public partial class AttributedURIType
    {
        /// <summary>The URI text (svcutil's name for the element's text).</summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Value { get { return this.Text; } set { this.Text = value; } }
    }

    public partial class TopicExpressionType
    {
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }

    public partial class NotificationMessageHolderTypeMessage
    {
        /// <summary>svcutil types the Message element as the XmlElement it holds.</summary>
        public static implicit operator System.Xml.XmlElement(NotificationMessageHolderTypeMessage message) { return message == null ? null : message.Any; }
        /// <summary>
        /// svcutil generates no conversion between the two proxies' message types; this operator is
        /// stub-only. It wraps the Soap message's Any in a new Latest message by assigning the
        /// reference, so both objects share one XmlElement, and a null message converts to null.
        /// </summary>
        public static implicit operator NotificationMessageHolderTypeMessage(OnvifServicesSoap.OnvifServiceReferencesSoap.NotificationMessageHolderTypeMessage message) { return message == null ? null : new NotificationMessageHolderTypeMessage { Any = message.Any }; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://docs.oasis-open.org/wsn/t-1")]
    public partial class TopicSetType
    {
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=0)]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    public partial class TopicExpressionType
    {
        /// <summary>The topic expression's text (svcutil keeps it as a text node of Any).</summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string[] Text
        {
            // In svcutil's class the topic text is part of the mixed content in Any, and there is
            // no separate Text member. This getter keeps only the XmlText nodes of Any. If Any
            // holds one text node and one element, it returns a one-item array, and a null Any
            // gives null.
            get { return this.Any == null ? null : System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.OfType<System.Xml.XmlText>(this.Any), t => t.Value)); }
            // Setting Text replaces the whole of Any and drops any element children. Each string
            // becomes its own text node, made by a new XmlDocument, so two strings give two
            // adjacent text nodes rather than one joined string.
            set { this.Any = value == null ? null : System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(value, t => (System.Xml.XmlNode)new System.Xml.XmlDocument().CreateTextNode(t))); }
        }
    }
}

namespace OnvifServicesLatest.Media
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl")]
    public partial class Capabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileCapabilities", Order=0)]
        public ProfileCapabilities ProfileCapabilities { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("StreamingCapabilities", Order=1)]
        public StreamingCapabilities StreamingCapabilities { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl")]
    public partial class ProfileCapabilities
    {
        [System.Xml.Serialization.XmlAttributeAttribute("MaximumNumberOfProfiles")]
        public int MaximumNumberOfProfiles { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaximumNumberOfProfilesSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl")]
    public partial class StreamingCapabilities
    {
        [System.Xml.Serialization.XmlAttributeAttribute("RTPMulticast")]
        public bool RTPMulticast { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RTPMulticastSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("RTP_TCP")]
        public bool RTP_TCP { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RTP_TCPSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("RTP_RTSP_TCP")]
        public bool RTP_RTSP_TCP { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RTP_RTSP_TCPSpecified { get; set; }
    }

    public partial class GetCompatibleMetadataConfigurations
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
    }

    public partial class GetCompatibleVideoEncoderConfigurations
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
    }

    public partial class AddMetadataConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ConfigurationToken", Order=1)]
        public string ConfigurationToken { get; set; }
    }

    public partial class AddPTZConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ConfigurationToken", Order=1)]
        public string ConfigurationToken { get; set; }
    }

    public partial class SetMetadataConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=0)]
        public OnvifServicesLatest.MetadataConfiguration Configuration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ForcePersistence", Order=1)]
        public bool ForcePersistence { get; set; }
    }

    public partial class GetGuaranteedNumberOfVideoEncoderInstancesResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("TotalNumber", Order=0)]
        public int TotalNumber { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("JPEG", Order=1)]
        public int JPEG { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool JPEGSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("H264", Order=2)]
        public int H264 { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool H264Specified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MPEG4", Order=3)]
        public int MPEG4 { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MPEG4Specified { get; set; }
    }

    public partial class GetAudioEncoderConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("ConfigurationToken", Order=0)]
        public string ConfigurationToken { get; set; }
    }

    public partial class GetAudioEncoderConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("ConfigurationToken", Order=0)]
        public string ConfigurationToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=1)]
        public string ProfileToken { get; set; }
    }

    public partial class GetAudioEncoderConfigurationOptionsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Options", Order=0)]
        public OnvifServicesLatest.AudioEncoderConfigurationOptions Options { get; set; }
    }

    public partial class GetAudioDecoderConfigurationOptionsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Options", Order=0)]
        public OnvifServicesLatest.AudioDecoderConfigurationOptions Options { get; set; }
    }

    public partial class SetAudioEncoderConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=0)]
        public OnvifServicesLatest.AudioEncoderConfiguration Configuration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ForcePersistence", Order=1)]
        public bool ForcePersistence { get; set; }
    }

    public partial class SetAudioOutputConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=0)]
        public OnvifServicesLatest.AudioOutputConfiguration Configuration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ForcePersistence", Order=1)]
        public bool ForcePersistence { get; set; }
    }

    public partial class SetAudioDecoderConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=0)]
        public OnvifServicesLatest.AudioDecoderConfiguration Configuration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ForcePersistence", Order=1)]
        public bool ForcePersistence { get; set; }
    }

    public partial class SetAudioEncoderConfiguration
    {
        public SetAudioEncoderConfiguration() { }
        public SetAudioEncoderConfiguration(OnvifServicesLatest.AudioEncoderConfiguration Configuration) { this.Configuration = Configuration; }
    }

    public partial class SetAudioOutputConfiguration
    {
        public SetAudioOutputConfiguration() { }
        public SetAudioOutputConfiguration(OnvifServicesLatest.AudioOutputConfiguration Configuration) { this.Configuration = Configuration; }
    }

    public partial class SetAudioDecoderConfiguration
    {
        public SetAudioDecoderConfiguration() { }
        public SetAudioDecoderConfiguration(OnvifServicesLatest.AudioDecoderConfiguration Configuration) { this.Configuration = Configuration; }
    }

    public partial class StartMulticastStreaming
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
    }

    public partial class StopMulticastStreaming
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
    }

    public partial class SetSynchronizationPoint
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
    }
}

namespace OnvifServicesLatest.Media2
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl")]
    public partial class Capabilities2
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileCapabilities", Order=0)]
        public ProfileCapabilities ProfileCapabilities { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("StreamingCapabilities", Order=1)]
        public StreamingCapabilities StreamingCapabilities { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl")]
    public partial class ProfileCapabilities
    {
        [System.Xml.Serialization.XmlAttributeAttribute("MaximumNumberOfProfiles")]
        public int MaximumNumberOfProfiles { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaximumNumberOfProfilesSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl")]
    public partial class StreamingCapabilities
    {
        [System.Xml.Serialization.XmlAttributeAttribute("RTSPStreaming")]
        public bool RTSPStreaming { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RTSPStreamingSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("RTPMulticast")]
        public bool RTPMulticast { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RTPMulticastSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("RTP_RTSP_TCP")]
        public bool RTP_RTSP_TCP { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RTP_RTSP_TCPSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl")]
    public partial class EncoderInstanceInfo
    {
        [System.Xml.Serialization.XmlElementAttribute("Codec", Order=0)]
        public EncoderInstance[] Codec { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Total", Order=1)]
        public int Total { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl")]
    public partial class EncoderInstance
    {
        [System.Xml.Serialization.XmlElementAttribute("Encoding", Order=0)]
        public string Encoding { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Number", Order=1)]
        public int Number { get; set; }
    }

    public partial class CreateProfile
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=1)]
        public ConfigurationRef[] Configuration { get; set; }
    }

    public partial class CreateProfileResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Token", Order=0)]
        public string Token { get; set; }
    }

    public partial class DeleteProfile
    {
        [System.Xml.Serialization.XmlElementAttribute("Token", Order=0)]
        public string Token { get; set; }
    }

    public partial class AddConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=1)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=2)]
        public ConfigurationRef[] Configuration { get; set; }
    }

    public partial class SetVideoEncoderConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=0)]
        public OnvifServicesLatest.VideoEncoder2Configuration Configuration { get; set; }
    }

    public partial class SetVideoSourceConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=0)]
        public OnvifServicesLatest.VideoSourceConfiguration Configuration { get; set; }
    }

    public partial class SetMetadataConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=0)]
        public OnvifServicesLatest.MetadataConfiguration Configuration { get; set; }
    }

    public partial class SetAudioEncoderConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=0)]
        public OnvifServicesLatest.AudioEncoder2Configuration Configuration { get; set; }
    }

    public partial class SetSynchronizationPoint
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
    }

    public partial class GetVideoEncoderInstances
    {
        [System.Xml.Serialization.XmlElementAttribute("ConfigurationToken", Order=0)]
        public string ConfigurationToken { get; set; }
    }

    public partial class GetVideoEncoderInstancesResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Info", Order=0)]
        public EncoderInstanceInfo Info { get; set; }
    }

    public partial class GetAudioOutputConfigurationOptionsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Options", Order=0)]
        public OnvifServicesLatest.AudioOutputConfigurationOptions Options { get; set; }
    }

    public partial class GetAudioSourceConfigurationOptionsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Options", Order=0)]
        public OnvifServicesLatest.AudioSourceConfigurationOptions Options { get; set; }
    }

    public partial class GetVideoSourceConfigurationOptionsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Options", Order=0)]
        public OnvifServicesLatest.VideoSourceConfigurationOptions Options { get; set; }
    }
}

namespace OnvifServicesLatest.Imaging
{
    public partial class GetImagingSettings
    {
        [System.Xml.Serialization.XmlElementAttribute("VideoSourceToken", Order=0)]
        public string VideoSourceToken { get; set; }
    }

    public partial class GetImagingSettingsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("ImagingSettings", Order=0)]
        public OnvifServicesLatest.ImagingSettings20 ImagingSettings { get; set; }
    }

    public partial class SetImagingSettings
    {
        [System.Xml.Serialization.XmlElementAttribute("VideoSourceToken", Order=0)]
        public string VideoSourceToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ImagingSettings", Order=1)]
        public OnvifServicesLatest.ImagingSettings20 ImagingSettings { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ForcePersistence", Order=2)]
        public bool ForcePersistence { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ForcePersistenceSpecified { get; set; }
    }

    public partial class GetOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("VideoSourceToken", Order=0)]
        public string VideoSourceToken { get; set; }
    }

    public partial class GetOptionsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("ImagingOptions", Order=0)]
        public OnvifServicesLatest.ImagingOptions20 ImagingOptions { get; set; }
    }

    public partial class GetMoveOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("VideoSourceToken", Order=0)]
        public string VideoSourceToken { get; set; }
    }

    public partial class GetMoveOptionsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("MoveOptions", Order=0)]
        public OnvifServicesLatest.MoveOptions20 MoveOptions { get; set; }
    }

    public partial class Move
    {
        [System.Xml.Serialization.XmlElementAttribute("VideoSourceToken", Order=0)]
        public string VideoSourceToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Focus", Order=1)]
        public OnvifServicesLatest.FocusMove Focus { get; set; }
    }

    public partial class Stop
    {
        [System.Xml.Serialization.XmlElementAttribute("VideoSourceToken", Order=0)]
        public string VideoSourceToken { get; set; }
    }

    public partial class GetStatus
    {
        [System.Xml.Serialization.XmlElementAttribute("VideoSourceToken", Order=0)]
        public string VideoSourceToken { get; set; }
    }

    public partial class GetStatusResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Status", Order=0)]
        public OnvifServicesLatest.ImagingStatus20 Status { get; set; }
    }
}

namespace OnvifServicesSoap.OnvifServiceReferencesSoap
{
    public partial class EndpointReferenceType
    {
        [System.Xml.Serialization.XmlElementAttribute("ReferenceParameters", Order=1)]
        public ReferenceParametersType ReferenceParameters { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Metadata", Order=2)]
        public MetadataType Metadata { get; set; }
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=3)]
        public System.Xml.XmlElement[] Any { get; set; }
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.w3.org/2005/08/addressing")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.w3.org/2005/08/addressing", IsNullable=false)]
    public partial class ReferenceParametersType
    {
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=0)]
        public System.Xml.XmlElement[] Any { get; set; }
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.w3.org/2005/08/addressing")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.w3.org/2005/08/addressing", IsNullable=false)]
    public partial class MetadataType
    {
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=0)]
        public System.Xml.XmlElement[] Any { get; set; }
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }

    public partial class AttributedURIType
    {
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }

    public partial class AttributedURIType
    {
        /// <summary>The URI text (svcutil's name for the element's text).</summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Value { get { return this.Text; } set { this.Text = value; } }
    }

    public partial class TopicExpressionType
    {
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }

    public partial class Subscribe
    {
        [System.Xml.Serialization.XmlElementAttribute("ConsumerReference", Order=0)]
        public EndpointReferenceType ConsumerReference { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Filter", Order=1)]
        public FilterType Filter { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("InitialTerminationTime", Order=2)]
        public string InitialTerminationTime { get; set; }
    }

    public partial class SubscribeResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("SubscriptionReference", Order=0)]
        public EndpointReferenceType SubscriptionReference { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("CurrentTime", Order=1)]
        public System.DateTime CurrentTime { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CurrentTimeSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("TerminationTime", Order=2)]
        public System.DateTime TerminationTime { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TerminationTimeSpecified { get; set; }
    }

    public partial class Renew
    {
        [System.Xml.Serialization.XmlElementAttribute("TerminationTime", Order=0)]
        public string TerminationTime { get; set; }
    }

    public partial class Renew
    {
        /// <summary>TerminationTime as an absolute UTC time (it may also be a duration, then null).</summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.DateTime? TerminationTimeDateTime
        {
            // svcutil's Renew carries TerminationTime only as the string, because the schema
            // allows either an absolute time or a duration; this typed view is stub-only. The
            // getter parses with the invariant culture. An xs:dateTime with a Z suffix reads as a
            // UTC DateTime, while a duration such as PT10M fails TryParse and gives null, as does
            // a null string.
            get { System.DateTime t; return System.DateTime.TryParse(this.TerminationTime, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out t) ? t : (System.DateTime?)null; }
            // The setter goes through XmlConvert in Utc mode, so a local or unspecified DateTime
            // is converted to UTC and written with a Z suffix. Assigning null sets the string to
            // null, and XmlSerializer then leaves the element out.
            set { this.TerminationTime = value == null ? null : System.Xml.XmlConvert.ToString(value.Value, System.Xml.XmlDateTimeSerializationMode.Utc); }
        }
    }

    public partial class RenewResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("TerminationTime", Order=0)]
        public System.DateTime TerminationTime { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("CurrentTime", Order=1)]
        public System.DateTime CurrentTime { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CurrentTimeSpecified { get; set; }
    }

    public partial class Notify
    {
        [System.Xml.Serialization.XmlElementAttribute("NotificationMessage", Order=0)]
        public NotificationMessageHolderType[] NotificationMessage { get; set; }
    }

    public partial class TopicExpressionType
    {
        /// <summary>The topic expression's text (svcutil keeps it as a text node of Any).</summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string[] Text
        {
            get { return this.Any == null ? null : System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.OfType<System.Xml.XmlText>(this.Any), t => t.Value)); }
            set { this.Any = value == null ? null : System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(value, t => (System.Xml.XmlNode)new System.Xml.XmlDocument().CreateTextNode(t))); }
        }
    }
}

namespace OnvifServicesLatest.PTZ
{
    public partial class OperatePresetTour
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PresetTourToken", Order=1)]
        public string PresetTourToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Operation", Order=2)]
        public OnvifServicesLatest.PTZPresetTourOperation Operation { get; set; }
    }
}

namespace OnvifServicesLatest.Event
{
    public partial class CreatePullPointSubscription
    {
        [System.Xml.Serialization.XmlElementAttribute("Filter", Order=0)]
        public OnvifServicesLatest.FilterType Filter { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("InitialTerminationTime", Order=1)]
        public string InitialTerminationTime { get; set; }
    }

    public partial class CreatePullPointSubscriptionResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("SubscriptionReference", Order=0)]
        public OnvifServicesLatest.EndpointReferenceType SubscriptionReference { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("CurrentTime", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=1)]
        public System.DateTime CurrentTime { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("TerminationTime", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=2)]
        public System.DateTime TerminationTime { get; set; }
    }

    public partial class PullMessages
    {
        [System.Xml.Serialization.XmlElementAttribute("Timeout", Order=0)]
        public string Timeout { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MessageLimit", Order=1)]
        public int MessageLimit { get; set; }
    }

    public partial class PullMessagesResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("CurrentTime", Order=0)]
        public System.DateTime CurrentTime { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("TerminationTime", Order=1)]
        public System.DateTime TerminationTime { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("NotificationMessage", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=2)]
        public OnvifServicesLatest.NotificationMessageHolderType[] NotificationMessage { get; set; }
    }

    public partial class Renew
    {
        [System.Xml.Serialization.XmlElementAttribute("TerminationTime", Order=0)]
        public string TerminationTime { get; set; }
    }

    public partial class RenewResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("TerminationTime", Order=0)]
        public System.DateTime TerminationTime { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("CurrentTime", Order=1)]
        public System.DateTime CurrentTime { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CurrentTimeSpecified { get; set; }
    }
}

namespace OnvifServicesVer11.OnvifServiceReferencesVer11
{
    // The ONVIF 1.1 PTZ messages in svcutil's unwrapped form (body members as constructor
    // arguments); the xs:any extension arguments 019 passes as null are not sent.
    public partial class GetConfigurationRequest
    {
        /// <summary>
        /// Where svcutil's unwrapped request keeps each body member as its own public field, set
        /// from the matching constructor argument, these stub constructors put the values into a
        /// nested body object instead (GetConfiguration, GetNode, GetPresets and so on).
        /// </summary>
        public GetConfigurationRequest(string PTZConfigurationToken, System.Xml.XmlElement[] Any) { this.GetConfiguration = new GetConfiguration { PTZConfigurationToken = PTZConfigurationToken }; }
    }

    public partial class GetNodeRequest
    {
        public GetNodeRequest(string NodeToken, System.Xml.XmlElement[] Any) { this.GetNode = new GetNode { NodeToken = NodeToken }; }
    }

    public partial class GetPresetsRequest
    {
        public GetPresetsRequest(string ProfileToken) { this.GetPresets = new GetPresets { ProfileToken = ProfileToken }; }
    }

    public partial class GetPresetsResponse
    {
        public PTZPreset[] PTZPreset { get { return this.Preset; } }
    }

    public partial class ContinuousMoveRequest
    {
        public ContinuousMoveRequest(string ProfileToken, PTZSpeed Velocity, string Timeout) { this.ContinuousMove = new ContinuousMove { ProfileToken = ProfileToken, Velocity = Velocity, Timeout = Timeout }; }
    }

    public partial class StopRequest
    {
        public StopRequest(string ProfileToken, bool PanTilt, bool Zoom) { this.Stop = new Stop { ProfileToken = ProfileToken, PanTilt = PanTilt, PanTiltSpecified = true, Zoom = Zoom, ZoomSpecified = true }; }
    }

    public partial class GotoHomePositionRequest
    {
        public GotoHomePositionRequest(string ProfileToken, PTZSpeed Speed) { this.GotoHomePosition = new GotoHomePosition { ProfileToken = ProfileToken, Speed = Speed }; }
    }

    public partial class RemovePresetRequest
    {
        public RemovePresetRequest(string ProfileToken, System.Xml.XmlElement[] Any, string PresetToken) { this.RemovePreset = new RemovePreset { ProfileToken = ProfileToken, PresetToken = PresetToken }; }
    }

    public partial class SetPresetRequest
    {
        public SetPresetRequest(string ProfileToken, string PresetName, string PresetToken) { this.SetPreset = new SetPreset { ProfileToken = ProfileToken, PresetName = PresetName, PresetToken = PresetToken }; }
    }

    public partial class GotoPresetRequest
    {
        public GotoPresetRequest(string ProfileToken, System.Xml.XmlElement[] Any, string PresetToken, PTZSpeed Speed) { this.GotoPreset = new GotoPreset { ProfileToken = ProfileToken, PresetToken = PresetToken, Speed = Speed }; }
    }
}
