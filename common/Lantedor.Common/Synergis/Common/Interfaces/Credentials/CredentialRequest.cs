using System;
using System.Globalization;
using System.Xml.Linq;
using Lantedor.Sentinel.Common.Enumerations;

// Written from its callers (039's card request dialog, card requests list and assign card dialog): a pending request
// for a credential's card to be printed: why, from when, on which badge, and whether the cardholder is told by e-mail.
// A credential keeps it in XML (ToXml, FromXml) until the request is completed or cancelled.
namespace Lantedor.Synergis.Common.Interfaces.Credentials
{
    public class CredentialRequest
    {
        public string Reason { get; set; }

        /// <summary>The date (UTC) the credential becomes active, when ActivationPeriod is UserSpecified.</summary>
        public DateTime ActivationDate { get; set; }

        public CredentialRequestActivationEnum ActivationPeriod { get; set; }

        /// <summary>The badge template the card is to be printed with.</summary>
        public Guid BadgeTemplate { get; set; }

        public bool SendEmailWhenReady { get; set; }

        public string ToXml()
        {
            return new XElement("CredentialRequest",
                new XAttribute("Reason", Reason ?? string.Empty),
                new XAttribute("ActivationDate", ActivationDate.ToString("o", CultureInfo.InvariantCulture)),
                new XAttribute("ActivationPeriod", ActivationPeriod),
                new XAttribute("BadgeTemplate", BadgeTemplate),
                new XAttribute("SendEmailWhenReady", SendEmailWhenReady)).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>The request the XML holds; null for an empty text.</summary>
        public static CredentialRequest FromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            var element = XElement.Parse(xml);
            return new CredentialRequest
            {
                Reason = (string)element.Attribute("Reason"),
                ActivationDate = DateTime.Parse((string)element.Attribute("ActivationDate"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                ActivationPeriod = (CredentialRequestActivationEnum)Enum.Parse(typeof(CredentialRequestActivationEnum), (string)element.Attribute("ActivationPeriod")),
                BadgeTemplate = (Guid)element.Attribute("BadgeTemplate"),
                SendEmailWhenReady = (bool)element.Attribute("SendEmailWhenReady"),
            };
        }
    }
}
