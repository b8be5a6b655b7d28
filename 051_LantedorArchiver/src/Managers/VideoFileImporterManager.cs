using System;
using Lantedor.Archiver.Common.Interfaces;
using Lantedor.Diagnostics.Logging;
using Lantedor.ServiceModel.Publishing;

namespace Lantedor.Archiver.Managers
{
    internal class VideoFileImporterManager : LantedorService, IVideoFileImporter
    {
        /// <summary>
        /// Gets or sets the agent ID.
        /// </summary>
        public Guid AgentId { get; set; }

        /// <summary>
        /// Gets the flag indicating whether the video file importer is valid.
        /// </summary>
        public bool IsValid
        {
            // Reports whether an inner importer is set; ImportVideoFile does not check this before
            // queuing.
            get { return VideoFileImporter != null; }
        }

        /// <summary>
        /// Gets or sets the worker thread.
        /// </summary>
        public IArchiverAgentWorkerThread WorkerThread { get; set; }

        /// <summary>
        /// Gets or sets the video file importer.
        /// </summary>
        public IVideoFileImporter VideoFileImporter { get; set; }

        #region IVideoFileImporter Members

        /// <summary>
        /// Imports a local video file in a given collection on the given archiver.
        /// 
        /// If the video is invalid or the collection does not exist, this method is sill considered a success.
        /// The logs should be consulted to ensure that import succeeded.
        /// </summary>
        public void ImportVideoFile(Guid encoderGuid, string filePath, bool isDeleteFileOnSuccess, string collectionName,
                                    string timeZoneIndex, bool assumeDatesAsLocal)
        {
            // The import runs later on the worker thread, so this returns before the file is read
            // and callers never see its result.
            WorkerThread.Push(() =>
            {
                try
                {
                    VideoFileImporter.ImportVideoFile(encoderGuid, filePath, isDeleteFileOnSuccess, collectionName,
                                                      timeZoneIndex, assumeDatesAsLocal);
                }
                catch (Exception e)
                {
                    // Failures are only logged, never rethrown, so one bad import cannot stop the
                    // worker from running later queued work.
                    ServiceLogger.TraceError(e, "Exception in ImportVideoFile");
                }
            });
        }

        #endregion
    }
}
