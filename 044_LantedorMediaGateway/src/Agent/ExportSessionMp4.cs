/*
 * Sets up an export session that converts recorded video to MP4 and passes only the audio choice
 * into the conversion parameters. The base constructor gets true then false for its last two
 * flags, matching the ASF session.
 */
using Lantedor.Media.Conversion;
using Lantedor.Media.Conversion.Mp4;
using Lantedor.Media.Exporters;
using Lantedor.Media.Gateway.Controllers;
using Lantedor.VideoSurveillance.Interfaces.Video;
using System;

namespace Lantedor.Media.Gateway.Agent
{
    internal class ExportSessionMp4 : ExportSession
    {
        private readonly bool m_exportAudio;

        public ExportSessionMp4(IMediaGatewayAgentProxy proxy, IRequestLimiter requestLimiter,
            IMediaExporterFactory mediaExporterFactory, string exportDirectory, Guid cameraId, Guid userId,
            DateTimeRange timeRange, bool exportAudio, ExportNotificationClient notificationClient)
            : base(proxy, requestLimiter, mediaExporterFactory, exportDirectory, cameraId, userId, timeRange, notificationClient, true, false)
        {
            m_exportAudio = exportAudio;
        }

        protected override BaseConversionParameters BuildConversionParameters(VideoFile inputFile, string outputDirectory,
            string cameraName)
        {
            // The third argument is the camera name here; the G64x override uses the same slot as
            // an output name.
            return new Mp4ConversionParameters(inputFile, outputDirectory, cameraName, m_exportAudio);
        }
    }
}
