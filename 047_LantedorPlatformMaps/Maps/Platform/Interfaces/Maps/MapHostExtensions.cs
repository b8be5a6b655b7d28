// Written from its caller (MapHostDlg): zooming on an entity with no event fields.
using System;

namespace Lantedor.Platform.Interfaces.Maps
{
    public static class MapHostExtensions
    {
        public static void ZoomOnEntity(this IMapHost host, Guid entityId)
        {
            host.ZoomOnEntity(entityId, null);
        }
    }
}
