/*
 * Re-raises detections from the CCTV keyboard service as a plain InputDetected event. Initialize
 * stores the workspace and hooks only its Initialized event. The service is looked up and its
 * Detected event subscribed when the workspace reports that it is initialized. Dispose detaches
 * both handlers.
 */
namespace Lantedor.VideoSurveillance.Module.InputListener
{
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.Interfaces.Input;
    using Lantedor.VideoSurveillance.Interfaces.Services;
    using Lantedor.VideoSurveillance.Module.Services;
    using Lantedor.Workspace;
    using Lantedor.Workspace.Commands.InputManagers;
    using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
    using System;
    using System.Windows.Input;

    internal sealed class CctvKeyboardInputListener : IInputListener
    {
        /// <summary>
        /// Stays null until Initialize is called; every helper checks for null, so Dispose before
        /// Initialize does nothing.
        /// </summary>
        private IWorkspace m_workspace;

        /// <summary>
        /// Occurs when a device is detected.
        /// </summary>
        public event EventHandler<EventArgs> InputDetected;

        /// <summary>
        /// Disposes this object.
        /// </summary>
        public void Dispose()
        {
            UnsubscribeWorkspace();
            UnsubscribeCctvKeyboardService();
        }

        /// <summary>
        /// Forwards the detection with EventArgs.Empty, dropping the InputEventArgs detail; the
        /// null check skips raising when no one has subscribed.
        /// </summary>
        private void OnCctvKeyboardServiceDetected(object sender, InputEventArgs e)
        {
            if (InputDetected != null)
            {
                InputDetected(this, EventArgs.Empty);
            }
        }

        private void OnWorkspaceInitialized(object sender, InitializedEventArgs e)
        {
            SubscribeCctvKeyboardService();
        }

        /// <summary>
        /// Initializes this object.
        /// </summary>
        /// <param name="workspace">The current workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;

            SubscribeWorkspace();
        }

        private void SubscribeCctvKeyboardService()
        {
            if (m_workspace != null)
            {
                // The as-cast yields null when the registered service is a different
                // implementation of the interface, and then no handler is attached and
                // InputDetected never fires.
                CctvKeyboardService cctvKeyboardService = m_workspace.Services.Get<ICctvKeyboardService>() as CctvKeyboardService;
                if (cctvKeyboardService != null)
                {
                    cctvKeyboardService.Detected += OnCctvKeyboardServiceDetected;
                }
            }
        }

        private void SubscribeWorkspace()
        {
            if (m_workspace != null)
            {
                m_workspace.Initialized += OnWorkspaceInitialized;
            }
        }

        private void UnsubscribeCctvKeyboardService()
        {
            if (m_workspace != null)
            {
                // The service is looked up again rather than stored, so the handler is removed
                // from whichever instance the workspace returns at dispose time.
                CctvKeyboardService cctvKeyboardService = m_workspace.Services.Get<ICctvKeyboardService>() as CctvKeyboardService;
                if (cctvKeyboardService != null)
                {
                    cctvKeyboardService.Detected -= OnCctvKeyboardServiceDetected;
                }
            }
        }

        private void UnsubscribeWorkspace()
        {
            if (m_workspace != null)
            {
                m_workspace.Initialized -= OnWorkspaceInitialized;
            }
        }
    }
}
