// Written from its caller (MapToolCategory): a tool of the map designer, released when its category
// drops it.
using System;

namespace Lantedor.Platform.Maps.Designer
{
    public class MapTool : IDisposable
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
