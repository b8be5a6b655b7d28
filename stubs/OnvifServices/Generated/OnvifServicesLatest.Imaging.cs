// Stands in for the svcutil proxy generated from the ONVIF WSDLs (namespace OnvifServicesLatest.Imaging).
// Written by stubs/OnvifServices/gen/gen.py from what the callers use; do not edit by hand.
namespace OnvifServicesLatest.Imaging
{
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", ConfigurationName="OnvifServicesLatest.Imaging.ImagingPort")]
    public interface ImagingPort
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/imaging/wsdl/GetImagingSettings", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetImagingSettingsResponse1 GetImagingSettings(GetImagingSettingsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/imaging/wsdl/GetImagingSettings", ReplyAction="*")]
        System.IAsyncResult BeginGetImagingSettings(GetImagingSettingsRequest request, System.AsyncCallback callback, object asyncState);

        GetImagingSettingsResponse1 EndGetImagingSettings(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/imaging/wsdl/GetMoveOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMoveOptionsResponse1 GetMoveOptions(GetMoveOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/imaging/wsdl/GetMoveOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetMoveOptions(GetMoveOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetMoveOptionsResponse1 EndGetMoveOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/imaging/wsdl/GetOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetOptionsResponse1 GetOptions(GetOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/imaging/wsdl/GetOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetOptions(GetOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetOptionsResponse1 EndGetOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/imaging/wsdl/GetServiceCapabilities", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetServiceCapabilitiesResponse1 GetServiceCapabilities(GetServiceCapabilitiesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/imaging/wsdl/GetServiceCapabilities", ReplyAction="*")]
        System.IAsyncResult BeginGetServiceCapabilities(GetServiceCapabilitiesRequest request, System.AsyncCallback callback, object asyncState);

        GetServiceCapabilitiesResponse1 EndGetServiceCapabilities(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/imaging/wsdl/GetStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetStatusResponse1 GetStatus(GetStatusRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/imaging/wsdl/GetStatus", ReplyAction="*")]
        System.IAsyncResult BeginGetStatus(GetStatusRequest request, System.AsyncCallback callback, object asyncState);

        GetStatusResponse1 EndGetStatus(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/imaging/wsdl/Move", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        MoveResponse1 Move(MoveRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/imaging/wsdl/Move", ReplyAction="*")]
        System.IAsyncResult BeginMove(MoveRequest request, System.AsyncCallback callback, object asyncState);

        MoveResponse1 EndMove(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/imaging/wsdl/SetImagingSettings", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetImagingSettingsResponse1 SetImagingSettings(SetImagingSettingsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/imaging/wsdl/SetImagingSettings", ReplyAction="*")]
        System.IAsyncResult BeginSetImagingSettings(SetImagingSettingsRequest request, System.AsyncCallback callback, object asyncState);

        SetImagingSettingsResponse1 EndSetImagingSettings(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/imaging/wsdl/Stop", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        StopResponse1 Stop(StopRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/imaging/wsdl/Stop", ReplyAction="*")]
        System.IAsyncResult BeginStop(StopRequest request, System.AsyncCallback callback, object asyncState);

        StopResponse1 EndStop(System.IAsyncResult result);

    }

    public interface ImagingPortChannel : ImagingPort, System.ServiceModel.IClientChannel { }

    public partial class ImagingPortClient : System.ServiceModel.ClientBase<ImagingPort>, ImagingPort
    {
        public ImagingPortClient() { }
        public ImagingPortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public GetImagingSettingsResponse1 GetImagingSettings(GetImagingSettingsRequest request) { return base.Channel.GetImagingSettings(request); }
        public System.IAsyncResult BeginGetImagingSettings(GetImagingSettingsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetImagingSettings(request, callback, asyncState); }
        public GetImagingSettingsResponse1 EndGetImagingSettings(System.IAsyncResult result) { return base.Channel.EndGetImagingSettings(result); }
        public GetMoveOptionsResponse1 GetMoveOptions(GetMoveOptionsRequest request) { return base.Channel.GetMoveOptions(request); }
        public System.IAsyncResult BeginGetMoveOptions(GetMoveOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetMoveOptions(request, callback, asyncState); }
        public GetMoveOptionsResponse1 EndGetMoveOptions(System.IAsyncResult result) { return base.Channel.EndGetMoveOptions(result); }
        public GetOptionsResponse1 GetOptions(GetOptionsRequest request) { return base.Channel.GetOptions(request); }
        public System.IAsyncResult BeginGetOptions(GetOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetOptions(request, callback, asyncState); }
        public GetOptionsResponse1 EndGetOptions(System.IAsyncResult result) { return base.Channel.EndGetOptions(result); }
        public GetServiceCapabilitiesResponse1 GetServiceCapabilities(GetServiceCapabilitiesRequest request) { return base.Channel.GetServiceCapabilities(request); }
        public System.IAsyncResult BeginGetServiceCapabilities(GetServiceCapabilitiesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetServiceCapabilities(request, callback, asyncState); }
        public GetServiceCapabilitiesResponse1 EndGetServiceCapabilities(System.IAsyncResult result) { return base.Channel.EndGetServiceCapabilities(result); }
        public GetStatusResponse1 GetStatus(GetStatusRequest request) { return base.Channel.GetStatus(request); }
        public System.IAsyncResult BeginGetStatus(GetStatusRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetStatus(request, callback, asyncState); }
        public GetStatusResponse1 EndGetStatus(System.IAsyncResult result) { return base.Channel.EndGetStatus(result); }
        public MoveResponse1 Move(MoveRequest request) { return base.Channel.Move(request); }
        public System.IAsyncResult BeginMove(MoveRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginMove(request, callback, asyncState); }
        public MoveResponse1 EndMove(System.IAsyncResult result) { return base.Channel.EndMove(result); }
        public SetImagingSettingsResponse1 SetImagingSettings(SetImagingSettingsRequest request) { return base.Channel.SetImagingSettings(request); }
        public System.IAsyncResult BeginSetImagingSettings(SetImagingSettingsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetImagingSettings(request, callback, asyncState); }
        public SetImagingSettingsResponse1 EndSetImagingSettings(System.IAsyncResult result) { return base.Channel.EndSetImagingSettings(result); }
        public StopResponse1 Stop(StopRequest request) { return base.Channel.Stop(request); }
        public System.IAsyncResult BeginStop(StopRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginStop(request, callback, asyncState); }
        public StopResponse1 EndStop(System.IAsyncResult result) { return base.Channel.EndStop(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/imaging/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", IsNullable=false)]
    public partial class GetImagingSettings
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetImagingSettingsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetImagingSettings", Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=0)]
        public GetImagingSettings GetImagingSettings;

        public GetImagingSettingsRequest() { }
        public GetImagingSettingsRequest(GetImagingSettings GetImagingSettings) { this.GetImagingSettings = GetImagingSettings; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/imaging/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", IsNullable=false)]
    public partial class GetImagingSettingsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetImagingSettingsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetImagingSettingsResponse", Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=0)]
        public GetImagingSettingsResponse GetImagingSettingsResponse;

        public GetImagingSettingsResponse1() { }
        public GetImagingSettingsResponse1(GetImagingSettingsResponse value) { this.GetImagingSettingsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/imaging/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", IsNullable=false)]
    public partial class GetMoveOptions
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMoveOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMoveOptions", Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=0)]
        public GetMoveOptions GetMoveOptions;

        public GetMoveOptionsRequest() { }
        public GetMoveOptionsRequest(GetMoveOptions GetMoveOptions) { this.GetMoveOptions = GetMoveOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/imaging/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", IsNullable=false)]
    public partial class GetMoveOptionsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMoveOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMoveOptionsResponse", Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=0)]
        public GetMoveOptionsResponse GetMoveOptionsResponse;

        public GetMoveOptionsResponse1() { }
        public GetMoveOptionsResponse1(GetMoveOptionsResponse value) { this.GetMoveOptionsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/imaging/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", IsNullable=false)]
    public partial class GetOptions
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetOptions", Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=0)]
        public GetOptions GetOptions;

        public GetOptionsRequest() { }
        public GetOptionsRequest(GetOptions GetOptions) { this.GetOptions = GetOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/imaging/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", IsNullable=false)]
    public partial class GetOptionsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetOptionsResponse", Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=0)]
        public GetOptionsResponse GetOptionsResponse;

        public GetOptionsResponse1() { }
        public GetOptionsResponse1(GetOptionsResponse value) { this.GetOptionsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/imaging/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", IsNullable=false)]
    public partial class GetServiceCapabilities
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetServiceCapabilitiesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetServiceCapabilities", Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=0)]
        public GetServiceCapabilities GetServiceCapabilities;

        public GetServiceCapabilitiesRequest() { }
        public GetServiceCapabilitiesRequest(GetServiceCapabilities GetServiceCapabilities) { this.GetServiceCapabilities = GetServiceCapabilities; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/imaging/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", IsNullable=false)]
    public partial class GetServiceCapabilitiesResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetServiceCapabilitiesResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetServiceCapabilitiesResponse", Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=0)]
        public GetServiceCapabilitiesResponse GetServiceCapabilitiesResponse;

        public GetServiceCapabilitiesResponse1() { }
        public GetServiceCapabilitiesResponse1(GetServiceCapabilitiesResponse value) { this.GetServiceCapabilitiesResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/imaging/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", IsNullable=false)]
    public partial class GetStatus
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetStatusRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetStatus", Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=0)]
        public GetStatus GetStatus;

        public GetStatusRequest() { }
        public GetStatusRequest(GetStatus GetStatus) { this.GetStatus = GetStatus; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/imaging/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", IsNullable=false)]
    public partial class GetStatusResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetStatusResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetStatusResponse", Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=0)]
        public GetStatusResponse GetStatusResponse;

        public GetStatusResponse1() { }
        public GetStatusResponse1(GetStatusResponse value) { this.GetStatusResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/imaging/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", IsNullable=false)]
    public partial class Move
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class MoveRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Move", Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=0)]
        public Move Move;

        public MoveRequest() { }
        public MoveRequest(Move Move) { this.Move = Move; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/imaging/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", IsNullable=false)]
    public partial class MoveResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class MoveResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="MoveResponse", Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=0)]
        public MoveResponse MoveResponse;

        public MoveResponse1() { }
        public MoveResponse1(MoveResponse value) { this.MoveResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/imaging/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", IsNullable=false)]
    public partial class SetImagingSettings
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetImagingSettingsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetImagingSettings", Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=0)]
        public SetImagingSettings SetImagingSettings;

        public SetImagingSettingsRequest() { }
        public SetImagingSettingsRequest(SetImagingSettings SetImagingSettings) { this.SetImagingSettings = SetImagingSettings; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/imaging/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", IsNullable=false)]
    public partial class SetImagingSettingsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetImagingSettingsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetImagingSettingsResponse", Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=0)]
        public SetImagingSettingsResponse SetImagingSettingsResponse;

        public SetImagingSettingsResponse1() { }
        public SetImagingSettingsResponse1(SetImagingSettingsResponse value) { this.SetImagingSettingsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/imaging/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", IsNullable=false)]
    public partial class Stop
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StopRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Stop", Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=0)]
        public Stop Stop;

        public StopRequest() { }
        public StopRequest(Stop Stop) { this.Stop = Stop; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/imaging/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/imaging/wsdl", IsNullable=false)]
    public partial class StopResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StopResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StopResponse", Namespace="http://www.onvif.org/ver20/imaging/wsdl", Order=0)]
        public StopResponse StopResponse;

        public StopResponse1() { }
        public StopResponse1(StopResponse value) { this.StopResponse = value; }
    }

}
