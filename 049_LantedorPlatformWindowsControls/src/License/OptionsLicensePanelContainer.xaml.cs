/*
 * Presenter for the Plan Manager license page. Its constructor sets a large Plan Manager icon and
 * a fixed name. SetLicenceOptions then adds four Plan Manager rows from the given TLicenseInfo to
 * the inherited license list, each sharing the same small plan icon.
 */
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Sentinel.Resources;
using System.Reflection;
using System.Windows;
using BrandImage = Lantedor.Sentinel.Common.Enumerations.Images.BrandImage;
using SmallImage = Lantedor.Sentinel.Common.Enumerations.Images.SmallImage;

namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// This class contains the code to populate the Plan Manager license page.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LicensePlanManagerPagePresenter : OptionsLicensePagePresenter
    {
        #region Public Constructors

        public LicensePlanManagerPagePresenter()
        {
            Icon = ImageProvider.GetImageSource(BrandImage.LargePlanManagerSystemAdministration);
            // The name is a literal string here rather than one looked up through TLanguage.
            Name = @"Plan Manager";
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Rows appear in the order added: basic, advanced map, GIS, then ArcGIS, each passing the
        /// license value unchanged.
        /// </summary>
        protected override void SetLicenceOptions(TLicenseInfo licenseInfo)
        {
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.PlanManagerBasic, TLanguage.GetString(8176), licenseInfo.PlanManagerBasic, ImageProvider.GetImageUriString(SmallImage.PlanSmall));
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.PlanManagerAdvancedMap, TLanguage.GetString(8177), licenseInfo.PlanManagerAdvancedMap, ImageProvider.GetImageUriString(SmallImage.PlanSmall));
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.PlanManagerGIS, TLanguage.GetString(8178), licenseInfo.PlanManagerGIS, ImageProvider.GetImageUriString(SmallImage.PlanSmall));
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.PlanManagerArcGIS, TLanguage.GetString(13396), licenseInfo.PlanManagerArcGIS, ImageProvider.GetImageUriString(SmallImage.PlanSmall));
        }
        #endregion
    }
}
