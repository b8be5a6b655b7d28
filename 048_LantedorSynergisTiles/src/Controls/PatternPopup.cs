namespace Lantedor.Synergis.Tiles.Controls
{
    using System;
    using Epsilon.Common.Interfaces.SharedComponents;
    using Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Windows.Controls;
    using Lantedor.Workspace.SharedComponents;

    /// <summary>
    /// Popup of the patterns gallery.
    /// </summary>
    [SharedComponent("{5259AE3D-A1A2-4c05-9EB4-D0FCC28525E4}", SharedComponentScope.Session)]
    public class PatternPopup : BubblePopup, ISharedComponent, Lantedor.Workspace.IWorkspaceExtension, IDisposable
    {
        #region Private fields

        /// <summary>
        /// Created once in the constructor and reused for every opening. The component is declared
        /// with session scope.
        /// </summary>
        readonly PatternPopupContent m_content;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public PatternPopup()
        {
            m_content = new PatternPopupContent();
            // Lets the content close the popup itself. Dispose removes this handler.
            m_content.CloseNeeded += OnCloseNeeded;

            this.BubbleContent = m_content;

            // Set as soon as the content is in place and never reset.
            this.IsCreated = true;
        }
        #endregion

        #region Destructor
        /// <summary>
        /// Destructor.
        /// </summary>
        public void Dispose()
        {
            m_content.CloseNeeded -= OnCloseNeeded;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The global workspace.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        string ISharedComponent.Name
        {
            get { return "Pattern popup"; }
        }

        /// <summary>
        /// Determine if the popup is created or not.
        /// </summary>
        public bool IsCreated { get; private set; }

        /// <summary>
        /// Determine if the popup is in use or not.
        /// </summary>
        public bool IsInUse { get { return true; } }

        /// <summary>
        /// Type of the component. Same for all instances.
        /// </summary>
        public Guid Type { get { return SharedComponents.PatternPopup; } }

        /// <summary>
        /// Universally unique id.
        /// </summary>
        public Guid UniqueId { get { return new Guid("{E17341A2-09A6-4AEB-99CD-03216F131FA4}"); } }
        #endregion

        #region Events

        /// <summary>
        /// Raised when the IsInUse status changes.
        /// </summary>
        public event EventHandler IsInUseChanged;
        #endregion

        #region Methods

        /// <summary>
        /// Initialize the popup with the given workspace.
        /// </summary>
        /// <param name="workspace">The global workspace.</param>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            // Throws InvalidCastException if the workspace does not also implement the Epsilon
            // IWorkspace.
            this.Workspace = (IWorkspace)workspace;
            if (m_content != null)
            {
                m_content.Initilalize(workspace);
            }
        }

        /// <summary>
        /// Connects the component to a parent.
        /// </summary>
        /// <param name="parent">The new parent.</param>
        public void Connect(System.Windows.UIElement parent)
        {
        }

        /// <summary>
        /// Disconnects the component from its parent.
        /// </summary>
        public void Disconnect()
        {
        }

        public bool IsAvailable
        {
            get { return true; }
        }

        public void SetLayout(ITileLayout layout)
        {
            // Forwarded to the single shared content, so the last layout set is the one shown.
            m_content.Layout = layout;
        }

        private void OnCloseNeeded(object sender, EventArgs e)
        {
            this.IsOpen = false;
        }

        protected override void OnClosed(EventArgs e)
        {
            // The content is notified before the base close handling runs.
            m_content.OnClosed();
            base.OnClosed(e);
        }
        #endregion
    }
}
