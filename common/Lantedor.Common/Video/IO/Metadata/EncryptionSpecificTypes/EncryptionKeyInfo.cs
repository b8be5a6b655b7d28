// Written from its callers in 051 (moved here from the media engine stand-in).
namespace Lantedor.Video.IO.Metadata.EncryptionSpecificTypes
{
    /// <summary>An encryption key as stored in an archive: encrypted with the archive's certificate.</summary>
    public class EncryptionKeyInfo
    {
        public EncryptionKeyInfo(byte[] encryptedKey)
        {
            EncryptedKey = encryptedKey;
        }

        public byte[] EncryptedKey { get; }
    }
}
