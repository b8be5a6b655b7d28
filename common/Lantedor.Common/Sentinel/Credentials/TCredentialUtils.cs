using Lantedor.AccessControl.Credentials;

// Written from its callers (040's merge methods add a credential's format and code columns): the names a credential
// is shown by. A keypad PIN is of the PIN format and shows its code; another credential shows what it says of itself.
namespace Lantedor.Sentinel.Credentials
{
    public static class TCredentialUtils
    {
        /// <summary>
        /// The credential a credential entity's XML data holds: a keypad PIN is &lt;Keypad Code="..."/&gt;; null for
        /// no data or a credential kind not known here.
        /// </summary>
        public static ICredential BuildFromXml(string xml, Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType expectedType)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            var root = System.Xml.Linq.XElement.Parse(xml);
            return root.Name.LocalName == "Keypad" ? new TKeypad((string)root.Attribute("Code")) : null;
        }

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
