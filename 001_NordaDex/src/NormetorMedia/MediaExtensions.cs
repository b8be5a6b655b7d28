using OnvifServicesLatest;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;

namespace NordaDex.NormetorMedia
{
    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(IsWrapped = false)]
    public class GetVideoAnalyticsConfigurationsResponse
    {

        [MessageBodyMemberAttribute(Name = "GetVideoAnalyticsConfigurationsResponse", Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)]
        [XmlArrayItemAttribute("Configurations", IsNullable = false)]
        public VideoAnalyticsConfiguration[]
            GetVideoAnalyticsConfigurationsResponse1;
        public GetVideoAnalyticsConfigurationsResponse()
        {
        }
        public GetVideoAnalyticsConfigurationsResponse(VideoAnalyticsConfiguration[] GetVideoAnalyticsConfigurationsResponse1)
        {
            this.GetVideoAnalyticsConfigurationsResponse1 = GetVideoAnalyticsConfigurationsResponse1;
        }
    }

    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(IsWrapped = false)]
    public class GetMetadataConfigurationsResponse
    {

        [MessageBodyMemberAttribute(Name = "GetMetadataConfigurationsResponse", Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)]
        [XmlArrayItemAttribute("Configurations", IsNullable = false)]
        public MetadataConfiguration[] GetMetadataConfigurationsResponse1;
        public GetMetadataConfigurationsResponse()
        {
        }
        public GetMetadataConfigurationsResponse(MetadataConfiguration[] GetMetadataConfigurationsResponse1)
        {
            this.GetMetadataConfigurationsResponse1 = GetMetadataConfigurationsResponse1;
        }
    }
    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(IsWrapped = false)]
    public class GetAudioOutputConfigurationsResponse
    {

        [MessageBodyMemberAttribute(Name = "GetAudioOutputConfigurationsResponse", Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)]
        [XmlArrayItemAttribute("Configurations", IsNullable = false)]
        public AudioOutputConfiguration[] GetAudioOutputConfigurationsResponse1;
        public GetAudioOutputConfigurationsResponse()
        {
        }
        public GetAudioOutputConfigurationsResponse(AudioOutputConfiguration[] GetAudioOutputConfigurationsResponse1)
        {
            this.GetAudioOutputConfigurationsResponse1 = GetAudioOutputConfigurationsResponse1;
        }
    }

    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(IsWrapped = false)]
    public class GetAudioDecoderConfigurationsResponse
    {

        [MessageBodyMemberAttribute(Name = "GetAudioDecoderConfigurationsResponse", Namespace = "http://www.onvif.org/ver10/media/wsdl", Order = 0)]
        [XmlArrayItemAttribute("Configurations", IsNullable = false)]
        public AudioDecoderConfiguration[] GetAudioDecoderConfigurationsResponse1;
        public GetAudioDecoderConfigurationsResponse()
        {
        }
        public GetAudioDecoderConfigurationsResponse(AudioDecoderConfiguration[] GetAudioDecoderConfigurationsResponse1)
        {
            this.GetAudioDecoderConfigurationsResponse1 = GetAudioDecoderConfigurationsResponse1;
        }
    }
}
