// Written from its callers (MapHost, GeographicMapCanvas, the layers audit formatter): the workspace
// service of the maps: the views of map objects, the layers the maps offer and the areas (maps) that
// hold entities. The client application registers it.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapService
    {
        IList<IMapObjectView> CreateViews(IList<IMapObject> mapObjects, IMapContext context);

        IEnumerable<ILayerDescriptor> GetLayers();

        void UnregisterLayers();

        /// <summary>The areas whose maps show the entity.</summary>
        IList<IBOEntity> GetAreasFromEntity(Guid entityId);

        IList<IBOEntity> GetAreasFromEntities(IEnumerable<Guid> entities);

        /// <summary>Lets the user choose among the areas whose maps show the entity; null when cancelled.</summary>
        IBOEntity SelectAreaFromEntity(Guid entityId);

        IBOEntity SelectAreaFromEntities(IEnumerable<Guid> entities);
    }
}
