// Written from its callers in 042 (the intrusion kit's credential wrapper).
using System;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.DSProxy.BO
{
    /// <summary>The directory proxy's business object of a credential.</summary>
    public abstract class TBOCredential : TBOEntity
    {
        public abstract DateTime ActivationDate { get; set; }
        public abstract DateTime? ExpirationDate { get; set; }
        public abstract AccessStatus AccessStatus { get; set; }
        public abstract CredentialType CredentialType { get; set; }

        /// <summary>The cardholder the credential is assigned to; empty when none.</summary>
        public abstract Guid Cardholder { get; set; }

        /// <summary>The credential's unique code.</summary>
        public abstract string UniqueId { get; set; }

        /// <summary>The credential's format and data, as the format serializes itself.</summary>
        public abstract string Format { get; set; }

        // The names 039 gives the two above.
        public string UniqueID { get { return UniqueId; } set { UniqueId = value; } }
        public string XmlData { get { return Format; } set { Format = value; } }
    }
}
