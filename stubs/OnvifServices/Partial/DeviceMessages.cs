// Stands in, with Generated/, for the svcutil ONVIF proxy: the constructors the callers build a
// device message with from the request element's own type (written beside the generated
// partial classes, as a proxy's users do).
namespace OnvifServicesLatest.Device
{
    public partial class GetPkcs10RequestRequest
    {
        public GetPkcs10RequestRequest(GetPkcs10Request body) : this(body?.CertificateID, body?.Subject, body?.Attributes) { }
    }

    public partial class SetClientCertificateModeRequest
    {
        public SetClientCertificateModeRequest(SetClientCertificateMode body) : this(body != null && body.Enabled) { }
    }
}
