using System;
using Lantedor.Platform.Interfaces.Maps;

namespace Lantedor.Platform.Maps.Common
{
    /// <summary>
    /// Context for the map.
    /// </summary>
    public sealed class MapContext : IMapContext
    {
        #region Properties

        /// <summary>
        /// Gets the edit mode.
        /// </summary>
        /// <value>
        /// The edit mode.
        /// </value>
        public bool EditMode { get; }

        /// <summary>
        /// Gets the map identifier.
        /// </summary>
        /// <value>
        /// The map identifier.
        /// </value>
        public Guid MapId { get; }

        /// <summary>
        /// Gets the type of the map.
        /// </summary>
        /// <value>
        /// The type of the map.
        /// </value>
        public Guid MapType { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MapContext"/> class.
        /// </summary>
        /// <param name="mapId">The map identifier.</param>
        /// <param name="editMode">if set to <c>true</c> [edit mode].</param>
        /// <param name="mapType">The type of the map.</param>
        public MapContext(Guid mapId, bool editMode, Guid mapType)
        {
            // Properties are get-only and set only here, so an instance never changes after
            // construction.
            MapId = mapId;
            EditMode = editMode;
            MapType = mapType;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="string"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // GetType returns the runtime type, which is always MapContext because the class is
            // sealed. Output looks like "MapContext: {map guid}, Edit=True, Type={type guid}".
            return $"{GetType().Name}: {MapId}, Edit={EditMode}, Type={MapType}";
        }
        #endregion
    }
}
