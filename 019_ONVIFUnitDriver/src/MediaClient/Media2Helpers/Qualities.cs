/*
 * Quality labels whose implicit values run 0 to 8 in declaration order, so reordering changes
 * their numbers.
 */
namespace ONVIFUnitDriver.MediaClient.Media2Helpers
{
    internal enum Qualities
    {
        Flexible,
        HEVC,
        H264,
        MJPEG,
        HighResolution,
        LowResolution,
        HighFramerate,
        LowFramerate,
        MPEG4,
    }
}
