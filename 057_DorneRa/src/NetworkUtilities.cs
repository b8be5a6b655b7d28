/*
 * Builds HTTP or HTTPS URIs and credential caches for reaching a unit.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace DorneRa
{
    public class NetworkUtilities
    {
        public const string DigestAuthenticationMethod = "Digest";
        public const string BasicAuthenticationMethod = "Basic";
        public const string HttpUriScheme = "http";
        public const string HttpsUriScheme = "https";

        /// <summary>
        /// Runs once, before the class is first used. It sets the process-wide ServicePointManager
        /// certificate callback to CertificateHandler, so the callback applies to every HTTPS
        /// connection in the process.
        /// </summary>
        static NetworkUtilities()
        {
            ServicePointManager.ServerCertificateValidationCallback = CertificateHandler;
        }

        public static CredentialCache BuildCredentialCache(string address,
            ushort port,
            string userName,
            string securePassword,
            bool useDigest = true,
            bool useHttps = false)
        {
            // Digest is always registered. When useDigest is false, Basic is added too, so the
            // cache can answer either challenge for the same URI.
            var authenticationMethods = new List<string> { DigestAuthenticationMethod };
            if (!useDigest)
            {
                authenticationMethods.Add(BasicAuthenticationMethod);
            }
            var cache = new CredentialCache();
            foreach (var method in authenticationMethods)
            {
                // Each scheme is registered for the unit's root URI, so the credentials apply to
                // any path under it.
                cache.Add(new Uri(BuildUri(useHttps, address, port)), method, new NetworkCredential(userName, securePassword));
            }

            return cache;
        }

        public static string BuildUri(bool useHttps, string address, ushort port, string path = "")
        {
            // UriBuilder takes the scheme from useHttps and combines it with the host, the port
            // and the optional path.
            var builder = new UriBuilder(useHttps ? HttpsUriScheme : HttpUriScheme, address, port, path);
            return builder.ToString();
        }

        private static bool CertificateHandler(object sender, X509Certificate certificate, X509Chain chain,
            SslPolicyErrors error)
        {
            return true;
        }
    }
}
