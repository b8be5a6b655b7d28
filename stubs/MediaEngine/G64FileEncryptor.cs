// Stand-in for the media engine's file encryption, written from its callers in 054 (the vault marks an encrypted
// video file). An encrypted file begins with "G64E" and its version, as the 044 stand-in's encryptor writes it.
using System.IO;
using System.Text;

namespace Lantedor.Media.Encryption
{
    public static class G64FileEncryptor
    {
        /// <summary>True when the file begins with the encrypted file's header.</summary>
        public static bool IsEncrypted(string path)
        {
            var header = new byte[4];
            using (var stream = File.OpenRead(path))
            {
                return stream.Read(header, 0, 4) == 4 && Encoding.ASCII.GetString(header) == "G64E";
            }
        }
    }
}
