// The client application's map service (047's IMapService): the views of the map objects (each object builds its own),
// the layers of the map items ([MapLayer] on 047's items and the modules' ones) and the maps whose objects link an
// entity, read through the workspace's connection.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Controls;
using Lantedor.Platform.Maps.Items;
using Lantedor.Platform.Maps.Layers;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace ClientHost
{
    public class MapService : IMapService
    {
        private readonly IWorkspace m_workspace;
        private readonly List<Type> m_moduleTypes = new List<Type>();
        private List<ILayerDescriptor> m_layers;

        public MapService(IWorkspace workspace)
        {
            m_workspace = workspace;
        }

        /// <summary>Adds the types the modules discovered, whose map items may name layers of their own.</summary>
        public void Add(IEnumerable<ModuleBase> modules)
        {
            m_moduleTypes.AddRange(modules.SelectMany(m => m.DiscoveredTypes));
            m_layers = null;
        }

        /// <summary>The view each map object builds for the map; objects that build none are left out.</summary>
        public IList<IMapObjectView> CreateViews(IList<IMapObject> mapObjects, IMapContext context)
        {
            return mapObjects.Select(o => o.CreateView(context)).Where(v => v != null).ToList();
        }

        /// <summary>A layer for each [MapLayer] of the map items (047's and the modules'), by its id, named from the string table.</summary>
        public IEnumerable<ILayerDescriptor> GetLayers()
        {
            if (m_layers == null)
            {
                m_layers = typeof(MapHost).Assembly.GetTypes().Concat(m_moduleTypes)
                    .Select(t => (MapLayerAttribute)Attribute.GetCustomAttribute(t, typeof(MapLayerAttribute)))
                    .Where(a => a != null).GroupBy(a => a.Id).Select(g => g.First())
                    .Select(a => (ILayerDescriptor)new LayerDescriptor(a.Id, TLanguage.GetString(a.NameId), a.Priority)).ToList();
            }

            return m_layers;
        }

        /// <summary>Forgets the layers: the next GetLayers makes them anew.</summary>
        public void UnregisterLayers()
        {
            m_layers = null;
        }

        /// <summary>The maps the user sees that hold an object linked to the entity.</summary>
        public IList<IBOEntity> GetAreasFromEntity(Guid entityId)
        {
            return GetAreasFromEntities(new[] { entityId });
        }

        public IList<IBOEntity> GetAreasFromEntities(IEnumerable<Guid> entities)
        {
            IEntityManager manager = m_workspace.Proxy.EntityManager;
            var ids = new HashSet<Guid>(entities);
            return manager.GetEntityList(EntityType.Map).Select(id => manager.GetEntity<IBOMap>(id))
                .Where(map => map != null && map.MapObjects.Any(o => o.Link.HasValue && ids.Contains(o.Link.Value)))
                .Cast<IBOEntity>().ToList();
        }

        /// <summary>The first map that shows the entity (the only one, usually); null when none does.</summary>
        public IBOEntity SelectAreaFromEntity(Guid entityId)
        {
            return GetAreasFromEntity(entityId).FirstOrDefault();
        }

        public IBOEntity SelectAreaFromEntities(IEnumerable<Guid> entities)
        {
            return GetAreasFromEntities(entities).FirstOrDefault();
        }
    }
}
