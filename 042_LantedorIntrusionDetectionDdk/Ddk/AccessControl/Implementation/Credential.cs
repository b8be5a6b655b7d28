/*
 * Presents a directory credential payload as an ICredential by translating between the public
 * enumerations and the payload's internal ones through EnumerationConverter. State is stored only
 * as the payload's access status, and the getter works backwards to find a state. The credential
 * type converts in one step. The format lives on the payload as serialized text that is parsed
 * again on every read.
 */
using System;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Synergis.Common.Enumerations;
using InternalCredentialType = Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl.Implementation
{
    /// <summary>A credential of the directory.</summary>
    internal class Credential : Entity<TBOCredential>, ICredential
    {
        public Credential(TBOCredential payload, EntityManager manager) : base(payload, manager, typeof(ICredential))
        {
        }

        /// <summary>
        /// A credential state names a cardholder state, which names the access status (or names the access
        /// status itself); the state shown is the first whose chain ends at the payload's status.
        /// </summary>
        public CredentialState State
        {
            get
            {
                // Enum.GetValues returns the values sorted by their numeric value, so when several
                // states reduce to the same access status, the lowest-valued one is reported.
                foreach (CredentialState state in Enum.GetValues(typeof(CredentialState)))
                {
                    if (ToAccessStatus(state) == Payload.AccessStatus)
                        return state;
                }
                // An access status that no state reduces to reads as the enum's zero value.
                return default(CredentialState);
            }
            set => Payload.AccessStatus = ToAccessStatus(value);
        }

        public CredentialType CredentialType
        {
            get
            {
                CredentialType type;
                // The success flag of TryConvertFromInternal is not checked, so the returned type
                // is whatever the call left in the out parameter.
                EnumerationConverter.TryConvertFromInternal(Payload.CredentialType, out type);
                return type;
            }
            set => Payload.CredentialType = (InternalCredentialType)EnumerationConverter.ConvertToInternal(value);
        }

        public ICredentialFormat Format
        {
            get => CredentialFormat.Deserialize(Payload.Format);
            // A null format is stored as null, and Deserialize turns that back into null.
            set => Payload.Format = value?.Serialize();
        }

        public Guid Cardholder { get => Payload.Cardholder; set => Payload.Cardholder = value; }
        public string UniqueId { get => Payload.UniqueId; set => Payload.UniqueId = value; }
        public DateTime? ExpirationDate { get => Payload.ExpirationDate; set => Payload.ExpirationDate = value; }

        private static AccessStatus ToAccessStatus(Enum value)
        {
            object converted = value;
            // Each pass converts one level of enum to its internal counterpart until an
            // AccessStatus appears. An AccessStatus passed in returns with no pass, and a
            // credential state that names a cardholder state takes two passes. A chain that never
            // reaches an AccessStatus keeps looping for as long as conversions succeed.
            while (!(converted is AccessStatus))
                converted = EnumerationConverter.ConvertToInternal((Enum)converted);
            return (AccessStatus)converted;
        }
    }
}
