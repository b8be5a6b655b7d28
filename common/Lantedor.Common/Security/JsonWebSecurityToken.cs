/*
 * Builds, signs, parses and checks compact JSON Web Tokens, and holds the result types and helpers
 * that token validation uses. A token is made either from values, after which Sign writes the
 * header, payload and RS256 signature into RawData, or by Parse. Parse reads the payload without
 * checking it and keeps the raw text, so VerifySignature can later check it against a
 * certificate's public key. Times are held in UTC and written as whole seconds since 1970. The
 * result classes carry either success with a token and identity or an error, and IsMatch compares
 * a certificate with a thumbprint proof.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Lantedor.Security
{
    /// <summary>
    /// A JSON Web Token (RFC 7519) in compact form, signed RS256 with a certificate's key: its
    /// issuer, audiences, lifetime and claims.
    /// </summary>
    public class JsonWebSecurityToken
    {
        /// <summary>
        /// The Unix epoch in UTC; nbf and exp count seconds from here.
        /// </summary>
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public JsonWebSecurityToken(string issuer, IEnumerable<string> audiences, DateTime validFrom, DateTime validTo, IEnumerable<Claim> claims)
        {
            Issuer = issuer;
            // Null audiences or claims become empty lists. The inputs are copied and wrapped
            // read-only, so later changes to them do not show and writes through the IList throw.
            Audiences = (audiences ?? Enumerable.Empty<string>()).ToList().AsReadOnly();
            // ToUniversalTime treats a value of Unspecified kind as local time.
            ValidFrom = validFrom.ToUniversalTime();
            ValidTo = validTo.ToUniversalTime();
            Claims = (claims ?? Enumerable.Empty<Claim>()).ToList().AsReadOnly();
        }

        public string Issuer { get; private set; }
        public IList<string> Audiences { get; private set; }
        public DateTime ValidFrom { get; private set; }
        public DateTime ValidTo { get; private set; }
        public IList<Claim> Claims { get; private set; }

        /// <summary>The compact text once signed, else null.</summary>
        public string RawData { get; private set; }

        public bool HasAudience(string audience)
        {
            // Exact match ignoring case; a null audience matches only a null entry.
            return Audiences.Any(a => string.Equals(a, audience, StringComparison.OrdinalIgnoreCase));
        }

        public bool HasAudienceWithPrefix(string prefix)
        {
            // Prefix match ignoring case; a null prefix or a null entry throws.
            return Audiences.Any(a => a.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Reads a signed token ("header.payload.signature", base64url) without checking it; null
        /// when the text is not one. <see cref="VerifySignature"/> checks it against a certificate.
        /// </summary>
        public static JsonWebSecurityToken Parse(string rawData)
        {
            // Only the payload segment is decoded here; the whole text is kept in RawData for
            // VerifySignature.
            var parts = (rawData ?? string.Empty).Split('.');
            if (parts.Length != 3)
                return null;
            Dictionary<string, object> payload;
            try
            {
                // Bad base64 or bad JSON throws and ends in the catch below, returning null.
                payload = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(FromBase64Url(parts[1])));
            }
            catch (Exception)
            {
                return null;
            }
            // A JSON null payload deserializes to null.
            if (payload == null)
                return null;
            object value;
            // An iss value that is not a string gives a null issuer.
            var issuer = payload.TryGetValue("iss", out value) ? value as string : null;
            // aud may be a single string or an array; Values turns either form into a list.
            var audiences = payload.TryGetValue("aud", out value) ? Values(value) : new List<string>();
            // A missing nbf means valid from DateTime.MinValue, and a missing exp means valid
            // until MaxValue. Example: nbf 90 gives the epoch plus 90 seconds, and fractional
            // seconds are kept.
            var validFrom = payload.TryGetValue("nbf", out value) ? Epoch.AddSeconds(Convert.ToDouble(value, CultureInfo.InvariantCulture)) : DateTime.MinValue;
            var validTo = payload.TryGetValue("exp", out value) ? Epoch.AddSeconds(Convert.ToDouble(value, CultureInfo.InvariantCulture)) : DateTime.MaxValue;
            // Every other member becomes claims, and an array gives one claim per element with the
            // same type. Example: "role":["a","b"] gives two role claims.
            var claims = payload.Where(p => p.Key != "iss" && p.Key != "aud" && p.Key != "nbf" && p.Key != "exp")
                .SelectMany(p => Values(p.Value).Select(v => new Claim(p.Key, v)));
            // RawData is set so this token can be verified later; its values are whatever the
            // payload said, unchecked.
            return new JsonWebSecurityToken(issuer, audiences, validFrom, validTo, claims) { RawData = rawData };
        }

        /// <summary>Whether the token was signed with the certificate's key.</summary>
        public bool VerifySignature(X509Certificate2 certificate)
        {
            // A token built from values and never signed has null RawData and fails here.
            var parts = (RawData ?? string.Empty).Split('.');
            if (certificate == null || parts.Length != 3)
                return false;
            using (var rsa = certificate.GetRSAPublicKey())
            {
                // The signed input is the first two segments exactly as received, joined by a dot,
                // and the check is RSA PKCS#1 v1.5 over SHA-256. Invalid base64 in the signature
                // segment throws instead of returning false.
                return rsa != null && rsa.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), FromBase64Url(parts[2]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }

        /// <summary>
        /// Turns a JSON value into strings. A string or any non-collection gives one item, and a
        /// null gives one empty string. A collection gives one string per element, each through
        /// invariant-culture Convert.ToString.
        /// </summary>
        private static List<string> Values(object value)
        {
            var list = value as System.Collections.IEnumerable;
            // A string is itself an IEnumerable of chars, so it is tested first to keep it whole.
            if (value is string || list == null)
                return new List<string> { Convert.ToString(value, CultureInfo.InvariantCulture) };
            return list.Cast<object>().Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)).ToList();
        }

        private static byte[] FromBase64Url(string text)
        {
            var base64 = text.Replace('-', '+').Replace('_', '/');
            // Maps - and _ back to + and / and restores the padding. Example: length 10 needs (4 -
            // 2) % 4 = 2 '=' signs, and length 12 needs (4 - 0) % 4 = 0.
            return Convert.FromBase64String(base64 + new string('=', (4 - base64.Length % 4) % 4));
        }

        public IEnumerable<string> GetAudiences()
        {
            // The same list as Audiences, typed as a sequence.
            return Audiences;
        }

        /// <summary>Signs the token with the certificate's RSA private key (RS256) and returns its compact form.</summary>
        public string Sign(X509Certificate2 signingCertificate)
        {
            if (signingCertificate == null) throw new ArgumentNullException(nameof(signingCertificate));
            using (var rsa = signingCertificate.GetRSAPrivateKey())
            {
                if (rsa == null) throw new InvalidOperationException("The signing certificate has no RSA private key.");
                // x5t is the base64url form of the certificate hash, which IsMatch also accepts as
                // a proof.
                var header = "{\"alg\":\"RS256\",\"typ\":\"JWT\",\"x5t\":\"" + Base64Url(signingCertificate.GetCertHash()) + "\"}";
                var unsigned = Base64Url(Encoding.UTF8.GetBytes(header)) + "." + Base64Url(Encoding.UTF8.GetBytes(PayloadJson()));
                // Signs the ASCII bytes of the two base64url segments. Base64url text is pure
                // ASCII, so these are the same bytes VerifySignature checks.
                var signature = rsa.SignData(Encoding.ASCII.GetBytes(unsigned), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                // Kept so VerifySignature can check this token; signing again replaces it.
                RawData = unsigned + "." + Base64Url(signature);
                return RawData;
            }
        }

        /// <summary>
        /// Writes the payload by hand. iss appears only when set. aud is a string for one audience,
        /// an array for several and absent when there are none. nbf and exp are always written,
        /// followed by the claims grouped by type.
        /// </summary>
        private string PayloadJson()
        {
            var members = new List<string>();
            if (Issuer != null) members.Add(Json("iss") + ":" + Json(Issuer));
            if (Audiences.Count == 1) members.Add(Json("aud") + ":" + Json(Audiences[0]));
            else if (Audiences.Count > 1) members.Add(Json("aud") + ":[" + string.Join(",", Audiences.Select(Json)) + "]");
            members.Add(Json("nbf") + ":" + Seconds(ValidFrom));
            members.Add(Json("exp") + ":" + Seconds(ValidTo));
            foreach (var group in Claims.GroupBy(c => c.Type))
            {
                var values = group.Select(c => Json(c.Value)).ToList();
                // Example: two role claims a and b give "role":["a","b"], while a single one gives
                // "role":"a".
                members.Add(Json(group.Key) + ":" + (values.Count == 1 ? values[0] : "[" + string.Join(",", values) + "]"));
            }
            return "{" + string.Join(",", members) + "}";
        }

        private static string Seconds(DateTime time)
        {
            // Truncates toward zero, so 90.9 seconds is written as 90; a time before the epoch
            // gives a negative number.
            return ((long)(time - Epoch).TotalSeconds).ToString(CultureInfo.InvariantCulture);
        }

        private static string Json(string text)
        {
            var builder = new StringBuilder("\"");
            foreach (var c in text)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ') builder.AppendFormat(CultureInfo.InvariantCulture, "\\u{0:x4}", (int)c);
                        else builder.Append(c);
                        break;
                }
            }
            return builder.Append('"').ToString();
        }

        public static string Base64Url(byte[] data)
        {
            // Standard base64 with the padding removed and + and / replaced by - and _, the form
            // JWT segments use.
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }

    /// <summary>The outcome of checking a request's security token: the token and identity, or why it was refused.</summary>
    public class SecurityTokenValidationResult
    {
        public SecurityTokenValidationResult(string error)
        {
            // A failure result: Success stays false and Error holds the reason.
            Error = error;
        }

        public SecurityTokenValidationResult(Exception exception)
            : this(exception?.Message)
        {
            Exception = exception;
        }

        private SecurityTokenValidationResult(JsonWebSecurityToken token, ClaimsIdentity identity)
        {
            Success = true;
            Token = token;
            Identity = identity;
        }

        /// <summary>
        /// The only way to build a successful result, since that constructor is private.
        /// </summary>
        public static SecurityTokenValidationResult CreateSuccessResult(JsonWebSecurityToken token, ClaimsIdentity identity)
        {
            return new SecurityTokenValidationResult(token, identity);
        }

        public bool Success { get; private set; }
        public string Error { get; private set; }
        public Exception Exception { get; private set; }
        public JsonWebSecurityToken Token { get; private set; }
        public ClaimsIdentity Identity { get; private set; }

        /// <summary>The token that was validated (the same as <see cref="Token"/>).</summary>
        public JsonWebSecurityToken UserToken { get { return Token; } }

        /// <summary>The identity the token gives (the same as <see cref="Identity"/>).</summary>
        public ClaimsIdentity UserIdentity { get { return Identity; } }
    }
}

namespace Lantedor.Platform.Security.Utilities
{
    using Lantedor.Security;

    /// <summary>What a token validator found: the token and the identity it carries, or the error.</summary>
    public class SecurityTokenIdentityResult
    {
        public SecurityTokenIdentityResult(JsonWebSecurityToken userToken, ClaimsIdentity userIdentity)
        {
            Success = true;
            UserToken = userToken;
            UserIdentity = userIdentity;
        }

        /// <summary>
        /// A failure result: Success stays false, and the caught exception is optional.
        /// </summary>
        public SecurityTokenIdentityResult(string error, Exception caughtException = null)
        {
            Error = error;
            CaughtException = caughtException;
        }

        public bool Success { get; private set; }
        public string Error { get; private set; }
        public Exception CaughtException { get; private set; }
        public JsonWebSecurityToken UserToken { get; private set; }
        public ClaimsIdentity UserIdentity { get; private set; }
    }

    /// <summary>Checks a token's signature, lifetime and audience and resolves the identity it carries.</summary>
    public interface ISecurityTokenValidator : IDisposable
    {
        /// <param name="proofCheck">
        /// Given the proof-of-possession the token requires (a certificate thumbprint), tells
        /// whether the presenter holds it; null when the token requires none.
        /// </param>
        SecurityTokenIdentityResult ResolveIdentity(string token, Func<string, bool> proofCheck);
    }

    public static class SecurityTokenValidator
    {
        /// <summary>True when the certificate is the one the proof names (its SHA-1 thumbprint, hex or base64url).</summary>
        public static bool IsMatch(X509Certificate2 certificate, string requiredProof)
        {
            // A null certificate or an empty proof never matches. The hex thumbprint is compared
            // ignoring case, while the base64url hash is compared exactly, since base64url is
            // case-sensitive.
            if (certificate == null || string.IsNullOrEmpty(requiredProof)) return false;
            return string.Equals(certificate.Thumbprint, requiredProof, StringComparison.OrdinalIgnoreCase)
                   || string.Equals(JsonWebSecurityToken.Base64Url(certificate.GetCertHash()), requiredProof, StringComparison.Ordinal);
        }
    }

    /// <summary>Token settings of Security Center.</summary>
    public class SecurityCenterAccessTokenConfiguration
    {
        /// <summary>
        /// One shared instance whose properties have setters, so a change made through Default is
        /// seen by every user of it.
        /// </summary>
        public static readonly SecurityCenterAccessTokenConfiguration Default = new SecurityCenterAccessTokenConfiguration();

        /// <summary>How long before expiry a token is renewed.</summary>
        public TimeSpan DefaultRenewalThreshold { get; set; } = TimeSpan.FromMinutes(5);

        /// <summary>How long an issued token lives.</summary>
        public TimeSpan DefaultLifetime { get; set; } = TimeSpan.FromHours(1);
    }
}
