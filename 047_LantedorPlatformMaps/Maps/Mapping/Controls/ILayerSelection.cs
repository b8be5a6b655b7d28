// Written from its implementer (GeographicMapCanvas) and callers (MapHost, MapLayerSelectionCtl): what selects the layers shown.

namespace Lantedor.Mapping.Controls
{
    public interface ILayerSelection
    {
    }
}
