// Written from its callers (the credential management page and the cardholder creator show it to edit one credential):
// the credential editor over CredentialCreatorPresenter. Its XAML was not shipped; this is its plainest working form,
// in code: OK saves the credential (when SaveOnExit) and closes with a positive result, Cancel closes without.
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.AccessControl.Windows.Controls.Credentials;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Credential.Management
{
    public class CredentialCreator : UserControl, IDisposable
    {
        private readonly Button m_ok = new Button { Content = "OK", IsDefault = true };

        public CredentialCreator()
        {
            Presenter = new CredentialCreatorPresenter();
            var cancel = new Button { Content = "Cancel", IsCancel = true };
            m_ok.Click += (sender, e) => Close(true);
            cancel.Click += (sender, e) => Close(false);
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(m_ok);
            panel.Children.Add(cancel);
            Content = panel;
        }

        public CredentialCreatorPresenter Presenter { get; private set; }

        /// <summary>True (the default) when OK saves the credential itself; the cardholder creator saves it with the cardholder.</summary>
        public bool SaveOnExit { get; set; } = true;

        public event EventHandler<CloseEventArgs> Closed;

        public void Initialize(IWorkspace workspace)
        {
            Presenter.Initialize(workspace);
        }

        public void InitializeCredential(CredentialModel credential)
        {
            Presenter.InitializeCredential(credential);
        }

        public void InitializeCredential(Guid credential)
        {
            Presenter.InitializeCredential(credential);
        }

        /// <summary>Edits the credential a reader or an entry control gave (the credential management page's new credential).</summary>
        public void InitializeCredential(Lantedor.AccessControl.Interfaces.Services.CredentialEntry credential)
        {
            Presenter.InitializeCredential(credential);
        }

        public void SetInitialFocus()
        {
            m_ok.Focus();
        }

        /// <summary>Closes the editor; accepting saves first when SaveOnExit, and a failed save keeps it open.</summary>
        public void Close(bool accept)
        {
            if (accept && (!Presenter.IsValid() || (SaveOnExit && !Presenter.SaveEntity())))
                return;
            Closed?.Invoke(this, new CloseEventArgs(accept));
        }

        public void Dispose()
        {
            Closed = null;
            Presenter.Dispose();
        }
    }
}
