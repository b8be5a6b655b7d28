// Written from its callers (MapHost, MapObjectProviderBase): what a map object query asks for: the map
// (or the area holding it), the area in view, the page and tile the map shows in, and the providers.
using System;
using System.Collections.Generic;
using Lantedor.Mapping.Interface;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Platform.Interfaces.Maps
{
    public class MapObjectBuilderContext
    {
        public MapObjectBuilderContext(Guid mapId, LatLngRectangle viewArea, object page, ITileState tileState, IList<Guid> specificProviders, bool isEditMode)
        {
            MapId = mapId;
            ViewArea = viewArea;
            Page = page;
            TileState = tileState;
            SpecificProviders = specificProviders ?? new List<Guid>();
            IsEditMode = isEditMode;
        }

        public Guid MapId { get; }

        public LatLngRectangle ViewArea { get; }

        public object Page { get; }

        public ITileState TileState { get; }

        /// <summary>The providers asked; every provider when empty.</summary>
        public IList<Guid> SpecificProviders { get; }

        public bool IsEditMode { get; }
    }
}
