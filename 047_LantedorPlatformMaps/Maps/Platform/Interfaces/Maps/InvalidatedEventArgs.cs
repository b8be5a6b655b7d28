// Written from its callers (MapObjectProviderBase, MapHost): the map objects a provider added,
// removed or changed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Platform.Interfaces.Maps
{
    public class InvalidatedEventArgs : EventArgs
    {
        public InvalidatedEventArgs(Guid specificProvider, IList<IMapObject> addedItems, IList<IMapObject> removedItems, IList<IMapObject> invalidatedItems, IList<MapUpdate> updates)
        {
            SpecificProvider = specificProvider;
            AddedItems = addedItems;
            RemovedItems = removedItems;
            InvalidatedItems = invalidatedItems;
            Updates = updates;
        }

        /// <summary>The provider the change is for; empty for every host.</summary>
        public Guid SpecificProvider { get; private set; }

        public IList<IMapObject> AddedItems { get; private set; }

        public IList<IMapObject> RemovedItems { get; private set; }

        public IList<IMapObject> InvalidatedItems { get; private set; }

        public IList<MapUpdate> Updates { get; private set; }

        /// <summary>
        /// Whether the change concerns a map: an object of that map (or of none) was added, removed
        /// or changed, or updates by id were reported.
        /// </summary>
        public bool IsImpacted(Guid mapId)
        {
            Func<IList<IMapObject>, bool> onMap = items => items != null && items.Any(item => item.Map == null || item.Map == mapId);
            return onMap(AddedItems) || onMap(RemovedItems) || onMap(InvalidatedItems) || (Updates != null && Updates.Count > 0);
        }
    }
}
