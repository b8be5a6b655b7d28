// Written from its callers in 054 (the grant video permission dialog lists these, the video service builds
// them from a tile's video, and the dialog's XAML binds their times, camera and thumbnail).
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using Lantedor.Media.Sharing.PermissionGranting;
using Lantedor.VideoSurveillance.Interfaces.Contents;

namespace Lantedor.VideoSurveillance.Module.Granting
{
    /// <summary>A camera's video between two times to grant a temporary permission on.</summary>
    public class GrantingSequenceItem : IVideoContentSequence, INotifyPropertyChanged
    {
        private BitmapSource m_thumbnail;

        public GrantingSequenceItem(Guid cameraGuid, DateTime beginTime, DateTime endTime)
        {
            CameraGuid = cameraGuid;
            BeginTime = beginTime;
            EndTime = endTime;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Tells the item apart (the thumbnail retrieval is matched back by it).</summary>
        public Guid Id { get; } = Guid.NewGuid();
        public Guid CameraGuid { get; set; }
        public Guid ArchiveSourceGuid { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }

        /// <summary>The same rule as the dialog's camera mode: the range is over and not empty.</summary>
        public bool IsTimeValid => BeginTime < EndTime && EndTime < DateTime.UtcNow;

        /// <summary>What was granted for this sequence, once built.</summary>
        public IPermissionGrantingParameters PermissionGrantingParameters { get; set; }

        public BitmapSource PreviewSnaphshotThumbnail
        {
            get { return m_thumbnail; }
            set
            {
                m_thumbnail = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PreviewSnaphshotThumbnail)));
            }
        }
    }
}
