/*
 * Shows the SecurityCenter licensing options as a page of rows. The constructor sets the brand
 * icon and, for SecurityCenter Compact installations, replaces the page name with a localized
 * title. When SetLicenceOptions is invoked with a TLicenseInfo, it appends one row to LicenseList
 * per option in the order written, so that order is the display order. Rows mix on/off flags such
 * as macros, threat level and email with counts such as custom fields, federated entities,
 * clients, inputs, outputs and cash registers. Each row pairs a localized label with a small image
 * URI. The intrusion entry is the one row added conditionally.
 */
using System.Reflection;

using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// Licensing view for SecurityCenter (Omnicast / Synergis)
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LicenseSecurityCenterPagePresenter : OptionsLicensePagePresenter
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public LicenseSecurityCenterPagePresenter()
        {
            // Set the icon
            Icon = ImageProvider.GetImageSource(Images.BrandImage.SecurityCenter);

            // Rename the page for SecurityCenter Compact
            if (Synergis.Windows.Data.FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact)
            {
                // The rename happens only when the feature manager reports Compact; otherwise this
                // constructor leaves Name as it was.
                Name = TLanguage.GetString(4634);
            }
        }

        #endregion

        #region Function SetLicenceOptions

        /// <summary>
        /// Update the license list with the SecurityCenter options
        /// </summary>
        /// <param name="licenseInfo"></param>
        protected override void SetLicenceOptions(TLicenseInfo licenseInfo)
        {
            // Macros
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.iMacro, TLanguage.GetString(2036), licenseInfo.fMacro, ImageProvider.GetImageUriString(Images.SmallImage.lm1s));

            // SecurityCenter options
            // Threat level
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.ThreatLevel, TLanguage.GetString(8968), licenseInfo.ThreatLevel, ImageProvider.GetImageUriString(Images.SmallImage.Threat_Level));
            // Remote Security Desk
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.RemoteSecurityDesk, TLanguage.GetString(9027), licenseInfo.RemoteSecurityDesk, ImageProvider.GetImageUriString(Images.SmallImage.Remote_Security_Desk));
            // SecurityCenter Compact
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.SecurityCenterCompact, TLanguage.GetString(12487), licenseInfo.SecurityCenterCompact, ImageProvider.GetImageUriString(Images.SmallImage.databasehost));
            // Intrusion
            if (licenseInfo.iNumOfIntrusionUnits > 0)
            {
                // This overload takes no LicenseItem key, only a label, a fixed true value and an
                // icon, so the row just says intrusion is available. It is added only when
                // iNumOfIntrusionUnits is above zero. The same count is always listed further down
                // as the intrusion panels row. For example, with 3 units both rows appear, while
                // with 0 units only the count row appears and this one is omitted.
                LicenseList.AddLicenseInfo(TLanguage.GetString(5028), true, ImageProvider.GetImageUriString(Images.SmallImage.Intrusion));
            }

            // Email Notification
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.EmailNotification, TLanguage.GetString(1364), licenseInfo.fEmail, ImageProvider.GetImageUriString(Images.SmallImage.Email));

            // Gateway web service
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.WebSDK, TLanguage.GetString(7592), licenseInfo.WebSDK, ImageProvider.GetImageUriString(Images.SmallImage.WebSdk));

            // Media SDK
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.MediaSdk, TLanguage.GetString(12594), licenseInfo.MediaSdk, ImageProvider.GetImageUriString(Images.SmallImage.WebSdk));

            // Plugin SDK
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.PluginSdk, TLanguage.GetString(12595), licenseInfo.PluginSdk, ImageProvider.GetImageUriString(Images.SmallImage.WebSdk));

            // Asset Management
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.AssetManagement, TLanguage.GetString(8122), licenseInfo.AssetManagement, ImageProvider.GetImageUriString(Images.SmallImage.AssetManagement));

            // Custom Fields
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.CustomField, TLanguage.GetString(3746), licenseInfo.iCustomField, ImageProvider.GetImageUriString(Images.SmallImage.Custom_field_list));
            // Federated Entities
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.NumOfFederation, TLanguage.GetString(4727), licenseInfo.iNumOfFederation, ImageProvider.GetImageUriString(Images.SmallImage.Federation));
            // Security Desk
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.NumOfClient, TLanguage.GetString(492), licenseInfo.iNumOfClient, ImageProvider.GetImageUriString(Images.SmallImage.Client));
            // AD FS role limit
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.AdfsRolesCount, TLanguage.GetString(11949), licenseInfo.AdfsRolesCount, ImageProvider.GetImageUriString(Images.SmallImage.Client));
            // Active Directory
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.TDirectory, TLanguage.GetString(3587), licenseInfo.iNumOfActiveDirectories, ImageProvider.GetImageUriString(Images.SmallImage.EntityDTDirectory));
            // Failover directory
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.FailoverDirectories, TLanguage.GetString(8175), licenseInfo.FailoverDirectories, ImageProvider.GetImageUriString(Images.SmallImage.CallActive));
            // Intrusion panels
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.NumOfIntrusionUnits, TLanguage.GetString(5863), licenseInfo.iNumOfIntrusionUnits, ImageProvider.GetImageUriString(Images.SmallImage.Intrusion_Unit));
            // Inputs
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.NumOfInputs, TLanguage.GetString(1438), licenseInfo.iNumOfInputs, ImageProvider.GetImageUriString(Images.SmallImage.Input));
            // Outputs
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.NumOfOutputs, TLanguage.GetString(1439), licenseInfo.iNumOfOutputs, ImageProvider.GetImageUriString(Images.SmallImage.Output));
            // Cash Registers
            LicenseList.AddLicenseInfo(TLicenseInfo.LicenseItem.NumOfCashRegisters, TLanguage.GetString(3279), licenseInfo.iNumOfCashRegisters, ImageProvider.GetImageUriString(Images.SmallImage.AuxiliaryDoor));
        }

        #endregion
    }
}
