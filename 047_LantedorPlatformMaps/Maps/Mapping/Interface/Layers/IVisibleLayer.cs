// Written from its caller (GeographicMapCanvas): a layer of a map as the map entity keeps it: shown or
// not, its order and its opacity in percent.
using System;

namespace Lantedor.Mapping.Interface.Layers
{
    public interface IVisibleLayer
    {
        Guid Id { get; }

        bool IsDisplayed { get; }

        int ZIndex { get; }

        int Opacity { get; set; }
    }
}
