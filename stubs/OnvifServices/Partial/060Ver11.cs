// Stands in, with Generated/, for the svcutil ONVIF 1.1 proxy: members 060's Ver11 clients use
// beside the wire parts (written beside the generated partial classes; none of them is sent).
using System;
using System.Net;
using System.Xml.Serialization;

namespace OnvifServicesVer11.OnvifServiceReferencesVer11
{
    // The outcome a media read keeps with its answer: the call's exception, or a fault it carried.
    public partial class GetVideoSourceConfigurationResponse { [XmlIgnore] public Exception Exception { get; set; } [XmlIgnore] public Exception Fault { get; set; } }
    public partial class GetVideoEncoderConfigurationResponse { [XmlIgnore] public Exception Exception { get; set; } [XmlIgnore] public Exception Fault { get; set; } }
    public partial class GetAudioSourceConfigurationResponse { [XmlIgnore] public Exception Exception { get; set; } [XmlIgnore] public Exception Fault { get; set; } }
    public partial class GetAudioEncoderConfigurationResponse { [XmlIgnore] public Exception Exception { get; set; } [XmlIgnore] public Exception Fault { get; set; } }
    public partial class GetVideoAnalyticsConfigurationResponse { [XmlIgnore] public Exception Exception { get; set; } [XmlIgnore] public Exception Fault { get; set; } }
    public partial class GetMetadataConfigurationResponse { [XmlIgnore] public Exception Exception { get; set; } [XmlIgnore] public Exception Fault { get; set; } }
    public partial class GetCompatibleVideoEncoderConfigurationsResponse { [XmlIgnore] public Exception Exception { get; set; } [XmlIgnore] public Exception Fault { get; set; } }
    public partial class GetCompatibleVideoSourceConfigurationsResponse { [XmlIgnore] public Exception Exception { get; set; } [XmlIgnore] public Exception Fault { get; set; } }
    public partial class GetCompatibleAudioEncoderConfigurationsResponse { [XmlIgnore] public Exception Exception { get; set; } [XmlIgnore] public Exception Fault { get; set; } }
    public partial class GetCompatibleAudioSourceConfigurationsResponse { [XmlIgnore] public Exception Exception { get; set; } [XmlIgnore] public Exception Fault { get; set; } }
    public partial class GetCompatibleVideoAnalyticsConfigurationsResponse { [XmlIgnore] public Exception Exception { get; set; } [XmlIgnore] public Exception Fault { get; set; } }
    public partial class GetCompatibleMetadataConfigurationsResponse { [XmlIgnore] public Exception Exception { get; set; } [XmlIgnore] public Exception Fault { get; set; } }
    public partial class SetVideoSourceConfigurationResponse { [XmlIgnore] public Exception Exception { get; set; } [XmlIgnore] public Exception Fault { get; set; } }

    // The relay requests name the user they are made for and carry the credentials made for them.
    public partial class GetRelayOutputsRequest { public string User; public NetworkCredential Credentials; }
    public partial class SetRelayOutputSettingsRequest { public string User; public NetworkCredential Credentials; }
    public partial class SetRelayOutputStateRequest { public string User; public NetworkCredential Credentials; }

    // The message as the device client's XxxAsync operations take it.
    public partial class GetDiscoveryModeRequest { public GetDiscoveryModeRequest RequestData { get { return this; } } }
    public partial class SetDiscoveryModeRequest { public SetDiscoveryModeRequest RequestData { get { return this; } } }
    public partial class GetRemoteDiscoveryModeRequest { public GetRemoteDiscoveryModeRequest RequestData { get { return this; } } }
    public partial class SetRemoteDiscoveryModeRequest { public SetRemoteDiscoveryModeRequest RequestData { get { return this; } } }
    public partial class SetDPAddressesRequest { public SetDPAddressesRequest RequestData { get { return this; } } }
    public partial class CreateUsersRequest { public CreateUsersRequest RequestData { get { return this; } } }
    public partial class DeleteUsersRequest { public DeleteUsersRequest RequestData { get { return this; } } }
    public partial class SetUserRequest { public SetUserRequest RequestData { get { return this; } } }
    public partial class GetCapabilitiesRequest { public GetCapabilitiesRequest RequestData { get { return this; } } }
    public partial class SetHostnameRequest { public SetHostnameRequest RequestData { get { return this; } } }
}
