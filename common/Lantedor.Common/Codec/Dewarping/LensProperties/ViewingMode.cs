// Written from its callers in 054 (the video content and the digital PTZ views, moved here from the media engine's
// stand-in so that the content contract can name it): how a dewarping lens's picture is viewed. The modes' names
// are not in the checkout.
namespace Lantedor.Codec.Dewarping.LensProperties
{
    public enum ViewingMode
    {
    }
}
