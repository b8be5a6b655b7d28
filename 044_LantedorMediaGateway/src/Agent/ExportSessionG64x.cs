/*
 * An export session that builds G64x conversion parameters and, when given a key, encrypts each
 * produced file with version 1 file encryption. The base constructor gets false, then a flag that
 * is true only when the key is non-empty. The key is kept for EncryptAsync. That method turns the
 * list of produced paths into the paths of their encrypted copies, or hands the list back
 * unchanged when there is no key.
 */
using Lantedor.Media.Conversion;
using Lantedor.Media.Conversion.G64;
using Lantedor.Media.Encryption;
using Lantedor.Media.Exporters;
using Lantedor.Media.Gateway.Controllers;
using Lantedor.Media.Gateway.Controllers.Hubs;
using Lantedor.Threading.Tasks;
using Lantedor.VideoSurveillance.Interfaces.Video;
using Lantedor.Video.FileEncryption;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lantedor.Media.Gateway.Agent
{
    internal class ExportSessionG64x : ExportSession
    {
        private readonly string m_encryptionKey;

        public ExportSessionG64x(IMediaGatewayAgentProxy proxy, IRequestLimiter requestLimiter,
            IMediaExporterFactory mediaExporterFactory, string exportDirectory, Guid cameraId, Guid userId, DateTimeRange timeRange,
            string encryptionKey = null, ExportNotificationClient notificationClient = null)
            : base(proxy, requestLimiter, mediaExporterFactory, exportDirectory, cameraId, userId, timeRange, notificationClient, false, !string.IsNullOrEmpty(encryptionKey))
        {
            m_encryptionKey = encryptionKey;
        }

        protected override BaseConversionParameters BuildConversionParameters(VideoFile inputFile, string outputDirectory,
            string outputName)
        {
            return new G64xConversionParameters(inputFile, outputDirectory, outputName);
        }

        protected override async Task<List<string>> EncryptAsync(List<string> inputFilePaths)
        {
            // A null key means no encryption, so the input list itself is returned.
            if (m_encryptionKey == null)
            {
                return inputFilePaths;
            }

            var outputFilePaths = new List<string>();
            foreach (var file in inputFilePaths)
            {
                var outputPath = G64FileEncryptor.GenerateEncryptionOutputFilePath(file);
                // An encryptor is fetched inside the loop, and a progress handler is attached to
                // it for each file.
                var encryptor = FileEncryptionFactory.Instance.GetEncryptor(FileEncryptionVersion.Version1);

                encryptor.ProgressUpdate += (sender, args) => 
                {
                    // The progress update is not awaited, so encryption keeps running while the
                    // export progress step is raised with the reported percentage.
                    TaskEx.FireAndForget(IncreaseProgressStepAsync(args.ProgressPercentage, SignalREvent.ExportStatus.Running));
                };

                var encryptionResultTask = encryptor.EncryptAsync(file, outputPath, m_encryptionKey);

                // Files are encrypted one at a time: each await ends before the next file starts,
                // so output paths keep the input order.
                var encryptionResult = await encryptionResultTask;
                outputFilePaths.Add(encryptionResult.OutputFile);
            }

            return outputFilePaths;
        }
    }
}
