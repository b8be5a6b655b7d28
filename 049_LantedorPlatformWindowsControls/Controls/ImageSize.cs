// Written from its callers in 054 (entity items of the analog monitor tile, the camera association page and the
// camera list): the size of the image an entity item shows.
namespace Lantedor.Platform.Windows.Controls
{
    public enum ImageSize
    {
        PixelSmall,
        ExtraSmall,
        Small,
        Large,
    }
}
