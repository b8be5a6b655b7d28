// Written from its callers in 054 (snapshots tagged with the camera, time, operator and place).
namespace Lantedor.VideoSurveillance.Common
{
    /// <summary>The image properties a snapshot is tagged with, by their EXIF tag id.</summary>
    public enum MetaProperty
    {
        GpsLatitudeRef = 0x0001,
        GpsLatitude = 0x0002,
        GpsLongitudeRef = 0x0003,
        GpsLongitude = 0x0004,
        Model = 0x0110,
        Software = 0x0131,
        DateTime = 0x0132,
        Artist = 0x013B,
        DateTimeOriginal = 0x9003,
        UserComment = 0x9286,
        /// <summary>The export's audit metadata: a snapshot's user comment holds it (see VideoContent.AddMetadata).</summary>
        G64xAuditMetadata = UserComment,
    }
}
