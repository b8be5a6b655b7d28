using System.Security.Cryptography.X509Certificates;

namespace Lantedor.Platform.Security.Trust
{
    /// <summary>An issuer whose tokens are trusted: its name (the tokens' "iss") and the certificate they are signed with.</summary>
    public sealed class TrustedIssuer
    {
        private TrustedIssuer(string name, X509Certificate2 certificate)
        {
            Name = name;
            Certificate = certificate;
        }

        public string Name { get; private set; }

        public X509Certificate2 Certificate { get; private set; }

        public static TrustedIssuer Create(string name, X509Certificate2 certificate)
        {
            return new TrustedIssuer(name, certificate);
        }
    }
}
