// Written from its callers (047's GeographicMapCanvas, whose XAML creates it, and MapHost, which
// reads it as the engine's map control): the control that shows a map engine's view. It lives in the
// map library because its base, the engine's host control, uses the map library's geometry.
namespace Lantedor.Platform.Windows.Controls.Maps
{
    public class MapControl : Lantedor.Mapping.MapControl
    {
    }
}
