/*
 * Records a transfer's new state status along with its id and the time the change was captured.
 */
using System;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Archiver
{
    public class TransferStateChangedEventArgs : EventArgs
    {
        public Guid Id { get; private set; }
        public TransferStateStatus TransferStateStatus { get; private set; }
        public DateTime When { get; private set; }

        public TransferStateChangedEventArgs(TransferStateStatus transferStateStatus, Guid id)
        {
            // The UTC timestamp is taken when the args object is built, not when handlers run.
            When = DateTime.UtcNow;
            TransferStateStatus = transferStateStatus;
            Id = id;
        }

    }
}
