/*
 * Turns a TLicenseInfo into bindable values for the license overview: identity strings, license
 * expiration text and status, SMA details, and an optional subscription plan. Initialize must
 * supply the workspace before UpdateLicense, which reads its ApplicationType. UpdateLicense copies
 * fields, derives the subscription state, computes the license expiration, and then sets
 * SmaExpiration, whose change callback recomputes the SMA text, validity and status. In
 * ServerAdmin it also starts an asynchronous SMA query. The completion callback posts to the
 * dispatcher and may replace SmaExpiration with the directory's date.
 */
using System;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.License;

namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// Each public property wraps the dependency property of the same name, so bindings are
    /// notified when UpdateLicense or the SMA callbacks assign them.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LicenseOverviewPagePresenter : LicensePagePresenter
    {
        #region Dependency Properties

        public static readonly DependencyProperty CompanyNameValueProperty =
            DependencyProperty.Register(
                "CompanyNameValue",
                typeof (string),
                typeof (LicenseOverviewPagePresenter),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ExpirationStatusValueProperty =
            DependencyProperty.Register(
                "ExpirationStatusValue",
                typeof (ExpirationStatus),
                typeof (LicenseOverviewPagePresenter),
                new PropertyMetadata(default(ExpirationStatus)));

        /// <summary>
        /// Defaults to Valid, and each subscription update resets it to Valid. It becomes Expired
        /// only when the subscription date has passed.
        /// </summary>
        public static readonly DependencyProperty SubscriptionExpirationProperty =
            DependencyProperty.Register(
                "SubscriptionExpiration",
                typeof(ExpirationStatus),
                typeof(LicenseOverviewPagePresenter),
                new PropertyMetadata(ExpirationStatus.Valid));

        public static readonly DependencyProperty ExpirationValueProperty =
            DependencyProperty.Register(
                "ExpirationValue",
                typeof (string),
                typeof (LicenseOverviewPagePresenter),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Cleared on every UpdateLicense and set to true only when the directory query returns an
        /// SMA end date.
        /// </summary>
        public static readonly DependencyProperty IsOnlineSmaProperty =
            DependencyProperty.Register(
                "IsOnlineSma",
                typeof(bool),
                typeof(LicenseOverviewPagePresenter),
                new PropertyMetadata(false));

        /// <summary>
        /// This is the only property with a change callback. Assigning a different date recomputes
        /// the three derived SMA properties. Assigning an equal date raises no callback. DateTime
        /// equality ignores Kind, so a UTC copy with the same ticks counts as unchanged.
        /// </summary>
        public static readonly DependencyProperty SmaExpirationProperty =
            DependencyProperty.Register(
                "SmaExpiration",
                typeof(DateTime),
                typeof(LicenseOverviewPagePresenter),
                new PropertyMetadata(DateTime.MinValue, OnPropertySmaExpirationChanged));

        public static readonly DependencyProperty SmaExpirationStatusValueProperty =
            DependencyProperty.Register(
                "SmaExpirationStatusValue",
                typeof (ExpirationStatus),
                typeof (LicenseOverviewPagePresenter),
                new PropertyMetadata(default(ExpirationStatus)));

        public static readonly DependencyProperty SmaExpirationValidProperty =
            DependencyProperty.Register(
                "SmaExpirationValid",
                typeof(bool),
                typeof(LicenseOverviewPagePresenter),
                new PropertyMetadata(true));

        public static readonly DependencyProperty SmaExpirationValueProperty =
            DependencyProperty.Register(
                "SmaExpirationValue",
                typeof(string),
                typeof(LicenseOverviewPagePresenter),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty SmaNumberProperty =
            DependencyProperty.Register(
                "SmaNumber",
                typeof (string),
                typeof (LicenseOverviewPagePresenter),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty SmaTypeProperty =
            DependencyProperty.Register(
                "SmaType",
                typeof (string),
                typeof (LicenseOverviewPagePresenter),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty PackageNameValueProperty =
            DependencyProperty.Register(
                "PackageNameValue",
                typeof (string),
                typeof (LicenseOverviewPagePresenter),
                new PropertyMetadata(string.Empty));
        
        public static readonly DependencyProperty SystemIdValueProperty =
            DependencyProperty.Register(
                "SystemIdValue",
                typeof (string),
                typeof (LicenseOverviewPagePresenter),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty TechnicalSupportValueProperty =
            DependencyProperty.Register(
                "TechnicalSupportValue",
                typeof (string),
                typeof (LicenseOverviewPagePresenter),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Assigned only when a valid subscription is found and never reset. Without one, it keeps
        /// its earlier value while ShowSubscriptionLicense is false.
        /// </summary>
        public static readonly DependencyProperty CurrentPlanProperty =
            DependencyProperty.Register(
                "CurrentPlan",
                typeof(LicensePlan),
                typeof(LicenseOverviewPagePresenter),
                new PropertyMetadata(default(LicensePlan)));

        public static readonly DependencyProperty SubscriptionExpirationValueProperty =
            DependencyProperty.Register(
                "SubscriptionExpirationValue",
                typeof(string),
                typeof(LicenseOverviewPagePresenter),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ShowSubscriptionLicenseProperty =
            DependencyProperty.Register(
                "ShowSubscriptionLicense",
                typeof(bool),
                typeof(LicenseOverviewPagePresenter),
                new PropertyMetadata(false));

        public static readonly DependencyProperty SubscriptionIsExpiredProperty =
            DependencyProperty.Register(
                "SubscriptionIsExpired",
                typeof(bool),
                typeof(LicenseOverviewPagePresenter),
                new PropertyMetadata(false));

        #endregion

        #region Constants

        /// <summary>
        /// Number of days before the license end date at which GetExpirationStatus switches from
        /// Valid to AboutToExpire.
        /// </summary>
        private const int AboutToExpire = 7;

        #endregion

        #region Fields

        /// <summary>
        /// Fetched from the workspace services on each ServerAdmin update and kept so that the
        /// completion callback can call EndGetSystemSma on the same service.
        /// </summary>
        private ILicensingService m_licensingService;

        #endregion

        #region Properties

        public string CompanyNameValue
        {
            get { return (string) GetValue(CompanyNameValueProperty); }
            set { SetValue(CompanyNameValueProperty, value); }
        }

        public ExpirationStatus ExpirationStatusValue
        {
            get { return (ExpirationStatus) GetValue(ExpirationStatusValueProperty); }
            set { SetValue(ExpirationStatusValueProperty, value); }
        }

        public ExpirationStatus SubscriptionExpiration
        {
            get { return (ExpirationStatus)GetValue(SubscriptionExpirationProperty); }
            set { SetValue(SubscriptionExpirationProperty, value); }
        }

        public string ExpirationValue
        {
            get { return (string) GetValue(ExpirationValueProperty); }
            set { SetValue(ExpirationValueProperty, value); }
        }

        public bool IsOnlineSma
        {
            get { return (bool) GetValue(IsOnlineSmaProperty); }
            set { SetValue(IsOnlineSmaProperty, value); }
        }

        public DateTime SmaExpiration
        {
            get { return (DateTime) GetValue(SmaExpirationProperty); }
            set { SetValue(SmaExpirationProperty, value); }
        }

        public ExpirationStatus SmaExpirationStatusValue
        {
            get { return (ExpirationStatus) GetValue(SmaExpirationStatusValueProperty); }
            set { SetValue(SmaExpirationStatusValueProperty, value); }
        }

        public bool SmaExpirationValid
        {
            get { return (bool) GetValue(SmaExpirationValidProperty); }
            set { SetValue(SmaExpirationValidProperty, value); }
        }

        public string SmaExpirationValue
        {
            get { return (string) GetValue(SmaExpirationValueProperty); }
            set { SetValue(SmaExpirationValueProperty, value); }
        }
        
        public string SmaNumber
        {
            get { return (string) GetValue(SmaNumberProperty); }
            set { SetValue(SmaNumberProperty, value); }
        }

        public string SmaType
        {
            get { return (string) GetValue(SmaTypeProperty); }
            set { SetValue(SmaTypeProperty, value); }
        }

        public string PackageNameValue
        {
            get { return (string) GetValue(PackageNameValueProperty); }
            set { SetValue(PackageNameValueProperty, value); }
        }

        public string SystemIdValue
        {
            get { return (string) GetValue(SystemIdValueProperty); }
            set { SetValue(SystemIdValueProperty, value); }
        }

        public string TechnicalSupportValue
        {
            get { return (string) GetValue(TechnicalSupportValueProperty); }
            set { SetValue(TechnicalSupportValueProperty, value); }
        }

        public LicensePlan CurrentPlan
        {
            get { return (LicensePlan)GetValue(CurrentPlanProperty); }
            set { SetValue(CurrentPlanProperty, value); }
        }

        public bool ShowSubscriptionLicense
        {
            get { return (bool)GetValue(ShowSubscriptionLicenseProperty); }
            set { SetValue(ShowSubscriptionLicenseProperty, value); }
        }

        public string SubscriptionExpirationValue
        {
            get { return (string)GetValue(SubscriptionExpirationValueProperty); }
            set { SetValue(SubscriptionExpirationValueProperty, value); }
        }

        public bool SubscriptionIsExpired
        {
            get { return (bool)GetValue(SubscriptionIsExpiredProperty); }
            set { SetValue(SubscriptionIsExpiredProperty, value); }
        }

        /// <summary>
        /// Set by Initialize. UpdateLicense dereferences it whenever the license data is non-null,
        /// so it must be set first.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        #endregion

        public LicenseOverviewPagePresenter()
        {
            Name = TLanguage.GetString(1133); // Overview
        }

        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>
        /// Null license data leaves every property as it was. Otherwise the steps run in this
        /// order: copy the strings, then the subscription, then the license expiration, then the
        /// SMA.
        /// </summary>
        public override void UpdateLicense(TLicenseInfo licenseInfo)
        {
            if (licenseInfo == null)
            {
                return;
            }

            SystemIdValue = licenseInfo.szSystemID;
            CompanyNameValue = licenseInfo.szCompany;
            TechnicalSupportValue = licenseInfo.szTechnicalSupport;
            PackageNameValue = licenseInfo.szPackageName;
            SmaNumber = licenseInfo.szSmaNumber;
            SmaType = licenseInfo.szSmaType;

            UpdateSubscriptionLicenseInformation(licenseInfo.AdditionalInformation);
            
            // The date is rebuilt from its ticks and marked as UTC without shifting the clock
            // value. GetExpirationDateDescription then converts it to local time for display.
            DateTime dateExpiration = new DateTime(licenseInfo.dateFinish.Ticks, DateTimeKind.Utc);
            ExpirationValue = GetExpirationDateDescription(dateExpiration);
            ExpirationStatusValue = GetExpirationStatus(dateExpiration);

            // IsOnlineSma is cleared before the license's own SMA date is set. The shown date
            // therefore counts as offline until a directory query, if one runs, replaces it.
            IsOnlineSma = false;
            SmaExpiration = new DateTime(licenseInfo.smaExpirationDate.Ticks, DateTimeKind.Utc);

            // Only ServerAdmin queries the directory, and a missing service also skips the query.
            // In those cases the SMA date from the license data stays in place.
            if (Workspace.ApplicationType == ApplicationType.ServerAdmin)
            {
                m_licensingService = Workspace.Services.Get<ILicensingService>();
                if (m_licensingService != null)
                {
                    // Try to update the SMA information by querying the directory.
                    m_licensingService.BeginGetSystemSma(
                        licenseInfo,
                        OnGetSystemSmaCompleted,
                        null);
                }
            }
        }

        /// <summary>
        /// The three subscription properties are reset first, so unusable data leaves
        /// ShowSubscriptionLicense false instead of keeping an earlier subscription. Null or
        /// whitespace text returns right after the reset. A null deserialization result, or one
        /// that IsSubscriptionValid rejects, ends the same way.
        /// </summary>
        private void UpdateSubscriptionLicenseInformation(string additionalInformation)
        {
            ShowSubscriptionLicense = false;
            SubscriptionIsExpired = false;
            SubscriptionExpiration = ExpirationStatus.Valid;

            if (string.IsNullOrWhiteSpace(additionalInformation))
            {
                return;
            }

            XmlSubscriptionInformation subscriptionInformation =
                XmlSubscriptionInformation.Deserialize(additionalInformation);

            if (subscriptionInformation != null &&
                subscriptionInformation.IsSubscriptionValid())
            {
                CurrentPlan = subscriptionInformation.GetPlan();
                // Unlike the license dates, this date is marked as local time. It is compared with
                // DateTime.Now and formatted without any conversion.
                var expiration = new DateTime(subscriptionInformation.GetExpirationDate().Ticks, DateTimeKind.Local);
                var now = DateTime.Now;

                // TimeSpan.Days truncates toward zero: 12 hours remaining gives 0, and 12 hours
                // overdue also gives 0. The expiration < now test separates the two cases. A past
                // date never yields positive Days, so the whole condition holds exactly when
                // expiration < now.
                var days = (expiration - now).Days;
                if(days <= 0 && expiration < now)
                {
                    SubscriptionIsExpired = true;
                    SubscriptionExpiration = ExpirationStatus.Expired;
                }

                SubscriptionExpirationValue = GetSubscriptionExpirationDateDescription(expiration);

                ShowSubscriptionLicense = true;
            }
        }

        /// <summary>
        /// MaxValue, or any date in year 9999, shows the localized never text. For example,
        /// 9999-06-01 shows that text, while 9998-12-31 shows as a short date in the current
        /// culture.
        /// </summary>
        private static string GetSubscriptionExpirationDateDescription(DateTime dateExpiration)
        {
            string description;
            if (dateExpiration.Equals(DateTime.MaxValue) || dateExpiration.Year == 9999)
            {
                description = TLanguage.GetString(1436); // Never
            }
            else
            {
                description = dateExpiration.ToShortDateString();
            }

            return description;
        }

        /// <summary>
        /// MaxValue and MinValue are matched first, so neither reaches ToLocalTime. Any other date
        /// is converted to local time and shown as a short date in the current culture.
        /// </summary>
        private static string GetExpirationDateDescription(DateTime dateExpiration)
        {
            string description;
            if (dateExpiration.Equals(DateTime.MaxValue))
            {
                description = TLanguage.GetString(1436); // Never
            }
            else if (dateExpiration.Equals(DateTime.MinValue))
            {
                description = TLanguage.GetString(4653); // Invalid
            }
            else
            {
                description = dateExpiration.ToLocalTime().ToShortDateString();
            }

            return description;
        }

        /// <summary>
        /// Returns the invalid text for MinValue and otherwise defers to
        /// GetExpirationDateDescription, so a MaxValue SMA date shows as never.
        /// </summary>
        private static string GetSmaExpirationDateDescription(DateTime dateExpiration)
        {
            if (dateExpiration.Equals(DateTime.MinValue))
            {
                return TLanguage.GetString(4653); // Invalid
            }
            return GetExpirationDateDescription(dateExpiration);
        }

        /// <summary>
        /// A past date is Expired, a date within the next seven days is AboutToExpire, and a later
        /// date is Valid. Example: with now at noon on the 10th, an end at noon on the 16th gives a
        /// threshold of noon on the 9th; now is later, so the status is AboutToExpire. An end on
        /// the 18th gives a threshold on the 11th, so the status is Valid.
        /// </summary>
        private static ExpirationStatus GetExpirationStatus(DateTime dateExpiration)
        {
            if (dateExpiration < DateTime.Now)
            {
                return ExpirationStatus.Expired;
            }
            if (DateTime.Now > dateExpiration.AddDays(-AboutToExpire))
            {
                return ExpirationStatus.AboutToExpire;
            }
            return ExpirationStatus.Valid;
        }

        /// <summary>
        /// An expired SMA never yields Expired, and there is no early-warning window: any date not
        /// yet past is Valid.
        /// </summary>
        private static ExpirationStatus GetSmaExpirationStatus(DateTime dateExpiration)
        {
            if (dateExpiration < DateTime.Now)
            {
                // Sma expired.
                return ExpirationStatus.AboutToExpire;
            }

            // The SMA issue is no so critical as the license expiration.
            // system will still work properly.
            return ExpirationStatus.Valid;
        }

        /// <summary>
        /// SmaExpirationValid only checks whether the year is above 1, so MinValue and any other
        /// date in year 1 count as invalid.
        /// </summary>
        private void OnSmaExpirationChanged()
        {
            SmaExpirationValue = GetSmaExpirationDateDescription(SmaExpiration);
            SmaExpirationValid = SmaExpiration.Year > 1;
            SmaExpirationStatusValue = GetSmaExpirationStatus(SmaExpiration);
        }

        /// <summary>
        /// The dependency property metadata requires a static callback. It forwards to the instance
        /// whose SmaExpiration changed and ignores any other object type.
        /// </summary>
        private static void OnPropertySmaExpirationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LicenseOverviewPagePresenter presenter = d as LicenseOverviewPagePresenter;
            if (presenter != null)
            {
                presenter.OnSmaExpirationChanged();
            }
        }

        /// <summary>
        /// The completion callback may run off the UI thread. Dependency properties can only be set
        /// on their owning thread, so the writes are posted to the Dispatcher. A null result, or
        /// one without an EndDate, leaves the license's date in place.
        /// </summary>
        private void OnGetSystemSmaCompleted(IAsyncResult ar)
        {
            var sma = m_licensingService.EndGetSystemSma(ar);

            if (sma != null)
            {
                // If the SMA information has an expiration date, we prefer to show this one.
                if (sma.EndDate.HasValue)
                {
                    Action action = delegate
                        {
                            // SmaExpiration is set before IsOnlineSma, so the change callback has
                            // already refreshed the SMA text and status when the online flag turns
                            // on.
                            SmaExpiration = sma.EndDate.GetValueOrDefault();
                            IsOnlineSma = true;
                        };
                    Dispatcher.BeginInvoke(action);
                }
            }
        }
    }
}
