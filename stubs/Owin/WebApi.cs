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
    /// <summary>
    /// The process's assemblies whose types all load: one referencing a framework this runtime
    /// lacks (WPF under Mono) would stop Web API's search for controllers.
    /// </summary>
    internal sealed class LoadableAssembliesResolver : System.Web.Http.Dispatcher.IAssembliesResolver
    {
        public System.Collections.Generic.ICollection<System.Reflection.Assembly> GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies().Where(Loads).ToList();
        }

        private static bool Loads(System.Reflection.Assembly assembly)
        {
            try
            {
                foreach (var type in assembly.GetTypes())
                    typeof(System.Web.Http.Controllers.IHttpController).IsAssignableFrom(type);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder builder, HttpConfiguration configuration)
        {
            // Web API builds its pipeline from the configuration on the first request (initializing
            // it), so message handlers added after this call still run.
            configuration.Services.Replace(typeof(System.Web.Http.Dispatcher.IAssembliesResolver), new LoadableAssembliesResolver());
            var invoker = new HttpMessageInvoker(new HttpServer(configuration), true);
            return builder.Use((context, next) => Invoke(invoker, configuration, context, next));
        }

        private static async Task Invoke(HttpMessageInvoker invoker, HttpConfiguration configuration, IOwinContext context, Func<Task> next)
        {
            var listener = context.ListenerContext;
            var request = new HttpRequestMessage(new HttpMethod(context.Request.Method), context.Request.Uri);
            // A request no route of Web API takes goes on to the next middleware (Web API's own
            // adapter answers such a request "soft not found").
            var virtualPathRoot = context.Request.PathBase.TrimEnd('/');
            request.Properties[HttpPropertyKeys.RequestContextKey] = new System.Web.Http.Controllers.HttpRequestContext { VirtualPathRoot = virtualPathRoot.Length == 0 ? "/" : virtualPathRoot };
            configuration.EnsureInitialized();
            if (configuration.Routes.GetRouteData(request) == null)
            {
                request.Dispose();
                await next().ConfigureAwait(false);
                return;
            }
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
