/*
 * Builds the video-surveillance rows of a license page and gives the page its brand icon. The base
 * presenter clears LicenseList and then calls SetLicenceOptions for each non-null license info, so
 * the rows added here, in this order, make up the whole list. Later usage refreshes find each row
 * by its LicenseItem. The page title is replaced only when FeatureAvailabilityManager reports
 * IsSecurityCenterCompact; otherwise Name keeps whatever value it already had.
 */
namespace Lantedor.Platform.Windows.Controls.License
{
    using Lantedor.Platform.Common.Core;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Common.Interfaces.License;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Windows.Data.FeatureManager;
    using Resources.Provider;
    using Platform = Resources.Provider.Platform;

    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class LicenseOmnicastPagePresenter : OptionsLicensePagePresenter
    {
        #region Constructors

        public LicenseOmnicastPagePresenter()
        {
            // The icon is set in every case, unlike Name just below.
            Icon = ImageProvider.GetImageSource(Images.BrandImage.LicenceOmnicast);

            if (FeatureAvailabilityManager.IsSecurityCenterCompact)
            {
                Name = TLanguage.GetString((int)Platform.TID.Omnicast);
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Each call goes through LicenseList.AddLicenseInfo, and the type of the licenseInfo
        /// member passed picks the overload. With an int, 0 marks the row unsupported and denied,
        /// and -1 shows as unlimited. With a bool, the value sets both the granted text and
        /// support. With a string, an empty value shows as unlimited.
        /// </summary>
        protected override void SetLicenceOptions(TLicenseInfo licenseInfo)
        {
            // Example, if this member is a count: with 16 licensed, the row text is "16". After
            // UpdateLicenseUsage reports 20 in use against 16, the text becomes "20 / 16" and the
            // row is flagged as over the limit.
            LicenseList.AddLicenseInfo(
                TLicenseInfo.LicenseItem.Cameras,
                TLanguage.GetString((int)Products.TID.Camera),
                licenseInfo.iNumOfCameras,
                ImageProvider.GetImageUriString((Images.SmallImage)TypesProvider.Image.Camera));

            LicenseList.AddLicenseInfo(
                TLicenseInfo.LicenseItem.PromotionCameras,
                TLanguage.GetString((int)Platform.TID.PromotionCameras),
                licenseInfo.NumberOfPromotionCameras,
                ImageProvider.GetImageUriString((Images.SmallImage)TypesProvider.Image.Camera));

            LicenseList.AddLicenseInfo(
                TLicenseInfo.LicenseItem.CustomCameras,
                TLanguage.GetString((int)Platform.TID.CustomCameras),
                licenseInfo.CustomCameras,
                ImageProvider.GetImageUriString((Images.SmallImage)TypesProvider.Image.Camera));

            LicenseList.AddLicenseInfo(
                TLicenseInfo.LicenseItem.RestrictedCameras,
                TLanguage.GetString((int)Platform.TID.RestrictedCameras),
                licenseInfo.RestrictedCamerasCount,
                ImageProvider.GetImageUriString((Images.SmallImage)TypesProvider.Image.Camera));

            // This row uses a device type image cast to SmallImage rather than a TypesProvider
            // image.
            LicenseList.AddLicenseInfo(
                TLicenseInfo.LicenseItem.EdgeAnalyticsCameras,
                TLanguage.GetString((int)Platform.TID.EdgeAnalyticsCameras),
                licenseInfo.EdgeAnalyticsCameras,
                ImageProvider.GetImageUriString((Images.SmallImage)DeviceTypeImage.EdgeAnalytic));

            LicenseList.AddLicenseInfo(
                TLicenseInfo.LicenseItem.PanoramicCameras,
                TLanguage.GetString((int)Platform.TID.PanoramicCameras),
                licenseInfo.PanoramicCameras,
                ImageProvider.GetImageUriString((Images.SmallImage)TypesProvider.Image.Camera));

            LicenseList.AddLicenseInfo(
                TLicenseInfo.LicenseItem.DVRChanels,
                TLanguage.GetString((int)Platform.TID.DvrInputs),
                licenseInfo.DVRInputs,
                ImageProvider.GetImageUriString((Images.SmallImage)TypesProvider.Image.Camera));

            LicenseList.AddLicenseInfo(
                TLicenseInfo.LicenseItem.AuxiliaryArchivers,
                TLanguage.GetString((int)Platform.TID.AuxiliaryArchivers),
                licenseInfo.AuxiliaryArchivers,
                ImageProvider.GetImageUriString((Images.SmallImage)TypesProvider.Image.DigitalVideoRecorder));

            LicenseList.AddLicenseInfo(
                TLicenseInfo.LicenseItem.CCTVkeyboards,
                TLanguage.GetString((int)Platform.TID.CctvKeyboards),
                licenseInfo.CCTVKeyboards,
                ImageProvider.GetImageUriString((Images.SmallImage)ItemType.CctvKeyboard));

            LicenseList.AddLicenseInfo(
                TLicenseInfo.LicenseItem.FailoverArchivers,
                TLanguage.GetString((int)Platform.TID.FailoverArchivers),
                licenseInfo.FailoverArchivers,
                ImageProvider.GetImageUriString((Images.SmallImage)TypesProvider.Image.Archiver));

            // The row is added only when the module string is neither null, empty nor the literal
            // text {null}. It is then always shown as granted and supported, because the bool
            // overload gets true.
            if (!string.IsNullOrEmpty(licenseInfo.KiwiModule) && licenseInfo.KiwiModule != "{null}")
            {
                LicenseList.AddLicenseInfo(
                    TLicenseInfo.LicenseItem.KiwiVision,
                    TLanguage.GetString((int)Platform.TID.Acvision),
                    true,
                    ImageProvider.GetImageUriString((Images.SmallImage)TypesProvider.Image.KiwiVision));
            }

            LicenseList.AddLicenseInfo(
                TLicenseInfo.LicenseItem.CameraAudio,
                TLanguage.GetString((int)Platform.TID.Audio),
                licenseInfo.CameraAudio,
                ImageProvider.GetImageUriString((Images.SmallImage)TypesProvider.Image.SpeakerItem));

            LicenseList.AddLicenseInfo(
                TLicenseInfo.LicenseItem.ForensicSearch,
                TLanguage.GetString((int)Platform.TID.ForensicSearch),
                licenseInfo.ForensicSearch,
                ImageProvider.GetImageUriString((Images.SmallImage)TypesProvider.Image.ForensicSearch));

            LicenseList.AddLicenseInfo(
                TLicenseInfo.LicenseItem.EdgeRecording,
                TLanguage.GetString((int)Platform.TID.EdgeRecording),
                licenseInfo.EdgeRecording,
                ImageProvider.GetImageUriString((Images.SmallImage)TypesProvider.Image.EdgeRecording));

            LicenseList.AddLicenseInfo(
                TLicenseInfo.LicenseItem.CameraBlocking,
                TLanguage.GetString((int)Platform.TID.CameraBlocking),
                licenseInfo.CameraBlocking,
                ImageProvider.GetImageUriString((Images.SmallImage)TypesProvider.Image.PrivacyFilter));

            // Passing the text through string.Format with no arguments turns doubled braces into
            // single ones. The text must therefore hold no placeholders, or a FormatException is
            // thrown.
            LicenseList.AddLicenseInfo(
                TLicenseInfo.LicenseItem.HardwareAcceleration,
                string.Format(TLanguage.GetString((int)Platform.TID.HardwareAccelerationMultipleVendors), new object[0]),
                licenseInfo.HardwareAcceleration,
                ImageProvider.GetImageUriString((Images.SmallImage)TypesProvider.Image.ThinClient));

            LicenseList.AddLicenseInfo(
                TLicenseInfo.LicenseItem.RtspStreams,
                TLanguage.GetString((int)Platform.TID.RtspStreams),
                licenseInfo.RtspStreams,
                ImageProvider.GetImageUriString((Images.SmallImage)TypesProvider.Image.Camera));

            // Like every row above, this Add raises CollectionChanged. The base presenter then
            // rechecks whether any row is supported and raises LicenseListChanged once per row,
            // not once for the whole batch.
            LicenseList.AddLicenseInfo(
                TLicenseInfo.LicenseItem.ArchiverEncryption,
                TLanguage.GetString((int) Platform.TID.ArchiverEncryption),
                licenseInfo.ArchiverEncryption,
                ImageProvider.GetImageUriString((Images.SmallImage)TypesProvider.Image.Claim));
        }

        #endregion
    }
}
