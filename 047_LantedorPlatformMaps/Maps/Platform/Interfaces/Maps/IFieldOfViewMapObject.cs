// Written from its implementer (FieldOfViewMapItem): a map view with fields of view.

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IFieldOfViewMapObject
    {
    }
}
