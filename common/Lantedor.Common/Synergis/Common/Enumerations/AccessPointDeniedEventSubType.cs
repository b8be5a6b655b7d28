// Written from its caller in 039 (the door credential reader switches on an access denied event's sub type). The numbers
// are not in the checkout: the members are distinct, with the compiler's values.
namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>Why access was denied at an access point (an access denied event's <c>SubType</c>).</summary>
    public enum AccessPointDeniedEventSubType
    {
        CardholderInactive,
        CredentialUnassigned,
        CardholderDisabled,
        CredentialDisabled,
        CredentialExpired,
        UnassignedCredential,
        UnknownCredential,
        InvalidPIN,
    }
}
