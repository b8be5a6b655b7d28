/*
 * Reports the outcome of a transfer controller's last run: the controller and collection ids, the
 * transfer state and the result code, plus the group it belongs to. The controller, collection,
 * result and error code are fixed at construction, but the group id, group name and transfer type
 * stay settable so they can be filled in later.
 */
using System;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Type = Lantedor.Archiver.Entities.TransferGroup.Type;

namespace Lantedor.Archiver
{
    public class TransferControllerHealthEventEventArgs : EventArgs
    {
        public Guid ControllerId { get; private set; }
        public Guid CollectionId { get; private set; }
        public Guid GroupId { get; set; }
        public string TransferGroupName { get; set; }

        public Type ArchiveTransferType { get; set; }

        public TransferStateStatus LastTransferResult { get; private set; }
        public TransferResultCode ErrorCode { get; private set; }

        public TransferControllerHealthEventEventArgs(Guid controllerId, Guid collectionId,  Guid groupId,
                                                      string transferGroupName, Type archiveTransferType, TransferStateStatus lastTransferResult,
                                                      TransferResultCode errorCode)
        {
            ControllerId = controllerId;
            CollectionId = collectionId;
            GroupId = groupId;
            TransferGroupName = transferGroupName;
            ArchiveTransferType = archiveTransferType;
            LastTransferResult = lastTransferResult;
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Shorter form for events with no known group: group id is Guid.Empty, the name is
        /// String.Empty and the type is ArchiveTransfer. Any of these can be set afterwards.
        /// </summary>
        public TransferControllerHealthEventEventArgs(Guid controllerId, Guid collectionId, TransferStateStatus lastTransferResult,
                                                      TransferResultCode errorCode)
            : this(controllerId, collectionId, Guid.Empty, String.Empty, Type.ArchiveTransfer, lastTransferResult, errorCode) {}
    }
}
