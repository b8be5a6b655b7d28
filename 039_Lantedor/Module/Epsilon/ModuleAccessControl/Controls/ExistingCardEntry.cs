// Written from its callers (the credential service registers it as an entry control, the assign card dialog shows it):
// the control in which a credential the system already has, and that no cardholder holds, is chosen. Its XAML was not
// shipped; this is its plainest working form, in code: a list of those credentials, whose choice is the credential.
using System;
using System.Linq;
using System.Windows.Controls;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Entities.Models;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls
{
    [CredentialEntryControl(0, CardEntryControlType.Add)]
    public class ExistingCardEntry : UserControl, ICredentialEntryControl
    {
        private readonly ListBox m_credentials = new ListBox { DisplayMemberPath = "Name" };

        public ExistingCardEntry()
        {
            m_credentials.SelectionChanged += OnSelectionChanged;
            Content = m_credentials;
        }

        public event EventHandler<CredentialEntryEventArgs> CredentialRetrieved;

        public CardEntryControlType OperationMode { get; set; }

        public bool ReadOnlyMode
        {
            get { return !m_credentials.IsEnabled; }
            set { m_credentials.IsEnabled = !value; }
        }

        public bool IsBatchEntryEnabled { get; set; }

        public int BatchCreationMaximum { get; set; }

        public ICardholderModel Cardholder { get; set; }

        /// <summary>Lists the credentials of the Directory that no cardholder holds.</summary>
        public void Initialize(IWorkspace workspace)
        {
            m_credentials.Items.Clear();
            var manager = workspace?.Proxy?.EntityManager;
            if (manager == null)
                return;
            foreach (var credential in manager.GetEntityList(EntityType.Credential)
                .Select(guid => manager.GetEntity<IBOCredential>(guid))
                .Where(credential => credential != null && credential.Cardholder == Guid.Empty))
                m_credentials.Items.Add(credential);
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
            m_credentials.SelectionChanged -= OnSelectionChanged;
            CredentialRetrieved = null;
        }

        /// <summary>The chosen credential is given as the existing entity it is.</summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var credential = m_credentials.SelectedItem as IBOCredential;
            if (credential == null)
                return;
            var entry = new CredentialEntry(credential.Credential) { Entity = credential.EntityGuid, IsNew = false };
            CredentialRetrieved?.Invoke(this, new CredentialEntryEventArgs(entry));
        }
    }
}
