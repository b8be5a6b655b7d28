// Part of the Directory server stand-in: the web tokens it issues to the users of its file who
// sign in with their password (a web client's sign-in), JSON Web Tokens signed RS256 with the
// Directory's certificate (the PKCS#12 file the Directory file's root names, Certificate="PATH";
// without one it issues none). The servers of the Directory trust that certificate.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Directory.StandIn
{
    public partial class DirectoryServer
    {
        /// <summary>The audience of the tokens, which the web services of the servers accept.</summary>
        public const string WebTokenAudience = "lantedor://WebToken";

        /// <summary>How long an issued token is valid.</summary>
        public static readonly TimeSpan WebTokenLifetime = TimeSpan.FromHours(1);

        /// <summary>The Directory's certificate, with its private key; null when the file names none.</summary>
        public X509Certificate2 Certificate { get; private set; }

        private void LoadCertificate(string path)
        {
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
                Certificate = new X509Certificate2(path, string.Empty, X509KeyStorageFlags.Exportable);
        }

        /// <summary>A web token naming the user; null for an unknown user, a wrong password, or a Directory without a certificate.</summary>
        public string IssueWebToken(string userName, string password)
        {
            var user = FindByName(userName) as BOUser;
            if (Certificate == null || user == null || user.Type != EntityType.User || user.Password != password)
                return null;
            var now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            var header = Encode(Encoding.UTF8.GetBytes("{\"alg\":\"RS256\",\"typ\":\"JWT\"}"));
            var payload = Encode(Encoding.UTF8.GetBytes(
                $"{{\"iss\":\"lantedor://Directory\",\"aud\":\"{WebTokenAudience}\",\"nbf\":{now - 60},\"exp\":{now + (long)WebTokenLifetime.TotalSeconds},\"lantedor://claims/UserEntityId\":\"{user.EntityGuid}\"}}"));
            using (var rsa = Certificate.GetRSAPrivateKey())
                return header + "." + payload + "." + Encode(rsa.SignData(Encoding.ASCII.GetBytes(header + "." + payload), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        private static string Encode(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
