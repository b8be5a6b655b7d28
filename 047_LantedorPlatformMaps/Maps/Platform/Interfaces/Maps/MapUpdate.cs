// Written from its callers (MapObject.Invalidate, MapHost): one change of one map object.
using System;

namespace Lantedor.Platform.Interfaces.Maps
{
    public sealed class MapUpdate
    {
        public MapUpdate(Guid id, MapObjectValidFlags flags, bool isLocalUpdate)
        {
            Id = id;
            Flags = flags;
            IsLocalUpdate = isLocalUpdate;
        }

        /// <summary>The map object's id.</summary>
        public Guid Id { get; private set; }

        public MapObjectValidFlags Flags { get; private set; }

        /// <summary>Whether the change was made here rather than received from the system.</summary>
        public bool IsLocalUpdate { get; private set; }
    }
}
