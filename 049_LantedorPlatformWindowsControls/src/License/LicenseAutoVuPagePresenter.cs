/*
 * Fills the AutoVu license page with rows built from a TLicenseInfo. The constructor sets the page
 * icon and, in the compact feature set, a different name. SetLicenceOptions overrides
 * OptionsLicensePagePresenter and appends rows to LicenseList, each with a label from TTrademark
 * or TLanguage, a value and an icon URI. Mapping and geocoding rows appear only when their engine
 * value is nonzero, and the Bing expiration row only when one of those engines is Bing. The
 * remaining rows are added whatever their values.
 */
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// Every row is added through LicenseList, so this type holds no state of its own beyond what
    /// the constructor sets.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LicenseAutoVuPagePresenter : OptionsLicensePagePresenter
    {
        /// <summary>
        /// Name is replaced only when FeatureAvailabilityManager reports the compact feature set;
        /// otherwise it is left as it is.
        /// </summary>
        public LicenseAutoVuPagePresenter()
        {
            Icon = ImageProvider.GetImageSource(Images.BrandImage.Image1);

            if (FeatureAvailabilityManager.IsSecurityCenterCompact)
            {
                Name = TLanguage.GetString(4631);
            }
        }

        protected override void SetLicenceOptions(TLicenseInfo licenseInfo)
        {
            // Zero means no mapping engine is licensed, so no row is added. Otherwise the integer
            // is cast to MapEngine and the enum's name becomes the displayed value. An integer
            // that MapEngine does not define displays as the number itself.
            if (licenseInfo.iAutoVuMapping != 0)
            {
                LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.AutoVuMapping, TTrademark.GetString(63), ((TLicenseInfo.MapEngine)licenseInfo.iAutoVuMapping).ToString(), ImageProvider.GetImageUriString(Images.SmallImage.Image346));
            }

            // Same rule as the mapping row, applied to the geocoding engine.
            if (licenseInfo.iAutoVuGeocoding != 0)
            {
                LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.AutoVuGeocoding, TTrademark.GetString(64), ((TLicenseInfo.MapEngine)licenseInfo.iAutoVuGeocoding).ToString(), ImageProvider.GetImageUriString(Images.SmallImage.Image346));
            }

            // The Bing expiration date matters only when Bing serves mapping or geocoding. For
            // example, mapping on another engine with geocoding on Bing still adds this row.
            if (IsBingUsed(licenseInfo))
            {
                LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.BingExpiration, TLanguage.GetString(4606), licenseInfo.bingExpirationDate, ImageProvider.GetImageUriString(Images.SmallImage.Image346));
            }

            // From here on rows are added unconditionally, so a licensed count of zero still gets
            // its own row.
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.XmlImportLicense, TLanguage.GetString(4652), licenseInfo.fXmlImportModule, ImageProvider.GetImageUriString(Images.SmallImage.Image202));
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.AutoVuExternalCapabilities, TTrademark.GetString(68), licenseInfo.iNumAutoVuExternalSystem, ImageProvider.GetImageUriString(Images.SmallImage.Image465));
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.AutoVuFixedSharps, TTrademark.GetString(69), licenseInfo.iNumAutoVuFixedSharp, ImageProvider.GetImageUriString(Images.SmallImage.Image549));
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.AutoVuLawEnforcement, TTrademark.GetString(70), licenseInfo.iNumAutoVuLawEnforcement, ImageProvider.GetImageUriString(Images.SmallImage.Image339));
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.AutoVuCityParkingEnforcement, TTrademark.GetString(71), licenseInfo.iNumAutoVuCityParkingEnforcement, ImageProvider.GetImageUriString(Images.SmallImage.Image339));
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.AutoVuUniversityParkingEnforcement, TTrademark.GetString(72), licenseInfo.iNumAutoVuUniversityParkingEnforcement, ImageProvider.GetImageUriString(Images.SmallImage.Image339));
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.AutoVuPatrollersWithoutLPI, TTrademark.GetString(82), licenseInfo.iNumAutoVuMlpiPatrollers, ImageProvider.GetImageUriString(Images.SmallImage.Image339));
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.AutoVuPatrollersWithLPI, TTrademark.GetString(73), licenseInfo.iNumAutoVuPatrollersWithMapInfo, ImageProvider.GetImageUriString(Images.SmallImage.Image339));
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.AutoVuParkingZones, TTrademark.GetString(119), licenseInfo.iNumAutoVuParkingZones, ImageProvider.GetImageUriString(Images.SmallImage.Image627));
        }

        /// <summary>
        /// True when either engine field equals the integer value of MapEngine.Bing. The fields
        /// store MapEngine values as ints, which is why the enum member is cast rather than the
        /// field.
        /// </summary>
        private bool IsBingUsed(TLicenseInfo licenseInfo)
        {
            return licenseInfo.iAutoVuMapping == (int)TLicenseInfo.MapEngine.Bing ||
                   licenseInfo.iAutoVuGeocoding == (int)TLicenseInfo.MapEngine.Bing;
        }
    }
}
