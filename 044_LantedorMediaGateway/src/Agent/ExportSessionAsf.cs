/*
 * Sets up an export session that converts recorded video to ASF. The caller's audio, date-time
 * overlay and camera-name overlay choices are carried into the conversion parameters. The base
 * constructor gets true then false for its last two flags, the same pair the MP4 session passes.
 */
using Lantedor.Media.Conversion;
using Lantedor.Media.Conversion.Asf;
using Lantedor.Media.Exporters;
using Lantedor.Media.Gateway.Controllers;
using Lantedor.VideoSurveillance.Interfaces.Video;
using System;
using System.Linq;

namespace Lantedor.Media.Gateway.Agent
{
    internal class ExportSessionAsf : ExportSession
    {
        private readonly bool m_exportAudio;
        private readonly bool m_displayDateTime;
        private readonly bool m_displayCameraName;

        public ExportSessionAsf(IMediaGatewayAgentProxy proxy, IRequestLimiter requestLimiter,
            IMediaExporterFactory mediaExporterFactory, string exportDirectory, Guid cameraId, Guid userId,
            DateTimeRange timeRange, bool exportAudio, bool displayDateTime, bool displayCameraName, ExportNotificationClient notificationClient)
            : base(proxy, requestLimiter, mediaExporterFactory, exportDirectory, cameraId, userId, timeRange, notificationClient, true, false)
        {
            m_exportAudio = exportAudio;
            m_displayDateTime = displayDateTime;
            m_displayCameraName = displayCameraName;
        }

        protected override BaseConversionParameters BuildConversionParameters(VideoFile inputFile, string outputDirectory, string cameraName)
        {
            // The first entry of the ASF profile list is always used; First throws if that list is
            // empty.
            var profileId = AsfProfiles.Profiles.First().Profile;
            return new AsfConversionParameters(inputFile, outputDirectory, cameraName, m_displayDateTime, m_displayCameraName, m_exportAudio, profileId);
        }
    }
}
