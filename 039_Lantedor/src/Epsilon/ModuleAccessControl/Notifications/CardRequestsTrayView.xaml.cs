/*
 * WPF tray control that opens a modal card-requests dialog on a left mouse click and hands it the
 * workspace stored by Initialize, so Initialize must run before any click.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Notifications {
    using System.Windows.Controls;
    using System.Windows.Input;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Epsilon.ModuleAccessControl.Dialogs;

    /// <summary>
    /// CardRequestsTrayView
    /// </summary>
    public partial class CardRequestsTrayView : UserControl {

        private IWorkspace m_workspace;

        public CardRequestsTrayView() {
            InitializeComponent();
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            using (CardRequestsDlg dialog = new CardRequestsDlg()) {
                dialog.Initialize(m_workspace);
                dialog.ShowDialog();
            }
            // Marking the click handled stops it from routing on to parent elements.
            e.Handled = true;
        }

        public void Initialize(IWorkspace workspace) {
            m_workspace = workspace;
        }
    }
}
