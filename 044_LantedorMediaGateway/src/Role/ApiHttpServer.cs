using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Web.Http;
using System.Web.Http.Cors;
using Lantedor.Diagnostics.Logging;
using Lantedor.Net.Http;
using Lantedor.Media.Gateway;
using Lantedor.Media.Gateway.Agent;
using Lantedor.Media.Gateway.Controllers;
using Lantedor.Media.Gateway.Controllers.Helpers;
using Lantedor.Media.Gateway.Controllers.Hubs;
using Lantedor.Media.Gateway.Controllers.v1;
using Lantedor.Media.Gateway.Utility;
using Microsoft.AspNet.SignalR;
using Microsoft.Owin.Cors;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json.Serialization;
using Owin;

namespace Lantedor.Media.Gateway.Role
{
    class ApiHttpServer : Loggable, IApiHttpServer
    {
        #region Members

        public const string VersionOne = "v1";
        private readonly IRestStreamingListener m_restListener;
        private readonly IRestThumbnailsListener m_thumbnailsListener;
        private readonly IExportListener m_exportListener;
        private RestCorsProvider m_corsProvider;
        private IDisposable m_server;
        private readonly ITokenUserIdResolver m_userIdResolver;

        #endregion

        #region Constants

        public static class Controllers
        {
            public const string Streams = "streams";
            public const string Cameras = "cameras";
            public const string Exports = "exports";
            public const string Accounts = "accounts";
        }

        public static class Routes
        {
            public const string PtzCommand = "PtzCommand";
            public const string Thumbnails = "Thumbnails";
            public const string AvailableServer = "AvailableServer";
            public const string LoadBalancing = "LoadBalancing";
            public const string StreamCommands = "StreamCommands";
            public const string Stream = "Stream";
            public const string Root = "Root";
            public const string CreateExport = "CreateExport";
            public const string StartExport = "StartExport";
            public const string GetExportData = "GetExportData";
            public const string LogOff = "LogOff";
        }

        public static class Listeners
        {
            public const string Streaming = "RESTStreamingListener";
            public const string Thumbnails = "RESTThumbnailsListener";
            public const string Export = "ExportListener";
        }

        public static class AgentConfiguration
        {
            public const string DefaultCallTimeout = "DefaultCallTimeout";
            public const string LongCallTimeout = "LongCallTimeout";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the port used for default http connections.
        /// </summary>
        /// <value>
        /// The port.
        /// </value>
        public Int32 Port { get; private set; }

        /// <summary>
        /// Gets or sets the port used for https connections.
        /// </summary>
        /// <value>
        /// The secure port.
        /// </value>
        public Int32 SecurePort { get; private set; }

        /// <summary>
        /// Gets or sets the path where the hosting application is deployed (case sensitive).
        /// </summary>
        /// <value>
        /// The application path.
        /// </value>
        public static string ApplicationPath { get; private set; }

        /// <summary>
        /// Gets the path used in the cookies.
        /// </summary>
        /// <value>
        /// The cookie path.
        /// </value>
        public static string CookiePath
        {
            get
            {
                var cookiePath = ApplicationPath;

                // Ensures a leading and a trailing slash, so "app" becomes "/app/". Initialize
                // already stores the path in that form, but this property throws if
                // ApplicationPath is read before Initialize and is still null.
                if (!cookiePath.StartsWith("/"))
                    cookiePath = "/" + cookiePath;

                if (!cookiePath.EndsWith("/"))
                    cookiePath = cookiePath + "/";

                return cookiePath;
            }
        }

        #endregion

        #region Timeout

        public TimeSpan DefaultCallTimeout = TimeSpan.FromSeconds(8);
        public TimeSpan LongCallTimeout = TimeSpan.FromSeconds(25);

        #endregion

        #region Constructor

        public ApiHttpServer(IRestStreamingListener restListener, IRestThumbnailsListener thumbnailsListener, IExportListener exportListener, ITokenUserIdResolver userIdResolver)
        {
            m_restListener = restListener;
            m_thumbnailsListener = thumbnailsListener;
            m_exportListener = exportListener;
            m_userIdResolver = userIdResolver;
        }

        #endregion

        #region Methods

        protected override void OnDispose()
        {
            base.OnDispose();
            if (m_server != null)
            {
                m_server.Dispose();
                m_server = null;
            }
        }

        /// <summary>
        /// Initializes the Http Server to listen to a specified port and application path.
        /// </summary>
        /// <param name="webRoleEndPointDetector"></param>
        /// <param name="incomingPort">The port reserved to handle http traffic (Must be greater than 1024 if used with a non-elevater process.</param>
        ///  <param name="secureIncomingPort">The port reserved to handle https traffic (Must be greater than 1024 if used with a non-elevater process.</param>
        /// <param name="applicationPath">The path at which the application is to be rooted. This path is to be registered in Lantedor Server.</param>
        /// <param name="certificate">The certificate to be bound to the secure port.</param>
        /// <param name="signalrMessageQueueCount">Number of messages that Signal R will queue in memory before discarding the oldest.</param>
        public void Initialize(IWebRoleEndPointsDetector webRoleEndPointDetector, int incomingPort, int secureIncomingPort, string applicationPath, X509Certificate2 certificate, int signalrMessageQueueCount)
        {
            Port = incomingPort;
            SecurePort = secureIncomingPort;
            // Adding "/" to the beginning and end of the application path
            ApplicationPath = string.Format("/{0}/", applicationPath.Trim('/'));

            // Provide CORS support
            m_corsProvider = new RestCorsProvider(webRoleEndPointDetector);
            AddDisposableMember(m_corsProvider);
            try
            {
                m_server = StartWebServer(incomingPort, secureIncomingPort, certificate, signalrMessageQueueCount);
            }
            catch (TargetInvocationException)
            {
                // A TargetInvocationException from WebApp.Start with a certificate, while more
                // than one LantedorServer process is running, is treated as the secure port being
                // taken. The server is then restarted with HTTP only. In every other case the
                // exception is rethrown.
                if (certificate != null && Process.GetProcessesByName("LantedorServer").Length > 1)
                {
                    //If the port is already used but we can start the server on the default http port then start listening on the default port.
                    m_server = StartWebServer(incomingPort, secureIncomingPort, null, signalrMessageQueueCount);
                    Logger.TraceWarning("Extension server's secure port is already in use by another extension server on the local workstation. Https will not work.");
                }
                else
                {
                    throw;
                }
            }
        }

        private IDisposable StartWebServer(int incomingPort, int secureIncomingPort, X509Certificate2 certificate, int singalrMessageQueueCount)
        {
            // Note: If you are using self-hosting, you should bind the certificate to the port for SSL. 
            var options = new StartOptions();
            if (certificate != null)
            {
                // Self-hosting does not bind the certificate on its own, so it is bound to the
                // port on all IPv4 addresses before the HTTPS prefix is added.
                SslHelper.BindCertificate("0.0.0.0", secureIncomingPort, certificate.GetCertHash(), System.Security.Cryptography.X509Certificates.StoreName.My);
                options.Urls.Add(string.Format("https://+:{0}{1}", secureIncomingPort, ApplicationPath));
            }
            // HTTP is always served. HTTPS is added only when a certificate is given.
            options.Urls.Add(string.Format("http://+:{0}{1}", incomingPort, ApplicationPath));

            return WebApp.Start(options, (appBuilder) => Configuration(appBuilder, this, m_corsProvider, singalrMessageQueueCount));
        }

        public static void Configuration(IAppBuilder appBuilder, ApiHttpServer apiHttpServer, RestCorsProvider corsProvider, int signalrMessageQueueCount)
        {
            try
            {
                var config = new HttpConfiguration();
                // Add our custom JSON converter and make sure our property serialization starts 
                // with lower case letters.
                config.Formatters.JsonFormatter.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();

                // CORS Support
                config.EnableCors(corsProvider);

                var httpServer = new HttpServer(config);

                // Attribute routing
                config.MapHttpAttributeRoutes();

                // PTZ Commands
                config.Routes.MapHttpRoute(Routes.PtzCommand, $"api/{VersionOne}/{{controller}}/{{streamId}}/ptz/{{dispatch}}",
                    null, new { controller = Controllers.Streams, streamId = new GuidConstraint() });

                // Stream commands 
                config.Routes.MapHttpRoute(Routes.StreamCommands, $"api/{VersionOne}/{{controller}}/{{streamId}}/{{dispatch}}",
                    null, new { controller = Controllers.Streams, streamId = new GuidConstraint() });

                //Request GET by stream id
                config.Routes.MapHttpRoute(Routes.Stream, $"api/{VersionOne}/{{controller}}/{{streamId}}",
                    null, new { controller = Controllers.Streams, streamId = new GuidConstraint() });

                // Root has no controller constraint. Any single-segment controller path ends here
                // before the camera and export routes below are tried.
                config.Routes.MapHttpRoute(Routes.Root, $"api/{VersionOne}/{{controller}}", null);

                // Request POST to re-evaluate the available server
                config.Routes.MapHttpRoute(Routes.AvailableServer, $"api/{VersionOne}/{{controller}}/{{cameraId}}/availableServer",
                    null, new { controller = Controllers.Cameras, cameraId = new GuidConstraint() });

                // Request POST to initiate load balancing process
                config.Routes.MapHttpRoute(Routes.LoadBalancing, $"api/{VersionOne}/{{controller}}/{{dispatch}}",
                    null, new { controller = Controllers.Cameras });

                // Request thumbnails
                config.Routes.MapHttpRoute(Routes.Thumbnails, $"api/{VersionOne}/{{controller}}/{{cameraId}}/thumbnails/{{time}}",
                    null, new { controller = Controllers.Cameras, cameraId = new GuidConstraint(), time = new DateTimeConstraint() });
                
                // Export commands
                config.Routes.MapHttpRoute(Routes.CreateExport, $"api/{VersionOne}/{{controller}}/{{format}}",
                    null, new { controller = Controllers.Exports });

                config.Routes.MapHttpRoute(Routes.GetExportData, $"api/{VersionOne}/{{controller}}/{{exportIdRaw}}/data",
                    null, new { controller = Controllers.Exports, exportIdRaw = new GuidConstraint() });

                config.Routes.MapHttpRoute(Routes.StartExport, $"api/{VersionOne}/{{controller}}/{{exportIdRaw}}/start",
                    null, new { controller = Controllers.Exports, exportIdRaw = new GuidConstraint() });

                config.Routes.MapHttpRoute(Routes.LogOff, $"api/{VersionOne}/{{controller}}/current/logoff",
                    null, new { controller = Controllers.Accounts });

                // Stream and action request listener
                config.Properties[Listeners.Streaming] = apiHttpServer.m_restListener;

                // Thumbnail request listener
                config.Properties[Listeners.Thumbnails] = apiHttpServer.m_thumbnailsListener;

                // Export request listener
                config.Properties[Listeners.Export] = apiHttpServer.m_exportListener;

                config.Properties[AgentConfiguration.DefaultCallTimeout] = apiHttpServer.DefaultCallTimeout;
                config.Properties[AgentConfiguration.LongCallTimeout] = apiHttpServer.LongCallTimeout;

                appBuilder.UseWebApi(config);
                // message handlers
                config.MessageHandlers.Add(new OptionHandler());
                config.MessageHandlers.Add(new HeadHandler());
                config.MessageHandlers.Add(new AuthenticationHandler(apiHttpServer.m_userIdResolver, CookiePath));

                // SignalR
                GlobalHost.DependencyResolver = new Microsoft.AspNet.SignalR.DefaultDependencyResolver();
                GlobalHost.DependencyResolver.Register(typeof(MediaHub), () => new MediaHub(apiHttpServer.m_restListener, GlobalLogManager.GetClassLogger(typeof(MediaHub))));
                // SignalR keeps up to this many messages per connection in memory and drops the
                // oldest ones beyond that.
                GlobalHost.Configuration.DefaultMessageBufferSize = signalrMessageQueueCount;
                // CORS for what no Web API route takes (SignalR): Web API adds its own.
                appBuilder.UseCors(new CorsOptions { PolicyProvider = corsProvider });
                appBuilder.MapSignalR();
            }
            catch (Exception ex)
            {
                GlobalLogManager.GetClassLogger(typeof(ApiHttpServer)).TraceError(ex, "Error creating the ApiHttpServer configuration");
                throw;
            }
        }

        #endregion
    }
}
