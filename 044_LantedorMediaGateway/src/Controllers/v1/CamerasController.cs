namespace Lantedor.Media.Gateway.Controllers.v1
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using System.Web.Http;
    using Lantedor.Media.Gateway.Agent;
    using Lantedor.Media.Gateway.Controllers.Api;
    using Lantedor.Media.Gateway.Utility;
    using Lantedor.Threading.Tasks;

    /// <summary>
    /// Cameras (routes Thumbnails and AvailableServer): the picture of a camera's archive at a
    /// time, as the archive answers the thumbnail query the agent sends through the Directory; and
    /// the server whose agent a client should stream a camera from, as the role chooses it.
    /// </summary>
    public class CamerasController : BaseController
    {
        /// <summary>
        /// The web address of the agent the role sends a request for the camera to (this one, the
        /// one that already streams the camera, or the least busy one), for the client's scheme
        /// and address family.
        /// </summary>
        public async Task<IHttpActionResult> PostAvailableServer(Guid cameraId, StreamUsage usage = StreamUsage.Live)
        {
            try
            {
                var https = Request.RequestUri.Scheme == Uri.UriSchemeHttps;
                var family = IPAddress.TryParse(Request.RequestUri.Host.Trim('[', ']'), out var address) ? address.AddressFamily : AddressFamily.InterNetwork;
                // The API's stream usages are cast to the requested ones, as the streams' are.
                var endPoints = await RestListener.IsRedirectionRequiredAsync(cameraId, (RequestedStreamUsage)usage, family, https, AuthenticatedUser).TimeoutAfter(DefaultCallTimeout);
                var endPoint = endPoints.GetEndPoints(https ? endPoints.HttpsPort : endPoints.HttpPort).First();
                return Ok(new { server = $"{Request.RequestUri.Scheme}://{endPoint}{Role.ApiHttpServer.ApplicationPath}" });
            }
            catch (Exception exception)
            {
                Logger.TraceWarning(exception, $"PostAvailableServer > failure for {cameraId}...");
                return ToHttpErrorCode(exception);
            }
        }

        /// <summary>The JPEG thumbnail nearest the time (its own time in the Last-Modified header), <paramref name="width"/> pixels wide; 404 when the archive has none.</summary>
        public async Task<IHttpActionResult> GetThumbnail(Guid cameraId, DateTime time, int width = 0)
        {
            try
            {
                var thumbnail = await ThumbnailsListener.GenerateThumbnail(new ThumbnailGenerationParameters(cameraId, time.ToUniversalTime(), width), AuthenticatedUser).TimeoutAfter(LongCallTimeout);
                if (thumbnail == null)
                    return NotFound();
                var content = new ByteArrayContent(thumbnail.Item1);
                content.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
                content.Headers.LastModified = new DateTimeOffset(DateTime.SpecifyKind(thumbnail.Item2, DateTimeKind.Utc));
                return ResponseMessage(new HttpResponseMessage(HttpStatusCode.OK) { Content = content });
            }
            catch (Exception exception)
            {
                Logger.TraceWarning(exception, $"GetThumbnail > failure for {cameraId} at {time:o}...");
                return ToHttpErrorCode(exception);
            }
        }
    }
}
