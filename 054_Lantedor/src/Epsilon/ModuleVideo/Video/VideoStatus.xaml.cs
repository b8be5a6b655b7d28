using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Media.Events;
using Lantedor.Media.Platform;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Epsilon.ModuleVideo.Video
{
    /// <summary>
    /// Contains functions to display info such as: Connection status, communication problem, Remote connection problem, tracking errors...
    /// </summary>
    public partial class VideoStatus : IVideoStatusDisplay
    {
        /// <summary>
        /// Identifies the VideoViewer dependency property.
        /// </summary>
        public static readonly DependencyProperty VideoViewerProperty = DependencyProperty.Register("VideoViewer", typeof(VideoViewer), typeof(VideoStatus));

        /// <summary>
        /// Forwards to the message display; the control keeps no copy of its own, so the getter
        /// always reflects the inner control's current value.
        /// </summary>
        public string BlockingMessage
        {
            get
            {
                return m_videoMessageDisplay.BlockingMessage;
            }

            set
            {
                m_videoMessageDisplay.BlockingMessage = value;
            }
        }

        /// <summary>
        /// Forwards to the status display, which owns the stream status area. The other state
        /// properties go to the message display.
        /// </summary>
        public bool CanShowStreamStatus
        {
            get
            {
                return m_videoStatusDisplay.CanShowStreamStatus;
            }

            set
            {
                m_videoStatusDisplay.CanShowStreamStatus = value;
            }
        }

        public bool IsWaiting
        {
            get
            {
                return m_videoMessageDisplay.IsWaiting;
            }

            set
            {
                m_videoMessageDisplay.IsWaiting = value;
            }
        }

        public bool ShowDetailsButton
        {
            get
            {
                return m_videoMessageDisplay.ShowDetailsButton;
            }

            set
            {
                m_videoMessageDisplay.ShowDetailsButton = value;
            }
        }

        /// <summary>
        /// The public name differs from the inner member; it maps to IsReconnectButtonAvailable on
        /// the message display.
        /// </summary>
        public bool ShowReconnect
        {
            get
            {
                return m_videoMessageDisplay.IsReconnectButtonAvailable;
            }

            set
            {
                m_videoMessageDisplay.IsReconnectButtonAvailable = value;
            }
        }

        public SystemErrorInfo SystemError
        {
            get
            {
                return m_videoMessageDisplay.SystemError;
            }

            set
            {
                m_videoMessageDisplay.SystemError = value;
            }
        }

        public string VideoMessage
        {
            get
            {
                return m_videoMessageDisplay.VideoMessage;
            }

            set
            {
                m_videoMessageDisplay.VideoMessage = value;
            }
        }

        /// <summary>
        /// Gets the content info viewer. This control has none.
        /// </summary>
        public IContentInfoViewer ContentInfoViewer
        {
            get
            {
                // Always returns null, so callers of the tile interface must handle a missing
                // content info viewer.
                return null;
            }
        }

        /// <summary>
        /// Gets the list of context menu items.
        /// </summary>
        public System.Collections.Generic.IList<Control> ContextMenuItems
        {
            get
            {
                // Always returns null rather than an empty list, so this control adds no context
                // menu items.
                return null;
            }
        }

        /// <summary>
        /// Gets and sets the video viewer.
        /// </summary>
        internal VideoViewer VideoViewer
        {
            // Stored as a dependency property so that bindings in the control's XAML can reach the
            // viewer. The setter is private, so only Initialize assigns it.
            get { return (VideoViewer)GetValue(VideoViewerProperty); }
            private set { SetValue(VideoViewerProperty, value); }
        }

        /// <summary>
        /// Occurs when user clicks to view the error details.
        /// </summary>
        public event EventHandler ShowDetails
        {
            // The handler is attached directly to the inner display and never wrapped. A handler
            // removed here must be the same delegate that was added, or it stays subscribed on the
            // inner control.
            add { m_videoMessageDisplay.ShowDetails += value; }
            remove { m_videoMessageDisplay.ShowDetails -= value; }
        }

        /// <summary>
        /// Occurs when user clicks to reconnect in case of connection error.
        /// </summary>
        public event EventHandler Reconnect
        {
            add { m_videoMessageDisplay.Reconnect += value; }
            remove { m_videoMessageDisplay.Reconnect -= value; }
        }

        /// <summary>
        /// Initializes a new instance of the VideoStatus class.
        /// </summary>
        public VideoStatus()
        {
            // Both inner displays are created here. Every property, method and event below
            // dereferences them, so none may be used on a subclass before this call runs.
            InitializeComponent();
        }

        /// <summary>
        /// Initializes the user control.
        /// </summary>
        /// <param name="viewer">The video viewer.</param>
        public void Initialize(VideoViewer viewer)
        {
            // Until this runs, VideoViewer is null and the toggle handlers do nothing. A later
            // call replaces the viewer, and passing null turns the toggles off again.
            VideoViewer = viewer;
        }

        /// <summary>
        /// Adds status informatinon.
        /// </summary>
        /// <param name="text">Text to add as status information.</param>
        /// <param name="isStatusInProgress">True if the status has a progress.</param>
        public void AddStatus(string text, bool isStatusInProgress)
        {
            // Sends the status to the stream status area of the status display, not to the message
            // display.
            m_videoStatusDisplay.AddStatus(text, isStatusInProgress);
        }

        /// <summary>
        /// Adds status informatinon.
        /// </summary>
        /// <param name="text">Text to add as status information.</param>
        /// <param name="isStatusInProgress">True if the status has a progress.</param>
        /// <param name="help">Text of the tool tip</param>
        public void AddStatus(string text, bool isStatusInProgress, string help)
        {
            m_videoStatusDisplay.AddStatus(text, isStatusInProgress, help);
        }

        /// <summary>
        /// Clears the messages.
        /// </summary>
        public void ClearMessages()
        {
            m_videoMessageDisplay.ClearMessages();
        }

        /// <summary>
        /// Clears all information in the stream status info area.
        /// </summary>
        public void ClearStatusList()
        {
            m_videoStatusDisplay.ClearStatusList();
        }

        /// <summary>
        /// Shows the error.
        /// </summary>
        /// <param name="title">The title of the error.</param>
        /// <param name="description">The description of the error.</param>
        public void ShowError(string title, string description)
        {
            m_videoMessageDisplay.ShowError(title, description);
        }

        /// <summary>
        /// Shows the error.
        /// </summary>
        /// <param name="errorDetails">Error details object.</param>
        public void ShowError(ErrorDetails errorDetails)
        {
            m_videoMessageDisplay.ShowError(errorDetails);
        }

        /// <summary>
        /// Shows the exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public void ShowException(Exception exception)
        {
            m_videoMessageDisplay.ShowException(exception);
        }

        /// <summary>
        /// Asks the hosting viewer to show or hide the status overlay. The null check lets a toggle
        /// raised before Initialize be ignored instead of throwing.
        /// </summary>
        private void OnToggleStatusExecuted(object sender, EventArgs e)
        {
            if (VideoViewer != null)
            {
                VideoViewer.ToggleStatusOverlay();
            }
        }

        /// <summary>
        /// Asks the hosting viewer to show or hide the redirection status overlay. The null check
        /// works as in the status toggle handler above.
        /// </summary>
        private void OnToggleRedirectionStatusExecuted(object sender, EventArgs e)
        {
            if (VideoViewer != null)
            {
                VideoViewer.ToggleRedirectionStatusOverlay();
            }
        }
    }
}
