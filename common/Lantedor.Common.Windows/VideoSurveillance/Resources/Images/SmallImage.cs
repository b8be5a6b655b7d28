// Written from its callers in 054 (the vault's item images): the video module's small images, by name.
namespace Lantedor.VideoSurveillance.Resources.Images
{
    public enum SmallImage
    {
        None,
        G64File16x16,
        NewMovie16x16,
        // Named by 054.
        PtzFocusFar,
        PtzFocusNear,
        PtzIrisClose,
        PtzIrisOpen,
        VideoExport,
    }
}
