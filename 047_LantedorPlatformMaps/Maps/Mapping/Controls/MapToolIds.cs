// Written from its caller (GeographicMapCanvas): the ids of the map control's mouse tools.
using System;

namespace Lantedor.Mapping.Controls
{
    public static class MapToolIds
    {
        /// <summary>Selects the items inside the rectangle the mouse draws.</summary>
        public static readonly Guid MapRectangleTool = new Guid("3f0c6a52-0d3b-4b77-9e3c-4b0c1f6d2a11");
    }
}
