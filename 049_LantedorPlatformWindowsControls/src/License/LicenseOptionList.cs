namespace Lantedor.Platform.Windows.Controls.License
{
    using System.Collections.ObjectModel;
    using Lantedor.Sentinel.Common.Interfaces.License;

    /// <summary>
    /// This is collection of license options.
    /// </summary>
    public sealed class LicenseOptionList : ObservableCollection<LicenseOption>
    {
        #region Public Methods and Operators

        /// <summary>
        /// Adds the license info.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="granted">if set to <c>true</c> [if client is granted].</param>
        /// <param name="image">The image.</param>
        public void AddLicenseInfo(string name, bool granted, string image)
        {
            // With this overload the supported flag follows the granted flag, so a denied option
            // is drawn gray.
            var option = new LicenseOption(name, granted, image, granted);

            this.Add(option);
        }

        /// <summary>
        /// Adds the license info with a boolean value.
        /// </summary>
        /// <param name="licenseItem">The license item.</param>
        /// <param name="name">The name.</param>
        /// <param name="granted">if set to <c>true</c> [granted].</param>
        /// <param name="image">The image.</param>
        public void AddLicenseInfo(TLicenseInfo.LicenseItem licenseItem, string name, bool granted, string image)
        {
            // Supported equals granted, so a denied entry is shown as unsupported.
            var option = new LicenseOption(licenseItem, name, granted, image, granted);

            this.Add(option);
        }

        /// <summary>
        /// Adds the license info with a date value.
        /// </summary>
        /// <param name="licenseItem">The license item.</param>
        /// <param name="name">The name.</param>
        /// <param name="expirationDate">The expiration date.</param>
        /// <param name="image">The image.</param>
        public void AddLicenseInfo(TLicenseInfo.LicenseItem licenseItem, string name, System.DateTime expirationDate, string image)
        {
            // Date entries are always supported. Their color then depends only on the expiration
            // date.
            var option = new LicenseOption(licenseItem, name, expirationDate, image, true);

            this.Add(option);
        }

        /// <summary>
        /// Adds the license info with a numerical value.
        /// </summary>
        /// <param name="licenseItem">The license item.</param>
        /// <param name="name">The name.</param>
        /// <param name="count">The count.</param>
        /// <param name="image">The image.</param>
        public void AddLicenseInfo(TLicenseInfo.LicenseItem licenseItem, string name, int count, string image)
        {
            // A count of 0 is treated as unsupported, so the row is gray unless usage later
            // exceeds a real limit.
            var option = new LicenseOption(licenseItem, name, count, image, count != 0);

            this.Add(option);
        }

        /// <summary>
        /// Adds the license info with a selection of values.
        /// </summary>
        /// <param name="licenseItem">The license item.</param>
        /// <param name="name">The name.</param>
        /// <param name="selection">The selection.</param>
        /// <param name="image">The image.</param>
        public void AddLicenseInfo(TLicenseInfo.LicenseItem licenseItem, string name, string selection, string image)
        {
            // Selection entries are always supported.
            var option = new LicenseOption(licenseItem, name, selection, image, true);

            this.Add(option);
        }
        #endregion
    }
}
