// Written from its caller (GeographicMapCanvas): what a hit test of a layer finds under the mouse.

namespace Lantedor.Mapping.Controls
{
    public interface IMapObjectViewAdapter
    {
    }
}
