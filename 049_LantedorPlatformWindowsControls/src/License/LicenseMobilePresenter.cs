/*
 * Supplies the mobility rows of a license page. The constructor sets the page title, and
 * SetLicenceOptions, which the base presenter calls after clearing LicenseList, adds three count
 * rows from the license info.
 */
namespace Lantedor.Platform.Windows.Controls.License
{
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Common.Interfaces.License;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Windows.Data.FeatureManager;
    using Platform = Resources.Provider.Platform;

    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class LicenseMobilePresenter : OptionsLicensePagePresenter
    {
        public LicenseMobilePresenter()
        {
            this.Name = TLanguage.GetString((int)Platform.TID.Mobility);
        }

        #region Overrides of OptionsLicensePagePresenter
        /// <summary>
        /// Row order here is display order. Each LicenseItem key is what UpdateLicenseUsage later
        /// looks up usage for, so it must match the count shown beside it.
        /// </summary>
        protected override void SetLicenceOptions(TLicenseInfo licenseInfo)
        {
            // When the int overload applies, a count of 0 marks the row unsupported and shows it
            // as denied, and -1 shows as unlimited.
            this.LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.RemoteAccClient, TLanguage.GetString((int)Platform.TID.MobileServers), licenseInfo.NumberOfMobileServers, ImageProvider.GetImageUriString((Images.SmallImage)Platform.Image.MobileServer));
            this.LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.MobilityApp, TLanguage.GetString((int)Platform.TID.MobileDevices), licenseInfo.NumberOfMobiles, ImageProvider.GetImageUriString((Images.SmallImage)Platform.Image.Phone));
            this.LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.WebClient, TLanguage.GetString((int)Platform.TID.WebClients), licenseInfo.iNumOfWebClients, ImageProvider.GetImageUriString((Images.SmallImage)Platform.Image.WebClient));
        }
        #endregion
    }
}
