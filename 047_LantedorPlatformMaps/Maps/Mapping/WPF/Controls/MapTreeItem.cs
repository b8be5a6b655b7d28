// Written from its caller (MapLayerSelectionCtl): a node of the layer tree, bound both ways to the
// layer it shows (checked state and opacity), with its children in display order.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Lantedor.Mapping.Controls;

namespace Lantedor.Mapping.WPF.Controls
{
    public class MapTreeItem : DependencyObject, IMapTreeItem
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(MapTreeItem), new PropertyMetadata(false));

        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(int), typeof(MapTreeItem), new PropertyMetadata(100));

        private readonly List<IMapTreeItem> m_items = new List<IMapTreeItem>();

        public MapTreeItem(Guid configurer)
            : this(configurer, null)
        {
        }

        public MapTreeItem(Guid configurer, IMapTreeItem parent)
        {
            Configurer = configurer;
            Parent = parent;
            Children = new ListCollectionView(m_items);
        }

        public bool IsExpanded { get; set; }

        /// <summary>True for the placeholder shown while the children are fetched.</summary>
        public bool IsFetchingChildren { get; set; }

        /// <summary>The kind of the imported map the node stands for.</summary>
        public Lantedor.Mapping.Interface.Layers.EsriLayerType MapType { get; set; }

        /// <summary>The sub-layers the node shows, as the map's configuration keeps them.</summary>
        public List<Lantedor.Mapping.Interface.Layers.VisibleLayer> VisibleLayers { get; set; }

        public bool IsCheckedOrPartialChecked => IsChecked || IsPartialChecked;

        public void Add(IMapTreeItem item)
        {
            m_items.Add(item);
            Children.Refresh();
        }

        public Guid Configurer { get; }

        public string Id { get; set; }

        public string Title { get; set; }

        public string Path { get; set; }

        public ImageSource Icon { get; set; }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public bool IsPartialChecked { get; set; }

        public bool IsSelected { get; set; }

        public bool IsEmpty { get; set; }

        public bool IsMap => Type == MapTreeItemType.Map;

        public bool IsContainer => Type == MapTreeItemType.Folder || Type == MapTreeItemType.Section || Type == MapTreeItemType.Map;

        public int Opacity
        {
            get { return (int)GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }

        public int Priority { get; set; }

        public MapTreeItemType Type { get; set; }

        public IMapTreeItem Parent { get; set; }

        public List<IMapTreeItem> Items => m_items;

        /// <summary>The children as the tree shows them.</summary>
        public ListCollectionView Children { get; }

        /// <summary>Checked when every child is, partly checked when some are.</summary>
        public void UpdateCheckState()
        {
            if (m_items.Count == 0)
            {
                return;
            }
            int checkedCount = m_items.Count(i => i.IsChecked && !i.IsPartialChecked);
            IsChecked = checkedCount > 0 || m_items.Any(i => i.IsPartialChecked);
            IsPartialChecked = IsChecked && checkedCount < m_items.Count;
        }

        /// <summary>Shows again the children that were filled in.</summary>
        public void UpdateChildren()
        {
            Children.Refresh();
        }
    }
}
