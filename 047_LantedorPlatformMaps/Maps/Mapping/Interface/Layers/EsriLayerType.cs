// Written from its caller (MapLayerSelectionCtl): the kind of an imported layer.
namespace Lantedor.Mapping.Interface.Layers
{
    public enum EsriLayerType
    {
        MapLayer,
        KmlLayer
    }
}
