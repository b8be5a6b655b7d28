using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>
    /// Defines the state of a Credential.
    /// </summary>
    public enum CredentialState
    {
        /// <summary>
        /// Represents the normal state of a credential.
        /// </summary>
        [EnumerationConverter(CardholderState.Active)]
        Active = 0,

        /// <summary>
        /// The card holder is expired.
        /// </summary>
        [EnumerationConverter(CardholderState.Expired)]
        Expired,

        /// <summary>
        /// The card holder is inactive.
        /// </summary>
        [EnumerationConverter(CardholderState.Inactive)]
        Inactive,

        /// <summary>
        /// The card holder is lost.
        /// </summary>
        [EnumerationConverter(CardholderState.Lost)]
        Lost,

        /// <summary>
        /// The card holder is stole.
        /// </summary>
        [EnumerationConverter(CardholderState.Stolen)]
        Stolen,

        /// <summary>
        /// Indicates a state of pending.
        /// </summary>
        [EnumerationConverter(AccessStatus.Requested)]
        Requested,
    }
}
