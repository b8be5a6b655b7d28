// Stands in for the svcutil proxy generated from the ONVIF WSDLs (namespace OnvifServicesLatest.DeviceIO).
// Written by stubs/OnvifServices/gen/gen.py from what the callers use; do not edit by hand.
namespace OnvifServicesLatest.DeviceIO
{
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", ConfigurationName="OnvifServicesLatest.DeviceIO.DeviceIOPort")]
    public interface DeviceIOPort
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioOutputConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioOutputConfigurationResponse GetAudioOutputConfiguration(GetAudioOutputConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioOutputConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioOutputConfiguration(GetAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioOutputConfigurationResponse EndGetAudioOutputConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioOutputConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioOutputConfigurationOptionsResponse GetAudioOutputConfigurationOptions(GetAudioOutputConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioOutputConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioOutputConfigurationOptions(GetAudioOutputConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioOutputConfigurationOptionsResponse EndGetAudioOutputConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioOutputs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioOutputsResponse GetAudioOutputs(GetAudioOutputsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioOutputs", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioOutputs(GetAudioOutputsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioOutputsResponse EndGetAudioOutputs(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioSourceConfigurationResponse GetAudioSourceConfiguration(GetAudioSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioSourceConfiguration(GetAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioSourceConfigurationResponse EndGetAudioSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioSourceConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioSourceConfigurationOptionsResponse GetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioSourceConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioSourceConfigurationOptionsResponse EndGetAudioSourceConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioSources", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioSourcesResponse GetAudioSources(GetAudioSourcesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetAudioSources", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioSources(GetAudioSourcesRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioSourcesResponse EndGetAudioSources(System.IAsyncResult result);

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
        GetRelayOutputsResponse GetRelayOutputs(GetRelayOutputsRequest1 request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetRelayOutputs", ReplyAction="*")]
        System.IAsyncResult BeginGetRelayOutputs(GetRelayOutputsRequest1 request, System.AsyncCallback callback, object asyncState);

        GetRelayOutputsResponse EndGetRelayOutputs(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetSerialPortConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetSerialPortConfigurationResponse GetSerialPortConfiguration(GetSerialPortConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetSerialPortConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetSerialPortConfiguration(GetSerialPortConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetSerialPortConfigurationResponse EndGetSerialPortConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetSerialPortConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetSerialPortConfigurationOptionsResponse GetSerialPortConfigurationOptions(GetSerialPortConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetSerialPortConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetSerialPortConfigurationOptions(GetSerialPortConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetSerialPortConfigurationOptionsResponse EndGetSerialPortConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetSerialPorts", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetSerialPortsResponse GetSerialPorts(GetSerialPortsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetSerialPorts", ReplyAction="*")]
        System.IAsyncResult BeginGetSerialPorts(GetSerialPortsRequest request, System.AsyncCallback callback, object asyncState);

        GetSerialPortsResponse EndGetSerialPorts(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoOutputConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoOutputConfigurationResponse GetVideoOutputConfiguration(GetVideoOutputConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoOutputConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoOutputConfiguration(GetVideoOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoOutputConfigurationResponse EndGetVideoOutputConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoOutputConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoOutputConfigurationOptionsResponse GetVideoOutputConfigurationOptions(GetVideoOutputConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoOutputConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoOutputConfigurationOptions(GetVideoOutputConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoOutputConfigurationOptionsResponse EndGetVideoOutputConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoOutputs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoOutputsResponse GetVideoOutputs(GetVideoOutputsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoOutputs", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoOutputs(GetVideoOutputsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoOutputsResponse EndGetVideoOutputs(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoSourceConfigurationResponse GetVideoSourceConfiguration(GetVideoSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSourceConfiguration(GetVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoSourceConfigurationResponse EndGetVideoSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoSourceConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoSourceConfigurationOptionsResponse GetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoSourceConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoSourceConfigurationOptionsResponse EndGetVideoSourceConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoSources", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoSourcesResponse GetVideoSources(GetVideoSourcesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/GetVideoSources", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSources(GetVideoSourcesRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoSourcesResponse EndGetVideoSources(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/SendReceiveSerialCommand", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SendReceiveSerialCommandResponse SendReceiveSerialCommand(SendReceiveSerialCommandRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/SendReceiveSerialCommand", ReplyAction="*")]
        System.IAsyncResult BeginSendReceiveSerialCommand(SendReceiveSerialCommandRequest request, System.AsyncCallback callback, object asyncState);

        SendReceiveSerialCommandResponse EndSendReceiveSerialCommand(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetAudioOutputConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetAudioOutputConfigurationResponse SetAudioOutputConfiguration(SetAudioOutputConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetAudioOutputConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetAudioOutputConfiguration(SetAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetAudioOutputConfigurationResponse EndSetAudioOutputConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetAudioSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetAudioSourceConfigurationResponse SetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetAudioSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetAudioSourceConfigurationResponse EndSetAudioSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetSerialPortConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetSerialPortConfigurationResponse SetSerialPortConfiguration(SetSerialPortConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetSerialPortConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetSerialPortConfiguration(SetSerialPortConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetSerialPortConfigurationResponse EndSetSerialPortConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetVideoOutputConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoOutputConfigurationResponse SetVideoOutputConfiguration(SetVideoOutputConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetVideoOutputConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetVideoOutputConfiguration(SetVideoOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoOutputConfigurationResponse EndSetVideoOutputConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetVideoSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoSourceConfigurationResponse SetVideoSourceConfiguration(SetVideoSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/deviceIO/wsdl/SetVideoSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetVideoSourceConfiguration(SetVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoSourceConfigurationResponse EndSetVideoSourceConfiguration(System.IAsyncResult result);

    }

    public interface DeviceIOPortChannel : DeviceIOPort, System.ServiceModel.IClientChannel { }

    public partial class DeviceIOPortClient : System.ServiceModel.ClientBase<DeviceIOPort>, DeviceIOPort
    {
        public DeviceIOPortClient() { }
        public DeviceIOPortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public GetAudioOutputConfigurationResponse GetAudioOutputConfiguration(GetAudioOutputConfigurationRequest request) { return base.Channel.GetAudioOutputConfiguration(request); }
        public System.IAsyncResult BeginGetAudioOutputConfiguration(GetAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioOutputConfiguration(request, callback, asyncState); }
        public GetAudioOutputConfigurationResponse EndGetAudioOutputConfiguration(System.IAsyncResult result) { return base.Channel.EndGetAudioOutputConfiguration(result); }
        public GetAudioOutputConfigurationOptionsResponse GetAudioOutputConfigurationOptions(GetAudioOutputConfigurationOptionsRequest request) { return base.Channel.GetAudioOutputConfigurationOptions(request); }
        public System.IAsyncResult BeginGetAudioOutputConfigurationOptions(GetAudioOutputConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioOutputConfigurationOptions(request, callback, asyncState); }
        public GetAudioOutputConfigurationOptionsResponse EndGetAudioOutputConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetAudioOutputConfigurationOptions(result); }
        public GetAudioOutputsResponse GetAudioOutputs(GetAudioOutputsRequest request) { return base.Channel.GetAudioOutputs(request); }
        public System.IAsyncResult BeginGetAudioOutputs(GetAudioOutputsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioOutputs(request, callback, asyncState); }
        public GetAudioOutputsResponse EndGetAudioOutputs(System.IAsyncResult result) { return base.Channel.EndGetAudioOutputs(result); }
        public GetAudioSourceConfigurationResponse GetAudioSourceConfiguration(GetAudioSourceConfigurationRequest request) { return base.Channel.GetAudioSourceConfiguration(request); }
        public System.IAsyncResult BeginGetAudioSourceConfiguration(GetAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioSourceConfiguration(request, callback, asyncState); }
        public GetAudioSourceConfigurationResponse EndGetAudioSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndGetAudioSourceConfiguration(result); }
        public GetAudioSourceConfigurationOptionsResponse GetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request) { return base.Channel.GetAudioSourceConfigurationOptions(request); }
        public System.IAsyncResult BeginGetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioSourceConfigurationOptions(request, callback, asyncState); }
        public GetAudioSourceConfigurationOptionsResponse EndGetAudioSourceConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetAudioSourceConfigurationOptions(result); }
        public GetAudioSourcesResponse GetAudioSources(GetAudioSourcesRequest request) { return base.Channel.GetAudioSources(request); }
        public System.IAsyncResult BeginGetAudioSources(GetAudioSourcesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioSources(request, callback, asyncState); }
        public GetAudioSourcesResponse EndGetAudioSources(System.IAsyncResult result) { return base.Channel.EndGetAudioSources(result); }
        public GetDigitalInputsResponse GetDigitalInputs(GetDigitalInputsRequest request) { return base.Channel.GetDigitalInputs(request); }
        public System.IAsyncResult BeginGetDigitalInputs(GetDigitalInputsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetDigitalInputs(request, callback, asyncState); }
        public GetDigitalInputsResponse EndGetDigitalInputs(System.IAsyncResult result) { return base.Channel.EndGetDigitalInputs(result); }
        public GetRelayOutputOptionsResponse GetRelayOutputOptions(GetRelayOutputOptionsRequest request) { return base.Channel.GetRelayOutputOptions(request); }
        public System.IAsyncResult BeginGetRelayOutputOptions(GetRelayOutputOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetRelayOutputOptions(request, callback, asyncState); }
        public GetRelayOutputOptionsResponse EndGetRelayOutputOptions(System.IAsyncResult result) { return base.Channel.EndGetRelayOutputOptions(result); }
        public GetRelayOutputsResponse GetRelayOutputs(GetRelayOutputsRequest1 request) { return base.Channel.GetRelayOutputs(request); }
        public System.IAsyncResult BeginGetRelayOutputs(GetRelayOutputsRequest1 request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetRelayOutputs(request, callback, asyncState); }
        public GetRelayOutputsResponse EndGetRelayOutputs(System.IAsyncResult result) { return base.Channel.EndGetRelayOutputs(result); }
        public GetSerialPortConfigurationResponse GetSerialPortConfiguration(GetSerialPortConfigurationRequest request) { return base.Channel.GetSerialPortConfiguration(request); }
        public System.IAsyncResult BeginGetSerialPortConfiguration(GetSerialPortConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetSerialPortConfiguration(request, callback, asyncState); }
        public GetSerialPortConfigurationResponse EndGetSerialPortConfiguration(System.IAsyncResult result) { return base.Channel.EndGetSerialPortConfiguration(result); }
        public GetSerialPortConfigurationOptionsResponse GetSerialPortConfigurationOptions(GetSerialPortConfigurationOptionsRequest request) { return base.Channel.GetSerialPortConfigurationOptions(request); }
        public System.IAsyncResult BeginGetSerialPortConfigurationOptions(GetSerialPortConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetSerialPortConfigurationOptions(request, callback, asyncState); }
        public GetSerialPortConfigurationOptionsResponse EndGetSerialPortConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetSerialPortConfigurationOptions(result); }
        public GetSerialPortsResponse GetSerialPorts(GetSerialPortsRequest request) { return base.Channel.GetSerialPorts(request); }
        public System.IAsyncResult BeginGetSerialPorts(GetSerialPortsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetSerialPorts(request, callback, asyncState); }
        public GetSerialPortsResponse EndGetSerialPorts(System.IAsyncResult result) { return base.Channel.EndGetSerialPorts(result); }
        public GetVideoOutputConfigurationResponse GetVideoOutputConfiguration(GetVideoOutputConfigurationRequest request) { return base.Channel.GetVideoOutputConfiguration(request); }
        public System.IAsyncResult BeginGetVideoOutputConfiguration(GetVideoOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoOutputConfiguration(request, callback, asyncState); }
        public GetVideoOutputConfigurationResponse EndGetVideoOutputConfiguration(System.IAsyncResult result) { return base.Channel.EndGetVideoOutputConfiguration(result); }
        public GetVideoOutputConfigurationOptionsResponse GetVideoOutputConfigurationOptions(GetVideoOutputConfigurationOptionsRequest request) { return base.Channel.GetVideoOutputConfigurationOptions(request); }
        public System.IAsyncResult BeginGetVideoOutputConfigurationOptions(GetVideoOutputConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoOutputConfigurationOptions(request, callback, asyncState); }
        public GetVideoOutputConfigurationOptionsResponse EndGetVideoOutputConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetVideoOutputConfigurationOptions(result); }
        public GetVideoOutputsResponse GetVideoOutputs(GetVideoOutputsRequest request) { return base.Channel.GetVideoOutputs(request); }
        public System.IAsyncResult BeginGetVideoOutputs(GetVideoOutputsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoOutputs(request, callback, asyncState); }
        public GetVideoOutputsResponse EndGetVideoOutputs(System.IAsyncResult result) { return base.Channel.EndGetVideoOutputs(result); }
        public GetVideoSourceConfigurationResponse GetVideoSourceConfiguration(GetVideoSourceConfigurationRequest request) { return base.Channel.GetVideoSourceConfiguration(request); }
        public System.IAsyncResult BeginGetVideoSourceConfiguration(GetVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoSourceConfiguration(request, callback, asyncState); }
        public GetVideoSourceConfigurationResponse EndGetVideoSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndGetVideoSourceConfiguration(result); }
        public GetVideoSourceConfigurationOptionsResponse GetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request) { return base.Channel.GetVideoSourceConfigurationOptions(request); }
        public System.IAsyncResult BeginGetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoSourceConfigurationOptions(request, callback, asyncState); }
        public GetVideoSourceConfigurationOptionsResponse EndGetVideoSourceConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetVideoSourceConfigurationOptions(result); }
        public GetVideoSourcesResponse GetVideoSources(GetVideoSourcesRequest request) { return base.Channel.GetVideoSources(request); }
        public System.IAsyncResult BeginGetVideoSources(GetVideoSourcesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoSources(request, callback, asyncState); }
        public GetVideoSourcesResponse EndGetVideoSources(System.IAsyncResult result) { return base.Channel.EndGetVideoSources(result); }
        public SendReceiveSerialCommandResponse SendReceiveSerialCommand(SendReceiveSerialCommandRequest request) { return base.Channel.SendReceiveSerialCommand(request); }
        public System.IAsyncResult BeginSendReceiveSerialCommand(SendReceiveSerialCommandRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSendReceiveSerialCommand(request, callback, asyncState); }
        public SendReceiveSerialCommandResponse EndSendReceiveSerialCommand(System.IAsyncResult result) { return base.Channel.EndSendReceiveSerialCommand(result); }
        public SetAudioOutputConfigurationResponse SetAudioOutputConfiguration(SetAudioOutputConfigurationRequest request) { return base.Channel.SetAudioOutputConfiguration(request); }
        public System.IAsyncResult BeginSetAudioOutputConfiguration(SetAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetAudioOutputConfiguration(request, callback, asyncState); }
        public SetAudioOutputConfigurationResponse EndSetAudioOutputConfiguration(System.IAsyncResult result) { return base.Channel.EndSetAudioOutputConfiguration(result); }
        public SetAudioSourceConfigurationResponse SetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request) { return base.Channel.SetAudioSourceConfiguration(request); }
        public System.IAsyncResult BeginSetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetAudioSourceConfiguration(request, callback, asyncState); }
        public SetAudioSourceConfigurationResponse EndSetAudioSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndSetAudioSourceConfiguration(result); }
        public SetSerialPortConfigurationResponse SetSerialPortConfiguration(SetSerialPortConfigurationRequest request) { return base.Channel.SetSerialPortConfiguration(request); }
        public System.IAsyncResult BeginSetSerialPortConfiguration(SetSerialPortConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetSerialPortConfiguration(request, callback, asyncState); }
        public SetSerialPortConfigurationResponse EndSetSerialPortConfiguration(System.IAsyncResult result) { return base.Channel.EndSetSerialPortConfiguration(result); }
        public SetVideoOutputConfigurationResponse SetVideoOutputConfiguration(SetVideoOutputConfigurationRequest request) { return base.Channel.SetVideoOutputConfiguration(request); }
        public System.IAsyncResult BeginSetVideoOutputConfiguration(SetVideoOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetVideoOutputConfiguration(request, callback, asyncState); }
        public SetVideoOutputConfigurationResponse EndSetVideoOutputConfiguration(System.IAsyncResult result) { return base.Channel.EndSetVideoOutputConfiguration(result); }
        public SetVideoSourceConfigurationResponse SetVideoSourceConfiguration(SetVideoSourceConfigurationRequest request) { return base.Channel.SetVideoSourceConfiguration(request); }
        public System.IAsyncResult BeginSetVideoSourceConfiguration(SetVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetVideoSourceConfiguration(request, callback, asyncState); }
        public SetVideoSourceConfigurationResponse EndSetVideoSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndSetVideoSourceConfiguration(result); }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAudioOutputConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class GetAudioOutputConfigurationResponse
    {
        public GetAudioOutputConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAudioOutputConfigurationOptionsResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class GetAudioOutputConfigurationOptionsResponse
    {
        public GetAudioOutputConfigurationOptionsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetAudioOutputs
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioOutputsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioOutputs", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetAudioOutputs GetAudioOutputs;

        public GetAudioOutputsRequest() { }
        public GetAudioOutputsRequest(GetAudioOutputs GetAudioOutputs) { this.GetAudioOutputs = GetAudioOutputs; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAudioOutputsResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class GetAudioOutputsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Token", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Token")]
        public string[] GetAudioOutputsResponse1;
        public GetAudioOutputsResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAudioSourceConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class GetAudioSourceConfigurationResponse
    {
        public GetAudioSourceConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAudioSourceConfigurationOptionsResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class GetAudioSourceConfigurationOptionsResponse
    {
        public GetAudioSourceConfigurationOptionsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetAudioSources
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioSourcesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioSources", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetAudioSources GetAudioSources;

        public GetAudioSourcesRequest() { }
        public GetAudioSourcesRequest(GetAudioSources GetAudioSources) { this.GetAudioSources = GetAudioSources; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAudioSourcesResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class GetAudioSourcesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Token", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Token")]
        public string[] GetAudioSourcesResponse1;
        public GetAudioSourcesResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRelayOutputsResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class GetRelayOutputsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RelayOutputs", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RelayOutputs")]
        public RelayOutput[] RelayOutputs;
        public GetRelayOutputsResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSerialPortConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class GetSerialPortConfigurationResponse
    {
        public GetSerialPortConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSerialPortConfigurationOptionsResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class GetSerialPortConfigurationOptionsResponse
    {
        public GetSerialPortConfigurationOptionsResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoOutputConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class GetVideoOutputConfigurationResponse
    {
        public GetVideoOutputConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoOutputConfigurationOptionsResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class GetVideoOutputConfigurationOptionsResponse
    {
        public GetVideoOutputConfigurationOptionsResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoSourceConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class GetVideoSourceConfigurationResponse
    {
        public GetVideoSourceConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoSourceConfigurationOptionsResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class GetVideoSourceConfigurationOptionsResponse
    {
        public GetVideoSourceConfigurationOptionsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/deviceIO/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsNullable=false)]
    public partial class GetVideoSources
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoSourcesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoSources", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        public GetVideoSources GetVideoSources;

        public GetVideoSourcesRequest() { }
        public GetVideoSourcesRequest(GetVideoSources GetVideoSources) { this.GetVideoSources = GetVideoSources; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoSourcesResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class GetVideoSourcesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Token", Namespace="http://www.onvif.org/ver10/deviceIO/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Token")]
        public string[] GetVideoSourcesResponse1;
        public GetVideoSourcesResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="SendReceiveSerialCommandResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class SendReceiveSerialCommandResponse
    {
        public SendReceiveSerialCommandResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetAudioOutputConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class SetAudioOutputConfigurationResponse
    {
        public SetAudioOutputConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetAudioSourceConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class SetAudioSourceConfigurationResponse
    {
        public SetAudioSourceConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetSerialPortConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class SetSerialPortConfigurationResponse
    {
        public SetSerialPortConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetVideoOutputConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class SetVideoOutputConfigurationResponse
    {
        public SetVideoOutputConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetVideoSourceConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/deviceIO/wsdl", IsWrapped=true)]
    public partial class SetVideoSourceConfigurationResponse
    {
        public SetVideoSourceConfigurationResponse() { }
    }

}
