using Lantedor.Synergis.Common.Enumerations;
using System;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A credential (card, PIN, plate) and the cardholder it is assigned to.</summary>
    public interface IBOCredential : IBOEntity, ICustomFieldEntity
    {
        /// <summary>The cardholder the credential is assigned to; Guid.Empty when none.</summary>
        Guid Cardholder { get; set; }
        /// <summary>The credential's id as units know it (its card number in text; 037's activity log keeps it).</summary>
        string UniqueID { get; set; }
        Lantedor.AccessControl.Credentials.ICredential Credential { get; }
        Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType CredentialType { get; set; }
        AccessStatus AccessStatus { get; set; }
        DateTime ActivationDate { get; set; }
        /// <summary>When the credential expires; DateTime.MinValue when it does not (039's pages and 040's reports read it so).</summary>
        DateTime ExpirationDate { get; set; }
        ExpirationMode ExpirationMode { get; set; }
        /// <summary>The credential's card data in its XML form (TCredentialUtils.GetXml).</summary>
        string XmlData { get; set; }

        // Read by 039's credential management page.
        /// <summary>True when the credential's status may be set to active (it is not active).</summary>
        bool CanActivate { get; }
        /// <summary>True when the credential's status may be set to inactive (it is active).</summary>
        bool CanDeactivate { get; }

        // Read and written by 039's credential tabs, badge tab and card dialogs.
        /// <summary>The badge template last printed or shown for the credential; empty for none.</summary>
        Guid LastSelectedBadgeTemplate { get; set; }
        /// <summary>The expiration's length in days, for a credential that expires a number of days after its first use.</summary>
        int ExpirationDuration { get; set; }
        /// <summary>True for a credential that an Active Directory synchronization created.</summary>
        bool IsActiveDirectoryEntity { get; }
        /// <summary>True when the credential's status is set here, not by the Active Directory it comes from.</summary>
        bool ActiveDirectoryOverride { get; set; }

        // Called by 039's card request dialogs.
        /// <summary>Files a request for the credential's card to be printed; it stays pending until completed or cancelled.</summary>
        void RequestCredential(Lantedor.Synergis.Common.Interfaces.Credentials.CredentialRequest request);
        /// <summary>The pending request of the credential; null when it has none.</summary>
        Lantedor.Synergis.Common.Interfaces.Credentials.CredentialRequest GetCredentialRequest();
        /// <summary>Drops the pending request.</summary>
        void CancelCredentialRequest();
        /// <summary>Marks the credential's card as done: its pending request, or the one given (moved from another credential), is closed.</summary>
        void CompleteCredentialRequest(Lantedor.Synergis.Common.Interfaces.Credentials.CredentialRequest request = null);
    }
}
