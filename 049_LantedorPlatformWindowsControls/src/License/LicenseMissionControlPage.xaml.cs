/*
 * Defines the Mission Control license page and its presenter. The page creates its presenter
 * before InitializeComponent, so the XAML can bind to it as it loads. The presenter sets its icon
 * and, on Security Center compact, replaces its name with a localized string. When handed a
 * TLicenseInfo through SetLicenceOptions, it fills the inherited license list with Mission Control
 * entries.
 */
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using BrandImage = Lantedor.Sentinel.Common.Enumerations.Images.BrandImage;

namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// This class presents MC license pages.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class LicenseMissionControlPage : OptionsLicensePage
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public LicenseMissionControlPage()
        {
            // The presenter has to exist before InitializeComponent loads the XAML, so that
            // bindings to it resolve at load time.
            PreInitializeComponent();
            InitializeComponent();
        }
        private void PreInitializeComponent()
        {
            Presenter = new LicenseMissionControlPagePresenter();
        }

        #endregion
    }

    /// <summary>
    /// This class contains the code to populate the MC license page.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LicenseMissionControlPagePresenter : OptionsLicensePagePresenter
    {
        #region Public Constructors

        /// <summary>
        /// Constructor for the LicenseMissionControlPagePresenter class.
        /// </summary>
        public LicenseMissionControlPagePresenter()
        {
            Icon = ImageProvider.GetImageSource(BrandImage.LargeMissionControlSystemAdministration);
            // On other editions the name set by the base presenter is kept.
            if (FeatureAvailabilityManager.IsSecurityCenterCompact)
            {
                Name = TLanguage.GetString(12420);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Adds eleven rows in the order written, each with a localized label, the license value
        /// and the same small Mission Control icon.
        /// </summary>
        protected override void SetLicenceOptions(TLicenseInfo licenseInfo)
        {
            // This row passes a boolean rather than the count, so any nonzero number of incident
            // managers, e.g. 3, is shown as available.
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.NumberOfIncidentManagers, TLanguage.GetString(12420), licenseInfo.NumberOfIncidentManagers != 0, ImageProvider.GetImageUriString(BrandImage.SmallMissionControl));
            // The remaining rows pass the license values unchanged, whether they are counts or
            // on/off features.
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.NumberOfMCDataPoints, TLanguage.GetString(13594), licenseInfo.NumberOfMCDataPoints, ImageProvider.GetImageUriString(BrandImage.SmallMissionControl));
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.NumberOfMCOperatorConnections, TLanguage.GetString(13595), licenseInfo.NumberOfMCOperatorConnections, ImageProvider.GetImageUriString(BrandImage.SmallMissionControl));
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.NumberOfMCIncidentTypes, TLanguage.GetString(13596), licenseInfo.NumberOfMCIncidentTypes, ImageProvider.GetImageUriString(BrandImage.SmallMissionControl));
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.MissionControlDynamicDocumentManagement, TLanguage.GetString(13607), licenseInfo.MissionControlDynamicDocumentManagement, ImageProvider.GetImageUriString(BrandImage.SmallMissionControl));
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.NumberOfMCDynamicDocuments, TLanguage.GetString(13597), licenseInfo.NumberOfMCDynamicDocuments, ImageProvider.GetImageUriString(BrandImage.SmallMissionControl));
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.MissionControlIncidentExport, TLanguage.GetString(13598), licenseInfo.MissionControlIncidentExport, ImageProvider.GetImageUriString(BrandImage.SmallMissionControl));
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.MissionControlRulesEngine, TLanguage.GetString(13599), licenseInfo.MissionControlRulesEngine, ImageProvider.GetImageUriString(BrandImage.SmallMissionControl));
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.NumberOfMCWorkflows, TLanguage.GetString(13600), licenseInfo.NumberOfMCWorkflows, ImageProvider.GetImageUriString(BrandImage.SmallMissionControl));
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.MissionControlIncidentLinking, TLanguage.GetString(13601), licenseInfo.MissionControlIncidentLinking, ImageProvider.GetImageUriString(BrandImage.SmallMissionControl));
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.NumberOfMCOperatingProcedures, TLanguage.GetString(13602), licenseInfo.NumberOfMCOperatingProcedures, ImageProvider.GetImageUriString(BrandImage.SmallMissionControl));
        }
        #endregion
    }
}
