/*
 * Plans and runs archive generation for a set of cameras over one configured time range.
 * SetFileConfiguration must be called first to store the disk groups, the fallback group, the file
 * length in minutes and the archiver name. BeginGeneration then finds each camera's enabled drive
 * paths and builds an encrypted or plain generation task for each camera. It starts them only if
 * none would overlap an existing archive, and runs them one after another on a background task.
 * Abort, GetArchiveGenerationProgress and the background run share the task list and m_task under
 * m_taskLock, and the run clears both when it ends so another generation can begin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.ServiceModel.UnitControl;
using Lantedor.StreamManagement.Provider.Data;
using Lantedor.VideoSurveillance.Archiver.Common.Configuration;
using Lantedor.VideoSurveillance.Archiver.Entities;
using Lantedor.IO;
using Lantedor.VideoSurveillance.Archiver.Encryption.Certificate;
using Lantedor.Video.IO;

namespace Lantedor.Archiver.ArchiveGeneration
{
    public class ArchiveGenerationManager
    {
        readonly IInstanceLogger m_logger;
        /// <summary>
        /// Guards the configuration fields, m_task and m_archiveGenerationTasks, which are touched
        /// both by callers' threads and by the background run.
        /// </summary>
        readonly object m_taskLock = new object();
        readonly Guid m_agentId;
        readonly ArchiverPersistence m_archiverPersistence;
        /// <summary>
        /// Tasks of the current run. It is null when idle or after Abort, and
        /// GetArchiveGenerationProgress reports null as 1 of 1, that is, complete.
        /// </summary>
        List<IArchiveGenerationTask> m_archiveGenerationTasks;
        /// <summary>
        /// Non-null from the start of a run until its finally block, so BeginGeneration refuses a
        /// second concurrent run.
        /// </summary>
        Task m_task;
        /// <summary>
        /// Read without the lock by the TakeWhile in InternalBeginGeneration, so an Abort stops the
        /// run before the next camera's task starts.
        /// </summary>
        bool m_aborted;
        List<OmnicastArchiverConfig.DiskList> m_diskGroups;
        OmnicastArchiverConfig.DiskList m_defaultDiskGroup;
        string m_archiverName;
        /// <summary>
        /// Minutes per archive file. SetFileConfiguration keeps it at 1 or more, and it becomes
        /// each task's maximum block size.
        /// </summary>
        uint m_archiveFileLength;

        public ArchiveGenerationManager(IInstanceLogger logger, Guid agentId, ArchiverPersistence archiverPersistence)
        {
            m_logger = logger;
            m_agentId = agentId;
            m_archiverPersistence = archiverPersistence;
        }

        /// <summary>
        /// Forwards the revert choice to every task of the current run and then drops the list.
        /// When no run is active the list is null and nothing happens.
        /// </summary>
        public void Abort(bool revert)
        {
            lock (m_taskLock)
            {
                if (m_archiveGenerationTasks != null)
                {
                    foreach (var archiveGenerationTask in m_archiveGenerationTasks)
                    {
                        m_aborted = true;
                        archiveGenerationTask.Abort(revert);
                    }
                    m_archiveGenerationTasks = null;
                }
            }
        }

        /// <summary>
        /// Every camera is checked before anything starts. A single camera without usable drives,
        /// or a single overlapping archive, makes the whole call return a failure status and
        /// nothing is written. A missing configuration or an active run throws instead.
        /// </summary>
        public ArchiveGenerationStatus BeginGeneration(List<ArchiveGenerationCamera> cameras, ArchiveGenerationConfiguration archiveGenerationConfiguration, int frameRate, int bitRate)
        {
            lock (m_taskLock)
            {
                // Null disk groups means SetFileConfiguration has not been called yet.
                if (m_diskGroups == null)
                {
                    throw new InvalidOperationException(
                        "The SetFileConfiguration method must be called on this ArchiveGenerationManager for generation to be a valid operation.");
                }

                if (m_task != null)
                {
                    throw new ApplicationException("An archive generation task is already running.");
                }

                var tasks = new List<IArchiveGenerationTask>();
                foreach (var camera in cameras)
                {
                    // The lookup below takes the first group that lists this camera's encoder and
                    // has at least one enabled disk. The fallback group is used as is, even with
                    // no enabled disk, and the empty-path check further down catches that case.
                    var recordingSourceName = camera.Name;
                    //Get the drives to use for writing the archive.
                    var diskInfo = m_diskGroups.FirstOrDefault(
                        group => group.AssociatedCameras.Any(
                            associatedCamera => associatedCamera.EncoderId == camera.EncoderId) && group.Disks.Any(disk => disk.Enabled));
                    //If no drives are configured, use the default archive settings.
                    diskInfo = diskInfo ?? m_defaultDiskGroup;

                    //If the default settings are also null, there is no archive drive configuration so outut a warning and exit.
                    if (diskInfo == null)
                    {
                        m_logger.TraceWarning("Archive cannot be generated for inexistent drive group of camera : {0}.\r\n", camera.Id);
                        return ArchiveGenerationStatus.DriveGroupNotFound;
                    }

                    // Each enabled disk gives DiskName, then Path, then the sanitized archiver
                    // name. For example, disk "D:\", path "Archives" and archiver "Main" combine
                    // to "D:\Archives\Main", assuming sanitizing leaves "Main" unchanged.
                    var drivePaths = diskInfo.Disks.Where(disk => disk.Enabled).Select(disk => Path.Combine(disk.DiskName, disk.Path, m_archiverName.SanitizeAll())).ToList();

                    //Let the caller know the drives for this camera are not valid.
                    if (!drivePaths.Any())
                    {
                        m_logger.TraceWarning("Archive cannot be generated for inexistent drive group of camera : {0}.\r\n", camera.Id);
                        return ArchiveGenerationStatus.DriveGroupNotFound;
                    }

                    // For example, an m_archiveFileLength of 20 gives a 20-minute maximum block,
                    // and each block becomes one archive file.
                    var archiveLength = TimeSpan.FromMinutes(m_archiveFileLength);

                    IArchiveGenerationTask archiveGenerationTask;
                    // Encrypted cameras get a writer that creates files through the supplied
                    // factory and also takes certificates and a key change frequency. Both
                    // branches pass the same protection settings to their indexer.
                    if (camera.EncryptionEnabled)
                    {
                        archiveGenerationTask =
                            new ArchiveGenerationTask<EncryptedArchive>(
                                new EncryptedArchiveWriter((path, fileInfo) => ArchiveFile.CreateG64File(path, fileInfo),
                                                           drivePaths, camera.EncoderId, m_agentId, recordingSourceName, frameRate, bitRate, camera.EncryptionCertificates, camera.EncryptionKeyChangeFrequency),
                                new EncryptedArchiveIndexer(m_archiverPersistence, camera.EncoderId, m_agentId, archiveGenerationConfiguration.ProtectionEndDate, archiveGenerationConfiguration.IsProtectionInfinite, archiveGenerationConfiguration.ProtectionStatus), archiveGenerationConfiguration, archiveLength);
                    }
                    else
                    {
                        archiveGenerationTask =
                            new ArchiveGenerationTask<ArchiveVideoFile>(
                                new VideoFileArchiveWriter(drivePaths, camera.EncoderId, m_agentId, recordingSourceName, frameRate, bitRate),
                                new VideoFileArchiveIndexer(m_archiverPersistence, camera.EncoderId, m_agentId, archiveGenerationConfiguration.ProtectionEndDate, archiveGenerationConfiguration.IsProtectionInfinite, archiveGenerationConfiguration.ProtectionStatus), archiveGenerationConfiguration,
                                archiveLength);
                    }
                    tasks.Add(archiveGenerationTask);
                }

                // Existence is checked only once every camera has a task, so either all cameras
                // generate or none do.
                if (tasks.Any(archiveGenerationTask => archiveGenerationTask.IsArchiveExistent()))
                {
                    m_logger.TraceWarning("Archive already exists.\r\n");
                    return ArchiveGenerationStatus.ArchivesAlreadyExist;
                }

                // Cleared before the new list is published, so a flag left by an earlier Abort
                // cannot stop this run at its first check.
                m_aborted = false;
                m_archiveGenerationTasks = tasks;
                // Runs on the thread pool, so Success only means the run started. The outcome
                // shows only in the log and the progress counters.
                m_task = Task.Factory.StartNew(InternalBeginGeneration);
            }
            return ArchiveGenerationStatus.Success;
        }

        /// <summary>
        /// Generates camera after camera until all are done or m_aborted is set. An exception from
        /// any task aborts every task with revert, and tasks that had already finished then delete
        /// their indexed archives too.
        /// </summary>
        void InternalBeginGeneration()
        {
            try
            {
                m_logger.TraceInformation("Archive generation started.");

                foreach (var archiveFiller in m_archiveGenerationTasks.TakeWhile(archiveFiller => !m_aborted))
                {
                    archiveFiller.Generate();
                }
            }
            catch (Exception ex)
            {
                Abort(revert: true);
                if (m_logger.IsErrorEnabled)
                {
                    m_logger.TraceError("An error occured during archive generation : {0}.\r\n", ex.Message);
                }
            }
            finally
            {
                // Clearing both fields lets the next BeginGeneration proceed and makes progress
                // read as complete.
                lock (m_taskLock)
                {
                    m_task = null;
                    m_archiveGenerationTasks = null;
                }
                m_logger.TraceInformation("Archive generation finished.");
            }
        }

        /// <summary>
        /// Sums blocks over all cameras. For example, with 3 and 5 blocks, where the first camera
        /// is done (index 3) and the second is at 2, the result is 5 of 8. Unstarted tasks count 0
        /// done.
        /// </summary>
        public void GetArchiveGenerationProgress(out int currentStepIndex, out int totalStepCount)
        {
            lock (m_taskLock)
            {
                if (m_archiveGenerationTasks == null)
                {
                    currentStepIndex = 1;
                    totalStepCount = 1;
                    return;
                }

                currentStepIndex = m_archiveGenerationTasks.Sum(archiveFiller => archiveFiller.CurrentStepIndex);
                totalStepCount = m_archiveGenerationTasks.Sum(archiveFiller => archiveFiller.StepCount);
            }
        }

        /// <summary>
        /// Validation happens before the lock and throws on a null group argument or a length of 0.
        /// archiverName is not checked here, but BeginGeneration sanitizes it for every drive path.
        /// A later call replaces all four values for future runs.
        /// </summary>
        public void SetFileConfiguration(List<OmnicastArchiverConfig.DiskList> diskGroups, OmnicastArchiverConfig.DiskList defaultDiskGroup, uint archiveFileLength, string archiverName)
        {
            Lantedor.Guard.ArgumentNotNull(diskGroups, "diskGroups");
            Lantedor.Guard.ArgumentNotNull(defaultDiskGroup, "defaultDiskGroup");

            if (archiveFileLength < 1)
            {
                throw new ArgumentException("The archiveFileLength must be at least one minute.");
            }

            lock (m_taskLock)
            {
                m_diskGroups = diskGroups;
                m_defaultDiskGroup = defaultDiskGroup;
                m_archiveFileLength = archiveFileLength;
                m_archiverName = archiverName;
            }
        }

        /// <summary>
        /// Result of BeginGeneration for cases that return rather than throw.
        /// </summary>
        public enum ArchiveGenerationStatus
        {
            Success,
            UnknownError,
            DriveGroupNotFound,
            ArchivesAlreadyExist,
            ArchiveGenerationAlreadyInProgress
        }
    }
}
