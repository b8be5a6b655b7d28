/*
 * Holds a snapshot of one archive transfer's state: the controller constructor copies a
 * controller's current values into plain properties, and the Guid constructor starts an otherwise
 * empty record. Equality is split in two: AreTransferStateEquals covers identity, status, timing
 * and error fields, and AreTransferStateProgressEquals covers only bitrate, progression and data
 * size. Comparing an older snapshot with a newer one in both ways can tell a change of status from
 * a mere progress update.
 */
using System;

using Lantedor.VideoSurveillance.Common.Enumerations;

using Lantedor.Archiver.ArchiveTransfer.Common;


namespace Lantedor.Archiver.ArchiveTransfer
{
    public class TransferSourceState
    {
        /// <summary>
        /// Set only by the constructors; the other properties stay publicly writable.
        /// </summary>
        public Guid Id { get; private set; }
        public Guid Collection { get; set; }
        public Guid TransferGuid { get; set; }
        public string CameraName { get; set; }
        public string CurrentFile { get; set; }

        public Lantedor.VideoSurveillance.Common.Enumerations.TransferStateStatus Status { get; set; }

        public DateTime LastTransferStart { get; set; }
        public DateTime LastTransferEnd { get; set; }
        public float Progression { get; set; }
        public Lantedor.Network.BitRate Bitrate { get; set; }
        public Int64 TransferedDataSize { get; set; }
        public Lantedor.VideoSurveillance.Common.Enumerations.TransferStateStatus LastTransferStatus { get; set; }

        /// <summary>
        /// Derived rather than stored, so it always follows LastTransferStatus and is true only
        /// when that status is Ended.
        /// </summary>
        public bool LastTransferSucceeded
        {
            get { return LastTransferStatus == Lantedor.VideoSurveillance.Common.Enumerations.TransferStateStatus.Ended; }
        }

        // Error state of current DA, [defined as IDTS_ERRORCODE.
        public Int32 ErrorCode { get; set; }

        public string ErrorDetails { get; set; }


        public string LastCreatedFiles { get; set; }

        // TransferSourceState constructor
        public TransferSourceState(Guid id)
        {
            Id = id;
        }

        public TransferSourceState(Common.IArchiveTransferController controller)
        {
            Id = controller.Id;
            Collection = controller.CollectionId;
            TransferGuid = controller.TransferGuid;
            // CameraName stays null unless the controller is the concrete
            // ArchiveTransferController, because the interface exposes no camera name.
            CameraName = (controller as TransferController.ArchiveTransferController)?.CameraName;
            CurrentFile = controller.CurrentFile;
            Status = controller.Status;
            LastTransferStart = controller.LastTransferStart;
            LastTransferEnd = controller.LastTransferEnd;
            Progression = controller.Progression;
            Bitrate = controller.Bitrate;
            TransferedDataSize = controller.TransferedDataSize;
            LastTransferStatus = controller.LastTransferResult;
            // The controller's error code is stored as a plain Int32.
            ErrorCode = (Int32)controller.ErrorCode;
            ErrorDetails = controller.ErrorDetails;
        }


        /// <summary>
        /// The format indices are out of order: Id fills the first slot through {10}, and
        /// CameraName fills Name through {12}.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Id:{10} Collection:{0} Name:{12} LastStart:{1} LastEnd:{2} Status:{3} ErrorCode:{4} Details:'{5}' LastResult:{6} Progress:{7} Bitrate:{8} DataSize:{9} CurrentFile:'{11}'",
                Collection, LastTransferStart, LastTransferEnd, Status, ErrorCode, ErrorDetails, LastTransferStatus, Progression, Bitrate, TransferedDataSize, Id, CurrentFile, CameraName);
        }



        /// <summary>
        /// Every listed field must match exactly; a null newObj throws NullReferenceException.
        /// LastCreatedFiles is compared here, but the controller constructor leaves it null.
        /// </summary>
        public bool AreTransferStateEquals(TransferSourceState newObj)
        {
            if (Id != newObj.Id
                || CameraName != newObj.CameraName
                || Collection != newObj.Collection
                || CurrentFile != newObj.CurrentFile
                || ErrorCode != newObj.ErrorCode
                || ErrorDetails != newObj.ErrorDetails
                || LastCreatedFiles != newObj.LastCreatedFiles
                || LastTransferEnd != newObj.LastTransferEnd
                || LastTransferStart != newObj.LastTransferStart
                || LastTransferStatus != newObj.LastTransferStatus
                || LastTransferSucceeded != newObj.LastTransferSucceeded
                || Status != newObj.Status)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The float Progression is compared exactly, so even a tiny change counts as a progress
        /// difference.
        /// </summary>
        public bool AreTransferStateProgressEquals(TransferSourceState newObj)
        {
            if (Bitrate != newObj.Bitrate
                || Progression != newObj.Progression
                || TransferedDataSize != newObj.TransferedDataSize)
            {
                return false;
            }
            return true;
        }
    }
}
