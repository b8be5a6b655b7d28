// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Module.Components.TileView.DigitalPtz
{
    public class DigitalPtzPresenter
    {
    }
}
