/*
 * Specializes the G64x export session in two ways: it writes files with the .g64 extension, and it
 * turns on legacy export in the configuration built by the base. Conversion and optional
 * encryption work as in the parent.
 */
using Lantedor.Media.Export;
using Lantedor.Media.Exporters;
using Lantedor.Media.Gateway.Controllers;
using System;

namespace Lantedor.Media.Gateway.Agent
{
    internal class ExportSessionG64 : ExportSessionG64x
    {
        /// <summary>
        /// Replaces the output file extension; everything else about the export path comes from the
        /// base.
        /// </summary>
        protected override string ExportFileExtension
        {
            get { return ".g64"; }
        }

        public ExportSessionG64(IMediaGatewayAgentProxy proxy, IRequestLimiter requestLimiter,
            IMediaExporterFactory mediaExporterFactory, string exportDirectory, Guid cameraId, Guid userId,
            DateTimeRange timeRange, string encryptionKey = null, ExportNotificationClient notificationClient = null)
            : base(proxy, requestLimiter, mediaExporterFactory, exportDirectory, cameraId, userId, timeRange, encryptionKey, notificationClient)
        {
        }

        protected override G64ExportConfiguration BuildExportConfiguration(string streamId, string exportDirectory, string exportPath)
        {
            //  G64 is mostly in used in Streaming Gateway v2 or against archivers in v2 mode, so we keep legacy my default
            var config = base.BuildExportConfiguration(streamId, exportDirectory, exportPath);
            // This is set after the base builds the configuration, so it wins over any legacy
            // value the base chose.
            config.LegacyExport = true;
            return config;
        }
    }
}
