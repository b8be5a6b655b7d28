namespace Lantedor.VideoSurveillance.Common.Enumerations
{
    /// <summary>The coding of a video stream. Jpeg is the same value as JPEG.</summary>
    public enum EncodingType
    {
        Unknown = 0,
        JPEG,
        MPEG4Video,
        H264,
        Jpeg = JPEG,
    }
}
