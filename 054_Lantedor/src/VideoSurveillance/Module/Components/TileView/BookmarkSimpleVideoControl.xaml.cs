namespace Lantedor.VideoSurveillance.Module.Components.TileView
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.Common;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Tiles.Helpers;

    public partial class BookmarkSimpleVideoControl : UserControl
    {
        /// <summary>
        /// Set by the hosting tile; the buttons act on it only when it is an IVideoContent.
        /// </summary>
        public static readonly DependencyProperty CurrentDataProperty = DependencyProperty.Register("CurrentData", typeof(ITileContent), typeof(BookmarkSimpleVideoControl), new PropertyMetadata(null));

        // Workspace hosting this control
        IWorkspace m_workspace;

        public ITileContent CurrentData
        {
            get { return (ITileContent)GetValue(CurrentDataProperty); }
            set { SetValue(CurrentDataProperty, value); }
        }

        public BookmarkSimpleVideoControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;

            // Must run before the buttons are used: the bulk branches read m_workspace, which
            // stays null until this call.
            m_btnBookmark.Initialize(WorkspaceCommands.AddBookmark, WorkspaceCommands.AddBookmarkAll, workspace);
        }

        private void OnButtonPreviousBookmarkClick(object sender, RoutedEventArgs e)
        {
            //See if CTRL and SHIFT are pressed.
            //If so handle the event ourselves and go to previous event for all videos.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // Both modifiers must be down; the left and right keys count the same, and they
                // are read when the click is handled.
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    //Move all videos to Previous .
                    TileLayoutHelper.ForeachContent<IVideoContent>(m_workspace, videoContent => videoContent.PreviousEvent());

                    // Returning here keeps the bulk step from also stepping this tile's own video
                    // a second time.
                    return;
                }
            }

            // Without both Ctrl and Shift held (Ctrl alone or Shift alone included), only the
            // video shown on this tile moves; a tile whose content is not video is left alone.
            IVideoContent video = CurrentData as IVideoContent;
            if (video != null)
            {
                video.PreviousEvent();
            }
        }

        private void OnButtonNextBookmarkClick(object sender, RoutedEventArgs e)
        {
            //See if CTRL and SHIFT are pressed.
            //If so handle the event ourselves and step forward for all videos.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    //Move all videos to Next .
                    TileLayoutHelper.ForeachContent<IVideoContent>(m_workspace, videoContent => videoContent.NextEvent());

                    return;
                }
            }

            // Mirrors the previous-event handler, stepping forward instead.
            IVideoContent video = CurrentData as IVideoContent;
            if (video != null)
            {
                video.NextEvent();
            }
        }
    }
}
