// Written from its callers in 051 (the transfer groups and stream connections, which swap a
// certificate without its private key for the one of this machine's store).
using System;
using System.Security.Cryptography.X509Certificates;

namespace Lantedor.VideoSurveillance.Common.Crypto
{
    public class CertificateSource
    {
        private readonly SecureMemoryAllocator m_allocator;

        public CertificateSource(SecureMemoryAllocator allocator)
        {
            m_allocator = allocator ?? SecureMemoryAllocator.None;
        }

        /// <summary>
        /// The certificate of that thumbprint that holds its private key, from the current user's
        /// then the local machine's personal store; null when neither has one.
        /// </summary>
        public ICertificate GetCertificateMatchingThumbprint(string thumbprint)
        {
            if (string.IsNullOrEmpty(thumbprint))
                return null;
            foreach (var location in new[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine })
            {
                try
                {
                    var store = new X509Store(StoreName.My, location);
                    store.Open(OpenFlags.ReadOnly);
                    try
                    {
                        foreach (var certificate in store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false))
                        {
                            if (certificate.HasPrivateKey)
                                return new StoreCertificate(certificate);
                        }
                    }
                    finally
                    {
                        store.Close();
                    }
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                }
            }
            return null;
        }

        private sealed class StoreCertificate : ICertificate
        {
            public StoreCertificate(X509Certificate2 certificate)
            {
                RealCertificate = certificate;
            }

            public X509Certificate2 RealCertificate { get; private set; }
        }
    }
}
