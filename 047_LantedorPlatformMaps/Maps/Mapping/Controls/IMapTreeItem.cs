// Written from its callers (MapLayerSelectionCtl, the engines that fill and zoom to a layer): a node
// of the layer tree.
using System;
using System.Collections.Generic;

namespace Lantedor.Mapping.Controls
{
    public interface IMapTreeItem
    {
        /// <summary>The id of the map configuration the node comes from.</summary>
        Guid Configurer { get; }

        string Id { get; }

        string Title { get; }

        string Path { get; }

        bool IsChecked { get; set; }

        bool IsPartialChecked { get; set; }

        bool IsCheckedOrPartialChecked { get; }

        bool IsSelected { get; set; }

        bool IsEmpty { get; }

        bool IsMap { get; }

        bool IsContainer { get; }

        int Opacity { get; }

        int Priority { get; set; }

        MapTreeItemType Type { get; }

        IMapTreeItem Parent { get; set; }

        List<IMapTreeItem> Items { get; }
    }
}
