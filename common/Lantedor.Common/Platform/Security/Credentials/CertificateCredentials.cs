using System.Security.Cryptography.X509Certificates;
using Lantedor.Platform.Interfaces.Security;

namespace Lantedor.Platform.Security.Credentials
{
    /// <summary>Logs a server's service on with its certificate, under the service account's name.</summary>
    public class CertificateCredentials : ILoginCredential
    {
        public CertificateCredentials(string userName, X509Certificate2 certificate)
        {
            UserName = userName;
            Certificate = certificate;
        }

        public string UserName { get; private set; }

        /// <summary>The server's certificate; null when the server has none.</summary>
        public X509Certificate2 Certificate { get; private set; }
    }
}
