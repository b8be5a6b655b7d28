// Written from its caller (GeographicMapCanvas): the dialog choosing the layers a map shows, in its
// plainest working form: a window holding the layer selection control on the map's layers.
using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Mapping.Controls;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Interface.Layers;

namespace Lantedor.Platform.Maps.Layers.Controls
{
    public class SelectLayersDlg : Window, IDisposable
    {
        private readonly MapLayerSelectionCtl m_selection;
        private readonly List<ISpecificMapConfiguration> m_customLayers;

        public SelectLayersDlg(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, ILayerSelection layerSelection, IMapEngine mapEngine, Window owner,
            LayerManager layerManager, bool isAdvancedMode, List<ISpecificMapConfiguration> customLayers)
        {
            Owner = owner;
            m_customLayers = customLayers;
            m_selection = new MapLayerSelectionCtl
            {
                LayerSelection = layerSelection,
                MapEngine = mapEngine,
                LayerManager = layerManager,
                IsAdvancedMode = isAdvancedMode,
                IsLayerPanelPinned = true
            };
            Content = m_selection;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            m_selection.Initialize(workspace.Proxy);
            m_selection.RefreshLayers(m_customLayers);
        }

        /// <summary>True when the user changed the imported layers.</summary>
        public bool IsCustomLayerDirty()
        {
            return m_selection.IsCustomLayerDirty;
        }

        public List<ISpecificMapConfiguration> GetCustomLayers()
        {
            return m_selection.GetCustomLayers();
        }

        public void Dispose()
        {
            m_selection.Dispose();
        }
    }
}
