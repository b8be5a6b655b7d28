/*
 * Drives a WPF tree of map layers with check boxes, opacity sliders, move up and down commands and
 * zoom-to-content. The tree has two parts: a General folder built synchronously from the
 * LayerManager's visual layers, and a custom folder built asynchronously from the current map's
 * specific configurations through an IMapEngineAdditionalLayersSupport engine. RefreshLayers, the
 * HideEmptyLayers callback, datastore configuration invalidations and a one-second retry timer all
 * lead to BuildTreeView, which starts BuildCustomNode without awaiting it. Check changes go
 * through EnableLayer and CheckParents, and moves swap item priorities before pushing z-order to
 * the LayerManager or the engine. Initialize must run with LayerSelection already set, and Dispose
 * undoes its subscription and stops the retry timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Lantedor.Concurrency.Tasks;
using Lantedor.Mapping;
using Lantedor.Mapping.Controls;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Interface.Layers;
using Lantedor.Mapping.Layers;
using Lantedor.Mapping.WPF.Controls;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Configuration;
using Lantedor.Platform.Maps.Controls;
using Lantedor.Platform.Maps.Interfaces;
using Lantedor.Platform.Maps.Layers.Visual;
using Lantedor.Platform.Windows.Helpers;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.XmlBusinessObjects.Map;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Threading.Tasks;

namespace Lantedor.Platform.Maps.Layers.Controls
{
    public partial class MapLayerSelectionCtl
    {
        /// <summary>
        /// Static, so the move commands are serialized across every instance of the control, not
        /// per instance; the Executed handlers also drop a click outright when it is already taken.
        /// </summary>
        private static readonly AsyncLock m_lock = new AsyncLock();
        /// <summary>
        /// Static lock that serializes BuildCustomNode across all instances, so two fire-and-forget
        /// builds cannot create or fill the custom node at the same time.
        /// </summary>
        private static readonly AsyncLock m_fillSpecificLayerslock = new AsyncLock();

        public static readonly DependencyProperty IsAdvancedModeProperty = DependencyProperty.Register(
            "IsAdvancedMode",
            typeof(bool),
            typeof(MapLayerSelectionCtl),
            new PropertyMetadata(false));

        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register(
            "IsInEditMode",
            typeof(bool),
            typeof(MapLayerSelectionCtl), new UIPropertyMetadata(false));

        public static readonly DependencyProperty LayerManagerProperty = DependencyProperty.Register(
            "LayerManager",
            typeof(LayerManager),
            typeof(MapLayerSelectionCtl), new UIPropertyMetadata(null));

        public static readonly DependencyProperty LayerSelectionProperty = DependencyProperty.Register(
            "LayerSelection",
            typeof(ILayerSelection),
            typeof(MapLayerSelectionCtl), new UIPropertyMetadata(null));

        public static readonly DependencyProperty MapEngineProperty = DependencyProperty.Register(
            "MapEngine",
            typeof(IMapEngine),
            typeof(MapLayerSelectionCtl), new UIPropertyMetadata(null));

        /// <summary>
        /// Changing this value rebuilds the whole tree through OnHideEmptyLayersChangedCallback,
        /// including when Initialize or RefreshLayers assigns it from LayerSelection.
        /// </summary>
        public static readonly DependencyProperty HideEmptyLayersProperty = DependencyProperty.Register(
            "HideEmptyLayers", typeof(bool), typeof(MapLayerSelectionCtl), new PropertyMetadata(false, OnHideEmptyLayersChangedCallback));

        public static readonly DependencyProperty IsLayerPanelPinnedProperty = DependencyProperty.Register(
            "IsLayerPanelPinned", typeof(bool), typeof(MapLayerSelectionCtl), new PropertyMetadata(false));

        public static RoutedCommand MoveUpLayer = new RoutedCommand("MoveUpLayer", typeof(MapLayerSelectionCtl));
        public static RoutedCommand MoveDownLayer = new RoutedCommand("MoveDownLayer", typeof(MapLayerSelectionCtl));

        /// <summary>
        /// Backing list for the top-level rows (General folder, custom folder, loading
        /// placeholder); BuildTreeView clears it on every rebuild, and MapItems exposes it
        /// read-only.
        /// </summary>
        private readonly ObservableCollection<IMapTreeItem> m_mapItems = new ObservableCollection<IMapTreeItem>();

        private IDatastoreProxy m_proxy;
        /// <summary>
        /// Recreated on each successful BuildTreeView that finds general layers; the old instance
        /// is only read to carry its IsExpanded state over.
        /// </summary>
        private MapTreeItem m_generalNode;
        /// <summary>
        /// Kept across BuildTreeView calls so that BuildCustomNode can re-add it without querying
        /// the engine; RefreshLayers and ClearCustomNode set it to null to force a full rebuild.
        /// </summary>
        private MapTreeItem m_customNode;
        /// <summary>
        /// Captured in RefreshLayers just before m_customNode is dropped, then applied to the new
        /// custom node in BuildCustomNode.
        /// </summary>
        private bool m_customNodeWasExpanded;
        /// <summary>
        /// Either the list passed to RefreshLayers or a clone of the current map's SpecificMaps;
        /// SetItemPriority writes moved priorities into its layers' ZIndex.
        /// </summary>
        private List<ISpecificMapConfiguration> m_mapConfigurationCached;
        /// <summary>
        /// Together with the two members below, bounds the delayed refresh: at most five one-second
        /// retries while the pinned panel waits for LayerManager views.
        /// </summary>
        private DispatcherTimer m_refreshLayersDelayedTimer;
        private int m_refreshRetriesCount;
        private const int MaxRefreshRetriesCount = 5;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapLayerSelectionCtl"/> class.
        /// </summary>
        public MapLayerSelectionCtl()
        {
            InitializeComponent();
        }

        /// <inheritdoc />
        public bool IsAdvancedMode
        {
            get { return (bool)GetValue(IsAdvancedModeProperty); }
            set { SetValue(IsAdvancedModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [in edit mode].
        /// </summary>
        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            set { SetValue(IsInEditModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is layer panel pinned.
        /// </summary>
        public bool IsLayerPanelPinned
        {
            get { return (bool)GetValue(IsLayerPanelPinnedProperty); }
            set { SetValue(IsLayerPanelPinnedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the layer manager.
        /// </summary>
        /// <value>The layer manager.</value>
        public LayerManager LayerManager
        {
            get { return (LayerManager)GetValue(LayerManagerProperty); }
            set { SetValue(LayerManagerProperty, value); }
        }

        /// <summary>
        /// Gets or sets the layer selection.
        /// </summary>
        /// <value>The layer selection.</value>
        public ILayerSelection LayerSelection
        {
            get { return (ILayerSelection)GetValue(LayerSelectionProperty); }
            set { SetValue(LayerSelectionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the map engine.
        /// </summary>
        /// <value>The map engine.</value>
        public IMapEngine MapEngine
        {
            get { return (IMapEngine)GetValue(MapEngineProperty); }
            set { SetValue(MapEngineProperty, value); }
        }

        /// <inheritdoc/>
        public ReadOnlyObservableCollection<IMapTreeItem> MapItems
        {
            // Returns a new read-only wrapper on each get, all sharing m_mapItems, so changes to
            // the backing list still reach any holder.
            get { return new ReadOnlyObservableCollection<IMapTreeItem>(m_mapItems); }
        }

        /// <inheritdoc/>
        public bool HideEmptyLayers
        {
            get { return (bool)GetValue(HideEmptyLayersProperty); }
            set { SetValue(HideEmptyLayersProperty, value); }
        }

        /// <summary>
        /// Set to true by custom-layer edits (check all, uncheck all, engine visibility changes and
        /// custom moves) and never set back to false here; the caller decides when to save and
        /// reset.
        /// </summary>
        public bool IsCustomLayerDirty { get; set; }

        /// <summary>
        /// Rebuilds with no layer to select, so any previous tree selection is lost when the
        /// setting flips.
        /// </summary>
        private static void OnHideEmptyLayersChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var mapLayerSelectionCtl = d as MapLayerSelectionCtl;
            if (mapLayerSelectionCtl != null)
            {
                mapLayerSelectionCtl.BuildTreeView();
            }
        }

        /// <summary>
        /// Called when [button check all click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void OnButtonCheckAllClick(object sender, RoutedEventArgs e)
        {
            // Only MapTreeItem rows are touched; CheckAll recurses through each one's descendants.
            foreach (var item in m_mapItems)
            {
                if (item is MapTreeItem)
                {
                    var mapItem = item as MapTreeItem;
                    CheckAll(mapItem);
                }
            }

            // Marked dirty even if no custom row exists, so the flag means that a bulk check was
            // done, not that custom data changed.
            IsCustomLayerDirty = true;
        }

        /// <summary>
        /// Called when [button uncheck all click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void OnButtonUncheckAllClick(object sender, RoutedEventArgs e)
        {
            foreach (var item in m_mapItems)
            {
                if (item is MapTreeItem)
                {
                    var mapItem = item as MapTreeItem;
                    // The top-level nodes and every node below them are cleared here.
                    mapItem.IsChecked = false;
                    mapItem.IsPartialChecked = false;
                    // Clears the whole subtree first, so the following CheckParents and
                    // EnableLayer see children that are already unchecked.
                    UncheckChildren(mapItem);

                    // Recomputes ancestor states bottom-up; for a top-level row the parent is
                    // usually null, and then this does nothing.
                    CheckParents(mapItem.Parent);

                    // EnableLayer recurses into the children itself, so one call per top-level row
                    // hides the whole branch.
                    EnableLayer(mapItem, false);
                }
            }

            IsCustomLayerDirty = true;
        }

        /// <summary>
        /// Called when [map tree item clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnMapTreeItemClicked(object sender, RoutedEventArgs e)
        {
            // The clicked check box's DataContext carries the tree item; its IsChecked value at
            // click time is taken as the new enabled state.
            var radioButton = sender as CheckBox;
            if (radioButton?.DataContext != null)
            {
                var item = radioButton.DataContext as MapTreeItem;
                if (item != null)
                {
                    // A three-state check box reporting null leaves the item, its parents and the
                    // map untouched.
                    if (radioButton.IsChecked != null)
                    {
                        item.IsPartialChecked = false;

                        // Ancestors are updated before the layer is enabled, so EnableLayer's
                        // parent test reads the new IsChecked and IsCheckedOrPartialChecked
                        // values.
                        CheckParents(item.Parent);

                        EnableLayer(item, (bool)radioButton.IsChecked);
                    }
                }
            }
        }

        /// <summary>
        /// Reacts to datastore invalidations from other clients, reloading layers and the tree when
        /// the system configuration changes.
        /// </summary>
        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            // Changes made by this client are skipped, since the local caller already refreshes as
            // needed.
            if (e.IsLocalUpdate)
            {
                return;
            }

            foreach (EventUpdateData update in e.Updates)
            {
                // Only updates for the system configuration entity are considered; every other
                // entity is ignored.
                if (update.EntityGuid != Guids.SystemConfiguration)
                {
                    continue;
                }
                
                // Each matching update reinitializes and rebuilds, so a batch with several
                // matching updates rebuilds several times.
                if (update.ExtraData == 28 || update.IsFlagSet(ValidFlags.Configuration))
                {
                    LayerSelection?.InitializeLayers();
                    BuildTreeView();
                }
            }
        }

        /// <summary>
        /// Move Up the layer.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnMoveUpLayerCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute stays at its default false unless every test below passes, so folders,
            // root rows, the first child and non-MapTreeItem neighbours all disable the command.
            var layer = m_treeView.SelectedItem as MapTreeItem;
            if (layer != null && layer.Type != MapTreeItemType.Folder)
            {
                var parent = layer.Parent as MapTreeItem;
                if (parent != null && parent.Children.Count > 1)
                {
                    int layerIndex = parent.Children.IndexOf(layer);
                    // The first child (index 0) and an item not found (-1) cannot move up.
                    if (layerIndex > 0)
                    {
                        var newLayer = parent.Children.GetItemAt(layerIndex - 1) as MapTreeItem;
                        if (newLayer != null)
                        {
                            // Under the custom folder only map rows may move; elsewhere the
                            // neighbour decides, so a layer never swaps with a folder.
                            if (IsUnderCustom(layer))
                            {
                                e.CanExecute = layer.IsMap;
                            }
                            else
                            {
                                // If under General, we don't accept Folder for ordering.
                                e.CanExecute = newLayer.Type != MapTreeItemType.Folder;
                            }
                        }
                    }
                }
            }

            // Handled even when disabled, so the query does not bubble to outer handlers that
            // might enable it.
            e.Handled = true;
        }

        /// <summary>
        /// Called when [move up layer executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private async void OnMoveUpLayerExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // A second click while a move is still awaiting the engine is dropped instead of
            // queued.
            if (m_lock.IsLockTaken)
            {
                return;
            }

            using (await m_lock.LockAsync())
            {
                var item = m_treeView.SelectedItem as MapTreeItem;
                if (item != null)
                {
                    var parent = item.Parent as MapTreeItem;

                    if (parent != null)
                    {
                        var indexItem = parent.Children.IndexOf(item);
                        // Clamped at 0, so for index 0 the item is swapped with itself; CanExecute
                        // normally prevents this case.
                        var targetIndex = indexItem > 0 ? indexItem - 1 : 0;

                        // General or Folder manipulation, managed by the map engine.
                        if (item.Configurer == Guid.Empty)
                        {
                            // Order matters: MoveLayer reads the neighbour at targetIndex before
                            // MoveVisualList swaps priorities and refreshes the view.
                            MoveLayer(parent, indexItem, targetIndex);
                            MoveVisualList(item, parent, targetIndex);
                        }
                        // Custom manipulation, managed by the gmap engine.
                        else if (MapEngine is IMapEngineAdditionalLayersSupport additionalLayersSupportEngine)
                        {
                            // Priorities are swapped locally first; the engine then moves the
                            // layer one step in the negative direction.
                            MoveVisualList(item, parent, targetIndex);
                            await additionalLayersSupportEngine.MoveLayer(item, -1);
                            IsCustomLayerDirty = true;
                        }

                        // Reselects the moved item so repeated moves keep acting on it after the
                        // children view refresh.
                        item.IsSelected = true;
                    }
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Move Down the layer.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OnMoveDownLayerCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var layer = m_treeView.SelectedItem as MapTreeItem;
            if (layer != null && layer.Type != MapTreeItemType.Folder)
            {
                var parent = layer.Parent as MapTreeItem;
                if (parent != null && parent.Children.Count > 1)
                {
                    int layerIndex = parent.Children.IndexOf(layer);
                    // Allows indices 0 through Count-2; for three children only 0 and 1 may move
                    // down.
                    if (layerIndex >= 0 && layerIndex < parent.Children.Count - 1)
                    {
                        var newLayer = parent.Children.GetItemAt(layerIndex + 1) as MapTreeItem;
                        if (newLayer != null)
                        {
                            if (IsUnderCustom(layer))
                            {
                                e.CanExecute = layer.IsMap;
                            }
                            else
                            {
                                // If under General, we don't accept Folder for ordering.
                                e.CanExecute = newLayer.Type != MapTreeItemType.Folder;
                            }
                        }
                    }
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Called when [move down layer executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private async void OnMoveDownLayerExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_lock.IsLockTaken)
            {
                return;
            }

            using (await m_lock.LockAsync())
            {
                var item = m_treeView.SelectedItem as MapTreeItem;
                if (item != null)
                {
                    var parent = item.Parent as MapTreeItem;

                    if (parent != null)
                    {
                        var indexItem = parent.Children.IndexOf(item);
                        // Clamped at the last index, so the last item would swap with itself;
                        // CanExecute normally blocks it.
                        var targetIndex = indexItem < parent.Children.Count - 1 ? indexItem + 1 : parent.Children.Count - 1;

                        // General or Folder manipulation, managed by the map engine.
                        if (item.Configurer == Guid.Empty)
                        {
                            MoveLayer(parent, indexItem, targetIndex);
                            MoveVisualList(item, parent, targetIndex);
                        }
                        // Custom manipulation, managed by the gmap engine.
                        else if (MapEngine is IMapEngineAdditionalLayersSupport additionalLayersSupportEngine)
                        {
                            MoveVisualList(item, parent, targetIndex);
                            // Same as the move up path but with a step of +1 for the engine.
                            await additionalLayersSupportEngine.MoveLayer(item, 1);
                            IsCustomLayerDirty = true;
                        }

                        item.IsSelected = true;
                    }
                }
            }

            e.Handled = true;
        }

        private void OnItemRightClick(object sender, MouseButtonEventArgs e)
        {
            // Selecting on right-click makes the context menu and the move commands act on the row
            // under the mouse.
            var mapTreeItem = (sender as FrameworkElement)?.DataContext as MapTreeItem;
            if (mapTreeItem != null)
            {
                mapTreeItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Item opacity is held as 0 to 100, while the engine takes 0 to 1.
        /// </summary>
        private void OnSliderOpacityValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var item = (sender as FrameworkElement)?.DataContext as MapTreeItem;
            if (item != null)
            {
                if (MapEngine is IMapEngineAdditionalLayersSupport engine)
                {
                    // For example a slider value of 40 becomes 0.4; without an additional-layers
                    // engine nothing is sent.
                    engine.SetSpecificLayerOpacity(item, item.Opacity / 100d);
                }
            }
        }

        private async void OnZoomToContentClicked(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            var mapItem = menuItem?.DataContext as MapTreeItem;

            if (mapItem != null)
            {
                var additionalLayersSupportEngine = MapEngine as IMapEngineAdditionalLayersSupport;

                if (additionalLayersSupportEngine != null)
                {
                    // fill the layers for the zoom to content.
                    if (mapItem.Type == MapTreeItemType.Map && mapItem.Items.Count == 1 && mapItem.Items.First().IsEmpty)
                    {
                        // A map whose only child is the HasNoItem placeholder added by
                        // AddEmptyLayerUnderMaps has not loaded its layers yet, so they are
                        // fetched before zooming.
                        await additionalLayersSupportEngine.PopulateLayers(mapItem);
                        mapItem.UpdateChildren();
                    }

                    // Runs even when the map was already populated, and only with an
                    // additional-layers engine.
                    additionalLayersSupportEngine.ZoomToContent(mapItem);
                }
            }
        }

        /// <summary>
        /// Keeps a context menu from showing when it has no items, or only separators and disabled
        /// entries.
        /// </summary>
        private void OnContextMenuOpened(object sender, RoutedEventArgs e)
        {
            var contextMenu = sender as ContextMenu;
            if (contextMenu != null)
            {
                if (!contextMenu.HasItems)
                {
                    contextMenu.IsOpen = false;
                    return;
                }

                // There shouldn't be any menu item enabled
                if (!contextMenu.Items.Cast<object>().Select(item => item as MenuItem).Any(menuItem => menuItem != null && menuItem.IsEnabled))
                {
                    // Non-MenuItem entries are mapped to null and excluded, so only enabled
                    // MenuItems keep the menu open.
                    contextMenu.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Ensures this instance is disposed
        /// </summary>
        public void Dispose()
        {
            // Removes the EntityInvalidated handler added by Initialize; without it the proxy
            // keeps calling this control.
            UnsubscribeEntityManager();

            if (m_refreshLayersDelayedTimer != null)
            {
                m_refreshLayersDelayedTimer.Stop();
                m_refreshLayersDelayedTimer = null;
            }
        }

        /// <summary>
        /// Set priority for sub item
        /// </summary>
        /// <param name="item">The item.</param>
        private void SetItemPriority(IMapTreeItem item)
        {
            // Finds the cached configuration layer whose Url equals the item's Path and copies the
            // item's priority into its ZIndex; only the first match is updated.
            if (m_mapConfigurationCached == null || item == null)
            {
                return;
            }

            foreach (var specificMapConfig in m_mapConfigurationCached)
            {
                if (specificMapConfig?.Layers != null)
                {
                    foreach (var esriLayer in specificMapConfig.Layers)
                    {
                        if (esriLayer?.Url != null && esriLayer.Url.Equals(item.Path))
                        {
                            // Writing here changes m_mapConfigurationCached, so a later
                            // BuildCustomNode from the cache sees the moved order.
                            esriLayer.ZIndex = item.Priority;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Return true is one of the parent is the specific custom node item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>Return true if found a parent under the specific custom map.</returns>
        private bool IsUnderCustom(IMapTreeItem item)
        {
            // Walks up the Parent chain until it reaches m_customNode (true) or a null parent
            // (false).
            if (m_customNode != null && item.Parent != null && item.Parent == m_customNode)
            {
                return true;
            }

            return item.Parent != null && IsUnderCustom(item.Parent);
        }

        /// <summary>
        /// Checks the item, makes it visible, then repeats for every descendant; a null item or a
        /// non-MapTreeItem child ends that branch.
        /// </summary>
        private void CheckAll(MapTreeItem item)
        {
            if (item == null)
            {
                return;
            }

            item.IsPartialChecked = false;
            item.IsChecked = true;

            // EnableLayer already visits the children, so descendants get EnableLayer twice: once
            // here through the parent and once through their own CheckAll.
            EnableLayer(item, true);
            if (item.Items.Any())
            {
                foreach (var child in item.Items)
                {
                    CheckAll(child as MapTreeItem);
                }
            }
        }

        /// <summary>
        /// Static and purely local: only the check flags change; map visibility is left to the
        /// caller's EnableLayer.
        /// </summary>
        private static void UncheckChildren(MapTreeItem item)
        {
            foreach (var child in item.Items.OfType<MapTreeItem>())
            {
                child.IsPartialChecked = false;
                child.IsChecked = false;
                UncheckChildren(child);
            }
        }

        /// <summary>
        /// Updates each ancestor from the nearest upward, so every level recomputes from children
        /// already updated; the cast assumes every ancestor is a MapTreeItem.
        /// </summary>
        private static void CheckParents(IMapTreeItem parent)
        {
            if (parent != null)
            {
                ((MapTreeItem)parent).UpdateCheckState();
                // Recursion ends at the root, whose Parent is null.
                CheckParents(parent.Parent);
            }
        }

        /// <summary>
        /// Moves a General or folder layer in the LayerManager to the z-index currently held by the
        /// layer at newIndex.
        /// </summary>
        private void MoveLayer(MapTreeItem parent, int originalIndex, int newIndex)
        {
            // Must run before MoveVisualList, while Children still shows the pre-move order and
            // newIndex still holds the neighbour.
            var item = parent.Children.GetItemAt(originalIndex) as MapTreeItem;
            if (item != null)
            {
                var itemId = item.Id;
                // An item whose Id is the empty Guid string has no LayerManager layer to move.
                if (!itemId.Equals(Guid.Empty.ToString()))
                {
                    // The MapCanvas and GeographicMapCanvas behave differently when ChangeIndex is called. In MapCanvas, 
                    // the layer's panel will have their ZIndex adjusted immediately following the call to ChangeIndex. 
                    // In GeographicMapCanvas, there's a slight delay between the call to ChangeIndex and when the ZIndex 
                    // of the layer's panel is updated. This means that we cannot rely on GetLayerIndex to check that the
                    // operation succeeded immediately following the call to ChangeIndex. 
                    // For that reason, we're using the index of the neighboring layer to calculate the expected ZIndex 
                    // of the layer instead of calling GetLayerIndex.
                    int zindex = newIndex;
                    // Example: moving from index 2 to 1 reads the neighbour at 1; if its panel
                    // ZIndex is 7, the moved layer is set to 7. If the neighbour has no parseable
                    // Id or no panel, nothing is set.
                    var childItem = parent.Children.GetItemAt(zindex) as MapTreeItem;

                    if (childItem != null && Guid.TryParse(childItem.Id, out Guid itemLayerId))
                    {
                        var itemLayer = LayerManager.GetLayer(itemLayerId);
                        if (itemLayer?.Panel != null)
                        {
                            zindex = Panel.GetZIndex(itemLayer.Panel);

                            if (Guid.TryParse(itemId, out Guid layerId))
                            {
                                // Only the moved layer is reindexed here; the LayerManager is left
                                // to place the neighbour.
                                LayerManager.SetLayerIndex(layerId, zindex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enable Layer
        /// </summary>
        /// <param name="layer">The layer.</param>
        /// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
        /// <param name="bypassChildren"> If true, we will ignore any of the children of this layer</param>
        private void EnableLayer(MapTreeItem layer, bool isEnabled, bool bypassChildren = false)
        {
            // Children are processed first, then the item itself, which may in turn enable or
            // disable its parent.
            if (layer == null)
            {
                return;
            }

            // bypassChildren is true only when a child propagates up to its parent; otherwise the
            // parent would recurse back down into the same child.
            if (!bypassChildren)
            {
                // This is true whenever Items has any entry, including the HasNoItem placeholder;
                // the loop then walks Children.
                var hasChildren = layer.Items.Select(i => !i.IsEmpty).ToList().Count > 0;
                if (hasChildren)
                {
                    foreach (MapTreeItem child in layer.Children)
                    {
                        EnableLayer(child, isEnabled);
                    }
                }
            }

            // Folders, sections without map status and placeholders are not sent to the map; they
            // only pass the call to their children.
            if (layer.IsMap || layer.Type == MapTreeItemType.Layer || layer.Type == MapTreeItemType.SpecificLayer)
            {
                var id = layer.Id;

                // A non-Section item whose Id parses as a Guid goes to
                // GeographicMapCanvas.RepositionLayer and returns, so neither parent propagation
                // nor SetSpecificLayerVisibility runs for it.
                if (layer.Type != MapTreeItemType.Section && Guid.TryParse(id, out Guid mapId))
                {
                    (LayerSelection as GeographicMapCanvas)?.RepositionLayer(mapId);
                    return;
                }
                else
                {
                    if (layer.Parent != null)
                    {
                        // The parent follows when it has a single item, when disabling while the
                        // parent reads unchecked, or when enabling while the parent is checked but
                        // not IsCheckedOrPartialChecked.
                        if (layer.Parent.Items.Count == 1 || (!isEnabled && !layer.Parent.IsChecked) || (isEnabled && layer.Parent.IsChecked && !layer.Parent.IsCheckedOrPartialChecked))
                        {
                            EnableLayer(layer.Parent as MapTreeItem, isEnabled, bypassChildren: true);
                        }
                    }
                }

                // Without an additional-layers engine, items reaching this point change no
                // visibility and do not set the dirty flag.
                if (MapEngine is IMapEngineAdditionalLayersSupport engine)
                {
                    IsCustomLayerDirty = true;
                    engine.SetSpecificLayerVisibility(layer, isEnabled);
                }
            }
        }

        /// <summary>
        /// Binds the target property to path on source, two-way, so the tree item and the layer
        /// stay in step in both directions.
        /// </summary>
        private static void ApplyBinding(DependencyObject item, object source, string path, DependencyProperty property, IValueConverter converter = null)
        {
            var binding = new Binding();
            binding.Source = source;
            binding.Path = new System.Windows.PropertyPath(path);
            binding.Mode = BindingMode.TwoWay;
            binding.Converter = converter;
            // PropertyChanged pushes each change to the source at once, so a check box click or
            // slider move updates the layer without waiting for focus loss.
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(item, property, binding);
        }

        /// <summary>
        /// Builds a Layer row under parent, with the same Configurer as the parent, from a General
        /// visual layer.
        /// </summary>
        private static MapTreeItem BuildItem(MapVisualsLayer layer, MapTreeItem parent)
        {
            // Priority is the panel's current ZIndex and Opacity is scaled to 0 to 100, for
            // example 0.755 becomes 75 because the int cast truncates 75.5.
            var item = new MapTreeItem(parent.Configurer)
                {
                    Parent = parent,
                    Title = layer.Title,
                    Icon = layer.Icon,
                    Id = layer.Id.ToString(),
                    Priority = Panel.GetZIndex(layer.Panel),
                    Opacity = (int)(layer.Opacity * 100d),
                    IsChecked = layer.IsDisplayed,
                    Type = MapTreeItemType.Layer
                };

            // The bindings are applied after the initializer values, so the bound layer values
            // take over from then on.
            ApplyBinding(item, layer, "IsDisplayed", MapTreeItem.IsCheckedProperty);
            ApplyBinding(item, layer, "Opacity", MapTreeItem.OpacityProperty, new OpacityConverter());
            return item;
        }

        /// <summary>
        /// Selects the layer with the specified title
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="layerToSelect">Title of the layer to select.</param>
        /// <returns></returns>
        private static bool SelectLayer(MapTreeItem node, string layerToSelect)
        {
            // Depth-first search that selects the first Layer whose Title equals layerToSelect (an
            // exact, case-sensitive comparison); only Folder children are searched deeper.
            if (layerToSelect == null || node == null) return false;

            foreach (var currentNode in node.Children)
            {
                var childItem = currentNode as MapTreeItem;
                if (childItem != null)
                {
                    if (childItem.Type == MapTreeItemType.Layer && childItem.Title.Equals(layerToSelect))
                    {
                        childItem.IsSelected = true;
                        return true;
                    }
                    if (childItem.Type == MapTreeItemType.Folder && SelectLayer(childItem, layerToSelect))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Collects the LayerManager's displayable visual layers for the General folder, sorted so
        /// that the highest ZIndex comes first.
        /// </summary>
        private IList<MapVisualsLayer> GetGeneralLayers()
        {
            IList<MapVisualsLayer> layerList = new List<MapVisualsLayer>();
            if (LayerManager?.Layers != null)
            {
                foreach (var layer in LayerManager.Layers)
                {
                    var visualLayer = layer as MapVisualsLayer;
                    if (visualLayer == null)
                    {
                        continue;
                    }

                    // With HideEmptyLayers on, KML layers are always kept and others only when the
                    // manager reports content; the cast to MapLayerManager is reached only in that
                    // case.
                    if (!HideEmptyLayers || ((visualLayer is KmlLayer)
                                             || !((MapLayerManager) LayerManager).IsLayerEmpty(layer.Id)))
                    {
                        if (visualLayer.IsDisplayable)
                        {
                            layerList.Add(visualLayer);
                        }
                    }
                }
            }
            // Also drops layers marked IsAlwaysDisplayed, since they cannot be toggled. Example:
            // ZIndex values 3, 9 and 5 are listed as 9, 5, 3, so the top-drawn layer is first.
            return layerList.ToArray().Where(l => l.IsDisplayable && !l.IsAlwaysDisplayed).OrderByDescending(l => Panel.GetZIndex(l.Panel)).ToArray();
        }

        /// <inheritdoc/>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // Ctrl plus double-click on an unhandled event toggles advanced mode.
            if (!e.Handled && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                IsAdvancedMode = !IsAdvancedMode;
                // The event stays unhandled, so outer elements still get the double-click.
                e.Handled = false;
            }
        }

        /// <summary>
        /// Subscribes the entity manager events.
        /// </summary>
        private void SubscribeEntityManager()
        {
            if (m_proxy != null)
            {
                m_proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
            }
        }

        /// <summary>
        /// Unsubscribes the entity manager events.
        /// </summary>
        private void UnsubscribeEntityManager()
        {
            if (m_proxy != null)
            {
                m_proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
            }
        }

        /// <inheritdoc/>
        public void Initialize(IDatastoreProxy proxy)
        {
            // LayerSelection must be set before this call, because it is dereferenced without a
            // null check; setting HideEmptyLayers can rebuild the tree at once.
            m_proxy = proxy;
            SubscribeEntityManager();
            // The proxy stored here is also used by BuildCustomNode to fetch the current map, so
            // building the custom folder needs Initialize first.
            HideEmptyLayers = LayerSelection.GetHideEmptyLayers();
        }

        /// <inheritdoc/>
        public void RefreshLayers(List<ISpecificMapConfiguration> customLayers = null)
        {
            // Setting HideEmptyLayers may already rebuild through its callback; the explicit
            // BuildTreeView below still runs afterwards.
            if (LayerSelection != null)
            {
                HideEmptyLayers = LayerSelection.GetHideEmptyLayers();
                LayerSelection.InitializeLayers();
            }
            // A manual refresh restarts the retry budget used by RefreshDelayedNeeded.
            m_refreshRetriesCount = 0;

            // Dropping m_customNode makes BuildCustomNode rebuild the custom folder instead of
            // re-adding the old one.
            m_customNodeWasExpanded = m_customNode != null && m_customNode.IsExpanded;
            m_customNode = null;
            // An empty list is turned into null, so BuildCustomNode clones the map's SpecificMaps
            // again; a non-empty list becomes the new cache as given.
            m_mapConfigurationCached = customLayers == null || customLayers.Count > 0 ? customLayers : null;

            BuildTreeView();
        }

        public void ClearCustomNode()
        {
            // The next BuildTreeView then rebuilds the custom folder from the engine, keeping
            // whatever cache exists.
            m_customNode = null;
        }

        /// <summary>
        /// Builds the tree view.
        /// </summary>
        /// <param name="layerToSelect">The layer to select.</param>
        public void BuildTreeView(string layerToSelect = null)
        {
            // While waiting for views the tree is shown empty; the timer calls back into this
            // method later.
            if (RefreshDelayedNeeded())
            {
                m_mapItems.Clear();
                return;
            }
            // Resetting here means that once a build proceeds, a later pinned refresh gets the
            // full five retries again.
            m_refreshRetriesCount = 0;

            // Save the expanded state.
            var generalNodeWasExpanded = m_generalNode?.IsExpanded ?? false;
            // General rows are rebuilt from scratch each time; only the expanded state is carried
            // over.
            m_mapItems.Clear();

            // Build the standard node.
            IList<MapVisualsLayer> generalLayerList = GetGeneralLayers();
            if (generalLayerList.Count > 0)
            {
                // The folder title comes from TLanguage, and it is created only when at least one
                // general layer exists; otherwise m_generalNode keeps its previous instance.
                m_generalNode = new MapTreeItem(Guid.Empty) { Type = MapTreeItemType.Folder, Title = TLanguage.GetString(1373), IsExpanded = generalNodeWasExpanded, Priority = 0 };
                foreach (var layer in generalLayerList)
                {
                    m_generalNode.Add(BuildItem(layer, m_generalNode));
                }
                m_generalNode.UpdateCheckState();
                m_mapItems.Add(m_generalNode);
            }

            // A null layerToSelect selects nothing; the custom folder is then built without
            // awaiting, adding itself to m_mapItems when ready.
            SelectLayer(m_generalNode, layerToSelect);

            // Get the specific map layers. Wait for the specific node to be ready before displaying it.
            BuildCustomNode().FireAndForget();
        }

        /// <inheritdoc/>
        public List<ISpecificMapConfiguration> GetCustomLayers()
        {
            // Returns an empty list rather than null when there is no custom node.
            var mapsToImport = new List<ISpecificMapConfiguration>();
            var layers = GetLayerToImport();
            if (layers != null)
            {
                return layers.ToList();
            }
            return mapsToImport;
        }

        /// <summary>
        /// Returns true and schedules a one-second retry when the panel is pinned, empty layers are
        /// hidden, the MapLayerManager has no views yet, and fewer than five retries have run.
        /// </summary>
        private bool RefreshDelayedNeeded()
        {
            // RefreshDelayed is needed when pinning layer panel and when configured to hide layers, 
            // while the LayerManager does not have a displayable layer.
            // How the layer panel display pinned state impacts this method: 
            // Mouse over delays the execution but does not fetch new layers. Only pinning need all layers and refresh.
            if (IsLayerPanelPinned && HideEmptyLayers && ((MapLayerManager)LayerManager).Views.Count == 0 && m_refreshRetriesCount < MaxRefreshRetriesCount)
            {
                // Any running timer is stopped and replaced, so at most one retry is pending.
                if (m_refreshLayersDelayedTimer != null && m_refreshLayersDelayedTimer.IsEnabled)
                {
                    m_refreshLayersDelayedTimer.Stop();
                    m_refreshLayersDelayedTimer = null;
                }
                // Runs on this control's Dispatcher, so the tick and the rebuild stay on the UI
                // thread.
                m_refreshLayersDelayedTimer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Normal, OnRefreshDelayedTimerTick, Dispatcher);
                m_refreshLayersDelayedTimer.Start();

                return true;
            }

            // After five retries this returns false even with no views, and the tree is built with
            // whatever layers exist.
            return false;
        }

        /// <summary>
        /// Stops the one-shot timer before rebuilding; the counter rises only here, so the build
        /// sees retries 1 to 5 in turn.
        /// </summary>
        private void OnRefreshDelayedTimerTick(object sender, EventArgs e)
        {
            (sender as DispatcherTimer)?.Stop();
            m_refreshRetriesCount++;
            BuildTreeView();
        }

        /// <summary>
        /// Swaps the priorities of the moved item and the item at newIndex, writes both to the
        /// cached configuration, and refreshes the children view.
        /// </summary>
        private void MoveVisualList(MapTreeItem item, MapTreeItem parent, int newIndex)
        {
            // Example: priorities 5 (moved) and 3 (neighbour) become 3 and 5.
            var tempPriority = item.Priority;

            item.Priority = parent.Items[newIndex].Priority;
            parent.Items[newIndex].Priority = tempPriority;

            // Only items whose Path matches a cached layer Url are written; others change only in
            // the tree.
            SetItemPriority(item);
            SetItemPriority(parent.Items[newIndex]);

            // Refresh makes the view re-read the items after their priorities change.
            parent.Children.Refresh();
        }

        /// <summary>
        /// Return the specific layers
        /// </summary>
        private IEnumerable<ISpecificMapConfiguration> GetLayerToImport()
        {
            // Null tells GetCustomLayers that there is no custom folder at all, as opposed to one
            // with no items.
            if (m_customNode == null)
            {
                return null;
            }

            var list = new List<SpecificMapConfiguration>();
            // Each Configurer value becomes one SpecificMapConfiguration whose Id is that value,
            // holding the custom rows that share it.
            var groups = m_customNode.Items.GroupBy(i => i.Configurer);
            foreach (var group in groups)
            {
                var items = new List<IMapTreeItem>(group);

                var esriLayers = new List<EsriLayer>();

                foreach (var item in items)
                {
                    // Each row becomes a KML EsriLayer carrying its check, opacity and priority;
                    // IsPartialChecked is kept only when the row's sole child is the
                    // not-yet-loaded placeholder.
                    var layer = new EsriLayer
                    {
                        Id = item.Id,
                        Title = item.Title,
                        Url = item.Path,
                        IsDisplayed = item.IsChecked,
                        Opacity = item.Opacity,
                        ZIndex = item.Priority,
                        Type = EsriLayerType.KmlLayer, // Only KML can be added.
                        IsPartialChecked = item.IsPartialChecked && item.Items != null && item.Items.Count == 1 && item.Items.Any(i => i.IsEmpty)
                    };

                    // Sub-layer state is saved only once real children exist; a map with only the
                    // placeholder saves no SubLayers.
                    if (item.Items != null && item.Items.Count > 0)
                    {
                        if (item.Items.Any(i => !i.IsEmpty))
                        {
                            layer.SubLayers = new List<VisibleLayer>();
                            var activeSubItems = item.Items.Where(i => !i.IsEmpty);

                            foreach (var activeSubItem in activeSubItems)
                            {
                                // GetCheckedLayers returns a Layer child itself, or a
                                // SpecificLayer after its nested entries; other types add nothing.
                                var checkedLayers = GetCheckedLayers(activeSubItem);

                                foreach (var checkedLayer in checkedLayers)
                                {
                                    // For each entry, its leaf layers and specific layers become
                                    // nested VisibleLayer records.
                                    var subItems = GetSubItemCheckedLayers(checkedLayer);

                                    var subLayers = new List<VisibleLayer>();

                                    if (subItems.Any())
                                    {
                                        foreach (var subItem in subItems)
                                        {
                                            var subLayer = new VisibleLayer
                                            {
                                                Id = subItem.Id,
                                                IsVisible = subItem.IsChecked
                                            };

                                            subLayers.Add(subLayer);
                                        }
                                    }

                                    // An entry counts as visible only when checked and not
                                    // partially checked; an empty nested list is stored as null.
                                    var visibleLayer = new VisibleLayer
                                    {
                                        Id = checkedLayer.Id,
                                        IsVisible = checkedLayer.IsChecked && !checkedLayer.IsPartialChecked,
                                        SubLayers = subLayers.Any() ? subLayers : null
                                    };

                                    layer.SubLayers.Add(visibleLayer);
                                }
                            }
                        }
                    }

                    esriLayers.Add(layer);
                }

                var specificMap = new SpecificMapConfiguration
                {
                    Id = group.Key,
                    Layers = esriLayers
                };

                list.Add(specificMap);
            }

            // The concrete list is copied into a list of the interface type for the return value.
            return new List<ISpecificMapConfiguration>(list);
        }

        /// <summary>
        /// Post-order collection: a Layer yields itself without looking at children, a
        /// SpecificLayer yields its collected descendants and then itself, and any other type
        /// yields nothing.
        /// </summary>
        private List<IMapTreeItem> GetCheckedLayers(IMapTreeItem item)
        {
            var list = new List<IMapTreeItem>();

            if (item.Type == MapTreeItemType.Layer)
            {
                list.Add(item);
            }

            // Example: a SpecificLayer S with Layer children A and B gives [A, B, S].
            if (item.Type == MapTreeItemType.SpecificLayer && item.Items != null)
            {
                foreach (var subItem in item.Items)
                {
                    list.AddRange(GetCheckedLayers(subItem));
                }
            }

            if (item.Type == MapTreeItemType.SpecificLayer)
            {
                list.Add(item);
            }

            return list;
        }

        /// <summary>
        /// Collects Layer leaves and SpecificLayers beneath item, including item itself; unlike
        /// GetCheckedLayers it recurses through every type.
        /// </summary>
        private List<IMapTreeItem> GetSubItemCheckedLayers(IMapTreeItem item)
        {
            var list = new List<IMapTreeItem>();

            if (item.Type == MapTreeItemType.Layer)
            {
                // A Layer with children is not listed itself, only the leaves below it.
                if (item.Items == null || item.Items.Count == 0)
                {
                    list.Add(item);
                }
            }

            if (item.Items != null)
            {
                foreach (var subItem in item.Items)
                {
                    list.AddRange(GetSubItemCheckedLayers(subItem));
                }
            }

            // Added after its descendants, for example a SpecificLayer S over leaf X gives [X, S].
            if (item.Type == MapTreeItemType.SpecificLayer)
            {
                list.Add(item);
            }

            return list;
        }

        /// <summary>
        /// Builds the custom node.
        /// </summary>
        /// <returns></returns>
        private async Task BuildCustomNode()
        {
            // Held for the whole build, including the awaited engine call, so a second
            // fire-and-forget build waits and then takes the early-return path.
            using (await m_fillSpecificLayerslock.LockAsync())
            {
                // An existing node is re-added to the cleared top-level list, unless it is empty
                // or holds only a placeholder.
                if (m_customNode != null)
                {
                    if (m_customNode.Items.Count > 0)
                    {
                        if (!(m_customNode.Items.Count == 1 && m_customNode.Items[0].IsEmpty))
                        {
                            if (!m_mapItems.Contains(m_customNode))
                            {
                                m_mapItems.Add(m_customNode);
                            }
                        }
                    }
                    // Returns whether or not the node was added, so a node left empty by an
                    // earlier build is never refetched until RefreshLayers or ClearCustomNode
                    // resets it.
                    return;
                }

                var engine = MapEngine as IMapEngineAdditionalLayersSupport;
                if (engine != null)
                {
                    var selection = LayerSelection as GeographicMapCanvas;
                    if (selection != null)
                    {
                        // Needs Initialize to have set m_proxy; if the current map entity cannot
                        // be found, no custom folder is shown.
                        var map = m_proxy.EntityManager.GetEntity<IBOMap>(selection.CurrentMap);
                        if (map == null)
                        {
                            return;
                        }

                        if (m_mapConfigurationCached == null)
                        {
                            // The cache is built from Clone results of each configuration layer,
                            // so priority writes go to those objects and not to the entity's own
                            // layer list.
                            m_mapConfigurationCached = CloneActualMaps(map.SpecificMaps);
                        }

                        if (m_mapConfigurationCached != null)
                        {
                            // The placeholder row stays in m_mapItems while the engine call is
                            // awaited.
                            AddLoadingWheelForCustomNode();

                            // Titled with the engine's ToString, and it reuses the expanded state
                            // saved by RefreshLayers.
                            m_customNode = new MapTreeItem(Guid.Empty, null)
                            {
                                Title = MapEngine.ToString(),
                                Type = MapTreeItemType.Folder,
                                IsExpanded = m_customNodeWasExpanded
                            };

                            var loadedMaps = new List<IMapTreeItem>();
                            foreach (var mapInstance in m_mapConfigurationCached.Where(l => l.Layers != null))
                            {
                                foreach (var esriLayer in mapInstance.Layers)
                                {
                                    var subLayers = new List<VisibleLayer>();
                                    if (esriLayer.SubLayers != null)
                                    {
                                        subLayers = new List<VisibleLayer>(esriLayer.SubLayers);
                                    }

                                    // Each configured layer becomes a row keyed by its
                                    // configuration Id; a layer without Url becomes a Section, any
                                    // other a Map.
                                    loadedMaps.Add(new MapTreeItem(mapInstance.Id, m_customNode)
                                    {
                                        Id = esriLayer.Id,
                                        Title = esriLayer.Title,
                                        Path = esriLayer.Url,
                                        Type = esriLayer.Url == null ? MapTreeItemType.Section : MapTreeItemType.Map,
                                        IsChecked = esriLayer.IsDisplayed,
                                        Opacity = esriLayer.Opacity,
                                        MapType = EsriLayerType.KmlLayer,
                                        Priority = esriLayer.ZIndex,
                                        VisibleLayers = subLayers
                                    });
                                }
                            }

                            // The engine arranges the flat rows into a folder tree; the loading
                            // row is removed only after this completes.
                            var fillTree = (await engine.GetFolderTreeForItems(loadedMaps)).ToList();

                            // Removes the first empty row from m_mapItems, meaning the loading
                            // placeholder added above.
                            RemoveLoadingWheelForCustomNode();

                            // Maps without children get a placeholder child so they can be
                            // expanded and loaded on demand.
                            foreach (MapTreeItem mapTreeItem in fillTree)
                            {
                                AddEmptyLayerUnderMaps(mapTreeItem);
                            }

                            // With no tree from the engine, m_customNode stays assigned but is
                            // never added to the top-level list.
                            if (fillTree.Any())
                            {
                                foreach (var item in FlattenTreeViewForMaps(fillTree, m_customNode))
                                {
                                    m_customNode.Add(item);
                                }

                                // The check state is recomputed only after all items are in, so it
                                // reflects the whole folder.
                                if (m_customNode.Items.Count > 0)
                                {
                                    if (!m_mapItems.Contains(m_customNode))
                                    {
                                        m_mapItems.Add(m_customNode);
                                    }
                                    m_customNode.UpdateCheckState();
                                    return;
                                }
                            }
                        }
                    }
                }
                else if (m_generalNode != null)
                {
                    // Without an additional-layers engine there is no custom folder, so the
                    // General folder is expanded instead.
                    m_generalNode.IsExpanded = true;
                }
            }
        }

        private List<ISpecificMapConfiguration> CloneActualMaps(List<ISpecificMapConfiguration> actualList)
        {
            var clonedList = new List<ISpecificMapConfiguration>();
            // Keeps each configuration's Id and Type and replaces its layer list with one holding
            // the Clone result of each layer; a null Layers stays null.
            foreach (var conf in actualList)
            {
                var clonedConf = new SpecificMapConfiguration();
                clonedConf.Id = conf.Id;
                clonedConf.Type = conf.Type;
                if (conf.Layers != null)
                {
                    clonedConf.Layers = new List<EsriLayer>();
                    foreach (var esriLayer in conf.Layers)
                    {
                        // The result is cast with as, so a Clone not returning an EsriLayer adds
                        // null to the list.
                        clonedConf.Layers.Add(esriLayer.Clone() as EsriLayer);
                    }
                }

                clonedList.Add(clonedConf);
            }

            return clonedList;
        }

        /// <summary>
        /// Adds a top-level HasNoItem row marked IsFetchingChildren to show that the custom folder
        /// is loading.
        /// </summary>
        private void AddLoadingWheelForCustomNode()
        {
            var fetchData = new MapTreeItem(Guid.Empty, null)
            {
                IsFetchingChildren = true,
                Type = MapTreeItemType.HasNoItem
            };
            m_mapItems.Add(fetchData);
        }

        private void RemoveLoadingWheelForCustomNode()
        {
            // Relies on the loading row being the only empty row at the top level.
            var fetchData = m_mapItems.FirstOrDefault(i => i.IsEmpty);
            if (fetchData != null)
            {
                m_mapItems.Remove(fetchData);
            }
        }

        /// <summary>
        /// Adds a HasNoItem child under every childless map, searching all containers below.
        /// </summary>
        private void AddEmptyLayerUnderMaps(MapTreeItem mapTreeItem)
        {
            // The placeholder lets a map be expanded; zoom-to-content and GetLayerToImport treat a
            // sole empty child as not yet loaded.
            if (mapTreeItem.IsMap)
            {
                if (mapTreeItem.Children == null || mapTreeItem.Children.Count == 0)
                {
                    var fetchData = new MapTreeItem(mapTreeItem.Configurer, mapTreeItem)
                    {
                        Type = MapTreeItemType.HasNoItem
                    };
                    mapTreeItem.Add(fetchData);
                }
            }

            // Recursion follows containers only; children of non-container rows are not visited.
            if (mapTreeItem.IsContainer && mapTreeItem.Children != null)
            {
                foreach (MapTreeItem item in mapTreeItem.Children)
                {
                    AddEmptyLayerUnderMaps(item);
                }
            }
        }

        /// <summary>
        /// Flattens the engine tree into a single level under parent, keeping only Group and map
        /// rows and sorting them by ascending Priority.
        /// </summary>
        private List<IMapTreeItem> FlattenTreeViewForMaps(List<IMapTreeItem> items, IMapTreeItem parent)
        {
            var list = new List<IMapTreeItem>();

            foreach (var item in items)
            {
                // We only take the maps
                if (item.Type == MapTreeItemType.Group || item.IsMap)
                {
                    list.Add(item);
                    // Reparenting is required so that IsUnderCustom and the move commands treat
                    // each kept row as a direct child of the custom folder.
                    item.Parent = parent;
                }

                // Container contents are flattened under the same parent, so nested maps rise to
                // the top level of the custom folder.
                if (item.IsContainer)
                {
                    list.AddRange(FlattenTreeViewForMaps(item.Items, parent));
                }
            }

            // Sorting happens at every level of recursion, and the outer call sorts the combined
            // list again, for example priorities 4, 1, 2 give 1, 2, 4.
            return list.OrderBy(i => i.Priority).ToList();
        }
    }
}
