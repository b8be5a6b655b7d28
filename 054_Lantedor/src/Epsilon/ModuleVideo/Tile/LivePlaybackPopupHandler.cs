/*
 * Shows a small popup on a video tile that offers to switch between live and playback. The handler
 * builds a PlayStatePopup holding a rounded Border around a Button. OpenPopup fills in the text
 * and colour for the viewer's current mode and places the popup over the clicked panel, while
 * PlayStatePopup toggles the mode itself when clicked. Dispose detaches the placement callback and
 * releases the popup.
 */
using System;
using Lantedor.Epsilon.ModuleVideo.Components.TileViewers;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls.Wizards;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Border = System.Windows.Controls.Border;
using Button = System.Windows.Controls.Button;
using StackPanel = System.Windows.Controls.StackPanel;
using Focus = Lantedor.Epsilon.ModuleVideo.Components.TileViewers.Focus;

namespace Lantedor.Epsilon.ModuleVideo.Tile
{
    /// <summary>
    /// Handle the LIVE / PLAYBACK popup of a tile
    /// </summary>
    internal sealed class LivePlaybackPopupHandler : IDisposable
    {
        private TileVideoViewer VideoViewer { get; set; }

        private UIElement ParentElement { get; set; }

        private PlayStatePopup SwitchPopup { get; set; }

        private Button PopupText { get; set; }

        private Border PopupBorder { get; set; }

        #region Construction/Destruction
        /// <summary>
        /// Default constructor for the LivePlaybackPopupHandler ,it is the handle the LIVE / PLAYBACK popup of a tile.
        /// </summary>
        internal LivePlaybackPopupHandler(UIElement parentWindow, TileVideoViewer videoViewer)
        {
            ParentElement = parentWindow;
            VideoViewer = videoViewer;
            // PlayStatePopup uses DirectParentElement to ignore application-window clicks that
            // land on the parent element.
            SwitchPopup = new PlayStatePopup { DirectParentElement = ParentElement, VideoViewer = videoViewer };
            // Must run after SwitchPopup is created, because it attaches the callback and child
            // elements to it.
            InitializePopup();
        }
        #endregion

        internal bool OpenPopup(object sender)
        {
            // A popup that is already open is left as it is, and true is returned.
            var isPopupOpen = SwitchPopup.IsOpen;

            // Opening requires a StackPanel sender and a viewer with video content. Otherwise the
            // method just returns the current open state.
            if (sender is StackPanel panel && VideoViewer?.VideoContent != null && !isPopupOpen)
            {
                // Live mode uses a green background, RGB(0,153,0); any other mode uses
                // RGB(0,153,255).
                if (VideoViewer.VideoContent.VideoMode == VideoMode.Live)
                {
                    PopupText.Content = TLanguage.GetString(3915);
                    PopupBorder.Background = new SolidColorBrush(Color.FromRgb(0, 153, 0));
                }
                else
                {
                    PopupText.Content = TLanguage.GetString(3914);
                    PopupBorder.Background = new SolidColorBrush(Color.FromRgb(0, 153, 255));
                }
                // Example: a panel 300 pixels wide gives the button a minimum width of 200.
                PopupText.MinWidth = panel.ActualWidth * 2 / 3;
                SwitchPopup.PlacementTarget = panel;
                SwitchPopup.IsOpen = true;
                isPopupOpen = true;
            }

            return isPopupOpen;
        }

        #region Private methods

        /// <summary>
        /// Initialize the popup
        /// </summary>
        private void InitializePopup()
        {
            SwitchPopup.CustomPopupPlacementCallback += CustomPopupPlacementCallback;
            // Custom placement is what makes WPF call CustomPopupPlacementCallback.
            SwitchPopup.Placement = PlacementMode.Custom;
            // Lets the Border's rounded corners render without an opaque rectangle behind them.
            SwitchPopup.AllowsTransparency = true;

            PopupText = new Button();

            PopupBorder = new Border();
            PopupBorder.BorderThickness = new Thickness(0);
            PopupBorder.CornerRadius = new CornerRadius(4.0, 4.0, 4.0, 4.0);
            PopupBorder.SnapsToDevicePixels = true;
            PopupBorder.Child = PopupText;

            SwitchPopup.Child = PopupBorder;
        }

        /// <summary>
        /// Custom placement of the icon
        /// </summary>
        public CustomPopupPlacement[] CustomPopupPlacementCallback(Size popupSize, Size targetSize, Point offset)
        {
            // Aligns the popup's right edge with the target's right edge and puts its top 2 pixels
            // above the target's bottom. Example: a 300×200 target and a 120×30 popup give (180,
            // 198).
            var point = new CustomPopupPlacement(new Point(targetSize.Width - popupSize.Width, targetSize.Height - 2), PopupPrimaryAxis.None);

            return new[] { point };
        }
        #endregion

        #region IDisposable Implementing

        /// <summary>
        /// Releases unmanaged and optionally managed resources.
        /// </summary>
        public void Dispose()
        {
            // The null check, together with the reset below, makes every Dispose call after the
            // first do nothing.
            if (SwitchPopup != null)
            {
                SwitchPopup.CustomPopupPlacementCallback -= CustomPopupPlacementCallback;
                SwitchPopup.Dispose();
                SwitchPopup = null;
            }
        }
        #endregion
    }
}
