// Stands in, with Generated/, for the svcutil ONVIF proxy (devicemgmt, deviceio, ptz and event wsdl,
// onvif.xsd): the data types and message members that 019 ONVIFUnitDriver's unit, driver and
// capability readers use and gen/types.txt does not list. Members added to generated classes are
// ordered after theirs. ONVIF names and namespaces as the schemas give them.
namespace OnvifServicesLatest
{
    public partial class IOCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("Extension", Order=2)]
        public IOCapabilitiesExtension Extension { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IOCapabilitiesExtension
    {
        /// <summary>
        /// Auxiliary has no AuxiliarySpecified flag here, so it is always written, false included,
        /// though the schema makes the element optional; the schema's open xs:any content is not
        /// declared either.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Auxiliary", Order=0)]
        public bool Auxiliary { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AuxiliaryCommands", Order=1)]
        public string[] AuxiliaryCommands { get; set; }
    }
}

namespace OnvifServicesLatest.Device
{
    public partial class SendAuxiliaryCommand
    {
        [System.Xml.Serialization.XmlElementAttribute("AuxiliaryCommand", Order=0)]
        public string AuxiliaryCommand { get; set; }
    }

    public partial class SendAuxiliaryCommandResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("AuxiliaryCommandResponse", Order=0)]
        public string AuxiliaryCommandResponse { get; set; }
    }

    public partial class StartFirmwareUpgradeResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("UploadUri", Order=0)]
        public string UploadUri { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UploadDelay", Order=1)]
        public string UploadDelay { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ExpectedDownTime", Order=2)]
        public string ExpectedDownTime { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute("Capabilities", Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class DeviceServiceCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("System", Order=0)]
        public SystemCapabilities1 System { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Misc", Order=1)]
        public MiscCapabilities Misc { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("SystemCapabilities", Namespace="http://www.onvif.org/ver10/device/wsdl")]
    public partial class SystemCapabilities1
    {
        /// <summary>
        /// Only HttpFirmwareUpgrade is declared out of the device service's many system capability
        /// attributes, and XmlSerializer skips the other attributes a reply carries.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("HttpFirmwareUpgrade")]
        public bool HttpFirmwareUpgrade { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HttpFirmwareUpgradeSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl")]
    public partial class MiscCapabilities
    {
        [System.Xml.Serialization.XmlAttributeAttribute("AuxiliaryCommands")]
        public string[] AuxiliaryCommands { get; set; }
    }
}

namespace OnvifServicesLatest.DeviceIO
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("Capabilities", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute("Capabilities", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class Capabilities1
    {
        /// <summary>
        /// Only two of the DeviceIO capability attributes are declared here. With no Specified
        /// flags, an absent count reads as 0, and both counts are always written when serialized.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("RelayOutputs")]
        public int RelayOutputs { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("DigitalInputs")]
        public int DigitalInputs { get; set; }
    }
}

namespace OnvifServicesLatest.PTZ
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute("Capabilities", Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class Capabilities
    {
        [System.Xml.Serialization.XmlAttributeAttribute("GetCompatibleConfigurations")]
        public bool GetCompatibleConfigurations { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GetCompatibleConfigurationsSpecified { get; set; }
    }
}

namespace OnvifServicesLatest.Event
{
    public partial class GetEventPropertiesResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("TopicNamespaceLocation", Order=0)]
        public string[] TopicNamespaceLocation { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("FixedTopicSet", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=1)]
        public bool FixedTopicSet { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("TopicSet", Namespace="http://docs.oasis-open.org/wsn/t-1", Order=2)]
        public TopicSetType TopicSet { get; set; }
    }
}

namespace OnvifServicesLatest.Media
{
    [System.Xml.Serialization.XmlRootAttribute("Capabilities", Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class Capabilities
    {
    }
}

namespace OnvifServicesLatest.Media2
{
    [System.Xml.Serialization.XmlRootAttribute("Capabilities", Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class Capabilities2
    {
    }
}
