// Written from its caller (the credential service's GetCredentialFromControl): the dialog that shows one credential
// entry control and closes with the credential the control gives. Its XAML was not shipped; this is its plainest
// working form, in code: the control above a Cancel button.
using System.Windows;
using System.Windows.Controls;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    public class CredentialEntryControlDialog : WorkspaceWindow
    {
        private ICredentialEntryControl m_control;

        /// <summary>The credential the control gave; null until it gives one.</summary>
        public CredentialEntry Credential { get; private set; }

        public void Initialize(IWorkspace workspace, ICredentialEntryControl control)
        {
            Initialize(workspace);
            m_control = control;
            m_control.CredentialRetrieved += OnCredentialRetrieved;
            var cancel = new Button { Content = "Cancel", IsCancel = true };
            var panel = new DockPanel();
            DockPanel.SetDock(cancel, Dock.Bottom);
            panel.Children.Add(cancel);
            panel.Children.Add((UIElement)control);
            Content = panel;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        /// <summary>The control gave a credential: the dialog closes with it.</summary>
        private void OnCredentialRetrieved(object sender, CredentialEntryEventArgs e)
        {
            Credential = e.CredentialEntry;
            e.Handled = true;
            DialogResult = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_control != null)
            {
                m_control.CredentialRetrieved -= OnCredentialRetrieved;
                m_control = null;
            }
            base.Dispose(disposing);
        }
    }
}
