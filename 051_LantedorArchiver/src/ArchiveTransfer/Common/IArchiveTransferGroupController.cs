using System;
using Lantedor.Archiver.Entities;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    /// <summary>
    /// Coordinates every stream controller of one transfer group. It schedules transfers and relays
    /// their state and health events at group level.
    /// </summary>
    public interface IArchiveTransferGroupController : IDisposable
    {
        /// <summary>
        /// Occurs whenever a transfer state change.
        /// </summary>
        event EventHandler<TransferStateChangedEventArgs> TransferGroupStatusChanged;

        /// <summary>
        /// Occurs whenever an event or alert needs to be raised.
        /// </summary>
        event EventHandler<TransferGroupHealthEventEventArgs> TransferGroupHealthEvent;

        /// <summary>
        /// Occurs whenever an event or alert needs to be raised.
        /// </summary>
        event EventHandler<TransferControllerHealthEventEventArgs> TransferControllerHealthEvent;

        /// <summary>
        /// Occurs when ArchiveTransferControllers update their unique sources.
        /// </summary>
        event EventHandler<UniqueSourcesImportedEventArgs> UniqueSourcesImported;

        /// <summary>
        /// Configuration of the TransferGroup.
        /// </summary>
        ITransferGroupConfig TransferGroupConfig { get; }

        /// <summary>
        /// Id of the TransferGroup.
        /// </summary>
        Guid TransferGroupId { get; }

        /// <summary>
        /// Name of the TransferGroup.
        /// </summary>
        string TransferGroupName { get; }

        /// <summary>
        /// Starts the transfer group controller.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the transfer group controller.
        /// </summary>
        void Stop();

        /// <summary>
        /// Requests the cancelation of any running transfer.
        /// </summary>
        void CancelTransferAsync(TransferResultCode canReason = TransferResultCode.Success);

        /// <summary>
        /// Start an transfer report cycle if not already running.
        /// </summary>
        /// <returns>True if an ireport cycle was started, false otherwise</returns>
        bool StartTransfer();

        /// <summary>
        /// Gets the status of the current transfer.
        /// </summary>
        TransferStateStatus Status { get; }

        /// <summary>
        /// Gets the result of last transfer.
        /// </summary>
        TransferStateStatus LastTransferResult { get; }

        /// <summary>
        /// Gets the start time of the last transfer.
        /// </summary>
        DateTime LastTransferStart { get; }

        /// <summary>
        /// Gets the time of the last performed transfer.
        /// </summary>
        DateTime LastTransferEnd { get; }

        /// <summary>
        /// Gets the time of the next transfer.
        /// </summary>
        DateTime NextTransferStart { get; }
    }
}
