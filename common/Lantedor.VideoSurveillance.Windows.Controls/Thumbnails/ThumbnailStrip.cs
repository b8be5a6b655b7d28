// Written from its callers in 054 (the tile's video controls): a strip of a camera's thumbnails over the timeline's
// range. Reading and drawing the thumbnails from the archivers is the video controls library's, which the checkout
// does not hold: the camera, source and range the tile gives it are kept, and a click reports its time.
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Export;

namespace Lantedor.VideoSurveillance.Windows.Controls.Thumbnails
{
    public partial class ThumbnailStrip : System.Windows.Controls.UserControl, IDisposable
    {
        /// <summary>A thumbnail of the strip was clicked.</summary>
        public class ThumbnailClickedEventArgs : EventArgs
        {
            public ThumbnailClickedEventArgs(DateTime time)
            {
                Time = time;
            }

            /// <summary>The time of the thumbnail clicked.</summary>
            public DateTime Time { get; }
        }

        public event EventHandler<ThumbnailClickedEventArgs> ThumbnailClicked;

        public IDatastoreProxy Proxy { get; private set; }

        public Guid CameraGuid { get; set; }

        /// <summary>The archive the thumbnails are read from; null for the camera's own.</summary>
        public IArchiveSource PlaybackSource { get; set; }

        public DateTime BeginTime { get; set; }

        public DateTime EndTime { get; set; }

        /// <summary>True once the range was shifted (TranslateBeginTimeTo) since the thumbnails were last read.</summary>
        public bool IsTranslated { get; private set; }

        /// <summary>The last time the thumbnails were asked for; DateTime.MinValue before the first time.</summary>
        public DateTime LastRefreshTime { get; private set; }

        public void Initialize(IDatastoreProxy proxy)
        {
            Proxy = proxy;
        }

        /// <summary>Shifts the range to start at the time given, keeping its length.</summary>
        public void TranslateBeginTimeTo(DateTime beginTime)
        {
            TimeSpan length = EndTime - BeginTime;
            BeginTime = beginTime;
            EndTime = beginTime + length;
            IsTranslated = true;
        }

        /// <summary>Asks for the thumbnails of the range that are not read yet.</summary>
        public void RefreshData()
        {
            IsTranslated = false;
            LastRefreshTime = DateTime.UtcNow;
        }

        /// <summary>Asks for every thumbnail of the range again.</summary>
        public void ForceRefreshData()
        {
            RefreshData();
        }

        /// <summary>Drops the thumbnails read.</summary>
        public void ClearData()
        {
            IsTranslated = false;
        }

        /// <summary>Reports a click on the thumbnail of that time.</summary>
        protected void OnThumbnailClicked(DateTime time)
        {
            ThumbnailClicked?.Invoke(this, new ThumbnailClickedEventArgs(time));
        }

        public void Dispose()
        {
            ThumbnailClicked = null;
            Proxy = null;
        }
    }
}
