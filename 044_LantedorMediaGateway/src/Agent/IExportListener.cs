#region Using Directives

using System;
using System.Threading.Tasks;
using Lantedor.Media.Gateway.Controllers;
using Lantedor.Media.Gateway.Utility;

#endregion

namespace Lantedor.Media.Gateway.Agent
{
    /// <summary>
    /// Interface of the class that can handle the exports requests.
    /// </summary>
    interface IExportListener : IDisposable
    {
        /// <summary>
        /// Cancel the export
        /// </summary>
        /// <param name="exportId">The id of the export</param>
        /// <returns>Awaitable task</returns>
        Task CancelAsync(StringId<ExportId> exportId);

        /// <summary>
        /// Gets the export status.
        /// </summary>
        /// <param name="exportId">The export identifier.</param>
        Task<ExportSession> GetExportSessionAsync(StringId<ExportId> exportId);
        
        /// <summary>
        /// Create a new ASF export.
        /// </summary>
        /// <param name="cameraId">The camera unique id.</param>
        /// <param name="userId">The user unique id.</param>
        /// <param name="timeRange">The time rang of the export.</param>
        /// <param name="exportAudio">The export audio/</param>
        /// <param name="displayDateTime">Should the export display the date and time.</param>
        /// <param name="displayCameraName">Should the export display the camera name</param>
        /// <param name="notificationClient">The notification client</param>
        /// <returns>The newly created export id.</returns>
        Task<StringId<ExportId>> CreateExportAsfAsync(
            Guid cameraId,
            Guid userId,
            DateTimeRange timeRange,
            bool exportAudio,
            bool displayDateTime,
            bool displayCameraName,
            ExportNotificationClient notificationClient = null);
        
        /// <summary>
        /// Create a new G64x export.
        /// </summary>
        /// <param name="cameraId">The camera unique id.</param>
        /// <param name="userId">The user unique id.</param>
        /// <param name="timeRange">The time rang of the export.</param>
        /// <param name="encryptionKey">The encryption key (AES128).</param>
        /// <param name="notificationClient">The notification client</param>
        /// <returns>The newly created export id.</returns>
        Task<StringId<ExportId>> CreateExportG64xAsync(
            Guid cameraId,
            Guid userId,
            DateTimeRange timeRange,
            string encryptionKey = null,
            ExportNotificationClient notificationClient = null);

        /// <summary>
        /// Create a new G64 export.
        /// </summary>
        /// <param name="cameraId">The camera unique id.</param>
        /// <param name="userId">The user unique id.</param>
        /// <param name="timeRange">The time rang of the export.</param>
        /// <param name="encryptionKey">The encryption key (AES128).</param>
        /// <param name="notificationClient">The notification client</param>
        /// <returns>The newly created export id.</returns>
        Task<StringId<ExportId>> CreateExportG64Async(
            Guid cameraId,
            Guid userId,
            DateTimeRange timeRange,
            string encryptionKey = null,
            ExportNotificationClient notificationClient = null);

        /// <summary>
        /// Create a new MP4 export.
        /// </summary>
        /// <param name="cameraId">The camera unique id.</param>
        /// <param name="userId">The user unique id.</param>
        /// <param name="timeRange">The time rang of the export.</param>
        /// <param name="exportAudio">The export audio/</param>
        /// <param name="notificationClient">The notification client</param>
        /// <returns>The newly created export id.</returns>
        Task<StringId<ExportId>> CreateExportMp4Async(
            Guid cameraId,
            Guid userId,
            DateTimeRange timeRange,
            bool exportAudio,
            ExportNotificationClient notificationClient = null);

        /// <summary>
        /// Starts the export regardless of current listener load/capacity
        /// </summary>
        /// <param name="exportId">The id of the export</param>
        Task StartExportAsync(StringId<ExportId> exportId);
    }
}
