using Lantedor.Archiver.ArchiveGeneration;
using Lantedor.Archiver.Common;
using Lantedor.Archiver.Common.EventArgs;
using Lantedor.Archiver.Common.Interfaces;
using Lantedor.Archiver.Entities.Entities;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.VideoSurveillance.Common.Security;
using System;
using System.Collections.Generic;

namespace Lantedor.Archiver
{
    /// <summary>
    /// Flags enum, so values can be combined; 0x08 is not used.
    /// </summary>
    [Flags]
    public enum ArchiverAgentConfigChanges
    {
        None = 0,
        Database = 0x01,
        Archiver = 0x02,
        StreamProvider = 0x04,
        CameraAssociationsOnly = 0x10,
        DiskGroups = 0x20,
        ArchivingPriority = 0x40,
        EdgeTransfer = 0x80,
        ThumbnailQuery = 0x100,
        VideoTransfer = 0x200,
        Telnet = 0x400
    }

    /// <summary>
    /// Lifecycle states of the archiver, in order from stopped through starting and running to
    /// stopping.
    /// </summary>
    public enum ArchiverRunningState
    {
        NotRunning,
        Starting,
        Running,
        Stopping
    }

    public enum GhostCollectionsScanReason
    {
        Automatic,
        RequestedByRole
    }

    /// <summary>
    /// Commands the agent exposes for recording, bookmarks, protection, files, transfer and archive
    /// generation.
    /// </summary>
    public interface IArchiver : IArchiverAgentService
    {
        /// <summary>
        /// The initiator identifies who asked, and length is how long to record.
        /// </summary>
        void StartRecording(Guid camera, RecordingInitiator initiator, TimeSpan length);
        void StopRecording(Guid camera, RecordingInitiator initiator, TimeSpan lengthBeforeStop);
        void BoostQuality(Guid camera, BoostQuality quality);
        /// <summary>
        /// A null timestamp is allowed; edit and forPlayback change how the bookmark is handled.
        /// </summary>
        void AddEditBookmark(Guid camera, DateTime? timestamp, string description, bool edit, bool forPlayback);
        void DeleteBookmark(Guid camera, DateTime timestamp);
        void StartProtection(Guid camera, TimeSpan applyingProtectionFor, TimeSpan protectionLength);
        void StopProtection(Guid camera, TimeSpan stopApplyingProtectionIn);
        /// <summary>
        /// Protects a file identified by its path and its start and stop times, for the given
        /// length.
        /// </summary>
        void ProtectFile(Guid camera, string filePath, DateTime fileStartTime, DateTime fileStopTime, TimeSpan protectionLength);
        void UnprotectFile(Guid camera, string filePath, DateTime fileStartTime, DateTime fileStopTime);
        void DeleteFile(Guid camera, string filePath);
        void UpdateStats(bool quick);
        void TransferVideo(Guid sourceEncoder, Guid destinationEncoder, string destinationEncoderName, Guid context);
        void SetRecordingMastership(MastershipChangeRequests mastership);
        void StartTricklingAction(TricklingAction tricklingCommand);
        DateTime GetAgentUtcTime();
        /// <summary>
        /// Block and user levels are passed together, so implementations can compare them.
        /// </summary>
        void BlockCamera(Guid videoEncoderGuid, bool isBlocking, DateTime startTime, DateTime endTime, int blockLevel, int userLevel);
        void SetEntityConfig(Entities.Entity[] entities);
        /// <summary>
        /// The flag chooses whether recorded files are deleted along with the entity.
        /// </summary>
        void RemoveEntity(Guid entity, bool deleteVideoFiles);
        /// <summary>
        /// The flag chooses whether already generated output is reverted.
        /// </summary>
        void AbortArchiveGeneration(bool revert);
        /// <summary>
        /// Frame rate and bit rate are applied to every generated camera.
        /// </summary>
        ArchiveGenerationManager.ArchiveGenerationStatus GenerateArchive(List<ArchiveGenerationCamera> cameras, ArchiveGenerationConfiguration archiveGenerationConfiguration, int frameRate, int bitRate);
        ArchiveGenerationProgress GetArchiveGenerationProgress();
        void RevokeCertificate(Dictionary<string, List<Guid>> certificates);
        void SetSecurityToken(string token, DateTime tokenValidity, Guid context);

        /// <summary>
        /// Fired when the archiver media layers send out a message
        /// to be sent to the messenger in a form of a launchable command
        /// </summary>
        event EventHandler<OmnicastEventArgs> OmnicastArchiverEventSent;

        /// <summary>
        /// Occurs when the recording state changes for the given video encoder.
        /// </summary>
        event EventHandler<RecordingStateChangedEventArgs> RecordingStateChanged;

        /// <summary>
        /// Occurs when the RunningState of the Archiver changed
        /// </summary>
        event EventHandler<ArchiverRunningStateChangedArgs> ArchiverRunningStateChanged;

        /// <summary>
        /// Occurs when on error with the VideoTransfer trickling action
        /// </summary>
        event EventHandler<TransferVideoErrorEventArgs> TransferVideoError;

        /// <summary>
        /// Event fired when the archiver requests a new token
        /// </summary>
        event EventHandler<SecurityTokenRequestEventArgs> SecurityTokenRequested;

        /// <summary>
        /// Event raised when the archiver discovers a new entity on the filesystem.
        /// </summary>
        event EventHandler<EntityDiscoveredEventArgs> EntityDiscovered;

        /// <summary>
        /// Event raised when the configuration of a discovered entity changes after an interrogation.
        /// </summary>
        event EventHandler<EntityConfigurationChangedEventArgs> EntityConfigurationChanged;

        /// <summary>
        /// Event raised when the archiver discovers the removal of an entity from the filesystem.
        /// </summary>
        event EventHandler<EntityRemovedByArchiverEventArgs> EntityRemoved;
    }
}
