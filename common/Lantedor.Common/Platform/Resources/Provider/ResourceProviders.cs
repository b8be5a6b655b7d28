using Lantedor.Sentinel.Common.Enumerations;

// The platform's resource providers as the licence pages (049 License) use them: string numbers for
// TLanguage.GetString and image enums whose values are the catalogue's small images
// (the callers cast them to Images.SmallImage). Written from those callers.
namespace Lantedor.Platform.Resources.Provider
{
    /// <summary>Strings and images of the platform resource assembly.</summary>
    public static class Platform
    {
        public enum TID
        {
            Omnicast = 30001,
            Mobility,
            MobileServers,
            MobileDevices,
            WebClients,
            PromotionCameras,
            CustomCameras,
            RestrictedCameras,
            EdgeAnalyticsCameras,
            PanoramicCameras,
            DvrInputs,
            AuxiliaryArchivers,
            CctvKeyboards,
            FailoverArchivers,
            Acvision,
            Audio,
            ForensicSearch,
            EdgeRecording,
            CameraBlocking,
            HardwareAccelerationMultipleVendors,
            RtspStreams,
            ArchiverEncryption,
        }

        public enum Image
        {
            None = 0,
            MobileServer = (int)Images.SmallImage.MobileServer,
            Phone = (int)Images.SmallImage.Phone,
            WebClient = (int)Images.SmallImage.WebClient,
        }
    }

    /// <summary>Strings of the product names.</summary>
    public static class Products
    {
        public enum TID
        {
            Camera = 31001,
        }
    }

    /// <summary>The images of the entity and item types.</summary>
    public static class TypesProvider
    {
        public enum Image
        {
            None = 0,
            Archiver = (int)Images.SmallImage.Archiver,
            Camera = (int)Images.SmallImage.Camera,
            Claim = (int)Images.SmallImage.Claim,
            DigitalVideoRecorder = (int)Images.SmallImage.DigitalVideoRecorder,
            EdgeRecording = (int)Images.SmallImage.EdgeRecording,
            ForensicSearch = (int)Images.SmallImage.ForensicSearch,
            KiwiVision = (int)Images.SmallImage.KiwiVision,
            PrivacyFilter = (int)Images.SmallImage.PrivacyFilter,
            SpeakerItem = (int)Images.SmallImage.SpeakerItem,
            ThinClient = (int)Images.SmallImage.ThinClient,
        }
    }

    /// <summary>The images of the device types.</summary>
    public enum DeviceTypeImage
    {
        None = 0,
        EdgeAnalytic = (int)Images.SmallImage.EdgeAnalytic,
    }

    /// <summary>The images of the peripheral item types.</summary>
    public enum ItemType
    {
        None = 0,
        CctvKeyboard = (int)Images.SmallImage.CctvKeyboard,
    }
}
