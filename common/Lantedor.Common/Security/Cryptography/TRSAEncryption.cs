// Written from its callers in 054 (the G64 export options keep the encryption key encrypted with an RSA key given
// in its XML form, and read it back).
using System;
using System.Security.Cryptography;
using System.Text;

namespace Lantedor.Security.Cryptography
{
    /// <summary>Encrypts a text with an RSA key in its XML form, as base 64; an empty text stays empty.</summary>
    public static class TRSAEncryption
    {
        public static string Encrypt(string text, string keyXml)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(keyXml);
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(text), true));
            }
        }

        public static string Decrypt(string encrypted, string keyXml)
        {
            if (string.IsNullOrEmpty(encrypted))
            {
                return string.Empty;
            }

            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(keyXml);
                return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(encrypted), true));
            }
        }
    }
}
