namespace Lantedor.Platform.Maps.Layers.Visual
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using Lantedor.Geometry;
    using Lantedor.Mapping.Interface;
    using Lantedor.Platform.Interfaces.Maps;

    /// <summary>
    /// The polyline visual class
    /// </summary>
    public sealed class PolyLineVisual : KmlVisual, IVisualIdentity
    {
        #region Private fields

        /// <summary>
        /// Exactly one of these is set, chosen by the constructor. IsFill, GetPoints, Marker and
        /// the colour and width helpers all depend on that.
        /// </summary>
        private readonly MapLine m_line;
        private readonly MapPolygon m_polygon;

        /// <summary>
        /// This stroke width is used when the line or polygon gives none.
        /// </summary>
        private const double DefaultWidth = 1;
        #endregion
        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="PolyLineVisual"/> class.
        /// </summary>
        public PolyLineVisual(MapLine line, IMapObject mapObject)
            : base(mapObject)
        {
            m_line = line;
            m_polygon = null;
            // line must not be null, because its points are read at once.
            InitializeMapObject(line.MapPoints);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PolyLineVisual"/> class.
        /// </summary>
        public PolyLineVisual(MapPolygon polygon, IMapObject mapObject)
            : base(mapObject)
        {
            m_line = null;
            m_polygon = polygon;
            InitializeMapObject(polygon.MapPoints);
        }

        #endregion

        #region IVisualIdentity members

        /// <summary>
        /// Gets the name displayed to the user
        /// </summary>
        public string Name => Marker == null ? string.Empty : Marker.Name;

        /// <summary>
        /// Gets the description displayed to the user
        /// </summary>
        public string Description => Marker == null ? string.Empty : Marker.Description;
        #endregion

        #region Properties

        /// <summary>
        /// Gets coordinates of the polyline/polygon
        /// </summary>
        public List<Coordinate> Coordinates => m_coordinates;

        /// <summary>
        /// Gets a value indicating whether the map polygon is full or not
        /// </summary>
        public bool IsFill => (m_polygon != null);

        /// <summary>
        /// Gets a value indicating whether there is inner boundary on the map polygon
        /// </summary>
        private bool IsInnerBoundaryDefined => (m_polygon != null) && (m_polygon.MapInnerPoints.Count > 0);

        /// <summary>
        /// Gets the marker associated to the line return null otherwise
        /// </summary>
        public MapLine MapLine => m_line;

        /// <summary>
        /// Gets the polygon associated to the map polygon
        /// </summary>
        public MapPolygon MapPolygon =>  m_polygon; 

        /// <summary>
        /// Gets the marker associated to the map polygon or a map polyline
        /// </summary>
        private MapMarker Marker => m_line as MapMarker ?? m_polygon;
        #endregion

        #region IMapVisualObject members

        /// <summary>
        /// Update the polyline visual for the specified <see cref="IMapEngine"/>.
        /// </summary>
        /// <param name="mapEngine">The <see cref="IMapEngine"/> used to reposition the visual.</param>
        public override void RepositionVisual(IMapEngine mapEngine)
        {
            if (mapEngine != null)
            {
                // The shape is drawn only when its bounding box intersects the visible map area.
                var visibleZone = mapEngine.GetLatLngBounds();
                bool isVisible = visibleZone.IntersectWith(m_boundingBox);

                this.RenderVisual(new Point(), isVisible);
            }
        }

        /// <summary>
        /// Render the visibility
        /// </summary>
        /// <param name="pt">This point</param>
        /// <param name="isVisible">True if the object is visible or not</param>
        public void RenderVisual(Point pt, bool isVisible)
        {
            if (MapEngine == null)
            {
                return;
            }

            // RenderOpen runs in every case, so a shape that is off-screen or hidden has its
            // previous drawing replaced by an empty one.
            using (var dc = RenderOpen())
            {
                if (isVisible && this.Visibility == Visibility.Visible)
                {
                    var mapPoints = this.GetPoints();
                    var syreonGeometry = new StreamGeometry();
                    using (var stream = syreonGeometry.Open())
                    {
                        var mapPointsArray = mapPoints as MapPoint[] ?? mapPoints.ToArray();
                        // First throws on an empty point list, so at least one point is required.
                        var mapPoint = mapPointsArray.First();
                        var coordinate = new Coordinate(mapPoint.Latitude, mapPoint.Longitude);
                        var begordinate = MapEngine.CoordinateToPixel(coordinate);
                        var hasBeginAndDidBeginFigure = false;
                        // If the first point cannot be projected, no figure is begun and nothing
                        // is drawn. The figure is closed only when the first and last points share
                        // a coordinate, and it is filled only for polygons.
                        if (begordinate.HasValue)
                        {
                            stream.BeginFigure(begordinate.Value, this.IsFill, mapPointsArray.First().HasSameCoordinate(mapPointsArray.Last()));
                            hasBeginAndDidBeginFigure = true;
                        }

                        var listPoints = new List<Point>();
                        // Points that cannot be projected are dropped, and their neighbours are
                        // joined directly.
                        foreach (var syreonPoint in mapPointsArray.Skip(1))
                        {
                            coordinate = new Coordinate(syreonPoint.Latitude, syreonPoint.Longitude);
                            var point = MapEngine.CoordinateToPixel(coordinate);
                            if (point.HasValue)
                            {
                                listPoints.Add(point.Value);
                            }
                        }

                        if (hasBeginAndDidBeginFigure)
                        {
                            stream.PolyLineTo(listPoints, true, true);
                        }
                    }

                    // Inner boundaries are cut out as holes. For lines the fill brush is null, so
                    // only the stroke is drawn.
                    dc.DrawGeometry(this.GetFillColor(), new Pen(this.GetStrokeColor(), this.GetWidth()), this.IsInnerBoundaryDefined ? this.GetCombinedGeometry(syreonGeometry) : syreonGeometry);
                }
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Initialize the map object
        /// </summary>
        /// <param name="points">Get points to objects</param>
        private void InitializeMapObject(IEnumerable<MapPoint> points)
        {
            var mapPoints = points as MapPoint[] ?? points.ToArray();
            var length = mapPoints.Length;

            // With no points, neither the bounding box nor the centre coordinate is set.
            if (length > 0)
            {
                // The minimums start at the top of the range and the maximums at the bottom, so
                // the first point sets all four values.
                var minLat = 90.0;
                var minLong = 180.0;
                var maxLat = -90.0;
                var maxLong = -180.0;
                double sumLat = 0.0;
                double sumLong = 0.0;

                foreach (var mapPoint in mapPoints)
                {
                    var latitude = mapPoint.Latitude;
                    var longitude = mapPoint.Longitude;

                    minLat = Math.Min(minLat, latitude);
                    minLong = Math.Min(minLong, longitude);
                    maxLat = Math.Max(maxLat, latitude);
                    maxLong = Math.Max(maxLong, longitude);

                    sumLat += mapPoint.Latitude;
                    sumLong += mapPoint.Longitude;

                    m_coordinates.Add(new Coordinate(mapPoint.Latitude, mapPoint.Longitude));
                }

                // Arguments are passed as max latitude, min longitude, min latitude, max
                // longitude. For points (10,20) and (12,18) that gives 12, 18, 10, 20.
                m_boundingBox = new LatLngRectangle(maxLat, minLong, minLat, maxLong);
                // The centre is the plain mean of the vertices, so a repeated closing point counts
                // twice. For (10,20) and (12,18) the centre is (11,19).
                m_coordinate = new Coordinate(sumLat / length, sumLong / length);
            }
        }

        /// <summary>
        /// Get the points
        /// </summary>
        /// <returns>The map points.</returns>
        private IEnumerable<MapPoint> GetPoints()
        {
            // This relies on exactly one of m_line and m_polygon being set.
            return m_line == null ? m_polygon.MapPoints : m_line.MapPoints;
        }

        /// <summary>
        /// Get the width
        /// </summary>
        /// <returns>The width</returns>
        private double GetWidth()
        {
            double width = DefaultWidth;

            if (m_line != null)
            {
                if (m_line.Width.HasValue)
                {
                    width = m_line.Width.Value;
                }
            }

            if (m_polygon != null)
            {
                if (m_polygon.OutlineWidth.HasValue)
                {
                    width = m_polygon.OutlineWidth.Value;
                }
            }

            return width;
        }

        /// <summary>
        /// Get the stroke color
        /// </summary>
        /// <returns>The brush</returns>
        private Brush GetStrokeColor()
        {
            // The default stroke is blue at alpha 127 out of 255, about half opacity.
            var brush = new SolidColorBrush(Color.FromArgb(127, 0, 0, 255));

            if (m_line != null)
            {
                if (m_line.Color.HasValue)
                {
                    brush = new SolidColorBrush(MapMarker.ToColor(m_line.Color.Value));
                }
            }

            if (m_polygon != null)
            {
                if (m_polygon.OutlineColor.HasValue)
                {
                    brush = new SolidColorBrush(MapMarker.ToColor(m_polygon.OutlineColor.Value));
                }
            }

            return brush;
        }

        /// <summary>
        /// Get the fill color
        /// </summary>
        /// <returns>The brush</returns>
        private Brush GetFillColor()
        {
            if (m_line != null)
            {
                // Lines are never filled. A null brush draws no fill.
                return null;
            }

            // The default polygon fill is blue at alpha 63, about a quarter opacity, so the
            // outline stays stronger.
            var brush = new SolidColorBrush(Color.FromArgb(63, 0, 0, 255));

            if (m_polygon != null)
            {
                if (m_polygon.FillColor.HasValue)
                {
                    brush = new SolidColorBrush(MapMarker.ToColor(m_polygon.FillColor.Value));
                }
            }

            return brush;
        }

        /// <summary>
        /// Get the geometry for the specified points.
        /// </summary>
        /// <param name="mapPoints">The map points used to get the geometry.</param>
        /// <returns>The geometry</returns>
        private Geometry GeometryFromPoints(IEnumerable<MapPoint> mapPoints)
        {
            var streamGeometry = new StreamGeometry();
            // Projection follows the same rules as RenderVisual: an unprojectable first point
            // yields an empty figure, and other unprojectable points are skipped.
            using (var stream = streamGeometry.Open())
            {
                var points = mapPoints as MapPoint[] ?? mapPoints.ToArray();
                var mapPoint = points.First();
                var coordinate = new Coordinate(mapPoint.Latitude, mapPoint.Longitude);
                var begordinate = MapEngine.CoordinateToPixel(coordinate);
                var hasBeginAndDidBeginFigure = false;
                if (begordinate.HasValue)
                {
                    stream.BeginFigure(begordinate.Value, this.IsFill, points.First().HasSameCoordinate(points.Last()));
                    hasBeginAndDidBeginFigure = true;
                }

                var listPoints = new List<Point>();
                foreach (var syreonPoint in points.Skip(1))
                {
                    coordinate = new Coordinate(syreonPoint.Latitude, syreonPoint.Longitude);
                    var point = MapEngine.CoordinateToPixel(coordinate);

                    if (point.HasValue)
                    {
                        listPoints.Add(point.Value);
                    }
                }

                if (hasBeginAndDidBeginFigure)
                {
                    stream.PolyLineTo(listPoints, true, true);
                }
            }

            return streamGeometry;
        }

        /// <summary>
        /// Get the combined geometry for the associated map polygon.
        /// </summary>
        /// <param name="streamGeometry">The polygon geometry.</param>
        /// <returns>The combined geometry</returns>
        private Geometry GetCombinedGeometry(Geometry streamGeometry)
        {
            // Callers check IsInnerBoundaryDefined before calling this.
            if (IsInnerBoundaryDefined == false)
            {
                throw new InvalidOperationException("Calling GetCombinedGeometry without inner boundaries is not allowed");
            }

            foreach (var mapPoints in m_polygon.MapInnerPoints)
            {
                var exceptGeometry = GeometryFromPoints(mapPoints);
                // Exclude subtracts each inner ring from the running result, so several holes
                // accumulate. An inner ring lying outside the outer shape removes nothing.
                streamGeometry = Geometry.Combine(streamGeometry, exceptGeometry, GeometryCombineMode.Exclude, null);
            }

            return streamGeometry;
        }
        #endregion
        #region Private members

        /// <summary>
        /// This is filled from the constructor's points.
        /// </summary>
        private readonly List<Coordinate> m_coordinates = new List<Coordinate>();
        #endregion
    }
}
