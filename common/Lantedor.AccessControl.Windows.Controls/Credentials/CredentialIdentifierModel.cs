using Lantedor.AccessControl.Credentials;
using Lantedor.AccessControl.Interfaces.Services;

namespace Lantedor.AccessControl.Windows.Controls.Credentials
{
    /// <summary>The identifier part of a credential being created or edited: the credential read or typed.</summary>
    public class CredentialIdentifierModel
    {
        public CredentialIdentifierModel(ICredential credential)
        {
            CardData = credential;
        }

        public CredentialIdentifierModel(CredentialEntry credentialEntry)
            : this(credentialEntry?.Credential)
        {
            IsNew = credentialEntry == null || credentialEntry.IsNew;
            Entity = credentialEntry == null ? System.Guid.Empty : credentialEntry.Entity;
        }

        /// <summary>True when the identifier is not yet a credential of the system (an entry control read or typed it); false for an existing credential chosen.</summary>
        public bool IsNew { get; } = true;

        /// <summary>The credential the identifier holds; null when none was read or typed.</summary>
        public ICredential CardData { get; }

        public ICredential ToICredential()
        {
            return CardData;
        }

        /// <summary>The existing credential entity the identifier is; empty for a new one.</summary>
        public System.Guid Entity { get; set; }

        /// <summary>The name of <see cref="Entity"/> in a binding or sort path (039's credentials list sorts by it).</summary>
        public static readonly string EntityProperty = nameof(Entity);
    }
}
