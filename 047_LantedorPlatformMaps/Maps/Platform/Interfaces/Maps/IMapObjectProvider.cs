// Written from its implementer (MapObjectProviderBase) and callers (MapObject, MapHost): a plug-in
// that supplies the objects of a map.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapObjectProvider : IDisposable
    {
        event EventHandler<InvalidatedEventArgs> Invalidated;

        Guid UniqueId { get; }

        bool IsGlobal { get; }

        int Priority { get; }

        void Initialize(Lantedor.Workspace.IWorkspace workspace);

        IList<IMapObject> Build(Guid mapId, FieldsCollection fields);

        void Invalidate(MapUpdate update);

        void Invalidate(IList<MapUpdate> updates);
    }
}
