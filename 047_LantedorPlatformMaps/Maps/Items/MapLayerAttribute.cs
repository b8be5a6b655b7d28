// Written from its users (the map items Camera, Door, Zone, ...): the layer a kind of map item is
// drawn in, with the resource id of its name and its drawing priority.
using System;

namespace Lantedor.Platform.Maps.Items
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class MapLayerAttribute : Attribute
    {
        public MapLayerAttribute(string id, int nameId, int priority)
        {
            Id = new Guid(id);
            NameId = nameId;
            Priority = priority;
        }

        public Guid Id { get; private set; }

        public int NameId { get; private set; }

        public int Priority { get; private set; }
    }
}
