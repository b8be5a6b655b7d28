// Written from its implementer (FieldOfViewAdorner) and caller (FieldOfViewMapItem): an element drawn
// for a map view, in a layer of its own.
using System;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapObjectViewChild
    {
        Guid LayerId { get; }
    }
}
