// Written from its callers in 039 (a card request's activation, shown by the card requests dialog).
namespace Lantedor.Sentinel.Common.Enumerations
{
    /// <summary>When the credential of a card request becomes active once it is printed.</summary>
    public enum CredentialRequestActivationEnum
    {
        Now,
        OnDate,
        UserSpecified,
    }
}
