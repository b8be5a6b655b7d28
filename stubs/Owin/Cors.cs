// Stand-in for CORS (System.Web.Cors, Web API's System.Web.Http.Cors and Microsoft.Owin.Cors), which
// no registry serves here: a policy provider is asked for each request that carries an Origin; an
// allowed origin gets the policy's Access-Control headers, and a preflight is answered at once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Owin;
using Microsoft.Owin.Cors;

namespace System.Web.Cors
{
    public class CorsPolicy
    {
        public bool AllowAnyOrigin { get; set; }
        public bool SupportsCredentials { get; set; }
        public IList<string> Headers { get; } = new List<string>();
        public IList<string> Methods { get; } = new List<string>();
        public IList<string> ExposedHeaders { get; } = new List<string>();
        public IList<string> Origins { get; } = new List<string>();

        /// <summary>The Access-Control response headers for <paramref name="origin"/>, or none when the policy refuses it.</summary>
        internal IList<KeyValuePair<string, string>> Evaluate(string origin, bool preflight)
        {
            var headers = new List<KeyValuePair<string, string>>();
            if (!AllowAnyOrigin && !Origins.Contains(origin, StringComparer.OrdinalIgnoreCase))
                return headers;
            // Unlike System.Web.Cors, which answers a policy that allows any origin without
            // credentials with "*", this stub always echoes the request's own origin in
            // Access-Control-Allow-Origin.
            headers.Add(new KeyValuePair<string, string>("Access-Control-Allow-Origin", origin));
            if (SupportsCredentials)
                headers.Add(new KeyValuePair<string, string>("Access-Control-Allow-Credentials", "true"));
            if (preflight)
            {
                // The policy's methods and headers are listed here without checking the requested
                // method or headers against them, whereas System.Web.Cors refuses a preflight
                // whose method the policy does not allow.
                if (Methods.Count > 0)
                    headers.Add(new KeyValuePair<string, string>("Access-Control-Allow-Methods", string.Join(",", Methods)));
                if (Headers.Count > 0)
                    headers.Add(new KeyValuePair<string, string>("Access-Control-Allow-Headers", string.Join(",", Headers)));
            }
            else if (ExposedHeaders.Count > 0)
                headers.Add(new KeyValuePair<string, string>("Access-Control-Expose-Headers", string.Join(",", ExposedHeaders)));
            return headers;
        }
    }
}

namespace System.Web.Http.Cors
{
    public interface ICorsPolicyProvider
    {
        Task<System.Web.Cors.CorsPolicy> GetCorsPolicyAsync(HttpRequestMessage request, CancellationToken cancellationToken);
    }

    public static class HttpConfigurationExtensions
    {
        /// <summary>Adds a message handler that asks the provider for each request with an Origin.</summary>
        public static void EnableCors(this HttpConfiguration configuration, ICorsPolicyProvider provider)
        {
            configuration.MessageHandlers.Add(new CorsMessageHandler(provider));
        }
    }

    internal sealed class CorsMessageHandler : DelegatingHandler
    {
        private readonly ICorsPolicyProvider m_provider;

        public CorsMessageHandler(ICorsPolicyProvider provider)
        {
            m_provider = provider;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (!request.Headers.Contains("Origin"))
                return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            var origin = request.Headers.GetValues("Origin").First();
            var preflight = request.Method == HttpMethod.Options && request.Headers.Contains("Access-Control-Request-Method");
            var policy = await m_provider.GetCorsPolicyAsync(request, cancellationToken).ConfigureAwait(false);
            // A preflight gets 200 here even when the policy refuses the origin; Web API's CORS
            // handler answers a refused preflight with 400 Bad Request.
            var response = preflight ? new HttpResponseMessage(HttpStatusCode.OK) : await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            if (policy != null)
                foreach (var header in policy.Evaluate(origin, preflight))
                    response.Headers.TryAddWithoutValidation(header.Key, header.Value);
            return response;
        }
    }
}

namespace Microsoft.Owin.Cors
{
    public interface ICorsPolicyProvider
    {
        Task<System.Web.Cors.CorsPolicy> GetCorsPolicyAsync(IOwinRequest request);
    }

    public class CorsOptions
    {
        public ICorsPolicyProvider PolicyProvider { get; set; }
    }
}

namespace Owin
{
    public static class CorsExtensions
    {
        public static IAppBuilder UseCors(this IAppBuilder builder, CorsOptions options)
        {
            return builder.Use(async (context, next) =>
            {
                var origin = context.Request.Headers.Get("Origin");
                if (string.IsNullOrEmpty(origin) || options.PolicyProvider == null)
                {
                    await next().ConfigureAwait(false);
                    return;
                }
                var preflight = context.Request.Method == "OPTIONS" && context.Request.Headers.Get("Access-Control-Request-Method") != null;
                var policy = await options.PolicyProvider.GetCorsPolicyAsync(context.Request).ConfigureAwait(false);
                if (policy != null)
                    foreach (var header in policy.Evaluate(origin, preflight))
                        context.Response.Headers.Set(header.Key, header.Value);
                if (preflight)
                    context.Response.StatusCode = 200;
                else
                    await next().ConfigureAwait(false);
            });
        }
    }
}
