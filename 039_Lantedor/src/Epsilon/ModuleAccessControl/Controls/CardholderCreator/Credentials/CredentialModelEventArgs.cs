namespace Lantedor.Epsilon.ModuleAccessControl.Controls.CardholderCreator.Credentials
{
    using Lantedor.AccessControl.Windows.Controls.Credentials;
    using System;
    using System.Reflection;

    /// <summary>
    /// Event arguments when needing to create a new CredentialModelEntity.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CredentialModelEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the entity.
        /// </summary>
        public CredentialModel NewCredentialEntity { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialModelEventArgs"/> class.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        internal CredentialModelEventArgs(CredentialModel newValue)
        {
            // Stored without a null check; handlers receive whatever model the raiser passed.
            NewCredentialEntity = newValue;
        }
    }
}
