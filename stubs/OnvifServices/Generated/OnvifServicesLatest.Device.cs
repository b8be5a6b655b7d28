// Stands in for the svcutil proxy generated from the ONVIF WSDLs (namespace OnvifServicesLatest.Device).
// Written by stubs/OnvifServices/gen/gen.py from what the callers use; do not edit by hand.
namespace OnvifServicesLatest.Device
{
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", ConfigurationName="OnvifServicesLatest.Device.Device")]
    public interface Device
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/AddIPAddressFilter", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddIPAddressFilterResponse AddIPAddressFilter(AddIPAddressFilterRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/AddIPAddressFilter", ReplyAction="*")]
        System.IAsyncResult BeginAddIPAddressFilter(AddIPAddressFilterRequest request, System.AsyncCallback callback, object asyncState);

        AddIPAddressFilterResponse EndAddIPAddressFilter(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/AddScopes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddScopesResponse AddScopes(AddScopesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/AddScopes", ReplyAction="*")]
        System.IAsyncResult BeginAddScopes(AddScopesRequest request, System.AsyncCallback callback, object asyncState);

        AddScopesResponse EndAddScopes(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/CreateCertificate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreateCertificateResponse CreateCertificate(CreateCertificateRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/CreateCertificate", ReplyAction="*")]
        System.IAsyncResult BeginCreateCertificate(CreateCertificateRequest request, System.AsyncCallback callback, object asyncState);

        CreateCertificateResponse EndCreateCertificate(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/CreateDot1XConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreateDot1XConfigurationResponse1 CreateDot1XConfiguration(CreateDot1XConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/CreateDot1XConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginCreateDot1XConfiguration(CreateDot1XConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        CreateDot1XConfigurationResponse1 EndCreateDot1XConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/CreateStorageConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreateStorageConfigurationResponse1 CreateStorageConfiguration(CreateStorageConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/CreateStorageConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginCreateStorageConfiguration(CreateStorageConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        CreateStorageConfigurationResponse1 EndCreateStorageConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/CreateUsers", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreateUsersResponse CreateUsers(CreateUsersRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/CreateUsers", ReplyAction="*")]
        System.IAsyncResult BeginCreateUsers(CreateUsersRequest request, System.AsyncCallback callback, object asyncState);

        CreateUsersResponse EndCreateUsers(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/DeleteCertificates", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        DeleteCertificatesResponse DeleteCertificates(DeleteCertificatesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/DeleteCertificates", ReplyAction="*")]
        System.IAsyncResult BeginDeleteCertificates(DeleteCertificatesRequest request, System.AsyncCallback callback, object asyncState);

        DeleteCertificatesResponse EndDeleteCertificates(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/DeleteDot1XConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        DeleteDot1XConfigurationResponse1 DeleteDot1XConfiguration(DeleteDot1XConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/DeleteDot1XConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginDeleteDot1XConfiguration(DeleteDot1XConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        DeleteDot1XConfigurationResponse1 EndDeleteDot1XConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/DeleteStorageConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        DeleteStorageConfigurationResponse1 DeleteStorageConfiguration(DeleteStorageConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/DeleteStorageConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginDeleteStorageConfiguration(DeleteStorageConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        DeleteStorageConfigurationResponse1 EndDeleteStorageConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/DeleteUsers", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        DeleteUsersResponse DeleteUsers(DeleteUsersRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/DeleteUsers", ReplyAction="*")]
        System.IAsyncResult BeginDeleteUsers(DeleteUsersRequest request, System.AsyncCallback callback, object asyncState);

        DeleteUsersResponse EndDeleteUsers(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetAccessPolicy", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAccessPolicyResponse GetAccessPolicy(GetAccessPolicyRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetAccessPolicy", ReplyAction="*")]
        System.IAsyncResult BeginGetAccessPolicy(GetAccessPolicyRequest request, System.AsyncCallback callback, object asyncState);

        GetAccessPolicyResponse EndGetAccessPolicy(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetCACertificates", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCACertificatesResponse GetCACertificates(GetCACertificatesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetCACertificates", ReplyAction="*")]
        System.IAsyncResult BeginGetCACertificates(GetCACertificatesRequest request, System.AsyncCallback callback, object asyncState);

        GetCACertificatesResponse EndGetCACertificates(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetCapabilities", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCapabilitiesResponse GetCapabilities(GetCapabilitiesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetCapabilities", ReplyAction="*")]
        System.IAsyncResult BeginGetCapabilities(GetCapabilitiesRequest request, System.AsyncCallback callback, object asyncState);

        GetCapabilitiesResponse EndGetCapabilities(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetCertificateInformation", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCertificateInformationResponse1 GetCertificateInformation(GetCertificateInformationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetCertificateInformation", ReplyAction="*")]
        System.IAsyncResult BeginGetCertificateInformation(GetCertificateInformationRequest request, System.AsyncCallback callback, object asyncState);

        GetCertificateInformationResponse1 EndGetCertificateInformation(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetCertificates", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCertificatesResponse GetCertificates(GetCertificatesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetCertificates", ReplyAction="*")]
        System.IAsyncResult BeginGetCertificates(GetCertificatesRequest request, System.AsyncCallback callback, object asyncState);

        GetCertificatesResponse EndGetCertificates(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetCertificatesStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCertificatesStatusResponse GetCertificatesStatus(GetCertificatesStatusRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetCertificatesStatus", ReplyAction="*")]
        System.IAsyncResult BeginGetCertificatesStatus(GetCertificatesStatusRequest request, System.AsyncCallback callback, object asyncState);

        GetCertificatesStatusResponse EndGetCertificatesStatus(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetClientCertificateMode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetClientCertificateModeResponse GetClientCertificateMode(GetClientCertificateModeRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetClientCertificateMode", ReplyAction="*")]
        System.IAsyncResult BeginGetClientCertificateMode(GetClientCertificateModeRequest request, System.AsyncCallback callback, object asyncState);

        GetClientCertificateModeResponse EndGetClientCertificateMode(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetDNS", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetDNSResponse GetDNS(GetDNSRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetDNS", ReplyAction="*")]
        System.IAsyncResult BeginGetDNS(GetDNSRequest request, System.AsyncCallback callback, object asyncState);

        GetDNSResponse EndGetDNS(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetDPAddresses", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetDPAddressesResponse GetDPAddresses(GetDPAddressesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetDPAddresses", ReplyAction="*")]
        System.IAsyncResult BeginGetDPAddresses(GetDPAddressesRequest request, System.AsyncCallback callback, object asyncState);

        GetDPAddressesResponse EndGetDPAddresses(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetDeviceInformation", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetDeviceInformationResponse GetDeviceInformation(GetDeviceInformationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetDeviceInformation", ReplyAction="*")]
        System.IAsyncResult BeginGetDeviceInformation(GetDeviceInformationRequest request, System.AsyncCallback callback, object asyncState);

        GetDeviceInformationResponse EndGetDeviceInformation(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetDiscoveryMode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetDiscoveryModeResponse GetDiscoveryMode(GetDiscoveryModeRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetDiscoveryMode", ReplyAction="*")]
        System.IAsyncResult BeginGetDiscoveryMode(GetDiscoveryModeRequest request, System.AsyncCallback callback, object asyncState);

        GetDiscoveryModeResponse EndGetDiscoveryMode(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetDot11Capabilities", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetDot11CapabilitiesResponse1 GetDot11Capabilities(GetDot11CapabilitiesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetDot11Capabilities", ReplyAction="*")]
        System.IAsyncResult BeginGetDot11Capabilities(GetDot11CapabilitiesRequest request, System.AsyncCallback callback, object asyncState);

        GetDot11CapabilitiesResponse1 EndGetDot11Capabilities(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetDot11Status", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetDot11StatusResponse1 GetDot11Status(GetDot11StatusRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetDot11Status", ReplyAction="*")]
        System.IAsyncResult BeginGetDot11Status(GetDot11StatusRequest request, System.AsyncCallback callback, object asyncState);

        GetDot11StatusResponse1 EndGetDot11Status(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetDot1XConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetDot1XConfigurationResponse1 GetDot1XConfiguration(GetDot1XConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetDot1XConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetDot1XConfiguration(GetDot1XConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetDot1XConfigurationResponse1 EndGetDot1XConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetDot1XConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetDot1XConfigurationsResponse GetDot1XConfigurations(GetDot1XConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetDot1XConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetDot1XConfigurations(GetDot1XConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetDot1XConfigurationsResponse EndGetDot1XConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetDynamicDNS", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetDynamicDNSResponse GetDynamicDNS(GetDynamicDNSRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetDynamicDNS", ReplyAction="*")]
        System.IAsyncResult BeginGetDynamicDNS(GetDynamicDNSRequest request, System.AsyncCallback callback, object asyncState);

        GetDynamicDNSResponse EndGetDynamicDNS(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetEndpointReference", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetEndpointReferenceResponse GetEndpointReference(GetEndpointReferenceRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetEndpointReference", ReplyAction="*")]
        System.IAsyncResult BeginGetEndpointReference(GetEndpointReferenceRequest request, System.AsyncCallback callback, object asyncState);

        GetEndpointReferenceResponse EndGetEndpointReference(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetHostname", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetHostnameResponse GetHostname(GetHostnameRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetHostname", ReplyAction="*")]
        System.IAsyncResult BeginGetHostname(GetHostnameRequest request, System.AsyncCallback callback, object asyncState);

        GetHostnameResponse EndGetHostname(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetIPAddressFilter", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetIPAddressFilterResponse GetIPAddressFilter(GetIPAddressFilterRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetIPAddressFilter", ReplyAction="*")]
        System.IAsyncResult BeginGetIPAddressFilter(GetIPAddressFilterRequest request, System.AsyncCallback callback, object asyncState);

        GetIPAddressFilterResponse EndGetIPAddressFilter(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetNTP", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetNTPResponse GetNTP(GetNTPRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetNTP", ReplyAction="*")]
        System.IAsyncResult BeginGetNTP(GetNTPRequest request, System.AsyncCallback callback, object asyncState);

        GetNTPResponse EndGetNTP(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetNetworkDefaultGateway", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetNetworkDefaultGatewayResponse GetNetworkDefaultGateway(GetNetworkDefaultGatewayRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetNetworkDefaultGateway", ReplyAction="*")]
        System.IAsyncResult BeginGetNetworkDefaultGateway(GetNetworkDefaultGatewayRequest request, System.AsyncCallback callback, object asyncState);

        GetNetworkDefaultGatewayResponse EndGetNetworkDefaultGateway(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetNetworkInterfaces", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetNetworkInterfacesResponse GetNetworkInterfaces(GetNetworkInterfacesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetNetworkInterfaces", ReplyAction="*")]
        System.IAsyncResult BeginGetNetworkInterfaces(GetNetworkInterfacesRequest request, System.AsyncCallback callback, object asyncState);

        GetNetworkInterfacesResponse EndGetNetworkInterfaces(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetNetworkProtocols", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetNetworkProtocolsResponse GetNetworkProtocols(GetNetworkProtocolsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetNetworkProtocols", ReplyAction="*")]
        System.IAsyncResult BeginGetNetworkProtocols(GetNetworkProtocolsRequest request, System.AsyncCallback callback, object asyncState);

        GetNetworkProtocolsResponse EndGetNetworkProtocols(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetPkcs10Request", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetPkcs10RequestResponse GetPkcs10Request(GetPkcs10RequestRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetPkcs10Request", ReplyAction="*")]
        System.IAsyncResult BeginGetPkcs10Request(GetPkcs10RequestRequest request, System.AsyncCallback callback, object asyncState);

        GetPkcs10RequestResponse EndGetPkcs10Request(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetRelayOutputs", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetRelayOutputsResponse GetRelayOutputs(GetRelayOutputsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetRelayOutputs", ReplyAction="*")]
        System.IAsyncResult BeginGetRelayOutputs(GetRelayOutputsRequest request, System.AsyncCallback callback, object asyncState);

        GetRelayOutputsResponse EndGetRelayOutputs(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetRemoteDiscoveryMode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetRemoteDiscoveryModeResponse GetRemoteDiscoveryMode(GetRemoteDiscoveryModeRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetRemoteDiscoveryMode", ReplyAction="*")]
        System.IAsyncResult BeginGetRemoteDiscoveryMode(GetRemoteDiscoveryModeRequest request, System.AsyncCallback callback, object asyncState);

        GetRemoteDiscoveryModeResponse EndGetRemoteDiscoveryMode(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetRemoteUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetRemoteUserResponse GetRemoteUser(GetRemoteUserRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetRemoteUser", ReplyAction="*")]
        System.IAsyncResult BeginGetRemoteUser(GetRemoteUserRequest request, System.AsyncCallback callback, object asyncState);

        GetRemoteUserResponse EndGetRemoteUser(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetScopes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetScopesResponse GetScopes(GetScopesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetScopes", ReplyAction="*")]
        System.IAsyncResult BeginGetScopes(GetScopesRequest request, System.AsyncCallback callback, object asyncState);

        GetScopesResponse EndGetScopes(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetServiceCapabilities", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetServiceCapabilitiesResponse GetServiceCapabilities(GetServiceCapabilitiesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetServiceCapabilities", ReplyAction="*")]
        System.IAsyncResult BeginGetServiceCapabilities(GetServiceCapabilitiesRequest request, System.AsyncCallback callback, object asyncState);

        GetServiceCapabilitiesResponse EndGetServiceCapabilities(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetServices", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetServicesResponse GetServices(GetServicesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetServices", ReplyAction="*")]
        System.IAsyncResult BeginGetServices(GetServicesRequest request, System.AsyncCallback callback, object asyncState);

        GetServicesResponse EndGetServices(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetStorageConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetStorageConfigurationResponse1 GetStorageConfiguration(GetStorageConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetStorageConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetStorageConfiguration(GetStorageConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetStorageConfigurationResponse1 EndGetStorageConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetStorageConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetStorageConfigurationsResponse1 GetStorageConfigurations(GetStorageConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetStorageConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetStorageConfigurations(GetStorageConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetStorageConfigurationsResponse1 EndGetStorageConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetSystemBackup", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetSystemBackupResponse GetSystemBackup(GetSystemBackupRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetSystemBackup", ReplyAction="*")]
        System.IAsyncResult BeginGetSystemBackup(GetSystemBackupRequest request, System.AsyncCallback callback, object asyncState);

        GetSystemBackupResponse EndGetSystemBackup(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetSystemDateAndTime", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetSystemDateAndTimeResponse GetSystemDateAndTime(GetSystemDateAndTimeRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetSystemDateAndTime", ReplyAction="*")]
        System.IAsyncResult BeginGetSystemDateAndTime(GetSystemDateAndTimeRequest request, System.AsyncCallback callback, object asyncState);

        GetSystemDateAndTimeResponse EndGetSystemDateAndTime(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetSystemLog", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetSystemLogResponse GetSystemLog(GetSystemLogRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetSystemLog", ReplyAction="*")]
        System.IAsyncResult BeginGetSystemLog(GetSystemLogRequest request, System.AsyncCallback callback, object asyncState);

        GetSystemLogResponse EndGetSystemLog(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetSystemSupportInformation", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetSystemSupportInformationResponse GetSystemSupportInformation(GetSystemSupportInformationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetSystemSupportInformation", ReplyAction="*")]
        System.IAsyncResult BeginGetSystemSupportInformation(GetSystemSupportInformationRequest request, System.AsyncCallback callback, object asyncState);

        GetSystemSupportInformationResponse EndGetSystemSupportInformation(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetSystemUris", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetSystemUrisResponse1 GetSystemUris(GetSystemUrisRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetSystemUris", ReplyAction="*")]
        System.IAsyncResult BeginGetSystemUris(GetSystemUrisRequest request, System.AsyncCallback callback, object asyncState);

        GetSystemUrisResponse1 EndGetSystemUris(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetUsers", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetUsersResponse GetUsers(GetUsersRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetUsers", ReplyAction="*")]
        System.IAsyncResult BeginGetUsers(GetUsersRequest request, System.AsyncCallback callback, object asyncState);

        GetUsersResponse EndGetUsers(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetWsdlUrl", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetWsdlUrlResponse GetWsdlUrl(GetWsdlUrlRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetWsdlUrl", ReplyAction="*")]
        System.IAsyncResult BeginGetWsdlUrl(GetWsdlUrlRequest request, System.AsyncCallback callback, object asyncState);

        GetWsdlUrlResponse EndGetWsdlUrl(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetZeroConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetZeroConfigurationResponse GetZeroConfiguration(GetZeroConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetZeroConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetZeroConfiguration(GetZeroConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        GetZeroConfigurationResponse EndGetZeroConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/LoadCACertificates", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        LoadCACertificatesResponse1 LoadCACertificates(LoadCACertificatesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/LoadCACertificates", ReplyAction="*")]
        System.IAsyncResult BeginLoadCACertificates(LoadCACertificatesRequest request, System.AsyncCallback callback, object asyncState);

        LoadCACertificatesResponse1 EndLoadCACertificates(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/LoadCertificateWithPrivateKey", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        LoadCertificateWithPrivateKeyResponse1 LoadCertificateWithPrivateKey(LoadCertificateWithPrivateKeyRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/LoadCertificateWithPrivateKey", ReplyAction="*")]
        System.IAsyncResult BeginLoadCertificateWithPrivateKey(LoadCertificateWithPrivateKeyRequest request, System.AsyncCallback callback, object asyncState);

        LoadCertificateWithPrivateKeyResponse1 EndLoadCertificateWithPrivateKey(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/LoadCertificates", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        LoadCertificatesResponse LoadCertificates(LoadCertificatesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/LoadCertificates", ReplyAction="*")]
        System.IAsyncResult BeginLoadCertificates(LoadCertificatesRequest request, System.AsyncCallback callback, object asyncState);

        LoadCertificatesResponse EndLoadCertificates(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/RemoveIPAddressFilter", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemoveIPAddressFilterResponse RemoveIPAddressFilter(RemoveIPAddressFilterRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/RemoveIPAddressFilter", ReplyAction="*")]
        System.IAsyncResult BeginRemoveIPAddressFilter(RemoveIPAddressFilterRequest request, System.AsyncCallback callback, object asyncState);

        RemoveIPAddressFilterResponse EndRemoveIPAddressFilter(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/RemoveScopes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemoveScopesResponse RemoveScopes(RemoveScopesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/RemoveScopes", ReplyAction="*")]
        System.IAsyncResult BeginRemoveScopes(RemoveScopesRequest request, System.AsyncCallback callback, object asyncState);

        RemoveScopesResponse EndRemoveScopes(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/RestoreSystem", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RestoreSystemResponse RestoreSystem(RestoreSystemRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/RestoreSystem", ReplyAction="*")]
        System.IAsyncResult BeginRestoreSystem(RestoreSystemRequest request, System.AsyncCallback callback, object asyncState);

        RestoreSystemResponse EndRestoreSystem(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/ScanAvailableDot11Networks", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ScanAvailableDot11NetworksResponse ScanAvailableDot11Networks(ScanAvailableDot11NetworksRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/ScanAvailableDot11Networks", ReplyAction="*")]
        System.IAsyncResult BeginScanAvailableDot11Networks(ScanAvailableDot11NetworksRequest request, System.AsyncCallback callback, object asyncState);

        ScanAvailableDot11NetworksResponse EndScanAvailableDot11Networks(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SendAuxiliaryCommand", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SendAuxiliaryCommandResponse1 SendAuxiliaryCommand(SendAuxiliaryCommandRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SendAuxiliaryCommand", ReplyAction="*")]
        System.IAsyncResult BeginSendAuxiliaryCommand(SendAuxiliaryCommandRequest request, System.AsyncCallback callback, object asyncState);

        SendAuxiliaryCommandResponse1 EndSendAuxiliaryCommand(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetAccessPolicy", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetAccessPolicyResponse SetAccessPolicy(SetAccessPolicyRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetAccessPolicy", ReplyAction="*")]
        System.IAsyncResult BeginSetAccessPolicy(SetAccessPolicyRequest request, System.AsyncCallback callback, object asyncState);

        SetAccessPolicyResponse EndSetAccessPolicy(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetCertificatesStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetCertificatesStatusResponse SetCertificatesStatus(SetCertificatesStatusRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetCertificatesStatus", ReplyAction="*")]
        System.IAsyncResult BeginSetCertificatesStatus(SetCertificatesStatusRequest request, System.AsyncCallback callback, object asyncState);

        SetCertificatesStatusResponse EndSetCertificatesStatus(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetClientCertificateMode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetClientCertificateModeResponse SetClientCertificateMode(SetClientCertificateModeRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetClientCertificateMode", ReplyAction="*")]
        System.IAsyncResult BeginSetClientCertificateMode(SetClientCertificateModeRequest request, System.AsyncCallback callback, object asyncState);

        SetClientCertificateModeResponse EndSetClientCertificateMode(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetDNS", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetDNSResponse SetDNS(SetDNSRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetDNS", ReplyAction="*")]
        System.IAsyncResult BeginSetDNS(SetDNSRequest request, System.AsyncCallback callback, object asyncState);

        SetDNSResponse EndSetDNS(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetDPAddresses", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetDPAddressesResponse SetDPAddresses(SetDPAddressesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetDPAddresses", ReplyAction="*")]
        System.IAsyncResult BeginSetDPAddresses(SetDPAddressesRequest request, System.AsyncCallback callback, object asyncState);

        SetDPAddressesResponse EndSetDPAddresses(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetDiscoveryMode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetDiscoveryModeResponse SetDiscoveryMode(SetDiscoveryModeRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetDiscoveryMode", ReplyAction="*")]
        System.IAsyncResult BeginSetDiscoveryMode(SetDiscoveryModeRequest request, System.AsyncCallback callback, object asyncState);

        SetDiscoveryModeResponse EndSetDiscoveryMode(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetDot1XConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetDot1XConfigurationResponse1 SetDot1XConfiguration(SetDot1XConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetDot1XConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetDot1XConfiguration(SetDot1XConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetDot1XConfigurationResponse1 EndSetDot1XConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetDynamicDNS", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetDynamicDNSResponse SetDynamicDNS(SetDynamicDNSRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetDynamicDNS", ReplyAction="*")]
        System.IAsyncResult BeginSetDynamicDNS(SetDynamicDNSRequest request, System.AsyncCallback callback, object asyncState);

        SetDynamicDNSResponse EndSetDynamicDNS(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetHostname", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetHostnameResponse SetHostname(SetHostnameRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetHostname", ReplyAction="*")]
        System.IAsyncResult BeginSetHostname(SetHostnameRequest request, System.AsyncCallback callback, object asyncState);

        SetHostnameResponse EndSetHostname(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetHostnameFromDHCP", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetHostnameFromDHCPResponse SetHostnameFromDHCP(SetHostnameFromDHCPRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetHostnameFromDHCP", ReplyAction="*")]
        System.IAsyncResult BeginSetHostnameFromDHCP(SetHostnameFromDHCPRequest request, System.AsyncCallback callback, object asyncState);

        SetHostnameFromDHCPResponse EndSetHostnameFromDHCP(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetIPAddressFilter", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetIPAddressFilterResponse SetIPAddressFilter(SetIPAddressFilterRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetIPAddressFilter", ReplyAction="*")]
        System.IAsyncResult BeginSetIPAddressFilter(SetIPAddressFilterRequest request, System.AsyncCallback callback, object asyncState);

        SetIPAddressFilterResponse EndSetIPAddressFilter(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetNTP", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetNTPResponse SetNTP(SetNTPRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetNTP", ReplyAction="*")]
        System.IAsyncResult BeginSetNTP(SetNTPRequest request, System.AsyncCallback callback, object asyncState);

        SetNTPResponse EndSetNTP(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetNetworkDefaultGateway", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetNetworkDefaultGatewayResponse SetNetworkDefaultGateway(SetNetworkDefaultGatewayRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetNetworkDefaultGateway", ReplyAction="*")]
        System.IAsyncResult BeginSetNetworkDefaultGateway(SetNetworkDefaultGatewayRequest request, System.AsyncCallback callback, object asyncState);

        SetNetworkDefaultGatewayResponse EndSetNetworkDefaultGateway(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetNetworkInterfaces", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetNetworkInterfacesResponse SetNetworkInterfaces(SetNetworkInterfacesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetNetworkInterfaces", ReplyAction="*")]
        System.IAsyncResult BeginSetNetworkInterfaces(SetNetworkInterfacesRequest request, System.AsyncCallback callback, object asyncState);

        SetNetworkInterfacesResponse EndSetNetworkInterfaces(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetNetworkProtocols", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetNetworkProtocolsResponse SetNetworkProtocols(SetNetworkProtocolsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetNetworkProtocols", ReplyAction="*")]
        System.IAsyncResult BeginSetNetworkProtocols(SetNetworkProtocolsRequest request, System.AsyncCallback callback, object asyncState);

        SetNetworkProtocolsResponse EndSetNetworkProtocols(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetRelayOutputSettings", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetRelayOutputSettingsResponse1 SetRelayOutputSettings(SetRelayOutputSettingsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetRelayOutputSettings", ReplyAction="*")]
        System.IAsyncResult BeginSetRelayOutputSettings(SetRelayOutputSettingsRequest request, System.AsyncCallback callback, object asyncState);

        SetRelayOutputSettingsResponse1 EndSetRelayOutputSettings(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetRelayOutputState", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetRelayOutputStateResponse1 SetRelayOutputState(SetRelayOutputStateRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetRelayOutputState", ReplyAction="*")]
        System.IAsyncResult BeginSetRelayOutputState(SetRelayOutputStateRequest request, System.AsyncCallback callback, object asyncState);

        SetRelayOutputStateResponse1 EndSetRelayOutputState(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetRemoteDiscoveryMode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetRemoteDiscoveryModeResponse SetRemoteDiscoveryMode(SetRemoteDiscoveryModeRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetRemoteDiscoveryMode", ReplyAction="*")]
        System.IAsyncResult BeginSetRemoteDiscoveryMode(SetRemoteDiscoveryModeRequest request, System.AsyncCallback callback, object asyncState);

        SetRemoteDiscoveryModeResponse EndSetRemoteDiscoveryMode(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetRemoteUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetRemoteUserResponse SetRemoteUser(SetRemoteUserRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetRemoteUser", ReplyAction="*")]
        System.IAsyncResult BeginSetRemoteUser(SetRemoteUserRequest request, System.AsyncCallback callback, object asyncState);

        SetRemoteUserResponse EndSetRemoteUser(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetScopes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetScopesResponse SetScopes(SetScopesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetScopes", ReplyAction="*")]
        System.IAsyncResult BeginSetScopes(SetScopesRequest request, System.AsyncCallback callback, object asyncState);

        SetScopesResponse EndSetScopes(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetStorageConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetStorageConfigurationResponse1 SetStorageConfiguration(SetStorageConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetStorageConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetStorageConfiguration(SetStorageConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetStorageConfigurationResponse1 EndSetStorageConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetSystemDateAndTime", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetSystemDateAndTimeResponse SetSystemDateAndTime(SetSystemDateAndTimeRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetSystemDateAndTime", ReplyAction="*")]
        System.IAsyncResult BeginSetSystemDateAndTime(SetSystemDateAndTimeRequest request, System.AsyncCallback callback, object asyncState);

        SetSystemDateAndTimeResponse EndSetSystemDateAndTime(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetSystemFactoryDefault", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetSystemFactoryDefaultResponse SetSystemFactoryDefault(SetSystemFactoryDefaultRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetSystemFactoryDefault", ReplyAction="*")]
        System.IAsyncResult BeginSetSystemFactoryDefault(SetSystemFactoryDefaultRequest request, System.AsyncCallback callback, object asyncState);

        SetSystemFactoryDefaultResponse EndSetSystemFactoryDefault(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetUserResponse SetUser(SetUserRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetUser", ReplyAction="*")]
        System.IAsyncResult BeginSetUser(SetUserRequest request, System.AsyncCallback callback, object asyncState);

        SetUserResponse EndSetUser(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetZeroConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetZeroConfigurationResponse SetZeroConfiguration(SetZeroConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetZeroConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetZeroConfiguration(SetZeroConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetZeroConfigurationResponse EndSetZeroConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/StartFirmwareUpgrade", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        StartFirmwareUpgradeResponse1 StartFirmwareUpgrade(StartFirmwareUpgradeRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/StartFirmwareUpgrade", ReplyAction="*")]
        System.IAsyncResult BeginStartFirmwareUpgrade(StartFirmwareUpgradeRequest request, System.AsyncCallback callback, object asyncState);

        StartFirmwareUpgradeResponse1 EndStartFirmwareUpgrade(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/StartSystemRestore", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        StartSystemRestoreResponse1 StartSystemRestore(StartSystemRestoreRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/StartSystemRestore", ReplyAction="*")]
        System.IAsyncResult BeginStartSystemRestore(StartSystemRestoreRequest request, System.AsyncCallback callback, object asyncState);

        StartSystemRestoreResponse1 EndStartSystemRestore(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SystemReboot", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SystemRebootResponse SystemReboot(SystemRebootRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SystemReboot", ReplyAction="*")]
        System.IAsyncResult BeginSystemReboot(SystemRebootRequest request, System.AsyncCallback callback, object asyncState);

        SystemRebootResponse EndSystemReboot(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/UpgradeSystemFirmware", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        UpgradeSystemFirmwareResponse UpgradeSystemFirmware(UpgradeSystemFirmwareRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/UpgradeSystemFirmware", ReplyAction="*")]
        System.IAsyncResult BeginUpgradeSystemFirmware(UpgradeSystemFirmwareRequest request, System.AsyncCallback callback, object asyncState);

        UpgradeSystemFirmwareResponse EndUpgradeSystemFirmware(System.IAsyncResult result);

    }

    public interface DeviceChannel : Device, System.ServiceModel.IClientChannel { }

    public partial class DeviceClient : System.ServiceModel.ClientBase<Device>, Device
    {
        public DeviceClient() { }
        public DeviceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public AddIPAddressFilterResponse AddIPAddressFilter(AddIPAddressFilterRequest request) { return base.Channel.AddIPAddressFilter(request); }
        public System.IAsyncResult BeginAddIPAddressFilter(AddIPAddressFilterRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginAddIPAddressFilter(request, callback, asyncState); }
        public AddIPAddressFilterResponse EndAddIPAddressFilter(System.IAsyncResult result) { return base.Channel.EndAddIPAddressFilter(result); }
        public AddScopesResponse AddScopes(AddScopesRequest request) { return base.Channel.AddScopes(request); }
        public System.IAsyncResult BeginAddScopes(AddScopesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginAddScopes(request, callback, asyncState); }
        public AddScopesResponse EndAddScopes(System.IAsyncResult result) { return base.Channel.EndAddScopes(result); }
        public CreateCertificateResponse CreateCertificate(CreateCertificateRequest request) { return base.Channel.CreateCertificate(request); }
        public System.IAsyncResult BeginCreateCertificate(CreateCertificateRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginCreateCertificate(request, callback, asyncState); }
        public CreateCertificateResponse EndCreateCertificate(System.IAsyncResult result) { return base.Channel.EndCreateCertificate(result); }
        public CreateDot1XConfigurationResponse1 CreateDot1XConfiguration(CreateDot1XConfigurationRequest request) { return base.Channel.CreateDot1XConfiguration(request); }
        public System.IAsyncResult BeginCreateDot1XConfiguration(CreateDot1XConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginCreateDot1XConfiguration(request, callback, asyncState); }
        public CreateDot1XConfigurationResponse1 EndCreateDot1XConfiguration(System.IAsyncResult result) { return base.Channel.EndCreateDot1XConfiguration(result); }
        public CreateStorageConfigurationResponse1 CreateStorageConfiguration(CreateStorageConfigurationRequest request) { return base.Channel.CreateStorageConfiguration(request); }
        public System.IAsyncResult BeginCreateStorageConfiguration(CreateStorageConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginCreateStorageConfiguration(request, callback, asyncState); }
        public CreateStorageConfigurationResponse1 EndCreateStorageConfiguration(System.IAsyncResult result) { return base.Channel.EndCreateStorageConfiguration(result); }
        public CreateUsersResponse CreateUsers(CreateUsersRequest request) { return base.Channel.CreateUsers(request); }
        public System.IAsyncResult BeginCreateUsers(CreateUsersRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginCreateUsers(request, callback, asyncState); }
        public CreateUsersResponse EndCreateUsers(System.IAsyncResult result) { return base.Channel.EndCreateUsers(result); }
        DeleteCertificatesResponse Device.DeleteCertificates(DeleteCertificatesRequest request) { return base.Channel.DeleteCertificates(request); }
        System.IAsyncResult Device.BeginDeleteCertificates(DeleteCertificatesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginDeleteCertificates(request, callback, asyncState); }
        DeleteCertificatesResponse Device.EndDeleteCertificates(System.IAsyncResult result) { return base.Channel.EndDeleteCertificates(result); }
        public DeleteCertificatesResponse DeleteCertificates(string[] CertificateID) { return ((Device)this).DeleteCertificates(new DeleteCertificatesRequest(CertificateID)); }
        public System.IAsyncResult BeginDeleteCertificates(string[] CertificateID, System.AsyncCallback callback, object asyncState) { return ((Device)this).BeginDeleteCertificates(new DeleteCertificatesRequest(CertificateID), callback, asyncState); }
        public DeleteCertificatesResponse EndDeleteCertificates(System.IAsyncResult result) { return ((Device)this).EndDeleteCertificates(result); }
        public DeleteDot1XConfigurationResponse1 DeleteDot1XConfiguration(DeleteDot1XConfigurationRequest request) { return base.Channel.DeleteDot1XConfiguration(request); }
        public System.IAsyncResult BeginDeleteDot1XConfiguration(DeleteDot1XConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginDeleteDot1XConfiguration(request, callback, asyncState); }
        public DeleteDot1XConfigurationResponse1 EndDeleteDot1XConfiguration(System.IAsyncResult result) { return base.Channel.EndDeleteDot1XConfiguration(result); }
        public DeleteStorageConfigurationResponse1 DeleteStorageConfiguration(DeleteStorageConfigurationRequest request) { return base.Channel.DeleteStorageConfiguration(request); }
        public System.IAsyncResult BeginDeleteStorageConfiguration(DeleteStorageConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginDeleteStorageConfiguration(request, callback, asyncState); }
        public DeleteStorageConfigurationResponse1 EndDeleteStorageConfiguration(System.IAsyncResult result) { return base.Channel.EndDeleteStorageConfiguration(result); }
        public DeleteUsersResponse DeleteUsers(DeleteUsersRequest request) { return base.Channel.DeleteUsers(request); }
        public System.IAsyncResult BeginDeleteUsers(DeleteUsersRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginDeleteUsers(request, callback, asyncState); }
        public DeleteUsersResponse EndDeleteUsers(System.IAsyncResult result) { return base.Channel.EndDeleteUsers(result); }
        public GetAccessPolicyResponse GetAccessPolicy(GetAccessPolicyRequest request) { return base.Channel.GetAccessPolicy(request); }
        public System.IAsyncResult BeginGetAccessPolicy(GetAccessPolicyRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAccessPolicy(request, callback, asyncState); }
        public GetAccessPolicyResponse EndGetAccessPolicy(System.IAsyncResult result) { return base.Channel.EndGetAccessPolicy(result); }
        public GetCACertificatesResponse GetCACertificates(GetCACertificatesRequest request) { return base.Channel.GetCACertificates(request); }
        public System.IAsyncResult BeginGetCACertificates(GetCACertificatesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCACertificates(request, callback, asyncState); }
        public GetCACertificatesResponse EndGetCACertificates(System.IAsyncResult result) { return base.Channel.EndGetCACertificates(result); }
        public GetCapabilitiesResponse GetCapabilities(GetCapabilitiesRequest request) { return base.Channel.GetCapabilities(request); }
        public System.IAsyncResult BeginGetCapabilities(GetCapabilitiesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCapabilities(request, callback, asyncState); }
        public GetCapabilitiesResponse EndGetCapabilities(System.IAsyncResult result) { return base.Channel.EndGetCapabilities(result); }
        public GetCertificateInformationResponse1 GetCertificateInformation(GetCertificateInformationRequest request) { return base.Channel.GetCertificateInformation(request); }
        public System.IAsyncResult BeginGetCertificateInformation(GetCertificateInformationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCertificateInformation(request, callback, asyncState); }
        public GetCertificateInformationResponse1 EndGetCertificateInformation(System.IAsyncResult result) { return base.Channel.EndGetCertificateInformation(result); }
        GetCertificatesResponse Device.GetCertificates(GetCertificatesRequest request) { return base.Channel.GetCertificates(request); }
        System.IAsyncResult Device.BeginGetCertificates(GetCertificatesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCertificates(request, callback, asyncState); }
        GetCertificatesResponse Device.EndGetCertificates(System.IAsyncResult result) { return base.Channel.EndGetCertificates(result); }
        public Certificate[] GetCertificates(GetCertificates Certificate) { return ((Device)this).GetCertificates(new GetCertificatesRequest(Certificate)).NvtCertificate; }
        public System.IAsyncResult BeginGetCertificates(GetCertificates Certificate, System.AsyncCallback callback, object asyncState) { return ((Device)this).BeginGetCertificates(new GetCertificatesRequest(Certificate), callback, asyncState); }
        public Certificate[] EndGetCertificates(System.IAsyncResult result) { return ((Device)this).EndGetCertificates(result).NvtCertificate; }
        GetCertificatesStatusResponse Device.GetCertificatesStatus(GetCertificatesStatusRequest request) { return base.Channel.GetCertificatesStatus(request); }
        System.IAsyncResult Device.BeginGetCertificatesStatus(GetCertificatesStatusRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCertificatesStatus(request, callback, asyncState); }
        GetCertificatesStatusResponse Device.EndGetCertificatesStatus(System.IAsyncResult result) { return base.Channel.EndGetCertificatesStatus(result); }
        public CertificateStatus[] GetCertificatesStatus() { return ((Device)this).GetCertificatesStatus(new GetCertificatesStatusRequest()).CertificateStatus; }
        public System.IAsyncResult BeginGetCertificatesStatus(System.AsyncCallback callback, object asyncState) { return ((Device)this).BeginGetCertificatesStatus(new GetCertificatesStatusRequest(), callback, asyncState); }
        public CertificateStatus[] EndGetCertificatesStatus(System.IAsyncResult result) { return ((Device)this).EndGetCertificatesStatus(result).CertificateStatus; }
        GetClientCertificateModeResponse Device.GetClientCertificateMode(GetClientCertificateModeRequest request) { return base.Channel.GetClientCertificateMode(request); }
        System.IAsyncResult Device.BeginGetClientCertificateMode(GetClientCertificateModeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetClientCertificateMode(request, callback, asyncState); }
        GetClientCertificateModeResponse Device.EndGetClientCertificateMode(System.IAsyncResult result) { return base.Channel.EndGetClientCertificateMode(result); }
        public GetClientCertificateModeResponse GetClientCertificateMode() { return ((Device)this).GetClientCertificateMode(new GetClientCertificateModeRequest()); }
        public System.IAsyncResult BeginGetClientCertificateMode(System.AsyncCallback callback, object asyncState) { return ((Device)this).BeginGetClientCertificateMode(new GetClientCertificateModeRequest(), callback, asyncState); }
        public GetClientCertificateModeResponse EndGetClientCertificateMode(System.IAsyncResult result) { return ((Device)this).EndGetClientCertificateMode(result); }
        public GetDNSResponse GetDNS(GetDNSRequest request) { return base.Channel.GetDNS(request); }
        public System.IAsyncResult BeginGetDNS(GetDNSRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetDNS(request, callback, asyncState); }
        public GetDNSResponse EndGetDNS(System.IAsyncResult result) { return base.Channel.EndGetDNS(result); }
        public GetDPAddressesResponse GetDPAddresses(GetDPAddressesRequest request) { return base.Channel.GetDPAddresses(request); }
        public System.IAsyncResult BeginGetDPAddresses(GetDPAddressesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetDPAddresses(request, callback, asyncState); }
        public GetDPAddressesResponse EndGetDPAddresses(System.IAsyncResult result) { return base.Channel.EndGetDPAddresses(result); }
        public GetDeviceInformationResponse GetDeviceInformation(GetDeviceInformationRequest request) { return base.Channel.GetDeviceInformation(request); }
        public System.IAsyncResult BeginGetDeviceInformation(GetDeviceInformationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetDeviceInformation(request, callback, asyncState); }
        public GetDeviceInformationResponse EndGetDeviceInformation(System.IAsyncResult result) { return base.Channel.EndGetDeviceInformation(result); }
        public GetDiscoveryModeResponse GetDiscoveryMode(GetDiscoveryModeRequest request) { return base.Channel.GetDiscoveryMode(request); }
        public System.IAsyncResult BeginGetDiscoveryMode(GetDiscoveryModeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetDiscoveryMode(request, callback, asyncState); }
        public GetDiscoveryModeResponse EndGetDiscoveryMode(System.IAsyncResult result) { return base.Channel.EndGetDiscoveryMode(result); }
        public GetDot11CapabilitiesResponse1 GetDot11Capabilities(GetDot11CapabilitiesRequest request) { return base.Channel.GetDot11Capabilities(request); }
        public System.IAsyncResult BeginGetDot11Capabilities(GetDot11CapabilitiesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetDot11Capabilities(request, callback, asyncState); }
        public GetDot11CapabilitiesResponse1 EndGetDot11Capabilities(System.IAsyncResult result) { return base.Channel.EndGetDot11Capabilities(result); }
        public GetDot11StatusResponse1 GetDot11Status(GetDot11StatusRequest request) { return base.Channel.GetDot11Status(request); }
        public System.IAsyncResult BeginGetDot11Status(GetDot11StatusRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetDot11Status(request, callback, asyncState); }
        public GetDot11StatusResponse1 EndGetDot11Status(System.IAsyncResult result) { return base.Channel.EndGetDot11Status(result); }
        public GetDot1XConfigurationResponse1 GetDot1XConfiguration(GetDot1XConfigurationRequest request) { return base.Channel.GetDot1XConfiguration(request); }
        public System.IAsyncResult BeginGetDot1XConfiguration(GetDot1XConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetDot1XConfiguration(request, callback, asyncState); }
        public GetDot1XConfigurationResponse1 EndGetDot1XConfiguration(System.IAsyncResult result) { return base.Channel.EndGetDot1XConfiguration(result); }
        public GetDot1XConfigurationsResponse GetDot1XConfigurations(GetDot1XConfigurationsRequest request) { return base.Channel.GetDot1XConfigurations(request); }
        public System.IAsyncResult BeginGetDot1XConfigurations(GetDot1XConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetDot1XConfigurations(request, callback, asyncState); }
        public GetDot1XConfigurationsResponse EndGetDot1XConfigurations(System.IAsyncResult result) { return base.Channel.EndGetDot1XConfigurations(result); }
        public GetDynamicDNSResponse GetDynamicDNS(GetDynamicDNSRequest request) { return base.Channel.GetDynamicDNS(request); }
        public System.IAsyncResult BeginGetDynamicDNS(GetDynamicDNSRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetDynamicDNS(request, callback, asyncState); }
        public GetDynamicDNSResponse EndGetDynamicDNS(System.IAsyncResult result) { return base.Channel.EndGetDynamicDNS(result); }
        public GetEndpointReferenceResponse GetEndpointReference(GetEndpointReferenceRequest request) { return base.Channel.GetEndpointReference(request); }
        public System.IAsyncResult BeginGetEndpointReference(GetEndpointReferenceRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetEndpointReference(request, callback, asyncState); }
        public GetEndpointReferenceResponse EndGetEndpointReference(System.IAsyncResult result) { return base.Channel.EndGetEndpointReference(result); }
        public GetHostnameResponse GetHostname(GetHostnameRequest request) { return base.Channel.GetHostname(request); }
        public System.IAsyncResult BeginGetHostname(GetHostnameRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetHostname(request, callback, asyncState); }
        public GetHostnameResponse EndGetHostname(System.IAsyncResult result) { return base.Channel.EndGetHostname(result); }
        public GetIPAddressFilterResponse GetIPAddressFilter(GetIPAddressFilterRequest request) { return base.Channel.GetIPAddressFilter(request); }
        public System.IAsyncResult BeginGetIPAddressFilter(GetIPAddressFilterRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetIPAddressFilter(request, callback, asyncState); }
        public GetIPAddressFilterResponse EndGetIPAddressFilter(System.IAsyncResult result) { return base.Channel.EndGetIPAddressFilter(result); }
        public GetNTPResponse GetNTP(GetNTPRequest request) { return base.Channel.GetNTP(request); }
        public System.IAsyncResult BeginGetNTP(GetNTPRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetNTP(request, callback, asyncState); }
        public GetNTPResponse EndGetNTP(System.IAsyncResult result) { return base.Channel.EndGetNTP(result); }
        public GetNetworkDefaultGatewayResponse GetNetworkDefaultGateway(GetNetworkDefaultGatewayRequest request) { return base.Channel.GetNetworkDefaultGateway(request); }
        public System.IAsyncResult BeginGetNetworkDefaultGateway(GetNetworkDefaultGatewayRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetNetworkDefaultGateway(request, callback, asyncState); }
        public GetNetworkDefaultGatewayResponse EndGetNetworkDefaultGateway(System.IAsyncResult result) { return base.Channel.EndGetNetworkDefaultGateway(result); }
        public GetNetworkInterfacesResponse GetNetworkInterfaces(GetNetworkInterfacesRequest request) { return base.Channel.GetNetworkInterfaces(request); }
        public System.IAsyncResult BeginGetNetworkInterfaces(GetNetworkInterfacesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetNetworkInterfaces(request, callback, asyncState); }
        public GetNetworkInterfacesResponse EndGetNetworkInterfaces(System.IAsyncResult result) { return base.Channel.EndGetNetworkInterfaces(result); }
        public GetNetworkProtocolsResponse GetNetworkProtocols(GetNetworkProtocolsRequest request) { return base.Channel.GetNetworkProtocols(request); }
        public System.IAsyncResult BeginGetNetworkProtocols(GetNetworkProtocolsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetNetworkProtocols(request, callback, asyncState); }
        public GetNetworkProtocolsResponse EndGetNetworkProtocols(System.IAsyncResult result) { return base.Channel.EndGetNetworkProtocols(result); }
        GetPkcs10RequestResponse Device.GetPkcs10Request(GetPkcs10RequestRequest request) { return base.Channel.GetPkcs10Request(request); }
        System.IAsyncResult Device.BeginGetPkcs10Request(GetPkcs10RequestRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetPkcs10Request(request, callback, asyncState); }
        GetPkcs10RequestResponse Device.EndGetPkcs10Request(System.IAsyncResult result) { return base.Channel.EndGetPkcs10Request(result); }
        public GetPkcs10RequestResponse GetPkcs10Request(string CertificateID, string Subject, BinaryData Attributes) { return ((Device)this).GetPkcs10Request(new GetPkcs10RequestRequest(CertificateID, Subject, Attributes)); }
        public System.IAsyncResult BeginGetPkcs10Request(string CertificateID, string Subject, BinaryData Attributes, System.AsyncCallback callback, object asyncState) { return ((Device)this).BeginGetPkcs10Request(new GetPkcs10RequestRequest(CertificateID, Subject, Attributes), callback, asyncState); }
        public GetPkcs10RequestResponse EndGetPkcs10Request(System.IAsyncResult result) { return ((Device)this).EndGetPkcs10Request(result); }
        GetRelayOutputsResponse Device.GetRelayOutputs(GetRelayOutputsRequest request) { return base.Channel.GetRelayOutputs(request); }
        System.IAsyncResult Device.BeginGetRelayOutputs(GetRelayOutputsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetRelayOutputs(request, callback, asyncState); }
        GetRelayOutputsResponse Device.EndGetRelayOutputs(System.IAsyncResult result) { return base.Channel.EndGetRelayOutputs(result); }
        public RelayOutput[] GetRelayOutputs() { return ((Device)this).GetRelayOutputs(new GetRelayOutputsRequest()).RelayOutputs; }
        public System.IAsyncResult BeginGetRelayOutputs(System.AsyncCallback callback, object asyncState) { return ((Device)this).BeginGetRelayOutputs(new GetRelayOutputsRequest(), callback, asyncState); }
        public RelayOutput[] EndGetRelayOutputs(System.IAsyncResult result) { return ((Device)this).EndGetRelayOutputs(result).RelayOutputs; }
        public GetRemoteDiscoveryModeResponse GetRemoteDiscoveryMode(GetRemoteDiscoveryModeRequest request) { return base.Channel.GetRemoteDiscoveryMode(request); }
        public System.IAsyncResult BeginGetRemoteDiscoveryMode(GetRemoteDiscoveryModeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetRemoteDiscoveryMode(request, callback, asyncState); }
        public GetRemoteDiscoveryModeResponse EndGetRemoteDiscoveryMode(System.IAsyncResult result) { return base.Channel.EndGetRemoteDiscoveryMode(result); }
        public GetRemoteUserResponse GetRemoteUser(GetRemoteUserRequest request) { return base.Channel.GetRemoteUser(request); }
        public System.IAsyncResult BeginGetRemoteUser(GetRemoteUserRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetRemoteUser(request, callback, asyncState); }
        public GetRemoteUserResponse EndGetRemoteUser(System.IAsyncResult result) { return base.Channel.EndGetRemoteUser(result); }
        public GetScopesResponse GetScopes(GetScopesRequest request) { return base.Channel.GetScopes(request); }
        public System.IAsyncResult BeginGetScopes(GetScopesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetScopes(request, callback, asyncState); }
        public GetScopesResponse EndGetScopes(System.IAsyncResult result) { return base.Channel.EndGetScopes(result); }
        public GetServiceCapabilitiesResponse GetServiceCapabilities(GetServiceCapabilitiesRequest request) { return base.Channel.GetServiceCapabilities(request); }
        public System.IAsyncResult BeginGetServiceCapabilities(GetServiceCapabilitiesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetServiceCapabilities(request, callback, asyncState); }
        public GetServiceCapabilitiesResponse EndGetServiceCapabilities(System.IAsyncResult result) { return base.Channel.EndGetServiceCapabilities(result); }
        public GetServicesResponse GetServices(GetServicesRequest request) { return base.Channel.GetServices(request); }
        public System.IAsyncResult BeginGetServices(GetServicesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetServices(request, callback, asyncState); }
        public GetServicesResponse EndGetServices(System.IAsyncResult result) { return base.Channel.EndGetServices(result); }
        public GetStorageConfigurationResponse1 GetStorageConfiguration(GetStorageConfigurationRequest request) { return base.Channel.GetStorageConfiguration(request); }
        public System.IAsyncResult BeginGetStorageConfiguration(GetStorageConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetStorageConfiguration(request, callback, asyncState); }
        public GetStorageConfigurationResponse1 EndGetStorageConfiguration(System.IAsyncResult result) { return base.Channel.EndGetStorageConfiguration(result); }
        public GetStorageConfigurationsResponse1 GetStorageConfigurations(GetStorageConfigurationsRequest request) { return base.Channel.GetStorageConfigurations(request); }
        public System.IAsyncResult BeginGetStorageConfigurations(GetStorageConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetStorageConfigurations(request, callback, asyncState); }
        public GetStorageConfigurationsResponse1 EndGetStorageConfigurations(System.IAsyncResult result) { return base.Channel.EndGetStorageConfigurations(result); }
        public GetSystemBackupResponse GetSystemBackup(GetSystemBackupRequest request) { return base.Channel.GetSystemBackup(request); }
        public System.IAsyncResult BeginGetSystemBackup(GetSystemBackupRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetSystemBackup(request, callback, asyncState); }
        public GetSystemBackupResponse EndGetSystemBackup(System.IAsyncResult result) { return base.Channel.EndGetSystemBackup(result); }
        public GetSystemDateAndTimeResponse GetSystemDateAndTime(GetSystemDateAndTimeRequest request) { return base.Channel.GetSystemDateAndTime(request); }
        public System.IAsyncResult BeginGetSystemDateAndTime(GetSystemDateAndTimeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetSystemDateAndTime(request, callback, asyncState); }
        public GetSystemDateAndTimeResponse EndGetSystemDateAndTime(System.IAsyncResult result) { return base.Channel.EndGetSystemDateAndTime(result); }
        public GetSystemLogResponse GetSystemLog(GetSystemLogRequest request) { return base.Channel.GetSystemLog(request); }
        public System.IAsyncResult BeginGetSystemLog(GetSystemLogRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetSystemLog(request, callback, asyncState); }
        public GetSystemLogResponse EndGetSystemLog(System.IAsyncResult result) { return base.Channel.EndGetSystemLog(result); }
        public GetSystemSupportInformationResponse GetSystemSupportInformation(GetSystemSupportInformationRequest request) { return base.Channel.GetSystemSupportInformation(request); }
        public System.IAsyncResult BeginGetSystemSupportInformation(GetSystemSupportInformationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetSystemSupportInformation(request, callback, asyncState); }
        public GetSystemSupportInformationResponse EndGetSystemSupportInformation(System.IAsyncResult result) { return base.Channel.EndGetSystemSupportInformation(result); }
        public GetSystemUrisResponse1 GetSystemUris(GetSystemUrisRequest request) { return base.Channel.GetSystemUris(request); }
        public System.IAsyncResult BeginGetSystemUris(GetSystemUrisRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetSystemUris(request, callback, asyncState); }
        public GetSystemUrisResponse1 EndGetSystemUris(System.IAsyncResult result) { return base.Channel.EndGetSystemUris(result); }
        public GetUsersResponse GetUsers(GetUsersRequest request) { return base.Channel.GetUsers(request); }
        public System.IAsyncResult BeginGetUsers(GetUsersRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetUsers(request, callback, asyncState); }
        public GetUsersResponse EndGetUsers(System.IAsyncResult result) { return base.Channel.EndGetUsers(result); }
        public GetWsdlUrlResponse GetWsdlUrl(GetWsdlUrlRequest request) { return base.Channel.GetWsdlUrl(request); }
        public System.IAsyncResult BeginGetWsdlUrl(GetWsdlUrlRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetWsdlUrl(request, callback, asyncState); }
        public GetWsdlUrlResponse EndGetWsdlUrl(System.IAsyncResult result) { return base.Channel.EndGetWsdlUrl(result); }
        public GetZeroConfigurationResponse GetZeroConfiguration(GetZeroConfigurationRequest request) { return base.Channel.GetZeroConfiguration(request); }
        public System.IAsyncResult BeginGetZeroConfiguration(GetZeroConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetZeroConfiguration(request, callback, asyncState); }
        public GetZeroConfigurationResponse EndGetZeroConfiguration(System.IAsyncResult result) { return base.Channel.EndGetZeroConfiguration(result); }
        public LoadCACertificatesResponse1 LoadCACertificates(LoadCACertificatesRequest request) { return base.Channel.LoadCACertificates(request); }
        public System.IAsyncResult BeginLoadCACertificates(LoadCACertificatesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginLoadCACertificates(request, callback, asyncState); }
        public LoadCACertificatesResponse1 EndLoadCACertificates(System.IAsyncResult result) { return base.Channel.EndLoadCACertificates(result); }
        public LoadCertificateWithPrivateKeyResponse1 LoadCertificateWithPrivateKey(LoadCertificateWithPrivateKeyRequest request) { return base.Channel.LoadCertificateWithPrivateKey(request); }
        public System.IAsyncResult BeginLoadCertificateWithPrivateKey(LoadCertificateWithPrivateKeyRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginLoadCertificateWithPrivateKey(request, callback, asyncState); }
        public LoadCertificateWithPrivateKeyResponse1 EndLoadCertificateWithPrivateKey(System.IAsyncResult result) { return base.Channel.EndLoadCertificateWithPrivateKey(result); }
        LoadCertificatesResponse Device.LoadCertificates(LoadCertificatesRequest request) { return base.Channel.LoadCertificates(request); }
        System.IAsyncResult Device.BeginLoadCertificates(LoadCertificatesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginLoadCertificates(request, callback, asyncState); }
        LoadCertificatesResponse Device.EndLoadCertificates(System.IAsyncResult result) { return base.Channel.EndLoadCertificates(result); }
        public LoadCertificatesResponse LoadCertificates(Certificate[] NVTCertificate) { return ((Device)this).LoadCertificates(new LoadCertificatesRequest(NVTCertificate)); }
        public System.IAsyncResult BeginLoadCertificates(Certificate[] NVTCertificate, System.AsyncCallback callback, object asyncState) { return ((Device)this).BeginLoadCertificates(new LoadCertificatesRequest(NVTCertificate), callback, asyncState); }
        public LoadCertificatesResponse EndLoadCertificates(System.IAsyncResult result) { return ((Device)this).EndLoadCertificates(result); }
        public RemoveIPAddressFilterResponse RemoveIPAddressFilter(RemoveIPAddressFilterRequest request) { return base.Channel.RemoveIPAddressFilter(request); }
        public System.IAsyncResult BeginRemoveIPAddressFilter(RemoveIPAddressFilterRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemoveIPAddressFilter(request, callback, asyncState); }
        public RemoveIPAddressFilterResponse EndRemoveIPAddressFilter(System.IAsyncResult result) { return base.Channel.EndRemoveIPAddressFilter(result); }
        public RemoveScopesResponse RemoveScopes(RemoveScopesRequest request) { return base.Channel.RemoveScopes(request); }
        public System.IAsyncResult BeginRemoveScopes(RemoveScopesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemoveScopes(request, callback, asyncState); }
        public RemoveScopesResponse EndRemoveScopes(System.IAsyncResult result) { return base.Channel.EndRemoveScopes(result); }
        public RestoreSystemResponse RestoreSystem(RestoreSystemRequest request) { return base.Channel.RestoreSystem(request); }
        public System.IAsyncResult BeginRestoreSystem(RestoreSystemRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRestoreSystem(request, callback, asyncState); }
        public RestoreSystemResponse EndRestoreSystem(System.IAsyncResult result) { return base.Channel.EndRestoreSystem(result); }
        public ScanAvailableDot11NetworksResponse ScanAvailableDot11Networks(ScanAvailableDot11NetworksRequest request) { return base.Channel.ScanAvailableDot11Networks(request); }
        public System.IAsyncResult BeginScanAvailableDot11Networks(ScanAvailableDot11NetworksRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginScanAvailableDot11Networks(request, callback, asyncState); }
        public ScanAvailableDot11NetworksResponse EndScanAvailableDot11Networks(System.IAsyncResult result) { return base.Channel.EndScanAvailableDot11Networks(result); }
        public SendAuxiliaryCommandResponse1 SendAuxiliaryCommand(SendAuxiliaryCommandRequest request) { return base.Channel.SendAuxiliaryCommand(request); }
        public System.IAsyncResult BeginSendAuxiliaryCommand(SendAuxiliaryCommandRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSendAuxiliaryCommand(request, callback, asyncState); }
        public SendAuxiliaryCommandResponse1 EndSendAuxiliaryCommand(System.IAsyncResult result) { return base.Channel.EndSendAuxiliaryCommand(result); }
        public SetAccessPolicyResponse SetAccessPolicy(SetAccessPolicyRequest request) { return base.Channel.SetAccessPolicy(request); }
        public System.IAsyncResult BeginSetAccessPolicy(SetAccessPolicyRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetAccessPolicy(request, callback, asyncState); }
        public SetAccessPolicyResponse EndSetAccessPolicy(System.IAsyncResult result) { return base.Channel.EndSetAccessPolicy(result); }
        SetCertificatesStatusResponse Device.SetCertificatesStatus(SetCertificatesStatusRequest request) { return base.Channel.SetCertificatesStatus(request); }
        System.IAsyncResult Device.BeginSetCertificatesStatus(SetCertificatesStatusRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetCertificatesStatus(request, callback, asyncState); }
        SetCertificatesStatusResponse Device.EndSetCertificatesStatus(System.IAsyncResult result) { return base.Channel.EndSetCertificatesStatus(result); }
        public SetCertificatesStatusResponse SetCertificatesStatus(CertificateStatus[] CertificateStatus) { return ((Device)this).SetCertificatesStatus(new SetCertificatesStatusRequest(CertificateStatus)); }
        public System.IAsyncResult BeginSetCertificatesStatus(CertificateStatus[] CertificateStatus, System.AsyncCallback callback, object asyncState) { return ((Device)this).BeginSetCertificatesStatus(new SetCertificatesStatusRequest(CertificateStatus), callback, asyncState); }
        public SetCertificatesStatusResponse EndSetCertificatesStatus(System.IAsyncResult result) { return ((Device)this).EndSetCertificatesStatus(result); }
        SetClientCertificateModeResponse Device.SetClientCertificateMode(SetClientCertificateModeRequest request) { return base.Channel.SetClientCertificateMode(request); }
        System.IAsyncResult Device.BeginSetClientCertificateMode(SetClientCertificateModeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetClientCertificateMode(request, callback, asyncState); }
        SetClientCertificateModeResponse Device.EndSetClientCertificateMode(System.IAsyncResult result) { return base.Channel.EndSetClientCertificateMode(result); }
        public SetClientCertificateModeResponse SetClientCertificateMode(bool Enabled) { return ((Device)this).SetClientCertificateMode(new SetClientCertificateModeRequest(Enabled)); }
        public System.IAsyncResult BeginSetClientCertificateMode(bool Enabled, System.AsyncCallback callback, object asyncState) { return ((Device)this).BeginSetClientCertificateMode(new SetClientCertificateModeRequest(Enabled), callback, asyncState); }
        public SetClientCertificateModeResponse EndSetClientCertificateMode(System.IAsyncResult result) { return ((Device)this).EndSetClientCertificateMode(result); }
        public SetDNSResponse SetDNS(SetDNSRequest request) { return base.Channel.SetDNS(request); }
        public System.IAsyncResult BeginSetDNS(SetDNSRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetDNS(request, callback, asyncState); }
        public SetDNSResponse EndSetDNS(System.IAsyncResult result) { return base.Channel.EndSetDNS(result); }
        public SetDPAddressesResponse SetDPAddresses(SetDPAddressesRequest request) { return base.Channel.SetDPAddresses(request); }
        public System.IAsyncResult BeginSetDPAddresses(SetDPAddressesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetDPAddresses(request, callback, asyncState); }
        public SetDPAddressesResponse EndSetDPAddresses(System.IAsyncResult result) { return base.Channel.EndSetDPAddresses(result); }
        public SetDiscoveryModeResponse SetDiscoveryMode(SetDiscoveryModeRequest request) { return base.Channel.SetDiscoveryMode(request); }
        public System.IAsyncResult BeginSetDiscoveryMode(SetDiscoveryModeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetDiscoveryMode(request, callback, asyncState); }
        public SetDiscoveryModeResponse EndSetDiscoveryMode(System.IAsyncResult result) { return base.Channel.EndSetDiscoveryMode(result); }
        public SetDot1XConfigurationResponse1 SetDot1XConfiguration(SetDot1XConfigurationRequest request) { return base.Channel.SetDot1XConfiguration(request); }
        public System.IAsyncResult BeginSetDot1XConfiguration(SetDot1XConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetDot1XConfiguration(request, callback, asyncState); }
        public SetDot1XConfigurationResponse1 EndSetDot1XConfiguration(System.IAsyncResult result) { return base.Channel.EndSetDot1XConfiguration(result); }
        public SetDynamicDNSResponse SetDynamicDNS(SetDynamicDNSRequest request) { return base.Channel.SetDynamicDNS(request); }
        public System.IAsyncResult BeginSetDynamicDNS(SetDynamicDNSRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetDynamicDNS(request, callback, asyncState); }
        public SetDynamicDNSResponse EndSetDynamicDNS(System.IAsyncResult result) { return base.Channel.EndSetDynamicDNS(result); }
        public SetHostnameResponse SetHostname(SetHostnameRequest request) { return base.Channel.SetHostname(request); }
        public System.IAsyncResult BeginSetHostname(SetHostnameRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetHostname(request, callback, asyncState); }
        public SetHostnameResponse EndSetHostname(System.IAsyncResult result) { return base.Channel.EndSetHostname(result); }
        public SetHostnameFromDHCPResponse SetHostnameFromDHCP(SetHostnameFromDHCPRequest request) { return base.Channel.SetHostnameFromDHCP(request); }
        public System.IAsyncResult BeginSetHostnameFromDHCP(SetHostnameFromDHCPRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetHostnameFromDHCP(request, callback, asyncState); }
        public SetHostnameFromDHCPResponse EndSetHostnameFromDHCP(System.IAsyncResult result) { return base.Channel.EndSetHostnameFromDHCP(result); }
        public SetIPAddressFilterResponse SetIPAddressFilter(SetIPAddressFilterRequest request) { return base.Channel.SetIPAddressFilter(request); }
        public System.IAsyncResult BeginSetIPAddressFilter(SetIPAddressFilterRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetIPAddressFilter(request, callback, asyncState); }
        public SetIPAddressFilterResponse EndSetIPAddressFilter(System.IAsyncResult result) { return base.Channel.EndSetIPAddressFilter(result); }
        public SetNTPResponse SetNTP(SetNTPRequest request) { return base.Channel.SetNTP(request); }
        public System.IAsyncResult BeginSetNTP(SetNTPRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetNTP(request, callback, asyncState); }
        public SetNTPResponse EndSetNTP(System.IAsyncResult result) { return base.Channel.EndSetNTP(result); }
        public SetNetworkDefaultGatewayResponse SetNetworkDefaultGateway(SetNetworkDefaultGatewayRequest request) { return base.Channel.SetNetworkDefaultGateway(request); }
        public System.IAsyncResult BeginSetNetworkDefaultGateway(SetNetworkDefaultGatewayRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetNetworkDefaultGateway(request, callback, asyncState); }
        public SetNetworkDefaultGatewayResponse EndSetNetworkDefaultGateway(System.IAsyncResult result) { return base.Channel.EndSetNetworkDefaultGateway(result); }
        public SetNetworkInterfacesResponse SetNetworkInterfaces(SetNetworkInterfacesRequest request) { return base.Channel.SetNetworkInterfaces(request); }
        public System.IAsyncResult BeginSetNetworkInterfaces(SetNetworkInterfacesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetNetworkInterfaces(request, callback, asyncState); }
        public SetNetworkInterfacesResponse EndSetNetworkInterfaces(System.IAsyncResult result) { return base.Channel.EndSetNetworkInterfaces(result); }
        public SetNetworkProtocolsResponse SetNetworkProtocols(SetNetworkProtocolsRequest request) { return base.Channel.SetNetworkProtocols(request); }
        public System.IAsyncResult BeginSetNetworkProtocols(SetNetworkProtocolsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetNetworkProtocols(request, callback, asyncState); }
        public SetNetworkProtocolsResponse EndSetNetworkProtocols(System.IAsyncResult result) { return base.Channel.EndSetNetworkProtocols(result); }
        public SetRelayOutputSettingsResponse1 SetRelayOutputSettings(SetRelayOutputSettingsRequest request) { return base.Channel.SetRelayOutputSettings(request); }
        public System.IAsyncResult BeginSetRelayOutputSettings(SetRelayOutputSettingsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetRelayOutputSettings(request, callback, asyncState); }
        public SetRelayOutputSettingsResponse1 EndSetRelayOutputSettings(System.IAsyncResult result) { return base.Channel.EndSetRelayOutputSettings(result); }
        public SetRelayOutputStateResponse1 SetRelayOutputState(SetRelayOutputStateRequest request) { return base.Channel.SetRelayOutputState(request); }
        public System.IAsyncResult BeginSetRelayOutputState(SetRelayOutputStateRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetRelayOutputState(request, callback, asyncState); }
        public SetRelayOutputStateResponse1 EndSetRelayOutputState(System.IAsyncResult result) { return base.Channel.EndSetRelayOutputState(result); }
        public SetRemoteDiscoveryModeResponse SetRemoteDiscoveryMode(SetRemoteDiscoveryModeRequest request) { return base.Channel.SetRemoteDiscoveryMode(request); }
        public System.IAsyncResult BeginSetRemoteDiscoveryMode(SetRemoteDiscoveryModeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetRemoteDiscoveryMode(request, callback, asyncState); }
        public SetRemoteDiscoveryModeResponse EndSetRemoteDiscoveryMode(System.IAsyncResult result) { return base.Channel.EndSetRemoteDiscoveryMode(result); }
        public SetRemoteUserResponse SetRemoteUser(SetRemoteUserRequest request) { return base.Channel.SetRemoteUser(request); }
        public System.IAsyncResult BeginSetRemoteUser(SetRemoteUserRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetRemoteUser(request, callback, asyncState); }
        public SetRemoteUserResponse EndSetRemoteUser(System.IAsyncResult result) { return base.Channel.EndSetRemoteUser(result); }
        public SetScopesResponse SetScopes(SetScopesRequest request) { return base.Channel.SetScopes(request); }
        public System.IAsyncResult BeginSetScopes(SetScopesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetScopes(request, callback, asyncState); }
        public SetScopesResponse EndSetScopes(System.IAsyncResult result) { return base.Channel.EndSetScopes(result); }
        public SetStorageConfigurationResponse1 SetStorageConfiguration(SetStorageConfigurationRequest request) { return base.Channel.SetStorageConfiguration(request); }
        public System.IAsyncResult BeginSetStorageConfiguration(SetStorageConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetStorageConfiguration(request, callback, asyncState); }
        public SetStorageConfigurationResponse1 EndSetStorageConfiguration(System.IAsyncResult result) { return base.Channel.EndSetStorageConfiguration(result); }
        public SetSystemDateAndTimeResponse SetSystemDateAndTime(SetSystemDateAndTimeRequest request) { return base.Channel.SetSystemDateAndTime(request); }
        public System.IAsyncResult BeginSetSystemDateAndTime(SetSystemDateAndTimeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetSystemDateAndTime(request, callback, asyncState); }
        public SetSystemDateAndTimeResponse EndSetSystemDateAndTime(System.IAsyncResult result) { return base.Channel.EndSetSystemDateAndTime(result); }
        public SetSystemFactoryDefaultResponse SetSystemFactoryDefault(SetSystemFactoryDefaultRequest request) { return base.Channel.SetSystemFactoryDefault(request); }
        public System.IAsyncResult BeginSetSystemFactoryDefault(SetSystemFactoryDefaultRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetSystemFactoryDefault(request, callback, asyncState); }
        public SetSystemFactoryDefaultResponse EndSetSystemFactoryDefault(System.IAsyncResult result) { return base.Channel.EndSetSystemFactoryDefault(result); }
        public SetUserResponse SetUser(SetUserRequest request) { return base.Channel.SetUser(request); }
        public System.IAsyncResult BeginSetUser(SetUserRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetUser(request, callback, asyncState); }
        public SetUserResponse EndSetUser(System.IAsyncResult result) { return base.Channel.EndSetUser(result); }
        public SetZeroConfigurationResponse SetZeroConfiguration(SetZeroConfigurationRequest request) { return base.Channel.SetZeroConfiguration(request); }
        public System.IAsyncResult BeginSetZeroConfiguration(SetZeroConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetZeroConfiguration(request, callback, asyncState); }
        public SetZeroConfigurationResponse EndSetZeroConfiguration(System.IAsyncResult result) { return base.Channel.EndSetZeroConfiguration(result); }
        public StartFirmwareUpgradeResponse1 StartFirmwareUpgrade(StartFirmwareUpgradeRequest request) { return base.Channel.StartFirmwareUpgrade(request); }
        public System.IAsyncResult BeginStartFirmwareUpgrade(StartFirmwareUpgradeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginStartFirmwareUpgrade(request, callback, asyncState); }
        public StartFirmwareUpgradeResponse1 EndStartFirmwareUpgrade(System.IAsyncResult result) { return base.Channel.EndStartFirmwareUpgrade(result); }
        public StartSystemRestoreResponse1 StartSystemRestore(StartSystemRestoreRequest request) { return base.Channel.StartSystemRestore(request); }
        public System.IAsyncResult BeginStartSystemRestore(StartSystemRestoreRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginStartSystemRestore(request, callback, asyncState); }
        public StartSystemRestoreResponse1 EndStartSystemRestore(System.IAsyncResult result) { return base.Channel.EndStartSystemRestore(result); }
        public SystemRebootResponse SystemReboot(SystemRebootRequest request) { return base.Channel.SystemReboot(request); }
        public System.IAsyncResult BeginSystemReboot(SystemRebootRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSystemReboot(request, callback, asyncState); }
        public SystemRebootResponse EndSystemReboot(System.IAsyncResult result) { return base.Channel.EndSystemReboot(result); }
        public UpgradeSystemFirmwareResponse UpgradeSystemFirmware(UpgradeSystemFirmwareRequest request) { return base.Channel.UpgradeSystemFirmware(request); }
        public System.IAsyncResult BeginUpgradeSystemFirmware(UpgradeSystemFirmwareRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginUpgradeSystemFirmware(request, callback, asyncState); }
        public UpgradeSystemFirmwareResponse EndUpgradeSystemFirmware(System.IAsyncResult result) { return base.Channel.EndUpgradeSystemFirmware(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class AddIPAddressFilter
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AddIPAddressFilterRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddIPAddressFilter", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public AddIPAddressFilter AddIPAddressFilter;

        public AddIPAddressFilterRequest() { }
        public AddIPAddressFilterRequest(AddIPAddressFilter AddIPAddressFilter) { this.AddIPAddressFilter = AddIPAddressFilter; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="AddIPAddressFilterResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class AddIPAddressFilterResponse
    {
        public AddIPAddressFilterResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class AddScopes
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="AddScopes", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class AddScopesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ScopeItem", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ScopeItem")]
        public string[] ScopeItem;
        public AddScopesRequest() { }
        public AddScopesRequest(string[] ScopeItem) { this.ScopeItem = ScopeItem; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="AddScopesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class AddScopesResponse
    {
        public AddScopesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class CreateCertificate
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreateCertificateRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateCertificate", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public CreateCertificate CreateCertificate;

        public CreateCertificateRequest() { }
        public CreateCertificateRequest(CreateCertificate CreateCertificate) { this.CreateCertificate = CreateCertificate; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateCertificateResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class CreateCertificateResponse
    {
        public CreateCertificateResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class CreateDot1XConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreateDot1XConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateDot1XConfiguration", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public CreateDot1XConfiguration CreateDot1XConfiguration;

        public CreateDot1XConfigurationRequest() { }
        public CreateDot1XConfigurationRequest(CreateDot1XConfiguration CreateDot1XConfiguration) { this.CreateDot1XConfiguration = CreateDot1XConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class CreateDot1XConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreateDot1XConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateDot1XConfigurationResponse", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public CreateDot1XConfigurationResponse CreateDot1XConfigurationResponse;

        public CreateDot1XConfigurationResponse1() { }
        public CreateDot1XConfigurationResponse1(CreateDot1XConfigurationResponse value) { this.CreateDot1XConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class CreateStorageConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreateStorageConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateStorageConfiguration", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public CreateStorageConfiguration CreateStorageConfiguration;

        public CreateStorageConfigurationRequest() { }
        public CreateStorageConfigurationRequest(CreateStorageConfiguration CreateStorageConfiguration) { this.CreateStorageConfiguration = CreateStorageConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class CreateStorageConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreateStorageConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateStorageConfigurationResponse", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public CreateStorageConfigurationResponse CreateStorageConfigurationResponse;

        public CreateStorageConfigurationResponse1() { }
        public CreateStorageConfigurationResponse1(CreateStorageConfigurationResponse value) { this.CreateStorageConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class CreateUsers
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateUsers", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class CreateUsersRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="User", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("User")]
        public User[] User;
        public CreateUsersRequest() { }
        public CreateUsersRequest(User[] User) { this.User = User; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="CreateUsersResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class CreateUsersResponse
    {
        public CreateUsersResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class DeleteCertificates
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteCertificates", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class DeleteCertificatesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CertificateID", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CertificateID")]
        public string[] CertificateID;
        public DeleteCertificatesRequest() { }
        public DeleteCertificatesRequest(string[] CertificateID) { this.CertificateID = CertificateID; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteCertificatesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class DeleteCertificatesResponse
    {
        public DeleteCertificatesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class DeleteDot1XConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteDot1XConfiguration", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class DeleteDot1XConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Dot1XConfigurationToken", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Dot1XConfigurationToken")]
        public string[] Dot1XConfigurationToken;
        public DeleteDot1XConfigurationRequest() { }
        public DeleteDot1XConfigurationRequest(string[] Dot1XConfigurationToken) { this.Dot1XConfigurationToken = Dot1XConfigurationToken; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class DeleteDot1XConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteDot1XConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteDot1XConfigurationResponse", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public DeleteDot1XConfigurationResponse DeleteDot1XConfigurationResponse;

        public DeleteDot1XConfigurationResponse1() { }
        public DeleteDot1XConfigurationResponse1(DeleteDot1XConfigurationResponse value) { this.DeleteDot1XConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class DeleteStorageConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteStorageConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteStorageConfiguration", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public DeleteStorageConfiguration DeleteStorageConfiguration;

        public DeleteStorageConfigurationRequest() { }
        public DeleteStorageConfigurationRequest(DeleteStorageConfiguration DeleteStorageConfiguration) { this.DeleteStorageConfiguration = DeleteStorageConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class DeleteStorageConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeleteStorageConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteStorageConfigurationResponse", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public DeleteStorageConfigurationResponse DeleteStorageConfigurationResponse;

        public DeleteStorageConfigurationResponse1() { }
        public DeleteStorageConfigurationResponse1(DeleteStorageConfigurationResponse value) { this.DeleteStorageConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class DeleteUsers
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteUsers", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class DeleteUsersRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Username", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Username")]
        public string[] Username;
        public DeleteUsersRequest() { }
        public DeleteUsersRequest(string[] Username) { this.Username = Username; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteUsersResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class DeleteUsersResponse
    {
        public DeleteUsersResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetAccessPolicy
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAccessPolicyRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAccessPolicy", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetAccessPolicy GetAccessPolicy;

        public GetAccessPolicyRequest() { }
        public GetAccessPolicyRequest(GetAccessPolicy GetAccessPolicy) { this.GetAccessPolicy = GetAccessPolicy; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAccessPolicyResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetAccessPolicyResponse
    {
        public GetAccessPolicyResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetCACertificates
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCACertificatesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCACertificates", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetCACertificates GetCACertificates;

        public GetCACertificatesRequest() { }
        public GetCACertificatesRequest(GetCACertificates GetCACertificates) { this.GetCACertificates = GetCACertificates; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCACertificatesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetCACertificatesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CACertificate", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CACertificate")]
        public Certificate[] GetCACertificatesResponse1;
        public GetCACertificatesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetCapabilities
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCapabilities", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetCapabilitiesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Category", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Category")]
        public CapabilityCategory[] Category;
        public GetCapabilitiesRequest() { }
        public GetCapabilitiesRequest(CapabilityCategory[] Category) { this.Category = Category; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCapabilitiesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetCapabilitiesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Capabilities", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public Capabilities Capabilities;
        public GetCapabilitiesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetCertificateInformation
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCertificateInformationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCertificateInformation", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetCertificateInformation GetCertificateInformation;

        public GetCertificateInformationRequest() { }
        public GetCertificateInformationRequest(GetCertificateInformation GetCertificateInformation) { this.GetCertificateInformation = GetCertificateInformation; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetCertificateInformationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCertificateInformationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCertificateInformationResponse", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetCertificateInformationResponse GetCertificateInformationResponse;

        public GetCertificateInformationResponse1() { }
        public GetCertificateInformationResponse1(GetCertificateInformationResponse value) { this.GetCertificateInformationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetCertificates
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCertificatesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCertificates", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetCertificates Certificate;
        public GetCertificatesRequest() { }
        public GetCertificatesRequest(GetCertificates Certificate) { this.Certificate = Certificate; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCertificatesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetCertificatesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NvtCertificate", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("NvtCertificate")]
        public Certificate[] NvtCertificate;
        public GetCertificatesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetCertificatesStatus
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCertificatesStatusRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCertificatesStatus", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetCertificatesStatus Request;
        public GetCertificatesStatusRequest() { }
        public GetCertificatesStatusRequest(GetCertificatesStatus Request) { this.Request = Request; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCertificatesStatusResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetCertificatesStatusResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CertificateStatus", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CertificateStatus")]
        public CertificateStatus[] CertificateStatus;
        public GetCertificatesStatusResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetClientCertificateMode
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetClientCertificateModeRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetClientCertificateMode", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetClientCertificateMode Request;
        public GetClientCertificateModeRequest() { }
        public GetClientCertificateModeRequest(GetClientCertificateMode Request) { this.Request = Request; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetClientCertificateModeResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetClientCertificateModeResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Enabled", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public bool Enabled;
        public GetClientCertificateModeResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetDNS
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetDNSRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetDNS", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetDNS GetDNS;

        public GetDNSRequest() { }
        public GetDNSRequest(GetDNS GetDNS) { this.GetDNS = GetDNS; }
    }

    public partial class GetDNSCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public GetDNSCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }

        public GetDNSResponse Result { get { base.RaiseExceptionIfNecessary(); return (GetDNSResponse)this.results[0]; } }
    }

    public delegate void GetDNSCompletedEventHandler(object sender, GetDNSCompletedEventArgs e);

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDNSResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetDNSResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DNSInformation", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public DNSInformation DNSInformation;
        public GetDNSResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetDPAddresses
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetDPAddressesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetDPAddresses", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetDPAddresses GetDPAddresses;

        public GetDPAddressesRequest() { }
        public GetDPAddressesRequest(GetDPAddresses GetDPAddresses) { this.GetDPAddresses = GetDPAddresses; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDPAddressesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetDPAddressesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DPAddress", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DPAddress")]
        public NetworkHost[] DPAddress;
        public GetDPAddressesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetDeviceInformation
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetDeviceInformationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetDeviceInformation", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetDeviceInformation GetDeviceInformation;

        public GetDeviceInformationRequest() { }
        public GetDeviceInformationRequest(GetDeviceInformation GetDeviceInformation) { this.GetDeviceInformation = GetDeviceInformation; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDeviceInformationResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetDeviceInformationResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Manufacturer", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public string Manufacturer;
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Model", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=1)]
        public string Model;
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FirmwareVersion", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=2)]
        public string FirmwareVersion;
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SerialNumber", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=3)]
        public string SerialNumber;
        [System.ServiceModel.MessageBodyMemberAttribute(Name="HardwareId", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=4)]
        public string HardwareId;
        public GetDeviceInformationResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetDiscoveryMode
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetDiscoveryModeRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetDiscoveryMode", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetDiscoveryMode GetDiscoveryMode;

        public GetDiscoveryModeRequest() { }
        public GetDiscoveryModeRequest(GetDiscoveryMode GetDiscoveryMode) { this.GetDiscoveryMode = GetDiscoveryMode; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDiscoveryModeResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetDiscoveryModeResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DiscoveryMode", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public DiscoveryMode DiscoveryMode;
        public GetDiscoveryModeResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetDot11Capabilities
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetDot11CapabilitiesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetDot11Capabilities", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetDot11Capabilities GetDot11Capabilities;

        public GetDot11CapabilitiesRequest() { }
        public GetDot11CapabilitiesRequest(GetDot11Capabilities GetDot11Capabilities) { this.GetDot11Capabilities = GetDot11Capabilities; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetDot11CapabilitiesResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetDot11CapabilitiesResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetDot11CapabilitiesResponse", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetDot11CapabilitiesResponse GetDot11CapabilitiesResponse;

        public GetDot11CapabilitiesResponse1() { }
        public GetDot11CapabilitiesResponse1(GetDot11CapabilitiesResponse value) { this.GetDot11CapabilitiesResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetDot11Status
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetDot11StatusRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetDot11Status", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetDot11Status GetDot11Status;

        public GetDot11StatusRequest() { }
        public GetDot11StatusRequest(GetDot11Status GetDot11Status) { this.GetDot11Status = GetDot11Status; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetDot11StatusResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetDot11StatusResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetDot11StatusResponse", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetDot11StatusResponse GetDot11StatusResponse;

        public GetDot11StatusResponse1() { }
        public GetDot11StatusResponse1(GetDot11StatusResponse value) { this.GetDot11StatusResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetDot1XConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetDot1XConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetDot1XConfiguration", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetDot1XConfiguration GetDot1XConfiguration;

        public GetDot1XConfigurationRequest() { }
        public GetDot1XConfigurationRequest(GetDot1XConfiguration GetDot1XConfiguration) { this.GetDot1XConfiguration = GetDot1XConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetDot1XConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetDot1XConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetDot1XConfigurationResponse", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetDot1XConfigurationResponse GetDot1XConfigurationResponse;

        public GetDot1XConfigurationResponse1() { }
        public GetDot1XConfigurationResponse1(GetDot1XConfigurationResponse value) { this.GetDot1XConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetDot1XConfigurations
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetDot1XConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetDot1XConfigurations", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetDot1XConfigurations GetDot1XConfigurations;

        public GetDot1XConfigurationsRequest() { }
        public GetDot1XConfigurationsRequest(GetDot1XConfigurations GetDot1XConfigurations) { this.GetDot1XConfigurations = GetDot1XConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDot1XConfigurationsResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetDot1XConfigurationsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Dot1XConfiguration", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Dot1XConfiguration")]
        public Dot1XConfiguration[] GetDot1XConfigurationsResponse1;
        public GetDot1XConfigurationsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetDynamicDNS
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetDynamicDNSRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetDynamicDNS", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetDynamicDNS GetDynamicDNS;

        public GetDynamicDNSRequest() { }
        public GetDynamicDNSRequest(GetDynamicDNS GetDynamicDNS) { this.GetDynamicDNS = GetDynamicDNS; }
    }

    public partial class GetDynamicDNSCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public GetDynamicDNSCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }

        public GetDynamicDNSResponse Result { get { base.RaiseExceptionIfNecessary(); return (GetDynamicDNSResponse)this.results[0]; } }
    }

    public delegate void GetDynamicDNSCompletedEventHandler(object sender, GetDynamicDNSCompletedEventArgs e);

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDynamicDNSResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetDynamicDNSResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DynamicDNSInformation", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public DynamicDNSInformation DynamicDNSInformation;
        public GetDynamicDNSResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetEndpointReference
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetEndpointReferenceRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetEndpointReference", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetEndpointReference GetEndpointReference;

        public GetEndpointReferenceRequest() { }
        public GetEndpointReferenceRequest(GetEndpointReference GetEndpointReference) { this.GetEndpointReference = GetEndpointReference; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetEndpointReferenceResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetEndpointReferenceResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GUID", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public string GUID;
        public GetEndpointReferenceResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetHostname
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetHostnameRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetHostname", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetHostname GetHostname;

        public GetHostnameRequest() { }
        public GetHostnameRequest(GetHostname GetHostname) { this.GetHostname = GetHostname; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetHostnameResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetHostnameResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="HostnameInformation", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public HostnameInformation HostnameInformation;
        public GetHostnameResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetIPAddressFilter
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetIPAddressFilterRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetIPAddressFilter", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetIPAddressFilter GetIPAddressFilter;

        public GetIPAddressFilterRequest() { }
        public GetIPAddressFilterRequest(GetIPAddressFilter GetIPAddressFilter) { this.GetIPAddressFilter = GetIPAddressFilter; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetIPAddressFilterResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetIPAddressFilterResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="IPAddressFilter", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public IPAddressFilter IPAddressFilter;
        public GetIPAddressFilterResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetNTP
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetNTPRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetNTP", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetNTP GetNTP;

        public GetNTPRequest() { }
        public GetNTPRequest(GetNTP GetNTP) { this.GetNTP = GetNTP; }
    }

    public partial class GetNTPCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public GetNTPCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }

        public GetNTPResponse Result { get { base.RaiseExceptionIfNecessary(); return (GetNTPResponse)this.results[0]; } }
    }

    public delegate void GetNTPCompletedEventHandler(object sender, GetNTPCompletedEventArgs e);

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNTPResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetNTPResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NTPInformation", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public NTPInformation NTPInformation;
        public GetNTPResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetNetworkDefaultGateway
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetNetworkDefaultGatewayRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetNetworkDefaultGateway", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetNetworkDefaultGateway GetNetworkDefaultGateway;

        public GetNetworkDefaultGatewayRequest() { }
        public GetNetworkDefaultGatewayRequest(GetNetworkDefaultGateway GetNetworkDefaultGateway) { this.GetNetworkDefaultGateway = GetNetworkDefaultGateway; }
    }

    public partial class GetNetworkDefaultGatewayCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public GetNetworkDefaultGatewayCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }

        public GetNetworkDefaultGatewayResponse Result { get { base.RaiseExceptionIfNecessary(); return (GetNetworkDefaultGatewayResponse)this.results[0]; } }
    }

    public delegate void GetNetworkDefaultGatewayCompletedEventHandler(object sender, GetNetworkDefaultGatewayCompletedEventArgs e);

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNetworkDefaultGatewayResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetNetworkDefaultGatewayResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NetworkGateway", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public NetworkGateway NetworkGateway;
        public GetNetworkDefaultGatewayResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetNetworkInterfaces
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetNetworkInterfacesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetNetworkInterfaces", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetNetworkInterfaces GetNetworkInterfaces;

        public GetNetworkInterfacesRequest() { }
        public GetNetworkInterfacesRequest(GetNetworkInterfaces GetNetworkInterfaces) { this.GetNetworkInterfaces = GetNetworkInterfaces; }
    }

    public partial class GetNetworkInterfacesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public GetNetworkInterfacesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }

        public OnvifServicesLatest.NetworkInterface[] Result { get { base.RaiseExceptionIfNecessary(); return (OnvifServicesLatest.NetworkInterface[])this.results[0]; } }
    }

    public delegate void GetNetworkInterfacesCompletedEventHandler(object sender, GetNetworkInterfacesCompletedEventArgs e);

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNetworkInterfacesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetNetworkInterfacesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NetworkInterfaces", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("NetworkInterfaces")]
        public NetworkInterface[] NetworkInterfaces;
        public GetNetworkInterfacesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetNetworkProtocols
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetNetworkProtocolsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetNetworkProtocols", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetNetworkProtocols GetNetworkProtocols;

        public GetNetworkProtocolsRequest() { }
        public GetNetworkProtocolsRequest(GetNetworkProtocols GetNetworkProtocols) { this.GetNetworkProtocols = GetNetworkProtocols; }
    }

    public partial class GetNetworkProtocolsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public GetNetworkProtocolsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }

        public OnvifServicesLatest.NetworkProtocol[] Result { get { base.RaiseExceptionIfNecessary(); return (OnvifServicesLatest.NetworkProtocol[])this.results[0]; } }
    }

    public delegate void GetNetworkProtocolsCompletedEventHandler(object sender, GetNetworkProtocolsCompletedEventArgs e);

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetNetworkProtocolsResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetNetworkProtocolsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NetworkProtocols", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("NetworkProtocols")]
        public NetworkProtocol[] NetworkProtocols;
        public GetNetworkProtocolsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetPkcs10Request
    {
        [System.Xml.Serialization.XmlElementAttribute("CertificateID", Order=0)]
        public string CertificateID { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Subject", Order=1)]
        public string Subject { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Attributes", Order=2)]
        public BinaryData Attributes { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPkcs10Request", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetPkcs10RequestRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CertificateID", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public string CertificateID;
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Subject", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=1)]
        public string Subject;
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Attributes", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=2)]
        public BinaryData Attributes;
        public GetPkcs10RequestRequest() { }
        public GetPkcs10RequestRequest(string CertificateID, string Subject, BinaryData Attributes) { this.CertificateID = CertificateID; this.Subject = Subject; this.Attributes = Attributes; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetPkcs10RequestResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetPkcs10RequestResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Pkcs10Request", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public BinaryData Pkcs10Request;
        public GetPkcs10RequestResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetRelayOutputs
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRelayOutputsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRelayOutputs", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetRelayOutputs Request;
        public GetRelayOutputsRequest() { }
        public GetRelayOutputsRequest(GetRelayOutputs Request) { this.Request = Request; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRelayOutputsResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetRelayOutputsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RelayOutputs", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("RelayOutputs")]
        public RelayOutput[] RelayOutputs;
        public GetRelayOutputsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetRemoteDiscoveryMode
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRemoteDiscoveryModeRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRemoteDiscoveryMode", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetRemoteDiscoveryMode GetRemoteDiscoveryMode;

        public GetRemoteDiscoveryModeRequest() { }
        public GetRemoteDiscoveryModeRequest(GetRemoteDiscoveryMode GetRemoteDiscoveryMode) { this.GetRemoteDiscoveryMode = GetRemoteDiscoveryMode; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRemoteDiscoveryModeResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetRemoteDiscoveryModeResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoteDiscoveryMode", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public DiscoveryMode RemoteDiscoveryMode;
        public GetRemoteDiscoveryModeResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetRemoteUser
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRemoteUserRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRemoteUser", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetRemoteUser GetRemoteUser;

        public GetRemoteUserRequest() { }
        public GetRemoteUserRequest(GetRemoteUser GetRemoteUser) { this.GetRemoteUser = GetRemoteUser; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRemoteUserResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetRemoteUserResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoteUser", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public RemoteUser RemoteUser;
        public GetRemoteUserResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetScopes
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetScopesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetScopes", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetScopes GetScopes;

        public GetScopesRequest() { }
        public GetScopesRequest(GetScopes GetScopes) { this.GetScopes = GetScopes; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetScopesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetScopesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Scopes", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Scopes")]
        public Scope[] Scopes;
        public GetScopesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetServiceCapabilities
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetServiceCapabilitiesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetServiceCapabilities", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetServiceCapabilities GetServiceCapabilities;

        public GetServiceCapabilitiesRequest() { }
        public GetServiceCapabilitiesRequest(GetServiceCapabilities GetServiceCapabilities) { this.GetServiceCapabilities = GetServiceCapabilities; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetServiceCapabilitiesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetServiceCapabilitiesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Capabilities", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public System.Xml.XmlElement Capabilities;
        public GetServiceCapabilitiesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetServices
    {
        [System.Xml.Serialization.XmlElementAttribute("IncludeCapability", Order=0)]
        public bool IncludeCapability { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetServicesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetServices", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetServices GetServices;

        public GetServicesRequest() { }
        public GetServicesRequest(GetServices GetServices) { this.GetServices = GetServices; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetServicesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetServicesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Service", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Service")]
        public Service[] Service;
        public GetServicesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetStorageConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetStorageConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetStorageConfiguration", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetStorageConfiguration GetStorageConfiguration;

        public GetStorageConfigurationRequest() { }
        public GetStorageConfigurationRequest(GetStorageConfiguration GetStorageConfiguration) { this.GetStorageConfiguration = GetStorageConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetStorageConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetStorageConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetStorageConfigurationResponse", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetStorageConfigurationResponse GetStorageConfigurationResponse;

        public GetStorageConfigurationResponse1() { }
        public GetStorageConfigurationResponse1(GetStorageConfigurationResponse value) { this.GetStorageConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetStorageConfigurations
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetStorageConfigurationsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetStorageConfigurations", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetStorageConfigurations GetStorageConfigurations;

        public GetStorageConfigurationsRequest() { }
        public GetStorageConfigurationsRequest(GetStorageConfigurations GetStorageConfigurations) { this.GetStorageConfigurations = GetStorageConfigurations; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetStorageConfigurationsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetStorageConfigurationsResponse", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("StorageConfigurations", IsNullable=false)]
        public StorageConfiguration[] GetStorageConfigurationsResponse;

        public GetStorageConfigurationsResponse1() { }
        public GetStorageConfigurationsResponse1(StorageConfiguration[] value) { this.GetStorageConfigurationsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetSystemBackup
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSystemBackupRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSystemBackup", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetSystemBackup GetSystemBackup;

        public GetSystemBackupRequest() { }
        public GetSystemBackupRequest(GetSystemBackup GetSystemBackup) { this.GetSystemBackup = GetSystemBackup; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSystemBackupResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetSystemBackupResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="BackupFiles", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("BackupFiles")]
        public BackupFile[] BackupFiles;
        public GetSystemBackupResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetSystemDateAndTime
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSystemDateAndTimeRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSystemDateAndTime", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetSystemDateAndTime GetSystemDateAndTime;

        public GetSystemDateAndTimeRequest() { }
        public GetSystemDateAndTimeRequest(GetSystemDateAndTime GetSystemDateAndTime) { this.GetSystemDateAndTime = GetSystemDateAndTime; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSystemDateAndTimeResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetSystemDateAndTimeResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SystemDateAndTime", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SystemDateTime SystemDateAndTime;
        public GetSystemDateAndTimeResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetSystemLog
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSystemLogRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSystemLog", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetSystemLog GetSystemLog;

        public GetSystemLogRequest() { }
        public GetSystemLogRequest(GetSystemLog GetSystemLog) { this.GetSystemLog = GetSystemLog; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSystemLogResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetSystemLogResponse
    {
        public GetSystemLogResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetSystemSupportInformation
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSystemSupportInformationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSystemSupportInformation", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetSystemSupportInformation GetSystemSupportInformation;

        public GetSystemSupportInformationRequest() { }
        public GetSystemSupportInformationRequest(GetSystemSupportInformation GetSystemSupportInformation) { this.GetSystemSupportInformation = GetSystemSupportInformation; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSystemSupportInformationResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetSystemSupportInformationResponse
    {
        public GetSystemSupportInformationResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetSystemUris
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSystemUrisRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSystemUris", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetSystemUris GetSystemUris;

        public GetSystemUrisRequest() { }
        public GetSystemUrisRequest(GetSystemUris GetSystemUris) { this.GetSystemUris = GetSystemUris; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetSystemUrisResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSystemUrisResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSystemUrisResponse", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetSystemUrisResponse GetSystemUrisResponse;

        public GetSystemUrisResponse1() { }
        public GetSystemUrisResponse1(GetSystemUrisResponse value) { this.GetSystemUrisResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetUsers
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetUsersRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetUsers", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetUsers GetUsers;

        public GetUsersRequest() { }
        public GetUsersRequest(GetUsers GetUsers) { this.GetUsers = GetUsers; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetUsersResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetUsersResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="User", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("User")]
        public User[] User;
        public GetUsersResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetWsdlUrl
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetWsdlUrlRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetWsdlUrl", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetWsdlUrl GetWsdlUrl;

        public GetWsdlUrlRequest() { }
        public GetWsdlUrlRequest(GetWsdlUrl GetWsdlUrl) { this.GetWsdlUrl = GetWsdlUrl; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetWsdlUrlResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetWsdlUrlResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="WsdlUrl", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public string WsdlUrl;
        public GetWsdlUrlResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class GetZeroConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetZeroConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetZeroConfiguration", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public GetZeroConfiguration GetZeroConfiguration;

        public GetZeroConfigurationRequest() { }
        public GetZeroConfigurationRequest(GetZeroConfiguration GetZeroConfiguration) { this.GetZeroConfiguration = GetZeroConfiguration; }
    }

    public partial class GetZeroConfigurationCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public GetZeroConfigurationCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }

        public GetZeroConfigurationResponse Result { get { base.RaiseExceptionIfNecessary(); return (GetZeroConfigurationResponse)this.results[0]; } }
    }

    public delegate void GetZeroConfigurationCompletedEventHandler(object sender, GetZeroConfigurationCompletedEventArgs e);

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetZeroConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class GetZeroConfigurationResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ZeroConfiguration", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public NetworkZeroConfiguration ZeroConfiguration;
        public GetZeroConfigurationResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class LoadCACertificates
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="LoadCACertificates", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class LoadCACertificatesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CACertificate", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CACertificate")]
        public Certificate[] CACertificate;
        public LoadCACertificatesRequest() { }
        public LoadCACertificatesRequest(Certificate[] CACertificate) { this.CACertificate = CACertificate; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class LoadCACertificatesResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class LoadCACertificatesResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="LoadCACertificatesResponse", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public LoadCACertificatesResponse LoadCACertificatesResponse;

        public LoadCACertificatesResponse1() { }
        public LoadCACertificatesResponse1(LoadCACertificatesResponse value) { this.LoadCACertificatesResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class LoadCertificateWithPrivateKey
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="LoadCertificateWithPrivateKey", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class LoadCertificateWithPrivateKeyRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CertificateWithPrivateKey", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CertificateWithPrivateKey")]
        public CertificateWithPrivateKey[] CertificateWithPrivateKey;
        public LoadCertificateWithPrivateKeyRequest() { }
        public LoadCertificateWithPrivateKeyRequest(CertificateWithPrivateKey[] CertificateWithPrivateKey) { this.CertificateWithPrivateKey = CertificateWithPrivateKey; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class LoadCertificateWithPrivateKeyResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class LoadCertificateWithPrivateKeyResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="LoadCertificateWithPrivateKeyResponse", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public LoadCertificateWithPrivateKeyResponse LoadCertificateWithPrivateKeyResponse;

        public LoadCertificateWithPrivateKeyResponse1() { }
        public LoadCertificateWithPrivateKeyResponse1(LoadCertificateWithPrivateKeyResponse value) { this.LoadCertificateWithPrivateKeyResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class LoadCertificates
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="LoadCertificates", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class LoadCertificatesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NVTCertificate", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("NVTCertificate")]
        public Certificate[] NVTCertificate;
        public LoadCertificatesRequest() { }
        public LoadCertificatesRequest(Certificate[] NVTCertificate) { this.NVTCertificate = NVTCertificate; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="LoadCertificatesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class LoadCertificatesResponse
    {
        public LoadCertificatesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class RemoveIPAddressFilter
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RemoveIPAddressFilterRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveIPAddressFilter", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public RemoveIPAddressFilter RemoveIPAddressFilter;

        public RemoveIPAddressFilterRequest() { }
        public RemoveIPAddressFilterRequest(RemoveIPAddressFilter RemoveIPAddressFilter) { this.RemoveIPAddressFilter = RemoveIPAddressFilter; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveIPAddressFilterResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class RemoveIPAddressFilterResponse
    {
        public RemoveIPAddressFilterResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class RemoveScopes
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveScopes", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class RemoveScopesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ScopeItem", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ScopeItem")]
        public string[] ScopeItem;
        public RemoveScopesRequest() { }
        public RemoveScopesRequest(string[] ScopeItem) { this.ScopeItem = ScopeItem; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveScopesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class RemoveScopesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ScopeItem", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ScopeItem")]
        public string[] ScopeItem;
        public RemoveScopesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class RestoreSystem
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="RestoreSystem", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class RestoreSystemRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="BackupFiles", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("BackupFiles")]
        public BackupFile[] BackupFiles;
        public RestoreSystemRequest() { }
        public RestoreSystemRequest(BackupFile[] BackupFiles) { this.BackupFiles = BackupFiles; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="RestoreSystemResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class RestoreSystemResponse
    {
        public RestoreSystemResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class ScanAvailableDot11Networks
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ScanAvailableDot11NetworksRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ScanAvailableDot11Networks", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public ScanAvailableDot11Networks ScanAvailableDot11Networks;

        public ScanAvailableDot11NetworksRequest() { }
        public ScanAvailableDot11NetworksRequest(ScanAvailableDot11Networks ScanAvailableDot11Networks) { this.ScanAvailableDot11Networks = ScanAvailableDot11Networks; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="ScanAvailableDot11NetworksResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class ScanAvailableDot11NetworksResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Networks", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Networks")]
        public Dot11AvailableNetworks[] ScanAvailableDot11NetworksResponse1;
        public ScanAvailableDot11NetworksResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SendAuxiliaryCommand
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SendAuxiliaryCommandRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SendAuxiliaryCommand", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SendAuxiliaryCommand SendAuxiliaryCommand;

        public SendAuxiliaryCommandRequest() { }
        public SendAuxiliaryCommandRequest(SendAuxiliaryCommand SendAuxiliaryCommand) { this.SendAuxiliaryCommand = SendAuxiliaryCommand; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SendAuxiliaryCommandResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SendAuxiliaryCommandResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SendAuxiliaryCommandResponse", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SendAuxiliaryCommandResponse SendAuxiliaryCommandResponse;

        public SendAuxiliaryCommandResponse1() { }
        public SendAuxiliaryCommandResponse1(SendAuxiliaryCommandResponse value) { this.SendAuxiliaryCommandResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetAccessPolicy
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetAccessPolicyRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetAccessPolicy", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetAccessPolicy SetAccessPolicy;

        public SetAccessPolicyRequest() { }
        public SetAccessPolicyRequest(SetAccessPolicy SetAccessPolicy) { this.SetAccessPolicy = SetAccessPolicy; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetAccessPolicyResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetAccessPolicyResponse
    {
        public SetAccessPolicyResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetCertificatesStatus
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetCertificatesStatus", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetCertificatesStatusRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CertificateStatus", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("CertificateStatus")]
        public CertificateStatus[] CertificateStatus;
        public SetCertificatesStatusRequest() { }
        public SetCertificatesStatusRequest(CertificateStatus[] CertificateStatus) { this.CertificateStatus = CertificateStatus; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetCertificatesStatusResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetCertificatesStatusResponse
    {
        public SetCertificatesStatusResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetClientCertificateMode
    {
        [System.Xml.Serialization.XmlElementAttribute("Enabled", Order=0)]
        public bool Enabled { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetClientCertificateMode", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetClientCertificateModeRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Enabled", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public bool Enabled;
        public SetClientCertificateModeRequest() { }
        public SetClientCertificateModeRequest(bool Enabled) { this.Enabled = Enabled; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetClientCertificateModeResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetClientCertificateModeResponse
    {
        public SetClientCertificateModeResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetDNS
    {
        [System.Xml.Serialization.XmlElementAttribute("FromDHCP", Order=0)]
        public bool FromDHCP { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SearchDomain", Order=1)]
        public string[] SearchDomain { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DNSManual", Order=2)]
        public IPAddress[] DNSManual { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetDNSRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetDNS", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetDNS SetDNS;

        public SetDNSRequest() { }
        public SetDNSRequest(SetDNS SetDNS) { this.SetDNS = SetDNS; }
    }

    public partial class SetDNSCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public SetDNSCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }

        public SetDNSResponse Result { get { base.RaiseExceptionIfNecessary(); return (SetDNSResponse)this.results[0]; } }
    }

    public delegate void SetDNSCompletedEventHandler(object sender, SetDNSCompletedEventArgs e);

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetDNSResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetDNSResponse
    {
        public SetDNSResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetDPAddresses
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetDPAddresses", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetDPAddressesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DPAddress", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("DPAddress")]
        public NetworkHost[] DPAddress;
        public SetDPAddressesRequest() { }
        public SetDPAddressesRequest(NetworkHost[] DPAddress) { this.DPAddress = DPAddress; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetDPAddressesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetDPAddressesResponse
    {
        public SetDPAddressesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetDiscoveryMode
    {
        [System.Xml.Serialization.XmlElementAttribute("DiscoveryMode", Order=0)]
        public DiscoveryMode DiscoveryMode { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetDiscoveryModeRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetDiscoveryMode", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetDiscoveryMode SetDiscoveryMode;

        public SetDiscoveryModeRequest() { }
        public SetDiscoveryModeRequest(SetDiscoveryMode SetDiscoveryMode) { this.SetDiscoveryMode = SetDiscoveryMode; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetDiscoveryModeResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetDiscoveryModeResponse
    {
        public SetDiscoveryModeResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetDot1XConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetDot1XConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetDot1XConfiguration", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetDot1XConfiguration SetDot1XConfiguration;

        public SetDot1XConfigurationRequest() { }
        public SetDot1XConfigurationRequest(SetDot1XConfiguration SetDot1XConfiguration) { this.SetDot1XConfiguration = SetDot1XConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetDot1XConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetDot1XConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetDot1XConfigurationResponse", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetDot1XConfigurationResponse SetDot1XConfigurationResponse;

        public SetDot1XConfigurationResponse1() { }
        public SetDot1XConfigurationResponse1(SetDot1XConfigurationResponse value) { this.SetDot1XConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetDynamicDNS
    {
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=0)]
        public string Type { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=1)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("TTL", Order=2)]
        public string TTL { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetDynamicDNSRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetDynamicDNS", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetDynamicDNS SetDynamicDNS;

        public SetDynamicDNSRequest() { }
        public SetDynamicDNSRequest(SetDynamicDNS SetDynamicDNS) { this.SetDynamicDNS = SetDynamicDNS; }
    }

    public partial class SetDynamicDNSCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public SetDynamicDNSCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }

        public SetDynamicDNSResponse Result { get { base.RaiseExceptionIfNecessary(); return (SetDynamicDNSResponse)this.results[0]; } }
    }

    public delegate void SetDynamicDNSCompletedEventHandler(object sender, SetDynamicDNSCompletedEventArgs e);

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetDynamicDNSResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetDynamicDNSResponse
    {
        public SetDynamicDNSResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetHostname
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetHostnameRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetHostname", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetHostname SetHostname;

        public SetHostnameRequest() { }
        public SetHostnameRequest(SetHostname SetHostname) { this.SetHostname = SetHostname; }
    }

    public partial class SetHostnameCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public SetHostnameCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }

        public SetHostnameResponse Result { get { base.RaiseExceptionIfNecessary(); return (SetHostnameResponse)this.results[0]; } }
    }

    public delegate void SetHostnameCompletedEventHandler(object sender, SetHostnameCompletedEventArgs e);

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetHostnameResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetHostnameResponse
    {
        public SetHostnameResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetHostnameFromDHCP
    {
        [System.Xml.Serialization.XmlElementAttribute("FromDHCP", Order=0)]
        public bool FromDHCP { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetHostnameFromDHCPRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetHostnameFromDHCP", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetHostnameFromDHCP SetHostnameFromDHCP;

        public SetHostnameFromDHCPRequest() { }
        public SetHostnameFromDHCPRequest(SetHostnameFromDHCP SetHostnameFromDHCP) { this.SetHostnameFromDHCP = SetHostnameFromDHCP; }
    }

    public partial class SetHostnameFromDHCPCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public SetHostnameFromDHCPCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }

        public SetHostnameFromDHCPResponse Result { get { base.RaiseExceptionIfNecessary(); return (SetHostnameFromDHCPResponse)this.results[0]; } }
    }

    public delegate void SetHostnameFromDHCPCompletedEventHandler(object sender, SetHostnameFromDHCPCompletedEventArgs e);

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetHostnameFromDHCPResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetHostnameFromDHCPResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RebootNeeded", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public bool RebootNeeded;
        public SetHostnameFromDHCPResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetIPAddressFilter
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetIPAddressFilterRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetIPAddressFilter", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetIPAddressFilter SetIPAddressFilter;

        public SetIPAddressFilterRequest() { }
        public SetIPAddressFilterRequest(SetIPAddressFilter SetIPAddressFilter) { this.SetIPAddressFilter = SetIPAddressFilter; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetIPAddressFilterResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetIPAddressFilterResponse
    {
        public SetIPAddressFilterResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetNTP
    {
        [System.Xml.Serialization.XmlElementAttribute("FromDHCP", Order=0)]
        public bool FromDHCP { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("NTPManual", Order=1)]
        public NetworkHost[] NTPManual { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetNTPRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetNTP", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetNTP SetNTP;

        public SetNTPRequest() { }
        public SetNTPRequest(SetNTP SetNTP) { this.SetNTP = SetNTP; }
    }

    public partial class SetNTPCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public SetNTPCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }

        public SetNTPResponse Result { get { base.RaiseExceptionIfNecessary(); return (SetNTPResponse)this.results[0]; } }
    }

    public delegate void SetNTPCompletedEventHandler(object sender, SetNTPCompletedEventArgs e);

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetNTPResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetNTPResponse
    {
        public SetNTPResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetNetworkDefaultGateway
    {
        [System.Xml.Serialization.XmlElementAttribute("IPv4Address", Order=0)]
        public string[] IPv4Address { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv6Address", Order=1)]
        public string[] IPv6Address { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetNetworkDefaultGatewayRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetNetworkDefaultGateway", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetNetworkDefaultGateway SetNetworkDefaultGateway;

        public SetNetworkDefaultGatewayRequest() { }
        public SetNetworkDefaultGatewayRequest(SetNetworkDefaultGateway SetNetworkDefaultGateway) { this.SetNetworkDefaultGateway = SetNetworkDefaultGateway; }
    }

    public partial class SetNetworkDefaultGatewayCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public SetNetworkDefaultGatewayCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }

        public SetNetworkDefaultGatewayResponse Result { get { base.RaiseExceptionIfNecessary(); return (SetNetworkDefaultGatewayResponse)this.results[0]; } }
    }

    public delegate void SetNetworkDefaultGatewayCompletedEventHandler(object sender, SetNetworkDefaultGatewayCompletedEventArgs e);

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetNetworkDefaultGatewayResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetNetworkDefaultGatewayResponse
    {
        public SetNetworkDefaultGatewayResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetNetworkInterfaces
    {
        [System.Xml.Serialization.XmlElementAttribute("InterfaceToken", Order=0)]
        public string InterfaceToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("NetworkInterface", Order=1)]
        public NetworkInterfaceSetConfiguration NetworkInterface { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetNetworkInterfacesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetNetworkInterfaces", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetNetworkInterfaces SetNetworkInterfaces;

        public SetNetworkInterfacesRequest() { }
        public SetNetworkInterfacesRequest(SetNetworkInterfaces SetNetworkInterfaces) { this.SetNetworkInterfaces = SetNetworkInterfaces; }
    }

    public partial class SetNetworkInterfacesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public SetNetworkInterfacesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }

        public SetNetworkInterfacesResponse Result { get { base.RaiseExceptionIfNecessary(); return (SetNetworkInterfacesResponse)this.results[0]; } }
    }

    public delegate void SetNetworkInterfacesCompletedEventHandler(object sender, SetNetworkInterfacesCompletedEventArgs e);

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetNetworkInterfacesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetNetworkInterfacesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RebootNeeded", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public bool RebootNeeded;
        public SetNetworkInterfacesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetNetworkProtocols
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetNetworkProtocols", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetNetworkProtocolsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="NetworkProtocols", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("NetworkProtocols")]
        public NetworkProtocol[] NetworkProtocols;
        public SetNetworkProtocolsRequest() { }
        public SetNetworkProtocolsRequest(NetworkProtocol[] NetworkProtocols) { this.NetworkProtocols = NetworkProtocols; }
    }

    public partial class SetNetworkProtocolsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public SetNetworkProtocolsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }

        public SetNetworkProtocolsResponse Result { get { base.RaiseExceptionIfNecessary(); return (SetNetworkProtocolsResponse)this.results[0]; } }
    }

    public delegate void SetNetworkProtocolsCompletedEventHandler(object sender, SetNetworkProtocolsCompletedEventArgs e);

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetNetworkProtocolsResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetNetworkProtocolsResponse
    {
        public SetNetworkProtocolsResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetRelayOutputSettings
    {
        [System.Xml.Serialization.XmlElementAttribute("RelayOutputToken", Order=0)]
        public string RelayOutputToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Properties", Order=1)]
        public RelayOutputSettings Properties { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetRelayOutputSettingsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetRelayOutputSettings", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetRelayOutputSettings SetRelayOutputSettings;

        public SetRelayOutputSettingsRequest() { }
        public SetRelayOutputSettingsRequest(SetRelayOutputSettings SetRelayOutputSettings) { this.SetRelayOutputSettings = SetRelayOutputSettings; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetRelayOutputSettingsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetRelayOutputSettingsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetRelayOutputSettingsResponse", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetRelayOutputSettingsResponse SetRelayOutputSettingsResponse;

        public SetRelayOutputSettingsResponse1() { }
        public SetRelayOutputSettingsResponse1(SetRelayOutputSettingsResponse value) { this.SetRelayOutputSettingsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetRelayOutputState
    {
        [System.Xml.Serialization.XmlElementAttribute("RelayOutputToken", Order=0)]
        public string RelayOutputToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("LogicalState", Order=1)]
        public RelayLogicalState LogicalState { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetRelayOutputStateRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetRelayOutputState", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetRelayOutputState SetRelayOutputState;

        public SetRelayOutputStateRequest() { }
        public SetRelayOutputStateRequest(SetRelayOutputState SetRelayOutputState) { this.SetRelayOutputState = SetRelayOutputState; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetRelayOutputStateResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetRelayOutputStateResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetRelayOutputStateResponse", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetRelayOutputStateResponse SetRelayOutputStateResponse;

        public SetRelayOutputStateResponse1() { }
        public SetRelayOutputStateResponse1(SetRelayOutputStateResponse value) { this.SetRelayOutputStateResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetRemoteDiscoveryMode
    {
        [System.Xml.Serialization.XmlElementAttribute("RemoteDiscoveryMode", Order=0)]
        public DiscoveryMode RemoteDiscoveryMode { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetRemoteDiscoveryModeRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetRemoteDiscoveryMode", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetRemoteDiscoveryMode SetRemoteDiscoveryMode;

        public SetRemoteDiscoveryModeRequest() { }
        public SetRemoteDiscoveryModeRequest(SetRemoteDiscoveryMode SetRemoteDiscoveryMode) { this.SetRemoteDiscoveryMode = SetRemoteDiscoveryMode; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetRemoteDiscoveryModeResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetRemoteDiscoveryModeResponse
    {
        public SetRemoteDiscoveryModeResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetRemoteUser
    {
        [System.Xml.Serialization.XmlElementAttribute("RemoteUser", Order=0)]
        public RemoteUser RemoteUser { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetRemoteUserRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetRemoteUser", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetRemoteUser SetRemoteUser;

        public SetRemoteUserRequest() { }
        public SetRemoteUserRequest(SetRemoteUser SetRemoteUser) { this.SetRemoteUser = SetRemoteUser; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetRemoteUserResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetRemoteUserResponse
    {
        public SetRemoteUserResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetScopes
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetScopes", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetScopesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Scopes", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("Scopes")]
        public string[] Scopes;
        public SetScopesRequest() { }
        public SetScopesRequest(string[] Scopes) { this.Scopes = Scopes; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetScopesResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetScopesResponse
    {
        public SetScopesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetStorageConfiguration
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetStorageConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetStorageConfiguration", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetStorageConfiguration SetStorageConfiguration;

        public SetStorageConfigurationRequest() { }
        public SetStorageConfigurationRequest(SetStorageConfiguration SetStorageConfiguration) { this.SetStorageConfiguration = SetStorageConfiguration; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetStorageConfigurationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetStorageConfigurationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetStorageConfigurationResponse", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetStorageConfigurationResponse SetStorageConfigurationResponse;

        public SetStorageConfigurationResponse1() { }
        public SetStorageConfigurationResponse1(SetStorageConfigurationResponse value) { this.SetStorageConfigurationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetSystemDateAndTime
    {
        [System.Xml.Serialization.XmlElementAttribute("DateTimeType", Order=0)]
        public SetDateTimeType DateTimeType { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DaylightSavings", Order=1)]
        public bool DaylightSavings { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("TimeZone", Order=2)]
        public TimeZone1 TimeZone { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UTCDateTime", Order=3)]
        public DateTime1 UTCDateTime { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetSystemDateAndTimeRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSystemDateAndTime", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetSystemDateAndTime SetSystemDateAndTime;

        public SetSystemDateAndTimeRequest() { }
        public SetSystemDateAndTimeRequest(SetSystemDateAndTime SetSystemDateAndTime) { this.SetSystemDateAndTime = SetSystemDateAndTime; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetSystemDateAndTimeResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetSystemDateAndTimeResponse
    {
        public SetSystemDateAndTimeResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetSystemFactoryDefault
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetSystemFactoryDefaultRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSystemFactoryDefault", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetSystemFactoryDefault SetSystemFactoryDefault;

        public SetSystemFactoryDefaultRequest() { }
        public SetSystemFactoryDefaultRequest(SetSystemFactoryDefault SetSystemFactoryDefault) { this.SetSystemFactoryDefault = SetSystemFactoryDefault; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetSystemFactoryDefaultResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetSystemFactoryDefaultResponse
    {
        public SetSystemFactoryDefaultResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetUser
    {
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetUser", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetUserRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="User", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("User")]
        public User[] User;
        public SetUserRequest() { }
        public SetUserRequest(User[] User) { this.User = User; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetUserResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetUserResponse
    {
        public SetUserResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SetZeroConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("InterfaceToken", Order=0)]
        public string InterfaceToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Enabled", Order=1)]
        public bool Enabled { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetZeroConfigurationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetZeroConfiguration", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SetZeroConfiguration SetZeroConfiguration;

        public SetZeroConfigurationRequest() { }
        public SetZeroConfigurationRequest(SetZeroConfiguration SetZeroConfiguration) { this.SetZeroConfiguration = SetZeroConfiguration; }
    }

    public partial class SetZeroConfigurationCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        public SetZeroConfigurationCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }

        public SetZeroConfigurationResponse Result { get { base.RaiseExceptionIfNecessary(); return (SetZeroConfigurationResponse)this.results[0]; } }
    }

    public delegate void SetZeroConfigurationCompletedEventHandler(object sender, SetZeroConfigurationCompletedEventArgs e);

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetZeroConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetZeroConfigurationResponse
    {
        public SetZeroConfigurationResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class StartFirmwareUpgrade
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StartFirmwareUpgradeRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartFirmwareUpgrade", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public StartFirmwareUpgrade StartFirmwareUpgrade;

        public StartFirmwareUpgradeRequest() { }
        public StartFirmwareUpgradeRequest(StartFirmwareUpgrade StartFirmwareUpgrade) { this.StartFirmwareUpgrade = StartFirmwareUpgrade; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class StartFirmwareUpgradeResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StartFirmwareUpgradeResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartFirmwareUpgradeResponse", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public StartFirmwareUpgradeResponse StartFirmwareUpgradeResponse;

        public StartFirmwareUpgradeResponse1() { }
        public StartFirmwareUpgradeResponse1(StartFirmwareUpgradeResponse value) { this.StartFirmwareUpgradeResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class StartSystemRestore
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StartSystemRestoreRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartSystemRestore", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public StartSystemRestore StartSystemRestore;

        public StartSystemRestoreRequest() { }
        public StartSystemRestoreRequest(StartSystemRestore StartSystemRestore) { this.StartSystemRestore = StartSystemRestore; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class StartSystemRestoreResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class StartSystemRestoreResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartSystemRestoreResponse", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public StartSystemRestoreResponse StartSystemRestoreResponse;

        public StartSystemRestoreResponse1() { }
        public StartSystemRestoreResponse1(StartSystemRestoreResponse value) { this.StartSystemRestoreResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class SystemReboot
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SystemRebootRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SystemReboot", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public SystemReboot SystemReboot;

        public SystemRebootRequest() { }
        public SystemRebootRequest(SystemReboot SystemReboot) { this.SystemReboot = SystemReboot; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SystemRebootResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SystemRebootResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Message", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public string Message;
        public SystemRebootResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/device/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", IsNullable=false)]
    public partial class UpgradeSystemFirmware
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UpgradeSystemFirmwareRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="UpgradeSystemFirmware", Namespace="http://www.onvif.org/ver10/device/wsdl", Order=0)]
        public UpgradeSystemFirmware UpgradeSystemFirmware;

        public UpgradeSystemFirmwareRequest() { }
        public UpgradeSystemFirmwareRequest(UpgradeSystemFirmware UpgradeSystemFirmware) { this.UpgradeSystemFirmware = UpgradeSystemFirmware; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="UpgradeSystemFirmwareResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class UpgradeSystemFirmwareResponse
    {
        public UpgradeSystemFirmwareResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl")]
    public partial class Service
    {
        [System.Xml.Serialization.XmlElementAttribute("Namespace", Order=0)]
        public string Namespace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=1)]
        public string XAddr { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Capabilities", Order=2)]
        public ServiceCapabilities Capabilities { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Version", Order=3)]
        public OnvifVersion Version { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl")]
    public partial class StorageConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Data", Order=0)]
        public StorageConfigurationData Data { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

}
