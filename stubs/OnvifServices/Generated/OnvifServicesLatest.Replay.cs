// Stands in for the svcutil proxy generated from the ONVIF WSDLs (namespace OnvifServicesLatest.Replay).
// Written by stubs/OnvifServices/gen/gen.py from what the callers use; do not edit by hand.
namespace OnvifServicesLatest.Replay
{
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver10/replay/wsdl", ConfigurationName="OnvifServicesLatest.Replay.ReplayPort")]
    public interface ReplayPort
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/replay/wsdl/GetReplayConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetReplayConfigurationResponse1 GetReplayConfiguration(GetReplayConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/replay/wsdl/GetReplayConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetReplayConfiguration(GetReplayConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetReplayConfigurationResponse1 EndGetReplayConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/replay/wsdl/GetReplayUri", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetReplayUriResponse1 GetReplayUri(GetReplayUriRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/replay/wsdl/GetReplayUri", ReplyAction="*")]
        System.IAsyncResult BeginGetReplayUri(GetReplayUriRequest request, System.AsyncCallback callback, object asyncState);

        GetReplayUriResponse1 EndGetReplayUri(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/replay/wsdl/GetServiceCapabilities", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetServiceCapabilitiesResponse1 GetServiceCapabilities(GetServiceCapabilitiesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/replay/wsdl/GetServiceCapabilities", ReplyAction="*")]
        System.IAsyncResult BeginGetServiceCapabilities(GetServiceCapabilitiesRequest request, System.AsyncCallback callback, object asyncState);

        GetServiceCapabilitiesResponse1 EndGetServiceCapabilities(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/replay/wsdl/SetReplayConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetReplayConfigurationResponse1 SetReplayConfiguration(SetReplayConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/replay/wsdl/SetReplayConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetReplayConfiguration(SetReplayConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetReplayConfigurationResponse1 EndSetReplayConfiguration(System.IAsyncResult result);

    }

    public interface ReplayPortChannel : ReplayPort, System.ServiceModel.IClientChannel { }

    public partial class ReplayPortClient : System.ServiceModel.ClientBase<ReplayPort>, ReplayPort
    {
        public ReplayPortClient() { }
        public ReplayPortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public GetReplayConfigurationResponse1 GetReplayConfiguration(GetReplayConfigurationRequest request) { return base.Channel.GetReplayConfiguration(request); }
        public System.IAsyncResult BeginGetReplayConfiguration(GetReplayConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetReplayConfiguration(request, callback, asyncState); }
        public GetReplayConfigurationResponse1 EndGetReplayConfiguration(System.IAsyncResult result) { return base.Channel.EndGetReplayConfiguration(result); }
        public GetReplayUriResponse1 GetReplayUri(GetReplayUriRequest request) { return base.Channel.GetReplayUri(request); }
        public System.IAsyncResult BeginGetReplayUri(GetReplayUriRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetReplayUri(request, callback, asyncState); }
        public GetReplayUriResponse1 EndGetReplayUri(System.IAsyncResult result) { return base.Channel.EndGetReplayUri(result); }
        public GetServiceCapabilitiesResponse1 GetServiceCapabilities(GetServiceCapabilitiesRequest request) { return base.Channel.GetServiceCapabilities(request); }
        public System.IAsyncResult BeginGetServiceCapabilities(GetServiceCapabilitiesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetServiceCapabilities(request, callback, asyncState); }
        public GetServiceCapabilitiesResponse1 EndGetServiceCapabilities(System.IAsyncResult result) { return base.Channel.EndGetServiceCapabilities(result); }
        public SetReplayConfigurationResponse1 SetReplayConfiguration(SetReplayConfigurationRequest request) { return base.Channel.SetReplayConfiguration(request); }
        public System.IAsyncResult BeginSetReplayConfiguration(SetReplayConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetReplayConfiguration(request, callback, asyncState); }
        public SetReplayConfigurationResponse1 EndSetReplayConfiguration(System.IAsyncResult result) { return base.Channel.EndSetReplayConfiguration(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/replay/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/replay/wsdl", IsNullable=false)]
    public partial class GetReplayConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetReplayConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetReplayConfiguration", Namespace="http://www.onvif.org/ver10/replay/wsdl", Order=0)]
        public GetReplayConfiguration GetReplayConfiguration;

        public GetReplayConfigurationRequest() { }
        public GetReplayConfigurationRequest(GetReplayConfiguration GetReplayConfiguration) { this.GetReplayConfiguration = GetReplayConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/replay/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/replay/wsdl", IsNullable=false)]
    public partial class GetReplayConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetReplayConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetReplayConfigurationResponse", Namespace="http://www.onvif.org/ver10/replay/wsdl", Order=0)]
        public GetReplayConfigurationResponse GetReplayConfigurationResponse;

        public GetReplayConfigurationResponse1() { }
        public GetReplayConfigurationResponse1(GetReplayConfigurationResponse value) { this.GetReplayConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/replay/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/replay/wsdl", IsNullable=false)]
    public partial class GetReplayUri
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetReplayUriRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetReplayUri", Namespace="http://www.onvif.org/ver10/replay/wsdl", Order=0)]
        public GetReplayUri GetReplayUri;

        public GetReplayUriRequest() { }
        public GetReplayUriRequest(GetReplayUri GetReplayUri) { this.GetReplayUri = GetReplayUri; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/replay/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/replay/wsdl", IsNullable=false)]
    public partial class GetReplayUriResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetReplayUriResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetReplayUriResponse", Namespace="http://www.onvif.org/ver10/replay/wsdl", Order=0)]
        public GetReplayUriResponse GetReplayUriResponse;

        public GetReplayUriResponse1() { }
        public GetReplayUriResponse1(GetReplayUriResponse value) { this.GetReplayUriResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/replay/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/replay/wsdl", IsNullable=false)]
    public partial class GetServiceCapabilities
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetServiceCapabilitiesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetServiceCapabilities", Namespace="http://www.onvif.org/ver10/replay/wsdl", Order=0)]
        public GetServiceCapabilities GetServiceCapabilities;

        public GetServiceCapabilitiesRequest() { }
        public GetServiceCapabilitiesRequest(GetServiceCapabilities GetServiceCapabilities) { this.GetServiceCapabilities = GetServiceCapabilities; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/replay/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/replay/wsdl", IsNullable=false)]
    public partial class GetServiceCapabilitiesResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetServiceCapabilitiesResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetServiceCapabilitiesResponse", Namespace="http://www.onvif.org/ver10/replay/wsdl", Order=0)]
        public GetServiceCapabilitiesResponse GetServiceCapabilitiesResponse;

        public GetServiceCapabilitiesResponse1() { }
        public GetServiceCapabilitiesResponse1(GetServiceCapabilitiesResponse value) { this.GetServiceCapabilitiesResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/replay/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/replay/wsdl", IsNullable=false)]
    public partial class SetReplayConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetReplayConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetReplayConfiguration", Namespace="http://www.onvif.org/ver10/replay/wsdl", Order=0)]
        public SetReplayConfiguration SetReplayConfiguration;

        public SetReplayConfigurationRequest() { }
        public SetReplayConfigurationRequest(SetReplayConfiguration SetReplayConfiguration) { this.SetReplayConfiguration = SetReplayConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/replay/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/replay/wsdl", IsNullable=false)]
    public partial class SetReplayConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetReplayConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetReplayConfigurationResponse", Namespace="http://www.onvif.org/ver10/replay/wsdl", Order=0)]
        public SetReplayConfigurationResponse SetReplayConfigurationResponse;

        public SetReplayConfigurationResponse1() { }
        public SetReplayConfigurationResponse1(SetReplayConfigurationResponse value) { this.SetReplayConfigurationResponse = value; }
    }

}
