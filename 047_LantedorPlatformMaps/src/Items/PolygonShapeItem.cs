using Lantedor.Geometry;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.MapObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Lantedor.Platform.Maps.Items
{
    /// <summary>
    ///     A class that represents polyline or polygon shapes
    /// </summary>
    public class PolygonShapeItem : ShapeItem
    {
        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether the notification is enabled on mouse over (enabled for PolyLine and Polygon)
        /// </summary>
        /// <value>
        /// <c>true</c> if the notification is enabled when the mouse is over the shape item; otherwise, <c>false</c>.
        /// </value>
        public override bool ShowNotificationOnMouseOver => true;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is editing.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is editing, otherwise, <c>false</c>.
        /// </value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsEditing { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is polyline.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is polyline; otherwise, <c>false</c>.
        /// </value>
        public bool IsPolyline { get; set; }

        /// <summary>
        ///     Gets the identifier of the dedicated map layer for this shape item.
        /// </summary>
        /// <value>A shape layer identifier.</value>
        public override Guid LayerId => MapsHelper.GetLayerIdForEntityType(GetEntityType());

        /// <summary>
        ///     type of the map object.
        /// </summary>
        /// <value>
        ///     The type of the map object.
        /// </value>
        public override Guid Type
        {
            // Maps the entity type to its map object type id. An area logical group maps to the
            // intrusion area id, and any other entity type falls back to the generic polygon id.
            get
            {
                switch (GetEntityType())
                {
                    case Synergis.Common.Enumerations.EntityType.Alarm:
                        return EntityTypeId.Alarm;
                    case Synergis.Common.Enumerations.EntityType.Area:
                        return EntityTypeId.Area;
                    case Synergis.Common.Enumerations.EntityType.AreaLogicalGroup:
                        return EntityTypeId.IntrusionArea;
                    case Synergis.Common.Enumerations.EntityType.ParkingZone:
                        return EntityTypeId.ParkingZone;
                    case Synergis.Common.Enumerations.EntityType.Zone:
                        return EntityTypeId.Zone;
                    default:
                        return EntityTypeId.Polygon;
                }
            }
        }

        /// <summary>
        ///     Gets a value indicating whether [use default bounds].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [use default bounds]; otherwise, <c>false</c>.
        /// </value>
        public override bool UseDefaultBounds => false;

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PolygonShapeItem"/> class.
        /// </summary>
        public PolygonShapeItem()
            : base(null, new Polyline())
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PolygonShapeItem"/> class from its map object.
        /// </summary>
        public PolygonShapeItem(MOPolygon polygon)
            : base(polygon, new Polyline())
        {
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Re-position the Shape/Polygon
        /// </summary>
        /// <param name="mapEngine">Map Engine</param>
        public override void Reposition(IMapEngine mapEngine)
        {
            // Without an engine nothing can be converted, so the on-screen shape is left as it is.
            if (mapEngine == null) { return; }
            var MapPoints = this.GetPoints();

            // With no stored points the shape keeps its current pixel points rather than being
            // emptied.
            if (MapPoints == null || MapPoints.Count == 0) { return; }
            var ConvPointCollection = new List<Point>();
            foreach (var point in MapPoints)
            {
                // Stored points hold longitude in X and latitude in Y, as written by SetPosition,
                // so Y is passed first.
                var convPoint = mapEngine.CoordinateToPixel(new Coordinate(point.Y, point.X));

                // Points the engine cannot convert are dropped, so the drawn shape can have fewer
                // vertices than are stored.
                if (convPoint.HasValue)
                {
                    ConvPointCollection.Add(convPoint.Value);
                }
            }
            // The shape is rebuilt with a new point collection on every reposition. Returning here
            // keeps the Polyline branch from running as well.
            if (this.Shape is Polygon)
            {
                (this.Shape as Polygon).Points = new PointCollection(ConvPointCollection);
                return;
            }

            if (this.Shape is Polyline)
            {
                (this.Shape as Polyline).Points = new PointCollection(ConvPointCollection);
            }
        }

        /// <summary>
        /// Sets the position of the shape item based on the associated map object.
        /// </summary>
        /// <param name="mapEngine">The map engine.</param>
        public override void SetPosition(IMapEngine mapEngine)
        {
            if (mapEngine == null)
                return;
            // Any shape type other than Polyline or Polygon yields an empty collection, which
            // leads to an early return below.
            var shape = this.Shape is Polyline ? (this.Shape as Polyline).Points : this.Shape is Polygon ? (this.Shape as Polygon).Points : new PointCollection();

            // When there are no pixel points, the stored points are kept as they are instead of
            // being cleared.
            if (shape == null || !shape.Any())
            {
                return;
            }

            this.SetPosition(mapEngine, shape);
        }

        /// <summary>
        /// Sets the position of the shape item based on the list of points.
        /// </summary>
        /// <param name="mapEngine">The map engine.</param>
        /// <param name="points">The points.</param>
        public override void SetPosition(IMapEngine mapEngine, PointCollection points)
        {
            if (mapEngine == null)
                return;

            // The base is updated first, then the stored points are rebuilt from the same pixels.
            base.SetPosition(mapEngine, points);

            // The stored points are fully replaced, one per pixel point, in the same order.
            Points.Clear();
            foreach (Point point in points)
            {
                Coordinate latlon = mapEngine.PixelToCoordinate(point);
                // Stored as (longitude, latitude). For example, latitude 46.8 and longitude -71.2
                // are stored as (-71.2, 46.8).
                Points.Add(new Point(latlon.Longitude, latlon.Latitude));
            }
        }

        /// <summary>
        ///     Gets the bounding rectangle of the shape.
        /// </summary>
        /// <returns></returns>
        public override Rect GetBounds()
        {
            // Stays empty when there is no shape, no points, or a shape type other than Polyline
            // or Polygon.
            var result = Rect.Empty;
            if (this.Shape != null)
            {
                var shape = this.Shape is Polyline ? (this.Shape as Polyline).Points : this.Shape is Polygon ? (this.Shape as Polygon).Points : new PointCollection();
                if (shape != null && shape.Any())
                {
                    // The bounds are in pixels. For example, points (10,20), (40,5) and (25,60)
                    // give left 10, top 5, width 30 and height 55.
                    var left = shape.Min(p => p.X);
                    var top = shape.Min(p => p.Y);
                    var width = shape.Max(p => p.X) - left;
                    var height = shape.Max(p => p.Y) - top;
                    result = new Rect(left, top, width, height);
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the Points of polygon/polyline
        /// </summary>
        /// <returns></returns>
        public override List<System.Windows.Point> GetPoints()
        {
            return this.Points;
        }

        /// <summary>
        /// Creates the type of the map object corresponding to the selected shape type in MapEditor
        /// </summary>
        /// <returns>
        /// Map object
        /// </returns>
        protected override IMapObject CreateMapObject()
        {
            // An MOPolygon is created for every entity type. Whether it is a polyline is set
            // later, in FillMapObject.
            return new MOPolygon();
        }

        /// <summary>
        /// Adds the point.
        /// </summary>
        /// <param name="newPoint">The new point.</param>
        public void AddPoint(Point newPoint)
        {
            // Points are only added when the shape is a Polyline. A point exactly equal to one
            // already present is ignored.
            var polyline = this.Shape as Polyline;

            if (polyline != null && !polyline.Points.Contains(newPoint))
            {
                polyline.Points.Add(newPoint);
            }
        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// Arranges the content of the shape item.
        /// </summary>
        /// <param name="arrangeBounds">The computed size that is used to arrange the content.</param>
        /// <returns>
        /// The size passed in <paramref name="arrangeBounds"/>.
        /// </returns>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            base.ArrangeOverride(arrangeBounds);

            // The full arrange size is returned, whatever the base arrangement settles on.
            return arrangeBounds;
        }

        /// <summary>
        /// Fills the map object.
        /// </summary>
        /// <param name="obj">The object.</param>
        protected override void FillMapObject(IMapObject obj)
        {
            // The base fields are filled before the polyline flag is set.
            base.FillMapObject(obj);

            var shapeItem = obj as MOPolygon;
            // Any other object type gets only the base fill.
            if (shapeItem != null)
            {
                shapeItem.IsPolyline = this.IsPolyline;
            }
        }

        /// <summary>
        /// Measures the shape item.
        /// </summary>
        /// <param name="constraint">The available size.</param>
        /// <returns>
        /// The render size of the visual parent when it is a <see cref="T:System.Windows.UIElement"/>; otherwise, the size computed by the base class.
        /// </returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // The base measure still runs, but when the parent is a UIElement the item takes the
            // parent's whole render size.
            var result = base.MeasureOverride(constraint);

            var element = this.VisualParent as UIElement;
            return element != null ? element.RenderSize : result;
        }

        #endregion
    }
}
