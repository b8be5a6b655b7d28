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

        /// <summary>
        /// The XML data a credential entity keeps of the credential (039's credential controls and card dialogs): a
        /// keypad PIN is &lt;Keypad Code="..."/&gt;, as BuildFromXml reads it; another credential keeps its unique id.
        /// </summary>
        public static string GetXml(ICredential credential)
        {
            if (credential == null)
                return string.Empty;
            var keypad = credential as TKeypad;
            var element = keypad != null
                ? new System.Xml.Linq.XElement("Keypad", new System.Xml.Linq.XAttribute("Code", keypad.Code ?? string.Empty))
                : new System.Xml.Linq.XElement("Credential", new System.Xml.Linq.XAttribute("UniqueID", credential.UniqueID ?? string.Empty));
            return element.ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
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
