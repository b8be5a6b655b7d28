// Written from its callers in 054 (the digital PTZ control, whose XAML holds it: the grip dragged to move the view).
namespace Lantedor.VideoSurveillance.Module.Components.TileView.DigitalPtz
{
    public partial class DigitalPtzHandGrip : System.Windows.Controls.Control
    {
    }
}
