// Written from its implementer (FieldOfViewAdorner) and caller (FieldOfViewMapItem): an element drawn for a map view.

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapObjectViewChild
    {
    }
}
