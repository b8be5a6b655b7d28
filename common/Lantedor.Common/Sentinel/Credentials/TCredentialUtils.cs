using Lantedor.AccessControl.Credentials;

// Written from its callers (040's merge methods add a credential's format and code columns): the names a credential
// is shown by. A keypad PIN is of the PIN format and shows its code; another credential shows what it says of itself.
namespace Lantedor.Sentinel.Credentials
{
    public static class TCredentialUtils
    {
        /// <summary>
        /// The credential a credential entity's XML data holds: a keypad PIN is &lt;Keypad Code="..."/&gt;, a licence plate
        /// &lt;LicensePlate Plate="..."/&gt;, a card of a format its &lt;Card&gt; (CardIdentifierBuilder.Serialize); null for no
        /// data or a credential kind not known here.
        /// </summary>
        public static ICredential BuildFromXml(string xml, Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType expectedType)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            var root = System.Xml.Linq.XElement.Parse(xml);
            switch (root.Name.LocalName)
            {
                case "Keypad":
                    return new TKeypad((string)root.Attribute("Code"));
                case "LicensePlate":
                    return new LicensePlateCredential((string)root.Attribute("Plate"));
                case "Card":
                    return CardIdentifierBuilder.Deserialize(xml);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The XML data a credential entity keeps of the credential (039's credential controls and card dialogs): a
        /// keypad PIN, a licence plate and a card of a format in the forms BuildFromXml reads; another credential keeps
        /// its unique id.
        /// </summary>
        public static string GetXml(ICredential credential)
        {
            if (credential == null)
                return string.Empty;
            var card = credential as CardIdentifierBuilder;
            if (card != null)
                return card.Serialize();
            var keypad = credential as TKeypad;
            var plate = credential as LicensePlateCredential;
            var element = keypad != null
                ? new System.Xml.Linq.XElement("Keypad", new System.Xml.Linq.XAttribute("Code", keypad.Code ?? string.Empty))
                : plate != null
                    ? new System.Xml.Linq.XElement("LicensePlate", new System.Xml.Linq.XAttribute("Plate", plate.PlateId ?? string.Empty))
                    : new System.Xml.Linq.XElement("Credential", new System.Xml.Linq.XAttribute("UniqueID", credential.UniqueID ?? string.Empty));
            return element.ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
        }

        public static string GetCredentialFormatName(ICredential credential, CardFormatProvider provider)
        {
            if (credential is TKeypad)
                return CardIdentifierBuilder.PinCardFormatDefinition.Name;
            if (credential is LicensePlateCredential)
                return CardIdentifierBuilder.PlateCardFormatDefinition.Name;
            var card = credential as CardIdentifierBuilder;
            return card != null ? card.Definition.Name : string.Empty;
        }

        public static string GetCredentialCodeName(ICredential credential, CardFormatProvider provider)
        {
            return credential == null ? string.Empty : credential.ToString();
        }
    }
}
