namespace Lantedor.Platform.Windows.Controls.License
{
    using System.Collections.Specialized;
    using System.Windows;
    using Lantedor.Sentinel.Common.Interfaces.License;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

    /// <summary>
    /// Presenter for the License page. 
    /// </summary>
    public abstract class OptionsLicensePagePresenter : LicensePagePresenter
    {
        #region Dependency Properties

        /// <summary>
        /// The license list exceed limit property.
        /// </summary>
        public static readonly DependencyProperty IsLicenseLimitBustedProperty = DependencyProperty.Register(
            "IsLicenseLimitReached",
            typeof(bool),
            typeof(OptionsLicensePagePresenter),
            new UIPropertyMetadata(false, OnIsLicenseLimitBustedPropertyChanged));

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when the is license limit busted value has changed
        /// </summary>
        public event System.EventHandler<EventArgs<bool>> LicenseLimitBustedChanged;

        /// <summary>
        /// Occurs when the licence list changes.
        /// </summary>
        public virtual event NotifyCollectionChangedEventHandler LicenseListChanged;

        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="OptionsLicensePagePresenter" /> class.
        /// </summary>
        protected OptionsLicensePagePresenter()
        {
            this.LicenseList = new LicenseOptionList();
            // The list is subscribed once here and kept for the presenter's lifetime. Clear and
            // every Add pass through OnLicenseListCollectionChanged.
            this.LicenseList.CollectionChanged += this.OnLicenseListCollectionChanged;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the is license limit busted.
        /// </summary>
        /// <value>The is license limit busted.</value>
        public bool IsLicenseLimitBusted
        {
            get { return (bool)this.GetValue(IsLicenseLimitBustedProperty); }
            set { this.SetValue(IsLicenseLimitBustedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the license list.
        /// </summary>
        public LicenseOptionList LicenseList
        {
            get;
            set;
        }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Updates the <see cref="OptionsLicensePagePresenter"/> instance with the specified license.
        /// </summary>
        /// <param name="licenseInfo">The license info.</param>
        public override void UpdateLicense(TLicenseInfo licenseInfo)
        {
            this.ExtractLicenseInfo(licenseInfo);
        }

        /// <summary>
        /// Updates the license usage.
        /// </summary>
        /// <param name="config">The config.</param>
        public override void UpdateLicenseUsage(IBOSystemConfiguration config)
        {
            var licenseLimitBusted = false;

            foreach (LicenseOption licenseOption in LicenseList)
            {
                // A usage of -1 means no usage is reported. That option keeps its earlier values
                // and does not affect the busted flag.
                int count = config.GetLicenseItemUsage(licenseOption.LicenseItem);
                int maxCount = config.GetLicenseItemMaxUsage(licenseOption.LicenseItem);

                if (count != -1)
                {
                    licenseOption.Update(count, maxCount);

                    // Uses the same rule as LicenseOption.Update: over a limit that is not -1
                    // (unlimited).
                    if (count > maxCount && maxCount != -1)
                    {
                        licenseLimitBusted = true;
                    }
                }
            }

            // Set once after the loop, so LicenseLimitBustedChanged fires at most once per call
            // and only when the value changes.
            this.IsLicenseLimitBusted = licenseLimitBusted;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Extracts the license info.
        /// </summary>
        /// <param name="licenseInfo">The license info.</param>
        private void ExtractLicenseInfo(TLicenseInfo licenseInfo)
        {
            // A null license leaves the current rows in place instead of clearing them.
            if (licenseInfo == null)
            {
                return;
            }

            // Clearing first keeps rows from being duplicated when a license is applied again.
            this.LicenseList.Clear();
            this.SetLicenceOptions(licenseInfo);
        }

        /// <summary>
        /// Sets the licence options.
        /// </summary>
        /// <param name="licenseInfo">The license info.</param>
        protected abstract void SetLicenceOptions(TLicenseInfo licenseInfo);

        /// <summary>
        /// Raises the LicenseLimitBustedChanged event when the property changes.
        /// </summary>
        /// <param name="d">The DependencyObject.</param>
        /// <param name="e">The DependencyPropertyChanged event arguments.</param>
        private static void OnIsLicenseLimitBustedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as OptionsLicensePagePresenter;

            if (presenter != null)
            {
                presenter.OnIsLicenseLimitBustedPropertyChanged(e);
            }
        }

        /// <summary>
        /// Raises the LicenseLimitBustedChanged event when the property changes.
        /// </summary>
        /// <param name="e">The DependencyPropertyChanged event arguments.</param>
        private void OnIsLicenseLimitBustedPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (this.LicenseLimitBustedChanged != null)
            {
                this.LicenseLimitBustedChanged(this, new EventArgs<bool>((bool)e.NewValue));
            }
        }

        /// <summary>
        /// Called when the LicenseList change.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnLicenseListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // check if one of the license option is supported by the server.
            bool supported = false;
            // An empty list yields false. The loop stops at the first supported option.
            foreach (var license in LicenseList)
            {
                supported |= license.IsSupported;
                if (supported)
                {
                    break;
                }
            }

            IsContainingSupportedLicenses = supported;

            // Listeners are raised after IsContainingSupportedLicenses is updated, so they see the
            // new value.
            if (this.LicenseListChanged != null)
            {
                this.LicenseListChanged(this, e);
            }
        }
        #endregion
    }
}
