// Written from its callers in 054 (the tile's video controls): a strip of a sequence's thumbnails.
using System;

namespace Lantedor.VideoSurveillance.Windows.Controls.Thumbnails
{
    public partial class ThumbnailStrip : System.Windows.Controls.UserControl
    {
        /// <summary>A thumbnail of the strip was clicked.</summary>
        public class ThumbnailClickedEventArgs : EventArgs
        {
        }
    }
}
