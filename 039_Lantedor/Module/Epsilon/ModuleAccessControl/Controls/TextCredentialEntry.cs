// The entry controls in which a credential is typed (PIN, licence plate): their XAML was not shipped; this is their
// plainest working form, in code: one text box, whose text is the credential once Enter is pressed.
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Credentials;
using Lantedor.Synergis.Common.Interfaces.Entities.Models;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls
{
    public abstract class TextCredentialEntry : UserControl, ICredentialEntryControl
    {
        private readonly TextBox m_text = new TextBox();

        protected TextCredentialEntry()
        {
            m_text.KeyDown += OnKeyDown;
            Content = m_text;
        }

        public event EventHandler<CredentialEntryEventArgs> CredentialRetrieved;

        public CardEntryControlType OperationMode { get; set; }

        public bool ReadOnlyMode
        {
            get { return m_text.IsReadOnly; }
            set { m_text.IsReadOnly = value; }
        }

        public bool IsBatchEntryEnabled { get; set; }

        public int BatchCreationMaximum { get; set; }

        public ICardholderModel Cardholder { get; set; }

        public void Initialize(IWorkspace workspace)
        {
        }

        /// <summary>The control keeps no choices between uses.</summary>
        public void LoadUserSettings()
        {
        }

        public void SaveUserSettings()
        {
        }

        public void Dispose()
        {
            m_text.KeyDown -= OnKeyDown;
            CredentialRetrieved = null;
        }

        /// <summary>The credential of the typed text.</summary>
        protected abstract ICredential CreateCredential(string text);

        /// <summary>Enter gives the typed text, without its blanks, as a new credential; an empty text gives none.</summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            var text = m_text.Text.Trim();
            if (e.Key != Key.Enter || ReadOnlyMode || text.Length == 0)
                return;
            CredentialRetrieved?.Invoke(this, new CredentialEntryEventArgs(new CredentialEntry(CreateCredential(text))));
            e.Handled = true;
        }
    }
}
