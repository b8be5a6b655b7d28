/*
 * Kinds of token, numbered 0 to 3 in declaration order.
 */
namespace ONVIFUnitDriver.MediaClient.Media2Helpers
{
    public enum TokenType
    {
        VideoEncoderConfiguration,
        VideoSource,
        VideoSourceConfiguration,
        Profile,
    }
}
