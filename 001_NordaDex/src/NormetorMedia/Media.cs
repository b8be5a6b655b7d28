using OnvifServicesLatest.Media; // the standard media messages the vendor contract shares
namespace NordaDex.NormetorMedia {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", ConfigurationName="Media")]
    public interface Media {
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetServiceCapabilities", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetServiceCapabilitiesResponse1 GetServiceCapabilities(GetServiceCapabilitiesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetServiceCapabilities", ReplyAction="*")]
        System.IAsyncResult BeginGetServiceCapabilities(GetServiceCapabilitiesRequest request, System.AsyncCallback callback, object asyncState);

        GetServiceCapabilitiesResponse1 EndGetServiceCapabilities(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSources", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetVideoSourcesResponse GetVideoSources(GetVideoSourcesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSources", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSources(GetVideoSourcesRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoSourcesResponse EndGetVideoSources(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/NormetorSetVideoSource", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        NormetorSetVideoSourceResponse NormetorSetVideoSource(NormetorSetVideoSourceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/NormetorSetVideoSource", ReplyAction="*")]
        System.IAsyncResult BeginNormetorSetVideoSource(NormetorSetVideoSourceRequest request, System.AsyncCallback callback, object asyncState);

        NormetorSetVideoSourceResponse EndNormetorSetVideoSource(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioSources", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetAudioSourcesResponse GetAudioSources(GetAudioSourcesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioSources", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioSources(GetAudioSourcesRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioSourcesResponse EndGetAudioSources(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioOutputs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetAudioOutputsResponse GetAudioOutputs(GetAudioOutputsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioOutputs", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioOutputs(GetAudioOutputsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioOutputsResponse EndGetAudioOutputs(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/CreateProfile", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        CreateProfileResponse1 CreateProfile(CreateProfileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/CreateProfile", ReplyAction="*")]
        System.IAsyncResult BeginCreateProfile(CreateProfileRequest request, System.AsyncCallback callback, object asyncState);

        CreateProfileResponse1 EndCreateProfile(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetProfile", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetProfileResponse1 GetProfile(GetProfileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetProfile", ReplyAction="*")]
        System.IAsyncResult BeginGetProfile(GetProfileRequest request, System.AsyncCallback callback, object asyncState);

        GetProfileResponse1 EndGetProfile(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetProfiles", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetProfilesResponse GetProfiles(GetProfilesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetProfiles", ReplyAction="*")]
        System.IAsyncResult BeginGetProfiles(GetProfilesRequest request, System.AsyncCallback callback, object asyncState);

        GetProfilesResponse EndGetProfiles(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddVideoEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        AddVideoEncoderConfigurationResponse1 AddVideoEncoderConfiguration(AddVideoEncoderConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddVideoEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddVideoEncoderConfiguration(AddVideoEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddVideoEncoderConfigurationResponse1 EndAddVideoEncoderConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveVideoEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        RemoveVideoEncoderConfigurationResponse1 RemoveVideoEncoderConfiguration(RemoveVideoEncoderConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemoveVideoEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveVideoEncoderConfiguration(RemoveVideoEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveVideoEncoderConfigurationResponse1 EndRemoveVideoEncoderConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddVideoSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        AddVideoSourceConfigurationResponse1 AddVideoSourceConfiguration(AddVideoSourceConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddVideoSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddVideoSourceConfiguration(AddVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddVideoSourceConfigurationResponse1 EndAddVideoSourceConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveVideoSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        RemoveVideoSourceConfigurationResponse1 RemoveVideoSourceConfiguration(RemoveVideoSourceConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemoveVideoSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveVideoSourceConfiguration(RemoveVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveVideoSourceConfigurationResponse1 EndRemoveVideoSourceConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddAudioEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        AddAudioEncoderConfigurationResponse1 AddAudioEncoderConfiguration(AddAudioEncoderConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddAudioEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddAudioEncoderConfiguration(AddAudioEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddAudioEncoderConfigurationResponse1 EndAddAudioEncoderConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveAudioEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        RemoveAudioEncoderConfigurationResponse1 RemoveAudioEncoderConfiguration(RemoveAudioEncoderConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemoveAudioEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveAudioEncoderConfiguration(RemoveAudioEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveAudioEncoderConfigurationResponse1 EndRemoveAudioEncoderConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddAudioSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        AddAudioSourceConfigurationResponse1 AddAudioSourceConfiguration(AddAudioSourceConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddAudioSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddAudioSourceConfiguration(AddAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddAudioSourceConfigurationResponse1 EndAddAudioSourceConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveAudioSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        RemoveAudioSourceConfigurationResponse1 RemoveAudioSourceConfiguration(RemoveAudioSourceConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemoveAudioSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveAudioSourceConfiguration(RemoveAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveAudioSourceConfigurationResponse1 EndRemoveAudioSourceConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddPTZConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        AddPTZConfigurationResponse1 AddPTZConfiguration(AddPTZConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddPTZConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddPTZConfiguration(AddPTZConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddPTZConfigurationResponse1 EndAddPTZConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemovePTZConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        RemovePTZConfigurationResponse1 RemovePTZConfiguration(RemovePTZConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemovePTZConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemovePTZConfiguration(RemovePTZConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemovePTZConfigurationResponse1 EndRemovePTZConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddVideoAnalyticsConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        AddVideoAnalyticsConfigurationResponse1 AddVideoAnalyticsConfiguration(AddVideoAnalyticsConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddVideoAnalyticsConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddVideoAnalyticsConfiguration(AddVideoAnalyticsConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddVideoAnalyticsConfigurationResponse1 EndAddVideoAnalyticsConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveVideoAnalyticsConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        RemoveVideoAnalyticsConfigurationResponse1 RemoveVideoAnalyticsConfiguration(RemoveVideoAnalyticsConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemoveVideoAnalyticsConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveVideoAnalyticsConfiguration(RemoveVideoAnalyticsConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveVideoAnalyticsConfigurationResponse1 EndRemoveVideoAnalyticsConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddMetadataConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        AddMetadataConfigurationResponse1 AddMetadataConfiguration(AddMetadataConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddMetadataConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddMetadataConfiguration(AddMetadataConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddMetadataConfigurationResponse1 EndAddMetadataConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveMetadataConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        RemoveMetadataConfigurationResponse1 RemoveMetadataConfiguration(RemoveMetadataConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemoveMetadataConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveMetadataConfiguration(RemoveMetadataConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveMetadataConfigurationResponse1 EndRemoveMetadataConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddAudioOutputConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        AddAudioOutputConfigurationResponse1 AddAudioOutputConfiguration(AddAudioOutputConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddAudioOutputConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddAudioOutputConfiguration(AddAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddAudioOutputConfigurationResponse1 EndAddAudioOutputConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveAudioOutputConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        RemoveAudioOutputConfigurationResponse1 RemoveAudioOutputConfiguration(RemoveAudioOutputConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemoveAudioOutputConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveAudioOutputConfiguration(RemoveAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveAudioOutputConfigurationResponse1 EndRemoveAudioOutputConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddAudioDecoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        AddAudioDecoderConfigurationResponse1 AddAudioDecoderConfiguration(AddAudioDecoderConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddAudioDecoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddAudioDecoderConfiguration(AddAudioDecoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddAudioDecoderConfigurationResponse1 EndAddAudioDecoderConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveAudioDecoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        RemoveAudioDecoderConfigurationResponse1 RemoveAudioDecoderConfiguration(RemoveAudioDecoderConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemoveAudioDecoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveAudioDecoderConfiguration(RemoveAudioDecoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveAudioDecoderConfigurationResponse1 EndRemoveAudioDecoderConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/DeleteProfile", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        DeleteProfileResponse1 DeleteProfile(DeleteProfileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/DeleteProfile", ReplyAction="*")]
        System.IAsyncResult BeginDeleteProfile(DeleteProfileRequest request, System.AsyncCallback callback, object asyncState);

        DeleteProfileResponse1 EndDeleteProfile(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetVideoSourceConfigurationsResponse GetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoSourceConfigurationsResponse EndGetVideoSourceConfigurations(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetVideoEncoderConfigurationsResponse GetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoEncoderConfigurationsResponse EndGetVideoEncoderConfigurations(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/NormetorGetVideoEncoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        NormetorGetVideoEncoderConfigurationsResponse NormetorGetVideoEncoderConfigurations(NormetorGetVideoEncoderConfigurationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/NormetorGetVideoEncoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginNormetorGetVideoEncoderConfigurations(NormetorGetVideoEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        NormetorGetVideoEncoderConfigurationsResponse EndNormetorGetVideoEncoderConfigurations(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioSourceConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetAudioSourceConfigurationsResponse GetAudioSourceConfigurations(GetAudioSourceConfigurationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioSourceConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioSourceConfigurations(GetAudioSourceConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioSourceConfigurationsResponse EndGetAudioSourceConfigurations(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetAudioEncoderConfigurationsResponse GetAudioEncoderConfigurations(GetAudioEncoderConfigurationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioEncoderConfigurations(GetAudioEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioEncoderConfigurationsResponse EndGetAudioEncoderConfigurations(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoAnalyticsConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetVideoAnalyticsConfigurationsResponse GetVideoAnalyticsConfigurations(GetVideoAnalyticsConfigurationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoAnalyticsConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoAnalyticsConfigurations(GetVideoAnalyticsConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoAnalyticsConfigurationsResponse EndGetVideoAnalyticsConfigurations(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetMetadataConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetMetadataConfigurationsResponse GetMetadataConfigurations(GetMetadataConfigurationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetMetadataConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetMetadataConfigurations(GetMetadataConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetMetadataConfigurationsResponse EndGetMetadataConfigurations(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioOutputConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetAudioOutputConfigurationsResponse GetAudioOutputConfigurations(GetAudioOutputConfigurationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioOutputConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioOutputConfigurations(GetAudioOutputConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioOutputConfigurationsResponse EndGetAudioOutputConfigurations(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioDecoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetAudioDecoderConfigurationsResponse GetAudioDecoderConfigurations(GetAudioDecoderConfigurationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioDecoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioDecoderConfigurations(GetAudioDecoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioDecoderConfigurationsResponse EndGetAudioDecoderConfigurations(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetVideoSourceConfigurationResponse1 GetVideoSourceConfiguration(GetVideoSourceConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSourceConfiguration(GetVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoSourceConfigurationResponse1 EndGetVideoSourceConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetVideoEncoderConfigurationResponse1 GetVideoEncoderConfiguration(GetVideoEncoderConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoEncoderConfiguration(GetVideoEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoEncoderConfigurationResponse1 EndGetVideoEncoderConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/NormetorGetVideoEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        NormetorGetVideoEncoderConfigurationResponse1 NormetorGetVideoEncoderConfiguration(NormetorGetVideoEncoderConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/NormetorGetVideoEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginNormetorGetVideoEncoderConfiguration(NormetorGetVideoEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        NormetorGetVideoEncoderConfigurationResponse1 EndNormetorGetVideoEncoderConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetAudioSourceConfigurationResponse1 GetAudioSourceConfiguration(GetAudioSourceConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioSourceConfiguration(GetAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioSourceConfigurationResponse1 EndGetAudioSourceConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetAudioEncoderConfigurationResponse1 GetAudioEncoderConfiguration(GetAudioEncoderConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioEncoderConfiguration(GetAudioEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioEncoderConfigurationResponse1 EndGetAudioEncoderConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoAnalyticsConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetVideoAnalyticsConfigurationResponse1 GetVideoAnalyticsConfiguration(GetVideoAnalyticsConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoAnalyticsConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoAnalyticsConfiguration(GetVideoAnalyticsConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoAnalyticsConfigurationResponse1 EndGetVideoAnalyticsConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetMetadataConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetMetadataConfigurationResponse1 GetMetadataConfiguration(GetMetadataConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetMetadataConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetMetadataConfiguration(GetMetadataConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetMetadataConfigurationResponse1 EndGetMetadataConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioOutputConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetAudioOutputConfigurationResponse1 GetAudioOutputConfiguration(GetAudioOutputConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioOutputConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioOutputConfiguration(GetAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioOutputConfigurationResponse1 EndGetAudioOutputConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioDecoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetAudioDecoderConfigurationResponse1 GetAudioDecoderConfiguration(GetAudioDecoderConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioDecoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioDecoderConfiguration(GetAudioDecoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioDecoderConfigurationResponse1 EndGetAudioDecoderConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoEncoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetCompatibleVideoEncoderConfigurationsResponse GetCompatibleVideoEncoderConfigurations(GetCompatibleVideoEncoderConfigurationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoEncoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleVideoEncoderConfigurations(GetCompatibleVideoEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetCompatibleVideoEncoderConfigurationsResponse EndGetCompatibleVideoEncoderConfigurations(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/NormetorGetCompatibleVideoEncoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        NormetorGetCompatibleVideoEncoderConfigurationsResponse NormetorGetCompatibleVideoEncoderConfigurations(NormetorGetCompatibleVideoEncoderConfigurationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/NormetorGetCompatibleVideoEncoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginNormetorGetCompatibleVideoEncoderConfigurations(NormetorGetCompatibleVideoEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        NormetorGetCompatibleVideoEncoderConfigurationsResponse EndNormetorGetCompatibleVideoEncoderConfigurations(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoSourceConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetCompatibleVideoSourceConfigurationsResponse GetCompatibleVideoSourceConfigurations(GetCompatibleVideoSourceConfigurationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoSourceConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleVideoSourceConfigurations(GetCompatibleVideoSourceConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetCompatibleVideoSourceConfigurationsResponse EndGetCompatibleVideoSourceConfigurations(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioEncoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetCompatibleAudioEncoderConfigurationsResponse GetCompatibleAudioEncoderConfigurations(GetCompatibleAudioEncoderConfigurationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioEncoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleAudioEncoderConfigurations(GetCompatibleAudioEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetCompatibleAudioEncoderConfigurationsResponse EndGetCompatibleAudioEncoderConfigurations(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioSourceConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetCompatibleAudioSourceConfigurationsResponse GetCompatibleAudioSourceConfigurations(GetCompatibleAudioSourceConfigurationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioSourceConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleAudioSourceConfigurations(GetCompatibleAudioSourceConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetCompatibleAudioSourceConfigurationsResponse EndGetCompatibleAudioSourceConfigurations(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoAnalyticsConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetCompatibleVideoAnalyticsConfigurationsResponse GetCompatibleVideoAnalyticsConfigurations(GetCompatibleVideoAnalyticsConfigurationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoAnalyticsConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleVideoAnalyticsConfigurations(GetCompatibleVideoAnalyticsConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetCompatibleVideoAnalyticsConfigurationsResponse EndGetCompatibleVideoAnalyticsConfigurations(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleMetadataConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetCompatibleMetadataConfigurationsResponse GetCompatibleMetadataConfigurations(GetCompatibleMetadataConfigurationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleMetadataConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleMetadataConfigurations(GetCompatibleMetadataConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetCompatibleMetadataConfigurationsResponse EndGetCompatibleMetadataConfigurations(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioOutputConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetCompatibleAudioOutputConfigurationsResponse GetCompatibleAudioOutputConfigurations(GetCompatibleAudioOutputConfigurationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioOutputConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleAudioOutputConfigurations(GetCompatibleAudioOutputConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetCompatibleAudioOutputConfigurationsResponse EndGetCompatibleAudioOutputConfigurations(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioDecoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetCompatibleAudioDecoderConfigurationsResponse GetCompatibleAudioDecoderConfigurations(GetCompatibleAudioDecoderConfigurationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioDecoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleAudioDecoderConfigurations(GetCompatibleAudioDecoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetCompatibleAudioDecoderConfigurationsResponse EndGetCompatibleAudioDecoderConfigurations(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetVideoSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        SetVideoSourceConfigurationResponse1 SetVideoSourceConfiguration(SetVideoSourceConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetVideoSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetVideoSourceConfiguration(SetVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoSourceConfigurationResponse1 EndSetVideoSourceConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetVideoEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        SetVideoEncoderConfigurationResponse1 SetVideoEncoderConfiguration(SetVideoEncoderConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetVideoEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetVideoEncoderConfiguration(SetVideoEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoEncoderConfigurationResponse1 EndSetVideoEncoderConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/NormetorSetVideoEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        NormetorSetVideoEncoderConfigurationResponse1 NormetorSetVideoEncoderConfiguration(NormetorSetVideoEncoderConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/NormetorSetVideoEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginNormetorSetVideoEncoderConfiguration(NormetorSetVideoEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        NormetorSetVideoEncoderConfigurationResponse1 EndNormetorSetVideoEncoderConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetAudioSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        SetAudioSourceConfigurationResponse1 SetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetAudioSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetAudioSourceConfigurationResponse1 EndSetAudioSourceConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetAudioEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        SetAudioEncoderConfigurationResponse1 SetAudioEncoderConfiguration(SetAudioEncoderConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetAudioEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetAudioEncoderConfiguration(SetAudioEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetAudioEncoderConfigurationResponse1 EndSetAudioEncoderConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetVideoAnalyticsConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        SetVideoAnalyticsConfigurationResponse1 SetVideoAnalyticsConfiguration(SetVideoAnalyticsConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetVideoAnalyticsConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetVideoAnalyticsConfiguration(SetVideoAnalyticsConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoAnalyticsConfigurationResponse1 EndSetVideoAnalyticsConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetMetadataConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        SetMetadataConfigurationResponse1 SetMetadataConfiguration(SetMetadataConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetMetadataConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetMetadataConfiguration(SetMetadataConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetMetadataConfigurationResponse1 EndSetMetadataConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetAudioOutputConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        SetAudioOutputConfigurationResponse1 SetAudioOutputConfiguration(SetAudioOutputConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetAudioOutputConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetAudioOutputConfiguration(SetAudioOutputConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetAudioOutputConfigurationResponse1 EndSetAudioOutputConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetAudioDecoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        SetAudioDecoderConfigurationResponse1 SetAudioDecoderConfiguration(SetAudioDecoderConfigurationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetAudioDecoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetAudioDecoderConfiguration(SetAudioDecoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetAudioDecoderConfigurationResponse1 EndSetAudioDecoderConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetVideoSourceConfigurationOptionsResponse1 GetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoSourceConfigurationOptionsResponse1 EndGetVideoSourceConfigurationOptions(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetVideoEncoderConfigurationOptionsResponse1 GetVideoEncoderConfigurationOptions(GetVideoEncoderConfigurationOptionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoEncoderConfigurationOptions(GetVideoEncoderConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoEncoderConfigurationOptionsResponse1 EndGetVideoEncoderConfigurationOptions(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/NormetorGetVideoEncoderConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        NormetorGetVideoEncoderConfigurationOptionsResponse1 NormetorGetVideoEncoderConfigurationOptions(NormetorGetVideoEncoderConfigurationOptionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/NormetorGetVideoEncoderConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginNormetorGetVideoEncoderConfigurationOptions(NormetorGetVideoEncoderConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        NormetorGetVideoEncoderConfigurationOptionsResponse1 EndNormetorGetVideoEncoderConfigurationOptions(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioSourceConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetAudioSourceConfigurationOptionsResponse1 GetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioSourceConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioSourceConfigurationOptionsResponse1 EndGetAudioSourceConfigurationOptions(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetAudioEncoderConfigurationOptionsResponse1 GetAudioEncoderConfigurationOptions(GetAudioEncoderConfigurationOptionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioEncoderConfigurationOptions(GetAudioEncoderConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioEncoderConfigurationOptionsResponse1 EndGetAudioEncoderConfigurationOptions(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetMetadataConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetMetadataConfigurationOptionsResponse1 GetMetadataConfigurationOptions(GetMetadataConfigurationOptionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetMetadataConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetMetadataConfigurationOptions(GetMetadataConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetMetadataConfigurationOptionsResponse1 EndGetMetadataConfigurationOptions(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioOutputConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetAudioOutputConfigurationOptionsResponse1 GetAudioOutputConfigurationOptions(GetAudioOutputConfigurationOptionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioOutputConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioOutputConfigurationOptions(GetAudioOutputConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioOutputConfigurationOptionsResponse1 EndGetAudioOutputConfigurationOptions(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioDecoderConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetAudioDecoderConfigurationOptionsResponse1 GetAudioDecoderConfigurationOptions(GetAudioDecoderConfigurationOptionsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioDecoderConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioDecoderConfigurationOptions(GetAudioDecoderConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioDecoderConfigurationOptionsResponse1 EndGetAudioDecoderConfigurationOptions(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetGuaranteedNumberOfVideoEncoderInstances", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetGuaranteedNumberOfVideoEncoderInstancesResponse1 GetGuaranteedNumberOfVideoEncoderInstances(GetGuaranteedNumberOfVideoEncoderInstancesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetGuaranteedNumberOfVideoEncoderInstances", ReplyAction="*")]
        System.IAsyncResult BeginGetGuaranteedNumberOfVideoEncoderInstances(GetGuaranteedNumberOfVideoEncoderInstancesRequest request, System.AsyncCallback callback, object asyncState);

        GetGuaranteedNumberOfVideoEncoderInstancesResponse1 EndGetGuaranteedNumberOfVideoEncoderInstances(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/NormetorGetGuaranteedNumberOfVideoEncoderInstances", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        NormetorGetGuaranteedNumberOfVideoEncoderInstancesResponse1 NormetorGetGuaranteedNumberOfVideoEncoderInstances(NormetorGetGuaranteedNumberOfVideoEncoderInstancesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/NormetorGetGuaranteedNumberOfVideoEncoderInstances", ReplyAction="*")]
        System.IAsyncResult BeginNormetorGetGuaranteedNumberOfVideoEncoderInstances(NormetorGetGuaranteedNumberOfVideoEncoderInstancesRequest request, System.AsyncCallback callback, object asyncState);

        NormetorGetGuaranteedNumberOfVideoEncoderInstancesResponse1 EndNormetorGetGuaranteedNumberOfVideoEncoderInstances(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetStreamUri", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetStreamUriResponse1 GetStreamUri(GetStreamUriRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetStreamUri", ReplyAction="*")]
        System.IAsyncResult BeginGetStreamUri(GetStreamUriRequest request, System.AsyncCallback callback, object asyncState);

        GetStreamUriResponse1 EndGetStreamUri(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/StartMulticastStreaming", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        StartMulticastStreamingResponse1 StartMulticastStreaming(StartMulticastStreamingRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/StartMulticastStreaming", ReplyAction="*")]
        System.IAsyncResult BeginStartMulticastStreaming(StartMulticastStreamingRequest request, System.AsyncCallback callback, object asyncState);

        StartMulticastStreamingResponse1 EndStartMulticastStreaming(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/StopMulticastStreaming", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        StopMulticastStreamingResponse1 StopMulticastStreaming(StopMulticastStreamingRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/StopMulticastStreaming", ReplyAction="*")]
        System.IAsyncResult BeginStopMulticastStreaming(StopMulticastStreamingRequest request, System.AsyncCallback callback, object asyncState);

        StopMulticastStreamingResponse1 EndStopMulticastStreaming(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetSynchronizationPoint", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        SetSynchronizationPointResponse1 SetSynchronizationPoint(SetSynchronizationPointRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetSynchronizationPoint", ReplyAction="*")]
        System.IAsyncResult BeginSetSynchronizationPoint(SetSynchronizationPointRequest request, System.AsyncCallback callback, object asyncState);

        SetSynchronizationPointResponse1 EndSetSynchronizationPoint(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the operation has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetSnapshotUri", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.ConfigurationEntity))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OnvifServicesLatest.DeviceEntity))]
        GetSnapshotUriResponse1 GetSnapshotUri(GetSnapshotUriRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetSnapshotUri", ReplyAction="*")]
        System.IAsyncResult BeginGetSnapshotUri(GetSnapshotUriRequest request, System.AsyncCallback callback, object asyncState);

        GetSnapshotUriResponse1 EndGetSnapshotUri(System.IAsyncResult result);
    }
}
