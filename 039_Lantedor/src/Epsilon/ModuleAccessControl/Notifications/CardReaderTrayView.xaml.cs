/*
 * WPF control code-behind that loads its markup in the constructor and keeps a workspace that is
 * passed in later through Initialize.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Notifications {
    using System.Windows.Controls;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;

    /// <summary>
    /// CardReaderTrayView
    /// </summary>
    public partial class CardReaderTrayView : UserControl {

        private IWorkspace m_workspace;

        public CardReaderTrayView() {
            InitializeComponent();
        }

        /// <summary>
        /// Call this after construction; a later call replaces the stored workspace.
        /// </summary>
        public void Initialize(IWorkspace workspace) {
            m_workspace = workspace;
        }
    }
}
