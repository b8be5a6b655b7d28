// Stands in for the svcutil proxy generated from the ONVIF WSDLs (namespace OnvifServicesLatest.DeviceIO).
// Written by stubs/OnvifServices/gen/gen.py from what the callers use; do not edit by hand.
namespace OnvifServicesLatest.DeviceIO
{
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", ConfigurationName="OnvifServicesLatest.DeviceIO.DeviceIOPort")]
    public interface DeviceIOPort
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioOutputConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioOutputConfigurationResponse1 GetAudioOutputConfiguration(GetAudioOutputConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioOutputConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioOutputConfiguration(GetAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioOutputConfigurationResponse1 EndGetAudioOutputConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioOutputConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioOutputConfigurationOptionsResponse1 GetAudioOutputConfigurationOptions(GetAudioOutputConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioOutputConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioOutputConfigurationOptions(GetAudioOutputConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioOutputConfigurationOptionsResponse1 EndGetAudioOutputConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioOutputs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        OnvifServicesLatest.Media.GetAudioOutputsResponse GetAudioOutputs(OnvifServicesLatest.Media.GetAudioOutputsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioOutputs", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioOutputs(OnvifServicesLatest.Media.GetAudioOutputsRequest request, System.AsyncCallback callback, object asyncState);

        OnvifServicesLatest.Media.GetAudioOutputsResponse EndGetAudioOutputs(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioSourceConfigurationResponse1 GetAudioSourceConfiguration(GetAudioSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioSourceConfiguration(GetAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioSourceConfigurationResponse1 EndGetAudioSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioSourceConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioSourceConfigurationOptionsResponse1 GetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioSourceConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioSourceConfigurationOptionsResponse1 EndGetAudioSourceConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioSources", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        OnvifServicesLatest.Media.GetAudioSourcesResponse GetAudioSources(OnvifServicesLatest.Media.GetAudioSourcesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioSources", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioSources(OnvifServicesLatest.Media.GetAudioSourcesRequest request, System.AsyncCallback callback, object asyncState);

        OnvifServicesLatest.Media.GetAudioSourcesResponse EndGetAudioSources(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetDigitalInputs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetDigitalInputsResponse GetDigitalInputs(GetDigitalInputsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetDigitalInputs", ReplyAction="*")]
        System.IAsyncResult BeginGetDigitalInputs(GetDigitalInputsRequest request, System.AsyncCallback callback, object asyncState);

        GetDigitalInputsResponse EndGetDigitalInputs(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetRelayOutputOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetRelayOutputOptionsResponse GetRelayOutputOptions(GetRelayOutputOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetRelayOutputOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetRelayOutputOptions(GetRelayOutputOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetRelayOutputOptionsResponse EndGetRelayOutputOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetRelayOutputs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetRelayOutputsResponse1 GetRelayOutputs(GetRelayOutputsRequest1 request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetRelayOutputs", ReplyAction="*")]
        System.IAsyncResult BeginGetRelayOutputs(GetRelayOutputsRequest1 request, System.AsyncCallback callback, object asyncState);

        GetRelayOutputsResponse1 EndGetRelayOutputs(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetSerialPortConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetSerialPortConfigurationResponse1 GetSerialPortConfiguration(GetSerialPortConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetSerialPortConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetSerialPortConfiguration(GetSerialPortConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetSerialPortConfigurationResponse1 EndGetSerialPortConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetSerialPortConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetSerialPortConfigurationOptionsResponse1 GetSerialPortConfigurationOptions(GetSerialPortConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetSerialPortConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetSerialPortConfigurationOptions(GetSerialPortConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetSerialPortConfigurationOptionsResponse1 EndGetSerialPortConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetSerialPorts", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetSerialPortsResponse GetSerialPorts(GetSerialPortsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetSerialPorts", ReplyAction="*")]
        System.IAsyncResult BeginGetSerialPorts(GetSerialPortsRequest request, System.AsyncCallback callback, object asyncState);

        GetSerialPortsResponse EndGetSerialPorts(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoOutputConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoOutputConfigurationResponse1 GetVideoOutputConfiguration(GetVideoOutputConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoOutputConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoOutputConfiguration(GetVideoOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoOutputConfigurationResponse1 EndGetVideoOutputConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoOutputConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoOutputConfigurationOptionsResponse1 GetVideoOutputConfigurationOptions(GetVideoOutputConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoOutputConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoOutputConfigurationOptions(GetVideoOutputConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoOutputConfigurationOptionsResponse1 EndGetVideoOutputConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoOutputs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoOutputsResponse GetVideoOutputs(GetVideoOutputsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoOutputs", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoOutputs(GetVideoOutputsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoOutputsResponse EndGetVideoOutputs(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoSourceConfigurationResponse1 GetVideoSourceConfiguration(GetVideoSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSourceConfiguration(GetVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoSourceConfigurationResponse1 EndGetVideoSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoSourceConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoSourceConfigurationOptionsResponse1 GetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoSourceConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoSourceConfigurationOptionsResponse1 EndGetVideoSourceConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoSources", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        OnvifServicesLatest.Media.GetVideoSourcesResponse GetVideoSources(OnvifServicesLatest.Media.GetVideoSourcesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoSources", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSources(OnvifServicesLatest.Media.GetVideoSourcesRequest request, System.AsyncCallback callback, object asyncState);

        OnvifServicesLatest.Media.GetVideoSourcesResponse EndGetVideoSources(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/SendReceiveSerialCommand", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SendReceiveSerialCommandResponse1 SendReceiveSerialCommand(SendReceiveSerialCommandRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/SendReceiveSerialCommand", ReplyAction="*")]
        System.IAsyncResult BeginSendReceiveSerialCommand(SendReceiveSerialCommandRequest request, System.AsyncCallback callback, object asyncState);

        SendReceiveSerialCommandResponse1 EndSendReceiveSerialCommand(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetAudioOutputConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetAudioOutputConfigurationResponse1 SetAudioOutputConfiguration(SetAudioOutputConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetAudioOutputConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetAudioOutputConfiguration(SetAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetAudioOutputConfigurationResponse1 EndSetAudioOutputConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetAudioSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetAudioSourceConfigurationResponse1 SetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetAudioSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetAudioSourceConfigurationResponse1 EndSetAudioSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetSerialPortConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetSerialPortConfigurationResponse1 SetSerialPortConfiguration(SetSerialPortConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetSerialPortConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetSerialPortConfiguration(SetSerialPortConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetSerialPortConfigurationResponse1 EndSetSerialPortConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetVideoOutputConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoOutputConfigurationResponse1 SetVideoOutputConfiguration(SetVideoOutputConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetVideoOutputConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetVideoOutputConfiguration(SetVideoOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoOutputConfigurationResponse1 EndSetVideoOutputConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetVideoSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoSourceConfigurationResponse1 SetVideoSourceConfiguration(SetVideoSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetVideoSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetVideoSourceConfiguration(SetVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoSourceConfigurationResponse1 EndSetVideoSourceConfiguration(System.IAsyncResult result);

    }

    public interface DeviceIOPortChannel : DeviceIOPort, System.ServiceModel.IClientChannel { }

    public partial class DeviceIOPortClient : System.ServiceModel.ClientBase<DeviceIOPort>, DeviceIOPort
    {
        public DeviceIOPortClient() { }
        public DeviceIOPortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public GetAudioOutputConfigurationResponse1 GetAudioOutputConfiguration(GetAudioOutputConfigurationRequest request) { return base.Channel.GetAudioOutputConfiguration(request); }
        public System.IAsyncResult BeginGetAudioOutputConfiguration(GetAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioOutputConfiguration(request, callback, asyncState); }
        public GetAudioOutputConfigurationResponse1 EndGetAudioOutputConfiguration(System.IAsyncResult result) { return base.Channel.EndGetAudioOutputConfiguration(result); }
        public GetAudioOutputConfigurationOptionsResponse1 GetAudioOutputConfigurationOptions(GetAudioOutputConfigurationOptionsRequest request) { return base.Channel.GetAudioOutputConfigurationOptions(request); }
        public System.IAsyncResult BeginGetAudioOutputConfigurationOptions(GetAudioOutputConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioOutputConfigurationOptions(request, callback, asyncState); }
        public GetAudioOutputConfigurationOptionsResponse1 EndGetAudioOutputConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetAudioOutputConfigurationOptions(result); }
        public OnvifServicesLatest.Media.GetAudioOutputsResponse GetAudioOutputs(OnvifServicesLatest.Media.GetAudioOutputsRequest request) { return base.Channel.GetAudioOutputs(request); }
        public System.IAsyncResult BeginGetAudioOutputs(OnvifServicesLatest.Media.GetAudioOutputsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioOutputs(request, callback, asyncState); }
        public OnvifServicesLatest.Media.GetAudioOutputsResponse EndGetAudioOutputs(System.IAsyncResult result) { return base.Channel.EndGetAudioOutputs(result); }
        public GetAudioSourceConfigurationResponse1 GetAudioSourceConfiguration(GetAudioSourceConfigurationRequest request) { return base.Channel.GetAudioSourceConfiguration(request); }
        public System.IAsyncResult BeginGetAudioSourceConfiguration(GetAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioSourceConfiguration(request, callback, asyncState); }
        public GetAudioSourceConfigurationResponse1 EndGetAudioSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndGetAudioSourceConfiguration(result); }
        public GetAudioSourceConfigurationOptionsResponse1 GetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request) { return base.Channel.GetAudioSourceConfigurationOptions(request); }
        public System.IAsyncResult BeginGetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioSourceConfigurationOptions(request, callback, asyncState); }
        public GetAudioSourceConfigurationOptionsResponse1 EndGetAudioSourceConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetAudioSourceConfigurationOptions(result); }
        public OnvifServicesLatest.Media.GetAudioSourcesResponse GetAudioSources(OnvifServicesLatest.Media.GetAudioSourcesRequest request) { return base.Channel.GetAudioSources(request); }
        public System.IAsyncResult BeginGetAudioSources(OnvifServicesLatest.Media.GetAudioSourcesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioSources(request, callback, asyncState); }
        public OnvifServicesLatest.Media.GetAudioSourcesResponse EndGetAudioSources(System.IAsyncResult result) { return base.Channel.EndGetAudioSources(result); }
        public GetDigitalInputsResponse GetDigitalInputs(GetDigitalInputsRequest request) { return base.Channel.GetDigitalInputs(request); }
        public System.IAsyncResult BeginGetDigitalInputs(GetDigitalInputsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetDigitalInputs(request, callback, asyncState); }
        public GetDigitalInputsResponse EndGetDigitalInputs(System.IAsyncResult result) { return base.Channel.EndGetDigitalInputs(result); }
        public GetRelayOutputOptionsResponse GetRelayOutputOptions(GetRelayOutputOptionsRequest request) { return base.Channel.GetRelayOutputOptions(request); }
        public System.IAsyncResult BeginGetRelayOutputOptions(GetRelayOutputOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetRelayOutputOptions(request, callback, asyncState); }
        public GetRelayOutputOptionsResponse EndGetRelayOutputOptions(System.IAsyncResult result) { return base.Channel.EndGetRelayOutputOptions(result); }
        public GetRelayOutputsResponse1 GetRelayOutputs(GetRelayOutputsRequest1 request) { return base.Channel.GetRelayOutputs(request); }
        public System.IAsyncResult BeginGetRelayOutputs(GetRelayOutputsRequest1 request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetRelayOutputs(request, callback, asyncState); }
        public GetRelayOutputsResponse1 EndGetRelayOutputs(System.IAsyncResult result) { return base.Channel.EndGetRelayOutputs(result); }
        public GetSerialPortConfigurationResponse1 GetSerialPortConfiguration(GetSerialPortConfigurationRequest request) { return base.Channel.GetSerialPortConfiguration(request); }
        public System.IAsyncResult BeginGetSerialPortConfiguration(GetSerialPortConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetSerialPortConfiguration(request, callback, asyncState); }
        public GetSerialPortConfigurationResponse1 EndGetSerialPortConfiguration(System.IAsyncResult result) { return base.Channel.EndGetSerialPortConfiguration(result); }
        public GetSerialPortConfigurationOptionsResponse1 GetSerialPortConfigurationOptions(GetSerialPortConfigurationOptionsRequest request) { return base.Channel.GetSerialPortConfigurationOptions(request); }
        public System.IAsyncResult BeginGetSerialPortConfigurationOptions(GetSerialPortConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetSerialPortConfigurationOptions(request, callback, asyncState); }
        public GetSerialPortConfigurationOptionsResponse1 EndGetSerialPortConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetSerialPortConfigurationOptions(result); }
        public GetSerialPortsResponse GetSerialPorts(GetSerialPortsRequest request) { return base.Channel.GetSerialPorts(request); }
        public System.IAsyncResult BeginGetSerialPorts(GetSerialPortsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetSerialPorts(request, callback, asyncState); }
        public GetSerialPortsResponse EndGetSerialPorts(System.IAsyncResult result) { return base.Channel.EndGetSerialPorts(result); }
        public GetVideoOutputConfigurationResponse1 GetVideoOutputConfiguration(GetVideoOutputConfigurationRequest request) { return base.Channel.GetVideoOutputConfiguration(request); }
        public System.IAsyncResult BeginGetVideoOutputConfiguration(GetVideoOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoOutputConfiguration(request, callback, asyncState); }
        public GetVideoOutputConfigurationResponse1 EndGetVideoOutputConfiguration(System.IAsyncResult result) { return base.Channel.EndGetVideoOutputConfiguration(result); }
        public GetVideoOutputConfigurationOptionsResponse1 GetVideoOutputConfigurationOptions(GetVideoOutputConfigurationOptionsRequest request) { return base.Channel.GetVideoOutputConfigurationOptions(request); }
        public System.IAsyncResult BeginGetVideoOutputConfigurationOptions(GetVideoOutputConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoOutputConfigurationOptions(request, callback, asyncState); }
        public GetVideoOutputConfigurationOptionsResponse1 EndGetVideoOutputConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetVideoOutputConfigurationOptions(result); }
        public GetVideoOutputsResponse GetVideoOutputs(GetVideoOutputsRequest request) { return base.Channel.GetVideoOutputs(request); }
        public System.IAsyncResult BeginGetVideoOutputs(GetVideoOutputsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoOutputs(request, callback, asyncState); }
        public GetVideoOutputsResponse EndGetVideoOutputs(System.IAsyncResult result) { return base.Channel.EndGetVideoOutputs(result); }
        public GetVideoSourceConfigurationResponse1 GetVideoSourceConfiguration(GetVideoSourceConfigurationRequest request) { return base.Channel.GetVideoSourceConfiguration(request); }
        public System.IAsyncResult BeginGetVideoSourceConfiguration(GetVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoSourceConfiguration(request, callback, asyncState); }
        public GetVideoSourceConfigurationResponse1 EndGetVideoSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndGetVideoSourceConfiguration(result); }
        public GetVideoSourceConfigurationOptionsResponse1 GetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request) { return base.Channel.GetVideoSourceConfigurationOptions(request); }
        public System.IAsyncResult BeginGetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoSourceConfigurationOptions(request, callback, asyncState); }
        public GetVideoSourceConfigurationOptionsResponse1 EndGetVideoSourceConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetVideoSourceConfigurationOptions(result); }
        public OnvifServicesLatest.Media.GetVideoSourcesResponse GetVideoSources(OnvifServicesLatest.Media.GetVideoSourcesRequest request) { return base.Channel.GetVideoSources(request); }
        public System.IAsyncResult BeginGetVideoSources(OnvifServicesLatest.Media.GetVideoSourcesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoSources(request, callback, asyncState); }
        public OnvifServicesLatest.Media.GetVideoSourcesResponse EndGetVideoSources(System.IAsyncResult result) { return base.Channel.EndGetVideoSources(result); }
        public SendReceiveSerialCommandResponse1 SendReceiveSerialCommand(SendReceiveSerialCommandRequest request) { return base.Channel.SendReceiveSerialCommand(request); }
        public System.IAsyncResult BeginSendReceiveSerialCommand(SendReceiveSerialCommandRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSendReceiveSerialCommand(request, callback, asyncState); }
        public SendReceiveSerialCommandResponse1 EndSendReceiveSerialCommand(System.IAsyncResult result) { return base.Channel.EndSendReceiveSerialCommand(result); }
        public SetAudioOutputConfigurationResponse1 SetAudioOutputConfiguration(SetAudioOutputConfigurationRequest request) { return base.Channel.SetAudioOutputConfiguration(request); }
        public System.IAsyncResult BeginSetAudioOutputConfiguration(SetAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetAudioOutputConfiguration(request, callback, asyncState); }
        public SetAudioOutputConfigurationResponse1 EndSetAudioOutputConfiguration(System.IAsyncResult result) { return base.Channel.EndSetAudioOutputConfiguration(result); }
        public SetAudioSourceConfigurationResponse1 SetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request) { return base.Channel.SetAudioSourceConfiguration(request); }
        public System.IAsyncResult BeginSetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetAudioSourceConfiguration(request, callback, asyncState); }
        public SetAudioSourceConfigurationResponse1 EndSetAudioSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndSetAudioSourceConfiguration(result); }
        public SetSerialPortConfigurationResponse1 SetSerialPortConfiguration(SetSerialPortConfigurationRequest request) { return base.Channel.SetSerialPortConfiguration(request); }
        public System.IAsyncResult BeginSetSerialPortConfiguration(SetSerialPortConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetSerialPortConfiguration(request, callback, asyncState); }
        public SetSerialPortConfigurationResponse1 EndSetSerialPortConfiguration(System.IAsyncResult result) { return base.Channel.EndSetSerialPortConfiguration(result); }
        public SetVideoOutputConfigurationResponse1 SetVideoOutputConfiguration(SetVideoOutputConfigurationRequest request) { return base.Channel.SetVideoOutputConfiguration(request); }
        public System.IAsyncResult BeginSetVideoOutputConfiguration(SetVideoOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetVideoOutputConfiguration(request, callback, asyncState); }
        public SetVideoOutputConfigurationResponse1 EndSetVideoOutputConfiguration(System.IAsyncResult result) { return base.Channel.EndSetVideoOutputConfiguration(result); }
        public SetVideoSourceConfigurationResponse1 SetVideoSourceConfiguration(SetVideoSourceConfigurationRequest request) { return base.Channel.SetVideoSourceConfiguration(request); }
        public System.IAsyncResult BeginSetVideoSourceConfiguration(SetVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetVideoSourceConfiguration(request, callback, asyncState); }
        public SetVideoSourceConfigurationResponse1 EndSetVideoSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndSetVideoSourceConfiguration(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetAudioOutputConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioOutputConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioOutputConfiguration", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetAudioOutputConfiguration GetAudioOutputConfiguration;

        public GetAudioOutputConfigurationRequest() { }
        public GetAudioOutputConfigurationRequest(GetAudioOutputConfiguration GetAudioOutputConfiguration) { this.GetAudioOutputConfiguration = GetAudioOutputConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetAudioOutputConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioOutputConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioOutputConfigurationResponse", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetAudioOutputConfigurationResponse GetAudioOutputConfigurationResponse;

        public GetAudioOutputConfigurationResponse1() { }
        public GetAudioOutputConfigurationResponse1(GetAudioOutputConfigurationResponse value) { this.GetAudioOutputConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetAudioOutputConfigurationOptions
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioOutputConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioOutputConfigurationOptions", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetAudioOutputConfigurationOptions GetAudioOutputConfigurationOptions;

        public GetAudioOutputConfigurationOptionsRequest() { }
        public GetAudioOutputConfigurationOptionsRequest(GetAudioOutputConfigurationOptions GetAudioOutputConfigurationOptions) { this.GetAudioOutputConfigurationOptions = GetAudioOutputConfigurationOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetAudioOutputConfigurationOptionsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioOutputConfigurationOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioOutputConfigurationOptionsResponse", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetAudioOutputConfigurationOptionsResponse GetAudioOutputConfigurationOptionsResponse;

        public GetAudioOutputConfigurationOptionsResponse1() { }
        public GetAudioOutputConfigurationOptionsResponse1(GetAudioOutputConfigurationOptionsResponse value) { this.GetAudioOutputConfigurationOptionsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetAudioOutputs
    {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetAudioSourceConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioSourceConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioSourceConfiguration", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetAudioSourceConfiguration GetAudioSourceConfiguration;

        public GetAudioSourceConfigurationRequest() { }
        public GetAudioSourceConfigurationRequest(GetAudioSourceConfiguration GetAudioSourceConfiguration) { this.GetAudioSourceConfiguration = GetAudioSourceConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetAudioSourceConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioSourceConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioSourceConfigurationResponse", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetAudioSourceConfigurationResponse GetAudioSourceConfigurationResponse;

        public GetAudioSourceConfigurationResponse1() { }
        public GetAudioSourceConfigurationResponse1(GetAudioSourceConfigurationResponse value) { this.GetAudioSourceConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetAudioSourceConfigurationOptions
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioSourceConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioSourceConfigurationOptions", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetAudioSourceConfigurationOptions GetAudioSourceConfigurationOptions;

        public GetAudioSourceConfigurationOptionsRequest() { }
        public GetAudioSourceConfigurationOptionsRequest(GetAudioSourceConfigurationOptions GetAudioSourceConfigurationOptions) { this.GetAudioSourceConfigurationOptions = GetAudioSourceConfigurationOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetAudioSourceConfigurationOptionsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioSourceConfigurationOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioSourceConfigurationOptionsResponse", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetAudioSourceConfigurationOptionsResponse GetAudioSourceConfigurationOptionsResponse;

        public GetAudioSourceConfigurationOptionsResponse1() { }
        public GetAudioSourceConfigurationOptionsResponse1(GetAudioSourceConfigurationOptionsResponse value) { this.GetAudioSourceConfigurationOptionsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetAudioSources
    {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetDigitalInputs
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetDigitalInputsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetDigitalInputs", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetDigitalInputs GetDigitalInputs;

        public GetDigitalInputsRequest() { }
        public GetDigitalInputsRequest(GetDigitalInputs GetDigitalInputs) { this.GetDigitalInputs = GetDigitalInputs; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDigitalInputsResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class GetDigitalInputsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DigitalInputs", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DigitalInputs")]
        public DigitalInput[] GetDigitalInputsResponse1;
        public GetDigitalInputsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetRelayOutputOptions
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRelayOutputOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRelayOutputOptions", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetRelayOutputOptions GetRelayOutputOptions;

        public GetRelayOutputOptionsRequest() { }
        public GetRelayOutputOptionsRequest(GetRelayOutputOptions GetRelayOutputOptions) { this.GetRelayOutputOptions = GetRelayOutputOptions; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRelayOutputOptionsResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class GetRelayOutputOptionsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RelayOutputOptions", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RelayOutputOptions")]
        public RelayOutputOptions[] GetRelayOutputOptionsResponse1;
        public GetRelayOutputOptionsResponse() { }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRelayOutputsRequest1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRelayOutputs", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public OnvifServicesLatest.Device.GetRelayOutputs GetRelayOutputs;

        public GetRelayOutputsRequest1() { }
        public GetRelayOutputsRequest1(OnvifServicesLatest.Device.GetRelayOutputs GetRelayOutputs) { this.GetRelayOutputs = GetRelayOutputs; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRelayOutputsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRelayOutputsResponse", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("RelayOutputs", IsNullable=false)]
        public RelayOutput[] GetRelayOutputsResponse;

        public GetRelayOutputsResponse1() { }
        public GetRelayOutputsResponse1(RelayOutput[] value) { this.GetRelayOutputsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetSerialPortConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSerialPortConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSerialPortConfiguration", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetSerialPortConfiguration GetSerialPortConfiguration;

        public GetSerialPortConfigurationRequest() { }
        public GetSerialPortConfigurationRequest(GetSerialPortConfiguration GetSerialPortConfiguration) { this.GetSerialPortConfiguration = GetSerialPortConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetSerialPortConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSerialPortConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSerialPortConfigurationResponse", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetSerialPortConfigurationResponse GetSerialPortConfigurationResponse;

        public GetSerialPortConfigurationResponse1() { }
        public GetSerialPortConfigurationResponse1(GetSerialPortConfigurationResponse value) { this.GetSerialPortConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetSerialPortConfigurationOptions
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSerialPortConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSerialPortConfigurationOptions", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetSerialPortConfigurationOptions GetSerialPortConfigurationOptions;

        public GetSerialPortConfigurationOptionsRequest() { }
        public GetSerialPortConfigurationOptionsRequest(GetSerialPortConfigurationOptions GetSerialPortConfigurationOptions) { this.GetSerialPortConfigurationOptions = GetSerialPortConfigurationOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetSerialPortConfigurationOptionsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSerialPortConfigurationOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSerialPortConfigurationOptionsResponse", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetSerialPortConfigurationOptionsResponse GetSerialPortConfigurationOptionsResponse;

        public GetSerialPortConfigurationOptionsResponse1() { }
        public GetSerialPortConfigurationOptionsResponse1(GetSerialPortConfigurationOptionsResponse value) { this.GetSerialPortConfigurationOptionsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetSerialPorts
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSerialPortsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSerialPorts", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetSerialPorts GetSerialPorts;

        public GetSerialPortsRequest() { }
        public GetSerialPortsRequest(GetSerialPorts GetSerialPorts) { this.GetSerialPorts = GetSerialPorts; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSerialPortsResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class GetSerialPortsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SerialPort", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("SerialPort")]
        public SerialPort[] GetSerialPortsResponse1;
        public GetSerialPortsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetVideoOutputConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoOutputConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoOutputConfiguration", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetVideoOutputConfiguration GetVideoOutputConfiguration;

        public GetVideoOutputConfigurationRequest() { }
        public GetVideoOutputConfigurationRequest(GetVideoOutputConfiguration GetVideoOutputConfiguration) { this.GetVideoOutputConfiguration = GetVideoOutputConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetVideoOutputConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoOutputConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoOutputConfigurationResponse", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetVideoOutputConfigurationResponse GetVideoOutputConfigurationResponse;

        public GetVideoOutputConfigurationResponse1() { }
        public GetVideoOutputConfigurationResponse1(GetVideoOutputConfigurationResponse value) { this.GetVideoOutputConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetVideoOutputConfigurationOptions
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoOutputConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoOutputConfigurationOptions", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetVideoOutputConfigurationOptions GetVideoOutputConfigurationOptions;

        public GetVideoOutputConfigurationOptionsRequest() { }
        public GetVideoOutputConfigurationOptionsRequest(GetVideoOutputConfigurationOptions GetVideoOutputConfigurationOptions) { this.GetVideoOutputConfigurationOptions = GetVideoOutputConfigurationOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetVideoOutputConfigurationOptionsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoOutputConfigurationOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoOutputConfigurationOptionsResponse", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetVideoOutputConfigurationOptionsResponse GetVideoOutputConfigurationOptionsResponse;

        public GetVideoOutputConfigurationOptionsResponse1() { }
        public GetVideoOutputConfigurationOptionsResponse1(GetVideoOutputConfigurationOptionsResponse value) { this.GetVideoOutputConfigurationOptionsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetVideoOutputs
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoOutputsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoOutputs", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetVideoOutputs GetVideoOutputs;

        public GetVideoOutputsRequest() { }
        public GetVideoOutputsRequest(GetVideoOutputs GetVideoOutputs) { this.GetVideoOutputs = GetVideoOutputs; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoOutputsResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class GetVideoOutputsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="VideoOutputs", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("VideoOutputs")]
        public VideoOutput[] GetVideoOutputsResponse1;
        public GetVideoOutputsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetVideoSourceConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoSourceConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoSourceConfiguration", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetVideoSourceConfiguration GetVideoSourceConfiguration;

        public GetVideoSourceConfigurationRequest() { }
        public GetVideoSourceConfigurationRequest(GetVideoSourceConfiguration GetVideoSourceConfiguration) { this.GetVideoSourceConfiguration = GetVideoSourceConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetVideoSourceConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoSourceConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoSourceConfigurationResponse", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetVideoSourceConfigurationResponse GetVideoSourceConfigurationResponse;

        public GetVideoSourceConfigurationResponse1() { }
        public GetVideoSourceConfigurationResponse1(GetVideoSourceConfigurationResponse value) { this.GetVideoSourceConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetVideoSourceConfigurationOptions
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoSourceConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoSourceConfigurationOptions", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetVideoSourceConfigurationOptions GetVideoSourceConfigurationOptions;

        public GetVideoSourceConfigurationOptionsRequest() { }
        public GetVideoSourceConfigurationOptionsRequest(GetVideoSourceConfigurationOptions GetVideoSourceConfigurationOptions) { this.GetVideoSourceConfigurationOptions = GetVideoSourceConfigurationOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetVideoSourceConfigurationOptionsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoSourceConfigurationOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoSourceConfigurationOptionsResponse", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetVideoSourceConfigurationOptionsResponse GetVideoSourceConfigurationOptionsResponse;

        public GetVideoSourceConfigurationOptionsResponse1() { }
        public GetVideoSourceConfigurationOptionsResponse1(GetVideoSourceConfigurationOptionsResponse value) { this.GetVideoSourceConfigurationOptionsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetVideoSources
    {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class SendReceiveSerialCommand
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SendReceiveSerialCommandRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SendReceiveSerialCommand", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public SendReceiveSerialCommand SendReceiveSerialCommand;

        public SendReceiveSerialCommandRequest() { }
        public SendReceiveSerialCommandRequest(SendReceiveSerialCommand SendReceiveSerialCommand) { this.SendReceiveSerialCommand = SendReceiveSerialCommand; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class SendReceiveSerialCommandResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SendReceiveSerialCommandResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SendReceiveSerialCommandResponse", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public SendReceiveSerialCommandResponse SendReceiveSerialCommandResponse;

        public SendReceiveSerialCommandResponse1() { }
        public SendReceiveSerialCommandResponse1(SendReceiveSerialCommandResponse value) { this.SendReceiveSerialCommandResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class SetAudioOutputConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetAudioOutputConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetAudioOutputConfiguration", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public SetAudioOutputConfiguration SetAudioOutputConfiguration;

        public SetAudioOutputConfigurationRequest() { }
        public SetAudioOutputConfigurationRequest(SetAudioOutputConfiguration SetAudioOutputConfiguration) { this.SetAudioOutputConfiguration = SetAudioOutputConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class SetAudioOutputConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetAudioOutputConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetAudioOutputConfigurationResponse", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public SetAudioOutputConfigurationResponse SetAudioOutputConfigurationResponse;

        public SetAudioOutputConfigurationResponse1() { }
        public SetAudioOutputConfigurationResponse1(SetAudioOutputConfigurationResponse value) { this.SetAudioOutputConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class SetAudioSourceConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetAudioSourceConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetAudioSourceConfiguration", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public SetAudioSourceConfiguration SetAudioSourceConfiguration;

        public SetAudioSourceConfigurationRequest() { }
        public SetAudioSourceConfigurationRequest(SetAudioSourceConfiguration SetAudioSourceConfiguration) { this.SetAudioSourceConfiguration = SetAudioSourceConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class SetAudioSourceConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetAudioSourceConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetAudioSourceConfigurationResponse", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public SetAudioSourceConfigurationResponse SetAudioSourceConfigurationResponse;

        public SetAudioSourceConfigurationResponse1() { }
        public SetAudioSourceConfigurationResponse1(SetAudioSourceConfigurationResponse value) { this.SetAudioSourceConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class SetSerialPortConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetSerialPortConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSerialPortConfiguration", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public SetSerialPortConfiguration SetSerialPortConfiguration;

        public SetSerialPortConfigurationRequest() { }
        public SetSerialPortConfigurationRequest(SetSerialPortConfiguration SetSerialPortConfiguration) { this.SetSerialPortConfiguration = SetSerialPortConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class SetSerialPortConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetSerialPortConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSerialPortConfigurationResponse", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public SetSerialPortConfigurationResponse SetSerialPortConfigurationResponse;

        public SetSerialPortConfigurationResponse1() { }
        public SetSerialPortConfigurationResponse1(SetSerialPortConfigurationResponse value) { this.SetSerialPortConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class SetVideoOutputConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetVideoOutputConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetVideoOutputConfiguration", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public SetVideoOutputConfiguration SetVideoOutputConfiguration;

        public SetVideoOutputConfigurationRequest() { }
        public SetVideoOutputConfigurationRequest(SetVideoOutputConfiguration SetVideoOutputConfiguration) { this.SetVideoOutputConfiguration = SetVideoOutputConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class SetVideoOutputConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetVideoOutputConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetVideoOutputConfigurationResponse", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public SetVideoOutputConfigurationResponse SetVideoOutputConfigurationResponse;

        public SetVideoOutputConfigurationResponse1() { }
        public SetVideoOutputConfigurationResponse1(SetVideoOutputConfigurationResponse value) { this.SetVideoOutputConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class SetVideoSourceConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetVideoSourceConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetVideoSourceConfiguration", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public SetVideoSourceConfiguration SetVideoSourceConfiguration;

        public SetVideoSourceConfigurationRequest() { }
        public SetVideoSourceConfigurationRequest(SetVideoSourceConfiguration SetVideoSourceConfiguration) { this.SetVideoSourceConfiguration = SetVideoSourceConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class SetVideoSourceConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetVideoSourceConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetVideoSourceConfigurationResponse", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public SetVideoSourceConfigurationResponse SetVideoSourceConfigurationResponse;

        public SetVideoSourceConfigurationResponse1() { }
        public SetVideoSourceConfigurationResponse1(SetVideoSourceConfigurationResponse value) { this.SetVideoSourceConfigurationResponse = value; }
    }

}
