using Lantedor.AccessControl.Credentials;

// Written from its callers (040's merge methods add a credential's format and code columns): the names a credential
// is shown by. A keypad PIN is of the PIN format and shows its code; another credential shows what it says of itself.
namespace Lantedor.Sentinel.Credentials
{
    public static class TCredentialUtils
    {
        public static string GetCredentialFormatName(ICredential credential, CardFormatProvider provider)
        {
            return credential is TKeypad ? CardIdentifierBuilder.PinCardFormatDefinition.Name : string.Empty;
        }

        public static string GetCredentialCodeName(ICredential credential, CardFormatProvider provider)
        {
            return credential == null ? string.Empty : credential.ToString();
        }
    }
}
