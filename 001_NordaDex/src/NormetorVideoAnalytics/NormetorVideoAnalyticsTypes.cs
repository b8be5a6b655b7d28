// The rest of the svcutil proxy of the vendor's video analytics WSDL that NormetorVideoAnalytics.cs
// holds the contract of: the channel, the messages and the window configuration the profiles carry.
// Written from the callers in this part, with only the members they use.
namespace NordaDex.NormetorVideoAnalytics
{
    /// <summary>
    /// Joins the NormetorVideoAnalytics contract with IClientChannel, so a ChannelFactory of this
    /// interface yields a proxy that both makes the calls and manages its own open, close and
    /// abort.
    /// </summary>
    public interface NormetorVideoAnalyticsChannel : NormetorVideoAnalytics, System.ServiceModel.IClientChannel { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NormetorWindowConfiguration : OnvifServicesLatest.ConfigurationEntity { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normetor.com/video_analytics/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.normetor.com/video_analytics/wsdl", IsNullable=false)]
    public partial class NormetorAddVideoAnalyticsConfigurationRequest
    {
        /// <summary>
        /// Written first: the token of the profile to change. When it is null no ProfileToken
        /// element is sent.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
        /// <summary>
        /// Written second, after ProfileToken as Order 1 requires: the token of the analytics
        /// configuration to add to that profile.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ConfigurationToken", Order=1)]
        public string ConfigurationToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorAddVideoAnalyticsConfigurationRequest1
    {
        /// <summary>
        /// The data type already ends in Request, so this message contract carries the suffix 1.
        /// IsWrapped=false makes the data type's element the whole body, with no extra wrapper.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorAddVideoAnalyticsConfigurationRequest", Namespace="http://www.normetor.com/video_analytics/wsdl", Order=0)]
        public NormetorAddVideoAnalyticsConfigurationRequest NormetorAddVideoAnalyticsConfigurationRequest;

        /// <summary>
        /// The parameterless constructor serves WCF; the second stores the given request as the
        /// body.
        /// </summary>
        public NormetorAddVideoAnalyticsConfigurationRequest1() { }
        public NormetorAddVideoAnalyticsConfigurationRequest1(NormetorAddVideoAnalyticsConfigurationRequest request) { this.NormetorAddVideoAnalyticsConfigurationRequest = request; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normetor.com/video_analytics/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.normetor.com/video_analytics/wsdl", IsNullable=false)]
    public partial class NormetorAddVideoAnalyticsConfigurationResponse { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorAddVideoAnalyticsConfigurationResponse1
    {
        /// <summary>
        /// The response type has no members. The call succeeds when it returns without a fault, and
        /// nothing is read from the reply.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorAddVideoAnalyticsConfigurationResponse", Namespace="http://www.normetor.com/video_analytics/wsdl", Order=0)]
        public NormetorAddVideoAnalyticsConfigurationResponse NormetorAddVideoAnalyticsConfigurationResponse;
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normetor.com/video_analytics/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.normetor.com/video_analytics/wsdl", IsNullable=false)]
    public partial class NormetorRemoveVideoAnalyticsConfigurationRequest { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorRemoveVideoAnalyticsConfigurationRequest1
    {
        /// <summary>
        /// NormetorRemoveVideoAnalyticsConfigurationRequest has no members, so the body is an empty
        /// element that names neither a profile nor a configuration.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorRemoveVideoAnalyticsConfigurationRequest", Namespace="http://www.normetor.com/video_analytics/wsdl", Order=0)]
        public NormetorRemoveVideoAnalyticsConfigurationRequest NormetorRemoveVideoAnalyticsConfigurationRequest;

        public NormetorRemoveVideoAnalyticsConfigurationRequest1() { }
        public NormetorRemoveVideoAnalyticsConfigurationRequest1(NormetorRemoveVideoAnalyticsConfigurationRequest request) { this.NormetorRemoveVideoAnalyticsConfigurationRequest = request; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normetor.com/video_analytics/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.normetor.com/video_analytics/wsdl", IsNullable=false)]
    public partial class NormetorRemoveVideoAnalyticsConfigurationResponse { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorRemoveVideoAnalyticsConfigurationResponse1
    {
        /// <summary>
        /// Empty reply: only a fault signals failure, and whatever the reply element holds is not
        /// kept.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorRemoveVideoAnalyticsConfigurationResponse", Namespace="http://www.normetor.com/video_analytics/wsdl", Order=0)]
        public NormetorRemoveVideoAnalyticsConfigurationResponse NormetorRemoveVideoAnalyticsConfigurationResponse;
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normetor.com/video_analytics/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.normetor.com/video_analytics/wsdl", IsNullable=false)]
    public partial class NormetorSetVideoAnalyticsConfigurationRequest { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorSetVideoAnalyticsConfigurationRequest1
    {
        /// <summary>
        /// NormetorSetVideoAnalyticsConfigurationRequest has no members, so this sends an empty
        /// element with no configuration in it.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorSetVideoAnalyticsConfigurationRequest", Namespace="http://www.normetor.com/video_analytics/wsdl", Order=0)]
        public NormetorSetVideoAnalyticsConfigurationRequest NormetorSetVideoAnalyticsConfigurationRequest;

        public NormetorSetVideoAnalyticsConfigurationRequest1() { }
        public NormetorSetVideoAnalyticsConfigurationRequest1(NormetorSetVideoAnalyticsConfigurationRequest request) { this.NormetorSetVideoAnalyticsConfigurationRequest = request; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normetor.com/video_analytics/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.normetor.com/video_analytics/wsdl", IsNullable=false)]
    public partial class NormetorSetVideoAnalyticsConfigurationResponse { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorSetVideoAnalyticsConfigurationResponse1
    {
        /// <summary>
        /// The response type is empty, so no data from the device's reply is kept.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorSetVideoAnalyticsConfigurationResponse", Namespace="http://www.normetor.com/video_analytics/wsdl", Order=0)]
        public NormetorSetVideoAnalyticsConfigurationResponse NormetorSetVideoAnalyticsConfigurationResponse;
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normetor.com/video_analytics/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.normetor.com/video_analytics/wsdl", IsNullable=false)]
    public partial class NormetorGetVideoAnalyticsConfigurationRequest { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorGetVideoAnalyticsConfigurationRequest1
    {
        /// <summary>
        /// The request body is an empty element, so no configuration token goes to the device.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorGetVideoAnalyticsConfigurationRequest", Namespace="http://www.normetor.com/video_analytics/wsdl", Order=0)]
        public NormetorGetVideoAnalyticsConfigurationRequest NormetorGetVideoAnalyticsConfigurationRequest;

        public NormetorGetVideoAnalyticsConfigurationRequest1() { }
        public NormetorGetVideoAnalyticsConfigurationRequest1(NormetorGetVideoAnalyticsConfigurationRequest request) { this.NormetorGetVideoAnalyticsConfigurationRequest = request; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normetor.com/video_analytics/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.normetor.com/video_analytics/wsdl", IsNullable=false)]
    public partial class NormetorGetVideoAnalyticsConfigurationResponse { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorGetVideoAnalyticsConfigurationResponse1
    {
        /// <summary>
        /// NormetorGetVideoAnalyticsConfigurationResponse has no members. XmlSerializer skips child
        /// elements it does not map, so no returned configuration content reaches the caller.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorGetVideoAnalyticsConfigurationResponse", Namespace="http://www.normetor.com/video_analytics/wsdl", Order=0)]
        public NormetorGetVideoAnalyticsConfigurationResponse NormetorGetVideoAnalyticsConfigurationResponse;
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normetor.com/video_analytics/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.normetor.com/video_analytics/wsdl", IsNullable=false)]
    public partial class NormetorGetVideoAnalyticsConfigurationsRequest { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorGetVideoAnalyticsConfigurationsRequest1
    {
        /// <summary>
        /// The request body is an empty element that passes no filter to the device.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorGetVideoAnalyticsConfigurationsRequest", Namespace="http://www.normetor.com/video_analytics/wsdl", Order=0)]
        public NormetorGetVideoAnalyticsConfigurationsRequest NormetorGetVideoAnalyticsConfigurationsRequest;

        public NormetorGetVideoAnalyticsConfigurationsRequest1() { }
        public NormetorGetVideoAnalyticsConfigurationsRequest1(NormetorGetVideoAnalyticsConfigurationsRequest request) { this.NormetorGetVideoAnalyticsConfigurationsRequest = request; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="NormetorGetVideoAnalyticsConfigurationsResponse", WrapperNamespace="http://www.normetor.com/video_analytics/wsdl", IsWrapped=true)]
    public partial class NormetorGetVideoAnalyticsConfigurationsResponse { }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normetor.com/video_analytics/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.normetor.com/video_analytics/wsdl", IsNullable=false)]
    public partial class NormetorGetVideoAnalyticsConfigurationOptionsRequest { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorGetVideoAnalyticsConfigurationOptionsRequest1
    {
        /// <summary>
        /// The request body is an empty element that names no configuration.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorGetVideoAnalyticsConfigurationOptionsRequest", Namespace="http://www.normetor.com/video_analytics/wsdl", Order=0)]
        public NormetorGetVideoAnalyticsConfigurationOptionsRequest NormetorGetVideoAnalyticsConfigurationOptionsRequest;

        public NormetorGetVideoAnalyticsConfigurationOptionsRequest1() { }
        public NormetorGetVideoAnalyticsConfigurationOptionsRequest1(NormetorGetVideoAnalyticsConfigurationOptionsRequest request) { this.NormetorGetVideoAnalyticsConfigurationOptionsRequest = request; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.normetor.com/video_analytics/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.normetor.com/video_analytics/wsdl", IsNullable=false)]
    public partial class NormetorGetVideoAnalyticsConfigurationOptionsResponse { }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class NormetorGetVideoAnalyticsConfigurationOptionsResponse1
    {
        /// <summary>
        /// The options response type has no members, so the returned options are not kept; a call
        /// that returns without a fault only shows that the device answered.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NormetorGetVideoAnalyticsConfigurationOptionsResponse", Namespace="http://www.normetor.com/video_analytics/wsdl", Order=0)]
        public NormetorGetVideoAnalyticsConfigurationOptionsResponse NormetorGetVideoAnalyticsConfigurationOptionsResponse;
    }
}
