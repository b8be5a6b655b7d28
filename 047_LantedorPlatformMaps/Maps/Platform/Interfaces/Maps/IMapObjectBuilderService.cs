// Written from its callers (MapHost, the smart-click menu): the workspace service that builds the map
// objects of a map from the providers, in the background. The client application registers it.
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapObjectBuilderService
    {
        /// <summary>Raised when a provider's objects changed.</summary>
        event EventHandler<InvalidatedEventArgs> Invalidated;

        IAsyncResult BeginQuery(MapObjectBuilderContext context, AsyncCallback callback, object state);

        IList<IMapObject> EndQuery(IAsyncResult result);
    }
}
