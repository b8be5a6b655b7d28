// Stand-in for the map engine's manager of item layers (the engine is a renderer and is not here):
// the objects put in each layer, and which layers hold content.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Mapping.Interface;

namespace Lantedor.Mapping.Layers
{
    public class MapLayerManager : LayerManager
    {
        private readonly Dictionary<Guid, List<object>> m_objects = new Dictionary<Guid, List<object>>();
        private readonly HashSet<Guid> m_withContent = new HashSet<Guid>();

        /// <summary>Every object placed in a layer.</summary>
        public IList<object> Views => m_objects.Values.SelectMany(v => v).ToList();

        public void AddObject(object item, Guid layerId)
        {
            if (!m_objects.TryGetValue(layerId, out List<object> objects))
            {
                m_objects[layerId] = objects = new List<object>();
            }
            if (!objects.Contains(item))
            {
                objects.Add(item);
            }
        }

        public void RemoveObject(object item, Guid layerId)
        {
            if (m_objects.TryGetValue(layerId, out List<object> objects))
            {
                objects.Remove(item);
            }
        }

        /// <summary>Marks a layer as holding content though its objects are elsewhere (in a cluster).</summary>
        public void IndicateHasContent(Guid layerId)
        {
            m_withContent.Add(layerId);
        }

        public bool IsLayerEmpty(Guid layerId)
        {
            return !m_withContent.Contains(layerId) && (!m_objects.TryGetValue(layerId, out List<object> objects) || objects.Count == 0);
        }

        public override void RemoveLayer(Guid layerId)
        {
            base.RemoveLayer(layerId);
            m_objects.Remove(layerId);
            m_withContent.Remove(layerId);
        }

        public override void RemoveAllLayers()
        {
            base.RemoveAllLayers();
            m_objects.Clear();
            m_withContent.Clear();
        }
    }
}
