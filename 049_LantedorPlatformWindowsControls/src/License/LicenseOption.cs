namespace Lantedor.Platform.Windows.Controls.License
{
    using System;
    using System.Windows;
    using Lantedor.Sentinel.Common.Interfaces.License;

    /// <summary>
    /// This class stores information to show about each license
    /// </summary>
    public sealed class LicenseOption : DependencyObject
    {
        #region Dependency Properties

        /// <summary>
        /// The Feature Ids property.
        /// </summary>
        public static readonly DependencyProperty FeatureGuidProperty = DependencyProperty.Register(
            "FeatureGuid",
            typeof(Guid),
            typeof(LicenseOption));

        /// <summary>
        /// The Granted Result dependency property.
        /// </summary>
        public static readonly DependencyProperty GrantedResultProperty = DependencyProperty.Register(
            "GrantedResult",
            typeof(string),
            typeof(LicenseOption),
            new PropertyMetadata(string.Empty));

        /// <summary>
        /// The is supported dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSupportedProperty =
            DependencyProperty.Register(
            "IsSupported",
            typeof(bool),
            typeof(LicenseOption),
            new UIPropertyMetadata(true));

        /// <summary>
        /// The exceeded license limit dependency property.
        /// </summary>
        public static readonly DependencyProperty LicenseLimitBustedProperty = DependencyProperty.Register(
            "LicenseLimitBusted",
            typeof(bool),
            typeof(LicenseOption),
            new UIPropertyMetadata(false));

        /// <summary>
        /// The meet license limit dependency property.
        /// </summary>
        public static readonly DependencyProperty LicenseLimitReachedProperty = DependencyProperty.Register(
            "LicenseLimitReached",
            typeof(bool),
            typeof(LicenseOption),
            new UIPropertyMetadata(false));

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Gets or sets the current usage count.
        /// </summary>
        public int CurrentUsageCount
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the expiration date.
        /// </summary>
        public DateTime? ExpirationDate
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the granted result text of this <see cref="LicenseOption"/>.
        /// </summary>
        public string GrantedResult
        {
            get { return (string)GetValue(GrantedResultProperty); }
            set { SetValue(GrantedResultProperty, value); }
        }

        /// <summary>
        /// Gets or sets the image for this <see cref="LicenseOption"/>.
        /// </summary>
        /// <value>
        /// The image or empty if no image.
        /// </value>
        public string Image
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is supported for this server.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is supported; otherwise, <c>false</c>.
        /// </value>
        public bool IsSupported
        {
            get { return (bool)GetValue(IsSupportedProperty); }
            set { SetValue(IsSupportedProperty, value); }
        }

        /// <summary>
        /// Gets the license item of this <see cref="LicenseOption"/>.
        /// </summary>
        public TLicenseInfo.LicenseItem LicenseItem { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the license limit of this <see cref="LicenseOption"/> is exceeded.
        /// </summary>
        /// <value>
        ///   <c>true</c> if exceeded; otherwise, <c>false</c>.
        /// </value>
        public bool LicenseLimitBusted
        {
            get { return (bool)this.GetValue(LicenseLimitBustedProperty); }
            set { this.SetValue(LicenseLimitBustedProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the license limit of this <see cref="LicenseOption"/> is reached.
        /// </summary>
        /// <value>
        ///   <c>true</c> if reached; otherwise, <c>false</c>.
        /// </value>
        public bool LicenseLimitReached
        {
            get { return (bool)this.GetValue(LicenseLimitReachedProperty); }
            set { this.SetValue(LicenseLimitReachedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum count.
        /// </summary>
        public int? MaximumCount
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of this <see cref="LicenseOption"/>.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get;
            set;
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Only the numeric constructor gives MaximumCount a value. Boolean, date and selection
        /// options keep it null and ignore usage updates.
        /// </summary>
        private bool IsNumericOption
        {
            get
            {
                return MaximumCount != null;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseOption"/> class with Boolean content.
        /// </summary>
        /// <param name="accessRight">The access right.</param>
        /// <param name="granted">if set to <c>true</c> if granted.</param>
        /// <param name="image">The image.</param>
        /// <param name="isSupported">if set to <c>true</c> if the option is supported by this server.</param>
        public LicenseOption(string accessRight, bool granted, string image, bool isSupported)
        {
            Name = accessRight;
            Image = image;
            GrantedResult = GetGrantedResult(granted);
            MaximumCount = null;
            // -1 means no usage is known yet. GetGrantedResult then shows the limit without a
            // "usage / " prefix.
            CurrentUsageCount = -1;
            IsSupported = isSupported;
            ExpirationDate = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseOption"/> class with Boolean content.
        /// </summary>
        /// <param name="licenseItem">The license item.</param>
        /// <param name="accessRight">The access right.</param>
        /// <param name="granted">if set to <c>true</c> if granted.</param>
        /// <param name="image">The image.</param>
        /// <param name="isSupported">if set to <c>true</c> if the option is supported by this server.</param>
        public LicenseOption(TLicenseInfo.LicenseItem licenseItem, string accessRight, bool granted, string image, bool isSupported)
            : this(licenseItem, accessRight, granted ? Sentinel.Resources.TLanguage.GetString((int)Sentinel.Resources.Sentinel.TID.LicenseGranted) : Sentinel.Resources.TLanguage.GetString((int)Sentinel.Resources.Sentinel.TID.LicenseDeny), image, null, isSupported, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseOption"/> class with date content.
        /// </summary>
        /// <param name="licenseItem">The license item.</param>
        /// <param name="accessRight">The access right.</param>
        /// <param name="expirationDate">The expiration date.</param>
        /// <param name="image">The image.</param>
        /// <param name="isSupported">if set to <c>true</c> if the option is supported by this server.</param>
        public LicenseOption(TLicenseInfo.LicenseItem licenseItem, string accessRight, DateTime expirationDate, string image, bool isSupported)
            : this(licenseItem, accessRight, null, image, null, isSupported, expirationDate)
        {
            // Pads the year to four digits and the month and day to two, for example month 3
            // becomes "03".
            GrantedResult = string.Format("{0:0###}/{1:0#}/{2:0#}", expirationDate.Year, expirationDate.Month, expirationDate.Day);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseOption"/> class with numeric content.
        /// </summary>
        /// <param name="licenseItem">The license item.</param>
        /// <param name="accessRight">The access right.</param>
        /// <param name="count">The count.</param>
        /// <param name="image">The image.</param>
        /// <param name="isSupported">if set to <c>true</c> if the option is supported by this server.</param>
        public LicenseOption(TLicenseInfo.LicenseItem licenseItem, string accessRight, int count, string image, bool isSupported)
            : this(licenseItem, accessRight, string.Empty, image, count, isSupported, null)
        {
            // Usage is not known at construction, so -1 is passed and only the limit text is
            // shown, for example "10", "Unlimited" or the denied text for 0.
            GrantedResult = GetGrantedResult(-1, count);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseOption"/> class with selection content.
        /// </summary>
        /// <param name="licenseItem">The license item.</param>
        /// <param name="accessRight">The access right.</param>
        /// <param name="selection">The selection.</param>
        /// <param name="image">The image.</param>
        /// <param name="isSupported">if set to <c>true</c> if the option is supported by this server.</param>
        public LicenseOption(TLicenseInfo.LicenseItem licenseItem, string accessRight, string selection, string image, bool isSupported)
            : this(licenseItem, accessRight, string.IsNullOrEmpty(selection) ? Sentinel.Resources.TLanguage.GetString((int)Sentinel.Resources.Sentinel.TID.Unlimited) : selection, image, null, isSupported, null)
        {
        }

        private LicenseOption(TLicenseInfo.LicenseItem licenseItem, string accessRight, string grantedResult, string image, int? maximumCount, bool isSupported, DateTime? expirationDate)
        {
            LicenseItem = licenseItem;
            Name = accessRight;
            GrantedResult = grantedResult;
            Image = image;
            MaximumCount = maximumCount;
            CurrentUsageCount = -1;
            IsSupported = isSupported;
            ExpirationDate = expirationDate;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Updates the specified <see cref="LicenseOption"/> instance with the specified usage and max count.
        /// </summary>
        /// <param name="usage">The usage.</param>
        /// <param name="maxCount">The max count.</param>
        public void Update(int usage, int maxCount)
        {
            // Non-numeric options are left untouched, so calling this on them is harmless.
            if (IsNumericOption)
            {
                MaximumCount = maxCount;
                CurrentUsageCount = usage;
                // Both flags are derived from the same values that the color converter checks. The
                // -1 guard keeps an unlimited license from ever counting as exceeded.
                LicenseLimitReached = usage == MaximumCount.Value;
                LicenseLimitBusted = usage > MaximumCount.Value && MaximumCount.Value != -1;
                GrantedResult = GetGrantedResult(usage, maxCount);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the granted result.
        /// </summary>
        /// <param name="granted">if set to <c>true</c> [granted].</param>
        /// <returns></returns>
        private static string GetGrantedResult(bool granted)
        {
            return granted ? Sentinel.Resources.TLanguage.GetString((int)Sentinel.Resources.Sentinel.TID.LicenseGranted) : Sentinel.Resources.TLanguage.GetString((int)Sentinel.Resources.Sentinel.TID.LicenseDeny);
        }

        /// <summary>
        /// Gets the Granted Result.
        /// </summary>
        /// <param name="currentCount">The current count.</param>
        /// <param name="licenseCount">The license count.</param>
        /// <returns></returns>
        private static string GetGrantedResult(int currentCount, int licenseCount)
        {
            var result = string.Empty;

            // -1 means unlimited. 0 counts as denied only while there is no usage, so a usage of 2
            // against 0 shows "2 / 0".
            var isLicenseCountUnlimited = licenseCount == -1;
            var isLicenseCountDenied = licenseCount == 0 && currentCount <= 0;

            // If the client count is not specified, show unlimited, if license is 0, then show that it is denied
            if (isLicenseCountUnlimited)
            {
                result = Sentinel.Resources.TLanguage.GetString((int)Sentinel.Resources.Sentinel.TID.Unlimited);
            }
            else if (isLicenseCountDenied)
            {
                result = Sentinel.Resources.TLanguage.GetString((int)Sentinel.Resources.Sentinel.TID.LicenseDeny);
            }
            else
            {
                result = licenseCount.ToString();
            }

            // Examples: (3, 10) gives "3 / 10", (5, -1) gives "5 / Unlimited", (0, 0) gives the
            // denied text without a prefix, and (-1, 10) gives "10".
            if (!isLicenseCountDenied && (currentCount >= 0))
            {
                result = String.Format("{0} / {1}", currentCount, result);
            }

            return result;
        }
        #endregion
    }
}
