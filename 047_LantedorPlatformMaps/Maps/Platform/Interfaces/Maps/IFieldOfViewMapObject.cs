// Written from its implementer (FieldOfViewMapItem): a map view with fields of view drawn for it.
using System.Collections.Generic;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IFieldOfViewMapObject
    {
        IList<IMapObjectViewChild> GetChildren();
    }
}
