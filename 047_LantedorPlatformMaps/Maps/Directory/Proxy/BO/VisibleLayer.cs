// Written from its caller (GeographicMapCanvas): a layer of a map as the map entity keeps it.
using System;
using Lantedor.Mapping.Interface.Layers;

namespace Lantedor.Directory.Proxy.BO
{
    public class VisibleLayer : IVisibleLayer
    {
        public VisibleLayer(Guid id, bool isDisplayed, int zIndex)
        {
            Id = id;
            IsDisplayed = isDisplayed;
            ZIndex = zIndex;
            Opacity = 100;
        }

        public Guid Id { get; }

        public bool IsDisplayed { get; }

        public int ZIndex { get; }

        public int Opacity { get; set; }
    }
}
