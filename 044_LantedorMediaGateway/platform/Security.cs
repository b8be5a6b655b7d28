// The token validation, file encryption and exceptions that only the Media Gateway calls,
// written from its calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Lantedor.Platform.Security.Utilities;
using Lantedor.ServiceModel.ServiceInterfaces;
using Newtonsoft.Json.Linq;

namespace Lantedor.Platform.Security.Trust
{
    /// <summary>
    /// Checks the web tokens of a service: a JSON Web Token signed RS256 by a certificate the
    /// server trusts (its own, or one of its trusted certificates: its Directory's), within its
    /// lifetime, for one of the allowed audiences. The token's claims become the identity.
    /// </summary>
    public class ServiceModelSecurityTokenValidator : global::Lantedor.Platform.Security.Utilities.ISecurityTokenValidator
    {
        /// <summary>
        /// The Unix epoch in UTC; nbf and exp are read as whole seconds after it.
        /// </summary>
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Queried on every call, so changes to the trusted or server certificates apply to the
        /// next token without rebuilding the validator.
        /// </summary>
        private readonly ITrustedCertificatesManager m_trust;
        private readonly SecurityTokenHandlerConfigBuilder m_config;
        private readonly string m_name;

        public ServiceModelSecurityTokenValidator(ITrustedCertificatesManager trust, SecurityTokenHandlerConfigBuilder config, string name)
        {
            m_trust = trust;
            m_config = config;
            m_name = name;
        }

        /// <summary>
        /// Has nothing to prepare and returns an already completed task.
        /// </summary>
        public Task InitializeAsync() => Task.FromResult(true);

        public global::Lantedor.Platform.Security.Utilities.SecurityTokenIdentityResult ResolveIdentity(string token, Func<string, bool> proofCheck)
        {
            try
            {
                // A null token is treated like text without dots and is rejected by the part count
                // below.
                var parts = (token ?? string.Empty).Split('.');
                if (parts.Length != 3)
                    return new SecurityTokenIdentityResult($"{m_name}: the token is not a signed JSON Web Token.");
                // Header and payload are base64url-decoded to UTF-8 JSON, so bad encoding or bad
                // JSON throws and ends in the catch.
                var header = JObject.Parse(Encoding.UTF8.GetString(FromBase64Url(parts[0])));
                // Exact, case-sensitive comparison; the signature is checked only after the
                // algorithm passes.
                if ((string)header["alg"] != "RS256")
                    return new SecurityTokenIdentityResult($"{m_name}: only RS256 tokens are accepted.");
                // Trusted certificates come first and the server's own certificate last, with
                // nulls dropped. An entry that is not an X509Certificate2 throws
                // InvalidCastException and is caught below.
                var certificates = m_trust.TrustedCertificates.Cast<X509Certificate2>().Concat(new[] { m_trust.ServerCertificate }).Where(c => c != null).ToList();
                if (certificates.Count == 0)
                    return new SecurityTokenIdentityResult($"{m_name}: the server trusts no certificate.");
                // Any stops at the first certificate that verifies, so one match is enough.
                if (!certificates.Any(certificate => Verify(certificate, parts)))
                    return new SecurityTokenIdentityResult($"{m_name}: the token's signature is not a trusted certificate's.");
                var payload = JObject.Parse(Encoding.UTF8.GetString(FromBase64Url(parts[1])));
                var now = DateTime.UtcNow;
                // && binds tighter than ||, so each bound applies only when its claim is present,
                // and a missing claim skips that bound. A token whose exp equals the current
                // second is already rejected.
                if (payload["nbf"] != null && Epoch.AddSeconds((long)payload["nbf"]) > now || payload["exp"] != null && Epoch.AddSeconds((long)payload["exp"]) <= now)
                    return new SecurityTokenIdentityResult($"{m_name}: the token is not valid now.");
                // A single aud string becomes a one-item list. A missing aud becomes a single null
                // entry, which matches no non-null allowed audience.
                var audiences = payload["aud"] is JArray array ? array.Select(a => (string)a).ToList() : new List<string> { (string)payload["aud"] };
                // Passes when any of the token's audiences appears among the allowed ones,
                // compared without regard to case.
                if (!audiences.Any(a => m_config.AllowedAudiences.Contains(a, StringComparer.OrdinalIgnoreCase)))
                    return new SecurityTokenIdentityResult($"{m_name}: the token is for another audience.");
                var claims = new List<Claim>();
                // Every other property becomes a claim, including the header-free ones such as
                // sub. A numeric value like 5 becomes the string "5".
                foreach (var property in payload.Properties().Where(p => p.Name != "iss" && p.Name != "aud" && p.Name != "nbf" && p.Name != "exp"))
                {
                    // An array gives one claim per element. An object value cannot be cast to
                    // string and falls through to the catch.
                    var values = property.Value is JArray list ? list.Select(v => (string)v) : new[] { (string)property.Value };
                    claims.AddRange(values.Select(v => new Claim(property.Name, v)));
                }
                // Built with the issuer, the list of audiences and the claims, using the check
                // time for both time arguments.
                var jwt = new Lantedor.Security.JsonWebSecurityToken((string)payload["iss"], audiences, now, now, claims);
                return new SecurityTokenIdentityResult(jwt, new ClaimsIdentity(claims, "JWT"));
            }
            catch (Exception e)
            {
                // Any failure becomes a failed result that carries the exception, so callers
                // always get a result and never a throw.
                return new SecurityTokenIdentityResult($"{m_name}: the token cannot be read.", e);
            }
        }

        private static bool Verify(X509Certificate2 certificate, string[] parts)
        {
            // GetRSAPublicKey returns null for a certificate without an RSA key, which counts as
            // no match instead of an error.
            using (var rsa = certificate.GetRSAPublicKey())
                return rsa != null && rsa.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), FromBase64Url(parts[2]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }

        private static byte[] FromBase64Url(string text)
        {
            // Maps the URL-safe alphabet back to standard base64 before padding.
            var base64 = text.Replace('-', '+').Replace('_', '/');
            // Pads up to a multiple of four: a length of 22 gives (4 − 2) % 4 = 2 '=' characters,
            // and a length of 24 gives none.
            return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
        }

        /// <summary>
        /// Holds nothing to release; the trust manager and configuration are not disposed here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace Lantedor.Video.FileEncryption
{
    /// <summary>
    /// The numeric value is the version byte written into each encrypted file's header.
    /// </summary>
    public enum FileEncryptionVersion
    {
        Version1 = 1,
    }

    public class EncryptionProgressEventArgs : EventArgs
    {
        /// <summary>
        /// A whole percentage computed by the encryptor from the bytes read so far.
        /// </summary>
        public EncryptionProgressEventArgs(int progressPercentage)
        {
            ProgressPercentage = progressPercentage;
        }

        public int ProgressPercentage { get; }
    }

    public class EncryptionResult
    {
        public EncryptionResult(string outputFile)
        {
            OutputFile = outputFile;
        }

        public string OutputFile { get; }
    }

    public interface IFileEncryptor
    {
        event EventHandler<EncryptionProgressEventArgs> ProgressUpdate;

        Task<EncryptionResult> EncryptAsync(string inputFile, string outputFile, string key);
    }

    public sealed class FileEncryptionFactory
    {
        /// <summary>
        /// One shared instance; the factory holds no state.
        /// </summary>
        public static FileEncryptionFactory Instance { get; } = new FileEncryptionFactory();

        /// <exception cref="NotSupportedException">The version is not one this platform writes.</exception>
        public IFileEncryptor GetEncryptor(FileEncryptionVersion version)
        {
            // Only Version1 is accepted. Any other value throws, including an integer cast to the
            // enum.
            if (version != FileEncryptionVersion.Version1)
                throw new NotSupportedException($"File encryption {version} is not supported.");
            // A new encryptor on each call, so ProgressUpdate handlers belong to that one
            // encryptor.
            return new G64FileEncryptor();
        }
    }

    /// <summary>
    /// Version 1 encryption of an exported file: "G64E", the version byte, a 16-byte salt and a
    /// 16-byte IV, then the file in AES-256-CBC with a key derived from the password
    /// (PBKDF2-SHA1, 10000 rounds).
    /// </summary>
    public sealed class G64FileEncryptor : IFileEncryptor
    {
        /// <summary>
        /// Raised on the thread-pool thread running EncryptAsync, once after each buffer is
        /// written.
        /// </summary>
        public event EventHandler<EncryptionProgressEventArgs> ProgressUpdate;

        /// <summary>The encrypted file's path: the input's with the encrypted extension (.g64e).</summary>
        public static string GenerateEncryptionOutputFilePath(string inputFile) => Path.ChangeExtension(inputFile, ".g64e");

        public Task<EncryptionResult> EncryptAsync(string inputFile, string outputFile, string key)
        {
            // All the work runs inside Task.Run, so file and crypto errors fault the returned task
            // instead of throwing at the call.
            return Task.Run(() =>
            {
                // A new random salt for each file; it is written to the header so the same key can
                // be derived again from the password.
                var salt = new byte[16];
                using (var random = RandomNumberGenerator.Create())
                    random.GetBytes(salt);
                // A null key makes Rfc2898DeriveBytes throw, which faults the task.
                using (var derive = new Rfc2898DeriveBytes(key, salt, 10000))
                using (var aes = Aes.Create())
                {
                    // 32 bytes select AES-256. Aes.Create keeps its default CBC mode and PKCS7
                    // padding.
                    aes.Key = derive.GetBytes(32);
                    // A new random IV for each file, written right after the salt.
                    aes.GenerateIV();
                    // The input is opened first, so a missing input throws before the output is
                    // created or truncated by File.Create.
                    using (var input = File.OpenRead(inputFile))
                    using (var output = File.Create(outputFile))
                    {
                        // The header is written in the clear: 4 + 1 + 16 + 16 = 37 bytes before
                        // the ciphertext starts.
                        output.Write(Encoding.ASCII.GetBytes("G64E"), 0, 4);
                        output.WriteByte((byte)FileEncryptionVersion.Version1);
                        output.Write(salt, 0, salt.Length);
                        output.Write(aes.IV, 0, aes.IV.Length);
                        // Disposing the CryptoStream writes the final padded block and closes the
                        // output stream too.
                        using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            // 81920-byte chunks, each of which raises one progress event.
                            var buffer = new byte[81920];
                            long done = 0;
                            int read;
                            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                crypto.Write(buffer, 0, read);
                                done += read;
                                // The multiplication uses long, so large files do not overflow.
                                // For example, 163840 of 327680 bytes gives 50. An empty input
                                // never enters the loop and raises no event.
                                ProgressUpdate?.Invoke(this, new EncryptionProgressEventArgs((int)(done * 100 / Math.Max(1, input.Length))));
                            }
                        }
                    }
                }
                // Returns the requested output path only after every stream has been closed.
                return new EncryptionResult(outputFile);
            });
        }
    }
}

namespace Lantedor.VideoSurveillance.Common.Crypto
{
    /// <summary>The video cannot be decrypted or encrypted.</summary>
    public class EncryptionException : Exception
    {
        /// <summary>
        /// Carries only a message; no inner exception is kept.
        /// </summary>
        public EncryptionException(string message) : base(message)
        {
        }
    }
}

namespace Lantedor.Media.Core
{
    /// <summary>The user may not view the video asked for.</summary>
    public class InsufficientPrivilegeException : UnauthorizedAccessException
    {
        /// <summary>
        /// Derives from UnauthorizedAccessException, so handlers for that type catch it as well.
        /// </summary>
        public InsufficientPrivilegeException(string message) : base(message)
        {
        }
    }
}
