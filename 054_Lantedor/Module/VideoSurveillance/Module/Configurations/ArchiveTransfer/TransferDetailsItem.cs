// Written from its callers in 054 (a row of the transfer group details: one camera's transfer from one archive
// source, with the names of its source and destination as the Directory gives them).
using System;
using System.ComponentModel;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.VideoSurveillance.BusinessObjects;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer
{
    public class TransferDetailsItem : INotifyPropertyChanged
    {
        private readonly IDatastoreProxy m_proxy;
        private string m_sourceName;
        private string m_fileName;
        private TransferStateStatus m_transferStatus;

        public TransferDetailsItem(TransferItemState state, Guid destinationId, IDatastoreProxy proxy)
        {
            m_proxy = proxy;
            SourceId = state.CameraId;
            ArchiveSourceId = state.ArchiveSourceId;
            SourceName = proxy?.EntityManager.GetEntity<IBOEntity>(SourceId)?.Name ?? state.CameraName;
            Update(state, destinationId);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The camera transferred.</summary>
        public Guid SourceId { get; }

        /// <summary>The archiver (or its agent) the video is transferred from.</summary>
        public Guid ArchiveSourceId { get; }

        public Guid DestinationId { get; private set; }

        public string SourceName
        {
            get { return m_sourceName; }
            set { m_sourceName = value; OnPropertyChanged(nameof(SourceName)); }
        }

        /// <summary>Where the transfer writes: the destination's name.</summary>
        public string FileName
        {
            get { return m_fileName; }
            private set { m_fileName = value; OnPropertyChanged(nameof(FileName)); }
        }

        public TransferStateStatus TransferStatus
        {
            get { return m_transferStatus; }
            private set { m_transferStatus = value; OnPropertyChanged(nameof(TransferStatus)); }
        }

        public float Progress { get; private set; }

        /// <summary>True for the state of this row's camera from this row's archive source.</summary>
        public bool IsSameTransferItem(TransferItemState state)
        {
            return state.CameraId == SourceId && state.ArchiveSourceId == ArchiveSourceId;
        }

        public void Update(TransferItemState state, Guid destinationId)
        {
            TransferStatus = (TransferStateStatus)state.Status;
            Progress = state.Progress;
            UpdateDestination(destinationId);
        }

        /// <summary>Reads the destination's name again (it was renamed, or the Directory now knows it).</summary>
        public void UpdateDestination(Guid destinationId)
        {
            DestinationId = destinationId;
            FileName = m_proxy?.EntityManager.GetEntity<IBOEntity>(destinationId)?.Name;
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
