// Stand-in for OWIN self-hosting (the Owin, Microsoft.Owin and Microsoft.Owin.Hosting assemblies),
// which no registry serves here. WebApp.Start listens with HttpListener on the URLs it is given and
// runs each request through the middleware the start-up added (CORS, Web API, SignalR), in order.
// Written from 044_LantedorMediaGateway's calls: only those members.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Owin;

namespace Owin
{
    /// <summary>A middleware: the request's context and the rest of the pipeline.</summary>
    public delegate Task OwinMiddleware(IOwinContext context, Func<Task> next);

    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }

        IAppBuilder Use(OwinMiddleware middleware);
    }
}

namespace Microsoft.Owin
{
    public interface IHeaderDictionary
    {
        /// <summary>The header's values joined by commas, or null when absent.</summary>
        string Get(string key);

        void Set(string key, string value);
    }

    public interface IOwinRequest
    {
        string Method { get; }
        /// <summary>
        /// Katana's IOwinRequest gives RemoteIpAddress and RemotePort rather than an endpoint.
        /// </summary>
        Uri Uri { get; }
        /// <summary>The path below the application's base path, starting with '/'.</summary>
        string Path { get; }
        /// <summary>
        /// Path and PathBase are plain strings in this stub, whereas in Microsoft.Owin they are
        /// PathString values.
        /// </summary>
        string PathBase { get; }
        IHeaderDictionary Headers { get; }
        Stream Body { get; }
        IPEndPoint RemoteEndPoint { get; }
    }

    public interface IOwinResponse
    {
        int StatusCode { get; set; }
        IHeaderDictionary Headers { get; }
        Stream Body { get; }
    }

    public interface IOwinContext
    {
        IOwinRequest Request { get; }
        IOwinResponse Response { get; }
        /// <summary>The listener's context, for middleware that sets the body's transfer.</summary>
        HttpListenerContext ListenerContext { get; }
    }

    internal sealed class ListenerHeaders : IHeaderDictionary
    {
        private readonly WebHeaderCollection m_headers;

        public ListenerHeaders(WebHeaderCollection headers)
        {
            m_headers = headers;
        }

        public string Get(string key) => m_headers[key];

        public void Set(string key, string value) => m_headers[key] = value;
    }

    internal sealed class OwinContext : IOwinContext, IOwinRequest, IOwinResponse
    {
        private readonly HttpListenerContext m_context;

        public OwinContext(HttpListenerContext context, string pathBase)
        {
            m_context = context;
            PathBase = pathBase;
            var path = context.Request.Url.AbsolutePath;
            Path = path.StartsWith(pathBase, StringComparison.OrdinalIgnoreCase) ? "/" + path.Substring(pathBase.Length).TrimStart('/') : path;
            Headers = new ListenerHeaders((WebHeaderCollection)context.Request.Headers);
            ResponseHeaders = new ListenerHeaders(context.Response.Headers);
        }

        public IOwinRequest Request => this;
        public IOwinResponse Response => this;
        public HttpListenerContext ListenerContext => m_context;

        public string Method => m_context.Request.HttpMethod;
        public Uri Uri => m_context.Request.Url;
        public string Path { get; }
        public string PathBase { get; }
        public IHeaderDictionary Headers { get; }
        public Stream Body => m_context.Request.InputStream;
        public IPEndPoint RemoteEndPoint => m_context.Request.RemoteEndPoint;

        private IHeaderDictionary ResponseHeaders { get; }
        IHeaderDictionary IOwinResponse.Headers => ResponseHeaders;
        Stream IOwinResponse.Body => m_context.Response.OutputStream;

        public int StatusCode
        {
            get { return m_context.Response.StatusCode; }
            set { m_context.Response.StatusCode = value; }
        }
    }
}

namespace Microsoft.Owin.Hosting
{
    public class StartOptions
    {
        public IList<string> Urls { get; } = new List<string>();
    }

    public static class WebApp
    {
        /// <summary>Listens on the options' URLs and serves each request through the middleware that <paramref name="startup"/> adds.</summary>
        public static IDisposable Start(StartOptions options, Action<global::Owin.IAppBuilder> startup)
        {
            var builder = new AppBuilder();
            startup(builder);
            var server = new ListenerServer(options.Urls, builder.Middlewares);
            server.Start();
            return server;
        }
    }

    internal sealed class AppBuilder : global::Owin.IAppBuilder
    {
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
        public List<global::Owin.OwinMiddleware> Middlewares { get; } = new List<global::Owin.OwinMiddleware>();

        public global::Owin.IAppBuilder Use(global::Owin.OwinMiddleware middleware)
        {
            Middlewares.Add(middleware);
            return this;
        }
    }

    internal sealed class ListenerServer : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly List<global::Owin.OwinMiddleware> m_middlewares;
        private readonly List<string> m_pathBases = new List<string>();

        public ListenerServer(IEnumerable<string> urls, List<global::Owin.OwinMiddleware> middlewares)
        {
            m_middlewares = middlewares;
            foreach (var url in urls)
            {
                var prefix = url.EndsWith("/") ? url : url + "/";
                m_listener.Prefixes.Add(prefix);
                var pathStart = prefix.IndexOf('/', prefix.IndexOf("//", StringComparison.Ordinal) + 2);
                m_pathBases.Add(prefix.Substring(pathStart));
            }
        }

        public void Start()
        {
            m_listener.Start();
            Task.Run(AcceptLoop);
        }

        private async Task AcceptLoop()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await m_listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (!m_listener.IsListening)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                var _ = Task.Run(() => Serve(context));
            }
        }

        private async Task Serve(HttpListenerContext listenerContext)
        {
            var path = listenerContext.Request.Url.AbsolutePath;
            var pathBase = m_pathBases.Find(p => path.StartsWith(p, StringComparison.OrdinalIgnoreCase)) ?? "/";
            var context = new OwinContext(listenerContext, pathBase);
            try
            {
                await Run(context, 0).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError("OWIN request {0} failed: {1}", listenerContext.Request.Url, e);
                try { listenerContext.Response.StatusCode = 500; } catch (Exception) { }
            }
            try { listenerContext.Response.Close(); } catch (Exception) { }
        }

        private Task Run(IOwinContext context, int index)
        {
            if (index == m_middlewares.Count)
            {
                context.Response.StatusCode = 404;
                return Task.FromResult(0);
            }
            return m_middlewares[index](context, () => Run(context, index + 1));
        }

        public void Dispose()
        {
            try
            {
                m_listener.Stop();
                m_listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
