using Lantedor.Synergis.Common.Enumerations;
using System;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A credential (card, PIN, plate) and the cardholder it is assigned to.</summary>
    public interface IBOCredential : IBOEntity, ICustomFieldEntity
    {
        /// <summary>The cardholder the credential is assigned to; Guid.Empty when none (039's pages assign and unassign it).</summary>
        Guid Cardholder { get; set; }
        /// <summary>The credential's id as units know it (its card number in text; 037's activity log keeps it).</summary>
        string UniqueID { get; }
        Lantedor.AccessControl.Credentials.ICredential Credential { get; }
        Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType CredentialType { get; }
        AccessStatus AccessStatus { get; }
        DateTime ActivationDate { get; }
        DateTime? ExpirationDate { get; }
    }
}
