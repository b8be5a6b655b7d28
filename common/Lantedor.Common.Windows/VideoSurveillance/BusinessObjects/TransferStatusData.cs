// Written from its callers in 054 (a transfer group's status: the worst of its sources' states, the slowest
// source's progress and the sum of their bitrates).
using System.ComponentModel;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public class TransferStatusData : INotifyPropertyChanged
    {
        public TransferStateStatus Status { get; private set; }

        /// <summary>Percent done.</summary>
        public double Progress { get; private set; }

        public double Bitrate { get; private set; }

        /// <summary>True while a transfer is under way (started, running, waiting or being stopped): the group can then be
        /// neither started, edited nor deleted.</summary>
        public bool IsActive
        {
            get
            {
                switch (Status)
                {
                    case TransferStateStatus.Started:
                    case TransferStateStatus.Transferring:
                    case TransferStateStatus.Aborting:
                    case TransferStateStatus.InProgress:
                    case TransferStateStatus.Running:
                    case TransferStateStatus.Stopping:
                    case TransferStateStatus.Waiting:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Update(TransferStateStatus status, double progress, double bitrate)
        {
            Status = status;
            Progress = progress;
            Bitrate = bitrate;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        public override string ToString()
        {
            return Status.ToString();
        }
    }
}
