using System;
using System.Globalization;
using System.Xml.Serialization;
using Lantedor.Sentinel.Common.Interfaces.License;

// The licence information the licence viewer (049 License) reads, written from its callers there.
// All of it describes a licence the Directory holds; nothing here grants anything.
namespace Lantedor.Synergis.Common.Interfaces.License
{
    /// <summary>Where a licence, an SMA or a subscription stands against its end date.</summary>
    public enum ExpirationStatus
    {
        Valid = 0,
        AboutToExpire,
        Expired,
    }

    /// <summary>The subscription plan a licence names (its name as the subscription information gives it).</summary>
    public class LicensePlan
    {
        public LicensePlan(string name)
        {
            Name = name ?? string.Empty;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>The software maintenance agreement of a system as the Directory reports it.</summary>
    public class SmaInformation
    {
        public SmaInformation(DateTime? endDate)
        {
            EndDate = endDate;
        }

        /// <summary>The end of the agreement, or null when the Directory gives none.</summary>
        public DateTime? EndDate { get; private set; }
    }

    /// <summary>The workspace's licensing service: what the Directory knows of the system's licence.</summary>
    public interface ILicensingService
    {
        /// <summary>Starts asking the Directory for the SMA of the system the licence belongs to.</summary>
        IAsyncResult BeginGetSystemSma(TLicenseInfo license, AsyncCallback callback, object state);

        /// <summary>The SMA found, or null when the Directory has none for the system.</summary>
        SmaInformation EndGetSystemSma(IAsyncResult asyncResult);

        /// <summary>The key that identifies this system when a licence is requested for it.</summary>
        string GetValidationKey();

        /// <summary>Gives a licence file's content to the Directory, which validates it; false when it refuses it.</summary>
        bool ApplyLicense(string license);
    }

    /// <summary>
    /// The subscription part of a licence (TLicenseInfo.AdditionalInformation):
    /// &lt;SubscriptionInformation Plan="..." ExpirationDate="yyyy-MM-dd" /&gt;.
    /// </summary>
    [Serializable]
    [XmlRoot("SubscriptionInformation")]
    public class XmlSubscriptionInformation
    {
        [XmlAttribute("Plan")]
        public string Plan { get; set; }

        /// <summary>The end of the subscription as written in the licence (an XML date).</summary>
        [XmlAttribute("ExpirationDate")]
        public string ExpirationDate { get; set; }

        /// <summary>The subscription read from the XML, or null when the XML is not one.</summary>
        public static XmlSubscriptionInformation Deserialize(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }

            try
            {
                return Lantedor.Serialization.XmlHelpers.Deserialize<XmlSubscriptionInformation>(xml);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }

        /// <summary>True when the subscription names a plan and a readable end date.</summary>
        public bool IsSubscriptionValid()
        {
            DateTime date;
            return !string.IsNullOrWhiteSpace(Plan) && TryGetExpirationDate(out date);
        }

        public LicensePlan GetPlan()
        {
            return new LicensePlan(Plan);
        }

        /// <summary>The end of the subscription; DateTime.MinValue when it cannot be read.</summary>
        public DateTime GetExpirationDate()
        {
            DateTime date;
            return TryGetExpirationDate(out date) ? date : DateTime.MinValue;
        }

        private bool TryGetExpirationDate(out DateTime date)
        {
            return DateTime.TryParse(ExpirationDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }
    }
}
