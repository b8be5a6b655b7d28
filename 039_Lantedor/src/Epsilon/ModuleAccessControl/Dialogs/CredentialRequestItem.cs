/*
 * Defines one row of the card request list and a converter for its activation column. A
 * CredentialRequestItem is built from a proxy plus a cardholder id and a credential id. At
 * construction it loads the cardholder's name and icon and the credential's request fields into
 * dependency properties; Refresh re-reads the request fields later. The badge template name
 * follows the selected badge through OnSelectedBadgeChanged. RequestActivationToStringConverter
 * turns an activation kind and a date into display text and needs a time zone service, set through
 * Initialize, to format user-specified dates.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Lantedor.AccessControl.Windows.Controls.Credentials;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Credentials;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data.Converters;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    /// <summary>
    /// Represents a card request item.
    /// </summary>
    public class CredentialRequestItem : CredentialRequestData
    {
        #region Dependency Properties

        #region BadgeTemplateName

        /// <summary>
        /// BadgeTemplateName Dependency Property
        /// </summary>
        public static readonly DependencyProperty BadgeTemplateNameProperty =
            DependencyProperty.Register("BadgeTemplateName", typeof(string), typeof(CredentialRequestItem),
                new PropertyMetadata(String.Empty));

        /// <summary>
        /// Gets or sets the badge template name.
        /// </summary>
        public string BadgeTemplateName
        {
            get { return (string)GetValue(BadgeTemplateNameProperty); }
            set { SetValue(BadgeTemplateNameProperty, value); }
        }

        #endregion

        #region CardholderName

        /// <summary>
        /// CardholderName Dependency Property
        /// </summary>
        public static readonly DependencyProperty CardholderNameProperty =
            DependencyProperty.Register("CardholderName", typeof(string), typeof(CredentialRequestItem),
                new PropertyMetadata(String.Empty));

        /// <summary>
        /// Gets or sets the cardholder name.
        /// </summary>
        public string CardholderName
        {
            get { return (string)GetValue(CardholderNameProperty); }
            set { SetValue(CardholderNameProperty, value); }
        }

        #endregion

        #region Icon

        /// <summary>
        /// Icon Dependency Property
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ImageSource), typeof(CredentialRequestItem),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the Icon property. The icon image will depend on the type of cardholder.
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        #endregion

        #region CreationTime

        /// <summary>
        /// CreationTime Dependency Property
        /// </summary>
        public static readonly DependencyProperty CreationTimeProperty =
            DependencyProperty.Register("CreationTime", typeof(DateTime), typeof(CredentialRequestItem),
                new PropertyMetadata(DateTime.MinValue));

        /// <summary>
        /// Gets or sets the CreationTime property.  This dependency property 
        /// indicates the creation time of of the credential.
        /// </summary>
        public DateTime CreationTime
        {
            get { return (DateTime)GetValue(CreationTimeProperty); }
            set { SetValue(CreationTimeProperty, value); }
        }

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the CredentialRequestItem class.
        /// </summary>
        /// <param name="proxy">Proxy to the directory.</param>
        /// <param name="cardholder">The cardholder guid.</param>
        /// <param name="credential">The credential guid.</param>
        public CredentialRequestItem(IDatastoreProxy proxy, Guid cardholder, Guid credential)
        {
            // The proxy and ids are assigned before Initialize because it reads all three; they
            // are readonly, so a row never switches to another credential.
            m_proxy = proxy;
            m_credentialGuid = credential;
            m_cardholderGuid = cardholder;
            Initialize();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Called when the selected badge changes.
        /// </summary>
        protected override void OnSelectedBadgeChanged()
        {
            // Guid.Empty, or a badge the proxy cannot resolve, leaves BadgeTemplateName unchanged;
            // for example, clearing the badge keeps showing the previous template name.
            if (SelectedBadge != Guid.Empty)
            {
                var badge = m_proxy.EntityManager.GetEntity<IBOBadge>(SelectedBadge);
                if (badge != null)
                {
                    BadgeTemplateName = badge.Name;
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initializes the object.
        /// </summary>
        private void Initialize()
        {
            // Both entities must resolve, otherwise the row keeps its defaults: empty name, no
            // icon, and a CreationTime of DateTime.MinValue.
            var cardholder = m_proxy.EntityManager.GetEntity<IBOCardholder>(m_cardholderGuid);
            var credential = m_proxy.EntityManager.GetEntity<IBOCredential>(m_credentialGuid);

            if (cardholder != null && credential != null)
            {
                CardholderName = cardholder.Name;
                // Entities typed Cardholder get the cardholder icon; any other type gets the
                // visitor icon.
                Icon = cardholder.Type == EntityType.Cardholder ? ImageProvider.GetImageSource(Images.SmallImage.CardholderNormal) : ImageProvider.GetImageSource(Images.SmallImage.VisitorNormal);
                var request = credential.GetCredentialRequest();
                // Without a request only the name and icon are set; CreationTime is copied from
                // the credential in this branch alone.
                if (request != null)
                {
                    Reason = request.Reason;
                    ActivationDate = request.ActivationDate;
                    ActivationPeriod = request.ActivationPeriod;
                    // BadgeTemplateName is filled only through OnSelectedBadgeChanged; nothing
                    // here writes it directly.
                    SelectedBadge = request.BadgeTemplate;
                    SendEmailWhenReady = request.SendEmailWhenReady;
                    CreationTime = credential.CreationTime;
                }
            }
        }

        /// <summary>
        /// Called on invalidation to re-read the request fields into this row; name and icon are
        /// not reloaded. It also updates SendEmailWhenReady.
        /// </summary>
        public void Refresh()
        {
            // A credential that no longer resolves, or that has no request, leaves every field as
            // it was; CreationTime is never re-read here.
            var credential = m_proxy.EntityManager.GetEntity<IBOCredential>(m_credentialGuid);
            if (credential != null)
            {
                CredentialRequest request = credential.GetCredentialRequest();
                if (request != null)
                {
                    Reason = request.Reason;
                    ActivationDate = request.ActivationDate;
                    ActivationPeriod = request.ActivationPeriod;
                    SelectedBadge = request.BadgeTemplate;
                    SendEmailWhenReady = request.SendEmailWhenReady;
                }
            }
        }

        #endregion

        #region public Accessors

        /// <summary>
        /// Read-only ids that the dialog uses to match rows against removal and invalidation events
        /// and to open the assign, modify and print dialogs.
        /// </summary>
        public Guid CardholderGuid
        {
            get { return m_cardholderGuid; }
        }

        public Guid CredentialGuid
        {
            get { return m_credentialGuid; }
        }
        #endregion

        #region Data

        private readonly Guid m_cardholderGuid;
        private readonly Guid m_credentialGuid;
        private readonly IDatastoreProxy m_proxy;

        #endregion
    }

    /// <summary>
    /// Multi-value converter for the activation column: values[0] must be a
    /// CredentialRequestActivationEnum and values[1] a DateTime.
    /// </summary>
    public sealed class RequestActivationToStringConverter : IMultiValueConverter
    {
        #region Public methods

        /// <summary>
        /// Must run before user-specified dates are converted; CardRequestsDlg does this for the
        /// instance it finds in its resources.
        /// </summary>
        public void Initialize(ITimeZoneService timeZoneService)
        {
            m_timeZoneService = timeZoneService;
        }

        public object Convert(object[] values, Type targetType,
                              object parameter, System.Globalization.CultureInfo culture)
        {
            // Any other input shape, for example three values or a non-DateTime in the second
            // slot, falls through to the same text as OnDate.
            if (values.Length == 2 &&
                values[0] is CredentialRequestActivationEnum &&
                values[1] is DateTime)
            {
                DateTime dateTime = (DateTime)values[1];

                switch ((CredentialRequestActivationEnum)values[0])
                {
                    case CredentialRequestActivationEnum.OnDate:
                        return TLanguage.GetString(2588);
                    case CredentialRequestActivationEnum.Now:
                        return TLanguage.GetString(8562);
                    // Only this case shows the date, handing it to a new
                    // UtcTimeToLocalStringConverter with the stored time zone service; if
                    // Initialize was never called, that service is null.
                    case CredentialRequestActivationEnum.UserSpecified:
                        var dateConverter = new UtcTimeToLocalStringConverter();
                        dateConverter.TimeZoneService = m_timeZoneService;
                        return dateConverter.Convert(dateTime, targetType, null, culture);
                    default:
                        break;
                }
            }

            // Fallback for enum values not listed above and for inputs of the wrong shape.
            return TLanguage.GetString(2588);
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
                                    object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: the displayed text is never parsed back into an activation kind and
            // date.
            throw new NotSupportedException();
        }

        #endregion

        #region Data
        private ITimeZoneService m_timeZoneService;
        #endregion
    }
}
