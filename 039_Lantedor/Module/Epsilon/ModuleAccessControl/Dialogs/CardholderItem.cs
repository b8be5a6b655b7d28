// Written from its caller, AssignCardDlg: one cardholder of the list the dialog assigns cards to, in turn.
using System;
using System.ComponentModel;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    public sealed class CardholderItem : INotifyPropertyChanged
    {
        private CredentialAssignState m_cardAssignState;
        private CredentialEntry m_credential;
        private string m_errorMessage;

        /// <summary>
        /// Guid and Name are read once here, so later changes to the cardholder are not reflected.
        /// </summary>
        public CardholderItem(IDatastoreProxy proxy, IBOCardholder cardholder)
        {
            Guid = cardholder.EntityGuid;
            Name = cardholder.Name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid Guid { get; private set; }

        public string Name { get; private set; }

        public CredentialAssignState CardAssignState
        {
            get { return m_cardAssignState; }
            // Raises PropertyChanged on every set, even when the value is unchanged.
            set { m_cardAssignState = value; OnPropertyChanged("CardAssignState"); }
        }

        /// <summary>The card read for the cardholder; once set, the cardholder has it assigned.</summary>
        public CredentialEntry Credential
        {
            get { return m_credential; }
            set
            {
                m_credential = value;
                OnPropertyChanged("Credential");
                // Setting the credential also sets the state, after its own notification: non-null
                // gives Assigned and null gives None, replacing whatever state was set before.
                CardAssignState = value != null ? CredentialAssignState.Assigned : CredentialAssignState.None;
            }
        }

        public string ErrorMessage
        {
            get { return m_errorMessage; }
            set { m_errorMessage = value; OnPropertyChanged("ErrorMessage"); }
        }

        /// <summary>
        /// List controls show the cardholder by its name.
        /// </summary>
        public override string ToString() => Name;

        /// <summary>
        /// Property names are passed as strings, so renaming a property means changing the matching
        /// string too.
        /// </summary>
        private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
