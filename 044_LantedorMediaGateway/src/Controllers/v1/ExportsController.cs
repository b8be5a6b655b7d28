namespace Lantedor.Media.Gateway.Controllers.v1
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using System.Web.Http;
    using Lantedor.Media.Gateway.Controllers.Hubs;
    using Lantedor.Media.Gateway.Utility;
    using Lantedor.Threading.Tasks;
    using Microsoft.AspNet.SignalR;

    /// <summary>
    /// What a web client asks to export: the camera's video over a time range, with the options of
    /// the format, and the SignalR connection that is told how the export goes.
    /// </summary>
    public class Export
    {
        public Guid Camera { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool ExportAudio { get; set; }
        public bool DisplayDateTime { get; set; }
        public bool DisplayCameraName { get; set; }
        public string EncryptionKey { get; set; }
        public string SignalRConnectionId { get; set; }
    }

    /// <summary>
    /// Exports (routes CreateExport, StartExport and GetExportData): an export is created in a
    /// format (asf, g64, g64x or mp4), started, and its file fetched once it has ended.
    /// </summary>
    public class ExportsController : BaseController
    {
        /// <summary>Creates an export of the format; its URI holds the export's id.</summary>
        public async Task<IHttpActionResult> PostExport(string format, Export export)
        {
            if (export == null || export.Camera == Guid.Empty)
                return BadRequest("Provide an export object with a camera");
            if (export.End <= export.Start)
                return BadRequest("The export's end must follow its start");
            try
            {
                var range = new DateTimeRange(export.Start.ToUniversalTime(), export.End.ToUniversalTime());
                var client = string.IsNullOrEmpty(export.SignalRConnectionId)
                    ? null
                    : new ExportNotificationClient(GlobalHost.ConnectionManager.GetHubContext<MediaHub>().Clients.Client(export.SignalRConnectionId));
                StringId<ExportId> id;
                switch ((format ?? string.Empty).ToLowerInvariant())
                {
                    case "asf":
                        id = await ExportListener.CreateExportAsfAsync(export.Camera, AuthenticatedUser, range, export.ExportAudio, export.DisplayDateTime, export.DisplayCameraName, client);
                        break;
                    case "g64":
                        id = await ExportListener.CreateExportG64Async(export.Camera, AuthenticatedUser, range, export.EncryptionKey, client);
                        break;
                    case "g64x":
                        id = await ExportListener.CreateExportG64xAsync(export.Camera, AuthenticatedUser, range, export.EncryptionKey, client);
                        break;
                    case "mp4":
                        id = await ExportListener.CreateExportMp4Async(export.Camera, AuthenticatedUser, range, export.ExportAudio, client);
                        break;
                    default:
                        return NotFound();
                }
                // The export's URI is the one of the exports with its id: .../exports/mp4 gives .../exports/{id}.
                return Created(new Uri(new Uri(Request.RequestUri, "./"), id.ToString()), new { exportId = id.ToString() });
            }
            catch (Exception exception)
            {
                Logger.TraceWarning(exception, $"PostExport > failure for {format}...");
                return ToHttpErrorCode(exception);
            }
        }

        /// <summary>Starts the export; its progress goes to the client's SignalR connection.</summary>
        public async Task<IHttpActionResult> PostStartExport(Guid exportIdRaw)
        {
            try
            {
                await ExportListener.StartExportAsync(new StringId<ExportId>(exportIdRaw.ToString()));
                return Ok();
            }
            catch (Exception exception)
            {
                return ToExportErrorCode(exception);
            }
        }

        /// <summary>The exported file, once the export has ended.</summary>
        public async Task<IHttpActionResult> GetExportData(Guid exportIdRaw)
        {
            try
            {
                var session = await ExportListener.GetExportSessionAsync(new StringId<ExportId>(exportIdRaw.ToString()));
                var content = new StreamContent(await session.OpenStreamAsync().TimeoutAfter(LongCallTimeout));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/zip");
                content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = exportIdRaw + ".zip" };
                return ResponseMessage(new HttpResponseMessage(HttpStatusCode.OK) { Content = content });
            }
            catch (Exception exception)
            {
                return ToExportErrorCode(exception);
            }
        }

        private IHttpActionResult ToExportErrorCode(Exception exception)
        {
            Logger.TraceWarning(exception, "Export request failed...");
            return exception is KeyNotFoundException ? NotFound() : ToHttpErrorCode(exception);
        }
    }
}
