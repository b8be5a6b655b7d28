/*
 * Code-behind for a camera widget view: a camera button opens a menu above itself, and Initialize
 * attaches five menu buttons to recursive workspace commands for recording, bookmarking and
 * blocking video.
 */
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Lantedor.Platform.Common.Core;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Workspace;
using Lantedor.Epsilon.Common.Interfaces.Commands;
namespace Lantedor.Epsilon.ModuleVideo.TileWidgets
{
    public partial class CameraAreaWidgetExtensionView : UserControl
    {
        #region C'tor
        /// <summary>
        /// C'tor
        /// </summary>
        public CameraAreaWidgetExtensionView()
        {
            InitializeComponent();
            // The menu's bindings resolve against this view, which is why its DataContext is set
            // to the control itself.
            m_menuCamera.DataContext = this;

            // The cast throws if the provider returns an image source that is not a BitmapSource.
            m_imgCamera.Source = EntityImage.RenderRecursiveImage((BitmapSource)ImageProvider.GetImageSource((Images.SmallImage)49));
        }
        #endregion

        #region Event handlers
        private void OnButtonCameraClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // A sender that is not a UIElement gives a null placement target.
            m_menuCamera.PlacementTarget = sender as System.Windows.UIElement;
            m_menuCamera.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
            m_menuCamera.IsOpen = true;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Initialize this extension
        /// </summary>
        /// <param name="workspace">Workspace that will be used</param>
        public void Initialize(IWorkspace workspace)
        {
            // Until this runs, the buttons have no workspace or command attached.
            m_btnStartRecording.Initialize(workspace, WorkspaceCommands.StartRecordingRecursive);
            m_btnStopRecording.Initialize(workspace, WorkspaceCommands.StopRecordingRecursive);
            m_btnAddBookmark.Initialize(workspace, WorkspaceCommands.AddBookmarkRecursive);
            m_btnBlock.Initialize(workspace, WorkspaceCommands.BlockVideoRecursive);
            m_btnUnblock.Initialize(workspace, WorkspaceCommands.UnblockVideoRecursive);
        }
        #endregion
    }
}
