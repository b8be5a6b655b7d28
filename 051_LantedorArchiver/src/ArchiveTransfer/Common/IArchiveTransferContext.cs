using System;
using Lantedor.Archiver.Database.Data;
using Lantedor.VideoSurveillance.Archiver.Common;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    /// <summary>
    /// Mutable state of one stream transfer, shared between scheduling, importing and status
    /// reporting. All DateTime values here are meant to be in UTC, while Timezone only serves to
    /// present them.
    /// </summary>
    public interface IArchiveTransferContext
    {
        /// <summary>
        /// Transfer state Id.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Current file being transferred.
        /// </summary>
        string CurrentFile { get; }

        /// <summary>
        /// Current transfer group config.
        /// </summary>
        ITransferGroupConfig TransferGroupConfig { get; }

        /// <summary>
        /// Timezone of camera.
        /// </summary>
        TimeZoneInfo Timezone { get; set; }

        /// <summary>
        /// Archive scheduling start time (UTC)
        /// </summary>
        DateTime SchedulingStartTime { get; set; }

        /// <summary>
        /// Archive scheduling end time (UTC)
        /// </summary>
        DateTime SchedulingEndTime { get; set; }

        /// <summary>
        /// Archive start time (UTC)
        /// </summary>
        DateTime ArchiveStartTime { get; set; }

        /// <summary>
        /// Archive end time (UTC)
        /// </summary>
        DateTime ArchiveEndTime { get; set; }

        /// <summary>
        /// Cuurent transferred subfile start time (UTC)
        /// </summary>
        DateTime CurrentSubArchiveStartTime { get; set; }

        /// <summary>
        /// Current transferred subfile end time (UTC)
        /// </summary>
        DateTime CurrentSubArchiveEndTime { get; set; }

        /// <summary>
        /// Current transfered percentage.
        /// </summary>
        double PercentageCompleted { get; set; }

        /// <summary>
        /// Current transfer bitrate.
        /// </summary>
        double Bitrate { get; set; }

        /// <summary>
        /// Current transfer StreamId.
        /// </summary>
        string StreamId { get; set; }

        /// <summary>
        /// Current transferred collection Id.
        /// </summary>
        Guid CollectionId { get; set; }

        /// <summary>
        /// Current transferred camera name.
        /// </summary>
        string CameraName { get; set; }

        /// <summary>
        /// Current transferred trasfer state.
        /// </summary>
        TransferStateStatus StateStatus { get; set; }

        /// <summary>
        /// Get a friendly name for the entity.
        /// </summary>
        string GetFriendlyName();

        /// <summary>
        /// Last transfer result.
        /// </summary>
        ArchiveTransferResult TransferResult { get; set; }

        /// <summary>
        /// Exact time the transferred was started (Start will plan).
        /// </summary>
        DateTime LastTransferStartedTime { get; set; }

        /// <summary>
        /// Comma seperated list of files created. 
        /// First one is the video file.
        /// Second one is the audio file. (if exist)
        /// </summary>
        string LastCreatedFiles { get; set; }

        /// <summary>
        /// Federation settings copied from the stream config, so the importer can use them without
        /// going back to the config.
        /// </summary>
        bool IsFederated { get; set; }

        /// <summary>
        /// Security level applied when the transfer source is federated. The byte type keeps it in
        /// the range 0 to 255.
        /// </summary>
        byte FederatedUserLevel { get; set; }

         /// <summary>
         /// Retention period in days, taken from the stream config's RetentionPeriod.
         /// </summary>
         int RetentionPeriod { get; set; }

        /// <summary>
        /// Certificate text for the transfer. The group config exposes a property with the same
        /// name.
        /// </summary>
        string Certificate { get; set; }
    }
}
