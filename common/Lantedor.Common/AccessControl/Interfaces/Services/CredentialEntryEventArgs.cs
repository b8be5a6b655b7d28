using System;

namespace Lantedor.AccessControl.Interfaces.Services
{
    /// <summary>Raised by a credential entry control with the credential it read.</summary>
    public class CredentialEntryEventArgs : EventArgs
    {
        public CredentialEntryEventArgs(CredentialEntry credentialEntry)
        {
            CredentialEntry = credentialEntry;
        }

        public CredentialEntry CredentialEntry { get; }

        /// <summary>Set by a handler that took the credential.</summary>
        public bool Handled { get; set; }
    }
}
