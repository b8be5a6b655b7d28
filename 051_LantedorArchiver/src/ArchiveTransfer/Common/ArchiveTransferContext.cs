using System;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    /// <summary>
    /// Class to hold all the relevant information about a transfer
    /// </summary>
    public class ArchiveTransferContext : IArchiveTransferContext
    {
        public Guid Id { get; private set; }

        #region Public Properties

        /// <summary>
        /// End time of the archive to process
        /// </summary>
        public DateTime ArchiveEndTime { get; set; }

        /// <summary>
        /// Start time of the archive to process
        /// </summary>
        public DateTime ArchiveStartTime { get; set; }

        /// <summary>
        /// Current sub archive end time 
        /// </summary>
        public DateTime CurrentSubArchiveEndTime { get; set; }

        /// <summary>
        /// progression of the transfer in percent
        /// </summary>
        public double PercentageCompleted { get; set; }

        /// <summary>
        /// Transfer average bit rate
        /// </summary>
        public double Bitrate { get; set; }

        /// <summary>
        /// Start time of the current transferred archive
        /// </summary>
        public DateTime CurrentSubArchiveStartTime { get; set; }

        /// <summary>
        /// Scheduling end time.  
        /// MaxValue if the transfer has to be done forever.
        /// </summary>
        public DateTime SchedulingEndTime { get; set; }

        /// <summary>
        /// Scheduling start time
        /// </summary>
        public DateTime SchedulingStartTime { get; set; }

        /// <summary>
        /// Time when the last transfer started
        /// </summary>
        public DateTime LastTransferStartedTime { get; set; }

        /// <summary>
        /// The absolute path to the last transferred files
        /// </summary>
        public string LastCreatedFiles { get; set; }

        /// <summary>
        /// Stream identifier
        /// </summary>
        public string StreamId { get; set; }

        /// <summary>
        /// Collection identifier
        /// </summary>
        public Guid CollectionId { get; set; }

        /// <summary>
        /// Stream name
        /// </summary>
        public string CameraName { get; set; }

        /// <summary>
        /// Status of the transfer
        /// </summary>
        public TransferStateStatus StateStatus { get; set; }

        /// <summary>
        /// The file currently being transferred.
        /// </summary>
        public string CurrentFile { get; set; }

        /// <summary>
        /// The configuration of the transfer group this transfer belongs to.
        /// </summary>
        public ITransferGroupConfig TransferGroupConfig { get; private set; }

        /// <summary>
        /// The time zone of the camera that recorded the stream being exported.
        /// </summary>
        public TimeZoneInfo Timezone { get; set; }

        /// <summary>
        /// Is the archive source the stream came from a federated archiver? 
        /// </summary>
        public bool IsFederated { get; set; }

        /// <summary>
        /// If it is a federated stream this specifies the user's security level for the span of
        /// time that is being copied. 1 - Operate, 2 - EditableCapabilities, 4 - ModifiableCapabilities,8 - DeleteData, 15 for full control 
        /// </summary>
        public byte FederatedUserLevel { get; set; }

        /// <summary>
        /// The retention period of the camera in days.
        /// When zero, no retention period has been defined.
        /// </summary>
        public int RetentionPeriod { get; set; }

        /// <summary>
        /// A thumbprint that represents the certificate with which the streams were imported.  This is only set when importing SDKUser data.
        /// </summary>
        public string Certificate { get; set; }

        #endregion public properties

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ArchiveTransferContext(ITransferStreamConfig streamConfig, ITransferGroupConfig transferGroupConfig, string currentFile)
        {
            // Id and CollectionId start out equal, both taken from the stream's collection id;
            // only CollectionId can be changed later.
            this.Id = CollectionId = streamConfig.CollectionId;
            StreamId = streamConfig.StreamId;
            CameraName = streamConfig.CameraName;
            this.TransferGroupConfig = transferGroupConfig;
            // Restore and import contexts pass the stream id as the current file, while the other
            // transfer types pass an empty string.
            CurrentFile = currentFile;
            Timezone = streamConfig.Timezone;
            IsFederated = streamConfig.IsFederated;
            FederatedUserLevel = streamConfig.FederatedUserSecurityLevel;
            RetentionPeriod = streamConfig.RetentionPeriod;
            // The certificate comes from the group config, not from the stream; the import and
            // restore group configs set it to an empty string.
            Certificate = transferGroupConfig.Certificate;
        }
        #endregion Constructor

        /// <summary>
        /// Get a friendly name for the Archive Transfer
        /// </summary>
        public string GetFriendlyName()
        {
            // The friendly name is just the collection id as text, so two contexts for the same
            // collection give the same name.
            return Id.ToString();
        }

        /// <summary>
        /// <see cref="ArchiveTransferResult"/> of the <see cref="IArchiveImporter"/> returned in the ArchiveResultAsync method  
        /// </summary>
        public ArchiveTransferResult TransferResult { get; set; }
    }
}
