/*
 * Shows video stream information in a popup by hosting a control built by the workspace's video
 * service. Initialize must run first: the VideoContent setter only forwards to a control that
 * Initialize created, so content set earlier is dropped. Closing the popup clears the content, and
 * Dispose releases the hosted control.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.VideoSurveillance.Interfaces.Services;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileWidgets
{
    /// <summary>
    /// Popup displaying information about the video stream
    /// </summary>
    [Obfuscation(Exclude = true)]
    public partial class StreamInfoPopup : Popup
    {
        #region Private Fields

        /// <summary>
        /// This stays null until Initialize obtains a control, and becomes null again after
        /// Dispose. Every member checks it for null before using it.
        /// </summary>
        private IVideoInfosCtl m_videoInfosCtl;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Normal constructor
        /// </summary>
        public StreamInfoPopup()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Sets the video content
        /// </summary>
        public IVideoContent VideoContent
        {
            set
            {
                if (m_videoInfosCtl != null)
                {
                    m_videoInfosCtl.VideoContent = value;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Disposes unmanaged resources of this instance
        /// </summary>
        public void Dispose()
        {
            if (m_videoInfosCtl != null)
            {
                m_videoInfosCtl.Dispose();
                // Clearing the field makes a second Dispose call, and any later content set, do
                // nothing.
                m_videoInfosCtl = null;
            }
        }

        /// <summary>
        /// Initialize the view with a workspace
        /// </summary>
        /// <param name="workspace">The workspace</param>
        public void Initialize(IWorkspace workspace)
        {
            var videoService = workspace.Services.Get<IVideoService>();
            if (videoService != null)
            {
                // If the service is missing or returns no control, the popup stays empty and later
                // calls have no effect.
                m_videoInfosCtl = videoService.BuildVideoInfosControl();

                if (m_videoInfosCtl != null)
                {
                    m_videoInfosCtlHost.Content = m_videoInfosCtl;
                    m_videoInfosCtl.Initialize(workspace);
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Content is cleared on close, so VideoContent must be set again before the popup reopens.
        /// </summary>
        private void OnPopupClosed(object sender, System.EventArgs e)
        {
            if (m_videoInfosCtl != null)
            {
                m_videoInfosCtl.VideoContent = null;
            }
        }

        #endregion
    }
}
