// Written from its implementer (GeographicMapCanvas) and callers (MapHost, MapLayerSelectionCtl): what
// the layer selection acts on: whether empty layers hide and the layers to show again.
namespace Lantedor.Mapping.Controls
{
    public interface ILayerSelection
    {
        bool GetHideEmptyLayers();

        void InitializeLayers();
    }
}
