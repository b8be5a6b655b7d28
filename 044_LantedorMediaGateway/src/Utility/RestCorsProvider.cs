/*
 * Supplies CORS policies to both the Web API and the OWIN pipelines, which each read the Origin
 * header and share one decision path. An origin gets a permissive policy with credentials only
 * when its host resolves through DNS to an address in the known endpoint list or the debug list;
 * anything else, including a missing origin, gets an empty default policy. The known list is
 * filled from the endpoint detector at construction and replaced on every AddressChangeDetected
 * event, and checks wait for that first fetch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Cors;
using System.Web.Http.Cors;
using Lantedor.Diagnostics.Logging;
using Lantedor.Extensions;
using ICorsPolicyProvider = System.Web.Http.Cors.ICorsPolicyProvider;
using ICorsPolicyProviderOwin = Microsoft.Owin.Cors.ICorsPolicyProvider;

namespace Lantedor.Media.Gateway.Utility
{
    class RestCorsProvider : Loggable, ICorsPolicyProvider, ICorsPolicyProviderOwin
    {
        private readonly Role.IWebRoleEndPointsDetector m_endPointDetector;
        private const string OriginHeader = "Origin";
        /// <summary>
        /// Completes after the first endpoint fetch has been applied or logged; the continuation
        /// absorbs a fetch fault, so awaiting this does not rethrow it.
        /// </summary>
        private readonly Task m_initializationTask;

        private readonly List<string> m_allowedMethods = new List<string> { "HEAD", "GET", "PUT", "DELETE", "POST" };
        private readonly List<string> m_allowedHeaders = new List<string>
        {
            "accept",
            "authorization",
            "cache-control",
            "content-language",
            "content-type",
            "expires",
            "last-modified",
            "if-modified-since",
            "pragma",
            "sessionid",
            "range",
            "x-requested-with"
        };

        private readonly List<string> m_exposedHeaders = new List<string>{ "location" };
        /// <summary>
        /// A new CorsPolicy lists no origins, so returning it grants no cross-origin access.
        /// </summary>
        private readonly CorsPolicy m_defaultPolicy = new CorsPolicy();
        private readonly List<IPAddress> m_debugEndpoints = new List<IPAddress>();
        /// <summary>
        /// Guarded by locking this list, which also protects m_debugEndpoints.
        /// </summary>
        private readonly List<IPAddress> m_knownEndpoints = new List<IPAddress>();


        public RestCorsProvider(Role.IWebRoleEndPointsDetector endPointDetector)
        {
            Guard.ArgumentNotNull(endPointDetector, nameof(endPointDetector));

            m_endPointDetector = endPointDetector;
            // Both the initial fetch and later events replace the whole list through the same
            // handler.
            m_endPointDetector.AddressChangeDetected += OnEndPointChangeDetected;
            m_initializationTask = m_endPointDetector.GetAllowedAddressesAsync().ContinueWith(t =>
                {
                    if (!t.IsFaulted)
                    {
                        OnEndPointChangeDetected(m_endPointDetector, t.Result);
                    }
                    else
                    {
                        // If the fetch fails, the known list stays empty until the detector raises
                        // a change event; only debug endpoints can match meanwhile.
                        Logger.Warning?.Trace(t.Exception, "Error while trying to get allowed end points...");
                    }
                }
            );
        }

        protected override void OnDispose()
        {
            // Detaches from the detector so its event no longer holds a reference to this
            // instance.
            m_endPointDetector.AddressChangeDetected -= OnEndPointChangeDetected;
               base.OnDispose();
        }

        private void OnEndPointChangeDetected(object sender, Role.AddressChangeEventArgs e)
        {
            lock (m_knownEndpoints)
            {
                // The list is replaced, not merged, so addresses absent from the new event stop
                // matching at once.
                m_knownEndpoints.Clear();
                m_knownEndpoints.AddRange(e.IpAddresses);
                Logger.Info?.Trace(new TraceEntry("Valid web role endpoints changed...")
                    .SetDetailedMessage(e.IpAddresses.StringJoin(Environment.NewLine)));
            }
        }

        async Task<CorsPolicy> ICorsPolicyProvider.GetCorsPolicyAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var origin = request.Headers.GetValues(OriginHeader).FirstOrDefault();
            return await GetPolicyForOriginAsync(origin);
        }

        async Task<CorsPolicy> ICorsPolicyProviderOwin.GetCorsPolicyAsync(Microsoft.Owin.IOwinRequest request)
        {
            var origin = request.Headers.Get(OriginHeader);
            return await GetPolicyForOriginAsync(origin);
        }

        private async Task<CorsPolicy> GetPolicyForOriginAsync(string origin)
        {
            Logger.Debug?.Trace($"Get Policy for origin {origin}");
            // Requests without an Origin header get the default policy without any DNS lookup.
            if (string.IsNullOrEmpty(origin))
            {
                return m_defaultPolicy;
            }

            if (await IsWebRoleOriginAsync(origin))
            {
                return GetAllowedPolicy(origin);
            }


            Logger.Info?.Trace($"Origin {origin} is not an authorized endpoint. Providing default deny-all policy");
            return m_defaultPolicy;
        }

        internal async Task<bool> IsWebRoleOriginAsync(string origin)
        {
            // Waiting here makes early checks see the initial endpoint list instead of an empty
            // one.
            await m_initializationTask;
            Logger.Debug?.Trace($"IsWebRoleOriginAsync > Unknown origin {origin} received");
            Uri originUri;
            try
            {
                originUri = new Uri(origin);
            }
            catch (Exception e)
            {
                Logger.Info?.Trace(e, $"IsWebRoleOriginAsync > Malformed origin {origin} received...");
                return false;
            }

            IPAddress[] endpoints;
            try
            {
                // A host that is already an IP address resolves to itself; a name may resolve to
                // several addresses, and any single match is enough.
                endpoints = await Dns.GetHostAddressesAsync(originUri.Host);
            }
            catch (Exception e)
            {
                Logger.Warning?.Trace(e, $"IsWebRoleOriginAsync > Could not resolve origin {origin}...");
                return false;
            }

            lock (m_knownEndpoints)
            {
                return endpoints.Any(m_knownEndpoints.Contains)
                       || endpoints.Any(m_debugEndpoints.Contains);
            }
        }

        private CorsPolicy GetAllowedPolicy(string origin)
        {
            // Built per call and naming only the requesting origin, since browsers reject a
            // wildcard origin when credentials are allowed.
            var policy = new CorsPolicy();
            m_allowedHeaders.ForEach(h => policy.Headers.Add(h));
            m_allowedMethods.ForEach(m => policy.Methods.Add(m));
            m_exposedHeaders.ForEach(h => policy.ExposedHeaders.Add(h));
            policy.SupportsCredentials = true;
            policy.Origins.Add(origin);
            Logger.Info?.Trace(new TraceEntry($"GetAllowedPolicy > Origin {origin} is allowed. Generating policy...")
                .SetDetailedMessage($"CORS Policy for origin {origin} will allow:"
                                    + $"\r\n\tHeaders:\t{policy.Headers.StringJoin(", ")}"
                                    + $"\r\n\tMethods:\t{policy.Methods.StringJoin(", ")}"
                                    + $"\r\n\tCredentials:\tYes"));
            return policy;
        }

        [DebugMethod]
        public void ShowCorsAllowedEndpoints()
        {
            lock (m_knownEndpoints)
            {
                DebugMethodContext.Output.AppendLine("Known endpoints from Web Roles:");
                foreach (var ipAddress in m_knownEndpoints)
                {
                    DebugMethodContext.Output.AppendLine($"\t{ipAddress}");
                }

                DebugMethodContext.Output.AppendLine("\r\nDebug endpoints:");
                foreach (var ipAddress in m_debugEndpoints)
                {
                    DebugMethodContext.Output.AppendLine($"\t{ipAddress}");
                }
            }
        }

        /// <summary>
        /// Adds an address that event updates never clear; IPAddress.Parse throws FormatException
        /// on text that is not an address, and duplicates are ignored.
        /// </summary>
        [DebugMethod]
        public void AddMediaGatewayCorsEndpoint(string ip)
        {
            lock (m_knownEndpoints)
            {
                var ipAddress = IPAddress.Parse(ip);
                if (!m_debugEndpoints.Contains(ipAddress))
                {
                    m_debugEndpoints.Add(ipAddress);
                }
            }
        }
    }
}
