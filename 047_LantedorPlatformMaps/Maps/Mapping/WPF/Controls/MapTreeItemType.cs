// Written from its caller (MapLayerSelectionCtl): the kinds of node of the layer tree.
namespace Lantedor.Mapping.WPF.Controls
{
    public enum MapTreeItemType
    {
        Folder,
        Section,
        Map,
        Layer,
        SpecificLayer
    }
}
