using System;
using System.Security.Cryptography.X509Certificates;
using Lantedor.ServiceModel.Publishing;

namespace Lantedor.ServiceModel.ServiceInterfaces
{
    /// <summary>The certificates a server trusts, and its own.</summary>
    public interface ITrustedCertificatesManager
    {
        /// <summary>The server's own certificate; null when it has none.</summary>
        X509Certificate2 ServerCertificate { get; }

        event EventHandler<CertificateChangedEventArgs> CurrentServerCertificateChanged;
    }
}
