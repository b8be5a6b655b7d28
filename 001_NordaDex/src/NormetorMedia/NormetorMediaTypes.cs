// The rest of the svcutil proxy of the vendor's extended media WSDL that Media.cs holds the
// contract of: the channel, the vendor (Normetor*) messages and data types, and the standard
// messages whose generated names differ from OnvifServicesLatest.Media's. Written from the callers
// in this part, with only the members they use.
namespace NordaDex.NormetorMedia
{
    using OnvifServicesLatest;

    /// <summary>
    /// Joins the Media service contract with IClientChannel, so one object both makes the service
    /// calls and can be opened, closed or aborted as a WCF channel; a ChannelFactory of this
    /// interface hands out such objects.
    /// </summary>
    public interface MediaChannel : Media, System.ServiceModel.IClientChannel { }

    /// <summary>
    /// Serialized in the ONVIF schema namespace. An Encoding element is read by matching its text
    /// against the member names below, so any text other than JPEG2000 makes XmlSerializer throw
    /// while reading the message.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum NormetorVideoEncoding
    {
        /// <summary>
        /// This is the only member and it has the value 0, so an enum field that was never assigned
        /// still holds JPEG2000 and is written as JPEG2000.
        /// </summary>
        JPEG2000,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NormetorVideoEncoderConfiguration : ConfigurationEntity
    {
        /// <summary>
        /// The base ConfigurationEntity members are written first, then these elements in Order 0
        /// to 7. XmlSerializer requires an Order on every element member of a class once any member
        /// has one, so a new member here needs an Order too. Encoding is a value type and is always
        /// written, with JPEG2000 when it was left unset.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Encoding", Order=0)]
        public NormetorVideoEncoding Encoding { get; set; }
        /// <summary>
        /// Resolution, RateControl, JPEG2000EncoderSettings and Multicast are references: when one
        /// is null its element is left out of the request, and when the device sends no such
        /// element it stays null after reading.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Resolution", Order=1)]
        public VideoResolution Resolution { get; set; }
        /// <summary>
        /// A float has no Specified companion, so Quality is always sent. A configuration built
        /// without setting it sends 0, not an absent element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Quality", Order=2)]
        public float Quality { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RateControl", Order=3)]
        public VideoRateControl RateControl { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("JPEG2000EncoderSettings", Order=4)]
        public JPEG2000EncoderSettings JPEG2000EncoderSettings { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Multicast", Order=5)]
        public MulticastConfiguration Multicast { get; set; }
        /// <summary>
        /// Held as text and passed through unparsed in both directions, so the caller must supply
        /// it in the form the device expects.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("SessionTimeout", Order=6)]
        public string SessionTimeout { get; set; }
        /// <summary>
        /// On reading, child elements that match none of the named members are collected here. On
        /// writing, they are emitted after Multicast, because this member has Order 7.
        /// </summary>
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=7)]
        public System.Xml.XmlElement[] Any { get; set; }
        /// <summary>
        /// Gathers attributes on the configuration element that no other member maps, and writes
        /// them back out unchanged when the object is serialized again.
        /// </summary>
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class JPEG2000EncoderSettings
    {
        /// <summary>
        /// Scale and Translate are optional references that are omitted when null.
        /// DropOfFramesAllowed is a bool and is always written, as false when never set.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Scale", Order=0)]
        public Vector Scale { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Translate", Order=1)]
        public Vector Translate { get; set; }
        /// <summary>
        /// This class has no XmlAnyElement member, so any extra child element the device sends
        /// inside the JPEG2000 settings is dropped on reading and is not sent back on a later set.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("DropOfFramesAllowed", Order=2)]
        public bool DropOfFramesAllowed { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NormetorVideoEncoderConfigurationOptions
    {
        /// <summary>
        /// Both members are references. A device that leaves out QualityRange or JPEG2000 yields
        /// null here, so callers must check before reading the ranges.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("QualityRange", Order=0)]
        public IntRange QualityRange { get; set; }
        /// <summary>
        /// Holds the limits that values in JPEG2000EncoderSettings and Resolution are meant to be
        /// chosen from.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("JPEG2000", Order=1)]
        public JPEG2000Options JPEG2000 { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class JPEG2000Options
    {
        /// <summary>
        /// An XmlElement attribute on an array makes each resolution its own ResolutionsAvailable
        /// sibling element, with no wrapping list element. Three offered sizes arrive as three such
        /// elements and become an array of length 3.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ResolutionsAvailable", Order=0)]
        public VideoResolution[] ResolutionsAvailable { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("FrameRateRange", Order=1)]
        public IntRange FrameRateRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ScaleRange", Order=2)]
        public Space2DDescription ScaleRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("TranslateRange", Order=3)]
        public IntRectangleRange TranslateRange { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class CreateProfile
    {
        /// <summary>
        /// This anonymous type is itself the root element of the request body in the media WSDL
        /// namespace. Name, Token and Extension are written in that order, and any of them that is
        /// null is omitted.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        /// <summary>
        /// When left null, no Token element is sent.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Token", Order=1)]
        public string Token { get; set; }
        /// <summary>
        /// ProfileExtension2 is used as the Extension element's type.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Extension", Order=2)]
        public ProfileExtension2 Extension { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreateProfileRequest
    {
        /// <summary>
        /// IsWrapped=false means WCF adds no wrapper element of its own, so the CreateProfile
        /// object above is the whole body element.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateProfile", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public CreateProfile CreateProfile;

        /// <summary>
        /// The parameterless constructor lets WCF create the message object; the second one only
        /// fills the body member.
        /// </summary>
        public CreateProfileRequest() { }
        public CreateProfileRequest(CreateProfile CreateProfile) { this.CreateProfile = CreateProfile; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class CreateProfileResponse
    {
        /// <summary>
        /// The device's Profile is read from the single Profile child of the CreateProfileResponse
        /// element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Profile", Order=0)]
        public Profile Profile { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreateProfileResponse1
    {
        /// <summary>
        /// This unwrapped message exists so the contract can return the data type above. The "1"
        /// suffix avoids a clash with that type's name.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateProfileResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public CreateProfileResponse CreateProfileResponse;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetProfileResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetProfileResponse1
    {
        /// <summary>
        /// Here the wrapper comes from the message contract: WCF reads a GetProfileResponse element
        /// in the media WSDL namespace and takes its Profile child into this field.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Profile", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public Profile Profile;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetServiceCapabilitiesResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetServiceCapabilitiesResponse1
    {
        /// <summary>
        /// Fully qualified, so the Capabilities type comes from OnvifServicesLatest.Media whatever
        /// other Capabilities type the using directive brings into scope.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Capabilities", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public OnvifServicesLatest.Media.Capabilities Capabilities;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="AddVideoEncoderConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class AddVideoEncoderConfigurationResponse1 { }

    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveVideoEncoderConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class RemoveVideoEncoderConfigurationResponse1 { }

    [System.ServiceModel.MessageContractAttribute(WrapperName="AddVideoSourceConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class AddVideoSourceConfigurationResponse1 { }

    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveVideoSourceConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class RemoveVideoSourceConfigurationResponse1 { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class NormetorSetVideoSource { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorSetVideoSourceRequest
    {
        /// <summary>
        /// The NormetorSetVideoSource type has no members, so this request sends an empty
        /// NormetorSetVideoSource element and passes no source or token to the device.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorSetVideoSource", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public NormetorSetVideoSource NormetorSetVideoSource;

        /// <summary>
        /// The parameterless constructor serves WCF; the second one just stores the given body.
        /// </summary>
        public NormetorSetVideoSourceRequest() { }
        public NormetorSetVideoSourceRequest(NormetorSetVideoSource NormetorSetVideoSource) { this.NormetorSetVideoSource = NormetorSetVideoSource; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="NormetorSetVideoSourceResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class NormetorSetVideoSourceResponse { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class NormetorGetVideoEncoderConfigurations { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorGetVideoEncoderConfigurationsRequest
    {
        /// <summary>
        /// The body element has no children, so the device receives no filter and decides which
        /// configurations to return.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorGetVideoEncoderConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public NormetorGetVideoEncoderConfigurations NormetorGetVideoEncoderConfigurations;

        public NormetorGetVideoEncoderConfigurationsRequest() { }
        public NormetorGetVideoEncoderConfigurationsRequest(NormetorGetVideoEncoderConfigurations NormetorGetVideoEncoderConfigurations) { this.NormetorGetVideoEncoderConfigurations = NormetorGetVideoEncoderConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="NormetorGetVideoEncoderConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class NormetorGetVideoEncoderConfigurationsResponse
    {
        /// <summary>
        /// The field's own name never reaches the wire. Both attributes name the element
        /// Configurations, and each returned configuration is a separate Configurations element
        /// directly inside the wrapper.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public NormetorVideoEncoderConfiguration[] NormetorGetVideoEncoderConfigurationsResponse1;
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class NormetorGetCompatibleVideoEncoderConfigurations { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorGetCompatibleVideoEncoderConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorGetCompatibleVideoEncoderConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public NormetorGetCompatibleVideoEncoderConfigurations NormetorGetCompatibleVideoEncoderConfigurations;

        public NormetorGetCompatibleVideoEncoderConfigurationsRequest() { }
        public NormetorGetCompatibleVideoEncoderConfigurationsRequest(NormetorGetCompatibleVideoEncoderConfigurations NormetorGetCompatibleVideoEncoderConfigurations) { this.NormetorGetCompatibleVideoEncoderConfigurations = NormetorGetCompatibleVideoEncoderConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="NormetorGetCompatibleVideoEncoderConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class NormetorGetCompatibleVideoEncoderConfigurationsResponse
    {
        /// <summary>
        /// This is read exactly like the NormetorGetVideoEncoderConfigurationsResponse array:
        /// repeated Configurations elements inside a
        /// NormetorGetCompatibleVideoEncoderConfigurationsResponse wrapper, each becoming one array
        /// entry.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public NormetorVideoEncoderConfiguration[] NormetorGetCompatibleVideoEncoderConfigurationsResponse1;
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class NormetorGetVideoEncoderConfiguration
    {
        /// <summary>
        /// Names the one encoder configuration to fetch. A null token omits the element and sends
        /// an empty request.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ConfigurationToken", Order=0)]
        public string ConfigurationToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorGetVideoEncoderConfigurationRequest
    {
        /// <summary>
        /// The request is unwrapped, so the NormetorGetVideoEncoderConfiguration element is the
        /// whole body.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorGetVideoEncoderConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public NormetorGetVideoEncoderConfiguration NormetorGetVideoEncoderConfiguration;

        public NormetorGetVideoEncoderConfigurationRequest() { }
        public NormetorGetVideoEncoderConfigurationRequest(NormetorGetVideoEncoderConfiguration NormetorGetVideoEncoderConfiguration) { this.NormetorGetVideoEncoderConfiguration = NormetorGetVideoEncoderConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class NormetorGetVideoEncoderConfigurationResponse
    {
        /// <summary>
        /// The configuration the device returns. It is null when the response carries no
        /// Configuration element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=0)]
        public NormetorVideoEncoderConfiguration Configuration { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorGetVideoEncoderConfigurationResponse1
    {
        /// <summary>
        /// The device's reply element is read straight into this member, so its Configuration child
        /// is reached through one extra property step.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorGetVideoEncoderConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public NormetorGetVideoEncoderConfigurationResponse NormetorGetVideoEncoderConfigurationResponse;
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class NormetorSetVideoEncoderConfiguration
    {
        /// <summary>
        /// The whole configuration is sent, including the Any elements and AnyAttr attributes it
        /// holds, so an object read with the get call can be changed and sent back without losing
        /// vendor content the device added.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=0)]
        public NormetorVideoEncoderConfiguration Configuration { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorSetVideoEncoderConfigurationRequest
    {
        /// <summary>
        /// The body is the NormetorSetVideoEncoderConfiguration element with no added wrapper.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorSetVideoEncoderConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public NormetorSetVideoEncoderConfiguration NormetorSetVideoEncoderConfiguration;

        public NormetorSetVideoEncoderConfigurationRequest() { }
        public NormetorSetVideoEncoderConfigurationRequest(NormetorSetVideoEncoderConfiguration NormetorSetVideoEncoderConfiguration) { this.NormetorSetVideoEncoderConfiguration = NormetorSetVideoEncoderConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class NormetorSetVideoEncoderConfigurationResponse { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorSetVideoEncoderConfigurationResponse1
    {
        /// <summary>
        /// The response type has no members, so nothing is read back. A call that returns without a
        /// fault is the only sign that the device accepted the set.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorSetVideoEncoderConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public NormetorSetVideoEncoderConfigurationResponse NormetorSetVideoEncoderConfigurationResponse;
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class NormetorGetVideoEncoderConfigurationOptions
    {
        /// <summary>
        /// The token picks the configuration whose limits are asked for. When it is null the
        /// element is omitted.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ConfigurationToken", Order=0)]
        public string ConfigurationToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorGetVideoEncoderConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorGetVideoEncoderConfigurationOptions", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public NormetorGetVideoEncoderConfigurationOptions NormetorGetVideoEncoderConfigurationOptions;

        public NormetorGetVideoEncoderConfigurationOptionsRequest() { }
        public NormetorGetVideoEncoderConfigurationOptionsRequest(NormetorGetVideoEncoderConfigurationOptions NormetorGetVideoEncoderConfigurationOptions) { this.NormetorGetVideoEncoderConfigurationOptions = NormetorGetVideoEncoderConfigurationOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class NormetorGetVideoEncoderConfigurationOptionsResponse
    {
        /// <summary>
        /// A device that sends no Options element leaves this null.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Options", Order=0)]
        public NormetorVideoEncoderConfigurationOptions Options { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorGetVideoEncoderConfigurationOptionsResponse1
    {
        /// <summary>
        /// The reply element is taken as the whole body, and the options are reached through its
        /// Options member.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorGetVideoEncoderConfigurationOptionsResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public NormetorGetVideoEncoderConfigurationOptionsResponse NormetorGetVideoEncoderConfigurationOptionsResponse;
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class NormetorGetGuaranteedNumberOfVideoEncoderInstances
    {
        /// <summary>
        /// The token picks the configuration the instance counts are asked for. When it is null the
        /// element is omitted.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ConfigurationToken", Order=0)]
        public string ConfigurationToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorGetGuaranteedNumberOfVideoEncoderInstancesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorGetGuaranteedNumberOfVideoEncoderInstances", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public NormetorGetGuaranteedNumberOfVideoEncoderInstances NormetorGetGuaranteedNumberOfVideoEncoderInstances;

        public NormetorGetGuaranteedNumberOfVideoEncoderInstancesRequest() { }
        public NormetorGetGuaranteedNumberOfVideoEncoderInstancesRequest(NormetorGetGuaranteedNumberOfVideoEncoderInstances NormetorGetGuaranteedNumberOfVideoEncoderInstances) { this.NormetorGetGuaranteedNumberOfVideoEncoderInstances = NormetorGetGuaranteedNumberOfVideoEncoderInstances; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class NormetorGetGuaranteedNumberOfVideoEncoderInstancesResponse
    {
        /// <summary>
        /// TotalNumber is a non-nullable int without a Specified flag, so it is always written. A
        /// reply that lacks the element leaves it at 0.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("TotalNumber", Order=0)]
        public int TotalNumber { get; set; }
        /// <summary>
        /// The JPEG2000 count is only meaningful when JPEG2000Specified is true. An int cannot be
        /// absent, so a zero here may mean zero instances or no element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("JPEG2000", Order=1)]
        public int JPEG2000 { get; set; }
        /// <summary>
        /// XmlSerializer sets this flag to true when it reads a JPEG2000 element, and writes that
        /// element only while the flag is true. For example, a reply with TotalNumber 4 and no
        /// JPEG2000 element gives TotalNumber 4, JPEG2000 0 and JPEG2000Specified false.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool JPEG2000Specified { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorGetGuaranteedNumberOfVideoEncoderInstancesResponse1
    {
        /// <summary>
        /// The unwrapped reply element becomes the whole body, and the two counts above are read
        /// from it.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorGetGuaranteedNumberOfVideoEncoderInstancesResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public NormetorGetGuaranteedNumberOfVideoEncoderInstancesResponse NormetorGetGuaranteedNumberOfVideoEncoderInstancesResponse;
    }
}
