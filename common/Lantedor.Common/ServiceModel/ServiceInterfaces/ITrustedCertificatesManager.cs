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

        /// <summary>The certificates of others the server trusts (its Directory's, which signs the web tokens of its users).</summary>
        X509Certificate2Collection TrustedCertificates { get; }

        event EventHandler<CertificateChangedEventArgs> CurrentServerCertificateChanged;
    }
}
