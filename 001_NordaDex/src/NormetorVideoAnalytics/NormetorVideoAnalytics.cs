namespace NordaDex.NormetorVideoAnalytics {
    using NordaDex = global::NordaDex; // the namespace, which the driver class NordaDex.NordaDex would hide here
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.normetor.com/video_analytics/wsdl", ConfigurationName="NormetorVideoAnalytics")]
    public interface NormetorVideoAnalytics {
        
        // CODEGEN: Generating message contract since the wrapper name (NormetorAddVideoAnalyticsConfigurationRequest) of message NormetorAddVideoAnalyticsConfigurationRequest does not match the default value (NormetorAddVideoAnalyticsConfiguration)
        [System.ServiceModel.OperationContractAttribute(Action="http://www.normetor.com/VideoAnalytics/NormetorAddVideoAnalyticsConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        NordaDex.NormetorVideoAnalytics.NormetorAddVideoAnalyticsConfigurationResponse1 NormetorAddVideoAnalyticsConfiguration(NordaDex.NormetorVideoAnalytics.NormetorAddVideoAnalyticsConfigurationRequest1 request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.normetor.com/VideoAnalytics/NormetorAddVideoAnalyticsConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginNormetorAddVideoAnalyticsConfiguration(NordaDex.NormetorVideoAnalytics.NormetorAddVideoAnalyticsConfigurationRequest1 request, System.AsyncCallback callback, object asyncState);
        
        NordaDex.NormetorVideoAnalytics.NormetorAddVideoAnalyticsConfigurationResponse1 EndNormetorAddVideoAnalyticsConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the wrapper name (NormetorRemoveVideoAnalyticsConfigurationRequest) of message NormetorRemoveVideoAnalyticsConfigurationRequest does not match the default value (NormetorRemoveVideoAnalyticsConfiguration)
        [System.ServiceModel.OperationContractAttribute(Action="http://www.normetor.com/VideoAnalytics/NormetorRemoveVideoAnalyticsConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        NordaDex.NormetorVideoAnalytics.NormetorRemoveVideoAnalyticsConfigurationResponse1 NormetorRemoveVideoAnalyticsConfiguration(NordaDex.NormetorVideoAnalytics.NormetorRemoveVideoAnalyticsConfigurationRequest1 request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.normetor.com/VideoAnalytics/NormetorRemoveVideoAnalyticsConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginNormetorRemoveVideoAnalyticsConfiguration(NordaDex.NormetorVideoAnalytics.NormetorRemoveVideoAnalyticsConfigurationRequest1 request, System.AsyncCallback callback, object asyncState);
        
        NordaDex.NormetorVideoAnalytics.NormetorRemoveVideoAnalyticsConfigurationResponse1 EndNormetorRemoveVideoAnalyticsConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the wrapper name (NormetorSetVideoAnalyticsConfigurationRequest) of message NormetorSetVideoAnalyticsConfigurationRequest does not match the default value (NormetorSetVideoAnalyticsConfiguration)
        [System.ServiceModel.OperationContractAttribute(Action="http://www.normetor.com/VideoAnalytics/NormetorSetVideoAnalyticsConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        NordaDex.NormetorVideoAnalytics.NormetorSetVideoAnalyticsConfigurationResponse1 NormetorSetVideoAnalyticsConfiguration(NordaDex.NormetorVideoAnalytics.NormetorSetVideoAnalyticsConfigurationRequest1 request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.normetor.com/VideoAnalytics/NormetorSetVideoAnalyticsConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginNormetorSetVideoAnalyticsConfiguration(NordaDex.NormetorVideoAnalytics.NormetorSetVideoAnalyticsConfigurationRequest1 request, System.AsyncCallback callback, object asyncState);
        
        NordaDex.NormetorVideoAnalytics.NormetorSetVideoAnalyticsConfigurationResponse1 EndNormetorSetVideoAnalyticsConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the wrapper name (NormetorGetVideoAnalyticsConfigurationRequest) of message NormetorGetVideoAnalyticsConfigurationRequest does not match the default value (NormetorGetVideoAnalyticsConfiguration)
        [System.ServiceModel.OperationContractAttribute(Action="http://www.normetor.com/VideoAnalytics/NormetorGetVideoAnalyticsConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        NordaDex.NormetorVideoAnalytics.NormetorGetVideoAnalyticsConfigurationResponse1 NormetorGetVideoAnalyticsConfiguration(NordaDex.NormetorVideoAnalytics.NormetorGetVideoAnalyticsConfigurationRequest1 request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.normetor.com/VideoAnalytics/NormetorGetVideoAnalyticsConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginNormetorGetVideoAnalyticsConfiguration(NordaDex.NormetorVideoAnalytics.NormetorGetVideoAnalyticsConfigurationRequest1 request, System.AsyncCallback callback, object asyncState);
        
        NordaDex.NormetorVideoAnalytics.NormetorGetVideoAnalyticsConfigurationResponse1 EndNormetorGetVideoAnalyticsConfiguration(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the wrapper name (NormetorGetVideoAnalyticsConfigurationsRequest) of message NormetorGetVideoAnalyticsConfigurationsRequest does not match the default value (NormetorGetVideoAnalyticsConfigurations)
        [System.ServiceModel.OperationContractAttribute(Action="http://www.normetor.com/VideoAnalytics/NormetorGetVideoAnalyticsConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        NordaDex.NormetorVideoAnalytics.NormetorGetVideoAnalyticsConfigurationsResponse NormetorGetVideoAnalyticsConfigurations(NordaDex.NormetorVideoAnalytics.NormetorGetVideoAnalyticsConfigurationsRequest1 request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.normetor.com/VideoAnalytics/NormetorGetVideoAnalyticsConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginNormetorGetVideoAnalyticsConfigurations(NordaDex.NormetorVideoAnalytics.NormetorGetVideoAnalyticsConfigurationsRequest1 request, System.AsyncCallback callback, object asyncState);
        
        NordaDex.NormetorVideoAnalytics.NormetorGetVideoAnalyticsConfigurationsResponse EndNormetorGetVideoAnalyticsConfigurations(System.IAsyncResult result);
        
        // CODEGEN: Generating message contract since the wrapper name (NormetorGetVideoAnalyticsConfigurationOptionsRequest) of message NormetorGetVideoAnalyticsConfigurationOptionsRequest does not match the default value (NormetorGetVideoAnalyticsConfigurationOptions)
        [System.ServiceModel.OperationContractAttribute(Action="http://www.normetor.com/VideoAnalytics/NormetorGetVideoAnalyticsConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        NordaDex.NormetorVideoAnalytics.NormetorGetVideoAnalyticsConfigurationOptionsResponse1 NormetorGetVideoAnalyticsConfigurationOptions(NordaDex.NormetorVideoAnalytics.NormetorGetVideoAnalyticsConfigurationOptionsRequest1 request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.normetor.com/VideoAnalytics/NormetorGetVideoAnalyticsConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginNormetorGetVideoAnalyticsConfigurationOptions(NordaDex.NormetorVideoAnalytics.NormetorGetVideoAnalyticsConfigurationOptionsRequest1 request, System.AsyncCallback callback, object asyncState);
        
        NordaDex.NormetorVideoAnalytics.NormetorGetVideoAnalyticsConfigurationOptionsResponse1 EndNormetorGetVideoAnalyticsConfigurationOptions(System.IAsyncResult result);
    }
}
