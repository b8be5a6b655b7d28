/*
 * Shows the Synergis access-control licensing options as a page of rows, following the same
 * pattern as the SecurityCenter presenter. The constructor sets the Synergis brand icon and
 * renames the page for Compact installations. SetLicenceOptions appends rows to LicenseList in the
 * order written. The first row is derived rather than read directly: cardholder restriction shows
 * as enabled whenever the cardholder count is above zero. The last two rows build their labels by
 * filling one shared localized template with a second string.
 */
using System.Reflection;

using Lantedor.Platform.Resources.Provider;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// Licensing view for Synergis
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LicenseSynergisPagePresenter : OptionsLicensePagePresenter
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public LicenseSynergisPagePresenter()
        {
            Icon = ImageProvider.GetImageSource(Images.BrandImage.Synergis);
            // This reads the same static Compact flag as the SecurityCenter presenter, but applies
            // a different localized title.
            if (Synergis.Windows.Data.FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact)
            {
                Name = TLanguage.GetString(4633);
            }
        }

        #endregion

        #region Function SetLicenceOptions

        /// <summary>
        /// Update the license list with the Synergis options
        /// </summary>
        protected override void SetLicenceOptions(TLicenseInfo licenseInfo)
        {
            //Update the Restrict Cardholders according to the licenses available on this server
            LicenseList.AddLicenseInfo(TLanguage.GetString(8572), licenseInfo.iNumOfCardholders > 0, ImageProvider.GetImageUriString(Images.SmallImage.pc9s));
            // CSV import
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.CSVImport, TLanguage.GetString(1932), licenseInfo.fCSVImport, ImageProvider.GetImageUriString(Images.SmallImage.info));
            // Antipassback
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.Antipassback, TLanguage.GetString(1361), licenseInfo.fAntipassback, ImageProvider.GetImageUriString(Images.SmallImage.nepas));
            // People counting
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.PeopleCounting, TLanguage.GetString(1366), licenseInfo.fPeopleCounting, ImageProvider.GetImageUriString(Images.SmallImage.nepas));
            // Card Printing
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.CardPrinter, TLanguage.GetString(2184), licenseInfo.fBadge, ImageProvider.GetImageUriString(Images.SmallImage.printer));
            // USB Reader
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.UsbReader, TLanguage.GetString(2396), licenseInfo.fUSBReader, ImageProvider.GetImageUriString(Images.SmallImage.usbReader));
            // Smart Card Encoding
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.SmartCardEncoding, TLanguage.GetString(13463), licenseInfo.SmartCardEncoding, ImageProvider.GetImageUriString(Images.SmallImage.printer));
            // Visitors
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.Visitors, TLanguage.GetString(4513), licenseInfo.fVisitors, ImageProvider.GetImageUriString(Images.SmallImage.pv9s));

            // Cardholders
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.NumOfCardholders, TLanguage.GetString(1356), licenseInfo.iNumOfCardholders, ImageProvider.GetImageUriString(Images.SmallImage.personnal));
            // Readers
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.NumOfReaders, TLanguage.GetString(425), licenseInfo.iNumOfReaders, ImageProvider.GetImageUriString(Images.SmallImage.reader));
            // Controller
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.NumOfControllers, string.Format(TLanguage.GetString(1358), TTrademark.GetString(27)), licenseInfo.iNumOfController, ImageProvider.GetImageUriString(Images.SmallImage.usbHardware));
            // The label reuses the template from the controllers row, but fills it with a
            // localized word instead of a trademark string. string.Format throws FormatException
            // if the template refers to an argument index above 0, because only one argument is
            // supplied.
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.EntitySyncronizers, string.Format(TLanguage.GetString(1358), TLanguage.GetString(7848)), licenseInfo.EntitySyncronizers, ImageProvider.GetImageUriString(Images.SmallImage.lock_24));
        }

        #endregion
    }
}
