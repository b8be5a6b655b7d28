/*
 * Parses an RTSP Authorization value into its scheme, its user and either a Basic password or the
 * Digest parameters, then checks it against a known password. The constructor splits the scheme
 * off at the first space. Basic credentials are decoded from base 64 at once, while Digest text is
 * cut into name=value pairs by SplitParameters and kept in a case-insensitive dictionary. Verify
 * later combines that state with the request method and the nonce the server issued, and
 * recomputes the Digest response with Md5.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Lantedor.Net.Streaming.Rtsp.Header
{
    /// <summary>The Authorization field of a request: Basic (user and password) or Digest (RFC 2617).</summary>
    public class RtspHeaderAuthorization : RtspHeaderField
    {
        public const string HeaderName = "Authorization";

        /// <summary>
        /// Keys ignore case, and a name given twice keeps its last value.
        /// </summary>
        private readonly Dictionary<string, string> m_parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly string m_basicPassword;

        public RtspHeaderAuthorization(string value)
            : base(HeaderName, value)
        {
            var text = Value.Trim();
            int space = text.IndexOf(' ');
            Scheme = space < 0 ? text : text.Substring(0, space);
            var rest = space < 0 ? string.Empty : text.Substring(space + 1).Trim();
            if (Scheme.Equals("Basic", StringComparison.OrdinalIgnoreCase))
            {
                string decoded;
                // Base 64 that does not parse gives an empty user and a null password instead of
                // an exception.
                try { decoded = Encoding.UTF8.GetString(Convert.FromBase64String(rest)); }
                catch (FormatException) { decoded = string.Empty; }
                // Only the first colon splits, so a decoded "u:p:q" gives user "u" and password
                // "p:q". With no colon the password stays null.
                int colon = decoded.IndexOf(':');
                Username = colon < 0 ? decoded : decoded.Substring(0, colon);
                m_basicPassword = colon < 0 ? null : decoded.Substring(colon + 1);
                return;
            }
            foreach (var parameter in SplitParameters(rest))
            {
                int equal = parameter.IndexOf('=');
                // Pieces with no '=', or starting with one, are ignored, and surrounding quotes
                // are stripped from values.
                if (equal > 0)
                    m_parameters[parameter.Substring(0, equal).Trim()] = parameter.Substring(equal + 1).Trim().Trim('"');
            }
            string username;
            Username = m_parameters.TryGetValue("username", out username) ? username : null;
        }

        public string Scheme { get; private set; }
        public string Username { get; private set; }

        /// <summary>The password a Basic field carries; null for Digest, which proves it without sending it.</summary>
        public string Password
        {
            get { return m_basicPassword; }
        }

        /// <summary>
        /// Whether the field proves the password: Basic carries it; Digest's response must match the
        /// one computed for the method and the nonce the server gave.
        /// </summary>
        public bool Verify(string method, string password, string nonce)
        {
            if (password == null) return false;
            // A Basic field with no colon has a null password, which never equals the non-null
            // password checked here.
            if (Scheme.Equals("Basic", StringComparison.OrdinalIgnoreCase)) return m_basicPassword == password;
            if (!Scheme.Equals("Digest", StringComparison.OrdinalIgnoreCase)) return false;
            string realm, uri, response, givenNonce, qop, nc, cnonce;
            m_parameters.TryGetValue("realm", out realm);
            m_parameters.TryGetValue("uri", out uri);
            m_parameters.TryGetValue("nonce", out givenNonce);
            // The response is accepted only for the nonce this server handed out, and only if a
            // response parameter is present.
            if (!m_parameters.TryGetValue("response", out response) || givenNonce != nonce) return false;
            var ha1 = Md5(Username + ":" + realm + ":" + password);
            var ha2 = Md5(method + ":" + uri);
            // The qop form is used only when qop, nc and cnonce are all present; otherwise the
            // plain form is used.
            var expected = m_parameters.TryGetValue("qop", out qop) && m_parameters.TryGetValue("nc", out nc) && m_parameters.TryGetValue("cnonce", out cnonce)
                ? Md5(ha1 + ":" + nonce + ":" + nc + ":" + cnonce + ":" + qop + ":" + ha2)
                : Md5(ha1 + ":" + nonce + ":" + ha2);
            return string.Equals(expected, response, StringComparison.OrdinalIgnoreCase);
        }

        private static IEnumerable<string> SplitParameters(string text)
        {
            var current = new StringBuilder();
            bool quoted = false;
            foreach (var c in text)
            {
                // Commas inside quotes stay in the piece, so a quoted value containing a comma
                // survives whole. The quote characters themselves are kept here.
                if (c == '"') quoted = !quoted;
                if (c == ',' && !quoted)
                {
                    yield return current.ToString();
                    current.Clear();
                }
                else
                {
                    current.Append(c);
                }
            }
            if (current.Length > 0) yield return current.ToString();
        }

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                var hex = new StringBuilder();
                foreach (var b in hash) hex.Append(b.ToString("x2"));
                return hex.ToString();
            }
        }
    }
}
