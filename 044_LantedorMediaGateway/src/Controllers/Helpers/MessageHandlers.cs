using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Media.Gateway.Utility;

namespace Lantedor.Media.Gateway.Controllers.Helpers
{
    /// <summary>Answers OPTIONS requests (CORS preflights reach it after the CORS handler added its headers) without a controller.</summary>
    public class OptionHandler : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request.Method != HttpMethod.Options)
                return base.SendAsync(request, cancellationToken);
            var response = request.CreateResponse(HttpStatusCode.OK);
            response.Headers.TryAddWithoutValidation("Allow", "GET, POST, PUT, DELETE, HEAD, OPTIONS");
            return Task.FromResult(response);
        }
    }

    /// <summary>Answers HEAD requests as GET requests without their body.</summary>
    public class HeadHandler : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request.Method != HttpMethod.Head)
                return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            request.Method = HttpMethod.Get;
            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            if (response.Content != null)
            {
                var headers = response.Content.Headers;
                var empty = new ByteArrayContent(new byte[0]);
                foreach (var header in headers)
                    empty.Headers.TryAddWithoutValidation(header.Key, header.Value);
                response.Content = empty;
            }
            return response;
        }
    }

    /// <summary>
    /// Lets through only requests carrying a web token the server accepts: in the Authorization
    /// header ("Bearer TOKEN") or in the "token" cookie the gateway sets under its application
    /// path. The user the token names goes to the request's properties; any other request is
    /// answered 401.
    /// </summary>
    public class AuthenticationHandler : DelegatingHandler
    {
        internal const string TokenCookie = "token";
        private readonly ITokenUserIdResolver m_userIdResolver;
        private readonly string m_cookiePath;

        public AuthenticationHandler(ITokenUserIdResolver userIdResolver, string cookiePath)
        {
            m_userIdResolver = userIdResolver;
            m_cookiePath = cookiePath;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var token = request.Headers.Authorization?.Scheme == "Bearer"
                ? request.Headers.Authorization.Parameter
                : request.Headers.GetCookies(TokenCookie).SelectMany(c => c.Cookies).FirstOrDefault(c => c.Name == TokenCookie)?.Value;
            Guid user;
            try
            {
                user = string.IsNullOrEmpty(token) ? Guid.Empty : m_userIdResolver.TryGetUserId(token);
            }
            catch (Exception)
            {
                user = Guid.Empty;
            }
            if (user == Guid.Empty)
                return request.CreateResponse(HttpStatusCode.Unauthorized);
            request.Properties[BaseController.AuthenticatedUserProperty] = user;
            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            // The token of an Authorization header is kept in a cookie, so a browser's later
            // requests (media, SignalR) carry it.
            if (request.Headers.Authorization != null)
                response.Headers.AddCookies(new[] { new CookieHeaderValue(TokenCookie, token) { Path = m_cookiePath, HttpOnly = true } });
            return response;
        }
    }
}
