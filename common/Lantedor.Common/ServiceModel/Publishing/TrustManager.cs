using System;
using System.Security.Cryptography.X509Certificates;

namespace Lantedor.ServiceModel.Publishing
{
    /// <summary>The certificate a server presents (null while it has none); its services are told when it changes.</summary>
    public class TrustManager : Lantedor.ServiceModel.ServiceInterfaces.ITrustedCertificatesManager
    {
        private X509Certificate2 m_serverCertificate;

        public X509Certificate2 ServerCertificate
        {
            get { return m_serverCertificate; }
        }

        public event EventHandler<CertificateChangedEventArgs> CurrentServerCertificateChanged;

        /// <summary>Filled by the server process with the certificates it trusts (its Directory's).</summary>
        public X509Certificate2Collection TrustedCertificates { get; } = new X509Certificate2Collection();

        /// <summary>Called by the server process when the server's certificate is replaced.</summary>
        public void SetServerCertificate(X509Certificate2 certificate)
        {
            var previous = m_serverCertificate;
            m_serverCertificate = certificate;
            CurrentServerCertificateChanged?.Invoke(this, new CertificateChangedEventArgs(previous, certificate));
        }
    }
}
