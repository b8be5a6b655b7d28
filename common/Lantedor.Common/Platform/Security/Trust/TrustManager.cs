using System.Security.Cryptography.X509Certificates;

namespace Lantedor.Platform.Security.Trust
{
    /// <summary>The certificate a server presents (none until one is installed) and the issuers its services trust.</summary>
    public class TrustManager
    {
        public X509Certificate2 ServerCertificate { get; set; }
    }
}
