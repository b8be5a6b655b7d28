using System;

namespace Lantedor.Synergis.Common
{
    // The ids 047 (the map library) names, written from its callers.
    public static partial class Guids
    {
        /// <summary>The map shown when no map is chosen (the world map).</summary>
        public static readonly Guid DefaultMapId = new Guid("00000000-0000-0000-0000-00000000000d");
    }
}
