// Written from its caller (ShapeItem): the colour a shape takes for the state of its entity: the
// colour of the first state colour whose state the entity is in, else the shape's own background.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Maps.Helpers
{
    public static class ItemColorHelper
    {
        public static Brush GetShapeColor(IDatastoreProxy proxy, Guid entityId, List<MapItemStateColor> stateColors, Brush background)
        {
            if (proxy != null && entityId != Guid.Empty && stateColors != null && stateColors.Count > 0)
            {
                var entity = proxy.EntityManager.GetEntity<IBOEntity>(entityId);
                if (entity != null)
                {
                    string state = MapItemStateColor.GetState(entity);
                    MapItemStateColor match = stateColors.FirstOrDefault(c => string.Equals(c.State, state, StringComparison.OrdinalIgnoreCase));
                    if (match != null)
                    {
                        return new SolidColorBrush(match.Color);
                    }
                }
            }
            return background;
        }
    }
}
