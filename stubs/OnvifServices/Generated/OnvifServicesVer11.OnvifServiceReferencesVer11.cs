// Stands in for the svcutil proxy generated from the ONVIF WSDLs (namespace OnvifServicesVer11.OnvifServiceReferencesVer11).
// Written by stubs/OnvifServices/gen/gen.py from what the callers use; do not edit by hand.
namespace OnvifServicesVer11.OnvifServiceReferencesVer11
{
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", ConfigurationName="OnvifServicesVer11.OnvifServiceReferencesVer11.CreatePullPoint")]
    public interface ICreatePullPoint
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/CreatePullPoint/CreatePullPoint", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreatePullPointResponse1 CreatePullPoint(CreatePullPointRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/CreatePullPoint/CreatePullPoint", ReplyAction="*")]
        System.IAsyncResult BeginCreatePullPoint(CreatePullPointRequest request, System.AsyncCallback callback, object asyncState);

        CreatePullPointResponse1 EndCreatePullPoint(System.IAsyncResult result);

    }

    public interface CreatePullPointChannel : ICreatePullPoint, System.ServiceModel.IClientChannel { }

    public partial class CreatePullPointClient : System.ServiceModel.ClientBase<ICreatePullPoint>, ICreatePullPoint
    {
        public CreatePullPointClient() { }
        public CreatePullPointClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public CreatePullPointResponse1 CreatePullPoint(CreatePullPointRequest request) { return base.Channel.CreatePullPoint(request); }
        public System.IAsyncResult BeginCreatePullPoint(CreatePullPointRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginCreatePullPoint(request, callback, asyncState); }
        public CreatePullPointResponse1 EndCreatePullPoint(System.IAsyncResult result) { return base.Channel.EndCreatePullPoint(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class CreatePullPoint
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreatePullPointRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreatePullPoint", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public CreatePullPoint CreatePullPoint;

        public CreatePullPointRequest() { }
        public CreatePullPointRequest(CreatePullPoint CreatePullPoint) { this.CreatePullPoint = CreatePullPoint; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class CreatePullPointResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreatePullPointResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreatePullPointResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public CreatePullPointResponse CreatePullPointResponse;

        public CreatePullPointResponse1() { }
        public CreatePullPointResponse1(CreatePullPointResponse value) { this.CreatePullPointResponse = value; }
    }

    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver10/device/wsdl", ConfigurationName="OnvifServicesVer11.OnvifServiceReferencesVer11.Device")]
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

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetCapabilities", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCapabilitiesResponse GetCapabilities(GetCapabilitiesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetCapabilities", ReplyAction="*")]
        System.IAsyncResult BeginGetCapabilities(GetCapabilitiesRequest request, System.AsyncCallback callback, object asyncState);

        GetCapabilitiesResponse EndGetCapabilities(System.IAsyncResult result);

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

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetDynamicDNS", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetDynamicDNSResponse GetDynamicDNS(GetDynamicDNSRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetDynamicDNS", ReplyAction="*")]
        System.IAsyncResult BeginGetDynamicDNS(GetDynamicDNSRequest request, System.AsyncCallback callback, object asyncState);

        GetDynamicDNSResponse EndGetDynamicDNS(System.IAsyncResult result);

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

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/GetScopes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetScopesResponse GetScopes(GetScopesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/GetScopes", ReplyAction="*")]
        System.IAsyncResult BeginGetScopes(GetScopesRequest request, System.AsyncCallback callback, object asyncState);

        GetScopesResponse EndGetScopes(System.IAsyncResult result);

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
        SetRelayOutputSettingsResponse SetRelayOutputSettings(SetRelayOutputSettingsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetRelayOutputSettings", ReplyAction="*")]
        System.IAsyncResult BeginSetRelayOutputSettings(SetRelayOutputSettingsRequest request, System.AsyncCallback callback, object asyncState);

        SetRelayOutputSettingsResponse EndSetRelayOutputSettings(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetRelayOutputState", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetRelayOutputStateResponse SetRelayOutputState(SetRelayOutputStateRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetRelayOutputState", ReplyAction="*")]
        System.IAsyncResult BeginSetRelayOutputState(SetRelayOutputStateRequest request, System.AsyncCallback callback, object asyncState);

        SetRelayOutputStateResponse EndSetRelayOutputState(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetRemoteDiscoveryMode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetRemoteDiscoveryModeResponse SetRemoteDiscoveryMode(SetRemoteDiscoveryModeRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetRemoteDiscoveryMode", ReplyAction="*")]
        System.IAsyncResult BeginSetRemoteDiscoveryMode(SetRemoteDiscoveryModeRequest request, System.AsyncCallback callback, object asyncState);

        SetRemoteDiscoveryModeResponse EndSetRemoteDiscoveryMode(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/device/wsdl/SetScopes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetScopesResponse SetScopes(SetScopesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/device/wsdl/SetScopes", ReplyAction="*")]
        System.IAsyncResult BeginSetScopes(SetScopesRequest request, System.AsyncCallback callback, object asyncState);

        SetScopesResponse EndSetScopes(System.IAsyncResult result);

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
        public CreateUsersResponse CreateUsers(CreateUsersRequest request) { return base.Channel.CreateUsers(request); }
        public System.IAsyncResult BeginCreateUsers(CreateUsersRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginCreateUsers(request, callback, asyncState); }
        public CreateUsersResponse EndCreateUsers(System.IAsyncResult result) { return base.Channel.EndCreateUsers(result); }
        public DeleteCertificatesResponse DeleteCertificates(DeleteCertificatesRequest request) { return base.Channel.DeleteCertificates(request); }
        public System.IAsyncResult BeginDeleteCertificates(DeleteCertificatesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginDeleteCertificates(request, callback, asyncState); }
        public DeleteCertificatesResponse EndDeleteCertificates(System.IAsyncResult result) { return base.Channel.EndDeleteCertificates(result); }
        public DeleteUsersResponse DeleteUsers(DeleteUsersRequest request) { return base.Channel.DeleteUsers(request); }
        public System.IAsyncResult BeginDeleteUsers(DeleteUsersRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginDeleteUsers(request, callback, asyncState); }
        public DeleteUsersResponse EndDeleteUsers(System.IAsyncResult result) { return base.Channel.EndDeleteUsers(result); }
        public GetAccessPolicyResponse GetAccessPolicy(GetAccessPolicyRequest request) { return base.Channel.GetAccessPolicy(request); }
        public System.IAsyncResult BeginGetAccessPolicy(GetAccessPolicyRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAccessPolicy(request, callback, asyncState); }
        public GetAccessPolicyResponse EndGetAccessPolicy(System.IAsyncResult result) { return base.Channel.EndGetAccessPolicy(result); }
        public GetCapabilitiesResponse GetCapabilities(GetCapabilitiesRequest request) { return base.Channel.GetCapabilities(request); }
        public System.IAsyncResult BeginGetCapabilities(GetCapabilitiesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCapabilities(request, callback, asyncState); }
        public GetCapabilitiesResponse EndGetCapabilities(System.IAsyncResult result) { return base.Channel.EndGetCapabilities(result); }
        public GetCertificatesResponse GetCertificates(GetCertificatesRequest request) { return base.Channel.GetCertificates(request); }
        public System.IAsyncResult BeginGetCertificates(GetCertificatesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCertificates(request, callback, asyncState); }
        public GetCertificatesResponse EndGetCertificates(System.IAsyncResult result) { return base.Channel.EndGetCertificates(result); }
        public GetCertificatesStatusResponse GetCertificatesStatus(GetCertificatesStatusRequest request) { return base.Channel.GetCertificatesStatus(request); }
        public System.IAsyncResult BeginGetCertificatesStatus(GetCertificatesStatusRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCertificatesStatus(request, callback, asyncState); }
        public GetCertificatesStatusResponse EndGetCertificatesStatus(System.IAsyncResult result) { return base.Channel.EndGetCertificatesStatus(result); }
        public GetClientCertificateModeResponse GetClientCertificateMode(GetClientCertificateModeRequest request) { return base.Channel.GetClientCertificateMode(request); }
        public System.IAsyncResult BeginGetClientCertificateMode(GetClientCertificateModeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetClientCertificateMode(request, callback, asyncState); }
        public GetClientCertificateModeResponse EndGetClientCertificateMode(System.IAsyncResult result) { return base.Channel.EndGetClientCertificateMode(result); }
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
        public GetDynamicDNSResponse GetDynamicDNS(GetDynamicDNSRequest request) { return base.Channel.GetDynamicDNS(request); }
        public System.IAsyncResult BeginGetDynamicDNS(GetDynamicDNSRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetDynamicDNS(request, callback, asyncState); }
        public GetDynamicDNSResponse EndGetDynamicDNS(System.IAsyncResult result) { return base.Channel.EndGetDynamicDNS(result); }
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
        public GetPkcs10RequestResponse GetPkcs10Request(GetPkcs10RequestRequest request) { return base.Channel.GetPkcs10Request(request); }
        public System.IAsyncResult BeginGetPkcs10Request(GetPkcs10RequestRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetPkcs10Request(request, callback, asyncState); }
        public GetPkcs10RequestResponse EndGetPkcs10Request(System.IAsyncResult result) { return base.Channel.EndGetPkcs10Request(result); }
        public GetRelayOutputsResponse GetRelayOutputs(GetRelayOutputsRequest request) { return base.Channel.GetRelayOutputs(request); }
        public System.IAsyncResult BeginGetRelayOutputs(GetRelayOutputsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetRelayOutputs(request, callback, asyncState); }
        public GetRelayOutputsResponse EndGetRelayOutputs(System.IAsyncResult result) { return base.Channel.EndGetRelayOutputs(result); }
        public GetRemoteDiscoveryModeResponse GetRemoteDiscoveryMode(GetRemoteDiscoveryModeRequest request) { return base.Channel.GetRemoteDiscoveryMode(request); }
        public System.IAsyncResult BeginGetRemoteDiscoveryMode(GetRemoteDiscoveryModeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetRemoteDiscoveryMode(request, callback, asyncState); }
        public GetRemoteDiscoveryModeResponse EndGetRemoteDiscoveryMode(System.IAsyncResult result) { return base.Channel.EndGetRemoteDiscoveryMode(result); }
        public GetScopesResponse GetScopes(GetScopesRequest request) { return base.Channel.GetScopes(request); }
        public System.IAsyncResult BeginGetScopes(GetScopesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetScopes(request, callback, asyncState); }
        public GetScopesResponse EndGetScopes(System.IAsyncResult result) { return base.Channel.EndGetScopes(result); }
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
        public GetUsersResponse GetUsers(GetUsersRequest request) { return base.Channel.GetUsers(request); }
        public System.IAsyncResult BeginGetUsers(GetUsersRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetUsers(request, callback, asyncState); }
        public GetUsersResponse EndGetUsers(System.IAsyncResult result) { return base.Channel.EndGetUsers(result); }
        public GetWsdlUrlResponse GetWsdlUrl(GetWsdlUrlRequest request) { return base.Channel.GetWsdlUrl(request); }
        public System.IAsyncResult BeginGetWsdlUrl(GetWsdlUrlRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetWsdlUrl(request, callback, asyncState); }
        public GetWsdlUrlResponse EndGetWsdlUrl(System.IAsyncResult result) { return base.Channel.EndGetWsdlUrl(result); }
        public GetZeroConfigurationResponse GetZeroConfiguration(GetZeroConfigurationRequest request) { return base.Channel.GetZeroConfiguration(request); }
        public System.IAsyncResult BeginGetZeroConfiguration(GetZeroConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetZeroConfiguration(request, callback, asyncState); }
        public GetZeroConfigurationResponse EndGetZeroConfiguration(System.IAsyncResult result) { return base.Channel.EndGetZeroConfiguration(result); }
        public LoadCertificatesResponse LoadCertificates(LoadCertificatesRequest request) { return base.Channel.LoadCertificates(request); }
        public System.IAsyncResult BeginLoadCertificates(LoadCertificatesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginLoadCertificates(request, callback, asyncState); }
        public LoadCertificatesResponse EndLoadCertificates(System.IAsyncResult result) { return base.Channel.EndLoadCertificates(result); }
        public RemoveIPAddressFilterResponse RemoveIPAddressFilter(RemoveIPAddressFilterRequest request) { return base.Channel.RemoveIPAddressFilter(request); }
        public System.IAsyncResult BeginRemoveIPAddressFilter(RemoveIPAddressFilterRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemoveIPAddressFilter(request, callback, asyncState); }
        public RemoveIPAddressFilterResponse EndRemoveIPAddressFilter(System.IAsyncResult result) { return base.Channel.EndRemoveIPAddressFilter(result); }
        public RemoveScopesResponse RemoveScopes(RemoveScopesRequest request) { return base.Channel.RemoveScopes(request); }
        public System.IAsyncResult BeginRemoveScopes(RemoveScopesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemoveScopes(request, callback, asyncState); }
        public RemoveScopesResponse EndRemoveScopes(System.IAsyncResult result) { return base.Channel.EndRemoveScopes(result); }
        public RestoreSystemResponse RestoreSystem(RestoreSystemRequest request) { return base.Channel.RestoreSystem(request); }
        public System.IAsyncResult BeginRestoreSystem(RestoreSystemRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRestoreSystem(request, callback, asyncState); }
        public RestoreSystemResponse EndRestoreSystem(System.IAsyncResult result) { return base.Channel.EndRestoreSystem(result); }
        public SetAccessPolicyResponse SetAccessPolicy(SetAccessPolicyRequest request) { return base.Channel.SetAccessPolicy(request); }
        public System.IAsyncResult BeginSetAccessPolicy(SetAccessPolicyRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetAccessPolicy(request, callback, asyncState); }
        public SetAccessPolicyResponse EndSetAccessPolicy(System.IAsyncResult result) { return base.Channel.EndSetAccessPolicy(result); }
        public SetCertificatesStatusResponse SetCertificatesStatus(SetCertificatesStatusRequest request) { return base.Channel.SetCertificatesStatus(request); }
        public System.IAsyncResult BeginSetCertificatesStatus(SetCertificatesStatusRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetCertificatesStatus(request, callback, asyncState); }
        public SetCertificatesStatusResponse EndSetCertificatesStatus(System.IAsyncResult result) { return base.Channel.EndSetCertificatesStatus(result); }
        public SetClientCertificateModeResponse SetClientCertificateMode(SetClientCertificateModeRequest request) { return base.Channel.SetClientCertificateMode(request); }
        public System.IAsyncResult BeginSetClientCertificateMode(SetClientCertificateModeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetClientCertificateMode(request, callback, asyncState); }
        public SetClientCertificateModeResponse EndSetClientCertificateMode(System.IAsyncResult result) { return base.Channel.EndSetClientCertificateMode(result); }
        public SetDNSResponse SetDNS(SetDNSRequest request) { return base.Channel.SetDNS(request); }
        public System.IAsyncResult BeginSetDNS(SetDNSRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetDNS(request, callback, asyncState); }
        public SetDNSResponse EndSetDNS(System.IAsyncResult result) { return base.Channel.EndSetDNS(result); }
        public SetDPAddressesResponse SetDPAddresses(SetDPAddressesRequest request) { return base.Channel.SetDPAddresses(request); }
        public System.IAsyncResult BeginSetDPAddresses(SetDPAddressesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetDPAddresses(request, callback, asyncState); }
        public SetDPAddressesResponse EndSetDPAddresses(System.IAsyncResult result) { return base.Channel.EndSetDPAddresses(result); }
        public SetDiscoveryModeResponse SetDiscoveryMode(SetDiscoveryModeRequest request) { return base.Channel.SetDiscoveryMode(request); }
        public System.IAsyncResult BeginSetDiscoveryMode(SetDiscoveryModeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetDiscoveryMode(request, callback, asyncState); }
        public SetDiscoveryModeResponse EndSetDiscoveryMode(System.IAsyncResult result) { return base.Channel.EndSetDiscoveryMode(result); }
        public SetDynamicDNSResponse SetDynamicDNS(SetDynamicDNSRequest request) { return base.Channel.SetDynamicDNS(request); }
        public System.IAsyncResult BeginSetDynamicDNS(SetDynamicDNSRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetDynamicDNS(request, callback, asyncState); }
        public SetDynamicDNSResponse EndSetDynamicDNS(System.IAsyncResult result) { return base.Channel.EndSetDynamicDNS(result); }
        public SetHostnameResponse SetHostname(SetHostnameRequest request) { return base.Channel.SetHostname(request); }
        public System.IAsyncResult BeginSetHostname(SetHostnameRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetHostname(request, callback, asyncState); }
        public SetHostnameResponse EndSetHostname(System.IAsyncResult result) { return base.Channel.EndSetHostname(result); }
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
        public SetRelayOutputSettingsResponse SetRelayOutputSettings(SetRelayOutputSettingsRequest request) { return base.Channel.SetRelayOutputSettings(request); }
        public System.IAsyncResult BeginSetRelayOutputSettings(SetRelayOutputSettingsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetRelayOutputSettings(request, callback, asyncState); }
        public SetRelayOutputSettingsResponse EndSetRelayOutputSettings(System.IAsyncResult result) { return base.Channel.EndSetRelayOutputSettings(result); }
        public SetRelayOutputStateResponse SetRelayOutputState(SetRelayOutputStateRequest request) { return base.Channel.SetRelayOutputState(request); }
        public System.IAsyncResult BeginSetRelayOutputState(SetRelayOutputStateRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetRelayOutputState(request, callback, asyncState); }
        public SetRelayOutputStateResponse EndSetRelayOutputState(System.IAsyncResult result) { return base.Channel.EndSetRelayOutputState(result); }
        public SetRemoteDiscoveryModeResponse SetRemoteDiscoveryMode(SetRemoteDiscoveryModeRequest request) { return base.Channel.SetRemoteDiscoveryMode(request); }
        public System.IAsyncResult BeginSetRemoteDiscoveryMode(SetRemoteDiscoveryModeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetRemoteDiscoveryMode(request, callback, asyncState); }
        public SetRemoteDiscoveryModeResponse EndSetRemoteDiscoveryMode(System.IAsyncResult result) { return base.Channel.EndSetRemoteDiscoveryMode(result); }
        public SetScopesResponse SetScopes(SetScopesRequest request) { return base.Channel.SetScopes(request); }
        public System.IAsyncResult BeginSetScopes(SetScopesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetScopes(request, callback, asyncState); }
        public SetScopesResponse EndSetScopes(System.IAsyncResult result) { return base.Channel.EndSetScopes(result); }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetHostnameResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetHostnameResponse
    {
        public SetHostnameResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetRelayOutputSettingsResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetRelayOutputSettingsResponse
    {
        public SetRelayOutputSettingsResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetRelayOutputStateResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetRelayOutputStateResponse
    {
        public SetRelayOutputStateResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetZeroConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/device/wsdl", IsWrapped=true)]
    public partial class SetZeroConfigurationResponse
    {
        public SetZeroConfigurationResponse() { }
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

    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", ConfigurationName="OnvifServicesVer11.OnvifServiceReferencesVer11.EventPortType")]
    public interface EventPortType
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/events/wsdl/CreatePullPointSubscription", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreatePullPointSubscriptionResponse CreatePullPointSubscription(CreatePullPointSubscriptionRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/events/wsdl/CreatePullPointSubscription", ReplyAction="*")]
        System.IAsyncResult BeginCreatePullPointSubscription(CreatePullPointSubscriptionRequest request, System.AsyncCallback callback, object asyncState);

        CreatePullPointSubscriptionResponse EndCreatePullPointSubscription(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/events/wsdl/GetEventProperties", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetEventPropertiesResponse GetEventProperties(GetEventPropertiesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/events/wsdl/GetEventProperties", ReplyAction="*")]
        System.IAsyncResult BeginGetEventProperties(GetEventPropertiesRequest request, System.AsyncCallback callback, object asyncState);

        GetEventPropertiesResponse EndGetEventProperties(System.IAsyncResult result);

    }

    public interface EventPortTypeChannel : EventPortType, System.ServiceModel.IClientChannel { }

    public partial class EventPortTypeClient : System.ServiceModel.ClientBase<EventPortType>, EventPortType
    {
        public EventPortTypeClient() { }
        public EventPortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public CreatePullPointSubscriptionResponse CreatePullPointSubscription(CreatePullPointSubscriptionRequest request) { return base.Channel.CreatePullPointSubscription(request); }
        public System.IAsyncResult BeginCreatePullPointSubscription(CreatePullPointSubscriptionRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginCreatePullPointSubscription(request, callback, asyncState); }
        public CreatePullPointSubscriptionResponse EndCreatePullPointSubscription(System.IAsyncResult result) { return base.Channel.EndCreatePullPointSubscription(result); }
        public GetEventPropertiesResponse GetEventProperties(GetEventPropertiesRequest request) { return base.Channel.GetEventProperties(request); }
        public System.IAsyncResult BeginGetEventProperties(GetEventPropertiesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetEventProperties(request, callback, asyncState); }
        public GetEventPropertiesResponse EndGetEventProperties(System.IAsyncResult result) { return base.Channel.EndGetEventProperties(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/events/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", IsNullable=false)]
    public partial class CreatePullPointSubscription
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreatePullPointSubscriptionRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreatePullPointSubscription", Namespace="http://www.onvif.org/ver10/events/wsdl", Order=0)]
        public CreatePullPointSubscription CreatePullPointSubscription;

        public CreatePullPointSubscriptionRequest() { }
        public CreatePullPointSubscriptionRequest(CreatePullPointSubscription CreatePullPointSubscription) { this.CreatePullPointSubscription = CreatePullPointSubscription; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="CreatePullPointSubscriptionResponse", WrapperNamespace="http://www.onvif.org/ver10/events/wsdl", IsWrapped=true)]
    public partial class CreatePullPointSubscriptionResponse
    {
        public CreatePullPointSubscriptionResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/events/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", IsNullable=false)]
    public partial class GetEventProperties
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetEventPropertiesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetEventProperties", Namespace="http://www.onvif.org/ver10/events/wsdl", Order=0)]
        public GetEventProperties GetEventProperties;

        public GetEventPropertiesRequest() { }
        public GetEventPropertiesRequest(GetEventProperties GetEventProperties) { this.GetEventProperties = GetEventProperties; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetEventPropertiesResponse", WrapperNamespace="http://www.onvif.org/ver10/events/wsdl", IsWrapped=true)]
    public partial class GetEventPropertiesResponse
    {
        public GetEventPropertiesResponse() { }
    }

    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", ConfigurationName="OnvifServicesVer11.OnvifServiceReferencesVer11.Media")]
    public interface Media
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddAudioEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddAudioEncoderConfigurationResponse AddAudioEncoderConfiguration(AddAudioEncoderConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddAudioEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddAudioEncoderConfiguration(AddAudioEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddAudioEncoderConfigurationResponse EndAddAudioEncoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddAudioSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddAudioSourceConfigurationResponse AddAudioSourceConfiguration(AddAudioSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddAudioSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddAudioSourceConfiguration(AddAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddAudioSourceConfigurationResponse EndAddAudioSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddMetadataConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddMetadataConfigurationResponse AddMetadataConfiguration(AddMetadataConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddMetadataConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddMetadataConfiguration(AddMetadataConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddMetadataConfigurationResponse EndAddMetadataConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddPTZConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddPTZConfigurationResponse AddPTZConfiguration(AddPTZConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddPTZConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddPTZConfiguration(AddPTZConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddPTZConfigurationResponse EndAddPTZConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/AddVideoAnalyticsConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddVideoAnalyticsConfigurationResponse AddVideoAnalyticsConfiguration(AddVideoAnalyticsConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/AddVideoAnalyticsConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginAddVideoAnalyticsConfiguration(AddVideoAnalyticsConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        AddVideoAnalyticsConfigurationResponse EndAddVideoAnalyticsConfiguration(System.IAsyncResult result);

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

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/CreateProfile", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreateProfileResponse CreateProfile(CreateProfileRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/CreateProfile", ReplyAction="*")]
        System.IAsyncResult BeginCreateProfile(CreateProfileRequest request, System.AsyncCallback callback, object asyncState);

        CreateProfileResponse EndCreateProfile(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/DeleteProfile", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        DeleteProfileResponse DeleteProfile(DeleteProfileRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/DeleteProfile", ReplyAction="*")]
        System.IAsyncResult BeginDeleteProfile(DeleteProfileRequest request, System.AsyncCallback callback, object asyncState);

        DeleteProfileResponse EndDeleteProfile(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioEncoderConfigurationResponse1 GetAudioEncoderConfiguration(GetAudioEncoderConfigurationRequest1 request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioEncoderConfiguration(GetAudioEncoderConfigurationRequest1 request, System.AsyncCallback callback, object asyncState);

        GetAudioEncoderConfigurationResponse1 EndGetAudioEncoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioEncoderConfigurationOptionsResponse GetAudioEncoderConfigurationOptions(GetAudioEncoderConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioEncoderConfigurationOptions(GetAudioEncoderConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioEncoderConfigurationOptionsResponse EndGetAudioEncoderConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioEncoderConfigurationsResponse GetAudioEncoderConfigurations(GetAudioEncoderConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioEncoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioEncoderConfigurations(GetAudioEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioEncoderConfigurationsResponse EndGetAudioEncoderConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioSourceConfigurationResponse1 GetAudioSourceConfiguration(GetAudioSourceConfigurationRequest1 request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioSourceConfiguration(GetAudioSourceConfigurationRequest1 request, System.AsyncCallback callback, object asyncState);

        GetAudioSourceConfigurationResponse1 EndGetAudioSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetAudioSourceConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAudioSourceConfigurationOptionsResponse GetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetAudioSourceConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetAudioSourceConfigurationOptionsResponse EndGetAudioSourceConfigurationOptions(System.IAsyncResult result);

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

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioEncoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCompatibleAudioEncoderConfigurationsResponse1 GetCompatibleAudioEncoderConfigurations(GetCompatibleAudioEncoderConfigurationsRequest1 request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioEncoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleAudioEncoderConfigurations(GetCompatibleAudioEncoderConfigurationsRequest1 request, System.AsyncCallback callback, object asyncState);

        GetCompatibleAudioEncoderConfigurationsResponse1 EndGetCompatibleAudioEncoderConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioSourceConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCompatibleAudioSourceConfigurationsResponse1 GetCompatibleAudioSourceConfigurations(GetCompatibleAudioSourceConfigurationsRequest1 request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleAudioSourceConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleAudioSourceConfigurations(GetCompatibleAudioSourceConfigurationsRequest1 request, System.AsyncCallback callback, object asyncState);

        GetCompatibleAudioSourceConfigurationsResponse1 EndGetCompatibleAudioSourceConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleMetadataConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCompatibleMetadataConfigurationsResponse1 GetCompatibleMetadataConfigurations(GetCompatibleMetadataConfigurationsRequest1 request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleMetadataConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleMetadataConfigurations(GetCompatibleMetadataConfigurationsRequest1 request, System.AsyncCallback callback, object asyncState);

        GetCompatibleMetadataConfigurationsResponse1 EndGetCompatibleMetadataConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoAnalyticsConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCompatibleVideoAnalyticsConfigurationsResponse1 GetCompatibleVideoAnalyticsConfigurations(GetCompatibleVideoAnalyticsConfigurationsRequest1 request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoAnalyticsConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleVideoAnalyticsConfigurations(GetCompatibleVideoAnalyticsConfigurationsRequest1 request, System.AsyncCallback callback, object asyncState);

        GetCompatibleVideoAnalyticsConfigurationsResponse1 EndGetCompatibleVideoAnalyticsConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoEncoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCompatibleVideoEncoderConfigurationsResponse1 GetCompatibleVideoEncoderConfigurations(GetCompatibleVideoEncoderConfigurationsRequest1 request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoEncoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleVideoEncoderConfigurations(GetCompatibleVideoEncoderConfigurationsRequest1 request, System.AsyncCallback callback, object asyncState);

        GetCompatibleVideoEncoderConfigurationsResponse1 EndGetCompatibleVideoEncoderConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoSourceConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCompatibleVideoSourceConfigurationsResponse1 GetCompatibleVideoSourceConfigurations(GetCompatibleVideoSourceConfigurationsRequest1 request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetCompatibleVideoSourceConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetCompatibleVideoSourceConfigurations(GetCompatibleVideoSourceConfigurationsRequest1 request, System.AsyncCallback callback, object asyncState);

        GetCompatibleVideoSourceConfigurationsResponse1 EndGetCompatibleVideoSourceConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetGuaranteedNumberOfVideoEncoderInstances", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetGuaranteedNumberOfVideoEncoderInstancesResponse GetGuaranteedNumberOfVideoEncoderInstances(GetGuaranteedNumberOfVideoEncoderInstancesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetGuaranteedNumberOfVideoEncoderInstances", ReplyAction="*")]
        System.IAsyncResult BeginGetGuaranteedNumberOfVideoEncoderInstances(GetGuaranteedNumberOfVideoEncoderInstancesRequest request, System.AsyncCallback callback, object asyncState);

        GetGuaranteedNumberOfVideoEncoderInstancesResponse EndGetGuaranteedNumberOfVideoEncoderInstances(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetMetadataConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMetadataConfigurationResponse1 GetMetadataConfiguration(GetMetadataConfigurationRequest1 request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetMetadataConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetMetadataConfiguration(GetMetadataConfigurationRequest1 request, System.AsyncCallback callback, object asyncState);

        GetMetadataConfigurationResponse1 EndGetMetadataConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetMetadataConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMetadataConfigurationOptionsResponse GetMetadataConfigurationOptions(GetMetadataConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetMetadataConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetMetadataConfigurationOptions(GetMetadataConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetMetadataConfigurationOptionsResponse EndGetMetadataConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetMetadataConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMetadataConfigurationsResponse GetMetadataConfigurations(GetMetadataConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetMetadataConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetMetadataConfigurations(GetMetadataConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetMetadataConfigurationsResponse EndGetMetadataConfigurations(System.IAsyncResult result);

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

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetSnapshotUri", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetSnapshotUriResponse GetSnapshotUri(GetSnapshotUriRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetSnapshotUri", ReplyAction="*")]
        System.IAsyncResult BeginGetSnapshotUri(GetSnapshotUriRequest request, System.AsyncCallback callback, object asyncState);

        GetSnapshotUriResponse EndGetSnapshotUri(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetStreamUri", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetStreamUriResponse GetStreamUri(GetStreamUriRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetStreamUri", ReplyAction="*")]
        System.IAsyncResult BeginGetStreamUri(GetStreamUriRequest request, System.AsyncCallback callback, object asyncState);

        GetStreamUriResponse EndGetStreamUri(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoAnalyticsConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoAnalyticsConfigurationResponse1 GetVideoAnalyticsConfiguration(GetVideoAnalyticsConfigurationRequest1 request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoAnalyticsConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoAnalyticsConfiguration(GetVideoAnalyticsConfigurationRequest1 request, System.AsyncCallback callback, object asyncState);

        GetVideoAnalyticsConfigurationResponse1 EndGetVideoAnalyticsConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoAnalyticsConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoAnalyticsConfigurationsResponse GetVideoAnalyticsConfigurations(GetVideoAnalyticsConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoAnalyticsConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoAnalyticsConfigurations(GetVideoAnalyticsConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoAnalyticsConfigurationsResponse EndGetVideoAnalyticsConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoEncoderConfigurationResponse1 GetVideoEncoderConfiguration(GetVideoEncoderConfigurationRequest1 request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoEncoderConfiguration(GetVideoEncoderConfigurationRequest1 request, System.AsyncCallback callback, object asyncState);

        GetVideoEncoderConfigurationResponse1 EndGetVideoEncoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoEncoderConfigurationOptionsResponse GetVideoEncoderConfigurationOptions(GetVideoEncoderConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoEncoderConfigurationOptions(GetVideoEncoderConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoEncoderConfigurationOptionsResponse EndGetVideoEncoderConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoEncoderConfigurationsResponse GetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoEncoderConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoEncoderConfigurationsResponse EndGetVideoEncoderConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoSourceConfigurationResponse1 GetVideoSourceConfiguration(GetVideoSourceConfigurationRequest1 request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSourceConfiguration(GetVideoSourceConfigurationRequest1 request, System.AsyncCallback callback, object asyncState);

        GetVideoSourceConfigurationResponse1 EndGetVideoSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfigurationOptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoSourceConfigurationOptionsResponse GetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfigurationOptions", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoSourceConfigurationOptionsResponse EndGetVideoSourceConfigurationOptions(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfigurations", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoSourceConfigurationsResponse GetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSourceConfigurations", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoSourceConfigurationsResponse EndGetVideoSourceConfigurations(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSources", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetVideoSourcesResponse GetVideoSources(GetVideoSourcesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/GetVideoSources", ReplyAction="*")]
        System.IAsyncResult BeginGetVideoSources(GetVideoSourcesRequest request, System.AsyncCallback callback, object asyncState);

        GetVideoSourcesResponse EndGetVideoSources(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveAudioEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemoveAudioEncoderConfigurationResponse RemoveAudioEncoderConfiguration(RemoveAudioEncoderConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemoveAudioEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveAudioEncoderConfiguration(RemoveAudioEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveAudioEncoderConfigurationResponse EndRemoveAudioEncoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveAudioSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemoveAudioSourceConfigurationResponse RemoveAudioSourceConfiguration(RemoveAudioSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemoveAudioSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveAudioSourceConfiguration(RemoveAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveAudioSourceConfigurationResponse EndRemoveAudioSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveMetadataConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemoveMetadataConfigurationResponse RemoveMetadataConfiguration(RemoveMetadataConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemoveMetadataConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveMetadataConfiguration(RemoveMetadataConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveMetadataConfigurationResponse EndRemoveMetadataConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemovePTZConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemovePTZConfigurationResponse RemovePTZConfiguration(RemovePTZConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemovePTZConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemovePTZConfiguration(RemovePTZConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemovePTZConfigurationResponse EndRemovePTZConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/RemoveVideoAnalyticsConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RemoveVideoAnalyticsConfigurationResponse RemoveVideoAnalyticsConfiguration(RemoveVideoAnalyticsConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/RemoveVideoAnalyticsConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginRemoveVideoAnalyticsConfiguration(RemoveVideoAnalyticsConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        RemoveVideoAnalyticsConfigurationResponse EndRemoveVideoAnalyticsConfiguration(System.IAsyncResult result);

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

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetAudioEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetAudioEncoderConfigurationResponse SetAudioEncoderConfiguration(SetAudioEncoderConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetAudioEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetAudioEncoderConfiguration(SetAudioEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetAudioEncoderConfigurationResponse EndSetAudioEncoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetAudioSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetAudioSourceConfigurationResponse SetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetAudioSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetAudioSourceConfigurationResponse EndSetAudioSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetMetadataConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetMetadataConfigurationResponse SetMetadataConfiguration(SetMetadataConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetMetadataConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetMetadataConfiguration(SetMetadataConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetMetadataConfigurationResponse EndSetMetadataConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetSynchronizationPoint", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetSynchronizationPointResponse SetSynchronizationPoint(SetSynchronizationPointRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetSynchronizationPoint", ReplyAction="*")]
        System.IAsyncResult BeginSetSynchronizationPoint(SetSynchronizationPointRequest request, System.AsyncCallback callback, object asyncState);

        SetSynchronizationPointResponse EndSetSynchronizationPoint(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetVideoAnalyticsConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoAnalyticsConfigurationResponse SetVideoAnalyticsConfiguration(SetVideoAnalyticsConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetVideoAnalyticsConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetVideoAnalyticsConfiguration(SetVideoAnalyticsConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoAnalyticsConfigurationResponse EndSetVideoAnalyticsConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetVideoEncoderConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoEncoderConfigurationResponse SetVideoEncoderConfiguration(SetVideoEncoderConfigurationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetVideoEncoderConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetVideoEncoderConfiguration(SetVideoEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState);

        SetVideoEncoderConfigurationResponse EndSetVideoEncoderConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/SetVideoSourceConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetVideoSourceConfigurationResponse1 SetVideoSourceConfiguration(SetVideoSourceConfigurationRequest1 request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/SetVideoSourceConfiguration", ReplyAction="*")]
        System.IAsyncResult BeginSetVideoSourceConfiguration(SetVideoSourceConfigurationRequest1 request, System.AsyncCallback callback, object asyncState);

        SetVideoSourceConfigurationResponse1 EndSetVideoSourceConfiguration(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/StartMulticastStreaming", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        StartMulticastStreamingResponse StartMulticastStreaming(StartMulticastStreamingRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/StartMulticastStreaming", ReplyAction="*")]
        System.IAsyncResult BeginStartMulticastStreaming(StartMulticastStreamingRequest request, System.AsyncCallback callback, object asyncState);

        StartMulticastStreamingResponse EndStartMulticastStreaming(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/media/wsdl/StopMulticastStreaming", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        StopMulticastStreamingResponse StopMulticastStreaming(StopMulticastStreamingRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/media/wsdl/StopMulticastStreaming", ReplyAction="*")]
        System.IAsyncResult BeginStopMulticastStreaming(StopMulticastStreamingRequest request, System.AsyncCallback callback, object asyncState);

        StopMulticastStreamingResponse EndStopMulticastStreaming(System.IAsyncResult result);

    }

    public interface MediaChannel : Media, System.ServiceModel.IClientChannel { }

    public partial class MediaClient : System.ServiceModel.ClientBase<Media>, Media
    {
        public MediaClient() { }
        public MediaClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public AddAudioEncoderConfigurationResponse AddAudioEncoderConfiguration(AddAudioEncoderConfigurationRequest request) { return base.Channel.AddAudioEncoderConfiguration(request); }
        public System.IAsyncResult BeginAddAudioEncoderConfiguration(AddAudioEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginAddAudioEncoderConfiguration(request, callback, asyncState); }
        public AddAudioEncoderConfigurationResponse EndAddAudioEncoderConfiguration(System.IAsyncResult result) { return base.Channel.EndAddAudioEncoderConfiguration(result); }
        public AddAudioSourceConfigurationResponse AddAudioSourceConfiguration(AddAudioSourceConfigurationRequest request) { return base.Channel.AddAudioSourceConfiguration(request); }
        public System.IAsyncResult BeginAddAudioSourceConfiguration(AddAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginAddAudioSourceConfiguration(request, callback, asyncState); }
        public AddAudioSourceConfigurationResponse EndAddAudioSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndAddAudioSourceConfiguration(result); }
        public AddMetadataConfigurationResponse AddMetadataConfiguration(AddMetadataConfigurationRequest request) { return base.Channel.AddMetadataConfiguration(request); }
        public System.IAsyncResult BeginAddMetadataConfiguration(AddMetadataConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginAddMetadataConfiguration(request, callback, asyncState); }
        public AddMetadataConfigurationResponse EndAddMetadataConfiguration(System.IAsyncResult result) { return base.Channel.EndAddMetadataConfiguration(result); }
        public AddPTZConfigurationResponse AddPTZConfiguration(AddPTZConfigurationRequest request) { return base.Channel.AddPTZConfiguration(request); }
        public System.IAsyncResult BeginAddPTZConfiguration(AddPTZConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginAddPTZConfiguration(request, callback, asyncState); }
        public AddPTZConfigurationResponse EndAddPTZConfiguration(System.IAsyncResult result) { return base.Channel.EndAddPTZConfiguration(result); }
        public AddVideoAnalyticsConfigurationResponse AddVideoAnalyticsConfiguration(AddVideoAnalyticsConfigurationRequest request) { return base.Channel.AddVideoAnalyticsConfiguration(request); }
        public System.IAsyncResult BeginAddVideoAnalyticsConfiguration(AddVideoAnalyticsConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginAddVideoAnalyticsConfiguration(request, callback, asyncState); }
        public AddVideoAnalyticsConfigurationResponse EndAddVideoAnalyticsConfiguration(System.IAsyncResult result) { return base.Channel.EndAddVideoAnalyticsConfiguration(result); }
        public AddVideoEncoderConfigurationResponse AddVideoEncoderConfiguration(AddVideoEncoderConfigurationRequest request) { return base.Channel.AddVideoEncoderConfiguration(request); }
        public System.IAsyncResult BeginAddVideoEncoderConfiguration(AddVideoEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginAddVideoEncoderConfiguration(request, callback, asyncState); }
        public AddVideoEncoderConfigurationResponse EndAddVideoEncoderConfiguration(System.IAsyncResult result) { return base.Channel.EndAddVideoEncoderConfiguration(result); }
        public AddVideoSourceConfigurationResponse AddVideoSourceConfiguration(AddVideoSourceConfigurationRequest request) { return base.Channel.AddVideoSourceConfiguration(request); }
        public System.IAsyncResult BeginAddVideoSourceConfiguration(AddVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginAddVideoSourceConfiguration(request, callback, asyncState); }
        public AddVideoSourceConfigurationResponse EndAddVideoSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndAddVideoSourceConfiguration(result); }
        public CreateProfileResponse CreateProfile(CreateProfileRequest request) { return base.Channel.CreateProfile(request); }
        public System.IAsyncResult BeginCreateProfile(CreateProfileRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginCreateProfile(request, callback, asyncState); }
        public CreateProfileResponse EndCreateProfile(System.IAsyncResult result) { return base.Channel.EndCreateProfile(result); }
        public DeleteProfileResponse DeleteProfile(DeleteProfileRequest request) { return base.Channel.DeleteProfile(request); }
        public System.IAsyncResult BeginDeleteProfile(DeleteProfileRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginDeleteProfile(request, callback, asyncState); }
        public DeleteProfileResponse EndDeleteProfile(System.IAsyncResult result) { return base.Channel.EndDeleteProfile(result); }
        public GetAudioEncoderConfigurationResponse1 GetAudioEncoderConfiguration(GetAudioEncoderConfigurationRequest1 request) { return base.Channel.GetAudioEncoderConfiguration(request); }
        public System.IAsyncResult BeginGetAudioEncoderConfiguration(GetAudioEncoderConfigurationRequest1 request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioEncoderConfiguration(request, callback, asyncState); }
        public GetAudioEncoderConfigurationResponse1 EndGetAudioEncoderConfiguration(System.IAsyncResult result) { return base.Channel.EndGetAudioEncoderConfiguration(result); }
        public GetAudioEncoderConfigurationOptionsResponse GetAudioEncoderConfigurationOptions(GetAudioEncoderConfigurationOptionsRequest request) { return base.Channel.GetAudioEncoderConfigurationOptions(request); }
        public System.IAsyncResult BeginGetAudioEncoderConfigurationOptions(GetAudioEncoderConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioEncoderConfigurationOptions(request, callback, asyncState); }
        public GetAudioEncoderConfigurationOptionsResponse EndGetAudioEncoderConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetAudioEncoderConfigurationOptions(result); }
        public GetAudioEncoderConfigurationsResponse GetAudioEncoderConfigurations(GetAudioEncoderConfigurationsRequest request) { return base.Channel.GetAudioEncoderConfigurations(request); }
        public System.IAsyncResult BeginGetAudioEncoderConfigurations(GetAudioEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioEncoderConfigurations(request, callback, asyncState); }
        public GetAudioEncoderConfigurationsResponse EndGetAudioEncoderConfigurations(System.IAsyncResult result) { return base.Channel.EndGetAudioEncoderConfigurations(result); }
        public GetAudioSourceConfigurationResponse1 GetAudioSourceConfiguration(GetAudioSourceConfigurationRequest1 request) { return base.Channel.GetAudioSourceConfiguration(request); }
        public System.IAsyncResult BeginGetAudioSourceConfiguration(GetAudioSourceConfigurationRequest1 request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioSourceConfiguration(request, callback, asyncState); }
        public GetAudioSourceConfigurationResponse1 EndGetAudioSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndGetAudioSourceConfiguration(result); }
        public GetAudioSourceConfigurationOptionsResponse GetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request) { return base.Channel.GetAudioSourceConfigurationOptions(request); }
        public System.IAsyncResult BeginGetAudioSourceConfigurationOptions(GetAudioSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioSourceConfigurationOptions(request, callback, asyncState); }
        public GetAudioSourceConfigurationOptionsResponse EndGetAudioSourceConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetAudioSourceConfigurationOptions(result); }
        public GetAudioSourceConfigurationsResponse GetAudioSourceConfigurations(GetAudioSourceConfigurationsRequest request) { return base.Channel.GetAudioSourceConfigurations(request); }
        public System.IAsyncResult BeginGetAudioSourceConfigurations(GetAudioSourceConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioSourceConfigurations(request, callback, asyncState); }
        public GetAudioSourceConfigurationsResponse EndGetAudioSourceConfigurations(System.IAsyncResult result) { return base.Channel.EndGetAudioSourceConfigurations(result); }
        public GetAudioSourcesResponse GetAudioSources(GetAudioSourcesRequest request) { return base.Channel.GetAudioSources(request); }
        public System.IAsyncResult BeginGetAudioSources(GetAudioSourcesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetAudioSources(request, callback, asyncState); }
        public GetAudioSourcesResponse EndGetAudioSources(System.IAsyncResult result) { return base.Channel.EndGetAudioSources(result); }
        public GetCompatibleAudioEncoderConfigurationsResponse1 GetCompatibleAudioEncoderConfigurations(GetCompatibleAudioEncoderConfigurationsRequest1 request) { return base.Channel.GetCompatibleAudioEncoderConfigurations(request); }
        public System.IAsyncResult BeginGetCompatibleAudioEncoderConfigurations(GetCompatibleAudioEncoderConfigurationsRequest1 request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCompatibleAudioEncoderConfigurations(request, callback, asyncState); }
        public GetCompatibleAudioEncoderConfigurationsResponse1 EndGetCompatibleAudioEncoderConfigurations(System.IAsyncResult result) { return base.Channel.EndGetCompatibleAudioEncoderConfigurations(result); }
        public GetCompatibleAudioSourceConfigurationsResponse1 GetCompatibleAudioSourceConfigurations(GetCompatibleAudioSourceConfigurationsRequest1 request) { return base.Channel.GetCompatibleAudioSourceConfigurations(request); }
        public System.IAsyncResult BeginGetCompatibleAudioSourceConfigurations(GetCompatibleAudioSourceConfigurationsRequest1 request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCompatibleAudioSourceConfigurations(request, callback, asyncState); }
        public GetCompatibleAudioSourceConfigurationsResponse1 EndGetCompatibleAudioSourceConfigurations(System.IAsyncResult result) { return base.Channel.EndGetCompatibleAudioSourceConfigurations(result); }
        public GetCompatibleMetadataConfigurationsResponse1 GetCompatibleMetadataConfigurations(GetCompatibleMetadataConfigurationsRequest1 request) { return base.Channel.GetCompatibleMetadataConfigurations(request); }
        public System.IAsyncResult BeginGetCompatibleMetadataConfigurations(GetCompatibleMetadataConfigurationsRequest1 request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCompatibleMetadataConfigurations(request, callback, asyncState); }
        public GetCompatibleMetadataConfigurationsResponse1 EndGetCompatibleMetadataConfigurations(System.IAsyncResult result) { return base.Channel.EndGetCompatibleMetadataConfigurations(result); }
        public GetCompatibleVideoAnalyticsConfigurationsResponse1 GetCompatibleVideoAnalyticsConfigurations(GetCompatibleVideoAnalyticsConfigurationsRequest1 request) { return base.Channel.GetCompatibleVideoAnalyticsConfigurations(request); }
        public System.IAsyncResult BeginGetCompatibleVideoAnalyticsConfigurations(GetCompatibleVideoAnalyticsConfigurationsRequest1 request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCompatibleVideoAnalyticsConfigurations(request, callback, asyncState); }
        public GetCompatibleVideoAnalyticsConfigurationsResponse1 EndGetCompatibleVideoAnalyticsConfigurations(System.IAsyncResult result) { return base.Channel.EndGetCompatibleVideoAnalyticsConfigurations(result); }
        public GetCompatibleVideoEncoderConfigurationsResponse1 GetCompatibleVideoEncoderConfigurations(GetCompatibleVideoEncoderConfigurationsRequest1 request) { return base.Channel.GetCompatibleVideoEncoderConfigurations(request); }
        public System.IAsyncResult BeginGetCompatibleVideoEncoderConfigurations(GetCompatibleVideoEncoderConfigurationsRequest1 request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCompatibleVideoEncoderConfigurations(request, callback, asyncState); }
        public GetCompatibleVideoEncoderConfigurationsResponse1 EndGetCompatibleVideoEncoderConfigurations(System.IAsyncResult result) { return base.Channel.EndGetCompatibleVideoEncoderConfigurations(result); }
        public GetCompatibleVideoSourceConfigurationsResponse1 GetCompatibleVideoSourceConfigurations(GetCompatibleVideoSourceConfigurationsRequest1 request) { return base.Channel.GetCompatibleVideoSourceConfigurations(request); }
        public System.IAsyncResult BeginGetCompatibleVideoSourceConfigurations(GetCompatibleVideoSourceConfigurationsRequest1 request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCompatibleVideoSourceConfigurations(request, callback, asyncState); }
        public GetCompatibleVideoSourceConfigurationsResponse1 EndGetCompatibleVideoSourceConfigurations(System.IAsyncResult result) { return base.Channel.EndGetCompatibleVideoSourceConfigurations(result); }
        public GetGuaranteedNumberOfVideoEncoderInstancesResponse GetGuaranteedNumberOfVideoEncoderInstances(GetGuaranteedNumberOfVideoEncoderInstancesRequest request) { return base.Channel.GetGuaranteedNumberOfVideoEncoderInstances(request); }
        public System.IAsyncResult BeginGetGuaranteedNumberOfVideoEncoderInstances(GetGuaranteedNumberOfVideoEncoderInstancesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetGuaranteedNumberOfVideoEncoderInstances(request, callback, asyncState); }
        public GetGuaranteedNumberOfVideoEncoderInstancesResponse EndGetGuaranteedNumberOfVideoEncoderInstances(System.IAsyncResult result) { return base.Channel.EndGetGuaranteedNumberOfVideoEncoderInstances(result); }
        public GetMetadataConfigurationResponse1 GetMetadataConfiguration(GetMetadataConfigurationRequest1 request) { return base.Channel.GetMetadataConfiguration(request); }
        public System.IAsyncResult BeginGetMetadataConfiguration(GetMetadataConfigurationRequest1 request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetMetadataConfiguration(request, callback, asyncState); }
        public GetMetadataConfigurationResponse1 EndGetMetadataConfiguration(System.IAsyncResult result) { return base.Channel.EndGetMetadataConfiguration(result); }
        public GetMetadataConfigurationOptionsResponse GetMetadataConfigurationOptions(GetMetadataConfigurationOptionsRequest request) { return base.Channel.GetMetadataConfigurationOptions(request); }
        public System.IAsyncResult BeginGetMetadataConfigurationOptions(GetMetadataConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetMetadataConfigurationOptions(request, callback, asyncState); }
        public GetMetadataConfigurationOptionsResponse EndGetMetadataConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetMetadataConfigurationOptions(result); }
        public GetMetadataConfigurationsResponse GetMetadataConfigurations(GetMetadataConfigurationsRequest request) { return base.Channel.GetMetadataConfigurations(request); }
        public System.IAsyncResult BeginGetMetadataConfigurations(GetMetadataConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetMetadataConfigurations(request, callback, asyncState); }
        public GetMetadataConfigurationsResponse EndGetMetadataConfigurations(System.IAsyncResult result) { return base.Channel.EndGetMetadataConfigurations(result); }
        public GetProfileResponse GetProfile(GetProfileRequest request) { return base.Channel.GetProfile(request); }
        public System.IAsyncResult BeginGetProfile(GetProfileRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetProfile(request, callback, asyncState); }
        public GetProfileResponse EndGetProfile(System.IAsyncResult result) { return base.Channel.EndGetProfile(result); }
        public GetProfilesResponse GetProfiles(GetProfilesRequest request) { return base.Channel.GetProfiles(request); }
        public System.IAsyncResult BeginGetProfiles(GetProfilesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetProfiles(request, callback, asyncState); }
        public GetProfilesResponse EndGetProfiles(System.IAsyncResult result) { return base.Channel.EndGetProfiles(result); }
        public GetSnapshotUriResponse GetSnapshotUri(GetSnapshotUriRequest request) { return base.Channel.GetSnapshotUri(request); }
        public System.IAsyncResult BeginGetSnapshotUri(GetSnapshotUriRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetSnapshotUri(request, callback, asyncState); }
        public GetSnapshotUriResponse EndGetSnapshotUri(System.IAsyncResult result) { return base.Channel.EndGetSnapshotUri(result); }
        public GetStreamUriResponse GetStreamUri(GetStreamUriRequest request) { return base.Channel.GetStreamUri(request); }
        public System.IAsyncResult BeginGetStreamUri(GetStreamUriRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetStreamUri(request, callback, asyncState); }
        public GetStreamUriResponse EndGetStreamUri(System.IAsyncResult result) { return base.Channel.EndGetStreamUri(result); }
        public GetVideoAnalyticsConfigurationResponse1 GetVideoAnalyticsConfiguration(GetVideoAnalyticsConfigurationRequest1 request) { return base.Channel.GetVideoAnalyticsConfiguration(request); }
        public System.IAsyncResult BeginGetVideoAnalyticsConfiguration(GetVideoAnalyticsConfigurationRequest1 request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoAnalyticsConfiguration(request, callback, asyncState); }
        public GetVideoAnalyticsConfigurationResponse1 EndGetVideoAnalyticsConfiguration(System.IAsyncResult result) { return base.Channel.EndGetVideoAnalyticsConfiguration(result); }
        public GetVideoAnalyticsConfigurationsResponse GetVideoAnalyticsConfigurations(GetVideoAnalyticsConfigurationsRequest request) { return base.Channel.GetVideoAnalyticsConfigurations(request); }
        public System.IAsyncResult BeginGetVideoAnalyticsConfigurations(GetVideoAnalyticsConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoAnalyticsConfigurations(request, callback, asyncState); }
        public GetVideoAnalyticsConfigurationsResponse EndGetVideoAnalyticsConfigurations(System.IAsyncResult result) { return base.Channel.EndGetVideoAnalyticsConfigurations(result); }
        public GetVideoEncoderConfigurationResponse1 GetVideoEncoderConfiguration(GetVideoEncoderConfigurationRequest1 request) { return base.Channel.GetVideoEncoderConfiguration(request); }
        public System.IAsyncResult BeginGetVideoEncoderConfiguration(GetVideoEncoderConfigurationRequest1 request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoEncoderConfiguration(request, callback, asyncState); }
        public GetVideoEncoderConfigurationResponse1 EndGetVideoEncoderConfiguration(System.IAsyncResult result) { return base.Channel.EndGetVideoEncoderConfiguration(result); }
        public GetVideoEncoderConfigurationOptionsResponse GetVideoEncoderConfigurationOptions(GetVideoEncoderConfigurationOptionsRequest request) { return base.Channel.GetVideoEncoderConfigurationOptions(request); }
        public System.IAsyncResult BeginGetVideoEncoderConfigurationOptions(GetVideoEncoderConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoEncoderConfigurationOptions(request, callback, asyncState); }
        public GetVideoEncoderConfigurationOptionsResponse EndGetVideoEncoderConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetVideoEncoderConfigurationOptions(result); }
        public GetVideoEncoderConfigurationsResponse GetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request) { return base.Channel.GetVideoEncoderConfigurations(request); }
        public System.IAsyncResult BeginGetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoEncoderConfigurations(request, callback, asyncState); }
        public GetVideoEncoderConfigurationsResponse EndGetVideoEncoderConfigurations(System.IAsyncResult result) { return base.Channel.EndGetVideoEncoderConfigurations(result); }
        public GetVideoSourceConfigurationResponse1 GetVideoSourceConfiguration(GetVideoSourceConfigurationRequest1 request) { return base.Channel.GetVideoSourceConfiguration(request); }
        public System.IAsyncResult BeginGetVideoSourceConfiguration(GetVideoSourceConfigurationRequest1 request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoSourceConfiguration(request, callback, asyncState); }
        public GetVideoSourceConfigurationResponse1 EndGetVideoSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndGetVideoSourceConfiguration(result); }
        public GetVideoSourceConfigurationOptionsResponse GetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request) { return base.Channel.GetVideoSourceConfigurationOptions(request); }
        public System.IAsyncResult BeginGetVideoSourceConfigurationOptions(GetVideoSourceConfigurationOptionsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoSourceConfigurationOptions(request, callback, asyncState); }
        public GetVideoSourceConfigurationOptionsResponse EndGetVideoSourceConfigurationOptions(System.IAsyncResult result) { return base.Channel.EndGetVideoSourceConfigurationOptions(result); }
        public GetVideoSourceConfigurationsResponse GetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request) { return base.Channel.GetVideoSourceConfigurations(request); }
        public System.IAsyncResult BeginGetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoSourceConfigurations(request, callback, asyncState); }
        public GetVideoSourceConfigurationsResponse EndGetVideoSourceConfigurations(System.IAsyncResult result) { return base.Channel.EndGetVideoSourceConfigurations(result); }
        public GetVideoSourcesResponse GetVideoSources(GetVideoSourcesRequest request) { return base.Channel.GetVideoSources(request); }
        public System.IAsyncResult BeginGetVideoSources(GetVideoSourcesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetVideoSources(request, callback, asyncState); }
        public GetVideoSourcesResponse EndGetVideoSources(System.IAsyncResult result) { return base.Channel.EndGetVideoSources(result); }
        public RemoveAudioEncoderConfigurationResponse RemoveAudioEncoderConfiguration(RemoveAudioEncoderConfigurationRequest request) { return base.Channel.RemoveAudioEncoderConfiguration(request); }
        public System.IAsyncResult BeginRemoveAudioEncoderConfiguration(RemoveAudioEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemoveAudioEncoderConfiguration(request, callback, asyncState); }
        public RemoveAudioEncoderConfigurationResponse EndRemoveAudioEncoderConfiguration(System.IAsyncResult result) { return base.Channel.EndRemoveAudioEncoderConfiguration(result); }
        public RemoveAudioSourceConfigurationResponse RemoveAudioSourceConfiguration(RemoveAudioSourceConfigurationRequest request) { return base.Channel.RemoveAudioSourceConfiguration(request); }
        public System.IAsyncResult BeginRemoveAudioSourceConfiguration(RemoveAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemoveAudioSourceConfiguration(request, callback, asyncState); }
        public RemoveAudioSourceConfigurationResponse EndRemoveAudioSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndRemoveAudioSourceConfiguration(result); }
        public RemoveMetadataConfigurationResponse RemoveMetadataConfiguration(RemoveMetadataConfigurationRequest request) { return base.Channel.RemoveMetadataConfiguration(request); }
        public System.IAsyncResult BeginRemoveMetadataConfiguration(RemoveMetadataConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemoveMetadataConfiguration(request, callback, asyncState); }
        public RemoveMetadataConfigurationResponse EndRemoveMetadataConfiguration(System.IAsyncResult result) { return base.Channel.EndRemoveMetadataConfiguration(result); }
        public RemovePTZConfigurationResponse RemovePTZConfiguration(RemovePTZConfigurationRequest request) { return base.Channel.RemovePTZConfiguration(request); }
        public System.IAsyncResult BeginRemovePTZConfiguration(RemovePTZConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemovePTZConfiguration(request, callback, asyncState); }
        public RemovePTZConfigurationResponse EndRemovePTZConfiguration(System.IAsyncResult result) { return base.Channel.EndRemovePTZConfiguration(result); }
        public RemoveVideoAnalyticsConfigurationResponse RemoveVideoAnalyticsConfiguration(RemoveVideoAnalyticsConfigurationRequest request) { return base.Channel.RemoveVideoAnalyticsConfiguration(request); }
        public System.IAsyncResult BeginRemoveVideoAnalyticsConfiguration(RemoveVideoAnalyticsConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemoveVideoAnalyticsConfiguration(request, callback, asyncState); }
        public RemoveVideoAnalyticsConfigurationResponse EndRemoveVideoAnalyticsConfiguration(System.IAsyncResult result) { return base.Channel.EndRemoveVideoAnalyticsConfiguration(result); }
        public RemoveVideoEncoderConfigurationResponse RemoveVideoEncoderConfiguration(RemoveVideoEncoderConfigurationRequest request) { return base.Channel.RemoveVideoEncoderConfiguration(request); }
        public System.IAsyncResult BeginRemoveVideoEncoderConfiguration(RemoveVideoEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemoveVideoEncoderConfiguration(request, callback, asyncState); }
        public RemoveVideoEncoderConfigurationResponse EndRemoveVideoEncoderConfiguration(System.IAsyncResult result) { return base.Channel.EndRemoveVideoEncoderConfiguration(result); }
        public RemoveVideoSourceConfigurationResponse RemoveVideoSourceConfiguration(RemoveVideoSourceConfigurationRequest request) { return base.Channel.RemoveVideoSourceConfiguration(request); }
        public System.IAsyncResult BeginRemoveVideoSourceConfiguration(RemoveVideoSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemoveVideoSourceConfiguration(request, callback, asyncState); }
        public RemoveVideoSourceConfigurationResponse EndRemoveVideoSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndRemoveVideoSourceConfiguration(result); }
        public SetAudioEncoderConfigurationResponse SetAudioEncoderConfiguration(SetAudioEncoderConfigurationRequest request) { return base.Channel.SetAudioEncoderConfiguration(request); }
        public System.IAsyncResult BeginSetAudioEncoderConfiguration(SetAudioEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetAudioEncoderConfiguration(request, callback, asyncState); }
        public SetAudioEncoderConfigurationResponse EndSetAudioEncoderConfiguration(System.IAsyncResult result) { return base.Channel.EndSetAudioEncoderConfiguration(result); }
        public SetAudioSourceConfigurationResponse SetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request) { return base.Channel.SetAudioSourceConfiguration(request); }
        public System.IAsyncResult BeginSetAudioSourceConfiguration(SetAudioSourceConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetAudioSourceConfiguration(request, callback, asyncState); }
        public SetAudioSourceConfigurationResponse EndSetAudioSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndSetAudioSourceConfiguration(result); }
        public SetMetadataConfigurationResponse SetMetadataConfiguration(SetMetadataConfigurationRequest request) { return base.Channel.SetMetadataConfiguration(request); }
        public System.IAsyncResult BeginSetMetadataConfiguration(SetMetadataConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetMetadataConfiguration(request, callback, asyncState); }
        public SetMetadataConfigurationResponse EndSetMetadataConfiguration(System.IAsyncResult result) { return base.Channel.EndSetMetadataConfiguration(result); }
        public SetSynchronizationPointResponse SetSynchronizationPoint(SetSynchronizationPointRequest request) { return base.Channel.SetSynchronizationPoint(request); }
        public System.IAsyncResult BeginSetSynchronizationPoint(SetSynchronizationPointRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetSynchronizationPoint(request, callback, asyncState); }
        public SetSynchronizationPointResponse EndSetSynchronizationPoint(System.IAsyncResult result) { return base.Channel.EndSetSynchronizationPoint(result); }
        public SetVideoAnalyticsConfigurationResponse SetVideoAnalyticsConfiguration(SetVideoAnalyticsConfigurationRequest request) { return base.Channel.SetVideoAnalyticsConfiguration(request); }
        public System.IAsyncResult BeginSetVideoAnalyticsConfiguration(SetVideoAnalyticsConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetVideoAnalyticsConfiguration(request, callback, asyncState); }
        public SetVideoAnalyticsConfigurationResponse EndSetVideoAnalyticsConfiguration(System.IAsyncResult result) { return base.Channel.EndSetVideoAnalyticsConfiguration(result); }
        public SetVideoEncoderConfigurationResponse SetVideoEncoderConfiguration(SetVideoEncoderConfigurationRequest request) { return base.Channel.SetVideoEncoderConfiguration(request); }
        public System.IAsyncResult BeginSetVideoEncoderConfiguration(SetVideoEncoderConfigurationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetVideoEncoderConfiguration(request, callback, asyncState); }
        public SetVideoEncoderConfigurationResponse EndSetVideoEncoderConfiguration(System.IAsyncResult result) { return base.Channel.EndSetVideoEncoderConfiguration(result); }
        public SetVideoSourceConfigurationResponse1 SetVideoSourceConfiguration(SetVideoSourceConfigurationRequest1 request) { return base.Channel.SetVideoSourceConfiguration(request); }
        public System.IAsyncResult BeginSetVideoSourceConfiguration(SetVideoSourceConfigurationRequest1 request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetVideoSourceConfiguration(request, callback, asyncState); }
        public SetVideoSourceConfigurationResponse1 EndSetVideoSourceConfiguration(System.IAsyncResult result) { return base.Channel.EndSetVideoSourceConfiguration(result); }
        public StartMulticastStreamingResponse StartMulticastStreaming(StartMulticastStreamingRequest request) { return base.Channel.StartMulticastStreaming(request); }
        public System.IAsyncResult BeginStartMulticastStreaming(StartMulticastStreamingRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginStartMulticastStreaming(request, callback, asyncState); }
        public StartMulticastStreamingResponse EndStartMulticastStreaming(System.IAsyncResult result) { return base.Channel.EndStartMulticastStreaming(result); }
        public StopMulticastStreamingResponse StopMulticastStreaming(StopMulticastStreamingRequest request) { return base.Channel.StopMulticastStreaming(request); }
        public System.IAsyncResult BeginStopMulticastStreaming(StopMulticastStreamingRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginStopMulticastStreaming(request, callback, asyncState); }
        public StopMulticastStreamingResponse EndStopMulticastStreaming(System.IAsyncResult result) { return base.Channel.EndStopMulticastStreaming(result); }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="AddAudioEncoderConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class AddAudioEncoderConfigurationResponse
    {
        public AddAudioEncoderConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="AddAudioSourceConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class AddAudioSourceConfigurationResponse
    {
        public AddAudioSourceConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="AddMetadataConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class AddMetadataConfigurationResponse
    {
        public AddMetadataConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="AddPTZConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class AddPTZConfigurationResponse
    {
        public AddPTZConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="AddVideoAnalyticsConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class AddVideoAnalyticsConfigurationResponse
    {
        public AddVideoAnalyticsConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteProfileResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class DeleteProfileResponse
    {
        public DeleteProfileResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetAudioEncoderConfigurationRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioEncoderConfigurationRequest1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioEncoderConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioEncoderConfigurationRequest GetAudioEncoderConfiguration;

        public GetAudioEncoderConfigurationRequest1() { }
        public GetAudioEncoderConfigurationRequest1(GetAudioEncoderConfigurationRequest GetAudioEncoderConfiguration) { this.GetAudioEncoderConfiguration = GetAudioEncoderConfiguration; }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAudioEncoderConfigurationOptionsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetAudioEncoderConfigurationOptionsResponse
    {
        public GetAudioEncoderConfigurationOptionsResponse() { }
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
    public partial class GetAudioSourceConfigurationRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetAudioSourceConfigurationRequest1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAudioSourceConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetAudioSourceConfigurationRequest GetAudioSourceConfiguration;

        public GetAudioSourceConfigurationRequest1() { }
        public GetAudioSourceConfigurationRequest1(GetAudioSourceConfigurationRequest GetAudioSourceConfiguration) { this.GetAudioSourceConfiguration = GetAudioSourceConfiguration; }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAudioSourceConfigurationOptionsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetAudioSourceConfigurationOptionsResponse
    {
        public GetAudioSourceConfigurationOptionsResponse() { }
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
    public partial class GetCompatibleAudioEncoderConfigurationsRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleAudioEncoderConfigurationsRequest1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleAudioEncoderConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetCompatibleAudioEncoderConfigurationsRequest GetCompatibleAudioEncoderConfigurations;

        public GetCompatibleAudioEncoderConfigurationsRequest1() { }
        public GetCompatibleAudioEncoderConfigurationsRequest1(GetCompatibleAudioEncoderConfigurationsRequest GetCompatibleAudioEncoderConfigurations) { this.GetCompatibleAudioEncoderConfigurations = GetCompatibleAudioEncoderConfigurations; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetCompatibleAudioEncoderConfigurationsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Configurations", Order=0)]
        public AudioEncoderConfiguration[] GetCompatibleAudioEncoderConfigurationsResponse1 { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleAudioEncoderConfigurationsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleAudioEncoderConfigurationsResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetCompatibleAudioEncoderConfigurationsResponse GetCompatibleAudioEncoderConfigurationsResponse;

        public GetCompatibleAudioEncoderConfigurationsResponse1() { }
        public GetCompatibleAudioEncoderConfigurationsResponse1(GetCompatibleAudioEncoderConfigurationsResponse value) { this.GetCompatibleAudioEncoderConfigurationsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetCompatibleAudioSourceConfigurationsRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleAudioSourceConfigurationsRequest1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleAudioSourceConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetCompatibleAudioSourceConfigurationsRequest GetCompatibleAudioSourceConfigurations;

        public GetCompatibleAudioSourceConfigurationsRequest1() { }
        public GetCompatibleAudioSourceConfigurationsRequest1(GetCompatibleAudioSourceConfigurationsRequest GetCompatibleAudioSourceConfigurations) { this.GetCompatibleAudioSourceConfigurations = GetCompatibleAudioSourceConfigurations; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetCompatibleAudioSourceConfigurationsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Configurations", Order=0)]
        public AudioSourceConfiguration[] GetCompatibleAudioSourceConfigurationsResponse1 { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleAudioSourceConfigurationsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleAudioSourceConfigurationsResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetCompatibleAudioSourceConfigurationsResponse GetCompatibleAudioSourceConfigurationsResponse;

        public GetCompatibleAudioSourceConfigurationsResponse1() { }
        public GetCompatibleAudioSourceConfigurationsResponse1(GetCompatibleAudioSourceConfigurationsResponse value) { this.GetCompatibleAudioSourceConfigurationsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetCompatibleMetadataConfigurationsRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleMetadataConfigurationsRequest1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleMetadataConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetCompatibleMetadataConfigurationsRequest GetCompatibleMetadataConfigurations;

        public GetCompatibleMetadataConfigurationsRequest1() { }
        public GetCompatibleMetadataConfigurationsRequest1(GetCompatibleMetadataConfigurationsRequest GetCompatibleMetadataConfigurations) { this.GetCompatibleMetadataConfigurations = GetCompatibleMetadataConfigurations; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetCompatibleMetadataConfigurationsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Configurations", Order=0)]
        public MetadataConfiguration[] GetCompatibleMetadataConfigurationsResponse1 { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleMetadataConfigurationsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleMetadataConfigurationsResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetCompatibleMetadataConfigurationsResponse GetCompatibleMetadataConfigurationsResponse;

        public GetCompatibleMetadataConfigurationsResponse1() { }
        public GetCompatibleMetadataConfigurationsResponse1(GetCompatibleMetadataConfigurationsResponse value) { this.GetCompatibleMetadataConfigurationsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetCompatibleVideoAnalyticsConfigurationsRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleVideoAnalyticsConfigurationsRequest1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleVideoAnalyticsConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetCompatibleVideoAnalyticsConfigurationsRequest GetCompatibleVideoAnalyticsConfigurations;

        public GetCompatibleVideoAnalyticsConfigurationsRequest1() { }
        public GetCompatibleVideoAnalyticsConfigurationsRequest1(GetCompatibleVideoAnalyticsConfigurationsRequest GetCompatibleVideoAnalyticsConfigurations) { this.GetCompatibleVideoAnalyticsConfigurations = GetCompatibleVideoAnalyticsConfigurations; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetCompatibleVideoAnalyticsConfigurationsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Configurations", Order=0)]
        public VideoAnalyticsConfiguration[] GetCompatibleVideoAnalyticsConfigurationsResponse1 { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleVideoAnalyticsConfigurationsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleVideoAnalyticsConfigurationsResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetCompatibleVideoAnalyticsConfigurationsResponse GetCompatibleVideoAnalyticsConfigurationsResponse;

        public GetCompatibleVideoAnalyticsConfigurationsResponse1() { }
        public GetCompatibleVideoAnalyticsConfigurationsResponse1(GetCompatibleVideoAnalyticsConfigurationsResponse value) { this.GetCompatibleVideoAnalyticsConfigurationsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetCompatibleVideoEncoderConfigurationsRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleVideoEncoderConfigurationsRequest1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleVideoEncoderConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetCompatibleVideoEncoderConfigurationsRequest GetCompatibleVideoEncoderConfigurations;

        public GetCompatibleVideoEncoderConfigurationsRequest1() { }
        public GetCompatibleVideoEncoderConfigurationsRequest1(GetCompatibleVideoEncoderConfigurationsRequest GetCompatibleVideoEncoderConfigurations) { this.GetCompatibleVideoEncoderConfigurations = GetCompatibleVideoEncoderConfigurations; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetCompatibleVideoEncoderConfigurationsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Configurations", Order=0)]
        public VideoEncoderConfiguration[] GetCompatibleVideoEncoderConfigurationsResponse1 { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleVideoEncoderConfigurationsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleVideoEncoderConfigurationsResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetCompatibleVideoEncoderConfigurationsResponse GetCompatibleVideoEncoderConfigurationsResponse;

        public GetCompatibleVideoEncoderConfigurationsResponse1() { }
        public GetCompatibleVideoEncoderConfigurationsResponse1(GetCompatibleVideoEncoderConfigurationsResponse value) { this.GetCompatibleVideoEncoderConfigurationsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetCompatibleVideoSourceConfigurationsRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleVideoSourceConfigurationsRequest1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleVideoSourceConfigurations", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetCompatibleVideoSourceConfigurationsRequest GetCompatibleVideoSourceConfigurations;

        public GetCompatibleVideoSourceConfigurationsRequest1() { }
        public GetCompatibleVideoSourceConfigurationsRequest1(GetCompatibleVideoSourceConfigurationsRequest GetCompatibleVideoSourceConfigurations) { this.GetCompatibleVideoSourceConfigurations = GetCompatibleVideoSourceConfigurations; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetCompatibleVideoSourceConfigurationsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Configurations", Order=0)]
        public VideoSourceConfiguration[] GetCompatibleVideoSourceConfigurationsResponse1 { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCompatibleVideoSourceConfigurationsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCompatibleVideoSourceConfigurationsResponse", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetCompatibleVideoSourceConfigurationsResponse GetCompatibleVideoSourceConfigurationsResponse;

        public GetCompatibleVideoSourceConfigurationsResponse1() { }
        public GetCompatibleVideoSourceConfigurationsResponse1(GetCompatibleVideoSourceConfigurationsResponse value) { this.GetCompatibleVideoSourceConfigurationsResponse = value; }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetGuaranteedNumberOfVideoEncoderInstancesResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetGuaranteedNumberOfVideoEncoderInstancesResponse
    {
        public GetGuaranteedNumberOfVideoEncoderInstancesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetMetadataConfigurationRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMetadataConfigurationRequest1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMetadataConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetMetadataConfigurationRequest GetMetadataConfiguration;

        public GetMetadataConfigurationRequest1() { }
        public GetMetadataConfigurationRequest1(GetMetadataConfigurationRequest GetMetadataConfiguration) { this.GetMetadataConfiguration = GetMetadataConfiguration; }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMetadataConfigurationOptionsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetMetadataConfigurationOptionsResponse
    {
        public GetMetadataConfigurationOptionsResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetSnapshotUriResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetSnapshotUriResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="MediaUri", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public MediaUri MediaUri;
        public GetSnapshotUriResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetStreamUriResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetStreamUriResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="MediaUri", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public MediaUri MediaUri;
        public GetStreamUriResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class GetVideoAnalyticsConfigurationRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoAnalyticsConfigurationRequest1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoAnalyticsConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetVideoAnalyticsConfigurationRequest GetVideoAnalyticsConfiguration;

        public GetVideoAnalyticsConfigurationRequest1() { }
        public GetVideoAnalyticsConfigurationRequest1(GetVideoAnalyticsConfigurationRequest GetVideoAnalyticsConfiguration) { this.GetVideoAnalyticsConfiguration = GetVideoAnalyticsConfiguration; }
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
    public partial class GetVideoEncoderConfigurationRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoEncoderConfigurationRequest1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoEncoderConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetVideoEncoderConfigurationRequest GetVideoEncoderConfiguration;

        public GetVideoEncoderConfigurationRequest1() { }
        public GetVideoEncoderConfigurationRequest1(GetVideoEncoderConfigurationRequest GetVideoEncoderConfiguration) { this.GetVideoEncoderConfiguration = GetVideoEncoderConfiguration; }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoEncoderConfigurationOptionsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetVideoEncoderConfigurationOptionsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Options", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public VideoEncoderConfigurationOptions Options;
        public GetVideoEncoderConfigurationOptionsResponse() { }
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
    public partial class GetVideoSourceConfigurationRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVideoSourceConfigurationRequest1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVideoSourceConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public GetVideoSourceConfigurationRequest GetVideoSourceConfiguration;

        public GetVideoSourceConfigurationRequest1() { }
        public GetVideoSourceConfigurationRequest1(GetVideoSourceConfigurationRequest GetVideoSourceConfiguration) { this.GetVideoSourceConfiguration = GetVideoSourceConfiguration; }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetVideoSourceConfigurationOptionsResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class GetVideoSourceConfigurationOptionsResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Options", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public VideoSourceConfigurationOptions Options;
        public GetVideoSourceConfigurationOptionsResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveAudioEncoderConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class RemoveAudioEncoderConfigurationResponse
    {
        public RemoveAudioEncoderConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveAudioSourceConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class RemoveAudioSourceConfigurationResponse
    {
        public RemoveAudioSourceConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveMetadataConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class RemoveMetadataConfigurationResponse
    {
        public RemoveMetadataConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="RemovePTZConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class RemovePTZConfigurationResponse
    {
        public RemovePTZConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoveVideoAnalyticsConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class RemoveVideoAnalyticsConfigurationResponse
    {
        public RemoveVideoAnalyticsConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetAudioEncoderConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class SetAudioEncoderConfigurationResponse
    {
        public SetAudioEncoderConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetAudioSourceConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class SetAudioSourceConfigurationResponse
    {
        public SetAudioSourceConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetMetadataConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class SetMetadataConfigurationResponse
    {
        public SetMetadataConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetSynchronizationPointResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class SetSynchronizationPointResponse
    {
        public SetSynchronizationPointResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetVideoAnalyticsConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class SetVideoAnalyticsConfigurationResponse
    {
        public SetVideoAnalyticsConfigurationResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="SetVideoEncoderConfigurationResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class SetVideoEncoderConfigurationResponse
    {
        public SetVideoEncoderConfigurationResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/media/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/media/wsdl", IsNullable=false)]
    public partial class SetVideoSourceConfigurationRequest
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetVideoSourceConfigurationRequest1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetVideoSourceConfiguration", Namespace="http://www.onvif.org/ver10/media/wsdl", Order=0)]
        public SetVideoSourceConfigurationRequest SetVideoSourceConfiguration;

        public SetVideoSourceConfigurationRequest1() { }
        public SetVideoSourceConfigurationRequest1(SetVideoSourceConfigurationRequest SetVideoSourceConfiguration) { this.SetVideoSourceConfiguration = SetVideoSourceConfiguration; }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="StartMulticastStreamingResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class StartMulticastStreamingResponse
    {
        public StartMulticastStreamingResponse() { }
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

    [System.ServiceModel.MessageContractAttribute(WrapperName="StopMulticastStreamingResponse", WrapperNamespace="http://www.onvif.org/ver10/media/wsdl", IsWrapped=true)]
    public partial class StopMulticastStreamingResponse
    {
        public StopMulticastStreamingResponse() { }
    }

    [System.ServiceModel.ServiceContractAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", ConfigurationName="OnvifServicesVer11.OnvifServiceReferencesVer11.NotificationConsumer")]
    public interface NotificationConsumer
    {
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://docs.oasis-open.org/wsn/bw-2/NotificationConsumer/Notify")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void Notify(Notify1 request);

        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/NotificationConsumer/Notify")]
        System.IAsyncResult BeginNotify(Notify1 request, System.AsyncCallback callback, object asyncState);

        void EndNotify(System.IAsyncResult result);

    }

    public interface NotificationConsumerChannel : NotificationConsumer, System.ServiceModel.IClientChannel { }

    public partial class NotificationConsumerClient : System.ServiceModel.ClientBase<NotificationConsumer>, NotificationConsumer
    {
        public NotificationConsumerClient() { }
        public NotificationConsumerClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public void Notify(Notify1 request) { base.Channel.Notify(request); }
        public System.IAsyncResult BeginNotify(Notify1 request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginNotify(request, callback, asyncState); }
        public void EndNotify(System.IAsyncResult result) { base.Channel.EndNotify(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class Notify
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class Notify1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Notify", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public Notify Notify;

        public Notify1() { }
        public Notify1(Notify Notify) { this.Notify = Notify; }
    }

    [System.ServiceModel.ServiceContractAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", ConfigurationName="OnvifServicesVer11.OnvifServiceReferencesVer11.NotificationProducer")]
    public interface NotificationProducer
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/GetCurrentMessage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCurrentMessageResponse1 GetCurrentMessage(GetCurrentMessageRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/GetCurrentMessage", ReplyAction="*")]
        System.IAsyncResult BeginGetCurrentMessage(GetCurrentMessageRequest request, System.AsyncCallback callback, object asyncState);

        GetCurrentMessageResponse1 EndGetCurrentMessage(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/Subscribe", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SubscribeResponse1 Subscribe(SubscribeRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/Subscribe", ReplyAction="*")]
        System.IAsyncResult BeginSubscribe(SubscribeRequest request, System.AsyncCallback callback, object asyncState);

        SubscribeResponse1 EndSubscribe(System.IAsyncResult result);

    }

    public interface NotificationProducerChannel : NotificationProducer, System.ServiceModel.IClientChannel { }

    public partial class NotificationProducerClient : System.ServiceModel.ClientBase<NotificationProducer>, NotificationProducer
    {
        public NotificationProducerClient() { }
        public NotificationProducerClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public GetCurrentMessageResponse1 GetCurrentMessage(GetCurrentMessageRequest request) { return base.Channel.GetCurrentMessage(request); }
        public System.IAsyncResult BeginGetCurrentMessage(GetCurrentMessageRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCurrentMessage(request, callback, asyncState); }
        public GetCurrentMessageResponse1 EndGetCurrentMessage(System.IAsyncResult result) { return base.Channel.EndGetCurrentMessage(result); }
        public SubscribeResponse1 Subscribe(SubscribeRequest request) { return base.Channel.Subscribe(request); }
        public System.IAsyncResult BeginSubscribe(SubscribeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSubscribe(request, callback, asyncState); }
        public SubscribeResponse1 EndSubscribe(System.IAsyncResult result) { return base.Channel.EndSubscribe(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class GetCurrentMessage
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCurrentMessageRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCurrentMessage", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public GetCurrentMessage GetCurrentMessage;

        public GetCurrentMessageRequest() { }
        public GetCurrentMessageRequest(GetCurrentMessage GetCurrentMessage) { this.GetCurrentMessage = GetCurrentMessage; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class GetCurrentMessageResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCurrentMessageResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCurrentMessageResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public GetCurrentMessageResponse GetCurrentMessageResponse;

        public GetCurrentMessageResponse1() { }
        public GetCurrentMessageResponse1(GetCurrentMessageResponse value) { this.GetCurrentMessageResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class Subscribe
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SubscribeRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Subscribe", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public Subscribe Subscribe;

        public SubscribeRequest() { }
        public SubscribeRequest(Subscribe Subscribe) { this.Subscribe = Subscribe; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class SubscribeResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SubscribeResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SubscribeResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public SubscribeResponse SubscribeResponse;

        public SubscribeResponse1() { }
        public SubscribeResponse1(SubscribeResponse value) { this.SubscribeResponse = value; }
    }

    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver20/ptz/wsdl", ConfigurationName="OnvifServicesVer11.OnvifServiceReferencesVer11.PTZ")]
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

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver20/ptz/wsdl/GetPresets", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetPresetsResponse GetPresets(GetPresetsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver20/ptz/wsdl/GetPresets", ReplyAction="*")]
        System.IAsyncResult BeginGetPresets(GetPresetsRequest request, System.AsyncCallback callback, object asyncState);

        GetPresetsResponse EndGetPresets(System.IAsyncResult result);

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
        public GetPresetsResponse GetPresets(GetPresetsRequest request) { return base.Channel.GetPresets(request); }
        public System.IAsyncResult BeginGetPresets(GetPresetsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetPresets(request, callback, asyncState); }
        public GetPresetsResponse EndGetPresets(System.IAsyncResult result) { return base.Channel.EndGetPresets(result); }
        public GetStatusResponse GetStatus(GetStatusRequest request) { return base.Channel.GetStatus(request); }
        public System.IAsyncResult BeginGetStatus(GetStatusRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetStatus(request, callback, asyncState); }
        public GetStatusResponse EndGetStatus(System.IAsyncResult result) { return base.Channel.EndGetStatus(result); }
        public GotoHomePositionResponse GotoHomePosition(GotoHomePositionRequest request) { return base.Channel.GotoHomePosition(request); }
        public System.IAsyncResult BeginGotoHomePosition(GotoHomePositionRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGotoHomePosition(request, callback, asyncState); }
        public GotoHomePositionResponse EndGotoHomePosition(System.IAsyncResult result) { return base.Channel.EndGotoHomePosition(result); }
        public GotoPresetResponse GotoPreset(GotoPresetRequest request) { return base.Channel.GotoPreset(request); }
        public System.IAsyncResult BeginGotoPreset(GotoPresetRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGotoPreset(request, callback, asyncState); }
        public GotoPresetResponse EndGotoPreset(System.IAsyncResult result) { return base.Channel.EndGotoPreset(result); }
        public RelativeMoveResponse RelativeMove(RelativeMoveRequest request) { return base.Channel.RelativeMove(request); }
        public System.IAsyncResult BeginRelativeMove(RelativeMoveRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRelativeMove(request, callback, asyncState); }
        public RelativeMoveResponse EndRelativeMove(System.IAsyncResult result) { return base.Channel.EndRelativeMove(result); }
        public RemovePresetResponse RemovePreset(RemovePresetRequest request) { return base.Channel.RemovePreset(request); }
        public System.IAsyncResult BeginRemovePreset(RemovePresetRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRemovePreset(request, callback, asyncState); }
        public RemovePresetResponse EndRemovePreset(System.IAsyncResult result) { return base.Channel.EndRemovePreset(result); }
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

    [System.ServiceModel.ServiceContractAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", ConfigurationName="OnvifServicesVer11.OnvifServiceReferencesVer11.PausableSubscriptionManager")]
    public interface PausableSubscriptionManager
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/PauseSubscription", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        PauseSubscriptionResponse1 PauseSubscription(PauseSubscriptionRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/PauseSubscription", ReplyAction="*")]
        System.IAsyncResult BeginPauseSubscription(PauseSubscriptionRequest request, System.AsyncCallback callback, object asyncState);

        PauseSubscriptionResponse1 EndPauseSubscription(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/Renew", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RenewResponse1 Renew(RenewRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/Renew", ReplyAction="*")]
        System.IAsyncResult BeginRenew(RenewRequest request, System.AsyncCallback callback, object asyncState);

        RenewResponse1 EndRenew(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/ResumeSubscription", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ResumeSubscriptionResponse1 ResumeSubscription(ResumeSubscriptionRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/ResumeSubscription", ReplyAction="*")]
        System.IAsyncResult BeginResumeSubscription(ResumeSubscriptionRequest request, System.AsyncCallback callback, object asyncState);

        ResumeSubscriptionResponse1 EndResumeSubscription(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/Unsubscribe", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        UnsubscribeResponse1 Unsubscribe(UnsubscribeRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/Unsubscribe", ReplyAction="*")]
        System.IAsyncResult BeginUnsubscribe(UnsubscribeRequest request, System.AsyncCallback callback, object asyncState);

        UnsubscribeResponse1 EndUnsubscribe(System.IAsyncResult result);

    }

    public interface PausableSubscriptionManagerChannel : PausableSubscriptionManager, System.ServiceModel.IClientChannel { }

    public partial class PausableSubscriptionManagerClient : System.ServiceModel.ClientBase<PausableSubscriptionManager>, PausableSubscriptionManager
    {
        public PausableSubscriptionManagerClient() { }
        public PausableSubscriptionManagerClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public PauseSubscriptionResponse1 PauseSubscription(PauseSubscriptionRequest request) { return base.Channel.PauseSubscription(request); }
        public System.IAsyncResult BeginPauseSubscription(PauseSubscriptionRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginPauseSubscription(request, callback, asyncState); }
        public PauseSubscriptionResponse1 EndPauseSubscription(System.IAsyncResult result) { return base.Channel.EndPauseSubscription(result); }
        public RenewResponse1 Renew(RenewRequest request) { return base.Channel.Renew(request); }
        public System.IAsyncResult BeginRenew(RenewRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRenew(request, callback, asyncState); }
        public RenewResponse1 EndRenew(System.IAsyncResult result) { return base.Channel.EndRenew(result); }
        public ResumeSubscriptionResponse1 ResumeSubscription(ResumeSubscriptionRequest request) { return base.Channel.ResumeSubscription(request); }
        public System.IAsyncResult BeginResumeSubscription(ResumeSubscriptionRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginResumeSubscription(request, callback, asyncState); }
        public ResumeSubscriptionResponse1 EndResumeSubscription(System.IAsyncResult result) { return base.Channel.EndResumeSubscription(result); }
        public UnsubscribeResponse1 Unsubscribe(UnsubscribeRequest request) { return base.Channel.Unsubscribe(request); }
        public System.IAsyncResult BeginUnsubscribe(UnsubscribeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginUnsubscribe(request, callback, asyncState); }
        public UnsubscribeResponse1 EndUnsubscribe(System.IAsyncResult result) { return base.Channel.EndUnsubscribe(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class PauseSubscription
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class PauseSubscriptionRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PauseSubscription", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public PauseSubscription PauseSubscription;

        public PauseSubscriptionRequest() { }
        public PauseSubscriptionRequest(PauseSubscription PauseSubscription) { this.PauseSubscription = PauseSubscription; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class PauseSubscriptionResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class PauseSubscriptionResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PauseSubscriptionResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public PauseSubscriptionResponse PauseSubscriptionResponse;

        public PauseSubscriptionResponse1() { }
        public PauseSubscriptionResponse1(PauseSubscriptionResponse value) { this.PauseSubscriptionResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class Renew
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RenewRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Renew", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public Renew Renew;

        public RenewRequest() { }
        public RenewRequest(Renew Renew) { this.Renew = Renew; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class RenewResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RenewResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RenewResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public RenewResponse RenewResponse;

        public RenewResponse1() { }
        public RenewResponse1(RenewResponse value) { this.RenewResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class ResumeSubscription
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ResumeSubscriptionRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ResumeSubscription", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public ResumeSubscription ResumeSubscription;

        public ResumeSubscriptionRequest() { }
        public ResumeSubscriptionRequest(ResumeSubscription ResumeSubscription) { this.ResumeSubscription = ResumeSubscription; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class ResumeSubscriptionResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ResumeSubscriptionResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ResumeSubscriptionResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public ResumeSubscriptionResponse ResumeSubscriptionResponse;

        public ResumeSubscriptionResponse1() { }
        public ResumeSubscriptionResponse1(ResumeSubscriptionResponse value) { this.ResumeSubscriptionResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class Unsubscribe
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UnsubscribeRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Unsubscribe", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public Unsubscribe Unsubscribe;

        public UnsubscribeRequest() { }
        public UnsubscribeRequest(Unsubscribe Unsubscribe) { this.Unsubscribe = Unsubscribe; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class UnsubscribeResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UnsubscribeResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="UnsubscribeResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public UnsubscribeResponse UnsubscribeResponse;

        public UnsubscribeResponse1() { }
        public UnsubscribeResponse1(UnsubscribeResponse value) { this.UnsubscribeResponse = value; }
    }

    [System.ServiceModel.ServiceContractAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", ConfigurationName="OnvifServicesVer11.OnvifServiceReferencesVer11.PullPoint")]
    public interface PullPoint
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/PullPoint/DestroyPullPoint", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        DestroyPullPointResponse1 DestroyPullPoint(DestroyPullPointRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/PullPoint/DestroyPullPoint", ReplyAction="*")]
        System.IAsyncResult BeginDestroyPullPoint(DestroyPullPointRequest request, System.AsyncCallback callback, object asyncState);

        DestroyPullPointResponse1 EndDestroyPullPoint(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/PullPoint/GetMessages", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMessagesResponse1 GetMessages(GetMessagesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/PullPoint/GetMessages", ReplyAction="*")]
        System.IAsyncResult BeginGetMessages(GetMessagesRequest request, System.AsyncCallback callback, object asyncState);

        GetMessagesResponse1 EndGetMessages(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://docs.oasis-open.org/wsn/bw-2/PullPoint/Notify")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void Notify(Notify1 request);

        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/PullPoint/Notify")]
        System.IAsyncResult BeginNotify(Notify1 request, System.AsyncCallback callback, object asyncState);

        void EndNotify(System.IAsyncResult result);

    }

    public interface PullPointChannel : PullPoint, System.ServiceModel.IClientChannel { }

    public partial class PullPointClient : System.ServiceModel.ClientBase<PullPoint>, PullPoint
    {
        public PullPointClient() { }
        public PullPointClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public DestroyPullPointResponse1 DestroyPullPoint(DestroyPullPointRequest request) { return base.Channel.DestroyPullPoint(request); }
        public System.IAsyncResult BeginDestroyPullPoint(DestroyPullPointRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginDestroyPullPoint(request, callback, asyncState); }
        public DestroyPullPointResponse1 EndDestroyPullPoint(System.IAsyncResult result) { return base.Channel.EndDestroyPullPoint(result); }
        public GetMessagesResponse1 GetMessages(GetMessagesRequest request) { return base.Channel.GetMessages(request); }
        public System.IAsyncResult BeginGetMessages(GetMessagesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetMessages(request, callback, asyncState); }
        public GetMessagesResponse1 EndGetMessages(System.IAsyncResult result) { return base.Channel.EndGetMessages(result); }
        public void Notify(Notify1 request) { base.Channel.Notify(request); }
        public System.IAsyncResult BeginNotify(Notify1 request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginNotify(request, callback, asyncState); }
        public void EndNotify(System.IAsyncResult result) { base.Channel.EndNotify(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class DestroyPullPoint
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DestroyPullPointRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DestroyPullPoint", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public DestroyPullPoint DestroyPullPoint;

        public DestroyPullPointRequest() { }
        public DestroyPullPointRequest(DestroyPullPoint DestroyPullPoint) { this.DestroyPullPoint = DestroyPullPoint; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class DestroyPullPointResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DestroyPullPointResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DestroyPullPointResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public DestroyPullPointResponse DestroyPullPointResponse;

        public DestroyPullPointResponse1() { }
        public DestroyPullPointResponse1(DestroyPullPointResponse value) { this.DestroyPullPointResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class GetMessages
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMessagesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMessages", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public GetMessages GetMessages;

        public GetMessagesRequest() { }
        public GetMessagesRequest(GetMessages GetMessages) { this.GetMessages = GetMessages; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class GetMessagesResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMessagesResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMessagesResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public GetMessagesResponse GetMessagesResponse;

        public GetMessagesResponse1() { }
        public GetMessagesResponse1(GetMessagesResponse value) { this.GetMessagesResponse = value; }
    }

    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", ConfigurationName="OnvifServicesVer11.OnvifServiceReferencesVer11.PullPointSubscription")]
    public interface PullPointSubscription
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/events/wsdl/PullMessages", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        PullMessagesResponse PullMessages(PullMessagesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/events/wsdl/PullMessages", ReplyAction="*")]
        System.IAsyncResult BeginPullMessages(PullMessagesRequest request, System.AsyncCallback callback, object asyncState);

        PullMessagesResponse EndPullMessages(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/events/wsdl/SetSynchronizationPoint", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetSynchronizationPointResponse1 SetSynchronizationPoint(SetSynchronizationPointRequest1 request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/events/wsdl/SetSynchronizationPoint", ReplyAction="*")]
        System.IAsyncResult BeginSetSynchronizationPoint(SetSynchronizationPointRequest1 request, System.AsyncCallback callback, object asyncState);

        SetSynchronizationPointResponse1 EndSetSynchronizationPoint(System.IAsyncResult result);

    }

    public interface PullPointSubscriptionChannel : PullPointSubscription, System.ServiceModel.IClientChannel { }

    public partial class PullPointSubscriptionClient : System.ServiceModel.ClientBase<PullPointSubscription>, PullPointSubscription
    {
        public PullPointSubscriptionClient() { }
        public PullPointSubscriptionClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public PullMessagesResponse PullMessages(PullMessagesRequest request) { return base.Channel.PullMessages(request); }
        public System.IAsyncResult BeginPullMessages(PullMessagesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginPullMessages(request, callback, asyncState); }
        public PullMessagesResponse EndPullMessages(System.IAsyncResult result) { return base.Channel.EndPullMessages(result); }
        public SetSynchronizationPointResponse1 SetSynchronizationPoint(SetSynchronizationPointRequest1 request) { return base.Channel.SetSynchronizationPoint(request); }
        public System.IAsyncResult BeginSetSynchronizationPoint(SetSynchronizationPointRequest1 request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetSynchronizationPoint(request, callback, asyncState); }
        public SetSynchronizationPointResponse1 EndSetSynchronizationPoint(System.IAsyncResult result) { return base.Channel.EndSetSynchronizationPoint(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/events/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", IsNullable=false)]
    public partial class PullMessages
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class PullMessagesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PullMessages", Namespace="http://www.onvif.org/ver10/events/wsdl", Order=0)]
        public PullMessages PullMessages;

        public PullMessagesRequest() { }
        public PullMessagesRequest(PullMessages PullMessages) { this.PullMessages = PullMessages; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="PullMessagesResponse", WrapperNamespace="http://www.onvif.org/ver10/events/wsdl", IsWrapped=true)]
    public partial class PullMessagesResponse
    {
        public PullMessagesResponse() { }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetSynchronizationPointRequest1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSynchronizationPoint", Namespace="http://www.onvif.org/ver10/events/wsdl", Order=0)]
        public SetSynchronizationPointRequest SetSynchronizationPoint;

        public SetSynchronizationPointRequest1() { }
        public SetSynchronizationPointRequest1(SetSynchronizationPointRequest SetSynchronizationPoint) { this.SetSynchronizationPoint = SetSynchronizationPoint; }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetSynchronizationPointResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSynchronizationPointResponse", Namespace="http://www.onvif.org/ver10/events/wsdl", Order=0)]
        public SetSynchronizationPointResponse SetSynchronizationPointResponse;

        public SetSynchronizationPointResponse1() { }
        public SetSynchronizationPointResponse1(SetSynchronizationPointResponse value) { this.SetSynchronizationPointResponse = value; }
    }

    [System.ServiceModel.ServiceContractAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", ConfigurationName="OnvifServicesVer11.OnvifServiceReferencesVer11.SubscriptionManager")]
    public interface SubscriptionManager
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/SubscriptionManager/Renew", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RenewResponse1 Renew(RenewRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/SubscriptionManager/Renew", ReplyAction="*")]
        System.IAsyncResult BeginRenew(RenewRequest request, System.AsyncCallback callback, object asyncState);

        RenewResponse1 EndRenew(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/SubscriptionManager/Unsubscribe", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        UnsubscribeResponse1 Unsubscribe(UnsubscribeRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/SubscriptionManager/Unsubscribe", ReplyAction="*")]
        System.IAsyncResult BeginUnsubscribe(UnsubscribeRequest request, System.AsyncCallback callback, object asyncState);

        UnsubscribeResponse1 EndUnsubscribe(System.IAsyncResult result);

    }

    public interface SubscriptionManagerChannel : SubscriptionManager, System.ServiceModel.IClientChannel { }

    public partial class SubscriptionManagerClient : System.ServiceModel.ClientBase<SubscriptionManager>, SubscriptionManager
    {
        public SubscriptionManagerClient() { }
        public SubscriptionManagerClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public RenewResponse1 Renew(RenewRequest request) { return base.Channel.Renew(request); }
        public System.IAsyncResult BeginRenew(RenewRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRenew(request, callback, asyncState); }
        public RenewResponse1 EndRenew(System.IAsyncResult result) { return base.Channel.EndRenew(result); }
        public UnsubscribeResponse1 Unsubscribe(UnsubscribeRequest request) { return base.Channel.Unsubscribe(request); }
        public System.IAsyncResult BeginUnsubscribe(UnsubscribeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginUnsubscribe(request, callback, asyncState); }
        public UnsubscribeResponse1 EndUnsubscribe(System.IAsyncResult result) { return base.Channel.EndUnsubscribe(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class DeviceEntity
    {
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ConfigurationEntity
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IntRectangle
    {
        [System.Xml.Serialization.XmlAttributeAttribute("x")]
        public int x { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("y")]
        public int y { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("width")]
        public int width { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("height")]
        public int height { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IntRange
    {
        [System.Xml.Serialization.XmlElementAttribute("Min", Order=0)]
        public int Min { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Max", Order=1)]
        public int Max { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class FloatRange
    {
        [System.Xml.Serialization.XmlElementAttribute("Min", Order=0)]
        public float Min { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Max", Order=1)]
        public float Max { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoResolution
    {
        [System.Xml.Serialization.XmlElementAttribute("Width", Order=0)]
        public int Width { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Height", Order=1)]
        public int Height { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoRateControl
    {
        [System.Xml.Serialization.XmlElementAttribute("FrameRateLimit", Order=0)]
        public int FrameRateLimit { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("EncodingInterval", Order=1)]
        public int EncodingInterval { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("BitrateLimit", Order=2)]
        public int BitrateLimit { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class H264Configuration
    {
        [System.Xml.Serialization.XmlElementAttribute("GovLength", Order=0)]
        public int GovLength { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("H264Profile", Order=1)]
        public H264Profile H264Profile { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Mpeg4Configuration
    {
        [System.Xml.Serialization.XmlElementAttribute("GovLength", Order=0)]
        public int GovLength { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Mpeg4Profile", Order=1)]
        public Mpeg4Profile Mpeg4Profile { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IPAddress
    {
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=0)]
        public IPType Type { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv4Address", Order=1)]
        public string IPv4Address { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv6Address", Order=2)]
        public string IPv6Address { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class MulticastConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Address", Order=0)]
        public IPAddress Address { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Port", Order=1)]
        public int Port { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("TTL", Order=2)]
        public int TTL { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AutoStart", Order=3)]
        public bool AutoStart { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoSource
    {
        [System.Xml.Serialization.XmlElementAttribute("Framerate", Order=0)]
        public float Framerate { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Resolution", Order=1)]
        public VideoResolution Resolution { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Imaging", Order=2)]
        public ImagingSettings Imaging { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioSource
    {
        [System.Xml.Serialization.XmlElementAttribute("Channels", Order=0)]
        public int Channels { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioOutput
    {
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoOutput
    {
        [System.Xml.Serialization.XmlElementAttribute("Layout", Order=0)]
        public Layout Layout { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Resolution", Order=1)]
        public VideoResolution Resolution { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RefreshRate", Order=2)]
        public float RefreshRate { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RefreshRateSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AspectRatio", Order=3)]
        public float AspectRatio { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AspectRatioSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Layout
    {
        [System.Xml.Serialization.XmlElementAttribute("PaneLayout", Order=0)]
        public PaneLayout[] PaneLayout { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PaneLayout
    {
        [System.Xml.Serialization.XmlElementAttribute("Pane", Order=0)]
        public string Pane { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Area", Order=1)]
        public Rectangle Area { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Rectangle
    {
        [System.Xml.Serialization.XmlAttributeAttribute("bottom")]
        public float bottom { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool bottomSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("top")]
        public float top { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool topSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("right")]
        public float right { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool rightSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("left")]
        public float left { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool leftSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ImagingSettings
    {
        [System.Xml.Serialization.XmlElementAttribute("Brightness", Order=0)]
        public float Brightness { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BrightnessSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ColorSaturation", Order=1)]
        public float ColorSaturation { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ColorSaturationSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Contrast", Order=2)]
        public float Contrast { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ContrastSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IrCutFilter", Order=3)]
        public IrCutFilterMode IrCutFilter { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IrCutFilterSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Sharpness", Order=4)]
        public float Sharpness { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SharpnessSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ImagingSettings20
    {
        [System.Xml.Serialization.XmlElementAttribute("Brightness", Order=0)]
        public float Brightness { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BrightnessSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ColorSaturation", Order=1)]
        public float ColorSaturation { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ColorSaturationSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Contrast", Order=2)]
        public float Contrast { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ContrastSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IrCutFilter", Order=3)]
        public IrCutFilterMode IrCutFilter { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IrCutFilterSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Sharpness", Order=4)]
        public float Sharpness { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SharpnessSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Focus", Order=5)]
        public FocusConfiguration20 Focus { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class FocusConfiguration20
    {
        [System.Xml.Serialization.XmlElementAttribute("AutoFocusMode", Order=0)]
        public AutoFocusMode AutoFocusMode { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DefaultSpeed", Order=1)]
        public float DefaultSpeed { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DefaultSpeedSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("NearLimit", Order=2)]
        public float NearLimit { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NearLimitSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("FarLimit", Order=3)]
        public float FarLimit { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FarLimitSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoSourceConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SourceToken", Order=2)]
        public string SourceToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Bounds", Order=3)]
        public IntRectangle Bounds { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("ViewMode")]
        public string ViewMode { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioSourceConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SourceToken", Order=2)]
        public string SourceToken { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoEncoderConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Encoding", Order=2)]
        public VideoEncoding Encoding { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Resolution", Order=3)]
        public VideoResolution Resolution { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Quality", Order=4)]
        public float Quality { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RateControl", Order=5)]
        public VideoRateControl RateControl { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MPEG4", Order=6)]
        public Mpeg4Configuration MPEG4 { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("H264", Order=7)]
        public H264Configuration H264 { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Multicast", Order=8)]
        public MulticastConfiguration Multicast { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SessionTimeout", Order=9)]
        public string SessionTimeout { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("GuaranteedFrameRate")]
        public bool GuaranteedFrameRate { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GuaranteedFrameRateSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioEncoderConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Encoding", Order=2)]
        public AudioEncoding Encoding { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Bitrate", Order=3)]
        public int Bitrate { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SampleRate", Order=4)]
        public int SampleRate { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Multicast", Order=5)]
        public MulticastConfiguration Multicast { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SessionTimeout", Order=6)]
        public string SessionTimeout { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoAnalyticsConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class MetadataConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PTZStatus", Order=2)]
        public PTZFilter PTZStatus { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Analytics", Order=3)]
        public bool Analytics { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AnalyticsSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Multicast", Order=4)]
        public MulticastConfiguration Multicast { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SessionTimeout", Order=5)]
        public string SessionTimeout { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZFilter
    {
        [System.Xml.Serialization.XmlElementAttribute("Status", Order=0)]
        public bool Status { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Position", Order=1)]
        public bool Position { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioOutputConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("OutputToken", Order=2)]
        public string OutputToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SendPrimacy", Order=3)]
        public string SendPrimacy { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("OutputLevel", Order=4)]
        public int OutputLevel { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioDecoderConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("NodeToken", Order=2)]
        public string NodeToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DefaultAbsolutePantTiltPositionSpace", Order=3)]
        public string DefaultAbsolutePantTiltPositionSpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DefaultAbsoluteZoomPositionSpace", Order=4)]
        public string DefaultAbsoluteZoomPositionSpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DefaultRelativePanTiltTranslationSpace", Order=5)]
        public string DefaultRelativePanTiltTranslationSpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DefaultRelativeZoomTranslationSpace", Order=6)]
        public string DefaultRelativeZoomTranslationSpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DefaultContinuousPanTiltVelocitySpace", Order=7)]
        public string DefaultContinuousPanTiltVelocitySpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DefaultContinuousZoomVelocitySpace", Order=8)]
        public string DefaultContinuousZoomVelocitySpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DefaultPTZSpeed", Order=9)]
        public PTZSpeed DefaultPTZSpeed { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DefaultPTZTimeout", Order=10)]
        public string DefaultPTZTimeout { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PanTiltLimits", Order=11)]
        public PanTiltLimits PanTiltLimits { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ZoomLimits", Order=12)]
        public ZoomLimits ZoomLimits { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PanTiltLimits
    {
        [System.Xml.Serialization.XmlElementAttribute("Range", Order=0)]
        public Space2DDescription Range { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ZoomLimits
    {
        [System.Xml.Serialization.XmlElementAttribute("Range", Order=0)]
        public Space1DDescription Range { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Space2DDescription
    {
        [System.Xml.Serialization.XmlElementAttribute("URI", Order=0)]
        public string URI { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("XRange", Order=1)]
        public FloatRange XRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("YRange", Order=2)]
        public FloatRange YRange { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Space1DDescription
    {
        [System.Xml.Serialization.XmlElementAttribute("URI", Order=0)]
        public string URI { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("XRange", Order=1)]
        public FloatRange XRange { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Vector2D
    {
        [System.Xml.Serialization.XmlAttributeAttribute("x")]
        public float x { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("y")]
        public float y { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("space")]
        public string space { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Vector1D
    {
        [System.Xml.Serialization.XmlAttributeAttribute("x")]
        public float x { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("space")]
        public string space { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZVector
    {
        [System.Xml.Serialization.XmlElementAttribute("PanTilt", Order=0)]
        public Vector2D PanTilt { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Zoom", Order=1)]
        public Vector1D Zoom { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZSpeed
    {
        [System.Xml.Serialization.XmlElementAttribute("PanTilt", Order=0)]
        public Vector2D PanTilt { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Zoom", Order=1)]
        public Vector1D Zoom { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZStatus
    {
        [System.Xml.Serialization.XmlElementAttribute("Position", Order=0)]
        public PTZVector Position { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MoveStatus", Order=1)]
        public PTZMoveStatus MoveStatus { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Error", Order=2)]
        public string Error { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UtcTime", Order=3)]
        public System.DateTime UtcTime { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZMoveStatus
    {
        [System.Xml.Serialization.XmlElementAttribute("PanTilt", Order=0)]
        public MoveStatus PanTilt { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PanTiltSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Zoom", Order=1)]
        public MoveStatus Zoom { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ZoomSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZPreset
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PTZPosition", Order=1)]
        public PTZVector PTZPosition { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZNode
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SupportedPTZSpaces", Order=1)]
        public PTZSpaces SupportedPTZSpaces { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MaximumNumberOfPresets", Order=2)]
        public int MaximumNumberOfPresets { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("HomeSupported", Order=3)]
        public bool HomeSupported { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AuxiliaryCommands", Order=4)]
        public string[] AuxiliaryCommands { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("FixedHomePosition")]
        public bool FixedHomePosition { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedHomePositionSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZSpaces
    {
        [System.Xml.Serialization.XmlElementAttribute("AbsolutePanTiltPositionSpace", Order=0)]
        public Space2DDescription[] AbsolutePanTiltPositionSpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AbsoluteZoomPositionSpace", Order=1)]
        public Space1DDescription[] AbsoluteZoomPositionSpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RelativePanTiltTranslationSpace", Order=2)]
        public Space2DDescription[] RelativePanTiltTranslationSpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RelativeZoomTranslationSpace", Order=3)]
        public Space1DDescription[] RelativeZoomTranslationSpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ContinuousPanTiltVelocitySpace", Order=4)]
        public Space2DDescription[] ContinuousPanTiltVelocitySpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ContinuousZoomVelocitySpace", Order=5)]
        public Space1DDescription[] ContinuousZoomVelocitySpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PanTiltSpeedSpace", Order=6)]
        public Space1DDescription[] PanTiltSpeedSpace { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ZoomSpeedSpace", Order=7)]
        public Space1DDescription[] ZoomSpeedSpace { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("Spaces", Order=0)]
        public PTZSpaces Spaces { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PTZTimeout", Order=1)]
        public DurationRange PTZTimeout { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class DurationRange
    {
        [System.Xml.Serialization.XmlElementAttribute("Min", Order=0)]
        public string Min { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Max", Order=1)]
        public string Max { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PresetTour
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Status", Order=1)]
        public PTZPresetTourStatus Status { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AutoStart", Order=2)]
        public bool AutoStart { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZPresetTourStatus
    {
        [System.Xml.Serialization.XmlElementAttribute("State", Order=0)]
        public PTZPresetTourState State { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Profile
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("VideoSourceConfiguration", Order=1)]
        public VideoSourceConfiguration VideoSourceConfiguration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AudioSourceConfiguration", Order=2)]
        public AudioSourceConfiguration AudioSourceConfiguration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("VideoEncoderConfiguration", Order=3)]
        public VideoEncoderConfiguration VideoEncoderConfiguration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AudioEncoderConfiguration", Order=4)]
        public AudioEncoderConfiguration AudioEncoderConfiguration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("VideoAnalyticsConfiguration", Order=5)]
        public VideoAnalyticsConfiguration VideoAnalyticsConfiguration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PTZConfiguration", Order=6)]
        public PTZConfiguration PTZConfiguration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MetadataConfiguration", Order=7)]
        public MetadataConfiguration MetadataConfiguration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Extension", Order=8)]
        public ProfileExtension Extension { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("fixed")]
        public bool @fixed { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool fixedSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ProfileExtension
    {
        [System.Xml.Serialization.XmlElementAttribute("AudioOutputConfiguration", Order=0)]
        public AudioOutputConfiguration AudioOutputConfiguration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AudioDecoderConfiguration", Order=1)]
        public AudioDecoderConfiguration AudioDecoderConfiguration { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class StreamSetup
    {
        [System.Xml.Serialization.XmlElementAttribute("Stream", Order=0)]
        public StreamType Stream { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Transport", Order=1)]
        public Transport Transport { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Transport
    {
        [System.Xml.Serialization.XmlElementAttribute("Protocol", Order=0)]
        public TransportProtocol Protocol { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Tunnel", Order=1)]
        public Transport Tunnel { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class MediaUri
    {
        [System.Xml.Serialization.XmlElementAttribute("Uri", Order=0)]
        public string Uri { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("InvalidAfterConnect", Order=1)]
        public bool InvalidAfterConnect { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("InvalidAfterReboot", Order=2)]
        public bool InvalidAfterReboot { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Timeout", Order=3)]
        public string Timeout { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoEncoder2Configuration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Encoding", Order=2)]
        public string Encoding { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Resolution", Order=3)]
        public VideoResolution2 Resolution { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RateControl", Order=4)]
        public VideoRateControl2 RateControl { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Multicast", Order=5)]
        public MulticastConfiguration Multicast { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Quality", Order=6)]
        public float Quality { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("GovLength")]
        public int GovLength { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GovLengthSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("Profile")]
        public string Profile { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoResolution2
    {
        [System.Xml.Serialization.XmlElementAttribute("Width", Order=0)]
        public int Width { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Height", Order=1)]
        public int Height { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoRateControl2
    {
        [System.Xml.Serialization.XmlElementAttribute("FrameRateLimit", Order=0)]
        public float FrameRateLimit { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("BitrateLimit", Order=1)]
        public int BitrateLimit { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("ConstantBitRate")]
        public bool ConstantBitRate { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConstantBitRateSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoEncoder2ConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("Encoding", Order=0)]
        public string Encoding { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("QualityRange", Order=1)]
        public FloatRange QualityRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ResolutionsAvailable", Order=2)]
        public VideoResolution2[] ResolutionsAvailable { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("BitrateRange", Order=3)]
        public IntRange BitrateRange { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("GovLengthRange")]
        public int[] GovLengthRange { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("FrameRatesSupported")]
        public float[] FrameRatesSupported { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("ProfilesSupported")]
        public string[] ProfilesSupported { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioEncoder2Configuration
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseCount", Order=1)]
        public int UseCount { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Encoding", Order=2)]
        public string Encoding { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Multicast", Order=3)]
        public MulticastConfiguration Multicast { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Bitrate", Order=4)]
        public int Bitrate { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SampleRate", Order=5)]
        public int SampleRate { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioEncoder2ConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("Encoding", Order=0)]
        public string Encoding { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("BitrateList", Order=1)]
        public int[] BitrateList { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SampleRateList", Order=2)]
        public int[] SampleRateList { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoSourceConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("BoundsRange", Order=0)]
        public IntRectangleRange BoundsRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("VideoSourceTokensAvailable", Order=1)]
        public string[] VideoSourceTokensAvailable { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("MaximumNumberOfProfiles")]
        public int MaximumNumberOfProfiles { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaximumNumberOfProfilesSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IntRectangleRange
    {
        [System.Xml.Serialization.XmlElementAttribute("XRange", Order=0)]
        public IntRange XRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("YRange", Order=1)]
        public IntRange YRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("WidthRange", Order=2)]
        public IntRange WidthRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("HeightRange", Order=3)]
        public IntRange HeightRange { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class VideoEncoderConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("QualityRange", Order=0)]
        public IntRange QualityRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("JPEG", Order=1)]
        public JpegOptions JPEG { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MPEG4", Order=2)]
        public Mpeg4Options MPEG4 { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("H264", Order=3)]
        public H264Options H264 { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class JpegOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("ResolutionsAvailable", Order=0)]
        public VideoResolution[] ResolutionsAvailable { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("FrameRateRange", Order=1)]
        public IntRange FrameRateRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("EncodingIntervalRange", Order=2)]
        public IntRange EncodingIntervalRange { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Mpeg4Options
    {
        [System.Xml.Serialization.XmlElementAttribute("ResolutionsAvailable", Order=0)]
        public VideoResolution[] ResolutionsAvailable { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("GovLengthRange", Order=1)]
        public IntRange GovLengthRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("FrameRateRange", Order=2)]
        public IntRange FrameRateRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("EncodingIntervalRange", Order=3)]
        public IntRange EncodingIntervalRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Mpeg4ProfilesSupported", Order=4)]
        public Mpeg4Profile[] Mpeg4ProfilesSupported { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class H264Options
    {
        [System.Xml.Serialization.XmlElementAttribute("ResolutionsAvailable", Order=0)]
        public VideoResolution[] ResolutionsAvailable { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("GovLengthRange", Order=1)]
        public IntRange GovLengthRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("FrameRateRange", Order=2)]
        public IntRange FrameRateRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("EncodingIntervalRange", Order=3)]
        public IntRange EncodingIntervalRange { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("H264ProfilesSupported", Order=4)]
        public H264Profile[] H264ProfilesSupported { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioSourceConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("InputTokensAvailable", Order=0)]
        public string[] InputTokensAvailable { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioEncoderConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("Options", Order=0)]
        public AudioEncoderConfigurationOption[] Options { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioEncoderConfigurationOption
    {
        [System.Xml.Serialization.XmlElementAttribute("Encoding", Order=0)]
        public AudioEncoding Encoding { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("BitrateList", Order=1)]
        public int[] BitrateList { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SampleRateList", Order=2)]
        public int[] SampleRateList { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class MetadataConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("PTZStatusFilterOptions", Order=0)]
        public PTZStatusFilterOptions PTZStatusFilterOptions { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZStatusFilterOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("PanTiltStatusSupported", Order=0)]
        public bool PanTiltStatusSupported { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ZoomStatusSupported", Order=1)]
        public bool ZoomStatusSupported { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioOutputConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("OutputTokensAvailable", Order=0)]
        public string[] OutputTokensAvailable { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SendPrimacyOptions", Order=1)]
        public string[] SendPrimacyOptions { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("OutputLevelRange", Order=2)]
        public IntRange OutputLevelRange { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AudioDecoderConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("AACDecOptions", Order=0)]
        public G711DecOptions AACDecOptions { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("G711DecOptions", Order=1)]
        public G711DecOptions G711DecOptions { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class G711DecOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("Bitrate", Order=0)]
        public int[] Bitrate { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SampleRateRange", Order=1)]
        public int[] SampleRateRange { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class OSDConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("VideoSourceConfigurationToken", Order=0)]
        public OSDReference VideoSourceConfigurationToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=1)]
        public string Type { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Position", Order=2)]
        public OSDPosConfiguration Position { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("TextString", Order=3)]
        public OSDTextConfiguration TextString { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class OSDReference
    {
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Text { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class OSDPosConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=0)]
        public string Type { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Pos", Order=1)]
        public Vector Pos { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Vector
    {
        [System.Xml.Serialization.XmlAttributeAttribute("x")]
        public float x { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool xSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("y")]
        public float y { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ySpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class OSDTextConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=0)]
        public string Type { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DateFormat", Order=1)]
        public string DateFormat { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("TimeFormat", Order=2)]
        public string TimeFormat { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PlainText", Order=3)]
        public string PlainText { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class OSDConfigurationOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("MaximumNumberOfOSDs", Order=0)]
        public MaximumNumberOfOSDs MaximumNumberOfOSDs { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=1)]
        public string[] Type { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class MaximumNumberOfOSDs
    {
        [System.Xml.Serialization.XmlAttributeAttribute("Total")]
        public int Total { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Certificate
    {
        [System.Xml.Serialization.XmlElementAttribute("CertificateID", Order=0)]
        public string CertificateID { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Certificate", Order=1)]
        public BinaryData Certificate1 { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class BinaryData
    {
        [System.Xml.Serialization.XmlElementAttribute("Data", Order=0)]
        public byte[] Data { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("contentType")]
        public string contentType { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class CertificateStatus
    {
        [System.Xml.Serialization.XmlElementAttribute("CertificateID", Order=0)]
        public string CertificateID { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Status", Order=1)]
        public bool Status { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class CertificateWithPrivateKey
    {
        [System.Xml.Serialization.XmlElementAttribute("CertificateID", Order=0)]
        public string CertificateID { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Certificate", Order=1)]
        public BinaryData Certificate { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PrivateKey", Order=2)]
        public BinaryData PrivateKey { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class CertificateInformation
    {
        [System.Xml.Serialization.XmlElementAttribute("CertificateID", Order=0)]
        public string CertificateID { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IssuerDN", Order=1)]
        public string IssuerDN { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SubjectDN", Order=2)]
        public string SubjectDN { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class BackupFile
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Data", Order=1)]
        public AttachmentData Data { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AttachmentData
    {
        [System.Xml.Serialization.XmlElementAttribute("Include", Order=0)]
        public Include Include { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Include
    {
        [System.Xml.Serialization.XmlAttributeAttribute("href")]
        public string href { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class User
    {
        [System.Xml.Serialization.XmlElementAttribute("Username", Order=0)]
        public string Username { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Password", Order=1)]
        public string Password { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UserLevel", Order=2)]
        public UserLevel UserLevel { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class RemoteUser
    {
        [System.Xml.Serialization.XmlElementAttribute("Username", Order=0)]
        public string Username { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Password", Order=1)]
        public string Password { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UseDerivedPassword", Order=2)]
        public bool UseDerivedPassword { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Scope
    {
        [System.Xml.Serialization.XmlElementAttribute("ScopeDef", Order=0)]
        public ScopeDefinition ScopeDef { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ScopeItem", Order=1)]
        public string ScopeItem { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkHost
    {
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=0)]
        public string Type { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv4Address", Order=1)]
        public string IPv4Address { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv6Address", Order=2)]
        public string IPv6Address { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DNSname", Order=3)]
        public string DNSname { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkProtocol
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public NetworkProtocolType Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Enabled", Order=1)]
        public bool Enabled { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Port", Order=2)]
        public int[] Port { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkInterface
    {
        [System.Xml.Serialization.XmlElementAttribute("Enabled", Order=0)]
        public bool Enabled { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Info", Order=1)]
        public NetworkInterfaceInfo Info { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Link", Order=2)]
        public NetworkInterfaceLink Link { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv4", Order=3)]
        public IPv4NetworkInterface IPv4 { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv6", Order=4)]
        public IPv6NetworkInterface IPv6 { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkInterfaceInfo
    {
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=0)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("HwAddress", Order=1)]
        public string HwAddress { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MTU", Order=2)]
        public int MTU { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MTUSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IPv4NetworkInterface
    {
        [System.Xml.Serialization.XmlElementAttribute("Enabled", Order=0)]
        public bool Enabled { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Config", Order=1)]
        public IPv4Configuration Config { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IPv4Configuration
    {
        [System.Xml.Serialization.XmlElementAttribute("Manual", Order=0)]
        public PrefixedIPv4Address[] Manual { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("FromDHCP", Order=1)]
        public PrefixedIPv4Address FromDHCP { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DHCP", Order=2)]
        public bool DHCP { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PrefixedIPv4Address
    {
        [System.Xml.Serialization.XmlElementAttribute("Address", Order=0)]
        public string Address { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PrefixLength", Order=1)]
        public int PrefixLength { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkInterfaceSetConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Enabled", Order=0)]
        public bool Enabled { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnabledSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Link", Order=1)]
        public NetworkInterfaceConnectionSetting Link { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MTU", Order=2)]
        public int MTU { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MTUSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv4", Order=3)]
        public IPv4NetworkInterfaceSetConfiguration IPv4 { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv6", Order=4)]
        public IPv6NetworkInterfaceSetConfiguration IPv6 { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkInterfaceLink
    {
        [System.Xml.Serialization.XmlElementAttribute("AdminSettings", Order=0)]
        public NetworkInterfaceConnectionSetting AdminSettings { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("OperSettings", Order=1)]
        public NetworkInterfaceConnectionSetting OperSettings { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("InterfaceType", Order=2)]
        public int InterfaceType { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkInterfaceConnectionSetting
    {
        [System.Xml.Serialization.XmlElementAttribute("AutoNegotiation", Order=0)]
        public bool AutoNegotiation { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Speed", Order=1)]
        public int Speed { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Duplex", Order=2)]
        public Duplex Duplex { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IPv6NetworkInterface
    {
        [System.Xml.Serialization.XmlElementAttribute("Enabled", Order=0)]
        public bool Enabled { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Config", Order=1)]
        public IPv6Configuration Config { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IPv6Configuration
    {
        [System.Xml.Serialization.XmlElementAttribute("AcceptRouterAdvert", Order=0)]
        public bool AcceptRouterAdvert { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AcceptRouterAdvertSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DHCP", Order=1)]
        public IPv6DHCPConfiguration DHCP { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Manual", Order=2)]
        public PrefixedIPv6Address[] Manual { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("LinkLocal", Order=3)]
        public PrefixedIPv6Address[] LinkLocal { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("FromDHCP", Order=4)]
        public PrefixedIPv6Address[] FromDHCP { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("FromRA", Order=5)]
        public PrefixedIPv6Address[] FromRA { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IPv6NetworkInterfaceSetConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Enabled", Order=0)]
        public bool Enabled { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnabledSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AcceptRouterAdvert", Order=1)]
        public bool AcceptRouterAdvert { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AcceptRouterAdvertSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Manual", Order=2)]
        public PrefixedIPv6Address[] Manual { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DHCP", Order=3)]
        public IPv6DHCPConfiguration DHCP { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DHCPSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PrefixedIPv6Address
    {
        [System.Xml.Serialization.XmlElementAttribute("Address", Order=0)]
        public string Address { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PrefixLength", Order=1)]
        public int PrefixLength { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IPv4NetworkInterfaceSetConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Enabled", Order=0)]
        public bool Enabled { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnabledSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Manual", Order=1)]
        public PrefixedIPv4Address[] Manual { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DHCP", Order=2)]
        public bool DHCP { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DHCPSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkGateway
    {
        [System.Xml.Serialization.XmlElementAttribute("IPv4Address", Order=0)]
        public string[] IPv4Address { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv6Address", Order=1)]
        public string[] IPv6Address { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkZeroConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("InterfaceToken", Order=0)]
        public string InterfaceToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Enabled", Order=1)]
        public bool Enabled { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Addresses", Order=2)]
        public string[] Addresses { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class HostnameInformation
    {
        [System.Xml.Serialization.XmlElementAttribute("FromDHCP", Order=0)]
        public bool FromDHCP { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=1)]
        public string Name { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class DNSInformation
    {
        [System.Xml.Serialization.XmlElementAttribute("FromDHCP", Order=0)]
        public bool FromDHCP { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SearchDomain", Order=1)]
        public string[] SearchDomain { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DNSFromDHCP", Order=2)]
        public IPAddress[] DNSFromDHCP { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DNSManual", Order=3)]
        public IPAddress[] DNSManual { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NTPInformation
    {
        [System.Xml.Serialization.XmlElementAttribute("FromDHCP", Order=0)]
        public bool FromDHCP { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("NTPFromDHCP", Order=1)]
        public NetworkHost[] NTPFromDHCP { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("NTPManual", Order=2)]
        public NetworkHost[] NTPManual { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class DynamicDNSInformation
    {
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=0)]
        public string Type { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Name", Order=1)]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("TTL", Order=2)]
        public string TTL { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IPAddressFilter
    {
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=0)]
        public string Type { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPv4Address", Order=1)]
        public PrefixedIPv4Address[] IPv4Address { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SystemDateTime
    {
        [System.Xml.Serialization.XmlElementAttribute("DateTimeType", Order=0)]
        public SetDateTimeType DateTimeType { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DaylightSavings", Order=1)]
        public bool DaylightSavings { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("TimeZone", Order=2)]
        public TimeZone1 TimeZone { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("UTCDateTime", Order=3)]
        public DateTime1 UTCDateTime { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("LocalDateTime", Order=4)]
        public DateTime1 LocalDateTime { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("TimeZone", Namespace="http://www.onvif.org/ver10/schema")]
    public partial class TimeZone1
    {
        [System.Xml.Serialization.XmlElementAttribute("TZ", Order=0)]
        public string TZ { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("DateTime", Namespace="http://www.onvif.org/ver10/schema")]
    public partial class DateTime1
    {
        [System.Xml.Serialization.XmlElementAttribute("Time", Order=0)]
        public Time Time { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Date", Order=1)]
        public Date Date { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Time
    {
        [System.Xml.Serialization.XmlElementAttribute("Hour", Order=0)]
        public int Hour { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Minute", Order=1)]
        public int Minute { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Second", Order=2)]
        public int Second { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Date
    {
        [System.Xml.Serialization.XmlElementAttribute("Year", Order=0)]
        public int Year { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Month", Order=1)]
        public int Month { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Day", Order=2)]
        public int Day { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SystemLog
    {
        [System.Xml.Serialization.XmlElementAttribute("Binary", Order=0)]
        public AttachmentData Binary { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("String", Order=1)]
        public string String { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SupportInformation
    {
        [System.Xml.Serialization.XmlElementAttribute("Binary", Order=0)]
        public AttachmentData Binary { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("String", Order=1)]
        public string String { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SystemLogUriList
    {
        [System.Xml.Serialization.XmlElementAttribute("SystemLog", Order=0)]
        public SystemLogUri[] SystemLog { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SystemLogUri
    {
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=0)]
        public SystemLogType Type { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Uri", Order=1)]
        public string Uri { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class RelayOutput
    {
        [System.Xml.Serialization.XmlElementAttribute("Properties", Order=0)]
        public RelayOutputSettings Properties { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class RelayOutputSettings
    {
        [System.Xml.Serialization.XmlElementAttribute("Mode", Order=0)]
        public RelayMode Mode { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DelayTime", Order=1)]
        public string DelayTime { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IdleState", Order=2)]
        public RelayIdleState IdleState { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class DigitalInput
    {
        [System.Xml.Serialization.XmlAttributeAttribute("IdleState")]
        public string IdleState { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Dot1XConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Dot1XConfigurationToken", Order=0)]
        public string Dot1XConfigurationToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Identity", Order=1)]
        public string Identity { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AnonymousID", Order=2)]
        public string AnonymousID { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("EAPMethod", Order=3)]
        public int EAPMethod { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Dot11Capabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("TKIP", Order=0)]
        public bool TKIP { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ScanAvailableNetworks", Order=1)]
        public bool ScanAvailableNetworks { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MultipleConfiguration", Order=2)]
        public bool MultipleConfiguration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AdHocStationMode", Order=3)]
        public bool AdHocStationMode { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("WEP", Order=4)]
        public bool WEP { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Dot11Status
    {
        [System.Xml.Serialization.XmlElementAttribute("SSID", Order=0)]
        public byte[] SSID { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("BSSID", Order=1)]
        public string BSSID { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PairCipher", Order=2)]
        public string PairCipher { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("GroupCipher", Order=3)]
        public string GroupCipher { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SignalStrength", Order=4)]
        public string SignalStrength { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ActiveConfigAlias", Order=5)]
        public string ActiveConfigAlias { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Dot11AvailableNetworks
    {
        [System.Xml.Serialization.XmlElementAttribute("SSID", Order=0)]
        public byte[] SSID { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("BSSID", Order=1)]
        public string BSSID { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SignalStrength", Order=2)]
        public string SignalStrength { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Capabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("Analytics", Order=0)]
        public AnalyticsCapabilities Analytics { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Device", Order=1)]
        public DeviceCapabilities Device { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Events", Order=2)]
        public EventCapabilities Events { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Imaging", Order=3)]
        public ImagingCapabilities Imaging { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Media", Order=4)]
        public MediaCapabilities Media { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("PTZ", Order=5)]
        public PTZCapabilities PTZ { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Extension", Order=6)]
        public CapabilitiesExtension Extension { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class AnalyticsCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=0)]
        public string XAddr { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RuleSupport", Order=1)]
        public bool RuleSupport { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AnalyticsModuleSupport", Order=2)]
        public bool AnalyticsModuleSupport { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class DeviceCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=0)]
        public string XAddr { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Network", Order=1)]
        public NetworkCapabilities Network { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("System", Order=2)]
        public SystemCapabilities System { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IO", Order=3)]
        public IOCapabilities IO { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Security", Order=4)]
        public SecurityCapabilities Security { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class NetworkCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("IPFilter", Order=0)]
        public bool IPFilter { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IPFilterSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ZeroConfiguration", Order=1)]
        public bool ZeroConfiguration { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ZeroConfigurationSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IPVersion6", Order=2)]
        public bool IPVersion6 { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IPVersion6Specified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DynDNS", Order=3)]
        public bool DynDNS { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DynDNSSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SystemCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("DiscoveryResolve", Order=0)]
        public bool DiscoveryResolve { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DiscoveryBye", Order=1)]
        public bool DiscoveryBye { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RemoteDiscovery", Order=2)]
        public bool RemoteDiscovery { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SystemBackup", Order=3)]
        public bool SystemBackup { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SystemLogging", Order=4)]
        public bool SystemLogging { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("FirmwareUpgrade", Order=5)]
        public bool FirmwareUpgrade { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SupportedVersions", Order=6)]
        public OnvifVersion[] SupportedVersions { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class IOCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("InputConnectors", Order=0)]
        public int InputConnectors { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InputConnectorsSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RelayOutputs", Order=1)]
        public int RelayOutputs { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RelayOutputsSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SecurityCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("TLS1.1", Order=0)]
        public bool TLS11 { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("TLS1.2", Order=1)]
        public bool TLS12 { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("OnboardKeyGeneration", Order=2)]
        public bool OnboardKeyGeneration { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AccessPolicyConfig", Order=3)]
        public bool AccessPolicyConfig { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("X509Token", Order=4)]
        public bool X509Token { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SAMLToken", Order=5)]
        public bool SAMLToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("KerberosToken", Order=6)]
        public bool KerberosToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RELToken", Order=7)]
        public bool RELToken { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class EventCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=0)]
        public string XAddr { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("WSSubscriptionPolicySupport", Order=1)]
        public bool WSSubscriptionPolicySupport { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("WSPullPointSupport", Order=2)]
        public bool WSPullPointSupport { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("WSPausableSubscriptionManagerInterfaceSupport", Order=3)]
        public bool WSPausableSubscriptionManagerInterfaceSupport { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ImagingCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=0)]
        public string XAddr { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class MediaCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=0)]
        public string XAddr { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("StreamingCapabilities", Order=1)]
        public RealTimeStreamingCapabilities StreamingCapabilities { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class RealTimeStreamingCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("RTPMulticast", Order=0)]
        public bool RTPMulticast { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RTPMulticastSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RTP_TCP", Order=1)]
        public bool RTP_TCP { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RTP_TCPSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RTP_RTSP_TCP", Order=2)]
        public bool RTP_RTSP_TCP { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RTP_RTSP_TCPSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PTZCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=0)]
        public string XAddr { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class CapabilitiesExtension
    {
        [System.Xml.Serialization.XmlElementAttribute("DeviceIO", Order=0)]
        public DeviceIOCapabilities DeviceIO { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Recording", Order=1)]
        public RecordingCapabilities Recording { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Search", Order=2)]
        public SearchCapabilities Search { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Replay", Order=3)]
        public ReplayCapabilities Replay { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class DeviceIOCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=0)]
        public string XAddr { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("VideoSources", Order=1)]
        public int VideoSources { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("VideoOutputs", Order=2)]
        public int VideoOutputs { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AudioSources", Order=3)]
        public int AudioSources { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("AudioOutputs", Order=4)]
        public int AudioOutputs { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RelayOutputs", Order=5)]
        public int RelayOutputs { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class RecordingCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=0)]
        public string XAddr { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SearchCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=0)]
        public string XAddr { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MetadataSearch", Order=1)]
        public bool MetadataSearch { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ReplayCapabilities
    {
        [System.Xml.Serialization.XmlElementAttribute("XAddr", Order=0)]
        public string XAddr { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class OnvifVersion
    {
        [System.Xml.Serialization.XmlElementAttribute("Major", Order=0)]
        public int Major { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Minor", Order=1)]
        public int Minor { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ServiceCapabilities
    {
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=0)]
        public System.Xml.XmlElement Any { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SerialPort
    {
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SerialPortConfiguration
    {
        [System.Xml.Serialization.XmlElementAttribute("Type", Order=0)]
        public string Type { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("BaudRate", Order=1)]
        public int BaudRate { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("CharacterLength", Order=2)]
        public int CharacterLength { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("StopBit", Order=3)]
        public float StopBit { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class RelayOutputOptions
    {
        [System.Xml.Serialization.XmlElementAttribute("Mode", Order=0)]
        public RelayMode[] Mode { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DelayTimes", Order=1)]
        public string DelayTimes { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Discrete", Order=2)]
        public bool Discrete { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DiscreteSpecified { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("token")]
        public string token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class MediaAttributes
    {
        [System.Xml.Serialization.XmlElementAttribute("RecordingToken", Order=0)]
        public string RecordingToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("From", Order=1)]
        public System.DateTime From { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Until", Order=2)]
        public System.DateTime Until { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class StorageConfigurationData
    {
        [System.Xml.Serialization.XmlElementAttribute("LocalPath", Order=0)]
        public string LocalPath { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("StorageUri", Order=1)]
        public string StorageUri { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("type")]
        public string type { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.w3.org/2005/08/addressing")]
    public partial class EndpointReferenceType
    {
        [System.Xml.Serialization.XmlElementAttribute("Address", Order=0)]
        public AttributedURIType Address { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.w3.org/2005/08/addressing")]
    public partial class AttributedURIType
    {
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Text { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2")]
    public partial class TopicExpressionType
    {
        [System.Xml.Serialization.XmlAttributeAttribute("Dialect")]
        public string Dialect { get; set; }
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=1)]
        public System.Xml.XmlNode[] Any { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2")]
    public partial class FilterType
    {
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=0)]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2")]
    public partial class NotificationMessageHolderType
    {
        [System.Xml.Serialization.XmlElementAttribute("SubscriptionReference", Order=0)]
        public EndpointReferenceType SubscriptionReference { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Topic", Order=1)]
        public TopicExpressionType Topic { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("ProducerReference", Order=2)]
        public EndpointReferenceType ProducerReference { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Message", Order=3)]
        public NotificationMessageHolderTypeMessage Message { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2")]
    public partial class NotificationMessageHolderTypeMessage
    {
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=0)]
        public System.Xml.XmlElement Any { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum CapabilityCategory
    {
        [System.Xml.Serialization.XmlEnumAttribute("All")]
        All,
        [System.Xml.Serialization.XmlEnumAttribute("Analytics")]
        Analytics,
        [System.Xml.Serialization.XmlEnumAttribute("Device")]
        Device,
        [System.Xml.Serialization.XmlEnumAttribute("Events")]
        Events,
        [System.Xml.Serialization.XmlEnumAttribute("Imaging")]
        Imaging,
        [System.Xml.Serialization.XmlEnumAttribute("Media")]
        Media,
        [System.Xml.Serialization.XmlEnumAttribute("PTZ")]
        PTZ,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum StreamType
    {
        [System.Xml.Serialization.XmlEnumAttribute("RTP-Unicast")]
        RTPUnicast,
        [System.Xml.Serialization.XmlEnumAttribute("RTP-Multicast")]
        RTPMulticast,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum TransportProtocol
    {
        [System.Xml.Serialization.XmlEnumAttribute("UDP")]
        UDP,
        [System.Xml.Serialization.XmlEnumAttribute("TCP")]
        TCP,
        [System.Xml.Serialization.XmlEnumAttribute("RTSP")]
        RTSP,
        [System.Xml.Serialization.XmlEnumAttribute("HTTP")]
        HTTP,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum VideoEncoding
    {
        [System.Xml.Serialization.XmlEnumAttribute("JPEG")]
        JPEG,
        [System.Xml.Serialization.XmlEnumAttribute("MPEG4")]
        MPEG4,
        [System.Xml.Serialization.XmlEnumAttribute("H264")]
        H264,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum AudioEncoding
    {
        [System.Xml.Serialization.XmlEnumAttribute("G711")]
        G711,
        [System.Xml.Serialization.XmlEnumAttribute("G726")]
        G726,
        [System.Xml.Serialization.XmlEnumAttribute("AAC")]
        AAC,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum H264Profile
    {
        [System.Xml.Serialization.XmlEnumAttribute("Baseline")]
        Baseline,
        [System.Xml.Serialization.XmlEnumAttribute("Main")]
        Main,
        [System.Xml.Serialization.XmlEnumAttribute("Extended")]
        Extended,
        [System.Xml.Serialization.XmlEnumAttribute("High")]
        High,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum Mpeg4Profile
    {
        [System.Xml.Serialization.XmlEnumAttribute("SP")]
        SP,
        [System.Xml.Serialization.XmlEnumAttribute("ASP")]
        ASP,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum SetDateTimeType
    {
        [System.Xml.Serialization.XmlEnumAttribute("Manual")]
        Manual,
        [System.Xml.Serialization.XmlEnumAttribute("NTP")]
        NTP,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum RelayMode
    {
        [System.Xml.Serialization.XmlEnumAttribute("Monostable")]
        Monostable,
        [System.Xml.Serialization.XmlEnumAttribute("Bistable")]
        Bistable,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum RelayIdleState
    {
        [System.Xml.Serialization.XmlEnumAttribute("closed")]
        closed,
        [System.Xml.Serialization.XmlEnumAttribute("open")]
        open,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum RelayLogicalState
    {
        [System.Xml.Serialization.XmlEnumAttribute("active")]
        active,
        [System.Xml.Serialization.XmlEnumAttribute("inactive")]
        inactive,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum DiscoveryMode
    {
        [System.Xml.Serialization.XmlEnumAttribute("Discoverable")]
        Discoverable,
        [System.Xml.Serialization.XmlEnumAttribute("NonDiscoverable")]
        NonDiscoverable,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum UserLevel
    {
        [System.Xml.Serialization.XmlEnumAttribute("Administrator")]
        Administrator,
        [System.Xml.Serialization.XmlEnumAttribute("Operator")]
        Operator,
        [System.Xml.Serialization.XmlEnumAttribute("User")]
        User,
        [System.Xml.Serialization.XmlEnumAttribute("Anonymous")]
        Anonymous,
        [System.Xml.Serialization.XmlEnumAttribute("Extended")]
        Extended,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum ScopeDefinition
    {
        [System.Xml.Serialization.XmlEnumAttribute("Fixed")]
        Fixed,
        [System.Xml.Serialization.XmlEnumAttribute("Configurable")]
        Configurable,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum IPType
    {
        [System.Xml.Serialization.XmlEnumAttribute("IPv4")]
        IPv4,
        [System.Xml.Serialization.XmlEnumAttribute("IPv6")]
        IPv6,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum Duplex
    {
        [System.Xml.Serialization.XmlEnumAttribute("Full")]
        Full,
        [System.Xml.Serialization.XmlEnumAttribute("Half")]
        Half,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum IPv6DHCPConfiguration
    {
        [System.Xml.Serialization.XmlEnumAttribute("Auto")]
        Auto,
        [System.Xml.Serialization.XmlEnumAttribute("Stateful")]
        Stateful,
        [System.Xml.Serialization.XmlEnumAttribute("Stateless")]
        Stateless,
        [System.Xml.Serialization.XmlEnumAttribute("Off")]
        Off,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum NetworkProtocolType
    {
        [System.Xml.Serialization.XmlEnumAttribute("HTTP")]
        HTTP,
        [System.Xml.Serialization.XmlEnumAttribute("HTTPS")]
        HTTPS,
        [System.Xml.Serialization.XmlEnumAttribute("RTSP")]
        RTSP,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum MoveStatus
    {
        [System.Xml.Serialization.XmlEnumAttribute("IDLE")]
        IDLE,
        [System.Xml.Serialization.XmlEnumAttribute("MOVING")]
        MOVING,
        [System.Xml.Serialization.XmlEnumAttribute("UNKNOWN")]
        UNKNOWN,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum FactoryDefaultType
    {
        [System.Xml.Serialization.XmlEnumAttribute("Hard")]
        Hard,
        [System.Xml.Serialization.XmlEnumAttribute("Soft")]
        Soft,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum SystemLogType
    {
        [System.Xml.Serialization.XmlEnumAttribute("System")]
        System,
        [System.Xml.Serialization.XmlEnumAttribute("Access")]
        Access,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum IrCutFilterMode
    {
        [System.Xml.Serialization.XmlEnumAttribute("ON")]
        ON,
        [System.Xml.Serialization.XmlEnumAttribute("OFF")]
        OFF,
        [System.Xml.Serialization.XmlEnumAttribute("AUTO")]
        AUTO,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum AutoFocusMode
    {
        [System.Xml.Serialization.XmlEnumAttribute("AUTO")]
        AUTO,
        [System.Xml.Serialization.XmlEnumAttribute("MANUAL")]
        MANUAL,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum PTZPresetTourState
    {
        [System.Xml.Serialization.XmlEnumAttribute("Idle")]
        Idle,
        [System.Xml.Serialization.XmlEnumAttribute("Touring")]
        Touring,
        [System.Xml.Serialization.XmlEnumAttribute("Paused")]
        Paused,
        [System.Xml.Serialization.XmlEnumAttribute("Extended")]
        Extended,
    }

}
