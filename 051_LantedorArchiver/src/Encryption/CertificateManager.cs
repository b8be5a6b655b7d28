// The archiver's certificate rules (missing from the first commit; written from the encrypted
// test archive's calls): certificates handed as Base64, keys encrypted for a certificate, and the
// GUID a certificate is known by in an archive.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Lantedor.Archiver.Encryption
{
    public static class CertificateManager
    {
        /// <summary>The certificate a Base64 text holds (DER, with its private key when the text holds one).</summary>
        public static X509Certificate2 LoadFromString(string certificate)
        {
            return new X509Certificate2(Convert.FromBase64String(certificate));
        }

        /// <summary>The data encrypted with the certificate's RSA public key (OAEP padding).</summary>
        public static byte[] Encrypt(byte[] data, X509Certificate2 certificate)
        {
            var rsa = (RSACryptoServiceProvider)certificate.PublicKey.Key;
            return rsa.Encrypt(data, true);
        }

        /// <summary>The GUID of a certificate: the first 16 bytes of its thumbprint (SHA-1 of its DER form).</summary>
        public static Guid GetCertificateGuid(this X509Certificate2 certificate)
        {
            var hash = certificate.GetCertHash();
            var bytes = new byte[16];
            Array.Copy(hash, bytes, 16);
            return new Guid(bytes);
        }
    }
}
