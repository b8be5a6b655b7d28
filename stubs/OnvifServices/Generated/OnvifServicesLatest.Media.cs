// Stands in for the svcutil proxy generated from the ONVIF WSDLs (namespace OnvifServicesLatest.Media).
// Written by stubs/OnvifServices/gen/gen.py from what the callers use; do not edit by hand.
namespace OnvifServicesLatest.Media
{
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", ConfigurationName="OnvifServicesLatest.Media.Media")]
    public interface Media
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddAudioDecoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddAudioDecoderConfigurationResponse1 AddAudioDecoderConfiguration(AddAudioDecoderConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddAudioDecoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddAudioDecoderConfiguration(AddAudioDecoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddAudioDecoderConfigurationResponse1 EndAddAudioDecoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddAudioEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddAudioEncoderConfigurationResponse1 AddAudioEncoderConfiguration(AddAudioEncoderConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddAudioEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddAudioEncoderConfiguration(AddAudioEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddAudioEncoderConfigurationResponse1 EndAddAudioEncoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddAudioOutputConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddAudioOutputConfigurationResponse1 AddAudioOutputConfiguration(AddAudioOutputConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddAudioOutputConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddAudioOutputConfiguration(AddAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddAudioOutputConfigurationResponse1 EndAddAudioOutputConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddAudioSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddAudioSourceConfigurationResponse1 AddAudioSourceConfiguration(AddAudioSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddAudioSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddAudioSourceConfiguration(AddAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddAudioSourceConfigurationResponse1 EndAddAudioSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddMetadataConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddMetadataConfigurationResponse1 AddMetadataConfiguration(AddMetadataConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddMetadataConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddMetadataConfiguration(AddMetadataConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddMetadataConfigurationResponse1 EndAddMetadataConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddPTZConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddPTZConfigurationResponse1 AddPTZConfiguration(AddPTZConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddPTZConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddPTZConfiguration(AddPTZConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddPTZConfigurationResponse1 EndAddPTZConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddVideoAnalyticsConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddVideoAnalyticsConfigurationResponse1 AddVideoAnalyticsConfiguration(AddVideoAnalyticsConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddVideoAnalyticsConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddVideoAnalyticsConfiguration(AddVideoAnalyticsConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddVideoAnalyticsConfigurationResponse1 EndAddVideoAnalyticsConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddVideoEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddVideoEncoderConfigurationResponse AddVideoEncoderConfiguration(AddVideoEncoderConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddVideoEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddVideoEncoderConfiguration(AddVideoEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddVideoEncoderConfigurationResponse EndAddVideoEncoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddVideoSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddVideoSourceConfigurationResponse AddVideoSourceConfiguration(AddVideoSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddVideoSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddVideoSourceConfiguration(AddVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddVideoSourceConfigurationResponse EndAddVideoSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/CreateOSD", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreateOSDResponse1 CreateOSD(CreateOSDRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/CreateOSD", ReplyAction="*")]
        System.IAsyncResult BeginCreateOSD(CreateOSDRequest request, System.AsyncCallback callback, object asyncState);

        CreateOSDResponse1 EndCreateOSD(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/CreateProfile", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreateProfileResponse CreateProfile(CreateProfileRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/CreateProfile", ReplyAction="*")]
        System.IAsyncResult BeginCreateProfile(CreateProfileRequest request, System.AsyncCallback callback, object asyncState);

        CreateProfileResponse EndCreateProfile(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/DeleteOSD", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        DeleteOSDResponse1 DeleteOSD(DeleteOSDRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/DeleteOSD", ReplyAction="*")]
        System.IAsyncResult BeginDeleteOSD(DeleteOSDRequest request, System.AsyncCallback callback, object asyncState);

        DeleteOSDResponse1 EndDeleteOSD(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/DeleteProfile", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        DeleteProfileResponse1 DeleteProfile(DeleteProfileRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/DeleteProfile", ReplyAction="*")]
        System.IAsyncResult BeginDeleteProfile(DeleteProfileRequest request, System.AsyncCallback callback, object asyncState);

        DeleteProfileResponse1 EndDeleteProfile(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioDecoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioDecoderConfigurationResponse1 GetAudioDecoderConfiguration(GetAudioDecoderConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioDecoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioDecoderConfiguration(GetAudioDecoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioDecoderConfigurationResponse1 EndGetAudioDecoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioDecoderConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioDecoderConfigurationOptionsResponse1 GetAudioDecoderConfigurationOptions(GetAudioDecoderConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioDecoderConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioDecoderConfigurationOptions(GetAudioDecoderConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioDecoderConfigurationOptionsResponse1 EndGetAudioDecoderConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioDecoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioDecoderConfigurationsResponse GetAudioDecoderConfigurations(GetAudioDecoderConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioDecoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioDecoderConfigurations(GetAudioDecoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioDecoderConfigurationsResponse EndGetAudioDecoderConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioEncoderConfigurationResponse1 GetAudioEncoderConfiguration(GetAudioEncoderConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioEncoderConfiguration(GetAudioEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioEncoderConfigurationResponse1 EndGetAudioEncoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioEncoderConfigurationOptionsResponse1 GetAudioEncoderConfigurationOptions(GetAudioEncoderConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioEncoderConfigurationOptions(GetAudioEncoderConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioEncoderConfigurationOptionsResponse1 EndGetAudioEncoderConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioEncoderConfigurationsResponse GetAudioEncoderConfigurations(GetAudioEncoderConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioEncoderConfigurations(GetAudioEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioEncoderConfigurationsResponse EndGetAudioEncoderConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioOutputConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioOutputConfigurationResponse1 GetAudioOutputConfiguration(GetAudioOutputConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioOutputConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioOutputConfiguration(GetAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioOutputConfigurationResponse1 EndGetAudioOutputConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioOutputConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioOutputConfigurationOptionsResponse1 GetAudioOutputConfigurationOptions(GetAudioOutputConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioOutputConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioOutputConfigurationOptions(GetAudioOutputConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioOutputConfigurationOptionsResponse1 EndGetAudioOutputConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioOutputConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioOutputConfigurationsResponse GetAudioOutputConfigurations(GetAudioOutputConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioOutputConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioOutputConfigurations(GetAudioOutputConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioOutputConfigurationsResponse EndGetAudioOutputConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioOutputs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioOutputsResponse GetAudioOutputs(GetAudioOutputsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioOutputs", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioOutputs(GetAudioOutputsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioOutputsResponse EndGetAudioOutputs(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioSourceConfigurationResponse1 GetAudioSourceConfiguration(GetAudioSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioSourceConfiguration(GetAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioSourceConfigurationResponse1 EndGetAudioSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioSourceConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioSourceConfigurationOptionsResponse1 GetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioSourceConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioSourceConfigurationOptionsResponse1 EndGetAudioSourceConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioSourceConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioSourceConfigurationsResponse GetAudioSourceConfigurations(GetAudioSourceConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioSourceConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioSourceConfigurations(GetAudioSourceConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioSourceConfigurationsResponse EndGetAudioSourceConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioSources", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioSourcesResponse GetAudioSources(GetAudioSourcesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioSources", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioSources(GetAudioSourcesRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioSourcesResponse EndGetAudioSources(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioDecoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCompatibleAudioDecoderConfigurationsResponse GetCompatibleAudioDecoderConfigurations(GetCompatibleAudioDecoderConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioDecoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleAudioDecoderConfigurations(GetCompatibleAudioDecoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetCompatibleAudioDecoderConfigurationsResponse EndGetCompatibleAudioDecoderConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioEncoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCompatibleAudioEncoderConfigurationsResponse GetCompatibleAudioEncoderConfigurations(GetCompatibleAudioEncoderConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioEncoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleAudioEncoderConfigurations(GetCompatibleAudioEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetCompatibleAudioEncoderConfigurationsResponse EndGetCompatibleAudioEncoderConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioOutputConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCompatibleAudioOutputConfigurationsResponse GetCompatibleAudioOutputConfigurations(GetCompatibleAudioOutputConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioOutputConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleAudioOutputConfigurations(GetCompatibleAudioOutputConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetCompatibleAudioOutputConfigurationsResponse EndGetCompatibleAudioOutputConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioSourceConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCompatibleAudioSourceConfigurationsResponse GetCompatibleAudioSourceConfigurations(GetCompatibleAudioSourceConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioSourceConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleAudioSourceConfigurations(GetCompatibleAudioSourceConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetCompatibleAudioSourceConfigurationsResponse EndGetCompatibleAudioSourceConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleMetadataConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCompatibleMetadataConfigurationsResponse GetCompatibleMetadataConfigurations(GetCompatibleMetadataConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleMetadataConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleMetadataConfigurations(GetCompatibleMetadataConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetCompatibleMetadataConfigurationsResponse EndGetCompatibleMetadataConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoAnalyticsConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCompatibleVideoAnalyticsConfigurationsResponse GetCompatibleVideoAnalyticsConfigurations(GetCompatibleVideoAnalyticsConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoAnalyticsConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleVideoAnalyticsConfigurations(GetCompatibleVideoAnalyticsConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetCompatibleVideoAnalyticsConfigurationsResponse EndGetCompatibleVideoAnalyticsConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoEncoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCompatibleVideoEncoderConfigurationsResponse GetCompatibleVideoEncoderConfigurations(GetCompatibleVideoEncoderConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoEncoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleVideoEncoderConfigurations(GetCompatibleVideoEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetCompatibleVideoEncoderConfigurationsResponse EndGetCompatibleVideoEncoderConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoSourceConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCompatibleVideoSourceConfigurationsResponse GetCompatibleVideoSourceConfigurations(GetCompatibleVideoSourceConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoSourceConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleVideoSourceConfigurations(GetCompatibleVideoSourceConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetCompatibleVideoSourceConfigurationsResponse EndGetCompatibleVideoSourceConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetGuaranteedNumberOfVideoEncoderInstances", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetGuaranteedNumberOfVideoEncoderInstancesResponse1 GetGuaranteedNumberOfVideoEncoderInstances(GetGuaranteedNumberOfVideoEncoderInstancesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetGuaranteedNumberOfVideoEncoderInstances", ReplyAction="*")]
        System.IAsyncResult BeginGetGuaranteedNumberOfVideoEncoderInstances(GetGuaranteedNumberOfVideoEncoderInstancesRequest request, System.AsyncCallback callback, object asyncState);

        GetGuaranteedNumberOfVideoEncoderInstancesResponse1 EndGetGuaranteedNumberOfVideoEncoderInstances(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetMetadataConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMetadataConfigurationResponse1 GetMetadataConfiguration(GetMetadataConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetMetadataConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetMetadataConfiguration(GetMetadataConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetMetadataConfigurationResponse1 EndGetMetadataConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetMetadataConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMetadataConfigurationOptionsResponse1 GetMetadataConfigurationOptions(GetMetadataConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetMetadataConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetMetadataConfigurationOptions(GetMetadataConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetMetadataConfigurationOptionsResponse1 EndGetMetadataConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetMetadataConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMetadataConfigurationsResponse GetMetadataConfigurations(GetMetadataConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetMetadataConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetMetadataConfigurations(GetMetadataConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetMetadataConfigurationsResponse EndGetMetadataConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetOSD", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetOSDResponse1 GetOSD(GetOSDRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetOSD", ReplyAction="*")]
        System.IAsyncResult BeginGetOSD(GetOSDRequest request, System.AsyncCallback callback, object asyncState);

        GetOSDResponse1 EndGetOSD(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetOSDOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetOSDOptionsResponse1 GetOSDOptions(GetOSDOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetOSDOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetOSDOptions(GetOSDOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetOSDOptionsResponse1 EndGetOSDOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetOSDs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetOSDsResponse GetOSDs(GetOSDsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetOSDs", ReplyAction="*")]
        System.IAsyncResult BeginGetOSDs(GetOSDsRequest request, System.AsyncCallback callback, object asyncState);

        GetOSDsResponse EndGetOSDs(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetProfile", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetProfileResponse GetProfile(GetProfileRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetProfile", ReplyAction="*")]
        System.IAsyncResult BeginGetProfile(GetProfileRequest request, System.AsyncCallback callback, object asyncState);

        GetProfileResponse EndGetProfile(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetProfiles", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetProfilesResponse GetProfiles(GetProfilesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetProfiles", ReplyAction="*")]
        System.IAsyncResult BeginGetProfiles(GetProfilesRequest request, System.AsyncCallback callback, object asyncState);

        GetProfilesResponse EndGetProfiles(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetServiceCapabilities", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetServiceCapabilitiesResponse GetServiceCapabilities(GetServiceCapabilitiesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetServiceCapabilities", ReplyAction="*")]
        System.IAsyncResult BeginGetServiceCapabilities(GetServiceCapabilitiesRequest request, System.AsyncCallback callback, object asyncState);

        GetServiceCapabilitiesResponse EndGetServiceCapabilities(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetSnapshotUri", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetSnapshotUriResponse1 GetSnapshotUri(GetSnapshotUriRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetSnapshotUri", ReplyAction="*")]
        System.IAsyncResult BeginGetSnapshotUri(GetSnapshotUriRequest request, System.AsyncCallback callback, object asyncState);

        GetSnapshotUriResponse1 EndGetSnapshotUri(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetStreamUri", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetStreamUriResponse1 GetStreamUri(GetStreamUriRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetStreamUri", ReplyAction="*")]
        System.IAsyncResult BeginGetStreamUri(GetStreamUriRequest request, System.AsyncCallback callback, object asyncState);

        GetStreamUriResponse1 EndGetStreamUri(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoAnalyticsConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoAnalyticsConfigurationResponse1 GetVideoAnalyticsConfiguration(GetVideoAnalyticsConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoAnalyticsConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoAnalyticsConfiguration(GetVideoAnalyticsConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoAnalyticsConfigurationResponse1 EndGetVideoAnalyticsConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoAnalyticsConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoAnalyticsConfigurationsResponse GetVideoAnalyticsConfigurations(GetVideoAnalyticsConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoAnalyticsConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoAnalyticsConfigurations(GetVideoAnalyticsConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoAnalyticsConfigurationsResponse EndGetVideoAnalyticsConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoEncoderConfigurationResponse1 GetVideoEncoderConfiguration(GetVideoEncoderConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoEncoderConfiguration(GetVideoEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoEncoderConfigurationResponse1 EndGetVideoEncoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoEncoderConfigurationOptionsResponse1 GetVideoEncoderConfigurationOptions(GetVideoEncoderConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoEncoderConfigurationOptions(GetVideoEncoderConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoEncoderConfigurationOptionsResponse1 EndGetVideoEncoderConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoEncoderConfigurationsResponse GetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoEncoderConfigurationsResponse EndGetVideoEncoderConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoSourceConfigurationResponse1 GetVideoSourceConfiguration(GetVideoSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSourceConfiguration(GetVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoSourceConfigurationResponse1 EndGetVideoSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoSourceConfigurationOptionsResponse1 GetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoSourceConfigurationOptionsResponse1 EndGetVideoSourceConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoSourceConfigurationsResponse GetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoSourceConfigurationsResponse EndGetVideoSourceConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceModes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoSourceModesResponse GetVideoSourceModes(GetVideoSourceModesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceModes", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSourceModes(GetVideoSourceModesRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoSourceModesResponse EndGetVideoSourceModes(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSources", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoSourcesResponse GetVideoSources(GetVideoSourcesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSources", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSources(GetVideoSourcesRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoSourcesResponse EndGetVideoSources(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveAudioDecoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemoveAudioDecoderConfigurationResponse1 RemoveAudioDecoderConfiguration(RemoveAudioDecoderConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemoveAudioDecoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveAudioDecoderConfiguration(RemoveAudioDecoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveAudioDecoderConfigurationResponse1 EndRemoveAudioDecoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveAudioEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemoveAudioEncoderConfigurationResponse1 RemoveAudioEncoderConfiguration(RemoveAudioEncoderConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemoveAudioEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveAudioEncoderConfiguration(RemoveAudioEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveAudioEncoderConfigurationResponse1 EndRemoveAudioEncoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveAudioOutputConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemoveAudioOutputConfigurationResponse1 RemoveAudioOutputConfiguration(RemoveAudioOutputConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemoveAudioOutputConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveAudioOutputConfiguration(RemoveAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveAudioOutputConfigurationResponse1 EndRemoveAudioOutputConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveAudioSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemoveAudioSourceConfigurationResponse1 RemoveAudioSourceConfiguration(RemoveAudioSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemoveAudioSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveAudioSourceConfiguration(RemoveAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveAudioSourceConfigurationResponse1 EndRemoveAudioSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveMetadataConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemoveMetadataConfigurationResponse1 RemoveMetadataConfiguration(RemoveMetadataConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemoveMetadataConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveMetadataConfiguration(RemoveMetadataConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveMetadataConfigurationResponse1 EndRemoveMetadataConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemovePTZConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemovePTZConfigurationResponse1 RemovePTZConfiguration(RemovePTZConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemovePTZConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemovePTZConfiguration(RemovePTZConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemovePTZConfigurationResponse1 EndRemovePTZConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveVideoAnalyticsConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemoveVideoAnalyticsConfigurationResponse1 RemoveVideoAnalyticsConfiguration(RemoveVideoAnalyticsConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemoveVideoAnalyticsConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveVideoAnalyticsConfiguration(RemoveVideoAnalyticsConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveVideoAnalyticsConfigurationResponse1 EndRemoveVideoAnalyticsConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveVideoEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemoveVideoEncoderConfigurationResponse RemoveVideoEncoderConfiguration(RemoveVideoEncoderConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemoveVideoEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveVideoEncoderConfiguration(RemoveVideoEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveVideoEncoderConfigurationResponse EndRemoveVideoEncoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveVideoSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemoveVideoSourceConfigurationResponse RemoveVideoSourceConfiguration(RemoveVideoSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemoveVideoSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveVideoSourceConfiguration(RemoveVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveVideoSourceConfigurationResponse EndRemoveVideoSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetAudioDecoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetAudioDecoderConfigurationResponse1 SetAudioDecoderConfiguration(SetAudioDecoderConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetAudioDecoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetAudioDecoderConfiguration(SetAudioDecoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetAudioDecoderConfigurationResponse1 EndSetAudioDecoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetAudioEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetAudioEncoderConfigurationResponse1 SetAudioEncoderConfiguration(SetAudioEncoderConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetAudioEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetAudioEncoderConfiguration(SetAudioEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetAudioEncoderConfigurationResponse1 EndSetAudioEncoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetAudioOutputConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetAudioOutputConfigurationResponse1 SetAudioOutputConfiguration(SetAudioOutputConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetAudioOutputConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetAudioOutputConfiguration(SetAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetAudioOutputConfigurationResponse1 EndSetAudioOutputConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetAudioSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetAudioSourceConfigurationResponse1 SetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetAudioSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetAudioSourceConfigurationResponse1 EndSetAudioSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetMetadataConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetMetadataConfigurationResponse1 SetMetadataConfiguration(SetMetadataConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetMetadataConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetMetadataConfiguration(SetMetadataConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetMetadataConfigurationResponse1 EndSetMetadataConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetOSD", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetOSDResponse1 SetOSD(SetOSDRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetOSD", ReplyAction="*")]
        System.IAsyncResult BeginSetOSD(SetOSDRequest request, System.AsyncCallback callback, object asyncState);

        SetOSDResponse1 EndSetOSD(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetSynchronizationPoint", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetSynchronizationPointResponse1 SetSynchronizationPoint(SetSynchronizationPointRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetSynchronizationPoint", ReplyAction="*")]
        System.IAsyncResult BeginSetSynchronizationPoint(SetSynchronizationPointRequest request, System.AsyncCallback callback, object asyncState);

        SetSynchronizationPointResponse1 EndSetSynchronizationPoint(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetVideoAnalyticsConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoAnalyticsConfigurationResponse1 SetVideoAnalyticsConfiguration(SetVideoAnalyticsConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetVideoAnalyticsConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetVideoAnalyticsConfiguration(SetVideoAnalyticsConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoAnalyticsConfigurationResponse1 EndSetVideoAnalyticsConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetVideoEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoEncoderConfigurationResponse1 SetVideoEncoderConfiguration(SetVideoEncoderConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetVideoEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetVideoEncoderConfiguration(SetVideoEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoEncoderConfigurationResponse1 EndSetVideoEncoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetVideoSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoSourceConfigurationResponse1 SetVideoSourceConfiguration(SetVideoSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetVideoSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetVideoSourceConfiguration(SetVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoSourceConfigurationResponse1 EndSetVideoSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetVideoSourceMode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoSourceModeResponse1 SetVideoSourceMode(SetVideoSourceModeRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetVideoSourceMode", ReplyAction="*")]
        System.IAsyncResult BeginSetVideoSourceMode(SetVideoSourceModeRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoSourceModeResponse1 EndSetVideoSourceMode(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/StartMulticastStreaming", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        StartMulticastStreamingResponse1 StartMulticastStreaming(StartMulticastStreamingRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/StartMulticastStreaming", ReplyAction="*")]
        System.IAsyncResult BeginStartMulticastStreaming(StartMulticastStreamingRequest request, System.AsyncCallback callback, object asyncState);

        StartMulticastStreamingResponse1 EndStartMulticastStreaming(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/StopMulticastStreaming", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        StopMulticastStreamingResponse1 StopMulticastStreaming(StopMulticastStreamingRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/StopMulticastStreaming", ReplyAction="*")]
        System.IAsyncResult BeginStopMulticastStreaming(StopMulticastStreamingRequest request, System.AsyncCallback callback, object asyncState);

        StopMulticastStreamingResponse1 EndStopMulticastStreaming(System.IAsyncResult result);

    }

    public interface MediaChannel : Media, System.ServiceModel.IClientChannel { }

    public partial class MediaClient : System.ServiceModel.ClientBase<Media>, Media
    {
        public MediaClient() { }
        public MediaClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public AddAudioDecoderConfigurationResponse1 AddAudioDecoderConfiguration(AddAudioDecoderConfigurationRequest request) { return base.Channel.AddAudioDecoderConfiguration(request); }
        public System.IAsyncResult BeginAddAudioDecoderConfiguration(AddAudioDecoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginAddAudioDecoderConfiguration(request, callback, asyncState); }
        public AddAudioDecoderConfigurationResponse1 EndAddAudioDecoderConfiguration(System.IAsyncResult result) { return base.Channel.EndAddAudioDecoderConfiguration(result); }
        public AddAudioEncoderConfigurationResponse1 AddAudioEncoderConfiguration(AddAudioEncoderConfigurationRequest request) { return base.Channel.AddAudioEncoderConfiguration(request); }
        public System.IAsyncResult BeginAddAudioEncoderConfiguration(AddAudioEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginAddAudioEncoderConfiguration(request, callback, asyncState); }
        public AddAudioEncoderConfigurationResponse1 EndAddAudioEncoderConfiguration(System.IAsyncResult result) { return base.Channel.EndAddAudioEncoderConfiguration(result); }
        public AddAudioOutputConfigurationResponse1 AddAudioOutputConfiguration(AddAudioOutputConfigurationRequest request) { return base.Channel.AddAudioOutputConfiguration(request); }
        public System.IAsyncResult BeginAddAudioOutputConfiguration(AddAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginAddAudioOutputConfiguration(request, callback, asyncState); }
        public AddAudioOutputConfigurationResponse1 EndAddAudioOutputConfiguration(System.IAsyncResult result) { return base.Channel.EndAddAudioOutputConfiguration(result); }
        public AddAudioSourceConfigurationResponse1 AddAudioSourceConfiguration(AddAudioSourceConfigurationRequest request) { return base.Channel.AddAudioSourceConfiguration(request); }
        public System.IAsyncResult BeginAddAudioSourceConfiguration(AddAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginAddAudioSourceConfiguration(request, callback, asyncState); }
        public AddAudioSourceConfigurationResponse1 EndAddAudioSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndAddAudioSourceConfiguration(result); }
        public AddMetadataConfigurationResponse1 AddMetadataConfiguration(AddMetadataConfigurationRequest request) { return base.Channel.AddMetadataConfiguration(request); }
        public System.IAsyncResult BeginAddMetadataConfiguration(AddMetadataConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginAddMetadataConfiguration(request, callback, asyncState); }
        public AddMetadataConfigurationResponse1 EndAddMetadataConfiguration(System.IAsyncResult result) { return base.Channel.EndAddMetadataConfiguration(result); }
        public AddPTZConfigurationResponse1 AddPTZConfiguration(AddPTZConfigurationRequest request) { return base.Channel.AddPTZConfiguration(request); }
        public System.IAsyncResult BeginAddPTZConfiguration(AddPTZConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginAddPTZConfiguration(request, callback, asyncState); }
        public AddPTZConfigurationResponse1 EndAddPTZConfiguration(System.IAsyncResult result) { return base.Channel.EndAddPTZConfiguration(result); }
        public AddVideoAnalyticsConfigurationResponse1 AddVideoAnalyticsConfiguration(AddVideoAnalyticsConfigurationRequest request) { return base.Channel.AddVideoAnalyticsConfiguration(request); }
        public System.IAsyncResult BeginAddVideoAnalyticsConfiguration(AddVideoAnalyticsConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginAddVideoAnalyticsConfiguration(request, callback, asyncState); }
        public AddVideoAnalyticsConfigurationResponse1 EndAddVideoAnalyticsConfiguration(System.IAsyncResult result) { return base.Channel.EndAddVideoAnalyticsConfiguration(result); }
        public AddVideoEncoderConfigurationResponse AddVideoEncoderConfiguration(AddVideoEncoderConfigurationRequest request) { return base.Channel.AddVideoEncoderConfiguration(request); }
        public System.IAsyncResult BeginAddVideoEncoderConfiguration(AddVideoEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginAddVideoEncoderConfiguration(request, callback, asyncState); }
        public AddVideoEncoderConfigurationResponse EndAddVideoEncoderConfiguration(System.IAsyncResult result) { return base.Channel.EndAddVideoEncoderConfiguration(result); }
        public AddVideoSourceConfigurationResponse AddVideoSourceConfiguration(AddVideoSourceConfigurationRequest request) { return base.Channel.AddVideoSourceConfiguration(request); }
        public System.IAsyncResult BeginAddVideoSourceConfiguration(AddVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginAddVideoSourceConfiguration(request, callback, asyncState); }
        public AddVideoSourceConfigurationResponse EndAddVideoSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndAddVideoSourceConfiguration(result); }
        public CreateOSDResponse1 CreateOSD(CreateOSDRequest request) { return base.Channel.CreateOSD(request); }
        public System.IAsyncResult BeginCreateOSD(CreateOSDRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginCreateOSD(request, callback, asyncState); }
        public CreateOSDResponse1 EndCreateOSD(System.IAsyncResult result) { return base.Channel.EndCreateOSD(result); }
        public CreateProfileResponse CreateProfile(CreateProfileRequest request) { return base.Channel.CreateProfile(request); }
        public System.IAsyncResult BeginCreateProfile(CreateProfileRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginCreateProfile(request, callback, asyncState); }
        public CreateProfileResponse EndCreateProfile(System.IAsyncResult result) { return base.Channel.EndCreateProfile(result); }
        public DeleteOSDResponse1 DeleteOSD(DeleteOSDRequest request) { return base.Channel.DeleteOSD(request); }
        public System.IAsyncResult BeginDeleteOSD(DeleteOSDRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginDeleteOSD(request, callback, asyncState); }
        public DeleteOSDResponse1 EndDeleteOSD(System.IAsyncResult result) { return base.Channel.EndDeleteOSD(result); }
        public DeleteProfileResponse1 DeleteProfile(DeleteProfileRequest request) { return base.Channel.DeleteProfile(request); }
        public System.IAsyncResult BeginDeleteProfile(DeleteProfileRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginDeleteProfile(request, callback, asyncState); }
        public DeleteProfileResponse1 EndDeleteProfile(System.IAsyncResult result) { return base.Channel.EndDeleteProfile(result); }
        public GetAudioDecoderConfigurationResponse1 GetAudioDecoderConfiguration(GetAudioDecoderConfigurationRequest request) { return base.Channel.GetAudioDecoderConfiguration(request); }
        public System.IAsyncResult BeginGetAudioDecoderConfiguration(GetAudioDecoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioDecoderConfiguration(request, callback, asyncState); }
        public GetAudioDecoderConfigurationResponse1 EndGetAudioDecoderConfiguration(System.IAsyncResult result) { return base.Channel.EndGetAudioDecoderConfiguration(result); }
        public GetAudioDecoderConfigurationOptionsResponse1 GetAudioDecoderConfigurationOptions(GetAudioDecoderConfigurationOptionsRequest request) { return base.Channel.GetAudioDecoderConfigurationOptions(request); }
        public System.IAsyncResult BeginGetAudioDecoderConfigurationOptions(GetAudioDecoderConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioDecoderConfigurationOptions(request, callback, asyncState); }
        public GetAudioDecoderConfigurationOptionsResponse1 EndGetAudioDecoderConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetAudioDecoderConfigurationOptions(result); }
        public GetAudioDecoderConfigurationsResponse GetAudioDecoderConfigurations(GetAudioDecoderConfigurationsRequest request) { return base.Channel.GetAudioDecoderConfigurations(request); }
        public System.IAsyncResult BeginGetAudioDecoderConfigurations(GetAudioDecoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioDecoderConfigurations(request, callback, asyncState); }
        public GetAudioDecoderConfigurationsResponse EndGetAudioDecoderConfigurations(System.IAsyncResult result) { return base.Channel.EndGetAudioDecoderConfigurations(result); }
        public GetAudioEncoderConfigurationResponse1 GetAudioEncoderConfiguration(GetAudioEncoderConfigurationRequest request) { return base.Channel.GetAudioEncoderConfiguration(request); }
        public System.IAsyncResult BeginGetAudioEncoderConfiguration(GetAudioEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioEncoderConfiguration(request, callback, asyncState); }
        public GetAudioEncoderConfigurationResponse1 EndGetAudioEncoderConfiguration(System.IAsyncResult result) { return base.Channel.EndGetAudioEncoderConfiguration(result); }
        public GetAudioEncoderConfigurationOptionsResponse1 GetAudioEncoderConfigurationOptions(GetAudioEncoderConfigurationOptionsRequest request) { return base.Channel.GetAudioEncoderConfigurationOptions(request); }
        public System.IAsyncResult BeginGetAudioEncoderConfigurationOptions(GetAudioEncoderConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioEncoderConfigurationOptions(request, callback, asyncState); }
        public GetAudioEncoderConfigurationOptionsResponse1 EndGetAudioEncoderConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetAudioEncoderConfigurationOptions(result); }
        public GetAudioEncoderConfigurationsResponse GetAudioEncoderConfigurations(GetAudioEncoderConfigurationsRequest request) { return base.Channel.GetAudioEncoderConfigurations(request); }
        public System.IAsyncResult BeginGetAudioEncoderConfigurations(GetAudioEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioEncoderConfigurations(request, callback, asyncState); }
        public GetAudioEncoderConfigurationsResponse EndGetAudioEncoderConfigurations(System.IAsyncResult result) { return base.Channel.EndGetAudioEncoderConfigurations(result); }
        public GetAudioOutputConfigurationResponse1 GetAudioOutputConfiguration(GetAudioOutputConfigurationRequest request) { return base.Channel.GetAudioOutputConfiguration(request); }
        public System.IAsyncResult BeginGetAudioOutputConfiguration(GetAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioOutputConfiguration(request, callback, asyncState); }
        public GetAudioOutputConfigurationResponse1 EndGetAudioOutputConfiguration(System.IAsyncResult result) { return base.Channel.EndGetAudioOutputConfiguration(result); }
        public GetAudioOutputConfigurationOptionsResponse1 GetAudioOutputConfigurationOptions(GetAudioOutputConfigurationOptionsRequest request) { return base.Channel.GetAudioOutputConfigurationOptions(request); }
        public System.IAsyncResult BeginGetAudioOutputConfigurationOptions(GetAudioOutputConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioOutputConfigurationOptions(request, callback, asyncState); }
        public GetAudioOutputConfigurationOptionsResponse1 EndGetAudioOutputConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetAudioOutputConfigurationOptions(result); }
        public GetAudioOutputConfigurationsResponse GetAudioOutputConfigurations(GetAudioOutputConfigurationsRequest request) { return base.Channel.GetAudioOutputConfigurations(request); }
        public System.IAsyncResult BeginGetAudioOutputConfigurations(GetAudioOutputConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioOutputConfigurations(request, callback, asyncState); }
        public GetAudioOutputConfigurationsResponse EndGetAudioOutputConfigurations(System.IAsyncResult result) { return base.Channel.EndGetAudioOutputConfigurations(result); }
        public GetAudioOutputsResponse GetAudioOutputs(GetAudioOutputsRequest request) { return base.Channel.GetAudioOutputs(request); }
        public System.IAsyncResult BeginGetAudioOutputs(GetAudioOutputsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioOutputs(request, callback, asyncState); }
        public GetAudioOutputsResponse EndGetAudioOutputs(System.IAsyncResult result) { return base.Channel.EndGetAudioOutputs(result); }
        public GetAudioSourceConfigurationResponse1 GetAudioSourceConfiguration(GetAudioSourceConfigurationRequest request) { return base.Channel.GetAudioSourceConfiguration(request); }
        public System.IAsyncResult BeginGetAudioSourceConfiguration(GetAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioSourceConfiguration(request, callback, asyncState); }
        public GetAudioSourceConfigurationResponse1 EndGetAudioSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndGetAudioSourceConfiguration(result); }
        public GetAudioSourceConfigurationOptionsResponse1 GetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request) { return base.Channel.GetAudioSourceConfigurationOptions(request); }
        public System.IAsyncResult BeginGetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioSourceConfigurationOptions(request, callback, asyncState); }
        public GetAudioSourceConfigurationOptionsResponse1 EndGetAudioSourceConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetAudioSourceConfigurationOptions(result); }
        public GetAudioSourceConfigurationsResponse GetAudioSourceConfigurations(GetAudioSourceConfigurationsRequest request) { return base.Channel.GetAudioSourceConfigurations(request); }
        public System.IAsyncResult BeginGetAudioSourceConfigurations(GetAudioSourceConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioSourceConfigurations(request, callback, asyncState); }
        public GetAudioSourceConfigurationsResponse EndGetAudioSourceConfigurations(System.IAsyncResult result) { return base.Channel.EndGetAudioSourceConfigurations(result); }
        public GetAudioSourcesResponse GetAudioSources(GetAudioSourcesRequest request) { return base.Channel.GetAudioSources(request); }
        public System.IAsyncResult BeginGetAudioSources(GetAudioSourcesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioSources(request, callback, asyncState); }
        public GetAudioSourcesResponse EndGetAudioSources(System.IAsyncResult result) { return base.Channel.EndGetAudioSources(result); }
        public GetCompatibleAudioDecoderConfigurationsResponse GetCompatibleAudioDecoderConfigurations(GetCompatibleAudioDecoderConfigurationsRequest request) { return base.Channel.GetCompatibleAudioDecoderConfigurations(request); }
        public System.IAsyncResult BeginGetCompatibleAudioDecoderConfigurations(GetCompatibleAudioDecoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCompatibleAudioDecoderConfigurations(request, callback, asyncState); }
        public GetCompatibleAudioDecoderConfigurationsResponse EndGetCompatibleAudioDecoderConfigurations(System.IAsyncResult result) { return base.Channel.EndGetCompatibleAudioDecoderConfigurations(result); }
        public GetCompatibleAudioEncoderConfigurationsResponse GetCompatibleAudioEncoderConfigurations(GetCompatibleAudioEncoderConfigurationsRequest request) { return base.Channel.GetCompatibleAudioEncoderConfigurations(request); }
        public System.IAsyncResult BeginGetCompatibleAudioEncoderConfigurations(GetCompatibleAudioEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCompatibleAudioEncoderConfigurations(request, callback, asyncState); }
        public GetCompatibleAudioEncoderConfigurationsResponse EndGetCompatibleAudioEncoderConfigurations(System.IAsyncResult result) { return base.Channel.EndGetCompatibleAudioEncoderConfigurations(result); }
        public GetCompatibleAudioOutputConfigurationsResponse GetCompatibleAudioOutputConfigurations(GetCompatibleAudioOutputConfigurationsRequest request) { return base.Channel.GetCompatibleAudioOutputConfigurations(request); }
        public System.IAsyncResult BeginGetCompatibleAudioOutputConfigurations(GetCompatibleAudioOutputConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCompatibleAudioOutputConfigurations(request, callback, asyncState); }
        public GetCompatibleAudioOutputConfigurationsResponse EndGetCompatibleAudioOutputConfigurations(System.IAsyncResult result) { return base.Channel.EndGetCompatibleAudioOutputConfigurations(result); }
        public GetCompatibleAudioSourceConfigurationsResponse GetCompatibleAudioSourceConfigurations(GetCompatibleAudioSourceConfigurationsRequest request) { return base.Channel.GetCompatibleAudioSourceConfigurations(request); }
        public System.IAsyncResult BeginGetCompatibleAudioSourceConfigurations(GetCompatibleAudioSourceConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCompatibleAudioSourceConfigurations(request, callback, asyncState); }
        public GetCompatibleAudioSourceConfigurationsResponse EndGetCompatibleAudioSourceConfigurations(System.IAsyncResult result) { return base.Channel.EndGetCompatibleAudioSourceConfigurations(result); }
        public GetCompatibleMetadataConfigurationsResponse GetCompatibleMetadataConfigurations(GetCompatibleMetadataConfigurationsRequest request) { return base.Channel.GetCompatibleMetadataConfigurations(request); }
        public System.IAsyncResult BeginGetCompatibleMetadataConfigurations(GetCompatibleMetadataConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCompatibleMetadataConfigurations(request, callback, asyncState); }
        public GetCompatibleMetadataConfigurationsResponse EndGetCompatibleMetadataConfigurations(System.IAsyncResult result) { return base.Channel.EndGetCompatibleMetadataConfigurations(result); }
        public GetCompatibleVideoAnalyticsConfigurationsResponse GetCompatibleVideoAnalyticsConfigurations(GetCompatibleVideoAnalyticsConfigurationsRequest request) { return base.Channel.GetCompatibleVideoAnalyticsConfigurations(request); }
        public System.IAsyncResult BeginGetCompatibleVideoAnalyticsConfigurations(GetCompatibleVideoAnalyticsConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCompatibleVideoAnalyticsConfigurations(request, callback, asyncState); }
        public GetCompatibleVideoAnalyticsConfigurationsResponse EndGetCompatibleVideoAnalyticsConfigurations(System.IAsyncResult result) { return base.Channel.EndGetCompatibleVideoAnalyticsConfigurations(result); }
        public GetCompatibleVideoEncoderConfigurationsResponse GetCompatibleVideoEncoderConfigurations(GetCompatibleVideoEncoderConfigurationsRequest request) { return base.Channel.GetCompatibleVideoEncoderConfigurations(request); }
        public System.IAsyncResult BeginGetCompatibleVideoEncoderConfigurations(GetCompatibleVideoEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCompatibleVideoEncoderConfigurations(request, callback, asyncState); }
        public GetCompatibleVideoEncoderConfigurationsResponse EndGetCompatibleVideoEncoderConfigurations(System.IAsyncResult result) { return base.Channel.EndGetCompatibleVideoEncoderConfigurations(result); }
        public GetCompatibleVideoSourceConfigurationsResponse GetCompatibleVideoSourceConfigurations(GetCompatibleVideoSourceConfigurationsRequest request) { return base.Channel.GetCompatibleVideoSourceConfigurations(request); }
        public System.IAsyncResult BeginGetCompatibleVideoSourceConfigurations(GetCompatibleVideoSourceConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCompatibleVideoSourceConfigurations(request, callback, asyncState); }
        public GetCompatibleVideoSourceConfigurationsResponse EndGetCompatibleVideoSourceConfigurations(System.IAsyncResult result) { return base.Channel.EndGetCompatibleVideoSourceConfigurations(result); }
        public GetGuaranteedNumberOfVideoEncoderInstancesResponse1 GetGuaranteedNumberOfVideoEncoderInstances(GetGuaranteedNumberOfVideoEncoderInstancesRequest request) { return base.Channel.GetGuaranteedNumberOfVideoEncoderInstances(request); }
        public System.IAsyncResult BeginGetGuaranteedNumberOfVideoEncoderInstances(GetGuaranteedNumberOfVideoEncoderInstancesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetGuaranteedNumberOfVideoEncoderInstances(request, callback, asyncState); }
        public GetGuaranteedNumberOfVideoEncoderInstancesResponse1 EndGetGuaranteedNumberOfVideoEncoderInstances(System.IAsyncResult result) { return base.Channel.EndGetGuaranteedNumberOfVideoEncoderInstances(result); }
        public GetMetadataConfigurationResponse1 GetMetadataConfiguration(GetMetadataConfigurationRequest request) { return base.Channel.GetMetadataConfiguration(request); }
        public System.IAsyncResult BeginGetMetadataConfiguration(GetMetadataConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetMetadataConfiguration(request, callback, asyncState); }
        public GetMetadataConfigurationResponse1 EndGetMetadataConfiguration(System.IAsyncResult result) { return base.Channel.EndGetMetadataConfiguration(result); }
        public GetMetadataConfigurationOptionsResponse1 GetMetadataConfigurationOptions(GetMetadataConfigurationOptionsRequest request) { return base.Channel.GetMetadataConfigurationOptions(request); }
        public System.IAsyncResult BeginGetMetadataConfigurationOptions(GetMetadataConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetMetadataConfigurationOptions(request, callback, asyncState); }
        public GetMetadataConfigurationOptionsResponse1 EndGetMetadataConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetMetadataConfigurationOptions(result); }
        public GetMetadataConfigurationsResponse GetMetadataConfigurations(GetMetadataConfigurationsRequest request) { return base.Channel.GetMetadataConfigurations(request); }
        public System.IAsyncResult BeginGetMetadataConfigurations(GetMetadataConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetMetadataConfigurations(request, callback, asyncState); }
        public GetMetadataConfigurationsResponse EndGetMetadataConfigurations(System.IAsyncResult result) { return base.Channel.EndGetMetadataConfigurations(result); }
        public GetOSDResponse1 GetOSD(GetOSDRequest request) { return base.Channel.GetOSD(request); }
        public System.IAsyncResult BeginGetOSD(GetOSDRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetOSD(request, callback, asyncState); }
        public GetOSDResponse1 EndGetOSD(System.IAsyncResult result) { return base.Channel.EndGetOSD(result); }
        public GetOSDOptionsResponse1 GetOSDOptions(GetOSDOptionsRequest request) { return base.Channel.GetOSDOptions(request); }
        public System.IAsyncResult BeginGetOSDOptions(GetOSDOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetOSDOptions(request, callback, asyncState); }
        public GetOSDOptionsResponse1 EndGetOSDOptions(System.IAsyncResult result) { return base.Channel.EndGetOSDOptions(result); }
        public GetOSDsResponse GetOSDs(GetOSDsRequest request) { return base.Channel.GetOSDs(request); }
        public System.IAsyncResult BeginGetOSDs(GetOSDsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetOSDs(request, callback, asyncState); }
        public GetOSDsResponse EndGetOSDs(System.IAsyncResult result) { return base.Channel.EndGetOSDs(result); }
        public GetProfileResponse GetProfile(GetProfileRequest request) { return base.Channel.GetProfile(request); }
        public System.IAsyncResult BeginGetProfile(GetProfileRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetProfile(request, callback, asyncState); }
        public GetProfileResponse EndGetProfile(System.IAsyncResult result) { return base.Channel.EndGetProfile(result); }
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
        public GetVideoAnalyticsConfigurationResponse1 GetVideoAnalyticsConfiguration(GetVideoAnalyticsConfigurationRequest request) { return base.Channel.GetVideoAnalyticsConfiguration(request); }
        public System.IAsyncResult BeginGetVideoAnalyticsConfiguration(GetVideoAnalyticsConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoAnalyticsConfiguration(request, callback, asyncState); }
        public GetVideoAnalyticsConfigurationResponse1 EndGetVideoAnalyticsConfiguration(System.IAsyncResult result) { return base.Channel.EndGetVideoAnalyticsConfiguration(result); }
        public GetVideoAnalyticsConfigurationsResponse GetVideoAnalyticsConfigurations(GetVideoAnalyticsConfigurationsRequest request) { return base.Channel.GetVideoAnalyticsConfigurations(request); }
        public System.IAsyncResult BeginGetVideoAnalyticsConfigurations(GetVideoAnalyticsConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoAnalyticsConfigurations(request, callback, asyncState); }
        public GetVideoAnalyticsConfigurationsResponse EndGetVideoAnalyticsConfigurations(System.IAsyncResult result) { return base.Channel.EndGetVideoAnalyticsConfigurations(result); }
        public GetVideoEncoderConfigurationResponse1 GetVideoEncoderConfiguration(GetVideoEncoderConfigurationRequest request) { return base.Channel.GetVideoEncoderConfiguration(request); }
        public System.IAsyncResult BeginGetVideoEncoderConfiguration(GetVideoEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoEncoderConfiguration(request, callback, asyncState); }
        public GetVideoEncoderConfigurationResponse1 EndGetVideoEncoderConfiguration(System.IAsyncResult result) { return base.Channel.EndGetVideoEncoderConfiguration(result); }
        public GetVideoEncoderConfigurationOptionsResponse1 GetVideoEncoderConfigurationOptions(GetVideoEncoderConfigurationOptionsRequest request) { return base.Channel.GetVideoEncoderConfigurationOptions(request); }
        public System.IAsyncResult BeginGetVideoEncoderConfigurationOptions(GetVideoEncoderConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoEncoderConfigurationOptions(request, callback, asyncState); }
        public GetVideoEncoderConfigurationOptionsResponse1 EndGetVideoEncoderConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetVideoEncoderConfigurationOptions(result); }
        public GetVideoEncoderConfigurationsResponse GetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request) { return base.Channel.GetVideoEncoderConfigurations(request); }
        public System.IAsyncResult BeginGetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoEncoderConfigurations(request, callback, asyncState); }
        public GetVideoEncoderConfigurationsResponse EndGetVideoEncoderConfigurations(System.IAsyncResult result) { return base.Channel.EndGetVideoEncoderConfigurations(result); }
        public GetVideoSourceConfigurationResponse1 GetVideoSourceConfiguration(GetVideoSourceConfigurationRequest request) { return base.Channel.GetVideoSourceConfiguration(request); }
        public System.IAsyncResult BeginGetVideoSourceConfiguration(GetVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoSourceConfiguration(request, callback, asyncState); }
        public GetVideoSourceConfigurationResponse1 EndGetVideoSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndGetVideoSourceConfiguration(result); }
        public GetVideoSourceConfigurationOptionsResponse1 GetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request) { return base.Channel.GetVideoSourceConfigurationOptions(request); }
        public System.IAsyncResult BeginGetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoSourceConfigurationOptions(request, callback, asyncState); }
        public GetVideoSourceConfigurationOptionsResponse1 EndGetVideoSourceConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetVideoSourceConfigurationOptions(result); }
        public GetVideoSourceConfigurationsResponse GetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request) { return base.Channel.GetVideoSourceConfigurations(request); }
        public System.IAsyncResult BeginGetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoSourceConfigurations(request, callback, asyncState); }
        public GetVideoSourceConfigurationsResponse EndGetVideoSourceConfigurations(System.IAsyncResult result) { return base.Channel.EndGetVideoSourceConfigurations(result); }
        public GetVideoSourceModesResponse GetVideoSourceModes(GetVideoSourceModesRequest request) { return base.Channel.GetVideoSourceModes(request); }
        public System.IAsyncResult BeginGetVideoSourceModes(GetVideoSourceModesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoSourceModes(request, callback, asyncState); }
        public GetVideoSourceModesResponse EndGetVideoSourceModes(System.IAsyncResult result) { return base.Channel.EndGetVideoSourceModes(result); }
        public GetVideoSourcesResponse GetVideoSources(GetVideoSourcesRequest request) { return base.Channel.GetVideoSources(request); }
        public System.IAsyncResult BeginGetVideoSources(GetVideoSourcesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoSources(request, callback, asyncState); }
        public GetVideoSourcesResponse EndGetVideoSources(System.IAsyncResult result) { return base.Channel.EndGetVideoSources(result); }
        public RemoveAudioDecoderConfigurationResponse1 RemoveAudioDecoderConfiguration(RemoveAudioDecoderConfigurationRequest request) { return base.Channel.RemoveAudioDecoderConfiguration(request); }
        public System.IAsyncResult BeginRemoveAudioDecoderConfiguration(RemoveAudioDecoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemoveAudioDecoderConfiguration(request, callback, asyncState); }
        public RemoveAudioDecoderConfigurationResponse1 EndRemoveAudioDecoderConfiguration(System.IAsyncResult result) { return base.Channel.EndRemoveAudioDecoderConfiguration(result); }
        public RemoveAudioEncoderConfigurationResponse1 RemoveAudioEncoderConfiguration(RemoveAudioEncoderConfigurationRequest request) { return base.Channel.RemoveAudioEncoderConfiguration(request); }
        public System.IAsyncResult BeginRemoveAudioEncoderConfiguration(RemoveAudioEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemoveAudioEncoderConfiguration(request, callback, asyncState); }
        public RemoveAudioEncoderConfigurationResponse1 EndRemoveAudioEncoderConfiguration(System.IAsyncResult result) { return base.Channel.EndRemoveAudioEncoderConfiguration(result); }
        public RemoveAudioOutputConfigurationResponse1 RemoveAudioOutputConfiguration(RemoveAudioOutputConfigurationRequest request) { return base.Channel.RemoveAudioOutputConfiguration(request); }
        public System.IAsyncResult BeginRemoveAudioOutputConfiguration(RemoveAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemoveAudioOutputConfiguration(request, callback, asyncState); }
        public RemoveAudioOutputConfigurationResponse1 EndRemoveAudioOutputConfiguration(System.IAsyncResult result) { return base.Channel.EndRemoveAudioOutputConfiguration(result); }
        public RemoveAudioSourceConfigurationResponse1 RemoveAudioSourceConfiguration(RemoveAudioSourceConfigurationRequest request) { return base.Channel.RemoveAudioSourceConfiguration(request); }
        public System.IAsyncResult BeginRemoveAudioSourceConfiguration(RemoveAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemoveAudioSourceConfiguration(request, callback, asyncState); }
        public RemoveAudioSourceConfigurationResponse1 EndRemoveAudioSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndRemoveAudioSourceConfiguration(result); }
        public RemoveMetadataConfigurationResponse1 RemoveMetadataConfiguration(RemoveMetadataConfigurationRequest request) { return base.Channel.RemoveMetadataConfiguration(request); }
        public System.IAsyncResult BeginRemoveMetadataConfiguration(RemoveMetadataConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemoveMetadataConfiguration(request, callback, asyncState); }
        public RemoveMetadataConfigurationResponse1 EndRemoveMetadataConfiguration(System.IAsyncResult result) { return base.Channel.EndRemoveMetadataConfiguration(result); }
        public RemovePTZConfigurationResponse1 RemovePTZConfiguration(RemovePTZConfigurationRequest request) { return base.Channel.RemovePTZConfiguration(request); }
        public System.IAsyncResult BeginRemovePTZConfiguration(RemovePTZConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemovePTZConfiguration(request, callback, asyncState); }
        public RemovePTZConfigurationResponse1 EndRemovePTZConfiguration(System.IAsyncResult result) { return base.Channel.EndRemovePTZConfiguration(result); }
        public RemoveVideoAnalyticsConfigurationResponse1 RemoveVideoAnalyticsConfiguration(RemoveVideoAnalyticsConfigurationRequest request) { return base.Channel.RemoveVideoAnalyticsConfiguration(request); }
        public System.IAsyncResult BeginRemoveVideoAnalyticsConfiguration(RemoveVideoAnalyticsConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemoveVideoAnalyticsConfiguration(request, callback, asyncState); }
        public RemoveVideoAnalyticsConfigurationResponse1 EndRemoveVideoAnalyticsConfiguration(System.IAsyncResult result) { return base.Channel.EndRemoveVideoAnalyticsConfiguration(result); }
        public RemoveVideoEncoderConfigurationResponse RemoveVideoEncoderConfiguration(RemoveVideoEncoderConfigurationRequest request) { return base.Channel.RemoveVideoEncoderConfiguration(request); }
        public System.IAsyncResult BeginRemoveVideoEncoderConfiguration(RemoveVideoEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemoveVideoEncoderConfiguration(request, callback, asyncState); }
        public RemoveVideoEncoderConfigurationResponse EndRemoveVideoEncoderConfiguration(System.IAsyncResult result) { return base.Channel.EndRemoveVideoEncoderConfiguration(result); }
        public RemoveVideoSourceConfigurationResponse RemoveVideoSourceConfiguration(RemoveVideoSourceConfigurationRequest request) { return base.Channel.RemoveVideoSourceConfiguration(request); }
        public System.IAsyncResult BeginRemoveVideoSourceConfiguration(RemoveVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemoveVideoSourceConfiguration(request, callback, asyncState); }
        public RemoveVideoSourceConfigurationResponse EndRemoveVideoSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndRemoveVideoSourceConfiguration(result); }
        public SetAudioDecoderConfigurationResponse1 SetAudioDecoderConfiguration(SetAudioDecoderConfigurationRequest request) { return base.Channel.SetAudioDecoderConfiguration(request); }
        public System.IAsyncResult BeginSetAudioDecoderConfiguration(SetAudioDecoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetAudioDecoderConfiguration(request, callback, asyncState); }
        public SetAudioDecoderConfigurationResponse1 EndSetAudioDecoderConfiguration(System.IAsyncResult result) { return base.Channel.EndSetAudioDecoderConfiguration(result); }
        public SetAudioEncoderConfigurationResponse1 SetAudioEncoderConfiguration(SetAudioEncoderConfigurationRequest request) { return base.Channel.SetAudioEncoderConfiguration(request); }
        public System.IAsyncResult BeginSetAudioEncoderConfiguration(SetAudioEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetAudioEncoderConfiguration(request, callback, asyncState); }
        public SetAudioEncoderConfigurationResponse1 EndSetAudioEncoderConfiguration(System.IAsyncResult result) { return base.Channel.EndSetAudioEncoderConfiguration(result); }
        public SetAudioOutputConfigurationResponse1 SetAudioOutputConfiguration(SetAudioOutputConfigurationRequest request) { return base.Channel.SetAudioOutputConfiguration(request); }
        public System.IAsyncResult BeginSetAudioOutputConfiguration(SetAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetAudioOutputConfiguration(request, callback, asyncState); }
        public SetAudioOutputConfigurationResponse1 EndSetAudioOutputConfiguration(System.IAsyncResult result) { return base.Channel.EndSetAudioOutputConfiguration(result); }
        public SetAudioSourceConfigurationResponse1 SetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request) { return base.Channel.SetAudioSourceConfiguration(request); }
        public System.IAsyncResult BeginSetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetAudioSourceConfiguration(request, callback, asyncState); }
        public SetAudioSourceConfigurationResponse1 EndSetAudioSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndSetAudioSourceConfiguration(result); }
        public SetMetadataConfigurationResponse1 SetMetadataConfiguration(SetMetadataConfigurationRequest request) { return base.Channel.SetMetadataConfiguration(request); }
        public System.IAsyncResult BeginSetMetadataConfiguration(SetMetadataConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetMetadataConfiguration(request, callback, asyncState); }
        public SetMetadataConfigurationResponse1 EndSetMetadataConfiguration(System.IAsyncResult result) { return base.Channel.EndSetMetadataConfiguration(result); }
        public SetOSDResponse1 SetOSD(SetOSDRequest request) { return base.Channel.SetOSD(request); }
        public System.IAsyncResult BeginSetOSD(SetOSDRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetOSD(request, callback, asyncState); }
        public SetOSDResponse1 EndSetOSD(System.IAsyncResult result) { return base.Channel.EndSetOSD(result); }
        public SetSynchronizationPointResponse1 SetSynchronizationPoint(SetSynchronizationPointRequest request) { return base.Channel.SetSynchronizationPoint(request); }
        public System.IAsyncResult BeginSetSynchronizationPoint(SetSynchronizationPointRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetSynchronizationPoint(request, callback, asyncState); }
        public SetSynchronizationPointResponse1 EndSetSynchronizationPoint(System.IAsyncResult result) { return base.Channel.EndSetSynchronizationPoint(result); }
        public SetVideoAnalyticsConfigurationResponse1 SetVideoAnalyticsConfiguration(SetVideoAnalyticsConfigurationRequest request) { return base.Channel.SetVideoAnalyticsConfiguration(request); }
        public System.IAsyncResult BeginSetVideoAnalyticsConfiguration(SetVideoAnalyticsConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetVideoAnalyticsConfiguration(request, callback, asyncState); }
        public SetVideoAnalyticsConfigurationResponse1 EndSetVideoAnalyticsConfiguration(System.IAsyncResult result) { return base.Channel.EndSetVideoAnalyticsConfiguration(result); }
        public SetVideoEncoderConfigurationResponse1 SetVideoEncoderConfiguration(SetVideoEncoderConfigurationRequest request) { return base.Channel.SetVideoEncoderConfiguration(request); }
        public System.IAsyncResult BeginSetVideoEncoderConfiguration(SetVideoEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetVideoEncoderConfiguration(request, callback, asyncState); }
        public SetVideoEncoderConfigurationResponse1 EndSetVideoEncoderConfiguration(System.IAsyncResult result) { return base.Channel.EndSetVideoEncoderConfiguration(result); }
        public SetVideoSourceConfigurationResponse1 SetVideoSourceConfiguration(SetVideoSourceConfigurationRequest request) { return base.Channel.SetVideoSourceConfiguration(request); }
        public System.IAsyncResult BeginSetVideoSourceConfiguration(SetVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetVideoSourceConfiguration(request, callback, asyncState); }
        public SetVideoSourceConfigurationResponse1 EndSetVideoSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndSetVideoSourceConfiguration(result); }
        public SetVideoSourceModeResponse1 SetVideoSourceMode(SetVideoSourceModeRequest request) { return base.Channel.SetVideoSourceMode(request); }
        public System.IAsyncResult BeginSetVideoSourceMode(SetVideoSourceModeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetVideoSourceMode(request, callback, asyncState); }
        public SetVideoSourceModeResponse1 EndSetVideoSourceMode(System.IAsyncResult result) { return base.Channel.EndSetVideoSourceMode(result); }
        public StartMulticastStreamingResponse1 StartMulticastStreaming(StartMulticastStreamingRequest request) { return base.Channel.StartMulticastStreaming(request); }
        public System.IAsyncResult BeginStartMulticastStreaming(StartMulticastStreamingRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginStartMulticastStreaming(request, callback, asyncState); }
        public StartMulticastStreamingResponse1 EndStartMulticastStreaming(System.IAsyncResult result) { return base.Channel.EndStartMulticastStreaming(result); }
        public StopMulticastStreamingResponse1 StopMulticastStreaming(StopMulticastStreamingRequest request) { return base.Channel.StopMulticastStreaming(request); }
        public System.IAsyncResult BeginStopMulticastStreaming(StopMulticastStreamingRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginStopMulticastStreaming(request, callback, asyncState); }
        public StopMulticastStreamingResponse1 EndStopMulticastStreaming(System.IAsyncResult result) { return base.Channel.EndStopMulticastStreaming(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class AddAudioDecoderConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddAudioDecoderConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddAudioDecoderConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public AddAudioDecoderConfiguration AddAudioDecoderConfiguration;

        public AddAudioDecoderConfigurationRequest() { }
        public AddAudioDecoderConfigurationRequest(AddAudioDecoderConfiguration AddAudioDecoderConfiguration) { this.AddAudioDecoderConfiguration = AddAudioDecoderConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class AddAudioDecoderConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddAudioDecoderConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddAudioDecoderConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public AddAudioDecoderConfigurationResponse AddAudioDecoderConfigurationResponse;

        public AddAudioDecoderConfigurationResponse1() { }
        public AddAudioDecoderConfigurationResponse1(AddAudioDecoderConfigurationResponse value) { this.AddAudioDecoderConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class AddAudioEncoderConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddAudioEncoderConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddAudioEncoderConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public AddAudioEncoderConfiguration AddAudioEncoderConfiguration;

        public AddAudioEncoderConfigurationRequest() { }
        public AddAudioEncoderConfigurationRequest(AddAudioEncoderConfiguration AddAudioEncoderConfiguration) { this.AddAudioEncoderConfiguration = AddAudioEncoderConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class AddAudioEncoderConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddAudioEncoderConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddAudioEncoderConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public AddAudioEncoderConfigurationResponse AddAudioEncoderConfigurationResponse;

        public AddAudioEncoderConfigurationResponse1() { }
        public AddAudioEncoderConfigurationResponse1(AddAudioEncoderConfigurationResponse value) { this.AddAudioEncoderConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class AddAudioOutputConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddAudioOutputConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddAudioOutputConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public AddAudioOutputConfiguration AddAudioOutputConfiguration;

        public AddAudioOutputConfigurationRequest() { }
        public AddAudioOutputConfigurationRequest(AddAudioOutputConfiguration AddAudioOutputConfiguration) { this.AddAudioOutputConfiguration = AddAudioOutputConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class AddAudioOutputConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddAudioOutputConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddAudioOutputConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public AddAudioOutputConfigurationResponse AddAudioOutputConfigurationResponse;

        public AddAudioOutputConfigurationResponse1() { }
        public AddAudioOutputConfigurationResponse1(AddAudioOutputConfigurationResponse value) { this.AddAudioOutputConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class AddAudioSourceConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddAudioSourceConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddAudioSourceConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public AddAudioSourceConfiguration AddAudioSourceConfiguration;

        public AddAudioSourceConfigurationRequest() { }
        public AddAudioSourceConfigurationRequest(AddAudioSourceConfiguration AddAudioSourceConfiguration) { this.AddAudioSourceConfiguration = AddAudioSourceConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class AddAudioSourceConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddAudioSourceConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddAudioSourceConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public AddAudioSourceConfigurationResponse AddAudioSourceConfigurationResponse;

        public AddAudioSourceConfigurationResponse1() { }
        public AddAudioSourceConfigurationResponse1(AddAudioSourceConfigurationResponse value) { this.AddAudioSourceConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class AddMetadataConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddMetadataConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddMetadataConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public AddMetadataConfiguration AddMetadataConfiguration;

        public AddMetadataConfigurationRequest() { }
        public AddMetadataConfigurationRequest(AddMetadataConfiguration AddMetadataConfiguration) { this.AddMetadataConfiguration = AddMetadataConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class AddMetadataConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddMetadataConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddMetadataConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public AddMetadataConfigurationResponse AddMetadataConfigurationResponse;

        public AddMetadataConfigurationResponse1() { }
        public AddMetadataConfigurationResponse1(AddMetadataConfigurationResponse value) { this.AddMetadataConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class AddPTZConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddPTZConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddPTZConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public AddPTZConfiguration AddPTZConfiguration;

        public AddPTZConfigurationRequest() { }
        public AddPTZConfigurationRequest(AddPTZConfiguration AddPTZConfiguration) { this.AddPTZConfiguration = AddPTZConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class AddPTZConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddPTZConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddPTZConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public AddPTZConfigurationResponse AddPTZConfigurationResponse;

        public AddPTZConfigurationResponse1() { }
        public AddPTZConfigurationResponse1(AddPTZConfigurationResponse value) { this.AddPTZConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class AddVideoAnalyticsConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddVideoAnalyticsConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddVideoAnalyticsConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public AddVideoAnalyticsConfiguration AddVideoAnalyticsConfiguration;

        public AddVideoAnalyticsConfigurationRequest() { }
        public AddVideoAnalyticsConfigurationRequest(AddVideoAnalyticsConfiguration AddVideoAnalyticsConfiguration) { this.AddVideoAnalyticsConfiguration = AddVideoAnalyticsConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class AddVideoAnalyticsConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddVideoAnalyticsConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddVideoAnalyticsConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public AddVideoAnalyticsConfigurationResponse AddVideoAnalyticsConfigurationResponse;

        public AddVideoAnalyticsConfigurationResponse1() { }
        public AddVideoAnalyticsConfigurationResponse1(AddVideoAnalyticsConfigurationResponse value) { this.AddVideoAnalyticsConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class AddVideoEncoderConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ConfigurationToken", Order=1)]
        public string ConfigurationToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddVideoEncoderConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddVideoEncoderConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public AddVideoEncoderConfiguration AddVideoEncoderConfiguration;

        public AddVideoEncoderConfigurationRequest() { }
        public AddVideoEncoderConfigurationRequest(AddVideoEncoderConfiguration AddVideoEncoderConfiguration) { this.AddVideoEncoderConfiguration = AddVideoEncoderConfiguration; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="AddVideoEncoderConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class AddVideoEncoderConfigurationResponse
    {
        public AddVideoEncoderConfigurationResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class AddVideoSourceConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ConfigurationToken", Order=1)]
        public string ConfigurationToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddVideoSourceConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddVideoSourceConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public AddVideoSourceConfiguration AddVideoSourceConfiguration;

        public AddVideoSourceConfigurationRequest() { }
        public AddVideoSourceConfigurationRequest(AddVideoSourceConfiguration AddVideoSourceConfiguration) { this.AddVideoSourceConfiguration = AddVideoSourceConfiguration; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="AddVideoSourceConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class AddVideoSourceConfigurationResponse
    {
        public AddVideoSourceConfigurationResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class CreateOSD
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreateOSDRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateOSD", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public CreateOSD CreateOSD;

        public CreateOSDRequest() { }
        public CreateOSDRequest(CreateOSD CreateOSD) { this.CreateOSD = CreateOSD; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class CreateOSDResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreateOSDResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateOSDResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public CreateOSDResponse CreateOSDResponse;

        public CreateOSDResponse1() { }
        public CreateOSDResponse1(CreateOSDResponse value) { this.CreateOSDResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class CreateProfile
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Token", Order=1)]
        public string Token { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreateProfileRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateProfile", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public CreateProfile CreateProfile;

        public CreateProfileRequest() { }
        public CreateProfileRequest(CreateProfile CreateProfile) { this.CreateProfile = CreateProfile; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateProfileResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class CreateProfileResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Profile", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public Profile Profile;
        public CreateProfileResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class DeleteOSD
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteOSDRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteOSD", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public DeleteOSD DeleteOSD;

        public DeleteOSDRequest() { }
        public DeleteOSDRequest(DeleteOSD DeleteOSD) { this.DeleteOSD = DeleteOSD; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class DeleteOSDResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteOSDResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteOSDResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public DeleteOSDResponse DeleteOSDResponse;

        public DeleteOSDResponse1() { }
        public DeleteOSDResponse1(DeleteOSDResponse value) { this.DeleteOSDResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class DeleteProfile
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteProfileRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteProfile", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public DeleteProfile DeleteProfile;

        public DeleteProfileRequest() { }
        public DeleteProfileRequest(DeleteProfile DeleteProfile) { this.DeleteProfile = DeleteProfile; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class DeleteProfileResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteProfileResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteProfileResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public DeleteProfileResponse DeleteProfileResponse;

        public DeleteProfileResponse1() { }
        public DeleteProfileResponse1(DeleteProfileResponse value) { this.DeleteProfileResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioDecoderConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioDecoderConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioDecoderConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioDecoderConfiguration GetAudioDecoderConfiguration;

        public GetAudioDecoderConfigurationRequest() { }
        public GetAudioDecoderConfigurationRequest(GetAudioDecoderConfiguration GetAudioDecoderConfiguration) { this.GetAudioDecoderConfiguration = GetAudioDecoderConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioDecoderConfigurationResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=0)]
        public AudioDecoderConfiguration Configuration { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioDecoderConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioDecoderConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioDecoderConfigurationResponse GetAudioDecoderConfigurationResponse;

        public GetAudioDecoderConfigurationResponse1() { }
        public GetAudioDecoderConfigurationResponse1(GetAudioDecoderConfigurationResponse value) { this.GetAudioDecoderConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioDecoderConfigurationOptions
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioDecoderConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioDecoderConfigurationOptions", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioDecoderConfigurationOptions GetAudioDecoderConfigurationOptions;

        public GetAudioDecoderConfigurationOptionsRequest() { }
        public GetAudioDecoderConfigurationOptionsRequest(GetAudioDecoderConfigurationOptions GetAudioDecoderConfigurationOptions) { this.GetAudioDecoderConfigurationOptions = GetAudioDecoderConfigurationOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioDecoderConfigurationOptionsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioDecoderConfigurationOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioDecoderConfigurationOptionsResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioDecoderConfigurationOptionsResponse GetAudioDecoderConfigurationOptionsResponse;

        public GetAudioDecoderConfigurationOptionsResponse1() { }
        public GetAudioDecoderConfigurationOptionsResponse1(GetAudioDecoderConfigurationOptionsResponse value) { this.GetAudioDecoderConfigurationOptionsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioDecoderConfigurations
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioDecoderConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioDecoderConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioDecoderConfigurations GetAudioDecoderConfigurations;

        public GetAudioDecoderConfigurationsRequest() { }
        public GetAudioDecoderConfigurationsRequest(GetAudioDecoderConfigurations GetAudioDecoderConfigurations) { this.GetAudioDecoderConfigurations = GetAudioDecoderConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAudioDecoderConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetAudioDecoderConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public AudioDecoderConfiguration[] GetAudioDecoderConfigurationsResponse1;
        public GetAudioDecoderConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioEncoderConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioEncoderConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioEncoderConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioEncoderConfiguration GetAudioEncoderConfiguration;

        public GetAudioEncoderConfigurationRequest() { }
        public GetAudioEncoderConfigurationRequest(GetAudioEncoderConfiguration GetAudioEncoderConfiguration) { this.GetAudioEncoderConfiguration = GetAudioEncoderConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioEncoderConfigurationResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=0)]
        public AudioEncoderConfiguration Configuration { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioEncoderConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioEncoderConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioEncoderConfigurationResponse GetAudioEncoderConfigurationResponse;

        public GetAudioEncoderConfigurationResponse1() { }
        public GetAudioEncoderConfigurationResponse1(GetAudioEncoderConfigurationResponse value) { this.GetAudioEncoderConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioEncoderConfigurationOptions
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioEncoderConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioEncoderConfigurationOptions", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioEncoderConfigurationOptions GetAudioEncoderConfigurationOptions;

        public GetAudioEncoderConfigurationOptionsRequest() { }
        public GetAudioEncoderConfigurationOptionsRequest(GetAudioEncoderConfigurationOptions GetAudioEncoderConfigurationOptions) { this.GetAudioEncoderConfigurationOptions = GetAudioEncoderConfigurationOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioEncoderConfigurationOptionsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioEncoderConfigurationOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioEncoderConfigurationOptionsResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioEncoderConfigurationOptionsResponse GetAudioEncoderConfigurationOptionsResponse;

        public GetAudioEncoderConfigurationOptionsResponse1() { }
        public GetAudioEncoderConfigurationOptionsResponse1(GetAudioEncoderConfigurationOptionsResponse value) { this.GetAudioEncoderConfigurationOptionsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioEncoderConfigurations
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioEncoderConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioEncoderConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioEncoderConfigurations GetAudioEncoderConfigurations;

        public GetAudioEncoderConfigurationsRequest() { }
        public GetAudioEncoderConfigurationsRequest(GetAudioEncoderConfigurations GetAudioEncoderConfigurations) { this.GetAudioEncoderConfigurations = GetAudioEncoderConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAudioEncoderConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetAudioEncoderConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public AudioEncoderConfiguration[] GetAudioEncoderConfigurationsResponse1;
        public GetAudioEncoderConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioOutputConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioOutputConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioOutputConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioOutputConfiguration GetAudioOutputConfiguration;

        public GetAudioOutputConfigurationRequest() { }
        public GetAudioOutputConfigurationRequest(GetAudioOutputConfiguration GetAudioOutputConfiguration) { this.GetAudioOutputConfiguration = GetAudioOutputConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioOutputConfigurationResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=0)]
        public AudioOutputConfiguration Configuration { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioOutputConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioOutputConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioOutputConfigurationResponse GetAudioOutputConfigurationResponse;

        public GetAudioOutputConfigurationResponse1() { }
        public GetAudioOutputConfigurationResponse1(GetAudioOutputConfigurationResponse value) { this.GetAudioOutputConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioOutputConfigurationOptions
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioOutputConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioOutputConfigurationOptions", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioOutputConfigurationOptions GetAudioOutputConfigurationOptions;

        public GetAudioOutputConfigurationOptionsRequest() { }
        public GetAudioOutputConfigurationOptionsRequest(GetAudioOutputConfigurationOptions GetAudioOutputConfigurationOptions) { this.GetAudioOutputConfigurationOptions = GetAudioOutputConfigurationOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioOutputConfigurationOptionsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioOutputConfigurationOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioOutputConfigurationOptionsResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioOutputConfigurationOptionsResponse GetAudioOutputConfigurationOptionsResponse;

        public GetAudioOutputConfigurationOptionsResponse1() { }
        public GetAudioOutputConfigurationOptionsResponse1(GetAudioOutputConfigurationOptionsResponse value) { this.GetAudioOutputConfigurationOptionsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioOutputConfigurations
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioOutputConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioOutputConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioOutputConfigurations GetAudioOutputConfigurations;

        public GetAudioOutputConfigurationsRequest() { }
        public GetAudioOutputConfigurationsRequest(GetAudioOutputConfigurations GetAudioOutputConfigurations) { this.GetAudioOutputConfigurations = GetAudioOutputConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAudioOutputConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetAudioOutputConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public AudioOutputConfiguration[] GetAudioOutputConfigurationsResponse1;
        public GetAudioOutputConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioOutputs
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioOutputsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioOutputs", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioOutputs GetAudioOutputs;

        public GetAudioOutputsRequest() { }
        public GetAudioOutputsRequest(GetAudioOutputs GetAudioOutputs) { this.GetAudioOutputs = GetAudioOutputs; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAudioOutputsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetAudioOutputsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AudioOutputs", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AudioOutputs")]
        public AudioOutput[] GetAudioOutputsResponse1;
        public GetAudioOutputsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioSourceConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioSourceConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioSourceConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioSourceConfiguration GetAudioSourceConfiguration;

        public GetAudioSourceConfigurationRequest() { }
        public GetAudioSourceConfigurationRequest(GetAudioSourceConfiguration GetAudioSourceConfiguration) { this.GetAudioSourceConfiguration = GetAudioSourceConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioSourceConfigurationResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=0)]
        public AudioSourceConfiguration Configuration { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioSourceConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioSourceConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioSourceConfigurationResponse GetAudioSourceConfigurationResponse;

        public GetAudioSourceConfigurationResponse1() { }
        public GetAudioSourceConfigurationResponse1(GetAudioSourceConfigurationResponse value) { this.GetAudioSourceConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioSourceConfigurationOptions
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioSourceConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioSourceConfigurationOptions", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioSourceConfigurationOptions GetAudioSourceConfigurationOptions;

        public GetAudioSourceConfigurationOptionsRequest() { }
        public GetAudioSourceConfigurationOptionsRequest(GetAudioSourceConfigurationOptions GetAudioSourceConfigurationOptions) { this.GetAudioSourceConfigurationOptions = GetAudioSourceConfigurationOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioSourceConfigurationOptionsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioSourceConfigurationOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioSourceConfigurationOptionsResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioSourceConfigurationOptionsResponse GetAudioSourceConfigurationOptionsResponse;

        public GetAudioSourceConfigurationOptionsResponse1() { }
        public GetAudioSourceConfigurationOptionsResponse1(GetAudioSourceConfigurationOptionsResponse value) { this.GetAudioSourceConfigurationOptionsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioSourceConfigurations
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioSourceConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioSourceConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioSourceConfigurations GetAudioSourceConfigurations;

        public GetAudioSourceConfigurationsRequest() { }
        public GetAudioSourceConfigurationsRequest(GetAudioSourceConfigurations GetAudioSourceConfigurations) { this.GetAudioSourceConfigurations = GetAudioSourceConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAudioSourceConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetAudioSourceConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public AudioSourceConfiguration[] GetAudioSourceConfigurationsResponse1;
        public GetAudioSourceConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioSources
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioSourcesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioSources", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioSources GetAudioSources;

        public GetAudioSourcesRequest() { }
        public GetAudioSourcesRequest(GetAudioSources GetAudioSources) { this.GetAudioSources = GetAudioSources; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAudioSourcesResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetAudioSourcesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AudioSources", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("AudioSources")]
        public AudioSource[] GetAudioSourcesResponse1;
        public GetAudioSourcesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetCompatibleAudioDecoderConfigurations
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleAudioDecoderConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleAudioDecoderConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetCompatibleAudioDecoderConfigurations GetCompatibleAudioDecoderConfigurations;

        public GetCompatibleAudioDecoderConfigurationsRequest() { }
        public GetCompatibleAudioDecoderConfigurationsRequest(GetCompatibleAudioDecoderConfigurations GetCompatibleAudioDecoderConfigurations) { this.GetCompatibleAudioDecoderConfigurations = GetCompatibleAudioDecoderConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCompatibleAudioDecoderConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetCompatibleAudioDecoderConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public AudioDecoderConfiguration[] GetCompatibleAudioDecoderConfigurationsResponse1;
        public GetCompatibleAudioDecoderConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetCompatibleAudioEncoderConfigurations
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleAudioEncoderConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleAudioEncoderConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetCompatibleAudioEncoderConfigurations GetCompatibleAudioEncoderConfigurations;

        public GetCompatibleAudioEncoderConfigurationsRequest() { }
        public GetCompatibleAudioEncoderConfigurationsRequest(GetCompatibleAudioEncoderConfigurations GetCompatibleAudioEncoderConfigurations) { this.GetCompatibleAudioEncoderConfigurations = GetCompatibleAudioEncoderConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCompatibleAudioEncoderConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetCompatibleAudioEncoderConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public AudioEncoderConfiguration[] GetCompatibleAudioEncoderConfigurationsResponse1;
        public GetCompatibleAudioEncoderConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetCompatibleAudioOutputConfigurations
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleAudioOutputConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleAudioOutputConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetCompatibleAudioOutputConfigurations GetCompatibleAudioOutputConfigurations;

        public GetCompatibleAudioOutputConfigurationsRequest() { }
        public GetCompatibleAudioOutputConfigurationsRequest(GetCompatibleAudioOutputConfigurations GetCompatibleAudioOutputConfigurations) { this.GetCompatibleAudioOutputConfigurations = GetCompatibleAudioOutputConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCompatibleAudioOutputConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetCompatibleAudioOutputConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public AudioOutputConfiguration[] GetCompatibleAudioOutputConfigurationsResponse1;
        public GetCompatibleAudioOutputConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetCompatibleAudioSourceConfigurations
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleAudioSourceConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleAudioSourceConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetCompatibleAudioSourceConfigurations GetCompatibleAudioSourceConfigurations;

        public GetCompatibleAudioSourceConfigurationsRequest() { }
        public GetCompatibleAudioSourceConfigurationsRequest(GetCompatibleAudioSourceConfigurations GetCompatibleAudioSourceConfigurations) { this.GetCompatibleAudioSourceConfigurations = GetCompatibleAudioSourceConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCompatibleAudioSourceConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetCompatibleAudioSourceConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public AudioSourceConfiguration[] GetCompatibleAudioSourceConfigurationsResponse1;
        public GetCompatibleAudioSourceConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetCompatibleMetadataConfigurations
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleMetadataConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleMetadataConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetCompatibleMetadataConfigurations GetCompatibleMetadataConfigurations;

        public GetCompatibleMetadataConfigurationsRequest() { }
        public GetCompatibleMetadataConfigurationsRequest(GetCompatibleMetadataConfigurations GetCompatibleMetadataConfigurations) { this.GetCompatibleMetadataConfigurations = GetCompatibleMetadataConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCompatibleMetadataConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetCompatibleMetadataConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public MetadataConfiguration[] GetCompatibleMetadataConfigurationsResponse1;
        public GetCompatibleMetadataConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetCompatibleVideoAnalyticsConfigurations
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleVideoAnalyticsConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleVideoAnalyticsConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetCompatibleVideoAnalyticsConfigurations GetCompatibleVideoAnalyticsConfigurations;

        public GetCompatibleVideoAnalyticsConfigurationsRequest() { }
        public GetCompatibleVideoAnalyticsConfigurationsRequest(GetCompatibleVideoAnalyticsConfigurations GetCompatibleVideoAnalyticsConfigurations) { this.GetCompatibleVideoAnalyticsConfigurations = GetCompatibleVideoAnalyticsConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCompatibleVideoAnalyticsConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetCompatibleVideoAnalyticsConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public VideoAnalyticsConfiguration[] GetCompatibleVideoAnalyticsConfigurationsResponse1;
        public GetCompatibleVideoAnalyticsConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetCompatibleVideoEncoderConfigurations
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleVideoEncoderConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleVideoEncoderConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetCompatibleVideoEncoderConfigurations GetCompatibleVideoEncoderConfigurations;

        public GetCompatibleVideoEncoderConfigurationsRequest() { }
        public GetCompatibleVideoEncoderConfigurationsRequest(GetCompatibleVideoEncoderConfigurations GetCompatibleVideoEncoderConfigurations) { this.GetCompatibleVideoEncoderConfigurations = GetCompatibleVideoEncoderConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCompatibleVideoEncoderConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetCompatibleVideoEncoderConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public VideoEncoderConfiguration[] GetCompatibleVideoEncoderConfigurationsResponse1;
        public GetCompatibleVideoEncoderConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetCompatibleVideoSourceConfigurations
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleVideoSourceConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleVideoSourceConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetCompatibleVideoSourceConfigurations GetCompatibleVideoSourceConfigurations;

        public GetCompatibleVideoSourceConfigurationsRequest() { }
        public GetCompatibleVideoSourceConfigurationsRequest(GetCompatibleVideoSourceConfigurations GetCompatibleVideoSourceConfigurations) { this.GetCompatibleVideoSourceConfigurations = GetCompatibleVideoSourceConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCompatibleVideoSourceConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetCompatibleVideoSourceConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public VideoSourceConfiguration[] GetCompatibleVideoSourceConfigurationsResponse1;
        public GetCompatibleVideoSourceConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetGuaranteedNumberOfVideoEncoderInstances
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetGuaranteedNumberOfVideoEncoderInstancesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetGuaranteedNumberOfVideoEncoderInstances", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetGuaranteedNumberOfVideoEncoderInstances GetGuaranteedNumberOfVideoEncoderInstances;

        public GetGuaranteedNumberOfVideoEncoderInstancesRequest() { }
        public GetGuaranteedNumberOfVideoEncoderInstancesRequest(GetGuaranteedNumberOfVideoEncoderInstances GetGuaranteedNumberOfVideoEncoderInstances) { this.GetGuaranteedNumberOfVideoEncoderInstances = GetGuaranteedNumberOfVideoEncoderInstances; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetGuaranteedNumberOfVideoEncoderInstancesResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetGuaranteedNumberOfVideoEncoderInstancesResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetGuaranteedNumberOfVideoEncoderInstancesResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetGuaranteedNumberOfVideoEncoderInstancesResponse GetGuaranteedNumberOfVideoEncoderInstancesResponse;

        public GetGuaranteedNumberOfVideoEncoderInstancesResponse1() { }
        public GetGuaranteedNumberOfVideoEncoderInstancesResponse1(GetGuaranteedNumberOfVideoEncoderInstancesResponse value) { this.GetGuaranteedNumberOfVideoEncoderInstancesResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetMetadataConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMetadataConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMetadataConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetMetadataConfiguration GetMetadataConfiguration;

        public GetMetadataConfigurationRequest() { }
        public GetMetadataConfigurationRequest(GetMetadataConfiguration GetMetadataConfiguration) { this.GetMetadataConfiguration = GetMetadataConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetMetadataConfigurationResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=0)]
        public MetadataConfiguration Configuration { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMetadataConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMetadataConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetMetadataConfigurationResponse GetMetadataConfigurationResponse;

        public GetMetadataConfigurationResponse1() { }
        public GetMetadataConfigurationResponse1(GetMetadataConfigurationResponse value) { this.GetMetadataConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetMetadataConfigurationOptions
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMetadataConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMetadataConfigurationOptions", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetMetadataConfigurationOptions GetMetadataConfigurationOptions;

        public GetMetadataConfigurationOptionsRequest() { }
        public GetMetadataConfigurationOptionsRequest(GetMetadataConfigurationOptions GetMetadataConfigurationOptions) { this.GetMetadataConfigurationOptions = GetMetadataConfigurationOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetMetadataConfigurationOptionsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMetadataConfigurationOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMetadataConfigurationOptionsResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetMetadataConfigurationOptionsResponse GetMetadataConfigurationOptionsResponse;

        public GetMetadataConfigurationOptionsResponse1() { }
        public GetMetadataConfigurationOptionsResponse1(GetMetadataConfigurationOptionsResponse value) { this.GetMetadataConfigurationOptionsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetMetadataConfigurations
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMetadataConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMetadataConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetMetadataConfigurations GetMetadataConfigurations;

        public GetMetadataConfigurationsRequest() { }
        public GetMetadataConfigurationsRequest(GetMetadataConfigurations GetMetadataConfigurations) { this.GetMetadataConfigurations = GetMetadataConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMetadataConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetMetadataConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public MetadataConfiguration[] GetMetadataConfigurationsResponse1;
        public GetMetadataConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetOSD
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetOSDRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetOSD", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetOSD GetOSD;

        public GetOSDRequest() { }
        public GetOSDRequest(GetOSD GetOSD) { this.GetOSD = GetOSD; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetOSDResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetOSDResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetOSDResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetOSDResponse GetOSDResponse;

        public GetOSDResponse1() { }
        public GetOSDResponse1(GetOSDResponse value) { this.GetOSDResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetOSDOptions
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetOSDOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetOSDOptions", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetOSDOptions GetOSDOptions;

        public GetOSDOptionsRequest() { }
        public GetOSDOptionsRequest(GetOSDOptions GetOSDOptions) { this.GetOSDOptions = GetOSDOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetOSDOptionsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetOSDOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetOSDOptionsResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetOSDOptionsResponse GetOSDOptionsResponse;

        public GetOSDOptionsResponse1() { }
        public GetOSDOptionsResponse1(GetOSDOptionsResponse value) { this.GetOSDOptionsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetOSDs
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetOSDsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetOSDs", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetOSDs GetOSDs;

        public GetOSDsRequest() { }
        public GetOSDsRequest(GetOSDs GetOSDs) { this.GetOSDs = GetOSDs; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetOSDsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetOSDsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="OSDs", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("OSDs")]
        public OSDConfiguration[] GetOSDsResponse1;
        public GetOSDsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetProfile
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetProfileRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetProfile", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetProfile GetProfile;

        public GetProfileRequest() { }
        public GetProfileRequest(GetProfile GetProfile) { this.GetProfile = GetProfile; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetProfileResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetProfileResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Profile", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public Profile Profile;
        public GetProfileResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetProfiles
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetProfilesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetProfiles", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetProfiles GetProfiles;

        public GetProfilesRequest() { }
        public GetProfilesRequest(GetProfiles GetProfiles) { this.GetProfiles = GetProfiles; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetProfilesResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetProfilesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Profiles", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Profiles")]
        public Profile[] Profiles;
        public GetProfilesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetServiceCapabilities
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetServiceCapabilitiesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetServiceCapabilities", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetServiceCapabilities GetServiceCapabilities;

        public GetServiceCapabilitiesRequest() { }
        public GetServiceCapabilitiesRequest(GetServiceCapabilities GetServiceCapabilities) { this.GetServiceCapabilities = GetServiceCapabilities; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetServiceCapabilitiesResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetServiceCapabilitiesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Capabilities", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public System.Xml.XmlElement Capabilities;
        public GetServiceCapabilitiesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetSnapshotUri
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSnapshotUriRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSnapshotUri", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetSnapshotUri GetSnapshotUri;

        public GetSnapshotUriRequest() { }
        public GetSnapshotUriRequest(GetSnapshotUri GetSnapshotUri) { this.GetSnapshotUri = GetSnapshotUri; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetSnapshotUriResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("MediaUri", Order=0)]
        public MediaUri MediaUri { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSnapshotUriResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSnapshotUriResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetSnapshotUriResponse GetSnapshotUriResponse;

        public GetSnapshotUriResponse1() { }
        public GetSnapshotUriResponse1(GetSnapshotUriResponse value) { this.GetSnapshotUriResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetStreamUri
    {
        [System.Xml.Serialization.XmlElementAttribute("StreamSetup", Order=0)]
        public StreamSetup StreamSetup { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=1)]
        public string ProfileToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetStreamUriRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetStreamUri", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetStreamUri GetStreamUri;

        public GetStreamUriRequest() { }
        public GetStreamUriRequest(GetStreamUri GetStreamUri) { this.GetStreamUri = GetStreamUri; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetStreamUriResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("MediaUri", Order=0)]
        public MediaUri MediaUri { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetStreamUriResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetStreamUriResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetStreamUriResponse GetStreamUriResponse;

        public GetStreamUriResponse1() { }
        public GetStreamUriResponse1(GetStreamUriResponse value) { this.GetStreamUriResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetVideoAnalyticsConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoAnalyticsConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoAnalyticsConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetVideoAnalyticsConfiguration GetVideoAnalyticsConfiguration;

        public GetVideoAnalyticsConfigurationRequest() { }
        public GetVideoAnalyticsConfigurationRequest(GetVideoAnalyticsConfiguration GetVideoAnalyticsConfiguration) { this.GetVideoAnalyticsConfiguration = GetVideoAnalyticsConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetVideoAnalyticsConfigurationResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=0)]
        public VideoAnalyticsConfiguration Configuration { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoAnalyticsConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoAnalyticsConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetVideoAnalyticsConfigurationResponse GetVideoAnalyticsConfigurationResponse;

        public GetVideoAnalyticsConfigurationResponse1() { }
        public GetVideoAnalyticsConfigurationResponse1(GetVideoAnalyticsConfigurationResponse value) { this.GetVideoAnalyticsConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetVideoAnalyticsConfigurations
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoAnalyticsConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoAnalyticsConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetVideoAnalyticsConfigurations GetVideoAnalyticsConfigurations;

        public GetVideoAnalyticsConfigurationsRequest() { }
        public GetVideoAnalyticsConfigurationsRequest(GetVideoAnalyticsConfigurations GetVideoAnalyticsConfigurations) { this.GetVideoAnalyticsConfigurations = GetVideoAnalyticsConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoAnalyticsConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetVideoAnalyticsConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public VideoAnalyticsConfiguration[] GetVideoAnalyticsConfigurationsResponse1;
        public GetVideoAnalyticsConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetVideoEncoderConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("ConfigurationToken", Order=0)]
        public string ConfigurationToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoEncoderConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoEncoderConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetVideoEncoderConfiguration GetVideoEncoderConfiguration;

        public GetVideoEncoderConfigurationRequest() { }
        public GetVideoEncoderConfigurationRequest(GetVideoEncoderConfiguration GetVideoEncoderConfiguration) { this.GetVideoEncoderConfiguration = GetVideoEncoderConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetVideoEncoderConfigurationResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=0)]
        public VideoEncoderConfiguration Configuration { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoEncoderConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoEncoderConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetVideoEncoderConfigurationResponse GetVideoEncoderConfigurationResponse;

        public GetVideoEncoderConfigurationResponse1() { }
        public GetVideoEncoderConfigurationResponse1(GetVideoEncoderConfigurationResponse value) { this.GetVideoEncoderConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetVideoEncoderConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("ConfigurationToken", Order=0)]
        public string ConfigurationToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=1)]
        public string ProfileToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoEncoderConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoEncoderConfigurationOptions", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetVideoEncoderConfigurationOptions GetVideoEncoderConfigurationOptions;

        public GetVideoEncoderConfigurationOptionsRequest() { }
        public GetVideoEncoderConfigurationOptionsRequest(GetVideoEncoderConfigurationOptions GetVideoEncoderConfigurationOptions) { this.GetVideoEncoderConfigurationOptions = GetVideoEncoderConfigurationOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetVideoEncoderConfigurationOptionsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Options", Order=0)]
        public VideoEncoderConfigurationOptions Options { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoEncoderConfigurationOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoEncoderConfigurationOptionsResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetVideoEncoderConfigurationOptionsResponse GetVideoEncoderConfigurationOptionsResponse;

        public GetVideoEncoderConfigurationOptionsResponse1() { }
        public GetVideoEncoderConfigurationOptionsResponse1(GetVideoEncoderConfigurationOptionsResponse value) { this.GetVideoEncoderConfigurationOptionsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetVideoEncoderConfigurations
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoEncoderConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoEncoderConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetVideoEncoderConfigurations GetVideoEncoderConfigurations;

        public GetVideoEncoderConfigurationsRequest() { }
        public GetVideoEncoderConfigurationsRequest(GetVideoEncoderConfigurations GetVideoEncoderConfigurations) { this.GetVideoEncoderConfigurations = GetVideoEncoderConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoEncoderConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetVideoEncoderConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public VideoEncoderConfiguration[] GetVideoEncoderConfigurationsResponse1;
        public GetVideoEncoderConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetVideoSourceConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("ConfigurationToken", Order=0)]
        public string ConfigurationToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoSourceConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoSourceConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetVideoSourceConfiguration GetVideoSourceConfiguration;

        public GetVideoSourceConfigurationRequest() { }
        public GetVideoSourceConfigurationRequest(GetVideoSourceConfiguration GetVideoSourceConfiguration) { this.GetVideoSourceConfiguration = GetVideoSourceConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetVideoSourceConfigurationResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=0)]
        public VideoSourceConfiguration Configuration { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoSourceConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoSourceConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetVideoSourceConfigurationResponse GetVideoSourceConfigurationResponse;

        public GetVideoSourceConfigurationResponse1() { }
        public GetVideoSourceConfigurationResponse1(GetVideoSourceConfigurationResponse value) { this.GetVideoSourceConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetVideoSourceConfigurationOptions
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoSourceConfigurationOptionsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoSourceConfigurationOptions", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetVideoSourceConfigurationOptions GetVideoSourceConfigurationOptions;

        public GetVideoSourceConfigurationOptionsRequest() { }
        public GetVideoSourceConfigurationOptionsRequest(GetVideoSourceConfigurationOptions GetVideoSourceConfigurationOptions) { this.GetVideoSourceConfigurationOptions = GetVideoSourceConfigurationOptions; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetVideoSourceConfigurationOptionsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Options", Order=0)]
        public VideoSourceConfigurationOptions Options { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoSourceConfigurationOptionsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoSourceConfigurationOptionsResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetVideoSourceConfigurationOptionsResponse GetVideoSourceConfigurationOptionsResponse;

        public GetVideoSourceConfigurationOptionsResponse1() { }
        public GetVideoSourceConfigurationOptionsResponse1(GetVideoSourceConfigurationOptionsResponse value) { this.GetVideoSourceConfigurationOptionsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetVideoSourceConfigurations
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoSourceConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoSourceConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetVideoSourceConfigurations GetVideoSourceConfigurations;

        public GetVideoSourceConfigurationsRequest() { }
        public GetVideoSourceConfigurationsRequest(GetVideoSourceConfigurations GetVideoSourceConfigurations) { this.GetVideoSourceConfigurations = GetVideoSourceConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoSourceConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetVideoSourceConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Configurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Configurations")]
        public VideoSourceConfiguration[] GetVideoSourceConfigurationsResponse1;
        public GetVideoSourceConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetVideoSourceModes
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoSourceModesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoSourceModes", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetVideoSourceModes GetVideoSourceModes;

        public GetVideoSourceModesRequest() { }
        public GetVideoSourceModesRequest(GetVideoSourceModes GetVideoSourceModes) { this.GetVideoSourceModes = GetVideoSourceModes; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoSourceModesResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetVideoSourceModesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="VideoSourceModes", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("VideoSourceModes")]
        public VideoSourceMode[] GetVideoSourceModesResponse1;
        public GetVideoSourceModesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetVideoSources
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoSourcesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoSources", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetVideoSources GetVideoSources;

        public GetVideoSourcesRequest() { }
        public GetVideoSourcesRequest(GetVideoSources GetVideoSources) { this.GetVideoSources = GetVideoSources; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoSourcesResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetVideoSourcesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="VideoSources", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("VideoSources")]
        public VideoSource[] GetVideoSourcesResponse1;
        public GetVideoSourcesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class RemoveAudioDecoderConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemoveAudioDecoderConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveAudioDecoderConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public RemoveAudioDecoderConfiguration RemoveAudioDecoderConfiguration;

        public RemoveAudioDecoderConfigurationRequest() { }
        public RemoveAudioDecoderConfigurationRequest(RemoveAudioDecoderConfiguration RemoveAudioDecoderConfiguration) { this.RemoveAudioDecoderConfiguration = RemoveAudioDecoderConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class RemoveAudioDecoderConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemoveAudioDecoderConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveAudioDecoderConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public RemoveAudioDecoderConfigurationResponse RemoveAudioDecoderConfigurationResponse;

        public RemoveAudioDecoderConfigurationResponse1() { }
        public RemoveAudioDecoderConfigurationResponse1(RemoveAudioDecoderConfigurationResponse value) { this.RemoveAudioDecoderConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class RemoveAudioEncoderConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemoveAudioEncoderConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveAudioEncoderConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public RemoveAudioEncoderConfiguration RemoveAudioEncoderConfiguration;

        public RemoveAudioEncoderConfigurationRequest() { }
        public RemoveAudioEncoderConfigurationRequest(RemoveAudioEncoderConfiguration RemoveAudioEncoderConfiguration) { this.RemoveAudioEncoderConfiguration = RemoveAudioEncoderConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class RemoveAudioEncoderConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemoveAudioEncoderConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveAudioEncoderConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public RemoveAudioEncoderConfigurationResponse RemoveAudioEncoderConfigurationResponse;

        public RemoveAudioEncoderConfigurationResponse1() { }
        public RemoveAudioEncoderConfigurationResponse1(RemoveAudioEncoderConfigurationResponse value) { this.RemoveAudioEncoderConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class RemoveAudioOutputConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemoveAudioOutputConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveAudioOutputConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public RemoveAudioOutputConfiguration RemoveAudioOutputConfiguration;

        public RemoveAudioOutputConfigurationRequest() { }
        public RemoveAudioOutputConfigurationRequest(RemoveAudioOutputConfiguration RemoveAudioOutputConfiguration) { this.RemoveAudioOutputConfiguration = RemoveAudioOutputConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class RemoveAudioOutputConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemoveAudioOutputConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveAudioOutputConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public RemoveAudioOutputConfigurationResponse RemoveAudioOutputConfigurationResponse;

        public RemoveAudioOutputConfigurationResponse1() { }
        public RemoveAudioOutputConfigurationResponse1(RemoveAudioOutputConfigurationResponse value) { this.RemoveAudioOutputConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class RemoveAudioSourceConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemoveAudioSourceConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveAudioSourceConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public RemoveAudioSourceConfiguration RemoveAudioSourceConfiguration;

        public RemoveAudioSourceConfigurationRequest() { }
        public RemoveAudioSourceConfigurationRequest(RemoveAudioSourceConfiguration RemoveAudioSourceConfiguration) { this.RemoveAudioSourceConfiguration = RemoveAudioSourceConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class RemoveAudioSourceConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemoveAudioSourceConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveAudioSourceConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public RemoveAudioSourceConfigurationResponse RemoveAudioSourceConfigurationResponse;

        public RemoveAudioSourceConfigurationResponse1() { }
        public RemoveAudioSourceConfigurationResponse1(RemoveAudioSourceConfigurationResponse value) { this.RemoveAudioSourceConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class RemoveMetadataConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemoveMetadataConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveMetadataConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public RemoveMetadataConfiguration RemoveMetadataConfiguration;

        public RemoveMetadataConfigurationRequest() { }
        public RemoveMetadataConfigurationRequest(RemoveMetadataConfiguration RemoveMetadataConfiguration) { this.RemoveMetadataConfiguration = RemoveMetadataConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class RemoveMetadataConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemoveMetadataConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveMetadataConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public RemoveMetadataConfigurationResponse RemoveMetadataConfigurationResponse;

        public RemoveMetadataConfigurationResponse1() { }
        public RemoveMetadataConfigurationResponse1(RemoveMetadataConfigurationResponse value) { this.RemoveMetadataConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class RemovePTZConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemovePTZConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemovePTZConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public RemovePTZConfiguration RemovePTZConfiguration;

        public RemovePTZConfigurationRequest() { }
        public RemovePTZConfigurationRequest(RemovePTZConfiguration RemovePTZConfiguration) { this.RemovePTZConfiguration = RemovePTZConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class RemovePTZConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemovePTZConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemovePTZConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public RemovePTZConfigurationResponse RemovePTZConfigurationResponse;

        public RemovePTZConfigurationResponse1() { }
        public RemovePTZConfigurationResponse1(RemovePTZConfigurationResponse value) { this.RemovePTZConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class RemoveVideoAnalyticsConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemoveVideoAnalyticsConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveVideoAnalyticsConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public RemoveVideoAnalyticsConfiguration RemoveVideoAnalyticsConfiguration;

        public RemoveVideoAnalyticsConfigurationRequest() { }
        public RemoveVideoAnalyticsConfigurationRequest(RemoveVideoAnalyticsConfiguration RemoveVideoAnalyticsConfiguration) { this.RemoveVideoAnalyticsConfiguration = RemoveVideoAnalyticsConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class RemoveVideoAnalyticsConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemoveVideoAnalyticsConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveVideoAnalyticsConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public RemoveVideoAnalyticsConfigurationResponse RemoveVideoAnalyticsConfigurationResponse;

        public RemoveVideoAnalyticsConfigurationResponse1() { }
        public RemoveVideoAnalyticsConfigurationResponse1(RemoveVideoAnalyticsConfigurationResponse value) { this.RemoveVideoAnalyticsConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class RemoveVideoEncoderConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemoveVideoEncoderConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveVideoEncoderConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public RemoveVideoEncoderConfiguration RemoveVideoEncoderConfiguration;

        public RemoveVideoEncoderConfigurationRequest() { }
        public RemoveVideoEncoderConfigurationRequest(RemoveVideoEncoderConfiguration RemoveVideoEncoderConfiguration) { this.RemoveVideoEncoderConfiguration = RemoveVideoEncoderConfiguration; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveVideoEncoderConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class RemoveVideoEncoderConfigurationResponse
    {
        public RemoveVideoEncoderConfigurationResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class RemoveVideoSourceConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("ProfileToken", Order=0)]
        public string ProfileToken { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemoveVideoSourceConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveVideoSourceConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public RemoveVideoSourceConfiguration RemoveVideoSourceConfiguration;

        public RemoveVideoSourceConfigurationRequest() { }
        public RemoveVideoSourceConfigurationRequest(RemoveVideoSourceConfiguration RemoveVideoSourceConfiguration) { this.RemoveVideoSourceConfiguration = RemoveVideoSourceConfiguration; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveVideoSourceConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class RemoveVideoSourceConfigurationResponse
    {
        public RemoveVideoSourceConfigurationResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetAudioDecoderConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetAudioDecoderConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetAudioDecoderConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetAudioDecoderConfiguration SetAudioDecoderConfiguration;

        public SetAudioDecoderConfigurationRequest() { }
        public SetAudioDecoderConfigurationRequest(SetAudioDecoderConfiguration SetAudioDecoderConfiguration) { this.SetAudioDecoderConfiguration = SetAudioDecoderConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetAudioDecoderConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetAudioDecoderConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetAudioDecoderConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetAudioDecoderConfigurationResponse SetAudioDecoderConfigurationResponse;

        public SetAudioDecoderConfigurationResponse1() { }
        public SetAudioDecoderConfigurationResponse1(SetAudioDecoderConfigurationResponse value) { this.SetAudioDecoderConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetAudioEncoderConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetAudioEncoderConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetAudioEncoderConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetAudioEncoderConfiguration SetAudioEncoderConfiguration;

        public SetAudioEncoderConfigurationRequest() { }
        public SetAudioEncoderConfigurationRequest(SetAudioEncoderConfiguration SetAudioEncoderConfiguration) { this.SetAudioEncoderConfiguration = SetAudioEncoderConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetAudioEncoderConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetAudioEncoderConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetAudioEncoderConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetAudioEncoderConfigurationResponse SetAudioEncoderConfigurationResponse;

        public SetAudioEncoderConfigurationResponse1() { }
        public SetAudioEncoderConfigurationResponse1(SetAudioEncoderConfigurationResponse value) { this.SetAudioEncoderConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetAudioOutputConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetAudioOutputConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetAudioOutputConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetAudioOutputConfiguration SetAudioOutputConfiguration;

        public SetAudioOutputConfigurationRequest() { }
        public SetAudioOutputConfigurationRequest(SetAudioOutputConfiguration SetAudioOutputConfiguration) { this.SetAudioOutputConfiguration = SetAudioOutputConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetAudioOutputConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetAudioOutputConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetAudioOutputConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetAudioOutputConfigurationResponse SetAudioOutputConfigurationResponse;

        public SetAudioOutputConfigurationResponse1() { }
        public SetAudioOutputConfigurationResponse1(SetAudioOutputConfigurationResponse value) { this.SetAudioOutputConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetAudioSourceConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetAudioSourceConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetAudioSourceConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetAudioSourceConfiguration SetAudioSourceConfiguration;

        public SetAudioSourceConfigurationRequest() { }
        public SetAudioSourceConfigurationRequest(SetAudioSourceConfiguration SetAudioSourceConfiguration) { this.SetAudioSourceConfiguration = SetAudioSourceConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetAudioSourceConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetAudioSourceConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetAudioSourceConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetAudioSourceConfigurationResponse SetAudioSourceConfigurationResponse;

        public SetAudioSourceConfigurationResponse1() { }
        public SetAudioSourceConfigurationResponse1(SetAudioSourceConfigurationResponse value) { this.SetAudioSourceConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetMetadataConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetMetadataConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetMetadataConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetMetadataConfiguration SetMetadataConfiguration;

        public SetMetadataConfigurationRequest() { }
        public SetMetadataConfigurationRequest(SetMetadataConfiguration SetMetadataConfiguration) { this.SetMetadataConfiguration = SetMetadataConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetMetadataConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetMetadataConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetMetadataConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetMetadataConfigurationResponse SetMetadataConfigurationResponse;

        public SetMetadataConfigurationResponse1() { }
        public SetMetadataConfigurationResponse1(SetMetadataConfigurationResponse value) { this.SetMetadataConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetOSD
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetOSDRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetOSD", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetOSD SetOSD;

        public SetOSDRequest() { }
        public SetOSDRequest(SetOSD SetOSD) { this.SetOSD = SetOSD; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetOSDResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetOSDResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetOSDResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetOSDResponse SetOSDResponse;

        public SetOSDResponse1() { }
        public SetOSDResponse1(SetOSDResponse value) { this.SetOSDResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetSynchronizationPoint
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetSynchronizationPointRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSynchronizationPoint", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetSynchronizationPoint SetSynchronizationPoint;

        public SetSynchronizationPointRequest() { }
        public SetSynchronizationPointRequest(SetSynchronizationPoint SetSynchronizationPoint) { this.SetSynchronizationPoint = SetSynchronizationPoint; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetSynchronizationPointResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetSynchronizationPointResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSynchronizationPointResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetSynchronizationPointResponse SetSynchronizationPointResponse;

        public SetSynchronizationPointResponse1() { }
        public SetSynchronizationPointResponse1(SetSynchronizationPointResponse value) { this.SetSynchronizationPointResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetVideoAnalyticsConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetVideoAnalyticsConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetVideoAnalyticsConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetVideoAnalyticsConfiguration SetVideoAnalyticsConfiguration;

        public SetVideoAnalyticsConfigurationRequest() { }
        public SetVideoAnalyticsConfigurationRequest(SetVideoAnalyticsConfiguration SetVideoAnalyticsConfiguration) { this.SetVideoAnalyticsConfiguration = SetVideoAnalyticsConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetVideoAnalyticsConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetVideoAnalyticsConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetVideoAnalyticsConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetVideoAnalyticsConfigurationResponse SetVideoAnalyticsConfigurationResponse;

        public SetVideoAnalyticsConfigurationResponse1() { }
        public SetVideoAnalyticsConfigurationResponse1(SetVideoAnalyticsConfigurationResponse value) { this.SetVideoAnalyticsConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetVideoEncoderConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Configuration", Order=0)]
        public VideoEncoderConfiguration Configuration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ForcePersistence", Order=1)]
        public bool ForcePersistence { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetVideoEncoderConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetVideoEncoderConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetVideoEncoderConfiguration SetVideoEncoderConfiguration;

        public SetVideoEncoderConfigurationRequest() { }
        public SetVideoEncoderConfigurationRequest(SetVideoEncoderConfiguration SetVideoEncoderConfiguration) { this.SetVideoEncoderConfiguration = SetVideoEncoderConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetVideoEncoderConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetVideoEncoderConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetVideoEncoderConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetVideoEncoderConfigurationResponse SetVideoEncoderConfigurationResponse;

        public SetVideoEncoderConfigurationResponse1() { }
        public SetVideoEncoderConfigurationResponse1(SetVideoEncoderConfigurationResponse value) { this.SetVideoEncoderConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetVideoSourceConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetVideoSourceConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetVideoSourceConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetVideoSourceConfiguration SetVideoSourceConfiguration;

        public SetVideoSourceConfigurationRequest() { }
        public SetVideoSourceConfigurationRequest(SetVideoSourceConfiguration SetVideoSourceConfiguration) { this.SetVideoSourceConfiguration = SetVideoSourceConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetVideoSourceConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetVideoSourceConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetVideoSourceConfigurationResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetVideoSourceConfigurationResponse SetVideoSourceConfigurationResponse;

        public SetVideoSourceConfigurationResponse1() { }
        public SetVideoSourceConfigurationResponse1(SetVideoSourceConfigurationResponse value) { this.SetVideoSourceConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetVideoSourceMode
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetVideoSourceModeRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetVideoSourceMode", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetVideoSourceMode SetVideoSourceMode;

        public SetVideoSourceModeRequest() { }
        public SetVideoSourceModeRequest(SetVideoSourceMode SetVideoSourceMode) { this.SetVideoSourceMode = SetVideoSourceMode; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetVideoSourceModeResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetVideoSourceModeResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetVideoSourceModeResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetVideoSourceModeResponse SetVideoSourceModeResponse;

        public SetVideoSourceModeResponse1() { }
        public SetVideoSourceModeResponse1(SetVideoSourceModeResponse value) { this.SetVideoSourceModeResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class StartMulticastStreaming
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StartMulticastStreamingRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartMulticastStreaming", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public StartMulticastStreaming StartMulticastStreaming;

        public StartMulticastStreamingRequest() { }
        public StartMulticastStreamingRequest(StartMulticastStreaming StartMulticastStreaming) { this.StartMulticastStreaming = StartMulticastStreaming; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class StartMulticastStreamingResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StartMulticastStreamingResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartMulticastStreamingResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public StartMulticastStreamingResponse StartMulticastStreamingResponse;

        public StartMulticastStreamingResponse1() { }
        public StartMulticastStreamingResponse1(StartMulticastStreamingResponse value) { this.StartMulticastStreamingResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class StopMulticastStreaming
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StopMulticastStreamingRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StopMulticastStreaming", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public StopMulticastStreaming StopMulticastStreaming;

        public StopMulticastStreamingRequest() { }
        public StopMulticastStreamingRequest(StopMulticastStreaming StopMulticastStreaming) { this.StopMulticastStreaming = StopMulticastStreaming; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class StopMulticastStreamingResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StopMulticastStreamingResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StopMulticastStreamingResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public StopMulticastStreamingResponse StopMulticastStreamingResponse;

        public StopMulticastStreamingResponse1() { }
        public StopMulticastStreamingResponse1(StopMulticastStreamingResponse value) { this.StopMulticastStreamingResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl")]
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

}
