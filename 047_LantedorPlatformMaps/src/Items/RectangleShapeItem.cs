using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.MapObjects;
using System;
using System.Windows.Shapes;

namespace Lantedor.Platform.Maps.Items
{
    /// <summary>
    /// A rectangle shape on the map. Its type is always the rectangle id, and no entity type is
    /// taken into account.
    /// </summary>
    public class RectangleShapeItem : ShapeItem
    {
        #region Public Properties
        /// <summary>
        /// Gets a value indicating whether the notification is enabled on mouse over (enabled for Rectangle)
        /// </summary>
        /// <value>
        /// <c>true</c> if the notification is enabled when the mouse is over the shape item; otherwise, <c>false</c>.
        /// </value>
        public override bool ShowNotificationOnMouseOver => true;
        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public override Guid Type => EntityTypeId.Rectangle;
        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleShapeItem"/> class.
        /// </summary>
        public RectangleShapeItem()
            : base(null, new Rectangle())
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleShapeItem"/> class.
        /// </summary>
        /// <param name="rectangle">The rectangle.</param>
        public RectangleShapeItem(MORectangle rectangle)
            : base(rectangle, new Rectangle())
        {

        }

        /// <summary>
        /// Creates the map object.
        /// </summary>
        /// <returns>The equivalent map object.</returns>
        protected override IMapObject CreateMapObject()
        {
            // Used when no map object is passed in. The constructor that takes an MORectangle
            // wraps the given object instead.
            return new MORectangle();
        }
    }
}
