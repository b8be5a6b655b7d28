// Written from its callers: the pool of tile servers TilesMapProvider asks (GeographicMapCanvas).
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Maps.Interfaces
{
    public interface ITilesMapServerProvider
    {
        List<string> BaseUris { get; }

        event EventHandler MapServerChanged;
    }
}
