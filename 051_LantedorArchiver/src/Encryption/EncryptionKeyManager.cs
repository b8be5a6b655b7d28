// The archiver's key maker (missing from the first commit; written from the encrypted test
// archive's call): random keys from a cryptographic provider.
using System.Security.Cryptography;

namespace Lantedor.Archiver.Encryption
{
    public static class EncryptionKeyManager
    {
        /// <summary>Where a key comes from; a smart card's provider is the system's random source here.</summary>
        public enum EncryptionKeyManagerProviders
        {
            Default,
            CspForSmartCard,
        }

        /// <summary>A random key of that many bits (rounded up to whole bytes).</summary>
        public static byte[] GenerateKey(int bits, EncryptionKeyManagerProviders provider)
        {
            var key = new byte[(bits + 7) / 8];
            using (var random = new RNGCryptoServiceProvider())
            {
                random.GetBytes(key);
            }
            return key;
        }
    }
}
