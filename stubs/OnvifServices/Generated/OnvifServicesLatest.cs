// Stands in for the svcutil proxy generated from the ONVIF WSDLs (namespace OnvifServicesLatest).
// Written by stubs/OnvifServices/gen/gen.py from what the callers use; do not edit by hand.
namespace OnvifServicesLatest
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class DeviceEntity
    {
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ConfigurationEntity
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IntRectangle
    {
        [System.Xml.Serialization.XmlAttributeAttribute("x")]
        public int x { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("y")]
        public int y { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("width")]
        public int width { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("height")]
        public int height { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IntRange
    {
        [System.Xml.Serialization.XmlElementAttribute("Min", Order=0)]
        public int Min { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Max", Order=1)]
        public int Max { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class FloatRange
    {
        [System.Xml.Serialization.XmlElementAttribute("Min", Order=0)]
        public float Min { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Max", Order=1)]
        public float Max { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoResolution
    {
        [System.Xml.Serialization.XmlElementAttribute("Width", Order=0)]
        public int Width { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Height", Order=1)]
        public int Height { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoRateControl
    {
        [System.Xml.Serialization.XmlElementAttribute("FrameRateLimit", Order=0)]
        public int FrameRateLimit { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("EncodingInterval", Order=1)]
        public int EncodingInterval { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("BitrateLimit", Order=2)]
        public int BitrateLimit { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class H264Configuration
    {
        [System.Xml.Serialization.XmlElementAttribute("GovLength", Order=0)]
        public int GovLength { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("H264Profile", Order=1)]
        public H264Profile H264Profile { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Mpeg4Configuration
    {
        [System.Xml.Serialization.XmlElementAttribute("GovLength", Order=0)]
        public int GovLength { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Mpeg4Profile", Order=1)]
        public Mpeg4Profile Mpeg4Profile { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IPAddress
    {
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=0)]
        public IPType Type { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv4Address", Order=1)]
        public string IPv4Address { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv6Address", Order=2)]
        public string IPv6Address { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class MulticastConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Address", Order=0)]
        public IPAddress Address { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Port", Order=1)]
        public int Port { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("TTL", Order=2)]
        public int TTL { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AutoStart", Order=3)]
        public bool AutoStart { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoSource
    {
        [System.Xml.Serialization.XmlElementAttribute("Framerate", Order=0)]
        public float Framerate { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Resolution", Order=1)]
        public VideoResolution Resolution { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Imaging", Order=2)]
        public ImagingSettings Imaging { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioSource
    {
        [System.Xml.Serialization.XmlElementAttribute("Channels", Order=0)]
        public int Channels { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioOutput
    {
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoOutput
    {
        [System.Xml.Serialization.XmlElementAttribute("Layout", Order=0)]
        public Layout Layout { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Resolution", Order=1)]
        public VideoResolution Resolution { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RefreshRate", Order=2)]
        public float RefreshRate { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RefreshRateSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AspectRatio", Order=3)]
        public float AspectRatio { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AspectRatioSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Layout
    {
        [System.Xml.Serialization.XmlElementAttribute("PaneLayout", Order=0)]
        public PaneLayout[] PaneLayout { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PaneLayout
    {
        [System.Xml.Serialization.XmlElementAttribute("Pane", Order=0)]
        public string Pane { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Area", Order=1)]
        public Rectangle Area { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Rectangle
    {
        [System.Xml.Serialization.XmlAttributeAttribute("bottom")]
        public float bottom { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool bottomSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("top")]
        public float top { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool topSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("right")]
        public float right { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool rightSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("left")]
        public float left { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool leftSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ImagingSettings
    {
        [System.Xml.Serialization.XmlElementAttribute("Brightness", Order=0)]
        public float Brightness { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BrightnessSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ColorSaturation", Order=1)]
        public float ColorSaturation { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ColorSaturationSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Contrast", Order=2)]
        public float Contrast { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ContrastSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IrCutFilter", Order=3)]
        public IrCutFilterMode IrCutFilter { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IrCutFilterSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Sharpness", Order=4)]
        public float Sharpness { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SharpnessSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ImagingSettings20
    {
        [System.Xml.Serialization.XmlElementAttribute("Brightness", Order=0)]
        public float Brightness { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BrightnessSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ColorSaturation", Order=1)]
        public float ColorSaturation { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ColorSaturationSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Contrast", Order=2)]
        public float Contrast { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ContrastSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IrCutFilter", Order=3)]
        public IrCutFilterMode IrCutFilter { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IrCutFilterSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Sharpness", Order=4)]
        public float Sharpness { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SharpnessSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Focus", Order=5)]
        public FocusConfiguration20 Focus { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class FocusConfiguration20
    {
        [System.Xml.Serialization.XmlElementAttribute("AutoFocusMode", Order=0)]
        public AutoFocusMode AutoFocusMode { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DefaultSpeed", Order=1)]
        public float DefaultSpeed { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DefaultSpeedSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("NearLimit", Order=2)]
        public float NearLimit { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NearLimitSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("FarLimit", Order=3)]
        public float FarLimit { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FarLimitSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoSourceConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SourceToken", Order=2)]
        public string SourceToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Bounds", Order=3)]
        public IntRectangle Bounds { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("ViewMode")]
        public string ViewMode { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioSourceConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SourceToken", Order=2)]
        public string SourceToken { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoEncoderConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Encoding", Order=2)]
        public VideoEncoding Encoding { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Resolution", Order=3)]
        public VideoResolution Resolution { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Quality", Order=4)]
        public float Quality { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RateControl", Order=5)]
        public VideoRateControl RateControl { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MPEG4", Order=6)]
        public Mpeg4Configuration MPEG4 { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("H264", Order=7)]
        public H264Configuration H264 { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Multicast", Order=8)]
        public MulticastConfiguration Multicast { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SessionTimeout", Order=9)]
        public string SessionTimeout { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("GuaranteedFrameRate")]
        public bool GuaranteedFrameRate { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GuaranteedFrameRateSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioEncoderConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Encoding", Order=2)]
        public AudioEncoding Encoding { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Bitrate", Order=3)]
        public int Bitrate { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SampleRate", Order=4)]
        public int SampleRate { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Multicast", Order=5)]
        public MulticastConfiguration Multicast { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SessionTimeout", Order=6)]
        public string SessionTimeout { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoAnalyticsConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class MetadataConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PTZStatus", Order=2)]
        public PTZFilter PTZStatus { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Analytics", Order=3)]
        public bool Analytics { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AnalyticsSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Multicast", Order=4)]
        public MulticastConfiguration Multicast { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SessionTimeout", Order=5)]
        public string SessionTimeout { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZFilter
    {
        [System.Xml.Serialization.XmlElementAttribute("Status", Order=0)]
        public bool Status { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Position", Order=1)]
        public bool Position { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioOutputConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("OutputToken", Order=2)]
        public string OutputToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SendPrimacy", Order=3)]
        public string SendPrimacy { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("OutputLevel", Order=4)]
        public int OutputLevel { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioDecoderConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("NodeToken", Order=2)]
        public string NodeToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DefaultAbsolutePantTiltPositionSpace", Order=3)]
        public string DefaultAbsolutePantTiltPositionSpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DefaultAbsoluteZoomPositionSpace", Order=4)]
        public string DefaultAbsoluteZoomPositionSpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DefaultRelativePanTiltTranslationSpace", Order=5)]
        public string DefaultRelativePanTiltTranslationSpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DefaultRelativeZoomTranslationSpace", Order=6)]
        public string DefaultRelativeZoomTranslationSpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DefaultContinuousPanTiltVelocitySpace", Order=7)]
        public string DefaultContinuousPanTiltVelocitySpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DefaultContinuousZoomVelocitySpace", Order=8)]
        public string DefaultContinuousZoomVelocitySpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DefaultPTZSpeed", Order=9)]
        public PTZSpeed DefaultPTZSpeed { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DefaultPTZTimeout", Order=10)]
        public string DefaultPTZTimeout { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PanTiltLimits", Order=11)]
        public PanTiltLimits PanTiltLimits { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ZoomLimits", Order=12)]
        public ZoomLimits ZoomLimits { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PanTiltLimits
    {
        [System.Xml.Serialization.XmlElementAttribute("Range", Order=0)]
        public Space2DDescription Range { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ZoomLimits
    {
        [System.Xml.Serialization.XmlElementAttribute("Range", Order=0)]
        public Space1DDescription Range { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Space2DDescription
    {
        [System.Xml.Serialization.XmlElementAttribute("URI", Order=0)]
        public string URI { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("XRange", Order=1)]
        public FloatRange XRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("YRange", Order=2)]
        public FloatRange YRange { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Space1DDescription
    {
        [System.Xml.Serialization.XmlElementAttribute("URI", Order=0)]
        public string URI { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("XRange", Order=1)]
        public FloatRange XRange { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Vector2D
    {
        [System.Xml.Serialization.XmlAttributeAttribute("x")]
        public float x { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("y")]
        public float y { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("space")]
        public string space { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Vector1D
    {
        [System.Xml.Serialization.XmlAttributeAttribute("x")]
        public float x { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("space")]
        public string space { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZVector
    {
        [System.Xml.Serialization.XmlElementAttribute("PanTilt", Order=0)]
        public Vector2D PanTilt { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Zoom", Order=1)]
        public Vector1D Zoom { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZSpeed
    {
        [System.Xml.Serialization.XmlElementAttribute("PanTilt", Order=0)]
        public Vector2D PanTilt { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Zoom", Order=1)]
        public Vector1D Zoom { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZStatus
    {
        [System.Xml.Serialization.XmlElementAttribute("Position", Order=0)]
        public PTZVector Position { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MoveStatus", Order=1)]
        public PTZMoveStatus MoveStatus { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Error", Order=2)]
        public string Error { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UtcTime", Order=3)]
        public System.DateTime UtcTime { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZMoveStatus
    {
        [System.Xml.Serialization.XmlElementAttribute("PanTilt", Order=0)]
        public MoveStatus PanTilt { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PanTiltSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Zoom", Order=1)]
        public MoveStatus Zoom { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ZoomSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZPreset
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PTZPosition", Order=1)]
        public PTZVector PTZPosition { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZNode
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SupportedPTZSpaces", Order=1)]
        public PTZSpaces SupportedPTZSpaces { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MaximumNumberOfPresets", Order=2)]
        public int MaximumNumberOfPresets { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("HomeSupported", Order=3)]
        public bool HomeSupported { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AuxiliaryCommands", Order=4)]
        public string[] AuxiliaryCommands { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("FixedHomePosition")]
        public bool FixedHomePosition { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedHomePositionSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZSpaces
    {
        [System.Xml.Serialization.XmlElementAttribute("AbsolutePanTiltPositionSpace", Order=0)]
        public Space2DDescription[] AbsolutePanTiltPositionSpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AbsoluteZoomPositionSpace", Order=1)]
        public Space1DDescription[] AbsoluteZoomPositionSpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RelativePanTiltTranslationSpace", Order=2)]
        public Space2DDescription[] RelativePanTiltTranslationSpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RelativeZoomTranslationSpace", Order=3)]
        public Space1DDescription[] RelativeZoomTranslationSpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ContinuousPanTiltVelocitySpace", Order=4)]
        public Space2DDescription[] ContinuousPanTiltVelocitySpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ContinuousZoomVelocitySpace", Order=5)]
        public Space1DDescription[] ContinuousZoomVelocitySpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PanTiltSpeedSpace", Order=6)]
        public Space1DDescription[] PanTiltSpeedSpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ZoomSpeedSpace", Order=7)]
        public Space1DDescription[] ZoomSpeedSpace { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("Spaces", Order=0)]
        public PTZSpaces Spaces { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PTZTimeout", Order=1)]
        public DurationRange PTZTimeout { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class DurationRange
    {
        [System.Xml.Serialization.XmlElementAttribute("Min", Order=0)]
        public string Min { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Max", Order=1)]
        public string Max { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PresetTour
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Status", Order=1)]
        public PTZPresetTourStatus Status { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AutoStart", Order=2)]
        public bool AutoStart { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZPresetTourStatus
    {
        [System.Xml.Serialization.XmlElementAttribute("State", Order=0)]
        public PTZPresetTourState State { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Profile
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("VideoSourceConfiguration", Order=1)]
        public VideoSourceConfiguration VideoSourceConfiguration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AudioSourceConfiguration", Order=2)]
        public AudioSourceConfiguration AudioSourceConfiguration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("VideoEncoderConfiguration", Order=3)]
        public VideoEncoderConfiguration VideoEncoderConfiguration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AudioEncoderConfiguration", Order=4)]
        public AudioEncoderConfiguration AudioEncoderConfiguration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("VideoAnalyticsConfiguration", Order=5)]
        public VideoAnalyticsConfiguration VideoAnalyticsConfiguration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PTZConfiguration", Order=6)]
        public PTZConfiguration PTZConfiguration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MetadataConfiguration", Order=7)]
        public MetadataConfiguration MetadataConfiguration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Extension", Order=8)]
        public ProfileExtension Extension { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("fixed")]
        public bool @fixed { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool fixedSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ProfileExtension
    {
        [System.Xml.Serialization.XmlElementAttribute("AudioOutputConfiguration", Order=0)]
        public AudioOutputConfiguration AudioOutputConfiguration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AudioDecoderConfiguration", Order=1)]
        public AudioDecoderConfiguration AudioDecoderConfiguration { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class StreamSetup
    {
        [System.Xml.Serialization.XmlElementAttribute("Stream", Order=0)]
        public StreamType Stream { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Transport", Order=1)]
        public Transport Transport { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Transport
    {
        [System.Xml.Serialization.XmlElementAttribute("Protocol", Order=0)]
        public TransportProtocol Protocol { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Tunnel", Order=1)]
        public Transport Tunnel { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class MediaUri
    {
        [System.Xml.Serialization.XmlElementAttribute("Uri", Order=0)]
        public string Uri { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("InvalidAfterConnect", Order=1)]
        public bool InvalidAfterConnect { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("InvalidAfterReboot", Order=2)]
        public bool InvalidAfterReboot { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Timeout", Order=3)]
        public string Timeout { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoEncoder2Configuration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Encoding", Order=2)]
        public string Encoding { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Resolution", Order=3)]
        public VideoResolution2 Resolution { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RateControl", Order=4)]
        public VideoRateControl2 RateControl { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Multicast", Order=5)]
        public MulticastConfiguration Multicast { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Quality", Order=6)]
        public float Quality { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("GovLength")]
        public int GovLength { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GovLengthSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("Profile")]
        public string Profile { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoResolution2
    {
        [System.Xml.Serialization.XmlElementAttribute("Width", Order=0)]
        public int Width { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Height", Order=1)]
        public int Height { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoRateControl2
    {
        [System.Xml.Serialization.XmlElementAttribute("FrameRateLimit", Order=0)]
        public float FrameRateLimit { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("BitrateLimit", Order=1)]
        public int BitrateLimit { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("ConstantBitRate")]
        public bool ConstantBitRate { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConstantBitRateSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoEncoder2ConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("Encoding", Order=0)]
        public string Encoding { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("QualityRange", Order=1)]
        public FloatRange QualityRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ResolutionsAvailable", Order=2)]
        public VideoResolution2[] ResolutionsAvailable { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("BitrateRange", Order=3)]
        public IntRange BitrateRange { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("GovLengthRange")]
        public int[] GovLengthRange { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("FrameRatesSupported")]
        public float[] FrameRatesSupported { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("ProfilesSupported")]
        public string[] ProfilesSupported { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioEncoder2Configuration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Encoding", Order=2)]
        public string Encoding { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Multicast", Order=3)]
        public MulticastConfiguration Multicast { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Bitrate", Order=4)]
        public int Bitrate { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SampleRate", Order=5)]
        public int SampleRate { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioEncoder2ConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("Encoding", Order=0)]
        public string Encoding { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("BitrateList", Order=1)]
        public int[] BitrateList { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SampleRateList", Order=2)]
        public int[] SampleRateList { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoSourceConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("BoundsRange", Order=0)]
        public IntRectangleRange BoundsRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("VideoSourceTokensAvailable", Order=1)]
        public string[] VideoSourceTokensAvailable { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("MaximumNumberOfProfiles")]
        public int MaximumNumberOfProfiles { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaximumNumberOfProfilesSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IntRectangleRange
    {
        [System.Xml.Serialization.XmlElementAttribute("XRange", Order=0)]
        public IntRange XRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("YRange", Order=1)]
        public IntRange YRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("WidthRange", Order=2)]
        public IntRange WidthRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("HeightRange", Order=3)]
        public IntRange HeightRange { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoEncoderConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("QualityRange", Order=0)]
        public IntRange QualityRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("JPEG", Order=1)]
        public JpegOptions JPEG { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MPEG4", Order=2)]
        public Mpeg4Options MPEG4 { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("H264", Order=3)]
        public H264Options H264 { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class JpegOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("ResolutionsAvailable", Order=0)]
        public VideoResolution[] ResolutionsAvailable { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("FrameRateRange", Order=1)]
        public IntRange FrameRateRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("EncodingIntervalRange", Order=2)]
        public IntRange EncodingIntervalRange { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Mpeg4Options
    {
        [System.Xml.Serialization.XmlElementAttribute("ResolutionsAvailable", Order=0)]
        public VideoResolution[] ResolutionsAvailable { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("GovLengthRange", Order=1)]
        public IntRange GovLengthRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("FrameRateRange", Order=2)]
        public IntRange FrameRateRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("EncodingIntervalRange", Order=3)]
        public IntRange EncodingIntervalRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Mpeg4ProfilesSupported", Order=4)]
        public Mpeg4Profile[] Mpeg4ProfilesSupported { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class H264Options
    {
        [System.Xml.Serialization.XmlElementAttribute("ResolutionsAvailable", Order=0)]
        public VideoResolution[] ResolutionsAvailable { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("GovLengthRange", Order=1)]
        public IntRange GovLengthRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("FrameRateRange", Order=2)]
        public IntRange FrameRateRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("EncodingIntervalRange", Order=3)]
        public IntRange EncodingIntervalRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("H264ProfilesSupported", Order=4)]
        public H264Profile[] H264ProfilesSupported { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioSourceConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("InputTokensAvailable", Order=0)]
        public string[] InputTokensAvailable { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioEncoderConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("Options", Order=0)]
        public AudioEncoderConfigurationOption[] Options { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioEncoderConfigurationOption
    {
        [System.Xml.Serialization.XmlElementAttribute("Encoding", Order=0)]
        public AudioEncoding Encoding { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("BitrateList", Order=1)]
        public int[] BitrateList { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SampleRateList", Order=2)]
        public int[] SampleRateList { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class MetadataConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("PTZStatusFilterOptions", Order=0)]
        public PTZStatusFilterOptions PTZStatusFilterOptions { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZStatusFilterOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("PanTiltStatusSupported", Order=0)]
        public bool PanTiltStatusSupported { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ZoomStatusSupported", Order=1)]
        public bool ZoomStatusSupported { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioOutputConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("OutputTokensAvailable", Order=0)]
        public string[] OutputTokensAvailable { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SendPrimacyOptions", Order=1)]
        public string[] SendPrimacyOptions { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("OutputLevelRange", Order=2)]
        public IntRange OutputLevelRange { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioDecoderConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("AACDecOptions", Order=0)]
        public G711DecOptions AACDecOptions { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("G711DecOptions", Order=1)]
        public G711DecOptions G711DecOptions { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class G711DecOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("Bitrate", Order=0)]
        public int[] Bitrate { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SampleRateRange", Order=1)]
        public int[] SampleRateRange { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class OSDConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("VideoSourceConfigurationToken", Order=0)]
        public OSDReference VideoSourceConfigurationToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=1)]
        public string Type { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Position", Order=2)]
        public OSDPosConfiguration Position { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("TextString", Order=3)]
        public OSDTextConfiguration TextString { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class OSDReference
    {
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Text { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class OSDPosConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=0)]
        public string Type { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Pos", Order=1)]
        public Vector Pos { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Vector
    {
        [System.Xml.Serialization.XmlAttributeAttribute("x")]
        public float x { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool xSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("y")]
        public float y { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ySpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class OSDTextConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=0)]
        public string Type { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DateFormat", Order=1)]
        public string DateFormat { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("TimeFormat", Order=2)]
        public string TimeFormat { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PlainText", Order=3)]
        public string PlainText { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class OSDConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("MaximumNumberOfOSDs", Order=0)]
        public MaximumNumberOfOSDs MaximumNumberOfOSDs { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=1)]
        public string[] Type { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class MaximumNumberOfOSDs
    {
        [System.Xml.Serialization.XmlAttributeAttribute("Total")]
        public int Total { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Certificate
    {
        [System.Xml.Serialization.XmlElementAttribute("CertificateID", Order=0)]
        public string CertificateID { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Certificate", Order=1)]
        public BinaryData Certificate1 { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class BinaryData
    {
        [System.Xml.Serialization.XmlElementAttribute("Data", Order=0)]
        public byte[] Data { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("contentType")]
        public string contentType { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class CertificateStatus
    {
        [System.Xml.Serialization.XmlElementAttribute("CertificateID", Order=0)]
        public string CertificateID { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Status", Order=1)]
        public bool Status { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class CertificateWithPrivateKey
    {
        [System.Xml.Serialization.XmlElementAttribute("CertificateID", Order=0)]
        public string CertificateID { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Certificate", Order=1)]
        public BinaryData Certificate { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PrivateKey", Order=2)]
        public BinaryData PrivateKey { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class CertificateInformation
    {
        [System.Xml.Serialization.XmlElementAttribute("CertificateID", Order=0)]
        public string CertificateID { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IssuerDN", Order=1)]
        public string IssuerDN { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SubjectDN", Order=2)]
        public string SubjectDN { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class BackupFile
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Data", Order=1)]
        public AttachmentData Data { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AttachmentData
    {
        [System.Xml.Serialization.XmlElementAttribute("Include", Order=0)]
        public Include Include { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Include
    {
        [System.Xml.Serialization.XmlAttributeAttribute("href")]
        public string href { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class User
    {
        [System.Xml.Serialization.XmlElementAttribute("Username", Order=0)]
        public string Username { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Password", Order=1)]
        public string Password { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UserLevel", Order=2)]
        public UserLevel UserLevel { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class RemoteUser
    {
        [System.Xml.Serialization.XmlElementAttribute("Username", Order=0)]
        public string Username { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Password", Order=1)]
        public string Password { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseDerivedPassword", Order=2)]
        public bool UseDerivedPassword { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Scope
    {
        [System.Xml.Serialization.XmlElementAttribute("ScopeDef", Order=0)]
        public ScopeDefinition ScopeDef { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ScopeItem", Order=1)]
        public string ScopeItem { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkHost
    {
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=0)]
        public string Type { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv4Address", Order=1)]
        public string IPv4Address { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv6Address", Order=2)]
        public string IPv6Address { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DNSname", Order=3)]
        public string DNSname { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkProtocol
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public NetworkProtocolType Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Enabled", Order=1)]
        public bool Enabled { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Port", Order=2)]
        public int[] Port { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkInterface
    {
        [System.Xml.Serialization.XmlElementAttribute("Enabled", Order=0)]
        public bool Enabled { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Info", Order=1)]
        public NetworkInterfaceInfo Info { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Link", Order=2)]
        public NetworkInterfaceLink Link { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv4", Order=3)]
        public IPv4NetworkInterface IPv4 { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv6", Order=4)]
        public IPv6NetworkInterface IPv6 { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkInterfaceInfo
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("HwAddress", Order=1)]
        public string HwAddress { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MTU", Order=2)]
        public int MTU { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MTUSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IPv4NetworkInterface
    {
        [System.Xml.Serialization.XmlElementAttribute("Enabled", Order=0)]
        public bool Enabled { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Config", Order=1)]
        public IPv4Configuration Config { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IPv4Configuration
    {
        [System.Xml.Serialization.XmlElementAttribute("Manual", Order=0)]
        public PrefixedIPv4Address[] Manual { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("FromDHCP", Order=1)]
        public PrefixedIPv4Address FromDHCP { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DHCP", Order=2)]
        public bool DHCP { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PrefixedIPv4Address
    {
        [System.Xml.Serialization.XmlElementAttribute("Address", Order=0)]
        public string Address { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PrefixLength", Order=1)]
        public int PrefixLength { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkInterfaceSetConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Enabled", Order=0)]
        public bool Enabled { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnabledSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Link", Order=1)]
        public NetworkInterfaceConnectionSetting Link { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MTU", Order=2)]
        public int MTU { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MTUSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv4", Order=3)]
        public IPv4NetworkInterfaceSetConfiguration IPv4 { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv6", Order=4)]
        public IPv6NetworkInterfaceSetConfiguration IPv6 { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkInterfaceLink
    {
        [System.Xml.Serialization.XmlElementAttribute("AdminSettings", Order=0)]
        public NetworkInterfaceConnectionSetting AdminSettings { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("OperSettings", Order=1)]
        public NetworkInterfaceConnectionSetting OperSettings { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("InterfaceType", Order=2)]
        public int InterfaceType { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkInterfaceConnectionSetting
    {
        [System.Xml.Serialization.XmlElementAttribute("AutoNegotiation", Order=0)]
        public bool AutoNegotiation { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Speed", Order=1)]
        public int Speed { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Duplex", Order=2)]
        public Duplex Duplex { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IPv6NetworkInterface
    {
        [System.Xml.Serialization.XmlElementAttribute("Enabled", Order=0)]
        public bool Enabled { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Config", Order=1)]
        public IPv6Configuration Config { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IPv6Configuration
    {
        [System.Xml.Serialization.XmlElementAttribute("AcceptRouterAdvert", Order=0)]
        public bool AcceptRouterAdvert { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AcceptRouterAdvertSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DHCP", Order=1)]
        public IPv6DHCPConfiguration DHCP { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Manual", Order=2)]
        public PrefixedIPv6Address[] Manual { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("LinkLocal", Order=3)]
        public PrefixedIPv6Address[] LinkLocal { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("FromDHCP", Order=4)]
        public PrefixedIPv6Address[] FromDHCP { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("FromRA", Order=5)]
        public PrefixedIPv6Address[] FromRA { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IPv6NetworkInterfaceSetConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Enabled", Order=0)]
        public bool Enabled { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnabledSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AcceptRouterAdvert", Order=1)]
        public bool AcceptRouterAdvert { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AcceptRouterAdvertSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Manual", Order=2)]
        public PrefixedIPv6Address[] Manual { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DHCP", Order=3)]
        public IPv6DHCPConfiguration DHCP { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DHCPSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PrefixedIPv6Address
    {
        [System.Xml.Serialization.XmlElementAttribute("Address", Order=0)]
        public string Address { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PrefixLength", Order=1)]
        public int PrefixLength { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IPv4NetworkInterfaceSetConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Enabled", Order=0)]
        public bool Enabled { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnabledSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Manual", Order=1)]
        public PrefixedIPv4Address[] Manual { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DHCP", Order=2)]
        public bool DHCP { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DHCPSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkGateway
    {
        [System.Xml.Serialization.XmlElementAttribute("IPv4Address", Order=0)]
        public string[] IPv4Address { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv6Address", Order=1)]
        public string[] IPv6Address { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkZeroConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("InterfaceToken", Order=0)]
        public string InterfaceToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Enabled", Order=1)]
        public bool Enabled { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Addresses", Order=2)]
        public string[] Addresses { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class HostnameInformation
    {
        [System.Xml.Serialization.XmlElementAttribute("FromDHCP", Order=0)]
        public bool FromDHCP { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=1)]
        public string Name { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class DNSInformation
    {
        [System.Xml.Serialization.XmlElementAttribute("FromDHCP", Order=0)]
        public bool FromDHCP { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SearchDomain", Order=1)]
        public string[] SearchDomain { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DNSFromDHCP", Order=2)]
        public IPAddress[] DNSFromDHCP { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DNSManual", Order=3)]
        public IPAddress[] DNSManual { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NTPInformation
    {
        [System.Xml.Serialization.XmlElementAttribute("FromDHCP", Order=0)]
        public bool FromDHCP { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("NTPFromDHCP", Order=1)]
        public NetworkHost[] NTPFromDHCP { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("NTPManual", Order=2)]
        public NetworkHost[] NTPManual { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class DynamicDNSInformation
    {
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=0)]
        public string Type { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=1)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("TTL", Order=2)]
        public string TTL { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IPAddressFilter
    {
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=0)]
        public string Type { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv4Address", Order=1)]
        public PrefixedIPv4Address[] IPv4Address { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SystemDateTime
    {
        [System.Xml.Serialization.XmlElementAttribute("DateTimeType", Order=0)]
        public SetDateTimeType DateTimeType { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DaylightSavings", Order=1)]
        public bool DaylightSavings { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("TimeZone", Order=2)]
        public TimeZone1 TimeZone { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UTCDateTime", Order=3)]
        public DateTime1 UTCDateTime { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("LocalDateTime", Order=4)]
        public DateTime1 LocalDateTime { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("TimeZone", Namespace="http://www.onvif.org/ver10/schema")]
    public partial class TimeZone1
    {
        [System.Xml.Serialization.XmlElementAttribute("TZ", Order=0)]
        public string TZ { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("DateTime", Namespace="http://www.onvif.org/ver10/schema")]
    public partial class DateTime1
    {
        [System.Xml.Serialization.XmlElementAttribute("Time", Order=0)]
        public Time Time { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Date", Order=1)]
        public Date Date { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Time
    {
        [System.Xml.Serialization.XmlElementAttribute("Hour", Order=0)]
        public int Hour { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Minute", Order=1)]
        public int Minute { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Second", Order=2)]
        public int Second { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Date
    {
        [System.Xml.Serialization.XmlElementAttribute("Year", Order=0)]
        public int Year { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Month", Order=1)]
        public int Month { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Day", Order=2)]
        public int Day { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SystemLog
    {
        [System.Xml.Serialization.XmlElementAttribute("Binary", Order=0)]
        public AttachmentData Binary { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("String", Order=1)]
        public string String { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SupportInformation
    {
        [System.Xml.Serialization.XmlElementAttribute("Binary", Order=0)]
        public AttachmentData Binary { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("String", Order=1)]
        public string String { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SystemLogUriList
    {
        [System.Xml.Serialization.XmlElementAttribute("SystemLog", Order=0)]
        public SystemLogUri[] SystemLog { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SystemLogUri
    {
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=0)]
        public SystemLogType Type { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Uri", Order=1)]
        public string Uri { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class RelayOutput
    {
        [System.Xml.Serialization.XmlElementAttribute("Properties", Order=0)]
        public RelayOutputSettings Properties { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class RelayOutputSettings
    {
        [System.Xml.Serialization.XmlElementAttribute("Mode", Order=0)]
        public RelayMode Mode { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DelayTime", Order=1)]
        public string DelayTime { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IdleState", Order=2)]
        public RelayIdleState IdleState { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class DigitalInput
    {
        [System.Xml.Serialization.XmlAttributeAttribute("IdleState")]
        public string IdleState { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Dot1XConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Dot1XConfigurationToken", Order=0)]
        public string Dot1XConfigurationToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Identity", Order=1)]
        public string Identity { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AnonymousID", Order=2)]
        public string AnonymousID { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("EAPMethod", Order=3)]
        public int EAPMethod { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Dot11Capabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("TKIP", Order=0)]
        public bool TKIP { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ScanAvailableNetworks", Order=1)]
        public bool ScanAvailableNetworks { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MultipleConfiguration", Order=2)]
        public bool MultipleConfiguration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AdHocStationMode", Order=3)]
        public bool AdHocStationMode { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("WEP", Order=4)]
        public bool WEP { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Dot11Status
    {
        [System.Xml.Serialization.XmlElementAttribute("SSID", Order=0)]
        public byte[] SSID { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("BSSID", Order=1)]
        public string BSSID { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PairCipher", Order=2)]
        public string PairCipher { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("GroupCipher", Order=3)]
        public string GroupCipher { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SignalStrength", Order=4)]
        public string SignalStrength { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ActiveConfigAlias", Order=5)]
        public string ActiveConfigAlias { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Dot11AvailableNetworks
    {
        [System.Xml.Serialization.XmlElementAttribute("SSID", Order=0)]
        public byte[] SSID { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("BSSID", Order=1)]
        public string BSSID { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SignalStrength", Order=2)]
        public string SignalStrength { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Capabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("Analytics", Order=0)]
        public AnalyticsCapabilities Analytics { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Device", Order=1)]
        public DeviceCapabilities Device { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Events", Order=2)]
        public EventCapabilities Events { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Imaging", Order=3)]
        public ImagingCapabilities Imaging { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Media", Order=4)]
        public MediaCapabilities Media { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PTZ", Order=5)]
        public PTZCapabilities PTZ { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Extension", Order=6)]
        public CapabilitiesExtension Extension { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AnalyticsCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=0)]
        public string XAddr { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RuleSupport", Order=1)]
        public bool RuleSupport { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AnalyticsModuleSupport", Order=2)]
        public bool AnalyticsModuleSupport { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class DeviceCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=0)]
        public string XAddr { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Network", Order=1)]
        public NetworkCapabilities Network { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("System", Order=2)]
        public SystemCapabilities System { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IO", Order=3)]
        public IOCapabilities IO { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Security", Order=4)]
        public SecurityCapabilities Security { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("IPFilter", Order=0)]
        public bool IPFilter { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IPFilterSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ZeroConfiguration", Order=1)]
        public bool ZeroConfiguration { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ZeroConfigurationSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPVersion6", Order=2)]
        public bool IPVersion6 { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IPVersion6Specified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DynDNS", Order=3)]
        public bool DynDNS { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DynDNSSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SystemCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("DiscoveryResolve", Order=0)]
        public bool DiscoveryResolve { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DiscoveryBye", Order=1)]
        public bool DiscoveryBye { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RemoteDiscovery", Order=2)]
        public bool RemoteDiscovery { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SystemBackup", Order=3)]
        public bool SystemBackup { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SystemLogging", Order=4)]
        public bool SystemLogging { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("FirmwareUpgrade", Order=5)]
        public bool FirmwareUpgrade { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SupportedVersions", Order=6)]
        public OnvifVersion[] SupportedVersions { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IOCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("InputConnectors", Order=0)]
        public int InputConnectors { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InputConnectorsSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RelayOutputs", Order=1)]
        public int RelayOutputs { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RelayOutputsSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SecurityCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("TLS1.1", Order=0)]
        public bool TLS11 { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("TLS1.2", Order=1)]
        public bool TLS12 { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("OnboardKeyGeneration", Order=2)]
        public bool OnboardKeyGeneration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AccessPolicyConfig", Order=3)]
        public bool AccessPolicyConfig { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("X509Token", Order=4)]
        public bool X509Token { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SAMLToken", Order=5)]
        public bool SAMLToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("KerberosToken", Order=6)]
        public bool KerberosToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RELToken", Order=7)]
        public bool RELToken { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class EventCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=0)]
        public string XAddr { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("WSSubscriptionPolicySupport", Order=1)]
        public bool WSSubscriptionPolicySupport { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("WSPullPointSupport", Order=2)]
        public bool WSPullPointSupport { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("WSPausableSubscriptionManagerInterfaceSupport", Order=3)]
        public bool WSPausableSubscriptionManagerInterfaceSupport { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ImagingCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=0)]
        public string XAddr { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class MediaCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=0)]
        public string XAddr { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("StreamingCapabilities", Order=1)]
        public RealTimeStreamingCapabilities StreamingCapabilities { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class RealTimeStreamingCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("RTPMulticast", Order=0)]
        public bool RTPMulticast { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RTPMulticastSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RTP_TCP", Order=1)]
        public bool RTP_TCP { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RTP_TCPSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RTP_RTSP_TCP", Order=2)]
        public bool RTP_RTSP_TCP { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RTP_RTSP_TCPSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=0)]
        public string XAddr { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class CapabilitiesExtension
    {
        [System.Xml.Serialization.XmlElementAttribute("DeviceIO", Order=0)]
        public DeviceIOCapabilities DeviceIO { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Recording", Order=1)]
        public RecordingCapabilities Recording { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Search", Order=2)]
        public SearchCapabilities Search { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Replay", Order=3)]
        public ReplayCapabilities Replay { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class DeviceIOCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=0)]
        public string XAddr { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("VideoSources", Order=1)]
        public int VideoSources { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("VideoOutputs", Order=2)]
        public int VideoOutputs { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AudioSources", Order=3)]
        public int AudioSources { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AudioOutputs", Order=4)]
        public int AudioOutputs { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RelayOutputs", Order=5)]
        public int RelayOutputs { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class RecordingCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=0)]
        public string XAddr { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SearchCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=0)]
        public string XAddr { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MetadataSearch", Order=1)]
        public bool MetadataSearch { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ReplayCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=0)]
        public string XAddr { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class OnvifVersion
    {
        [System.Xml.Serialization.XmlElementAttribute("Major", Order=0)]
        public int Major { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Minor", Order=1)]
        public int Minor { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ServiceCapabilities
    {
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=0)]
        public System.Xml.XmlElement Any { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SerialPort
    {
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SerialPortConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=0)]
        public string Type { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("BaudRate", Order=1)]
        public int BaudRate { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("CharacterLength", Order=2)]
        public int CharacterLength { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("StopBit", Order=3)]
        public float StopBit { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class RelayOutputOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("Mode", Order=0)]
        public RelayMode[] Mode { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DelayTimes", Order=1)]
        public string DelayTimes { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Discrete", Order=2)]
        public bool Discrete { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DiscreteSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class MediaAttributes
    {
        [System.Xml.Serialization.XmlElementAttribute("RecordingToken", Order=0)]
        public string RecordingToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("From", Order=1)]
        public System.DateTime From { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Until", Order=2)]
        public System.DateTime Until { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class StorageConfigurationData
    {
        [System.Xml.Serialization.XmlElementAttribute("LocalPath", Order=0)]
        public string LocalPath { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("StorageUri", Order=1)]
        public string StorageUri { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("type")]
        public string type { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.w3.org/2005/08/addressing")]
    public partial class EndpointReferenceType
    {
        [System.Xml.Serialization.XmlElementAttribute("Address", Order=0)]
        public AttributedURIType Address { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.w3.org/2005/08/addressing")]
    public partial class AttributedURIType
    {
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Text { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2")]
    public partial class TopicExpressionType
    {
        [System.Xml.Serialization.XmlAttributeAttribute("Dialect")]
        public string Dialect { get; set; }
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=1)]
        public System.Xml.XmlNode[] Any { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2")]
    public partial class FilterType
    {
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=0)]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2")]
    public partial class NotificationMessageHolderType
    {
        [System.Xml.Serialization.XmlElementAttribute("SubscriptionReference", Order=0)]
        public EndpointReferenceType SubscriptionReference { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Topic", Order=1)]
        public TopicExpressionType Topic { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ProducerReference", Order=2)]
        public EndpointReferenceType ProducerReference { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Message", Order=3)]
        public NotificationMessageHolderTypeMessage Message { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2")]
    public partial class NotificationMessageHolderTypeMessage
    {
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=0)]
        public System.Xml.XmlElement Any { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum CapabilityCategory
    {
        [System.Xml.Serialization.XmlEnumAttribute("All")]
        All,
        [System.Xml.Serialization.XmlEnumAttribute("Analytics")]
        Analytics,
        [System.Xml.Serialization.XmlEnumAttribute("Device")]
        Device,
        [System.Xml.Serialization.XmlEnumAttribute("Events")]
        Events,
        [System.Xml.Serialization.XmlEnumAttribute("Imaging")]
        Imaging,
        [System.Xml.Serialization.XmlEnumAttribute("Media")]
        Media,
        [System.Xml.Serialization.XmlEnumAttribute("PTZ")]
        PTZ,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum StreamType
    {
        [System.Xml.Serialization.XmlEnumAttribute("RTP-Unicast")]
        RTPUnicast,
        [System.Xml.Serialization.XmlEnumAttribute("RTP-Multicast")]
        RTPMulticast,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum TransportProtocol
    {
        [System.Xml.Serialization.XmlEnumAttribute("UDP")]
        UDP,
        [System.Xml.Serialization.XmlEnumAttribute("TCP")]
        TCP,
        [System.Xml.Serialization.XmlEnumAttribute("RTSP")]
        RTSP,
        [System.Xml.Serialization.XmlEnumAttribute("HTTP")]
        HTTP,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum VideoEncoding
    {
        [System.Xml.Serialization.XmlEnumAttribute("JPEG")]
        JPEG,
        [System.Xml.Serialization.XmlEnumAttribute("MPEG4")]
        MPEG4,
        [System.Xml.Serialization.XmlEnumAttribute("H264")]
        H264,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum AudioEncoding
    {
        [System.Xml.Serialization.XmlEnumAttribute("G711")]
        G711,
        [System.Xml.Serialization.XmlEnumAttribute("G726")]
        G726,
        [System.Xml.Serialization.XmlEnumAttribute("AAC")]
        AAC,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum H264Profile
    {
        [System.Xml.Serialization.XmlEnumAttribute("Baseline")]
        Baseline,
        [System.Xml.Serialization.XmlEnumAttribute("Main")]
        Main,
        [System.Xml.Serialization.XmlEnumAttribute("Extended")]
        Extended,
        [System.Xml.Serialization.XmlEnumAttribute("High")]
        High,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum Mpeg4Profile
    {
        [System.Xml.Serialization.XmlEnumAttribute("SP")]
        SP,
        [System.Xml.Serialization.XmlEnumAttribute("ASP")]
        ASP,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum SetDateTimeType
    {
        [System.Xml.Serialization.XmlEnumAttribute("Manual")]
        Manual,
        [System.Xml.Serialization.XmlEnumAttribute("NTP")]
        NTP,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum RelayMode
    {
        [System.Xml.Serialization.XmlEnumAttribute("Monostable")]
        Monostable,
        [System.Xml.Serialization.XmlEnumAttribute("Bistable")]
        Bistable,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum RelayIdleState
    {
        [System.Xml.Serialization.XmlEnumAttribute("closed")]
        closed,
        [System.Xml.Serialization.XmlEnumAttribute("open")]
        open,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum RelayLogicalState
    {
        [System.Xml.Serialization.XmlEnumAttribute("active")]
        active,
        [System.Xml.Serialization.XmlEnumAttribute("inactive")]
        inactive,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum DiscoveryMode
    {
        [System.Xml.Serialization.XmlEnumAttribute("Discoverable")]
        Discoverable,
        [System.Xml.Serialization.XmlEnumAttribute("NonDiscoverable")]
        NonDiscoverable,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum UserLevel
    {
        [System.Xml.Serialization.XmlEnumAttribute("Administrator")]
        Administrator,
        [System.Xml.Serialization.XmlEnumAttribute("Operator")]
        Operator,
        [System.Xml.Serialization.XmlEnumAttribute("User")]
        User,
        [System.Xml.Serialization.XmlEnumAttribute("Anonymous")]
        Anonymous,
        [System.Xml.Serialization.XmlEnumAttribute("Extended")]
        Extended,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum ScopeDefinition
    {
        [System.Xml.Serialization.XmlEnumAttribute("Fixed")]
        Fixed,
        [System.Xml.Serialization.XmlEnumAttribute("Configurable")]
        Configurable,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum IPType
    {
        [System.Xml.Serialization.XmlEnumAttribute("IPv4")]
        IPv4,
        [System.Xml.Serialization.XmlEnumAttribute("IPv6")]
        IPv6,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum Duplex
    {
        [System.Xml.Serialization.XmlEnumAttribute("Full")]
        Full,
        [System.Xml.Serialization.XmlEnumAttribute("Half")]
        Half,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum IPv6DHCPConfiguration
    {
        [System.Xml.Serialization.XmlEnumAttribute("Auto")]
        Auto,
        [System.Xml.Serialization.XmlEnumAttribute("Stateful")]
        Stateful,
        [System.Xml.Serialization.XmlEnumAttribute("Stateless")]
        Stateless,
        [System.Xml.Serialization.XmlEnumAttribute("Off")]
        Off,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum NetworkProtocolType
    {
        [System.Xml.Serialization.XmlEnumAttribute("HTTP")]
        HTTP,
        [System.Xml.Serialization.XmlEnumAttribute("HTTPS")]
        HTTPS,
        [System.Xml.Serialization.XmlEnumAttribute("RTSP")]
        RTSP,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum MoveStatus
    {
        [System.Xml.Serialization.XmlEnumAttribute("IDLE")]
        IDLE,
        [System.Xml.Serialization.XmlEnumAttribute("MOVING")]
        MOVING,
        [System.Xml.Serialization.XmlEnumAttribute("UNKNOWN")]
        UNKNOWN,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum FactoryDefaultType
    {
        [System.Xml.Serialization.XmlEnumAttribute("Hard")]
        Hard,
        [System.Xml.Serialization.XmlEnumAttribute("Soft")]
        Soft,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum SystemLogType
    {
        [System.Xml.Serialization.XmlEnumAttribute("System")]
        System,
        [System.Xml.Serialization.XmlEnumAttribute("Access")]
        Access,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum IrCutFilterMode
    {
        [System.Xml.Serialization.XmlEnumAttribute("ON")]
        ON,
        [System.Xml.Serialization.XmlEnumAttribute("OFF")]
        OFF,
        [System.Xml.Serialization.XmlEnumAttribute("AUTO")]
        AUTO,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum AutoFocusMode
    {
        [System.Xml.Serialization.XmlEnumAttribute("AUTO")]
        AUTO,
        [System.Xml.Serialization.XmlEnumAttribute("MANUAL")]
        MANUAL,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum PTZPresetTourState
    {
        [System.Xml.Serialization.XmlEnumAttribute("Idle")]
        Idle,
        [System.Xml.Serialization.XmlEnumAttribute("Touring")]
        Touring,
        [System.Xml.Serialization.XmlEnumAttribute("Paused")]
        Paused,
        [System.Xml.Serialization.XmlEnumAttribute("Extended")]
        Extended,
    }

}
