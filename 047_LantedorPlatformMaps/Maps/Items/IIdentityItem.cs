// Written from its callers (MapHost): a map view that stands for one Directory entity.
using System;

namespace Lantedor.Platform.Maps.Items
{
    public interface IIdentityItem
    {
        Guid EntityId { get; }
    }
}
