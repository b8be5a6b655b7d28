namespace Lantedor.Media.Gateway.Controllers.v1
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using System.Web.Http;
    using Lantedor.Media.Gateway.Agent;
    using Lantedor.Threading.Tasks;

    /// <summary>
    /// Cameras (route Thumbnails): the picture of a camera's archive at a time, as the archive
    /// answers the thumbnail query the agent sends through the Directory.
    /// </summary>
    public class CamerasController : BaseController
    {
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
