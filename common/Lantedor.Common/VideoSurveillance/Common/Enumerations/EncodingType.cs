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
        // The names 051's file importer uses for the same encodings.
        Mpeg4 = MPEG4Video,
        MotionJpeg = JPEG,
        Undefined = Unknown,
    }
}
