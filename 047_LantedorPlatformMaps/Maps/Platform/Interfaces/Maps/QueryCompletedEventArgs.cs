// Written from its raiser (MapObjectProviderBase): the map objects a provider's query found.
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Interfaces.Maps
{
    public class QueryCompletedEventArgs : EventArgs
    {
        public QueryCompletedEventArgs(IList<IMapObject> mapObjects)
        {
            MapObjects = mapObjects;
        }

        public IList<IMapObject> MapObjects { get; }
    }
}
