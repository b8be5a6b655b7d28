using System;
using System.Windows;
using Lantedor.Geometry;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Platform.Windows.Data.ContextualActions;

namespace Lantedor.Platform.Maps.ContextualActions
{
    /// <summary>
    /// The context that provides information about the map that raised a context.
    /// </summary>
    public sealed class MapContextualActionContext : ContextualActionContext, IMapContextualActionContext
    {
        #region Properties

        /// <summary>
        /// Returns whether the context menu was triggered in edit mode.
        /// </summary>
        public bool EditMode { get; private set; }

        /// <inheritdoc />
        public override Guid Id => ContextualActionContextGuids.Map;

        /// <summary>
        /// Returns the map location where the context was triggered.
        /// </summary>
        public Coordinate Location { get; private set; }

        /// <summary>
        /// Returns the guid of the map where the context was triggered.
        /// </summary>
        public Guid MapId { get; private set; }

        /// <summary>
        /// Returns the type of map.
        /// </summary>
        public Guid MapType { get; private set; }

        /// <summary>
        /// Returns the guid of the entity that is currently selected on the map.
        /// </summary>
        public Guid SelectedEntity { get; private set; }

        /// <summary>
        /// Returns the area that is visible in the map control.
        /// </summary>
        public LatLngRectangle ViewArea { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MapContextualActionContext"/> class.
        /// </summary>
        /// <param name="target">A reference to the <see cref="UIElement"/> on which the context menu was called.</param>
        /// <param name="mapId">The guid of the map that raised the context.</param>
        /// <param name="location">The location of the context call on the map where it was called.</param>
        /// <param name="viewArea">The area of the map that is currently visible on the MapControl.</param>
        /// <param name="selectedEntity">The selected entity at the time the context was raised.</param>
        /// <param name="editMode">Whether or not the map was open in edit mode.</param>
        /// <param name="mapType">The map type of the map that raised the context.</param>
        public MapContextualActionContext(UIElement target, Guid mapId, Coordinate location, LatLngRectangle viewArea, Guid selectedEntity, bool editMode, Guid mapType) : base(target)
        {
            // All values are captured once here. The setters are private, so the context is a
            // snapshot of the map when the menu opened. Id is always the map context GUID,
            // whatever these arguments are.
            MapId = mapId;
            Location = location;
            // This is the area visible when the menu opened. It is not updated if the map is
            // panned or zoomed afterwards.
            ViewArea = viewArea;
            SelectedEntity = selectedEntity;
            EditMode = editMode;
            MapType = mapType;
        }
        #endregion
    }
}
