// Written from its callers in 054 (the grant video permission dialog lists the certificates the
// permission is granted to, by thumbprint).
using System.Security.Cryptography.X509Certificates;

namespace Lantedor.VideoSurveillance.Module.Granting
{
    public class CertificateItem
    {
        public CertificateItem(X509Certificate2 certificate)
        {
            Certificate = certificate;
        }

        public X509Certificate2 Certificate { get; }

        public string Thumbprint => Certificate.Thumbprint;
    }
}
