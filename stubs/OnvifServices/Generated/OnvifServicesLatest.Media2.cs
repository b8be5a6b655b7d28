// Stands in for the svcutil proxy generated from the ONVIF WSDLs (namespace OnvifServicesLatest.Media2).
// Written by stubs/OnvifServices/gen/gen.py from what the callers use; do not edit by hand.
namespace OnvifServicesLatest.Media2
{
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", ConfigurationName="OnvifServicesLatest.Media2.Media2")]
    public interface Media2
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/AddConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddConfigurationResponse1 AddConfiguration(AddConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/AddConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddConfiguration(AddConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddConfigurationResponse1 EndAddConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/CreateOSD", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreateOSDResponse1 CreateOSD(CreateOSDRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/CreateOSD", ReplyAction="*")]
        System.IAsyncResult BeginCreateOSD(CreateOSDRequest request, System.AsyncCallback callback, object asyncState);

        CreateOSDResponse1 EndCreateOSD(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/CreateProfile", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreateProfileResponse1 CreateProfile(CreateProfileRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/CreateProfile", ReplyAction="*")]
        System.IAsyncResult BeginCreateProfile(CreateProfileRequest request, System.AsyncCallback callback, object asyncState);

        CreateProfileResponse1 EndCreateProfile(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/DeleteOSD", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoSourceConfigurationResponse DeleteOSD(DeleteOSDRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/DeleteOSD", ReplyAction="*")]
        System.IAsyncResult BeginDeleteOSD(DeleteOSDRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoSourceConfigurationResponse EndDeleteOSD(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/DeleteProfile", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        DeleteProfileResponse1 DeleteProfile(DeleteProfileRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/DeleteProfile", ReplyAction="*")]
        System.IAsyncResult BeginDeleteProfile(DeleteProfileRequest request, System.AsyncCallback callback, object asyncState);

        DeleteProfileResponse1 EndDeleteProfile(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetAnalyticsConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAnalyticsConfigurationsResponse GetAnalyticsConfigurations(GetAnalyticsConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetAnalyticsConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetAnalyticsConfigurations(GetAnalyticsConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetAnalyticsConfigurationsResponse EndGetAnalyticsConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetAudioDecoderConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioDecoderConfigurationOptionsResponse GetAudioDecoderConfigurationOptions(GetAudioDecoderConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetAudioDecoderConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioDecoderConfigurationOptions(GetAudioDecoderConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioDecoderConfigurationOptionsResponse EndGetAudioDecoderConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetAudioDecoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioDecoderConfigurationsResponse GetAudioDecoderConfigurations(GetAudioDecoderConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetAudioDecoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioDecoderConfigurations(GetAudioDecoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioDecoderConfigurationsResponse EndGetAudioDecoderConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetAudioEncoderConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioEncoderConfigurationOptionsResponse GetAudioEncoderConfigurationOptions(GetAudioEncoderConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetAudioEncoderConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioEncoderConfigurationOptions(GetAudioEncoderConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioEncoderConfigurationOptionsResponse EndGetAudioEncoderConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetAudioEncoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioEncoderConfigurationsResponse GetAudioEncoderConfigurations(GetAudioEncoderConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetAudioEncoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioEncoderConfigurations(GetAudioEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioEncoderConfigurationsResponse EndGetAudioEncoderConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetAudioOutputConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioOutputConfigurationOptionsResponse1 GetAudioOutputConfigurationOptions(GetAudioOutputConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetAudioOutputConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioOutputConfigurationOptions(GetAudioOutputConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioOutputConfigurationOptionsResponse1 EndGetAudioOutputConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetAudioOutputConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioOutputConfigurationsResponse GetAudioOutputConfigurations(GetAudioOutputConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetAudioOutputConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioOutputConfigurations(GetAudioOutputConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioOutputConfigurationsResponse EndGetAudioOutputConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetAudioSourceConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioSourceConfigurationOptionsResponse1 GetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetAudioSourceConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioSourceConfigurationOptionsResponse1 EndGetAudioSourceConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetAudioSourceConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioSourceConfigurationsResponse GetAudioSourceConfigurations(GetAudioSourceConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetAudioSourceConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioSourceConfigurations(GetAudioSourceConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioSourceConfigurationsResponse EndGetAudioSourceConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetMetadataConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMetadataConfigurationOptionsResponse1 GetMetadataConfigurationOptions(GetMetadataConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetMetadataConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetMetadataConfigurationOptions(GetMetadataConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetMetadataConfigurationOptionsResponse1 EndGetMetadataConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetMetadataConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMetadataConfigurationsResponse GetMetadataConfigurations(GetMetadataConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetMetadataConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetMetadataConfigurations(GetMetadataConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetMetadataConfigurationsResponse EndGetMetadataConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetOSDOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetOSDOptionsResponse1 GetOSDOptions(GetOSDOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetOSDOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetOSDOptions(GetOSDOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetOSDOptionsResponse1 EndGetOSDOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetOSDs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetOSDsResponse GetOSDs(GetOSDsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetOSDs", ReplyAction="*")]
        System.IAsyncResult BeginGetOSDs(GetOSDsRequest request, System.AsyncCallback callback, object asyncState);

        GetOSDsResponse EndGetOSDs(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetProfiles", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetProfilesResponse GetProfiles(GetProfilesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetProfiles", ReplyAction="*")]
        System.IAsyncResult BeginGetProfiles(GetProfilesRequest request, System.AsyncCallback callback, object asyncState);

        GetProfilesResponse EndGetProfiles(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetServiceCapabilities", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetServiceCapabilitiesResponse GetServiceCapabilities(GetServiceCapabilitiesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetServiceCapabilities", ReplyAction="*")]
        System.IAsyncResult BeginGetServiceCapabilities(GetServiceCapabilitiesRequest request, System.AsyncCallback callback, object asyncState);

        GetServiceCapabilitiesResponse EndGetServiceCapabilities(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetSnapshotUri", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetSnapshotUriResponse1 GetSnapshotUri(GetSnapshotUriRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetSnapshotUri", ReplyAction="*")]
        System.IAsyncResult BeginGetSnapshotUri(GetSnapshotUriRequest request, System.AsyncCallback callback, object asyncState);

        GetSnapshotUriResponse1 EndGetSnapshotUri(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetStreamUri", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetStreamUriResponse1 GetStreamUri(GetStreamUriRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetStreamUri", ReplyAction="*")]
        System.IAsyncResult BeginGetStreamUri(GetStreamUriRequest request, System.AsyncCallback callback, object asyncState);

        GetStreamUriResponse1 EndGetStreamUri(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetVideoEncoderConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoEncoderConfigurationOptionsResponse GetVideoEncoderConfigurationOptions(GetVideoEncoderConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetVideoEncoderConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoEncoderConfigurationOptions(GetVideoEncoderConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoEncoderConfigurationOptionsResponse EndGetVideoEncoderConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetVideoEncoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoEncoderConfigurationsResponse GetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetVideoEncoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoEncoderConfigurationsResponse EndGetVideoEncoderConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetVideoEncoderInstances", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoEncoderInstancesResponse1 GetVideoEncoderInstances(GetVideoEncoderInstancesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetVideoEncoderInstances", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoEncoderInstances(GetVideoEncoderInstancesRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoEncoderInstancesResponse1 EndGetVideoEncoderInstances(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetVideoSourceConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoSourceConfigurationOptionsResponse1 GetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetVideoSourceConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoSourceConfigurationOptionsResponse1 EndGetVideoSourceConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetVideoSourceConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoSourceConfigurationsResponse GetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetVideoSourceConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoSourceConfigurationsResponse EndGetVideoSourceConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/GetVideoSourceModes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoSourceModesResponse GetVideoSourceModes(GetVideoSourceModesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/GetVideoSourceModes", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSourceModes(GetVideoSourceModesRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoSourceModesResponse EndGetVideoSourceModes(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/RemoveConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemoveConfigurationResponse1 RemoveConfiguration(RemoveConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/RemoveConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveConfiguration(RemoveConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveConfigurationResponse1 EndRemoveConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/SetAudioDecoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoSourceConfigurationResponse SetAudioDecoderConfiguration(SetAudioDecoderConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/SetAudioDecoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetAudioDecoderConfiguration(SetAudioDecoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoSourceConfigurationResponse EndSetAudioDecoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/SetAudioEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoSourceConfigurationResponse SetAudioEncoderConfiguration(SetAudioEncoderConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/SetAudioEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetAudioEncoderConfiguration(SetAudioEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoSourceConfigurationResponse EndSetAudioEncoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/SetAudioOutputConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoSourceConfigurationResponse SetAudioOutputConfiguration(SetAudioOutputConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/SetAudioOutputConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetAudioOutputConfiguration(SetAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoSourceConfigurationResponse EndSetAudioOutputConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/SetAudioSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoSourceConfigurationResponse SetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/SetAudioSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoSourceConfigurationResponse EndSetAudioSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/SetMetadataConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoSourceConfigurationResponse SetMetadataConfiguration(SetMetadataConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/SetMetadataConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetMetadataConfiguration(SetMetadataConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoSourceConfigurationResponse EndSetMetadataConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/SetOSD", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoSourceConfigurationResponse SetOSD(SetOSDRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/SetOSD", ReplyAction="*")]
        System.IAsyncResult BeginSetOSD(SetOSDRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoSourceConfigurationResponse EndSetOSD(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/SetSynchronizationPoint", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetSynchronizationPointResponse1 SetSynchronizationPoint(SetSynchronizationPointRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/SetSynchronizationPoint", ReplyAction="*")]
        System.IAsyncResult BeginSetSynchronizationPoint(SetSynchronizationPointRequest request, System.AsyncCallback callback, object asyncState);

        SetSynchronizationPointResponse1 EndSetSynchronizationPoint(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/SetVideoEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoSourceConfigurationResponse SetVideoEncoderConfiguration(SetVideoEncoderConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/SetVideoEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetVideoEncoderConfiguration(SetVideoEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoSourceConfigurationResponse EndSetVideoEncoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/SetVideoSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoSourceConfigurationResponse SetVideoSourceConfiguration(SetVideoSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/SetVideoSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetVideoSourceConfiguration(SetVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoSourceConfigurationResponse EndSetVideoSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/SetVideoSourceMode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoSourceModeResponse1 SetVideoSourceMode(SetVideoSourceModeRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/SetVideoSourceMode", ReplyAction="*")]
        System.IAsyncResult BeginSetVideoSourceMode(SetVideoSourceModeRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoSourceModeResponse1 EndSetVideoSourceMode(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/StartMulticastStreaming", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        StartMulticastStreamingResponse StartMulticastStreaming(StartMulticastStreamingRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/StartMulticastStreaming", ReplyAction="*")]
        System.IAsyncResult BeginStartMulticastStreaming(StartMulticastStreamingRequest request, System.AsyncCallback callback, object asyncState);

        StartMulticastStreamingResponse EndStartMulticastStreaming(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/media/wsdl/StopMulticastStreaming", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        StartMulticastStreamingResponse StopMulticastStreaming(StopMulticastStreamingRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/media/wsdl/StopMulticastStreaming", ReplyAction="*")]
        System.IAsyncResult BeginStopMulticastStreaming(StopMulticastStreamingRequest request, System.AsyncCallback callback, object asyncState);

        StartMulticastStreamingResponse EndStopMulticastStreaming(System.IAsyncResult result);

    }

    public interface Media2Channel : Media2, System.ServiceModel.IClientChannel { }

    public partial class Media2Client : System.ServiceModel.ClientBase<Media2>, Media2
    {
        public Media2Client() { }
        public Media2Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public AddConfigurationResponse1 AddConfiguration(AddConfigurationRequest request) { return base.Channel.AddConfiguration(request); }
        public System.IAsyncResult BeginAddConfiguration(AddConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginAddConfiguration(request, callback, asyncState); }
        public AddConfigurationResponse1 EndAddConfiguration(System.IAsyncResult result) { return base.Channel.EndAddConfiguration(result); }
        public CreateOSDResponse1 CreateOSD(CreateOSDRequest request) { return base.Channel.CreateOSD(request); }
        public System.IAsyncResult BeginCreateOSD(CreateOSDRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginCreateOSD(request, callback, asyncState); }
        public CreateOSDResponse1 EndCreateOSD(System.IAsyncResult result) { return base.Channel.EndCreateOSD(result); }
        public CreateProfileResponse1 CreateProfile(CreateProfileRequest request) { return base.Channel.CreateProfile(request); }
        public System.IAsyncResult BeginCreateProfile(CreateProfileRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginCreateProfile(request, callback, asyncState); }
        public CreateProfileResponse1 EndCreateProfile(System.IAsyncResult result) { return base.Channel.EndCreateProfile(result); }
        public SetVideoSourceConfigurationResponse DeleteOSD(DeleteOSDRequest request) { return base.Channel.DeleteOSD(request); }
        public System.IAsyncResult BeginDeleteOSD(DeleteOSDRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginDeleteOSD(request, callback, asyncState); }
        public SetVideoSourceConfigurationResponse EndDeleteOSD(System.IAsyncResult result) { return base.Channel.EndDeleteOSD(result); }
        public DeleteProfileResponse1 DeleteProfile(DeleteProfileRequest request) { return base.Channel.DeleteProfile(request); }
        public System.IAsyncResult BeginDeleteProfile(DeleteProfileRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginDeleteProfile(request, callback, asyncState); }
        public DeleteProfileResponse1 EndDeleteProfile(System.IAsyncResult result) { return base.Channel.EndDeleteProfile(result); }
        public GetAnalyticsConfigurationsResponse GetAnalyticsConfigurations(GetAnalyticsConfigurationsRequest request) { return base.Channel.GetAnalyticsConfigurations(request); }
        public System.IAsyncResult BeginGetAnalyticsConfigurations(GetAnalyticsConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAnalyticsConfigurations(request, callback, asyncState); }
        public GetAnalyticsConfigurationsResponse EndGetAnalyticsConfigurations(System.IAsyncResult result) { return base.Channel.EndGetAnalyticsConfigurations(result); }
        public GetAudioDecoderConfigurationOptionsResponse GetAudioDecoderConfigurationOptions(GetAudioDecoderConfigurationOptionsRequest request) { return base.Channel.GetAudioDecoderConfigurationOptions(request); }
        public System.IAsyncResult BeginGetAudioDecoderConfigurationOptions(GetAudioDecoderConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioDecoderConfigurationOptions(request, callback, asyncState); }
        public GetAudioDecoderConfigurationOptionsResponse EndGetAudioDecoderConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetAudioDecoderConfigurationOptions(result); }
        public GetAudioDecoderConfigurationsResponse GetAudioDecoderConfigurations(GetAudioDecoderConfigurationsRequest request) { return base.Channel.GetAudioDecoderConfigurations(request); }
        public System.IAsyncResult BeginGetAudioDecoderConfigurations(GetAudioDecoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioDecoderConfigurations(request, callback, asyncState); }
        public GetAudioDecoderConfigurationsResponse EndGetAudioDecoderConfigurations(System.IAsyncResult result) { return base.Channel.EndGetAudioDecoderConfigurations(result); }
        public GetAudioEncoderConfigurationOptionsResponse GetAudioEncoderConfigurationOptions(GetAudioEncoderConfigurationOptionsRequest request) { return base.Channel.GetAudioEncoderConfigurationOptions(request); }
        public System.IAsyncResult BeginGetAudioEncoderConfigurationOptions(GetAudioEncoderConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioEncoderConfigurationOptions(request, callback, asyncState); }
        public GetAudioEncoderConfigurationOptionsResponse EndGetAudioEncoderConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetAudioEncoderConfigurationOptions(result); }
        public GetAudioEncoderConfigurationsResponse GetAudioEncoderConfigurations(GetAudioEncoderConfigurationsRequest request) { return base.Channel.GetAudioEncoderConfigurations(request); }
        public System.IAsyncResult BeginGetAudioEncoderConfigurations(GetAudioEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioEncoderConfigurations(request, callback, asyncState); }
        public GetAudioEncoderConfigurationsResponse EndGetAudioEncoderConfigurations(System.IAsyncResult result) { return base.Channel.EndGetAudioEncoderConfigurations(result); }
        public GetAudioOutputConfigurationOptionsResponse1 GetAudioOutputConfigurationOptions(GetAudioOutputConfigurationOptionsRequest request) { return base.Channel.GetAudioOutputConfigurationOptions(request); }
        public System.IAsyncResult BeginGetAudioOutputConfigurationOptions(GetAudioOutputConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioOutputConfigurationOptions(request, callback, asyncState); }
        public GetAudioOutputConfigurationOptionsResponse1 EndGetAudioOutputConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetAudioOutputConfigurationOptions(result); }
        public GetAudioOutputConfigurationsResponse GetAudioOutputConfigurations(GetAudioOutputConfigurationsRequest request) { return base.Channel.GetAudioOutputConfigurations(request); }
        public System.IAsyncResult BeginGetAudioOutputConfigurations(GetAudioOutputConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioOutputConfigurations(request, callback, asyncState); }
        public GetAudioOutputConfigurationsResponse EndGetAudioOutputConfigurations(System.IAsyncResult result) { return base.Channel.EndGetAudioOutputConfigurations(result); }
        public GetAudioSourceConfigurationOptionsResponse1 GetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request) { return base.Channel.GetAudioSourceConfigurationOptions(request); }
        public System.IAsyncResult BeginGetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioSourceConfigurationOptions(request, callback, asyncState); }
        public GetAudioSourceConfigurationOptionsResponse1 EndGetAudioSourceConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetAudioSourceConfigurationOptions(result); }
        public GetAudioSourceConfigurationsResponse GetAudioSourceConfigurations(GetAudioSourceConfigurationsRequest request) { return base.Channel.GetAudioSourceConfigurations(request); }
        public System.IAsyncResult BeginGetAudioSourceConfigurations(GetAudioSourceConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioSourceConfigurations(request, callback, asyncState); }
        public GetAudioSourceConfigurationsResponse EndGetAudioSourceConfigurations(System.IAsyncResult result) { return base.Channel.EndGetAudioSourceConfigurations(result); }
        public GetMetadataConfigurationOptionsResponse1 GetMetadataConfigurationOptions(GetMetadataConfigurationOptionsRequest request) { return base.Channel.GetMetadataConfigurationOptions(request); }
        public System.IAsyncResult BeginGetMetadataConfigurationOptions(GetMetadataConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetMetadataConfigurationOptions(request, callback, asyncState); }
        public GetMetadataConfigurationOptionsResponse1 EndGetMetadataConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetMetadataConfigurationOptions(result); }
        public GetMetadataConfigurationsResponse GetMetadataConfigurations(GetMetadataConfigurationsRequest request) { return base.Channel.GetMetadataConfigurations(request); }
        public System.IAsyncResult BeginGetMetadataConfigurations(GetMetadataConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetMetadataConfigurations(request, callback, asyncState); }
        public GetMetadataConfigurationsResponse EndGetMetadataConfigurations(System.IAsyncResult result) { return base.Channel.EndGetMetadataConfigurations(result); }
        public GetOSDOptionsResponse1 GetOSDOptions(GetOSDOptionsRequest request) { return base.Channel.GetOSDOptions(request); }
        public System.IAsyncResult BeginGetOSDOptions(GetOSDOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetOSDOptions(request, callback, asyncState); }
        public GetOSDOptionsResponse1 EndGetOSDOptions(System.IAsyncResult result) { return base.Channel.EndGetOSDOptions(result); }
        public GetOSDsResponse GetOSDs(GetOSDsRequest request) { return base.Channel.GetOSDs(request); }
        public System.IAsyncResult BeginGetOSDs(GetOSDsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetOSDs(request, callback, asyncState); }
        public GetOSDsResponse EndGetOSDs(System.IAsyncResult result) { return base.Channel.EndGetOSDs(result); }
        public GetProfilesResponse GetProfiles(GetProfilesRequest request) { return base.Channel.GetProfiles(request); }
        public System.IAsyncResult BeginGetProfiles(GetProfilesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetProfiles(request, callback, asyncState); }
        public GetProfilesResponse EndGetProfiles(System.IAsyncResult result) { return base.Channel.EndGetProfiles(result); }
        public GetServiceCapabilitiesResponse GetServiceCapabilities(GetServiceCapabilitiesRequest request) { return base.Channel.GetServiceCapabilities(request); }
        public System.IAsyncResult BeginGetServiceCapabilities(GetServiceCapabilitiesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetServiceCapabilities(request, callback, asyncState); }
        public GetServiceCapabilitiesResponse EndGetServiceCapabilities(System.IAsyncResult result) { return base.Channel.EndGetServiceCapabilities(result); }
        public GetSnapshotUriResponse1 GetSnapshotUri(GetSnapshotUriRequest request) { return base.Channel.GetSnapshotUri(request); }
        public System.IAsyncResult BeginGetSnapshotUri(GetSnapshotUriRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetSnapshotUri(request, callback, asyncState); }
        public GetSnapshotUriResponse1 EndGetSnapshotUri(System.IAsyncResult result) { return base.Channel.EndGetSnapshotUri(result); }
        public GetStreamUriResponse1 GetStreamUri(GetStreamUriRequest request) { return base.Channel.GetStreamUri(request); }
        public System.IAsyncResult BeginGetStreamUri(GetStreamUriRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetStreamUri(request, callback, asyncState); }
        public GetStreamUriResponse1 EndGetStreamUri(System.IAsyncResult result) { return base.Channel.EndGetStreamUri(result); }
        public GetVideoEncoderConfigurationOptionsResponse GetVideoEncoderConfigurationOptions(GetVideoEncoderConfigurationOptionsRequest request) { return base.Channel.GetVideoEncoderConfigurationOptions(request); }
        public System.IAsyncResult BeginGetVideoEncoderConfigurationOptions(GetVideoEncoderConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoEncoderConfigurationOptions(request, callback, asyncState); }
        public GetVideoEncoderConfigurationOptionsResponse EndGetVideoEncoderConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetVideoEncoderConfigurationOptions(result); }
        public GetVideoEncoderConfigurationsResponse GetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request) { return base.Channel.GetVideoEncoderConfigurations(request); }
        public System.IAsyncResult BeginGetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoEncoderConfigurations(request, callback, asyncState); }
        public GetVideoEncoderConfigurationsResponse EndGetVideoEncoderConfigurations(System.IAsyncResult result) { return base.Channel.EndGetVideoEncoderConfigurations(result); }
        public GetVideoEncoderInstancesResponse1 GetVideoEncoderInstances(GetVideoEncoderInstancesRequest request) { return base.Channel.GetVideoEncoderInstances(request); }
        public System.IAsyncResult BeginGetVideoEncoderInstances(GetVideoEncoderInstancesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoEncoderInstances(request, callback, asyncState); }
        public GetVideoEncoderInstancesResponse1 EndGetVideoEncoderInstances(System.IAsyncResult result) { return base.Channel.EndGetVideoEncoderInstances(result); }
        public GetVideoSourceConfigurationOptionsResponse1 GetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request) { return base.Channel.GetVideoSourceConfigurationOptions(request); }
        public System.IAsyncResult BeginGetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoSourceConfigurationOptions(request, callback, asyncState); }
        public GetVideoSourceConfigurationOptionsResponse1 EndGetVideoSourceConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetVideoSourceConfigurationOptions(result); }
        public GetVideoSourceConfigurationsResponse GetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request) { return base.Channel.GetVideoSourceConfigurations(request); }
        public System.IAsyncResult BeginGetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoSourceConfigurations(request, callback, asyncState); }
        public GetVideoSourceConfigurationsResponse EndGetVideoSourceConfigurations(System.IAsyncResult result) { return base.Channel.EndGetVideoSourceConfigurations(result); }
        public GetVideoSourceModesResponse GetVideoSourceModes(GetVideoSourceModesRequest request) { return base.Channel.GetVideoSourceModes(request); }
        public System.IAsyncResult BeginGetVideoSourceModes(GetVideoSourceModesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoSourceModes(request, callback, asyncState); }
        public GetVideoSourceModesResponse EndGetVideoSourceModes(System.IAsyncResult result) { return base.Channel.EndGetVideoSourceModes(result); }
        public RemoveConfigurationResponse1 RemoveConfiguration(RemoveConfigurationRequest request) { return base.Channel.RemoveConfiguration(request); }
        public System.IAsyncResult BeginRemoveConfiguration(RemoveConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemoveConfiguration(request, callback, asyncState); }
        public RemoveConfigurationResponse1 EndRemoveConfiguration(System.IAsyncResult result) { return base.Channel.EndRemoveConfiguration(result); }
        public SetVideoSourceConfigurationResponse SetAudioDecoderConfiguration(SetAudioDecoderConfigurationRequest request) { return base.Channel.SetAudioDecoderConfiguration(request); }
        public System.IAsyncResult BeginSetAudioDecoderConfiguration(SetAudioDecoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetAudioDecoderConfiguration(request, callback, asyncState); }
        public SetVideoSourceConfigurationResponse EndSetAudioDecoderConfiguration(System.IAsyncResult result) { return base.Channel.EndSetAudioDecoderConfiguration(result); }
        public SetVideoSourceConfigurationResponse SetAudioEncoderConfiguration(SetAudioEncoderConfigurationRequest request) { return base.Channel.SetAudioEncoderConfiguration(request); }
        public System.IAsyncResult BeginSetAudioEncoderConfiguration(SetAudioEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetAudioEncoderConfiguration(request, callback, asyncState); }
        public SetVideoSourceConfigurationResponse EndSetAudioEncoderConfiguration(System.IAsyncResult result) { return base.Channel.EndSetAudioEncoderConfiguration(result); }
        public SetVideoSourceConfigurationResponse SetAudioOutputConfiguration(SetAudioOutputConfigurationRequest request) { return base.Channel.SetAudioOutputConfiguration(request); }
        public System.IAsyncResult BeginSetAudioOutputConfiguration(SetAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetAudioOutputConfiguration(request, callback, asyncState); }
        public SetVideoSourceConfigurationResponse EndSetAudioOutputConfiguration(System.IAsyncResult result) { return base.Channel.EndSetAudioOutputConfiguration(result); }
        public SetVideoSourceConfigurationResponse SetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request) { return base.Channel.SetAudioSourceConfiguration(request); }
        public System.IAsyncResult BeginSetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetAudioSourceConfiguration(request, callback, asyncState); }
        public SetVideoSourceConfigurationResponse EndSetAudioSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndSetAudioSourceConfiguration(result); }
        public SetVideoSourceConfigurationResponse SetMetadataConfiguration(SetMetadataConfigurationRequest request) { return base.Channel.SetMetadataConfiguration(request); }
        public System.IAsyncResult BeginSetMetadataConfiguration(SetMetadataConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetMetadataConfiguration(request, callback, asyncState); }
        public SetVideoSourceConfigurationResponse EndSetMetadataConfiguration(System.IAsyncResult result) { return base.Channel.EndSetMetadataConfiguration(result); }
        public SetVideoSourceConfigurationResponse SetOSD(SetOSDRequest request) { return base.Channel.SetOSD(request); }
        public System.IAsyncResult BeginSetOSD(SetOSDRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetOSD(request, callback, asyncState); }
        public SetVideoSourceConfigurationResponse EndSetOSD(System.IAsyncResult result) { return base.Channel.EndSetOSD(result); }
        public SetSynchronizationPointResponse1 SetSynchronizationPoint(SetSynchronizationPointRequest request) { return base.Channel.SetSynchronizationPoint(request); }
        public System.IAsyncResult BeginSetSynchronizationPoint(SetSynchronizationPointRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetSynchronizationPoint(request, callback, asyncState); }
        public SetSynchronizationPointResponse1 EndSetSynchronizationPoint(System.IAsyncResult result) { return base.Channel.EndSetSynchronizationPoint(result); }
        public SetVideoSourceConfigurationResponse SetVideoEncoderConfiguration(SetVideoEncoderConfigurationRequest request) { return base.Channel.SetVideoEncoderConfiguration(request); }
        public System.IAsyncResult BeginSetVideoEncoderConfiguration(SetVideoEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetVideoEncoderConfiguration(request, callback, asyncState); }
        public SetVideoSourceConfigurationResponse EndSetVideoEncoderConfiguration(System.IAsyncResult result) { return base.Channel.EndSetVideoEncoderConfiguration(result); }
        public SetVideoSourceConfigurationResponse SetVideoSourceConfiguration(SetVideoSourceConfigurationRequest request) { return base.Channel.SetVideoSourceConfiguration(request); }
        public System.IAsyncResult BeginSetVideoSourceConfiguration(SetVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetVideoSourceConfiguration(request, callback, asyncState); }
        public SetVideoSourceConfigurationResponse EndSetVideoSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndSetVideoSourceConfiguration(result); }
        public SetVideoSourceModeResponse1 SetVideoSourceMode(SetVideoSourceModeRequest request) { return base.Channel.SetVideoSourceMode(request); }
        public System.IAsyncResult BeginSetVideoSourceMode(SetVideoSourceModeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetVideoSourceMode(request, callback, asyncState); }
        public SetVideoSourceModeResponse1 EndSetVideoSourceMode(System.IAsyncResult result) { return base.Channel.EndSetVideoSourceMode(result); }
        public StartMulticastStreamingResponse StartMulticastStreaming(StartMulticastStreamingRequest request) { return base.Channel.StartMulticastStreaming(request); }
        public System.IAsyncResult BeginStartMulticastStreaming(StartMulticastStreamingRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginStartMulticastStreaming(request, callback, asyncState); }
        public StartMulticastStreamingResponse EndStartMulticastStreaming(System.IAsyncResult result) { return base.Channel.EndStartMulticastStreaming(result); }
        public StartMulticastStreamingResponse StopMulticastStreaming(StopMulticastStreamingRequest request) { return base.Channel.StopMulticastStreaming(request); }
        public System.IAsyncResult BeginStopMulticastStreaming(StopMulticastStreamingRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginStopMulticastStreaming(request, callback, asyncState); }
        public StartMulticastStreamingResponse EndStopMulticastStreaming(System.IAsyncResult result) { return base.Channel.EndStopMulticastStreaming(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class AddConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddConfiguration", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public AddConfiguration AddConfiguration;

        public AddConfigurationRequest() { }
        public AddConfigurationRequest(AddConfiguration AddConfiguration) { this.AddConfiguration = AddConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class AddConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddConfigurationResponse", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public AddConfigurationResponse AddConfigurationResponse;

        public AddConfigurationResponse1() { }
        public AddConfigurationResponse1(AddConfigurationResponse value) { this.AddConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class CreateOSD
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreateOSDRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateOSD", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public CreateOSD CreateOSD;

        public CreateOSDRequest() { }
        public CreateOSDRequest(CreateOSD CreateOSD) { this.CreateOSD = CreateOSD; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class CreateOSDResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreateOSDResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateOSDResponse", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public CreateOSDResponse CreateOSDResponse;

        public CreateOSDResponse1() { }
        public CreateOSDResponse1(CreateOSDResponse value) { this.CreateOSDResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class CreateProfile
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreateProfileRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateProfile", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public CreateProfile CreateProfile;

        public CreateProfileRequest() { }
        public CreateProfileRequest(CreateProfile CreateProfile) { this.CreateProfile = CreateProfile; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class CreateProfileResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreateProfileResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateProfileResponse", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public CreateProfileResponse CreateProfileResponse;

        public CreateProfileResponse1() { }
        public CreateProfileResponse1(CreateProfileResponse value) { this.CreateProfileResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class DeleteOSD
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteOSDRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteOSD", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public DeleteOSD DeleteOSD;

        public DeleteOSDRequest() { }
        public DeleteOSDRequest(DeleteOSD DeleteOSD) { this.DeleteOSD = DeleteOSD; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetVideoSourceConfigurationResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetVideoSourceConfigurationResponse", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public SetConfigurationResponse SetConfigurationResponse;

        public SetVideoSourceConfigurationResponse() { }
        public SetVideoSourceConfigurationResponse(SetConfigurationResponse value) { this.SetConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class DeleteProfile
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteProfileRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteProfile", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public DeleteProfile DeleteProfile;

        public DeleteProfileRequest() { }
        public DeleteProfileRequest(DeleteProfile DeleteProfile) { this.DeleteProfile = DeleteProfile; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class DeleteProfileResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteProfileResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteProfileResponse", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public DeleteProfileResponse DeleteProfileResponse;

        public DeleteProfileResponse1() { }
        public DeleteProfileResponse1(DeleteProfileResponse value) { this.DeleteProfileResponse = value; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAnalyticsConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAnalyticsConfigurations", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetConfiguration GetAnalyticsConfigurations;

        public GetAnalyticsConfigurationsRequest() { }
        public GetAnalyticsConfigurationsRequest(GetConfiguration GetAnalyticsConfigurations) { this.GetAnalyticsConfigurations = GetAnalyticsConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAnalyticsConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver20/media/wsdl", IsWrapped=true)]
    public partial class GetAnalyticsConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public VideoAnalyticsConfiguration[] GetAnalyticsConfigurationsResponse1;
        public GetAnalyticsConfigurationsResponse() { }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioDecoderConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioDecoderConfigurationOptions", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetConfiguration GetAudioDecoderConfigurationOptions;

        public GetAudioDecoderConfigurationOptionsRequest() { }
        public GetAudioDecoderConfigurationOptionsRequest(GetConfiguration GetAudioDecoderConfigurationOptions) { this.GetAudioDecoderConfigurationOptions = GetAudioDecoderConfigurationOptions; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAudioDecoderConfigurationOptionsResponse", WrapperNamespace="http://www.onvif.org/ver20/media/wsdl", IsWrapped=true)]
    public partial class GetAudioDecoderConfigurationOptionsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Options", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Options")]
        public AudioEncoder2ConfigurationOptions[] GetAudioDecoderConfigurationOptionsResponse1;
        public GetAudioDecoderConfigurationOptionsResponse() { }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioDecoderConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioDecoderConfigurations", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetConfiguration GetAudioDecoderConfigurations;

        public GetAudioDecoderConfigurationsRequest() { }
        public GetAudioDecoderConfigurationsRequest(GetConfiguration GetAudioDecoderConfigurations) { this.GetAudioDecoderConfigurations = GetAudioDecoderConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAudioDecoderConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver20/media/wsdl", IsWrapped=true)]
    public partial class GetAudioDecoderConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public AudioDecoderConfiguration[] GetAudioDecoderConfigurationsResponse1;
        public GetAudioDecoderConfigurationsResponse() { }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioEncoderConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioEncoderConfigurationOptions", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetConfiguration GetAudioEncoderConfigurationOptions;

        public GetAudioEncoderConfigurationOptionsRequest() { }
        public GetAudioEncoderConfigurationOptionsRequest(GetConfiguration GetAudioEncoderConfigurationOptions) { this.GetAudioEncoderConfigurationOptions = GetAudioEncoderConfigurationOptions; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAudioEncoderConfigurationOptionsResponse", WrapperNamespace="http://www.onvif.org/ver20/media/wsdl", IsWrapped=true)]
    public partial class GetAudioEncoderConfigurationOptionsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Options", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Options")]
        public AudioEncoder2ConfigurationOptions[] GetAudioEncoderConfigurationOptionsResponse1;
        public GetAudioEncoderConfigurationOptionsResponse() { }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioEncoderConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioEncoderConfigurations", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetConfiguration GetAudioEncoderConfigurations;

        public GetAudioEncoderConfigurationsRequest() { }
        public GetAudioEncoderConfigurationsRequest(GetConfiguration GetAudioEncoderConfigurations) { this.GetAudioEncoderConfigurations = GetAudioEncoderConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAudioEncoderConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver20/media/wsdl", IsWrapped=true)]
    public partial class GetAudioEncoderConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public AudioEncoder2Configuration[] GetAudioEncoderConfigurationsResponse1;
        public GetAudioEncoderConfigurationsResponse() { }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioOutputConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioOutputConfigurationOptions", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetConfiguration GetAudioOutputConfigurationOptions;

        public GetAudioOutputConfigurationOptionsRequest() { }
        public GetAudioOutputConfigurationOptionsRequest(GetConfiguration GetAudioOutputConfigurationOptions) { this.GetAudioOutputConfigurationOptions = GetAudioOutputConfigurationOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class GetAudioOutputConfigurationOptionsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioOutputConfigurationOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioOutputConfigurationOptionsResponse", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetAudioOutputConfigurationOptionsResponse GetAudioOutputConfigurationOptionsResponse;

        public GetAudioOutputConfigurationOptionsResponse1() { }
        public GetAudioOutputConfigurationOptionsResponse1(GetAudioOutputConfigurationOptionsResponse value) { this.GetAudioOutputConfigurationOptionsResponse = value; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioOutputConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioOutputConfigurations", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetConfiguration GetAudioOutputConfigurations;

        public GetAudioOutputConfigurationsRequest() { }
        public GetAudioOutputConfigurationsRequest(GetConfiguration GetAudioOutputConfigurations) { this.GetAudioOutputConfigurations = GetAudioOutputConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAudioOutputConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver20/media/wsdl", IsWrapped=true)]
    public partial class GetAudioOutputConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public AudioOutputConfiguration[] GetAudioOutputConfigurationsResponse1;
        public GetAudioOutputConfigurationsResponse() { }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioSourceConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioSourceConfigurationOptions", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetConfiguration GetAudioSourceConfigurationOptions;

        public GetAudioSourceConfigurationOptionsRequest() { }
        public GetAudioSourceConfigurationOptionsRequest(GetConfiguration GetAudioSourceConfigurationOptions) { this.GetAudioSourceConfigurationOptions = GetAudioSourceConfigurationOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class GetAudioSourceConfigurationOptionsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioSourceConfigurationOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioSourceConfigurationOptionsResponse", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetAudioSourceConfigurationOptionsResponse GetAudioSourceConfigurationOptionsResponse;

        public GetAudioSourceConfigurationOptionsResponse1() { }
        public GetAudioSourceConfigurationOptionsResponse1(GetAudioSourceConfigurationOptionsResponse value) { this.GetAudioSourceConfigurationOptionsResponse = value; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioSourceConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioSourceConfigurations", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetConfiguration GetAudioSourceConfigurations;

        public GetAudioSourceConfigurationsRequest() { }
        public GetAudioSourceConfigurationsRequest(GetConfiguration GetAudioSourceConfigurations) { this.GetAudioSourceConfigurations = GetAudioSourceConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAudioSourceConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver20/media/wsdl", IsWrapped=true)]
    public partial class GetAudioSourceConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public AudioSourceConfiguration[] GetAudioSourceConfigurationsResponse1;
        public GetAudioSourceConfigurationsResponse() { }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMetadataConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMetadataConfigurationOptions", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetConfiguration GetMetadataConfigurationOptions;

        public GetMetadataConfigurationOptionsRequest() { }
        public GetMetadataConfigurationOptionsRequest(GetConfiguration GetMetadataConfigurationOptions) { this.GetMetadataConfigurationOptions = GetMetadataConfigurationOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class GetMetadataConfigurationOptionsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMetadataConfigurationOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMetadataConfigurationOptionsResponse", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetMetadataConfigurationOptionsResponse GetMetadataConfigurationOptionsResponse;

        public GetMetadataConfigurationOptionsResponse1() { }
        public GetMetadataConfigurationOptionsResponse1(GetMetadataConfigurationOptionsResponse value) { this.GetMetadataConfigurationOptionsResponse = value; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMetadataConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMetadataConfigurations", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetConfiguration GetMetadataConfigurations;

        public GetMetadataConfigurationsRequest() { }
        public GetMetadataConfigurationsRequest(GetConfiguration GetMetadataConfigurations) { this.GetMetadataConfigurations = GetMetadataConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMetadataConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver20/media/wsdl", IsWrapped=true)]
    public partial class GetMetadataConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public MetadataConfiguration[] GetMetadataConfigurationsResponse1;
        public GetMetadataConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class GetOSDOptions
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetOSDOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetOSDOptions", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetOSDOptions GetOSDOptions;

        public GetOSDOptionsRequest() { }
        public GetOSDOptionsRequest(GetOSDOptions GetOSDOptions) { this.GetOSDOptions = GetOSDOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class GetOSDOptionsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetOSDOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetOSDOptionsResponse", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetOSDOptionsResponse GetOSDOptionsResponse;

        public GetOSDOptionsResponse1() { }
        public GetOSDOptionsResponse1(GetOSDOptionsResponse value) { this.GetOSDOptionsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class GetOSDs
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetOSDsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetOSDs", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetOSDs GetOSDs;

        public GetOSDsRequest() { }
        public GetOSDsRequest(GetOSDs GetOSDs) { this.GetOSDs = GetOSDs; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOSDsResponse", WrapperNamespace="http://www.onvif.org/ver20/media/wsdl", IsWrapped=true)]
    public partial class GetOSDsResponse
    {
        public GetOSDsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class GetProfiles
    {
        [System.Xml.Serialization.XmlElementAttribute("Token", Order=0)]
        public string Token { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=1)]
        public string[] Type { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetProfilesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetProfiles", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetProfiles GetProfiles;

        public GetProfilesRequest() { }
        public GetProfilesRequest(GetProfiles GetProfiles) { this.GetProfiles = GetProfiles; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetProfilesResponse", WrapperNamespace="http://www.onvif.org/ver20/media/wsdl", IsWrapped=true)]
    public partial class GetProfilesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Profiles", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Profiles")]
        public MediaProfile[] GetProfilesResponse1;
        public GetProfilesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class GetServiceCapabilities
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetServiceCapabilitiesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetServiceCapabilities", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetServiceCapabilities GetServiceCapabilities;

        public GetServiceCapabilitiesRequest() { }
        public GetServiceCapabilitiesRequest(GetServiceCapabilities GetServiceCapabilities) { this.GetServiceCapabilities = GetServiceCapabilities; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetServiceCapabilitiesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetServiceCapabilitiesResponse", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetServiceCapabilitiesResponse2 GetServiceCapabilitiesResponse2;

        public GetServiceCapabilitiesResponse() { }
        public GetServiceCapabilitiesResponse(GetServiceCapabilitiesResponse2 value) { this.GetServiceCapabilitiesResponse2 = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class GetSnapshotUri
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSnapshotUriRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSnapshotUri", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetSnapshotUri GetSnapshotUri;

        public GetSnapshotUriRequest() { }
        public GetSnapshotUriRequest(GetSnapshotUri GetSnapshotUri) { this.GetSnapshotUri = GetSnapshotUri; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class GetSnapshotUriResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSnapshotUriResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSnapshotUriResponse", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetSnapshotUriResponse GetSnapshotUriResponse;

        public GetSnapshotUriResponse1() { }
        public GetSnapshotUriResponse1(GetSnapshotUriResponse value) { this.GetSnapshotUriResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class GetStreamUri
    {
        [System.Xml.Serialization.XmlElementAttribute("Protocol", Order=0)]
        public string Protocol { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=1)]
        public string ProfileToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetStreamUriRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetStreamUri", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetStreamUri GetStreamUri;

        public GetStreamUriRequest() { }
        public GetStreamUriRequest(GetStreamUri GetStreamUri) { this.GetStreamUri = GetStreamUri; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class GetStreamUriResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Uri", Order=0)]
        public string Uri { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetStreamUriResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetStreamUriResponse", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetStreamUriResponse GetStreamUriResponse;

        public GetStreamUriResponse1() { }
        public GetStreamUriResponse1(GetStreamUriResponse value) { this.GetStreamUriResponse = value; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoEncoderConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoEncoderConfigurationOptions", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetConfiguration GetVideoEncoderConfigurationOptions;

        public GetVideoEncoderConfigurationOptionsRequest() { }
        public GetVideoEncoderConfigurationOptionsRequest(GetConfiguration GetVideoEncoderConfigurationOptions) { this.GetVideoEncoderConfigurationOptions = GetVideoEncoderConfigurationOptions; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoEncoderConfigurationOptionsResponse", WrapperNamespace="http://www.onvif.org/ver20/media/wsdl", IsWrapped=true)]
    public partial class GetVideoEncoderConfigurationOptionsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Options", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Options")]
        public VideoEncoder2ConfigurationOptions[] GetVideoEncoderConfigurationOptionsResponse1;
        public GetVideoEncoderConfigurationOptionsResponse() { }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoEncoderConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoEncoderConfigurations", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetConfiguration GetVideoEncoderConfigurations;

        public GetVideoEncoderConfigurationsRequest() { }
        public GetVideoEncoderConfigurationsRequest(GetConfiguration GetVideoEncoderConfigurations) { this.GetVideoEncoderConfigurations = GetVideoEncoderConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoEncoderConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver20/media/wsdl", IsWrapped=true)]
    public partial class GetVideoEncoderConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public VideoEncoder2Configuration[] GetVideoEncoderConfigurationsResponse1;
        public GetVideoEncoderConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class GetVideoEncoderInstances
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoEncoderInstancesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoEncoderInstances", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetVideoEncoderInstances GetVideoEncoderInstances;

        public GetVideoEncoderInstancesRequest() { }
        public GetVideoEncoderInstancesRequest(GetVideoEncoderInstances GetVideoEncoderInstances) { this.GetVideoEncoderInstances = GetVideoEncoderInstances; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class GetVideoEncoderInstancesResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoEncoderInstancesResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoEncoderInstancesResponse", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetVideoEncoderInstancesResponse GetVideoEncoderInstancesResponse;

        public GetVideoEncoderInstancesResponse1() { }
        public GetVideoEncoderInstancesResponse1(GetVideoEncoderInstancesResponse value) { this.GetVideoEncoderInstancesResponse = value; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoSourceConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoSourceConfigurationOptions", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetConfiguration GetVideoSourceConfigurationOptions;

        public GetVideoSourceConfigurationOptionsRequest() { }
        public GetVideoSourceConfigurationOptionsRequest(GetConfiguration GetVideoSourceConfigurationOptions) { this.GetVideoSourceConfigurationOptions = GetVideoSourceConfigurationOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class GetVideoSourceConfigurationOptionsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoSourceConfigurationOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoSourceConfigurationOptionsResponse", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetVideoSourceConfigurationOptionsResponse GetVideoSourceConfigurationOptionsResponse;

        public GetVideoSourceConfigurationOptionsResponse1() { }
        public GetVideoSourceConfigurationOptionsResponse1(GetVideoSourceConfigurationOptionsResponse value) { this.GetVideoSourceConfigurationOptionsResponse = value; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoSourceConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoSourceConfigurations", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetConfiguration GetVideoSourceConfigurations;

        public GetVideoSourceConfigurationsRequest() { }
        public GetVideoSourceConfigurationsRequest(GetConfiguration GetVideoSourceConfigurations) { this.GetVideoSourceConfigurations = GetVideoSourceConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoSourceConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver20/media/wsdl", IsWrapped=true)]
    public partial class GetVideoSourceConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public VideoSourceConfiguration[] GetVideoSourceConfigurationsResponse1;
        public GetVideoSourceConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class GetVideoSourceModes
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoSourceModesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoSourceModes", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public GetVideoSourceModes GetVideoSourceModes;

        public GetVideoSourceModesRequest() { }
        public GetVideoSourceModesRequest(GetVideoSourceModes GetVideoSourceModes) { this.GetVideoSourceModes = GetVideoSourceModes; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoSourceModesResponse", WrapperNamespace="http://www.onvif.org/ver20/media/wsdl", IsWrapped=true)]
    public partial class GetVideoSourceModesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="VideoSourceModes", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("VideoSourceModes")]
        public VideoSourceMode[] GetVideoSourceModesResponse1;
        public GetVideoSourceModesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class RemoveConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemoveConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveConfiguration", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public RemoveConfiguration RemoveConfiguration;

        public RemoveConfigurationRequest() { }
        public RemoveConfigurationRequest(RemoveConfiguration RemoveConfiguration) { this.RemoveConfiguration = RemoveConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class RemoveConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemoveConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveConfigurationResponse", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public RemoveConfigurationResponse RemoveConfigurationResponse;

        public RemoveConfigurationResponse1() { }
        public RemoveConfigurationResponse1(RemoveConfigurationResponse value) { this.RemoveConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class SetAudioDecoderConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetAudioDecoderConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetAudioDecoderConfiguration", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public SetAudioDecoderConfiguration SetAudioDecoderConfiguration;

        public SetAudioDecoderConfigurationRequest() { }
        public SetAudioDecoderConfigurationRequest(SetAudioDecoderConfiguration SetAudioDecoderConfiguration) { this.SetAudioDecoderConfiguration = SetAudioDecoderConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class SetAudioEncoderConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetAudioEncoderConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetAudioEncoderConfiguration", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public SetAudioEncoderConfiguration SetAudioEncoderConfiguration;

        public SetAudioEncoderConfigurationRequest() { }
        public SetAudioEncoderConfigurationRequest(SetAudioEncoderConfiguration SetAudioEncoderConfiguration) { this.SetAudioEncoderConfiguration = SetAudioEncoderConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class SetAudioOutputConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetAudioOutputConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetAudioOutputConfiguration", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public SetAudioOutputConfiguration SetAudioOutputConfiguration;

        public SetAudioOutputConfigurationRequest() { }
        public SetAudioOutputConfigurationRequest(SetAudioOutputConfiguration SetAudioOutputConfiguration) { this.SetAudioOutputConfiguration = SetAudioOutputConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class SetAudioSourceConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetAudioSourceConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetAudioSourceConfiguration", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public SetAudioSourceConfiguration SetAudioSourceConfiguration;

        public SetAudioSourceConfigurationRequest() { }
        public SetAudioSourceConfigurationRequest(SetAudioSourceConfiguration SetAudioSourceConfiguration) { this.SetAudioSourceConfiguration = SetAudioSourceConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class SetMetadataConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetMetadataConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetMetadataConfiguration", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public SetMetadataConfiguration SetMetadataConfiguration;

        public SetMetadataConfigurationRequest() { }
        public SetMetadataConfigurationRequest(SetMetadataConfiguration SetMetadataConfiguration) { this.SetMetadataConfiguration = SetMetadataConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class SetOSD
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetOSDRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetOSD", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public SetOSD SetOSD;

        public SetOSDRequest() { }
        public SetOSDRequest(SetOSD SetOSD) { this.SetOSD = SetOSD; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class SetSynchronizationPoint
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetSynchronizationPointRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSynchronizationPoint", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public SetSynchronizationPoint SetSynchronizationPoint;

        public SetSynchronizationPointRequest() { }
        public SetSynchronizationPointRequest(SetSynchronizationPoint SetSynchronizationPoint) { this.SetSynchronizationPoint = SetSynchronizationPoint; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class SetSynchronizationPointResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetSynchronizationPointResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSynchronizationPointResponse", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public SetSynchronizationPointResponse SetSynchronizationPointResponse;

        public SetSynchronizationPointResponse1() { }
        public SetSynchronizationPointResponse1(SetSynchronizationPointResponse value) { this.SetSynchronizationPointResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class SetVideoEncoderConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetVideoEncoderConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetVideoEncoderConfiguration", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public SetVideoEncoderConfiguration SetVideoEncoderConfiguration;

        public SetVideoEncoderConfigurationRequest() { }
        public SetVideoEncoderConfigurationRequest(SetVideoEncoderConfiguration SetVideoEncoderConfiguration) { this.SetVideoEncoderConfiguration = SetVideoEncoderConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class SetVideoSourceConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetVideoSourceConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetVideoSourceConfiguration", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public SetVideoSourceConfiguration SetVideoSourceConfiguration;

        public SetVideoSourceConfigurationRequest() { }
        public SetVideoSourceConfigurationRequest(SetVideoSourceConfiguration SetVideoSourceConfiguration) { this.SetVideoSourceConfiguration = SetVideoSourceConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class SetVideoSourceMode
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetVideoSourceModeRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetVideoSourceMode", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public SetVideoSourceMode SetVideoSourceMode;

        public SetVideoSourceModeRequest() { }
        public SetVideoSourceModeRequest(SetVideoSourceMode SetVideoSourceMode) { this.SetVideoSourceMode = SetVideoSourceMode; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver20/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl", IsNullable=false)]
    public partial class SetVideoSourceModeResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetVideoSourceModeResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetVideoSourceModeResponse", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public SetVideoSourceModeResponse SetVideoSourceModeResponse;

        public SetVideoSourceModeResponse1() { }
        public SetVideoSourceModeResponse1(SetVideoSourceModeResponse value) { this.SetVideoSourceModeResponse = value; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StartMulticastStreamingRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartMulticastStreaming", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public StartStopMulticastStreaming StartMulticastStreaming;

        public StartMulticastStreamingRequest() { }
        public StartMulticastStreamingRequest(StartStopMulticastStreaming StartMulticastStreaming) { this.StartMulticastStreaming = StartMulticastStreaming; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StartMulticastStreamingResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartMulticastStreamingResponse", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public StartStopMulticastStreamingResponse StartStopMulticastStreamingResponse;

        public StartMulticastStreamingResponse() { }
        public StartMulticastStreamingResponse(StartStopMulticastStreamingResponse value) { this.StartStopMulticastStreamingResponse = value; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StopMulticastStreamingRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StopMulticastStreaming", Namespace="http://www.onvif.org/ver20/media/wsdl", Order=0)]
        public StartStopMulticastStreaming StopMulticastStreaming;

        public StopMulticastStreamingRequest() { }
        public StopMulticastStreamingRequest(StartStopMulticastStreaming StopMulticastStreaming) { this.StopMulticastStreaming = StopMulticastStreaming; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl")]
    public partial class VideoSourceMode
    {
        [System.Xml.Serialization.XmlElementAttribute("MaxFramerate", Order=0)]
        public float MaxFramerate { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MaxResolution", Order=1)]
        public VideoResolution MaxResolution { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Encodings", Order=2)]
        public string Encodings { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Reboot", Order=3)]
        public bool Reboot { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Description", Order=4)]
        public string Description { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("Enabled")]
        public bool Enabled { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnabledSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl")]
    public partial class MediaProfile
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Configurations", Order=1)]
        public ConfigurationSet Configurations { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("fixed")]
        public bool @fixed { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool fixedSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl")]
    public partial class ConfigurationSet
    {
        [System.Xml.Serialization.XmlElementAttribute("VideoSource", Order=0)]
        public VideoSourceConfiguration VideoSource { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AudioSource", Order=1)]
        public AudioSourceConfiguration AudioSource { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("VideoEncoder", Order=2)]
        public VideoEncoder2Configuration VideoEncoder { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AudioEncoder", Order=3)]
        public AudioEncoder2Configuration AudioEncoder { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Analytics", Order=4)]
        public VideoAnalyticsConfiguration Analytics { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PTZ", Order=5)]
        public PTZConfiguration PTZ { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Metadata", Order=6)]
        public MetadataConfiguration Metadata { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AudioOutput", Order=7)]
        public AudioOutputConfiguration AudioOutput { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AudioDecoder", Order=8)]
        public AudioDecoderConfiguration AudioDecoder { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl")]
    public partial class ConfigurationRef
    {
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=0)]
        public string Type { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Token", Order=1)]
        public string Token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl")]
    public partial class StartStopMulticastStreaming
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl")]
    public partial class StartStopMulticastStreamingResponse
    {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl")]
    public partial class GetConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("ConfigurationToken", Order=0)]
        public string ConfigurationToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=1)]
        public string ProfileToken { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl")]
    public partial class SetConfigurationResponse
    {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver20/media/wsdl")]
    public partial class GetServiceCapabilitiesResponse2
    {
        [System.Xml.Serialization.XmlElementAttribute("Capabilities", Order=0)]
        public System.Xml.XmlElement Capabilities { get; set; }
    }

}
