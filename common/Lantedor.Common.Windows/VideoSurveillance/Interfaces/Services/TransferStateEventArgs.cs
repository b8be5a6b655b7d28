// Written from its callers in 054 (ArchiveTransferService tells the transfer groups' and items' states).
using System;
using System.Collections.Generic;
using Lantedor.VideoSurveillance.BusinessObjects;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>New states of transfer groups, or of the items of one; RemoveAttachedStates drops the items' states kept so far.</summary>
    public class TransferStateEventArgs : EventArgs
    {
        public TransferStateEventArgs(IList<TransferGroupState> transferGroupStates)
        {
            TransferGroupStates = transferGroupStates ?? new List<TransferGroupState>();
            TransferItemStates = new List<TransferItemState>();
        }

        public TransferStateEventArgs(IList<TransferItemState> transferItemStates)
        {
            TransferGroupStates = new List<TransferGroupState>();
            TransferItemStates = transferItemStates ?? new List<TransferItemState>();
        }

        public IList<TransferGroupState> TransferGroupStates { get; private set; }

        public IList<TransferItemState> TransferItemStates { get; private set; }

        public bool RemoveAttachedStates { get; set; }
    }
}
