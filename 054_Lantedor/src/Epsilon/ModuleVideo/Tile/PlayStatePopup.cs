using System.Windows;
using System.Windows.Input;
using Lantedor.Epsilon.ModuleVideo.Components.TileViewers;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Windows.Controls;

namespace Lantedor.Epsilon.ModuleVideo.Tile
{
    /// <summary>
    /// Contain the popup of the switching from playback to live in a tile
    /// </summary>
    internal sealed class PlayStatePopup : CustomOpenStatePopup
    {
        /// <summary>
        /// Dependency property so the viewer can be set in the initializer and cleared on Dispose.
        /// </summary>
        public static readonly DependencyProperty VideoViewerProperty = DependencyProperty.Register(
        "VideoViewer", typeof(TileVideoViewer), typeof(PlayStatePopup));

        public TileVideoViewer VideoViewer
        {
            get { return (TileVideoViewer)GetValue(VideoViewerProperty); }
            set { SetValue(VideoViewerProperty, value); }
        }


        #region PlayStatePopup Click event
        /// <summary>
        /// This event is raised when there is a mouse up event in the tile. It may run user commands if the users is using the popup
        /// </summary>
        protected override void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press counts only while the popup is open and under the mouse. It toggles Live and
            // Playback, then closes the popup even when there is no content.
            if (IsOpen && IsMouseOver)
            {
                if (VideoViewer?.VideoContent != null)
                {
                    VideoViewer.VideoContent.VideoMode = VideoViewer.VideoContent.VideoMode == VideoMode.Live ? VideoMode.Playback : VideoMode.Live;
                }
                IsOpen = false;
            }
        }
        #endregion

        protected override void OnApplicationWindowPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Presses on the parent element are ignored here, so clicking the tile does not close
            // the popup through the base handler.
            if (!DirectParentElement.IsMouseOver)
            {
                base.OnApplicationWindowPreviewMouseDown(sender, e);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Cleared after base disposal so the popup no longer references the viewer.
            VideoViewer = null;
        }
    }
}
