// Stand-in for the map engine's layer manager (the engine is a renderer and is not here): the
// layers of a map, by id, in their display order.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Mapping.Interface.Layers;

namespace Lantedor.Mapping.Interface
{
    public class LayerManager
    {
        private readonly List<IMapLayer> m_layers = new List<IMapLayer>();
        private readonly Dictionary<Guid, int> m_indexes = new Dictionary<Guid, int>();

        /// <summary>Raised with the layer whose IsDisplayed changed through ShowLayer.</summary>
        public event EventHandler<IMapLayer> LayerIsDisplayedChanged;

        public IEnumerable<IMapLayer> Layers => m_layers.OrderBy(l => m_indexes.TryGetValue(l.Id, out int i) ? i : l.Priority).ToList();

        public Guid MapId { get; private set; }

        public void SetMapId(Guid mapId)
        {
            MapId = mapId;
        }

        public virtual void AddLayer(IMapLayer layer)
        {
            if (layer != null && !ContainsLayer(layer.Id))
            {
                m_layers.Add(layer);
            }
        }

        /// <summary>Adds a layer under the id and name the map's configuration gives it.</summary>
        public void AddLayer(IMapLayer layer, Guid layerId, string name)
        {
            var visuals = layer as Lantedor.Mapping.Controls.MapVisualsLayer;
            if (visuals != null)
            {
                visuals.Id = layerId;
                visuals.DisplayName = visuals.Title = name;
            }
            AddLayer(layer);
        }

        public bool ContainsLayer(Guid layerId)
        {
            return m_layers.Any(l => l.Id == layerId);
        }

        public IMapLayer GetLayer(Guid layerId)
        {
            return m_layers.FirstOrDefault(l => l.Id == layerId);
        }

        public virtual void RemoveLayer(Guid layerId)
        {
            m_layers.RemoveAll(l => l.Id == layerId);
            m_indexes.Remove(layerId);
        }

        public virtual void RemoveAllLayers()
        {
            m_layers.Clear();
            m_indexes.Clear();
        }

        public void SetLayerIndex(Guid layerId, int index)
        {
            m_indexes[layerId] = index;
        }

        public void ShowLayer(Guid layerId)
        {
            IMapLayer layer = GetLayer(layerId);
            if (layer != null && !layer.IsDisplayed)
            {
                layer.IsDisplayed = true;
                LayerIsDisplayedChanged?.Invoke(this, layer);
            }
        }
    }
}
