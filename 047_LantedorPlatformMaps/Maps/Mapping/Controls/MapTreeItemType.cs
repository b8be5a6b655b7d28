// Written from its caller (MapLayerSelectionCtl): the kinds of node of the layer tree.
namespace Lantedor.Mapping.Controls
{
    public enum MapTreeItemType
    {
        Folder,
        Section,
        Map,
        Layer,
        SpecificLayer,
        Group,
        /// <summary>The placeholder of a node without children.</summary>
        HasNoItem
    }
}
