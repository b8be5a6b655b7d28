using System;
using System.Net;
using System.Web.Http;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Gateway.Agent;
using Lantedor.Media.Gateway.Role;
using Lantedor.Media.Gateway.Source;

namespace Lantedor.Media.Gateway.Controllers
{
    /// <summary>
    /// Base of the gateway's Web API controllers: the listeners and call timeouts the HTTP server
    /// put in the configuration, the user the authentication handler found, and the mapping of
    /// the agent's failures to HTTP answers.
    /// </summary>
    public abstract class BaseController : ApiController
    {
        /// <summary>The request property under which <see cref="AuthenticationHandler"/> keeps the user.</summary>
        internal const string AuthenticatedUserProperty = "MediaGateway.AuthenticatedUser";

        private IInstanceLogger m_logger;

        protected IInstanceLogger Logger => m_logger ?? (m_logger = GlobalLogManager.CreateInstanceLogger(this));

        internal IRestStreamingListener RestListener => (IRestStreamingListener)Configuration.Properties[ApiHttpServer.Listeners.Streaming];

        internal IRestThumbnailsListener ThumbnailsListener => (IRestThumbnailsListener)Configuration.Properties[ApiHttpServer.Listeners.Thumbnails];

        internal IExportListener ExportListener => (IExportListener)Configuration.Properties[ApiHttpServer.Listeners.Export];

        protected TimeSpan DefaultCallTimeout => (TimeSpan)Configuration.Properties[ApiHttpServer.AgentConfiguration.DefaultCallTimeout];

        protected TimeSpan LongCallTimeout => (TimeSpan)Configuration.Properties[ApiHttpServer.AgentConfiguration.LongCallTimeout];

        /// <summary>The user the request's token names.</summary>
        protected Guid AuthenticatedUser => Request.Properties.TryGetValue(AuthenticatedUserProperty, out var user) ? (Guid)user : Guid.Empty;

        /// <summary>The HTTP answer to a failure of the agent.</summary>
        protected IHttpActionResult ToHttpErrorCode(Exception exception)
        {
            if (exception is AggregateException aggregate && aggregate.InnerExceptions.Count == 1)
                exception = aggregate.InnerException;
            switch (exception)
            {
                case BadRequestException _:
                case ArgumentException _:
                case InvalidTransportException _:
                case MissingRangeException _:
                    return BadRequest(exception.Message);
                case SessionNotFoundException _:
                case CameraNotFoundException _:
                    return NotFound();
                case LicenseDeniedException _:
                case UnauthorizedAccessException _:
                    return StatusCode(HttpStatusCode.Forbidden);
                case StreamBlockedException _:
                    return StatusCode(HttpStatusCode.Conflict);
                case TimeoutException _:
                    return StatusCode(HttpStatusCode.GatewayTimeout);
                default:
                    return InternalServerError(exception);
            }
        }

        /// <summary>The value brought within [min, max].</summary>
        protected static double Constrain(double value, double min, double max)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_logger?.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>A request the gateway cannot serve as it is written.</summary>
    public class BadRequestException : Exception
    {
        public BadRequestException(string message) : base(message)
        {
        }
    }
}
