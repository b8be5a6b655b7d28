// Stands in for the svcutil proxy generated from the ONVIF WSDLs (namespace OnvifServicesLatest.Recording).
// Written by stubs/OnvifServices/gen/gen.py from what the callers use; do not edit by hand.
namespace OnvifServicesLatest.Recording
{
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", ConfigurationName="OnvifServicesLatest.Recording.RecordingPort")]
    public interface RecordingPort
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/CreateRecording", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreateRecordingResponse1 CreateRecording(CreateRecordingRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/CreateRecording", ReplyAction="*")]
        System.IAsyncResult BeginCreateRecording(CreateRecordingRequest request, System.AsyncCallback callback, object asyncState);

        CreateRecordingResponse1 EndCreateRecording(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/CreateRecordingJob", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreateRecordingJobResponse1 CreateRecordingJob(CreateRecordingJobRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/CreateRecordingJob", ReplyAction="*")]
        System.IAsyncResult BeginCreateRecordingJob(CreateRecordingJobRequest request, System.AsyncCallback callback, object asyncState);

        CreateRecordingJobResponse1 EndCreateRecordingJob(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/CreateTrack", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreateTrackResponse1 CreateTrack(CreateTrackRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/CreateTrack", ReplyAction="*")]
        System.IAsyncResult BeginCreateTrack(CreateTrackRequest request, System.AsyncCallback callback, object asyncState);

        CreateTrackResponse1 EndCreateTrack(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/DeleteRecording", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        DeleteRecordingResponse1 DeleteRecording(DeleteRecordingRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/DeleteRecording", ReplyAction="*")]
        System.IAsyncResult BeginDeleteRecording(DeleteRecordingRequest request, System.AsyncCallback callback, object asyncState);

        DeleteRecordingResponse1 EndDeleteRecording(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/DeleteRecordingJob", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        DeleteRecordingJobResponse1 DeleteRecordingJob(DeleteRecordingJobRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/DeleteRecordingJob", ReplyAction="*")]
        System.IAsyncResult BeginDeleteRecordingJob(DeleteRecordingJobRequest request, System.AsyncCallback callback, object asyncState);

        DeleteRecordingJobResponse1 EndDeleteRecordingJob(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/DeleteTrack", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        DeleteTrackResponse1 DeleteTrack(DeleteTrackRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/DeleteTrack", ReplyAction="*")]
        System.IAsyncResult BeginDeleteTrack(DeleteTrackRequest request, System.AsyncCallback callback, object asyncState);

        DeleteTrackResponse1 EndDeleteTrack(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/ExportRecordedData", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ExportRecordedDataResponse1 ExportRecordedData(ExportRecordedDataRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/ExportRecordedData", ReplyAction="*")]
        System.IAsyncResult BeginExportRecordedData(ExportRecordedDataRequest request, System.AsyncCallback callback, object asyncState);

        ExportRecordedDataResponse1 EndExportRecordedData(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/GetExportRecordedDataState", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetExportRecordedDataStateResponse1 GetExportRecordedDataState(GetExportRecordedDataStateRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/GetExportRecordedDataState", ReplyAction="*")]
        System.IAsyncResult BeginGetExportRecordedDataState(GetExportRecordedDataStateRequest request, System.AsyncCallback callback, object asyncState);

        GetExportRecordedDataStateResponse1 EndGetExportRecordedDataState(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/GetRecordingConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetRecordingConfigurationResponse1 GetRecordingConfiguration(GetRecordingConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/GetRecordingConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetRecordingConfiguration(GetRecordingConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetRecordingConfigurationResponse1 EndGetRecordingConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/GetRecordingJobConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetRecordingJobConfigurationResponse1 GetRecordingJobConfiguration(GetRecordingJobConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/GetRecordingJobConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetRecordingJobConfiguration(GetRecordingJobConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetRecordingJobConfigurationResponse1 EndGetRecordingJobConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/GetRecordingJobState", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetRecordingJobStateResponse1 GetRecordingJobState(GetRecordingJobStateRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/GetRecordingJobState", ReplyAction="*")]
        System.IAsyncResult BeginGetRecordingJobState(GetRecordingJobStateRequest request, System.AsyncCallback callback, object asyncState);

        GetRecordingJobStateResponse1 EndGetRecordingJobState(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/GetRecordingJobs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetRecordingJobsResponse GetRecordingJobs(GetRecordingJobsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/GetRecordingJobs", ReplyAction="*")]
        System.IAsyncResult BeginGetRecordingJobs(GetRecordingJobsRequest request, System.AsyncCallback callback, object asyncState);

        GetRecordingJobsResponse EndGetRecordingJobs(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/GetRecordingOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetRecordingOptionsResponse1 GetRecordingOptions(GetRecordingOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/GetRecordingOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetRecordingOptions(GetRecordingOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetRecordingOptionsResponse1 EndGetRecordingOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/GetRecordings", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetRecordingsResponse GetRecordings(GetRecordingsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/GetRecordings", ReplyAction="*")]
        System.IAsyncResult BeginGetRecordings(GetRecordingsRequest request, System.AsyncCallback callback, object asyncState);

        GetRecordingsResponse EndGetRecordings(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/GetServiceCapabilities", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetServiceCapabilitiesResponse1 GetServiceCapabilities(GetServiceCapabilitiesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/GetServiceCapabilities", ReplyAction="*")]
        System.IAsyncResult BeginGetServiceCapabilities(GetServiceCapabilitiesRequest request, System.AsyncCallback callback, object asyncState);

        GetServiceCapabilitiesResponse1 EndGetServiceCapabilities(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/GetTrackConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetTrackConfigurationResponse1 GetTrackConfiguration(GetTrackConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/GetTrackConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetTrackConfiguration(GetTrackConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetTrackConfigurationResponse1 EndGetTrackConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/SetRecordingConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetRecordingConfigurationResponse1 SetRecordingConfiguration(SetRecordingConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/SetRecordingConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetRecordingConfiguration(SetRecordingConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetRecordingConfigurationResponse1 EndSetRecordingConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/SetRecordingJobConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetRecordingJobConfigurationResponse1 SetRecordingJobConfiguration(SetRecordingJobConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/SetRecordingJobConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetRecordingJobConfiguration(SetRecordingJobConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetRecordingJobConfigurationResponse1 EndSetRecordingJobConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/SetRecordingJobMode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetRecordingJobModeResponse1 SetRecordingJobMode(SetRecordingJobModeRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/SetRecordingJobMode", ReplyAction="*")]
        System.IAsyncResult BeginSetRecordingJobMode(SetRecordingJobModeRequest request, System.AsyncCallback callback, object asyncState);

        SetRecordingJobModeResponse1 EndSetRecordingJobMode(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/SetTrackConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetTrackConfigurationResponse1 SetTrackConfiguration(SetTrackConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/SetTrackConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetTrackConfiguration(SetTrackConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetTrackConfigurationResponse1 EndSetTrackConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/recording/wsdl/StopExportRecordedData", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        StopExportRecordedDataResponse1 StopExportRecordedData(StopExportRecordedDataRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/recording/wsdl/StopExportRecordedData", ReplyAction="*")]
        System.IAsyncResult BeginStopExportRecordedData(StopExportRecordedDataRequest request, System.AsyncCallback callback, object asyncState);

        StopExportRecordedDataResponse1 EndStopExportRecordedData(System.IAsyncResult result);

    }

    public interface RecordingPortChannel : RecordingPort, System.ServiceModel.IClientChannel { }

    public partial class RecordingPortClient : System.ServiceModel.ClientBase<RecordingPort>, RecordingPort
    {
        public RecordingPortClient() { }
        public RecordingPortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public CreateRecordingResponse1 CreateRecording(CreateRecordingRequest request) { return base.Channel.CreateRecording(request); }
        public System.IAsyncResult BeginCreateRecording(CreateRecordingRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginCreateRecording(request, callback, asyncState); }
        public CreateRecordingResponse1 EndCreateRecording(System.IAsyncResult result) { return base.Channel.EndCreateRecording(result); }
        public CreateRecordingJobResponse1 CreateRecordingJob(CreateRecordingJobRequest request) { return base.Channel.CreateRecordingJob(request); }
        public System.IAsyncResult BeginCreateRecordingJob(CreateRecordingJobRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginCreateRecordingJob(request, callback, asyncState); }
        public CreateRecordingJobResponse1 EndCreateRecordingJob(System.IAsyncResult result) { return base.Channel.EndCreateRecordingJob(result); }
        public CreateTrackResponse1 CreateTrack(CreateTrackRequest request) { return base.Channel.CreateTrack(request); }
        public System.IAsyncResult BeginCreateTrack(CreateTrackRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginCreateTrack(request, callback, asyncState); }
        public CreateTrackResponse1 EndCreateTrack(System.IAsyncResult result) { return base.Channel.EndCreateTrack(result); }
        public DeleteRecordingResponse1 DeleteRecording(DeleteRecordingRequest request) { return base.Channel.DeleteRecording(request); }
        public System.IAsyncResult BeginDeleteRecording(DeleteRecordingRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginDeleteRecording(request, callback, asyncState); }
        public DeleteRecordingResponse1 EndDeleteRecording(System.IAsyncResult result) { return base.Channel.EndDeleteRecording(result); }
        public DeleteRecordingJobResponse1 DeleteRecordingJob(DeleteRecordingJobRequest request) { return base.Channel.DeleteRecordingJob(request); }
        public System.IAsyncResult BeginDeleteRecordingJob(DeleteRecordingJobRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginDeleteRecordingJob(request, callback, asyncState); }
        public DeleteRecordingJobResponse1 EndDeleteRecordingJob(System.IAsyncResult result) { return base.Channel.EndDeleteRecordingJob(result); }
        public DeleteTrackResponse1 DeleteTrack(DeleteTrackRequest request) { return base.Channel.DeleteTrack(request); }
        public System.IAsyncResult BeginDeleteTrack(DeleteTrackRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginDeleteTrack(request, callback, asyncState); }
        public DeleteTrackResponse1 EndDeleteTrack(System.IAsyncResult result) { return base.Channel.EndDeleteTrack(result); }
        public ExportRecordedDataResponse1 ExportRecordedData(ExportRecordedDataRequest request) { return base.Channel.ExportRecordedData(request); }
        public System.IAsyncResult BeginExportRecordedData(ExportRecordedDataRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginExportRecordedData(request, callback, asyncState); }
        public ExportRecordedDataResponse1 EndExportRecordedData(System.IAsyncResult result) { return base.Channel.EndExportRecordedData(result); }
        public GetExportRecordedDataStateResponse1 GetExportRecordedDataState(GetExportRecordedDataStateRequest request) { return base.Channel.GetExportRecordedDataState(request); }
        public System.IAsyncResult BeginGetExportRecordedDataState(GetExportRecordedDataStateRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetExportRecordedDataState(request, callback, asyncState); }
        public GetExportRecordedDataStateResponse1 EndGetExportRecordedDataState(System.IAsyncResult result) { return base.Channel.EndGetExportRecordedDataState(result); }
        public GetRecordingConfigurationResponse1 GetRecordingConfiguration(GetRecordingConfigurationRequest request) { return base.Channel.GetRecordingConfiguration(request); }
        public System.IAsyncResult BeginGetRecordingConfiguration(GetRecordingConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetRecordingConfiguration(request, callback, asyncState); }
        public GetRecordingConfigurationResponse1 EndGetRecordingConfiguration(System.IAsyncResult result) { return base.Channel.EndGetRecordingConfiguration(result); }
        public GetRecordingJobConfigurationResponse1 GetRecordingJobConfiguration(GetRecordingJobConfigurationRequest request) { return base.Channel.GetRecordingJobConfiguration(request); }
        public System.IAsyncResult BeginGetRecordingJobConfiguration(GetRecordingJobConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetRecordingJobConfiguration(request, callback, asyncState); }
        public GetRecordingJobConfigurationResponse1 EndGetRecordingJobConfiguration(System.IAsyncResult result) { return base.Channel.EndGetRecordingJobConfiguration(result); }
        public GetRecordingJobStateResponse1 GetRecordingJobState(GetRecordingJobStateRequest request) { return base.Channel.GetRecordingJobState(request); }
        public System.IAsyncResult BeginGetRecordingJobState(GetRecordingJobStateRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetRecordingJobState(request, callback, asyncState); }
        public GetRecordingJobStateResponse1 EndGetRecordingJobState(System.IAsyncResult result) { return base.Channel.EndGetRecordingJobState(result); }
        public GetRecordingJobsResponse GetRecordingJobs(GetRecordingJobsRequest request) { return base.Channel.GetRecordingJobs(request); }
        public System.IAsyncResult BeginGetRecordingJobs(GetRecordingJobsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetRecordingJobs(request, callback, asyncState); }
        public GetRecordingJobsResponse EndGetRecordingJobs(System.IAsyncResult result) { return base.Channel.EndGetRecordingJobs(result); }
        public GetRecordingOptionsResponse1 GetRecordingOptions(GetRecordingOptionsRequest request) { return base.Channel.GetRecordingOptions(request); }
        public System.IAsyncResult BeginGetRecordingOptions(GetRecordingOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetRecordingOptions(request, callback, asyncState); }
        public GetRecordingOptionsResponse1 EndGetRecordingOptions(System.IAsyncResult result) { return base.Channel.EndGetRecordingOptions(result); }
        public GetRecordingsResponse GetRecordings(GetRecordingsRequest request) { return base.Channel.GetRecordings(request); }
        public System.IAsyncResult BeginGetRecordings(GetRecordingsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetRecordings(request, callback, asyncState); }
        public GetRecordingsResponse EndGetRecordings(System.IAsyncResult result) { return base.Channel.EndGetRecordings(result); }
        public GetServiceCapabilitiesResponse1 GetServiceCapabilities(GetServiceCapabilitiesRequest request) { return base.Channel.GetServiceCapabilities(request); }
        public System.IAsyncResult BeginGetServiceCapabilities(GetServiceCapabilitiesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetServiceCapabilities(request, callback, asyncState); }
        public GetServiceCapabilitiesResponse1 EndGetServiceCapabilities(System.IAsyncResult result) { return base.Channel.EndGetServiceCapabilities(result); }
        public GetTrackConfigurationResponse1 GetTrackConfiguration(GetTrackConfigurationRequest request) { return base.Channel.GetTrackConfiguration(request); }
        public System.IAsyncResult BeginGetTrackConfiguration(GetTrackConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetTrackConfiguration(request, callback, asyncState); }
        public GetTrackConfigurationResponse1 EndGetTrackConfiguration(System.IAsyncResult result) { return base.Channel.EndGetTrackConfiguration(result); }
        public SetRecordingConfigurationResponse1 SetRecordingConfiguration(SetRecordingConfigurationRequest request) { return base.Channel.SetRecordingConfiguration(request); }
        public System.IAsyncResult BeginSetRecordingConfiguration(SetRecordingConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetRecordingConfiguration(request, callback, asyncState); }
        public SetRecordingConfigurationResponse1 EndSetRecordingConfiguration(System.IAsyncResult result) { return base.Channel.EndSetRecordingConfiguration(result); }
        public SetRecordingJobConfigurationResponse1 SetRecordingJobConfiguration(SetRecordingJobConfigurationRequest request) { return base.Channel.SetRecordingJobConfiguration(request); }
        public System.IAsyncResult BeginSetRecordingJobConfiguration(SetRecordingJobConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetRecordingJobConfiguration(request, callback, asyncState); }
        public SetRecordingJobConfigurationResponse1 EndSetRecordingJobConfiguration(System.IAsyncResult result) { return base.Channel.EndSetRecordingJobConfiguration(result); }
        public SetRecordingJobModeResponse1 SetRecordingJobMode(SetRecordingJobModeRequest request) { return base.Channel.SetRecordingJobMode(request); }
        public System.IAsyncResult BeginSetRecordingJobMode(SetRecordingJobModeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetRecordingJobMode(request, callback, asyncState); }
        public SetRecordingJobModeResponse1 EndSetRecordingJobMode(System.IAsyncResult result) { return base.Channel.EndSetRecordingJobMode(result); }
        public SetTrackConfigurationResponse1 SetTrackConfiguration(SetTrackConfigurationRequest request) { return base.Channel.SetTrackConfiguration(request); }
        public System.IAsyncResult BeginSetTrackConfiguration(SetTrackConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetTrackConfiguration(request, callback, asyncState); }
        public SetTrackConfigurationResponse1 EndSetTrackConfiguration(System.IAsyncResult result) { return base.Channel.EndSetTrackConfiguration(result); }
        public StopExportRecordedDataResponse1 StopExportRecordedData(StopExportRecordedDataRequest request) { return base.Channel.StopExportRecordedData(request); }
        public System.IAsyncResult BeginStopExportRecordedData(StopExportRecordedDataRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginStopExportRecordedData(request, callback, asyncState); }
        public StopExportRecordedDataResponse1 EndStopExportRecordedData(System.IAsyncResult result) { return base.Channel.EndStopExportRecordedData(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class CreateRecording
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreateRecordingRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateRecording", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public CreateRecording CreateRecording;

        public CreateRecordingRequest() { }
        public CreateRecordingRequest(CreateRecording CreateRecording) { this.CreateRecording = CreateRecording; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class CreateRecordingResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreateRecordingResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateRecordingResponse", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public CreateRecordingResponse CreateRecordingResponse;

        public CreateRecordingResponse1() { }
        public CreateRecordingResponse1(CreateRecordingResponse value) { this.CreateRecordingResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class CreateRecordingJob
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreateRecordingJobRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateRecordingJob", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public CreateRecordingJob CreateRecordingJob;

        public CreateRecordingJobRequest() { }
        public CreateRecordingJobRequest(CreateRecordingJob CreateRecordingJob) { this.CreateRecordingJob = CreateRecordingJob; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class CreateRecordingJobResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreateRecordingJobResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateRecordingJobResponse", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public CreateRecordingJobResponse CreateRecordingJobResponse;

        public CreateRecordingJobResponse1() { }
        public CreateRecordingJobResponse1(CreateRecordingJobResponse value) { this.CreateRecordingJobResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class CreateTrack
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreateTrackRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateTrack", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public CreateTrack CreateTrack;

        public CreateTrackRequest() { }
        public CreateTrackRequest(CreateTrack CreateTrack) { this.CreateTrack = CreateTrack; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class CreateTrackResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreateTrackResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateTrackResponse", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public CreateTrackResponse CreateTrackResponse;

        public CreateTrackResponse1() { }
        public CreateTrackResponse1(CreateTrackResponse value) { this.CreateTrackResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class DeleteRecording
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteRecordingRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteRecording", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public DeleteRecording DeleteRecording;

        public DeleteRecordingRequest() { }
        public DeleteRecordingRequest(DeleteRecording DeleteRecording) { this.DeleteRecording = DeleteRecording; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class DeleteRecordingResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteRecordingResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteRecordingResponse", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public DeleteRecordingResponse DeleteRecordingResponse;

        public DeleteRecordingResponse1() { }
        public DeleteRecordingResponse1(DeleteRecordingResponse value) { this.DeleteRecordingResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class DeleteRecordingJob
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteRecordingJobRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteRecordingJob", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public DeleteRecordingJob DeleteRecordingJob;

        public DeleteRecordingJobRequest() { }
        public DeleteRecordingJobRequest(DeleteRecordingJob DeleteRecordingJob) { this.DeleteRecordingJob = DeleteRecordingJob; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class DeleteRecordingJobResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteRecordingJobResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteRecordingJobResponse", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public DeleteRecordingJobResponse DeleteRecordingJobResponse;

        public DeleteRecordingJobResponse1() { }
        public DeleteRecordingJobResponse1(DeleteRecordingJobResponse value) { this.DeleteRecordingJobResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class DeleteTrack
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteTrackRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteTrack", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public DeleteTrack DeleteTrack;

        public DeleteTrackRequest() { }
        public DeleteTrackRequest(DeleteTrack DeleteTrack) { this.DeleteTrack = DeleteTrack; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class DeleteTrackResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteTrackResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteTrackResponse", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public DeleteTrackResponse DeleteTrackResponse;

        public DeleteTrackResponse1() { }
        public DeleteTrackResponse1(DeleteTrackResponse value) { this.DeleteTrackResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class ExportRecordedData
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ExportRecordedDataRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ExportRecordedData", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public ExportRecordedData ExportRecordedData;

        public ExportRecordedDataRequest() { }
        public ExportRecordedDataRequest(ExportRecordedData ExportRecordedData) { this.ExportRecordedData = ExportRecordedData; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class ExportRecordedDataResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ExportRecordedDataResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ExportRecordedDataResponse", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public ExportRecordedDataResponse ExportRecordedDataResponse;

        public ExportRecordedDataResponse1() { }
        public ExportRecordedDataResponse1(ExportRecordedDataResponse value) { this.ExportRecordedDataResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class GetExportRecordedDataState
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetExportRecordedDataStateRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetExportRecordedDataState", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public GetExportRecordedDataState GetExportRecordedDataState;

        public GetExportRecordedDataStateRequest() { }
        public GetExportRecordedDataStateRequest(GetExportRecordedDataState GetExportRecordedDataState) { this.GetExportRecordedDataState = GetExportRecordedDataState; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class GetExportRecordedDataStateResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetExportRecordedDataStateResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetExportRecordedDataStateResponse", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public GetExportRecordedDataStateResponse GetExportRecordedDataStateResponse;

        public GetExportRecordedDataStateResponse1() { }
        public GetExportRecordedDataStateResponse1(GetExportRecordedDataStateResponse value) { this.GetExportRecordedDataStateResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class GetRecordingConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRecordingConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRecordingConfiguration", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public GetRecordingConfiguration GetRecordingConfiguration;

        public GetRecordingConfigurationRequest() { }
        public GetRecordingConfigurationRequest(GetRecordingConfiguration GetRecordingConfiguration) { this.GetRecordingConfiguration = GetRecordingConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class GetRecordingConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRecordingConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRecordingConfigurationResponse", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public GetRecordingConfigurationResponse GetRecordingConfigurationResponse;

        public GetRecordingConfigurationResponse1() { }
        public GetRecordingConfigurationResponse1(GetRecordingConfigurationResponse value) { this.GetRecordingConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class GetRecordingJobConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRecordingJobConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRecordingJobConfiguration", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public GetRecordingJobConfiguration GetRecordingJobConfiguration;

        public GetRecordingJobConfigurationRequest() { }
        public GetRecordingJobConfigurationRequest(GetRecordingJobConfiguration GetRecordingJobConfiguration) { this.GetRecordingJobConfiguration = GetRecordingJobConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class GetRecordingJobConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRecordingJobConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRecordingJobConfigurationResponse", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public GetRecordingJobConfigurationResponse GetRecordingJobConfigurationResponse;

        public GetRecordingJobConfigurationResponse1() { }
        public GetRecordingJobConfigurationResponse1(GetRecordingJobConfigurationResponse value) { this.GetRecordingJobConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class GetRecordingJobState
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRecordingJobStateRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRecordingJobState", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public GetRecordingJobState GetRecordingJobState;

        public GetRecordingJobStateRequest() { }
        public GetRecordingJobStateRequest(GetRecordingJobState GetRecordingJobState) { this.GetRecordingJobState = GetRecordingJobState; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class GetRecordingJobStateResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRecordingJobStateResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRecordingJobStateResponse", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public GetRecordingJobStateResponse GetRecordingJobStateResponse;

        public GetRecordingJobStateResponse1() { }
        public GetRecordingJobStateResponse1(GetRecordingJobStateResponse value) { this.GetRecordingJobStateResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class GetRecordingJobs
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRecordingJobsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRecordingJobs", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public GetRecordingJobs GetRecordingJobs;

        public GetRecordingJobsRequest() { }
        public GetRecordingJobsRequest(GetRecordingJobs GetRecordingJobs) { this.GetRecordingJobs = GetRecordingJobs; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRecordingJobsResponse", WrapperNamespace="http://www.onvif.org/ver10/recording/wsdl", IsWrapped=true)]
    public partial class GetRecordingJobsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="JobItem", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("JobItem")]
        public GetRecordingJobsResponseItem[] GetRecordingJobsResponse1;
        public GetRecordingJobsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class GetRecordingOptions
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRecordingOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRecordingOptions", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public GetRecordingOptions GetRecordingOptions;

        public GetRecordingOptionsRequest() { }
        public GetRecordingOptionsRequest(GetRecordingOptions GetRecordingOptions) { this.GetRecordingOptions = GetRecordingOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class GetRecordingOptionsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRecordingOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRecordingOptionsResponse", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public GetRecordingOptionsResponse GetRecordingOptionsResponse;

        public GetRecordingOptionsResponse1() { }
        public GetRecordingOptionsResponse1(GetRecordingOptionsResponse value) { this.GetRecordingOptionsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class GetRecordings
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRecordingsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRecordings", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public GetRecordings GetRecordings;

        public GetRecordingsRequest() { }
        public GetRecordingsRequest(GetRecordings GetRecordings) { this.GetRecordings = GetRecordings; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRecordingsResponse", WrapperNamespace="http://www.onvif.org/ver10/recording/wsdl", IsWrapped=true)]
    public partial class GetRecordingsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RecordingItem", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RecordingItem")]
        public GetRecordingsResponseItem[] GetRecordingsResponse1;
        public GetRecordingsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class GetServiceCapabilities
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetServiceCapabilitiesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetServiceCapabilities", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public GetServiceCapabilities GetServiceCapabilities;

        public GetServiceCapabilitiesRequest() { }
        public GetServiceCapabilitiesRequest(GetServiceCapabilities GetServiceCapabilities) { this.GetServiceCapabilities = GetServiceCapabilities; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class GetServiceCapabilitiesResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetServiceCapabilitiesResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetServiceCapabilitiesResponse", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public GetServiceCapabilitiesResponse GetServiceCapabilitiesResponse;

        public GetServiceCapabilitiesResponse1() { }
        public GetServiceCapabilitiesResponse1(GetServiceCapabilitiesResponse value) { this.GetServiceCapabilitiesResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class GetTrackConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetTrackConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetTrackConfiguration", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public GetTrackConfiguration GetTrackConfiguration;

        public GetTrackConfigurationRequest() { }
        public GetTrackConfigurationRequest(GetTrackConfiguration GetTrackConfiguration) { this.GetTrackConfiguration = GetTrackConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class GetTrackConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetTrackConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetTrackConfigurationResponse", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public GetTrackConfigurationResponse GetTrackConfigurationResponse;

        public GetTrackConfigurationResponse1() { }
        public GetTrackConfigurationResponse1(GetTrackConfigurationResponse value) { this.GetTrackConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class SetRecordingConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetRecordingConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetRecordingConfiguration", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public SetRecordingConfiguration SetRecordingConfiguration;

        public SetRecordingConfigurationRequest() { }
        public SetRecordingConfigurationRequest(SetRecordingConfiguration SetRecordingConfiguration) { this.SetRecordingConfiguration = SetRecordingConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class SetRecordingConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetRecordingConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetRecordingConfigurationResponse", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public SetRecordingConfigurationResponse SetRecordingConfigurationResponse;

        public SetRecordingConfigurationResponse1() { }
        public SetRecordingConfigurationResponse1(SetRecordingConfigurationResponse value) { this.SetRecordingConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class SetRecordingJobConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetRecordingJobConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetRecordingJobConfiguration", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public SetRecordingJobConfiguration SetRecordingJobConfiguration;

        public SetRecordingJobConfigurationRequest() { }
        public SetRecordingJobConfigurationRequest(SetRecordingJobConfiguration SetRecordingJobConfiguration) { this.SetRecordingJobConfiguration = SetRecordingJobConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class SetRecordingJobConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetRecordingJobConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetRecordingJobConfigurationResponse", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public SetRecordingJobConfigurationResponse SetRecordingJobConfigurationResponse;

        public SetRecordingJobConfigurationResponse1() { }
        public SetRecordingJobConfigurationResponse1(SetRecordingJobConfigurationResponse value) { this.SetRecordingJobConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class SetRecordingJobMode
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetRecordingJobModeRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetRecordingJobMode", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public SetRecordingJobMode SetRecordingJobMode;

        public SetRecordingJobModeRequest() { }
        public SetRecordingJobModeRequest(SetRecordingJobMode SetRecordingJobMode) { this.SetRecordingJobMode = SetRecordingJobMode; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class SetRecordingJobModeResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetRecordingJobModeResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetRecordingJobModeResponse", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public SetRecordingJobModeResponse SetRecordingJobModeResponse;

        public SetRecordingJobModeResponse1() { }
        public SetRecordingJobModeResponse1(SetRecordingJobModeResponse value) { this.SetRecordingJobModeResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class SetTrackConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetTrackConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetTrackConfiguration", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public SetTrackConfiguration SetTrackConfiguration;

        public SetTrackConfigurationRequest() { }
        public SetTrackConfigurationRequest(SetTrackConfiguration SetTrackConfiguration) { this.SetTrackConfiguration = SetTrackConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class SetTrackConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetTrackConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetTrackConfigurationResponse", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public SetTrackConfigurationResponse SetTrackConfigurationResponse;

        public SetTrackConfigurationResponse1() { }
        public SetTrackConfigurationResponse1(SetTrackConfigurationResponse value) { this.SetTrackConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class StopExportRecordedData
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StopExportRecordedDataRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StopExportRecordedData", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public StopExportRecordedData StopExportRecordedData;

        public StopExportRecordedDataRequest() { }
        public StopExportRecordedDataRequest(StopExportRecordedData StopExportRecordedData) { this.StopExportRecordedData = StopExportRecordedData; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl", IsNullable=false)]
    public partial class StopExportRecordedDataResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StopExportRecordedDataResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StopExportRecordedDataResponse", Namespace="http://www.onvif.org/ver10/recording/wsdl", Order=0)]
        public StopExportRecordedDataResponse StopExportRecordedDataResponse;

        public StopExportRecordedDataResponse1() { }
        public StopExportRecordedDataResponse1(StopExportRecordedDataResponse value) { this.StopExportRecordedDataResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    public partial class GetRecordingsResponseItem
    {
        [System.Xml.Serialization.XmlElementAttribute("RecordingToken", Order=0)]
        public string RecordingToken { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/recording/wsdl")]
    public partial class GetRecordingJobsResponseItem
    {
        [System.Xml.Serialization.XmlElementAttribute("JobToken", Order=0)]
        public string JobToken { get; set; }
    }

}
