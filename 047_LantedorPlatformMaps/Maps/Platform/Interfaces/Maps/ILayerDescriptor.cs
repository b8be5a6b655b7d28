// Written from its implementer (LayerDescriptor) and caller (MapHost): a layer the map service offers.

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface ILayerDescriptor
    {
    }
}
