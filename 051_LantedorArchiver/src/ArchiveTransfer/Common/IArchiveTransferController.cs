using System;
using System.Collections.Generic;

// Intentionally do not reference Lantedor.Topology because we don't want the code to be tied to a specific type
// of entity. It might be a TransferGroup or any future entity requesting a transfer operation.
using Lantedor.Platform.Common;
using Lantedor.Concurrency;
using Lantedor.Archiver.Entities;
using Lantedor.StreamManagement.Provider.BlockCamera;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.Network;

namespace Lantedor.Archiver.ArchiveTransfer.Common
{
    /// <summary>
    /// Runs the transfers of a single collection. Status, progress and error fields describe the
    /// current or last transfer and are announced through TransferStateChanged.
    /// </summary>
    public interface IArchiveTransferController : IDisposable
    {
        /// <summary>
        /// Iterator-based coroutine: each yielded continuation is an asynchronous step that must
        /// finish before the iterator is advanced.
        /// </summary>
        IEnumerator<IContinuation> StartNextTransferAsync();
        /// <summary>
        /// Cancellation is asynchronous, and callback runs once it completes. The default reason
        /// Success means no error is recorded for the cancel.
        /// </summary>
        void BeginCancelTransfer(AsyncCallback callback, object state, TransferResultCode cancelReason = TransferResultCode.Success);
        /// <summary>
        /// Marks the last status as cancelled without running a cancellation. This is useful when
        /// no transfer is active.
        /// </summary>
        void SetLastStatusCancelled(TransferResultCode cancelReason = TransferResultCode.Success);

        Guid Id { get; }
        Guid CollectionId { get; }
        Guid TransferGuid { get; }
        string CurrentFile { get; }

        TransferStateStatus Status { get; }

        DateTime LastTransferStart { get; }
        DateTime LastTransferEnd { get; }
        /// <summary>
        /// Progression is a float percentage, while the context stores PercentageCompleted as a
        /// double.
        /// </summary>
        float Progression { get; }
        BitRate Bitrate { get; }
        long TransferedDataSize { get; }
        TransferStateStatus LastTransferResult { get; }
        TransferResultCode ErrorCode { get; }
        String ErrorDetails { get; }

        event EventHandler<TransferStateChangedEventArgs> TransferStateChanged;
        event EventHandler<TransferControllerHealthEventEventArgs> TransferControllerHealthEvent;
    }
}
