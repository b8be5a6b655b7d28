/*
 * Reports a transfer group's health after a run: its id, name, transfer type, whether only part of
 * it failed and the last transfer state. Every value is set once in the constructor and cannot be
 * changed afterwards.
 */
using System;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Type = Lantedor.Archiver.Entities.TransferGroup.Type;

namespace Lantedor.Archiver
{
    public class TransferGroupHealthEventEventArgs : EventArgs
    {
        public Guid GroupId { get; private set; }
        public string TransferGroupName { get; private set; }
        public Type ArchiveTransferType { get; private set; }
        /// <summary>
        /// Set independently of LastTransferResult; nothing here ties the two values together.
        /// </summary>
        public bool PartialFailure { get; private set; }
        public TransferStateStatus LastTransferResult { get; private set; }

        public TransferGroupHealthEventEventArgs(Guid groupId,
                                                 string transferGroupName,
                                                 Type archiveTransferType,
                                                 bool partialFailure,
                                                 TransferStateStatus lastTransferResult)
        {
            GroupId = groupId;
            TransferGroupName = transferGroupName;
            ArchiveTransferType = archiveTransferType;
            PartialFailure = partialFailure;
            LastTransferResult = lastTransferResult;
        }
    }
}
