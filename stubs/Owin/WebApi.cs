// Stand-in for Web API's OWIN adapter (Microsoft.AspNet.WebApi.Owin, not served here): each request
// that reaches it is turned into an HttpRequestMessage and handed to Web API's own HttpServer, which
// runs the configuration's handlers, routes and controllers; the answer is copied back.
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Hosting;
using Microsoft.Owin;

namespace Owin
{
    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder builder, HttpConfiguration configuration)
        {
            // Web API builds its pipeline from the configuration on the first request, so message
            // handlers added after this call still run.
            var invoker = new HttpMessageInvoker(new HttpServer(configuration), true);
            return builder.Use((context, next) => Invoke(invoker, context));
        }

        private static async Task Invoke(HttpMessageInvoker invoker, IOwinContext context)
        {
            var listener = context.ListenerContext;
            var request = new HttpRequestMessage(new HttpMethod(context.Request.Method), context.Request.Uri);
            if (listener.Request.HasEntityBody)
                request.Content = new StreamContent(listener.Request.InputStream);
            foreach (string name in listener.Request.Headers)
            {
                var value = listener.Request.Headers[name];
                if (!request.Headers.TryAddWithoutValidation(name, value) && request.Content != null)
                    request.Content.Headers.TryAddWithoutValidation(name, value);
            }
            request.Properties[HttpPropertyKeys.IsLocalKey] = new Lazy<bool>(() => listener.Request.IsLocal);
            request.Properties["MS_OwinContext"] = context;

            using (var response = await invoker.SendAsync(request, CancellationToken.None).ConfigureAwait(false))
            {
                var output = listener.Response;
                output.StatusCode = (int)response.StatusCode;
                foreach (var header in response.Headers)
                    output.Headers[header.Key] = string.Join(", ", header.Value);
                if (response.Content == null)
                {
                    output.ContentLength64 = 0;
                    return;
                }
                foreach (var header in response.Content.Headers)
                {
                    if (header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                        continue;
                    output.Headers[header.Key] = string.Join(", ", header.Value);
                }
                var length = response.Content.Headers.ContentLength;
                if (length.HasValue)
                    output.ContentLength64 = length.Value;
                else
                    output.SendChunked = true;
                await response.Content.CopyToAsync(output.OutputStream).ConfigureAwait(false);
            }
        }
    }
}
