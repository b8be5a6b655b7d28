// Stands in for the svcutil proxy generated from the ONVIF WSDLs (namespace OnvifServicesLatest.PTZ).
// Written by stubs/OnvifServices/gen/gen.py from what the callers use; do not edit by hand.
namespace OnvifServicesLatest.PTZ
{
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", ConfigurationName="OnvifServicesLatest.PTZ.PTZ")]
    public interface PTZ
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/AbsoluteMove", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AbsoluteMoveResponse AbsoluteMove(AbsoluteMoveRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/AbsoluteMove", ReplyAction="*")]
        System.IAsyncResult BeginAbsoluteMove(AbsoluteMoveRequest request, System.AsyncCallback callback, object asyncState);

        AbsoluteMoveResponse EndAbsoluteMove(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/ContinuousMove", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ContinuousMoveResponse ContinuousMove(ContinuousMoveRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/ContinuousMove", ReplyAction="*")]
        System.IAsyncResult BeginContinuousMove(ContinuousMoveRequest request, System.AsyncCallback callback, object asyncState);

        ContinuousMoveResponse EndContinuousMove(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/CreatePresetTour", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreatePresetTourResponse CreatePresetTour(CreatePresetTourRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/CreatePresetTour", ReplyAction="*")]
        System.IAsyncResult BeginCreatePresetTour(CreatePresetTourRequest request, System.AsyncCallback callback, object asyncState);

        CreatePresetTourResponse EndCreatePresetTour(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetCompatibleConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCompatibleConfigurationsResponse GetCompatibleConfigurations(GetCompatibleConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/GetCompatibleConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleConfigurations(GetCompatibleConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetCompatibleConfigurationsResponse EndGetCompatibleConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetConfigurationResponse GetConfiguration(GetConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/GetConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetConfiguration(GetConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetConfigurationResponse EndGetConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetConfigurationOptionsResponse GetConfigurationOptions(GetConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/GetConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetConfigurationOptions(GetConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetConfigurationOptionsResponse EndGetConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetConfigurationsResponse GetConfigurations(GetConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/GetConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetConfigurations(GetConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetConfigurationsResponse EndGetConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetNode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetNodeResponse GetNode(GetNodeRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/GetNode", ReplyAction="*")]
        System.IAsyncResult BeginGetNode(GetNodeRequest request, System.AsyncCallback callback, object asyncState);

        GetNodeResponse EndGetNode(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetNodes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetNodesResponse GetNodes(GetNodesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/GetNodes", ReplyAction="*")]
        System.IAsyncResult BeginGetNodes(GetNodesRequest request, System.AsyncCallback callback, object asyncState);

        GetNodesResponse EndGetNodes(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetPresetTour", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetPresetTourResponse GetPresetTour(GetPresetTourRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/GetPresetTour", ReplyAction="*")]
        System.IAsyncResult BeginGetPresetTour(GetPresetTourRequest request, System.AsyncCallback callback, object asyncState);

        GetPresetTourResponse EndGetPresetTour(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetPresetTourOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetPresetTourOptionsResponse GetPresetTourOptions(GetPresetTourOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/GetPresetTourOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetPresetTourOptions(GetPresetTourOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetPresetTourOptionsResponse EndGetPresetTourOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetPresetTours", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetPresetToursResponse GetPresetTours(GetPresetToursRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/GetPresetTours", ReplyAction="*")]
        System.IAsyncResult BeginGetPresetTours(GetPresetToursRequest request, System.AsyncCallback callback, object asyncState);

        GetPresetToursResponse EndGetPresetTours(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetPresets", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetPresetsResponse GetPresets(GetPresetsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/GetPresets", ReplyAction="*")]
        System.IAsyncResult BeginGetPresets(GetPresetsRequest request, System.AsyncCallback callback, object asyncState);

        GetPresetsResponse EndGetPresets(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetServiceCapabilities", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetServiceCapabilitiesResponse GetServiceCapabilities(GetServiceCapabilitiesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/GetServiceCapabilities", ReplyAction="*")]
        System.IAsyncResult BeginGetServiceCapabilities(GetServiceCapabilitiesRequest request, System.AsyncCallback callback, object asyncState);

        GetServiceCapabilitiesResponse EndGetServiceCapabilities(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetStatusResponse GetStatus(GetStatusRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/GetStatus", ReplyAction="*")]
        System.IAsyncResult BeginGetStatus(GetStatusRequest request, System.AsyncCallback callback, object asyncState);

        GetStatusResponse EndGetStatus(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GotoHomePosition", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GotoHomePositionResponse GotoHomePosition(GotoHomePositionRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/GotoHomePosition", ReplyAction="*")]
        System.IAsyncResult BeginGotoHomePosition(GotoHomePositionRequest request, System.AsyncCallback callback, object asyncState);

        GotoHomePositionResponse EndGotoHomePosition(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GotoPreset", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GotoPresetResponse GotoPreset(GotoPresetRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/GotoPreset", ReplyAction="*")]
        System.IAsyncResult BeginGotoPreset(GotoPresetRequest request, System.AsyncCallback callback, object asyncState);

        GotoPresetResponse EndGotoPreset(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/ModifyPresetTour", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ModifyPresetTourResponse ModifyPresetTour(ModifyPresetTourRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/ModifyPresetTour", ReplyAction="*")]
        System.IAsyncResult BeginModifyPresetTour(ModifyPresetTourRequest request, System.AsyncCallback callback, object asyncState);

        ModifyPresetTourResponse EndModifyPresetTour(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/OperatePresetTour", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        OperatePresetTourResponse OperatePresetTour(OperatePresetTourRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/OperatePresetTour", ReplyAction="*")]
        System.IAsyncResult BeginOperatePresetTour(OperatePresetTourRequest request, System.AsyncCallback callback, object asyncState);

        OperatePresetTourResponse EndOperatePresetTour(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/RelativeMove", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RelativeMoveResponse RelativeMove(RelativeMoveRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/RelativeMove", ReplyAction="*")]
        System.IAsyncResult BeginRelativeMove(RelativeMoveRequest request, System.AsyncCallback callback, object asyncState);

        RelativeMoveResponse EndRelativeMove(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/RemovePreset", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemovePresetResponse RemovePreset(RemovePresetRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/RemovePreset", ReplyAction="*")]
        System.IAsyncResult BeginRemovePreset(RemovePresetRequest request, System.AsyncCallback callback, object asyncState);

        RemovePresetResponse EndRemovePreset(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/RemovePresetTour", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemovePresetTourResponse RemovePresetTour(RemovePresetTourRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/RemovePresetTour", ReplyAction="*")]
        System.IAsyncResult BeginRemovePresetTour(RemovePresetTourRequest request, System.AsyncCallback callback, object asyncState);

        RemovePresetTourResponse EndRemovePresetTour(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/SendAuxiliaryCommand", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SendAuxiliaryCommandResponse SendAuxiliaryCommand(SendAuxiliaryCommandRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/SendAuxiliaryCommand", ReplyAction="*")]
        System.IAsyncResult BeginSendAuxiliaryCommand(SendAuxiliaryCommandRequest request, System.AsyncCallback callback, object asyncState);

        SendAuxiliaryCommandResponse EndSendAuxiliaryCommand(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/SetConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetConfigurationResponse SetConfiguration(SetConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/SetConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetConfiguration(SetConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetConfigurationResponse EndSetConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/SetHomePosition", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetHomePositionResponse SetHomePosition(SetHomePositionRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/SetHomePosition", ReplyAction="*")]
        System.IAsyncResult BeginSetHomePosition(SetHomePositionRequest request, System.AsyncCallback callback, object asyncState);

        SetHomePositionResponse EndSetHomePosition(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/SetPreset", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetPresetResponse SetPreset(SetPresetRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/SetPreset", ReplyAction="*")]
        System.IAsyncResult BeginSetPreset(SetPresetRequest request, System.AsyncCallback callback, object asyncState);

        SetPresetResponse EndSetPreset(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/Stop", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        StopResponse Stop(StopRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/Stop", ReplyAction="*")]
        System.IAsyncResult BeginStop(StopRequest request, System.AsyncCallback callback, object asyncState);

        StopResponse EndStop(System.IAsyncResult result);

    }

    public interface PTZChannel : PTZ, System.ServiceModel.IClientChannel { }

    public partial class PTZClient : System.ServiceModel.ClientBase<PTZ>, PTZ
    {
        public PTZClient() { }
        public PTZClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public AbsoluteMoveResponse AbsoluteMove(AbsoluteMoveRequest request) { return base.Channel.AbsoluteMove(request); }
        public System.IAsyncResult BeginAbsoluteMove(AbsoluteMoveRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginAbsoluteMove(request, callback, asyncState); }
        public AbsoluteMoveResponse EndAbsoluteMove(System.IAsyncResult result) { return base.Channel.EndAbsoluteMove(result); }
        public ContinuousMoveResponse ContinuousMove(ContinuousMoveRequest request) { return base.Channel.ContinuousMove(request); }
        public System.IAsyncResult BeginContinuousMove(ContinuousMoveRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginContinuousMove(request, callback, asyncState); }
        public ContinuousMoveResponse EndContinuousMove(System.IAsyncResult result) { return base.Channel.EndContinuousMove(result); }
        public CreatePresetTourResponse CreatePresetTour(CreatePresetTourRequest request) { return base.Channel.CreatePresetTour(request); }
        public System.IAsyncResult BeginCreatePresetTour(CreatePresetTourRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginCreatePresetTour(request, callback, asyncState); }
        public CreatePresetTourResponse EndCreatePresetTour(System.IAsyncResult result) { return base.Channel.EndCreatePresetTour(result); }
        public GetCompatibleConfigurationsResponse GetCompatibleConfigurations(GetCompatibleConfigurationsRequest request) { return base.Channel.GetCompatibleConfigurations(request); }
        public System.IAsyncResult BeginGetCompatibleConfigurations(GetCompatibleConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCompatibleConfigurations(request, callback, asyncState); }
        public GetCompatibleConfigurationsResponse EndGetCompatibleConfigurations(System.IAsyncResult result) { return base.Channel.EndGetCompatibleConfigurations(result); }
        public GetConfigurationResponse GetConfiguration(GetConfigurationRequest request) { return base.Channel.GetConfiguration(request); }
        public System.IAsyncResult BeginGetConfiguration(GetConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetConfiguration(request, callback, asyncState); }
        public GetConfigurationResponse EndGetConfiguration(System.IAsyncResult result) { return base.Channel.EndGetConfiguration(result); }
        public GetConfigurationOptionsResponse GetConfigurationOptions(GetConfigurationOptionsRequest request) { return base.Channel.GetConfigurationOptions(request); }
        public System.IAsyncResult BeginGetConfigurationOptions(GetConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetConfigurationOptions(request, callback, asyncState); }
        public GetConfigurationOptionsResponse EndGetConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetConfigurationOptions(result); }
        public GetConfigurationsResponse GetConfigurations(GetConfigurationsRequest request) { return base.Channel.GetConfigurations(request); }
        public System.IAsyncResult BeginGetConfigurations(GetConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetConfigurations(request, callback, asyncState); }
        public GetConfigurationsResponse EndGetConfigurations(System.IAsyncResult result) { return base.Channel.EndGetConfigurations(result); }
        public GetNodeResponse GetNode(GetNodeRequest request) { return base.Channel.GetNode(request); }
        public System.IAsyncResult BeginGetNode(GetNodeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetNode(request, callback, asyncState); }
        public GetNodeResponse EndGetNode(System.IAsyncResult result) { return base.Channel.EndGetNode(result); }
        public GetNodesResponse GetNodes(GetNodesRequest request) { return base.Channel.GetNodes(request); }
        public System.IAsyncResult BeginGetNodes(GetNodesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetNodes(request, callback, asyncState); }
        public GetNodesResponse EndGetNodes(System.IAsyncResult result) { return base.Channel.EndGetNodes(result); }
        public GetPresetTourResponse GetPresetTour(GetPresetTourRequest request) { return base.Channel.GetPresetTour(request); }
        public System.IAsyncResult BeginGetPresetTour(GetPresetTourRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetPresetTour(request, callback, asyncState); }
        public GetPresetTourResponse EndGetPresetTour(System.IAsyncResult result) { return base.Channel.EndGetPresetTour(result); }
        public GetPresetTourOptionsResponse GetPresetTourOptions(GetPresetTourOptionsRequest request) { return base.Channel.GetPresetTourOptions(request); }
        public System.IAsyncResult BeginGetPresetTourOptions(GetPresetTourOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetPresetTourOptions(request, callback, asyncState); }
        public GetPresetTourOptionsResponse EndGetPresetTourOptions(System.IAsyncResult result) { return base.Channel.EndGetPresetTourOptions(result); }
        public GetPresetToursResponse GetPresetTours(GetPresetToursRequest request) { return base.Channel.GetPresetTours(request); }
        public System.IAsyncResult BeginGetPresetTours(GetPresetToursRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetPresetTours(request, callback, asyncState); }
        public GetPresetToursResponse EndGetPresetTours(System.IAsyncResult result) { return base.Channel.EndGetPresetTours(result); }
        public GetPresetsResponse GetPresets(GetPresetsRequest request) { return base.Channel.GetPresets(request); }
        public System.IAsyncResult BeginGetPresets(GetPresetsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetPresets(request, callback, asyncState); }
        public GetPresetsResponse EndGetPresets(System.IAsyncResult result) { return base.Channel.EndGetPresets(result); }
        public GetServiceCapabilitiesResponse GetServiceCapabilities(GetServiceCapabilitiesRequest request) { return base.Channel.GetServiceCapabilities(request); }
        public System.IAsyncResult BeginGetServiceCapabilities(GetServiceCapabilitiesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetServiceCapabilities(request, callback, asyncState); }
        public GetServiceCapabilitiesResponse EndGetServiceCapabilities(System.IAsyncResult result) { return base.Channel.EndGetServiceCapabilities(result); }
        public GetStatusResponse GetStatus(GetStatusRequest request) { return base.Channel.GetStatus(request); }
        public System.IAsyncResult BeginGetStatus(GetStatusRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetStatus(request, callback, asyncState); }
        public GetStatusResponse EndGetStatus(System.IAsyncResult result) { return base.Channel.EndGetStatus(result); }
        public GotoHomePositionResponse GotoHomePosition(GotoHomePositionRequest request) { return base.Channel.GotoHomePosition(request); }
        public System.IAsyncResult BeginGotoHomePosition(GotoHomePositionRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGotoHomePosition(request, callback, asyncState); }
        public GotoHomePositionResponse EndGotoHomePosition(System.IAsyncResult result) { return base.Channel.EndGotoHomePosition(result); }
        public GotoPresetResponse GotoPreset(GotoPresetRequest request) { return base.Channel.GotoPreset(request); }
        public System.IAsyncResult BeginGotoPreset(GotoPresetRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGotoPreset(request, callback, asyncState); }
        public GotoPresetResponse EndGotoPreset(System.IAsyncResult result) { return base.Channel.EndGotoPreset(result); }
        public ModifyPresetTourResponse ModifyPresetTour(ModifyPresetTourRequest request) { return base.Channel.ModifyPresetTour(request); }
        public System.IAsyncResult BeginModifyPresetTour(ModifyPresetTourRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginModifyPresetTour(request, callback, asyncState); }
        public ModifyPresetTourResponse EndModifyPresetTour(System.IAsyncResult result) { return base.Channel.EndModifyPresetTour(result); }
        public OperatePresetTourResponse OperatePresetTour(OperatePresetTourRequest request) { return base.Channel.OperatePresetTour(request); }
        public System.IAsyncResult BeginOperatePresetTour(OperatePresetTourRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginOperatePresetTour(request, callback, asyncState); }
        public OperatePresetTourResponse EndOperatePresetTour(System.IAsyncResult result) { return base.Channel.EndOperatePresetTour(result); }
        public RelativeMoveResponse RelativeMove(RelativeMoveRequest request) { return base.Channel.RelativeMove(request); }
        public System.IAsyncResult BeginRelativeMove(RelativeMoveRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRelativeMove(request, callback, asyncState); }
        public RelativeMoveResponse EndRelativeMove(System.IAsyncResult result) { return base.Channel.EndRelativeMove(result); }
        public RemovePresetResponse RemovePreset(RemovePresetRequest request) { return base.Channel.RemovePreset(request); }
        public System.IAsyncResult BeginRemovePreset(RemovePresetRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemovePreset(request, callback, asyncState); }
        public RemovePresetResponse EndRemovePreset(System.IAsyncResult result) { return base.Channel.EndRemovePreset(result); }
        public RemovePresetTourResponse RemovePresetTour(RemovePresetTourRequest request) { return base.Channel.RemovePresetTour(request); }
        public System.IAsyncResult BeginRemovePresetTour(RemovePresetTourRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemovePresetTour(request, callback, asyncState); }
        public RemovePresetTourResponse EndRemovePresetTour(System.IAsyncResult result) { return base.Channel.EndRemovePresetTour(result); }
        public SendAuxiliaryCommandResponse SendAuxiliaryCommand(SendAuxiliaryCommandRequest request) { return base.Channel.SendAuxiliaryCommand(request); }
        public System.IAsyncResult BeginSendAuxiliaryCommand(SendAuxiliaryCommandRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSendAuxiliaryCommand(request, callback, asyncState); }
        public SendAuxiliaryCommandResponse EndSendAuxiliaryCommand(System.IAsyncResult result) { return base.Channel.EndSendAuxiliaryCommand(result); }
        public SetConfigurationResponse SetConfiguration(SetConfigurationRequest request) { return base.Channel.SetConfiguration(request); }
        public System.IAsyncResult BeginSetConfiguration(SetConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetConfiguration(request, callback, asyncState); }
        public SetConfigurationResponse EndSetConfiguration(System.IAsyncResult result) { return base.Channel.EndSetConfiguration(result); }
        public SetHomePositionResponse SetHomePosition(SetHomePositionRequest request) { return base.Channel.SetHomePosition(request); }
        public System.IAsyncResult BeginSetHomePosition(SetHomePositionRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetHomePosition(request, callback, asyncState); }
        public SetHomePositionResponse EndSetHomePosition(System.IAsyncResult result) { return base.Channel.EndSetHomePosition(result); }
        public SetPresetResponse SetPreset(SetPresetRequest request) { return base.Channel.SetPreset(request); }
        public System.IAsyncResult BeginSetPreset(SetPresetRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetPreset(request, callback, asyncState); }
        public SetPresetResponse EndSetPreset(System.IAsyncResult result) { return base.Channel.EndSetPreset(result); }
        public StopResponse Stop(StopRequest request) { return base.Channel.Stop(request); }
        public System.IAsyncResult BeginStop(StopRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginStop(request, callback, asyncState); }
        public StopResponse EndStop(System.IAsyncResult result) { return base.Channel.EndStop(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class AbsoluteMove
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Position", Order=1)]
        public PTZVector Position { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Speed", Order=2)]
        public PTZSpeed Speed { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AbsoluteMoveRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AbsoluteMove", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public AbsoluteMove AbsoluteMove;

        public AbsoluteMoveRequest() { }
        public AbsoluteMoveRequest(AbsoluteMove AbsoluteMove) { this.AbsoluteMove = AbsoluteMove; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="AbsoluteMoveResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class AbsoluteMoveResponse
    {
        public AbsoluteMoveResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class ContinuousMove
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Velocity", Order=1)]
        public PTZSpeed Velocity { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Timeout", Order=2)]
        public string Timeout { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ContinuousMoveRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ContinuousMove", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public ContinuousMove ContinuousMove;

        public ContinuousMoveRequest() { }
        public ContinuousMoveRequest(ContinuousMove ContinuousMove) { this.ContinuousMove = ContinuousMove; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="ContinuousMoveResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class ContinuousMoveResponse
    {
        public ContinuousMoveResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class CreatePresetTour
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreatePresetTourRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreatePresetTour", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public CreatePresetTour CreatePresetTour;

        public CreatePresetTourRequest() { }
        public CreatePresetTourRequest(CreatePresetTour CreatePresetTour) { this.CreatePresetTour = CreatePresetTour; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="CreatePresetTourResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class CreatePresetTourResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PresetTourToken", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public string PresetTourToken;
        public CreatePresetTourResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class GetCompatibleConfigurations
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleConfigurations", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public GetCompatibleConfigurations GetCompatibleConfigurations;

        public GetCompatibleConfigurationsRequest() { }
        public GetCompatibleConfigurationsRequest(GetCompatibleConfigurations GetCompatibleConfigurations) { this.GetCompatibleConfigurations = GetCompatibleConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCompatibleConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class GetCompatibleConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PTZConfiguration", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("PTZConfiguration")]
        public PTZConfiguration[] PTZConfiguration;
        public GetCompatibleConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class GetConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("PTZConfigurationToken", Order=0)]
        public string PTZConfigurationToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetConfiguration", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public GetConfiguration GetConfiguration;

        public GetConfigurationRequest() { }
        public GetConfigurationRequest(GetConfiguration GetConfiguration) { this.GetConfiguration = GetConfiguration; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class GetConfigurationResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PTZConfiguration", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public PTZConfiguration PTZConfiguration;
        public GetConfigurationResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class GetConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("ConfigurationToken", Order=0)]
        public string ConfigurationToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetConfigurationOptions", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public GetConfigurationOptions GetConfigurationOptions;

        public GetConfigurationOptionsRequest() { }
        public GetConfigurationOptionsRequest(GetConfigurationOptions GetConfigurationOptions) { this.GetConfigurationOptions = GetConfigurationOptions; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetConfigurationOptionsResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class GetConfigurationOptionsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PTZConfigurationOptions", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public PTZConfigurationOptions PTZConfigurationOptions;
        public GetConfigurationOptionsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class GetConfigurations
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetConfigurations", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public GetConfigurations GetConfigurations;

        public GetConfigurationsRequest() { }
        public GetConfigurationsRequest(GetConfigurations GetConfigurations) { this.GetConfigurations = GetConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class GetConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PTZConfiguration", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("PTZConfiguration")]
        public PTZConfiguration[] PTZConfiguration;
        public GetConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class GetNode
    {
        [System.Xml.Serialization.XmlElementAttribute("NodeToken", Order=0)]
        public string NodeToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetNodeRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetNode", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public GetNode GetNode;

        public GetNodeRequest() { }
        public GetNodeRequest(GetNode GetNode) { this.GetNode = GetNode; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNodeResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class GetNodeResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PTZNode", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public PTZNode PTZNode;
        public GetNodeResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class GetNodes
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetNodesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetNodes", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public GetNodes GetNodes;

        public GetNodesRequest() { }
        public GetNodesRequest(GetNodes GetNodes) { this.GetNodes = GetNodes; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNodesResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class GetNodesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PTZNode", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("PTZNode")]
        public PTZNode[] PTZNode;
        public GetNodesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class GetPresetTour
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetPresetTourRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetPresetTour", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public GetPresetTour GetPresetTour;

        public GetPresetTourRequest() { }
        public GetPresetTourRequest(GetPresetTour GetPresetTour) { this.GetPresetTour = GetPresetTour; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPresetTourResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class GetPresetTourResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PresetTour", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public PresetTour PresetTour;
        public GetPresetTourResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class GetPresetTourOptions
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetPresetTourOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetPresetTourOptions", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public GetPresetTourOptions GetPresetTourOptions;

        public GetPresetTourOptionsRequest() { }
        public GetPresetTourOptionsRequest(GetPresetTourOptions GetPresetTourOptions) { this.GetPresetTourOptions = GetPresetTourOptions; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPresetTourOptionsResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class GetPresetTourOptionsResponse
    {
        public GetPresetTourOptionsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class GetPresetTours
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetPresetToursRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetPresetTours", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public GetPresetTours GetPresetTours;

        public GetPresetToursRequest() { }
        public GetPresetToursRequest(GetPresetTours GetPresetTours) { this.GetPresetTours = GetPresetTours; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPresetToursResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class GetPresetToursResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PresetTour", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("PresetTour")]
        public PresetTour[] PresetTour;
        public GetPresetToursResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class GetPresets
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetPresetsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetPresets", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public GetPresets GetPresets;

        public GetPresetsRequest() { }
        public GetPresetsRequest(GetPresets GetPresets) { this.GetPresets = GetPresets; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPresetsResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class GetPresetsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Preset", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Preset")]
        public PTZPreset[] Preset;
        public GetPresetsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class GetServiceCapabilities
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetServiceCapabilitiesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetServiceCapabilities", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public GetServiceCapabilities GetServiceCapabilities;

        public GetServiceCapabilitiesRequest() { }
        public GetServiceCapabilitiesRequest(GetServiceCapabilities GetServiceCapabilities) { this.GetServiceCapabilities = GetServiceCapabilities; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetServiceCapabilitiesResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class GetServiceCapabilitiesResponse
    {
        public GetServiceCapabilitiesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class GetStatus
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetStatusRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetStatus", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public GetStatus GetStatus;

        public GetStatusRequest() { }
        public GetStatusRequest(GetStatus GetStatus) { this.GetStatus = GetStatus; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetStatusResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class GetStatusResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PTZStatus", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public PTZStatus PTZStatus;
        public GetStatusResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class GotoHomePosition
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Speed", Order=1)]
        public PTZSpeed Speed { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GotoHomePositionRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GotoHomePosition", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public GotoHomePosition GotoHomePosition;

        public GotoHomePositionRequest() { }
        public GotoHomePositionRequest(GotoHomePosition GotoHomePosition) { this.GotoHomePosition = GotoHomePosition; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GotoHomePositionResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class GotoHomePositionResponse
    {
        public GotoHomePositionResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class GotoPreset
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PresetToken", Order=1)]
        public string PresetToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Speed", Order=2)]
        public PTZSpeed Speed { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GotoPresetRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GotoPreset", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public GotoPreset GotoPreset;

        public GotoPresetRequest() { }
        public GotoPresetRequest(GotoPreset GotoPreset) { this.GotoPreset = GotoPreset; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GotoPresetResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class GotoPresetResponse
    {
        public GotoPresetResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class ModifyPresetTour
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ModifyPresetTourRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ModifyPresetTour", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public ModifyPresetTour ModifyPresetTour;

        public ModifyPresetTourRequest() { }
        public ModifyPresetTourRequest(ModifyPresetTour ModifyPresetTour) { this.ModifyPresetTour = ModifyPresetTour; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="ModifyPresetTourResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class ModifyPresetTourResponse
    {
        public ModifyPresetTourResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class OperatePresetTour
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class OperatePresetTourRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="OperatePresetTour", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public OperatePresetTour OperatePresetTour;

        public OperatePresetTourRequest() { }
        public OperatePresetTourRequest(OperatePresetTour OperatePresetTour) { this.OperatePresetTour = OperatePresetTour; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="OperatePresetTourResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class OperatePresetTourResponse
    {
        public OperatePresetTourResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class RelativeMove
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Translation", Order=1)]
        public PTZVector Translation { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Speed", Order=2)]
        public PTZSpeed Speed { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RelativeMoveRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RelativeMove", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public RelativeMove RelativeMove;

        public RelativeMoveRequest() { }
        public RelativeMoveRequest(RelativeMove RelativeMove) { this.RelativeMove = RelativeMove; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="RelativeMoveResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class RelativeMoveResponse
    {
        public RelativeMoveResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class RemovePreset
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PresetToken", Order=1)]
        public string PresetToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemovePresetRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemovePreset", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public RemovePreset RemovePreset;

        public RemovePresetRequest() { }
        public RemovePresetRequest(RemovePreset RemovePreset) { this.RemovePreset = RemovePreset; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="RemovePresetResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class RemovePresetResponse
    {
        public RemovePresetResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class RemovePresetTour
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemovePresetTourRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemovePresetTour", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public RemovePresetTour RemovePresetTour;

        public RemovePresetTourRequest() { }
        public RemovePresetTourRequest(RemovePresetTour RemovePresetTour) { this.RemovePresetTour = RemovePresetTour; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="RemovePresetTourResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class RemovePresetTourResponse
    {
        public RemovePresetTourResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class SendAuxiliaryCommand
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AuxiliaryData", Order=1)]
        public string AuxiliaryData { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SendAuxiliaryCommandRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SendAuxiliaryCommand", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public SendAuxiliaryCommand SendAuxiliaryCommand;

        public SendAuxiliaryCommandRequest() { }
        public SendAuxiliaryCommandRequest(SendAuxiliaryCommand SendAuxiliaryCommand) { this.SendAuxiliaryCommand = SendAuxiliaryCommand; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SendAuxiliaryCommandResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class SendAuxiliaryCommandResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AuxiliaryResponse", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public string AuxiliaryResponse;
        public SendAuxiliaryCommandResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class SetConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("PTZConfiguration", Order=0)]
        public PTZConfiguration PTZConfiguration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ForcePersistence", Order=1)]
        public bool ForcePersistence { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetConfiguration", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public SetConfiguration SetConfiguration;

        public SetConfigurationRequest() { }
        public SetConfigurationRequest(SetConfiguration SetConfiguration) { this.SetConfiguration = SetConfiguration; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class SetConfigurationResponse
    {
        public SetConfigurationResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class SetHomePosition
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetHomePositionRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetHomePosition", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public SetHomePosition SetHomePosition;

        public SetHomePositionRequest() { }
        public SetHomePositionRequest(SetHomePosition SetHomePosition) { this.SetHomePosition = SetHomePosition; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetHomePositionResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class SetHomePositionResponse
    {
        public SetHomePositionResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class SetPreset
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PresetName", Order=1)]
        public string PresetName { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PresetToken", Order=2)]
        public string PresetToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetPresetRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetPreset", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public SetPreset SetPreset;

        public SetPresetRequest() { }
        public SetPresetRequest(SetPreset SetPreset) { this.SetPreset = SetPreset; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetPresetResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class SetPresetResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PresetToken", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public string PresetToken;
        public SetPresetResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/ptz/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", IsNullable=false)]
    public partial class Stop
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PanTilt", Order=1)]
        public bool PanTilt { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PanTiltSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Zoom", Order=2)]
        public bool Zoom { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ZoomSpecified { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StopRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Stop", Namespace="http://www.onvif.org/ver20/ptz/wsdl", Order=0)]
        public Stop Stop;

        public StopRequest() { }
        public StopRequest(Stop Stop) { this.Stop = Stop; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="StopResponse", WrapperNamespace="http://www.onvif.org/ver20/ptz/wsdl", IsWrapped=true)]
    public partial class StopResponse
    {
        public StopResponse() { }
    }

}
