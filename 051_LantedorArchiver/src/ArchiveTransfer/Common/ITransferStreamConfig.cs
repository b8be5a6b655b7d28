using System;
using Lantedor.Archiver.Entities;
using Lantedor.StreamManagement.Security;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    /// <summary>
    /// Member values are serialized. None must stay 0, because that is the default for a field that
    /// was never set.
    /// </summary>
    [Serializable]
    public enum ImportStrategy
    {
        /// <summary>No import strategy</summary>
        [System.Runtime.Serialization.EnumMember]
        None = 0,
        /// <summary>Imports (backups) media from the local source</summary>
        [System.Runtime.Serialization.EnumMember]
        Import,
        /// <summary>Restores media from an external source</summary>
        [System.Runtime.Serialization.EnumMember]
        Restore,
        /// <summary>Imports a G64x archive's files as they are (BeginImport)</summary>
        [System.Runtime.Serialization.EnumMember]
        MaintainStructure,
        /// <summary>Imports another media file, rebuilt into archive files (BeginImport)</summary>
        [System.Runtime.Serialization.EnumMember]
        Rebuild,
    }

    /// <summary>
    /// Settings for one stream within a transfer group. CollectionId, Timezone, Owners, federation
    /// settings and Strategy are settable, so they can be filled in or changed after the config is
    /// created.
    /// </summary>
    public interface ITransferStreamConfig
    {
        /// <summary>Returns the type of transfer: import or restore or none</summary>
        ImportStrategy ImportStrategy { get; }

        /// <summary>
        /// Returns the unit guid from which the media will be retrieved, if known. Otherwise returns Guid.Empty
        /// </summary>
        Guid CameraId { get; }

        /// <summary>
        /// Returns the name of the camera from which the media will be retrieved, if known. Otherwise returns an empty string
        /// </summary>
        string CameraName { get; }

        /// <summary>
        /// Identifier of the transfer.
        /// </summary>
        Guid TransferId { get; }

        /// <summary>
        /// Unique identifier of the media stream where the footage will be written. The collection guid will be derived from this ID.
        /// </summary>
        string StreamId { get; }

        /// <summary>
        /// The archiver collection Id in which the transfer media will be written.
        /// </summary>
        Guid CollectionId { get; set; }

        /// <summary>Returns the transfer group identifier</summary>
        Guid TransferGuid { get; }

        /// <summary>
        /// Timezone in which the media stream is recorded
        /// </summary>
        TimeZoneInfo Timezone { get; set; }

        /// <summary>
        /// List of owners of the media stream that is being transfered
        /// </summary>
        TransferGroup.StreamOwner[] Owners { get; set; }

        /// <summary>True if the owner/source of the import is a federated archiver</summary>
        bool IsFederated { get; set; }

        /// <summary>Returns authorization level to use when a federated import</summary>
        byte FederatedUserSecurityLevel { get; set; }

        /// <summary>The number of days of media retention</summary>
        int RetentionPeriod { get; set; }

        /// <summary>
        /// Returns the strategy that is used to acquire and renew tokens prior to exporting remote files
        /// </summary>
        ITokenRenewalStrategyFactory Strategy { get; set; }

    }
}
