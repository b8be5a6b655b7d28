using System;
using Lantedor.AccessControl.Credentials;

namespace Lantedor.AccessControl.Interfaces.Services
{
    /// <summary>A credential an entry control returned: the credential read, and the entity it already is when known.</summary>
    public class CredentialEntry
    {
        public CredentialEntry(ICredential credential)
        {
            Credential = credential;
            IsNew = true;
        }

        public ICredential Credential { get; }

        /// <summary>The existing credential entity of that identifier; empty for a new one.</summary>
        public Guid Entity { get; set; }

        public bool IsNew { get; set; }

        /// <summary>An existing credential entity, found by the event that named it (039's door credential reader).</summary>
        public CredentialEntry(Guid entity)
        {
            Entity = entity;
        }
    }
}
