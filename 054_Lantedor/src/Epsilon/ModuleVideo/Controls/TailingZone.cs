using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Lantedor.VideoSurveillance.BusinessObjects;

namespace Lantedor.Epsilon.ModuleVideo.Controls
{
    /// <summary>
    /// Represents the visual tailing zone shape that can be drawn on the video
    /// or client playback feature will load previously saved zone shapes.
    /// </summary>
    public class TailingZone
    {
        #region Constructors

        /// <summary>
        /// Constructor of the Zone class.
        /// </summary>
        public TailingZone(FrameworkElement item)
        {
            Item = item;
            LinkIds = new List<System.Guid>();
        }

        /// <summary>
        /// Constructor of the Zone class.
        /// </summary>
        public TailingZone(FrameworkElement item, List<System.Guid> linkIds)
        {
            Item = item;
            LinkIds = linkIds;
        }

        /// <summary>
        /// Constructor of the Zone class.
        /// </summary>
        public TailingZone(TrackingZoneXml zone, double panelWidth, double panelHeight)
        {
            // Create the right shape
            Shape shape = null;

            // Shape types other than Rectangle and Ellipse leave Item null, but LinkIds is still
            // filled below.
            if (zone.ShapeType == TrackingZoneShapeType.Rectangle)
            {
                shape = new Rectangle();
            }
            else if (zone.ShapeType == TrackingZoneShapeType.Ellipse)
            {
                shape = new Ellipse();
            }

            if (shape != null)
            {
                // Identifier
                shape.Tag = zone.Identifier;

                // Size
                shape.Width = zone.RelativeWidth * panelWidth;
                // Relative sizes are fractions of the panel, e.g. 0.25 on a 400-wide panel gives a
                // 100-wide shape.
                shape.Height = zone.RelativeHeight * panelHeight;

                // Border
                shape.StrokeThickness = zone.StrokeThickness;

                // Position
                Canvas.SetLeft(shape, TrackingZoneXml.ConvertFromRelativePosition(zone.RelativeXPosition, zone.RelativeWidth, panelWidth));
                // Position is converted from the relative value using the size too, so the size
                // must match the one used by ConvertToRelativePosition when saving.
                Canvas.SetTop(shape, TrackingZoneXml.ConvertFromRelativePosition(zone.RelativeYPosition, zone.RelativeHeight, panelHeight));

                object fillColor = System.Windows.Media.ColorConverter.ConvertFromString(zone.FillColor);
                // Falls back to SteelBlue when the stored string converts to null; an unparseable
                // string makes ConvertFromString throw instead.
                shape.Fill = fillColor == null ? Brushes.SteelBlue : new SolidColorBrush((Color)fillColor);

                object strokeColor = System.Windows.Media.ColorConverter.ConvertFromString(zone.StrokeColor);
                shape.Stroke = strokeColor == null ? Brushes.Black : new SolidColorBrush((Color)strokeColor);

                // Opacity
                shape.Opacity = zone.Opacity;

                // Rotate
                shape.RenderTransformOrigin = zone.RenderTransformOrigin;
                // A zero angle leaves RenderTransform unset, so UpdateZoneXml later keeps the
                // default angle for that shape.
                if (!zone.RotationAngle.Equals(0))
                {
                    shape.RenderTransform = new RotateTransform(zone.RotationAngle);
                }

                // Item
                Item = shape;
            }

            // Link
            LinkIds = new List<System.Guid>(zone.LinkIds);
        }

        #endregion

        #region Props

        /// <summary>
        /// Gets or sets the shape representation of the zone
        /// </summary>
        public FrameworkElement Item { get; set; }

        /// <summary>
        /// Gets the link-able items (cameras) of the zone.
        /// </summary>
        public List<System.Guid> LinkIds { get; private set; }

        /// <summary>
        /// Gets the zone's xml representing the data relative to tailing.
        /// </summary>
        public TrackingZoneXml ZoneXml { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Determines whether objects are equal.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>True if objects are equal, false otherwise.</returns>
        public override bool Equals(object obj)
        {
            // Equality and the hash code depend only on Item, so two zones wrapping the same shape
            // count as the same zone whatever their links.
            TailingZone objectToCompare = obj as TailingZone;
            if (objectToCompare == null)
            {
                return false;
            }

            return Equals(Item, objectToCompare.Item);
        }

        /// <summary>
        /// The get the hash code.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // Item is settable; changing it while the zone sits in a hash-based collection breaks
            // lookup.
            return Item != null ? Item.GetHashCode() : 0;
        }

        /// <summary>
        /// Update the zone's xml
        /// </summary>
        public void UpdateZoneXml(double panelWidth, double panelHeight)
        {
            // Zones whose Item is not a Shape keep their previous ZoneXml.
            Shape shape = Item as Shape;
            if (shape == null)
            {
                return;
            }

            TrackingZoneXml zoneXml = new TrackingZoneXml();

            // Identifier
            System.Guid id = System.Guid.NewGuid();
            if (shape.Tag != null)
            {
                // A fresh Guid is used when Tag is missing; if Tag is present but not a Guid,
                // TryParse sets id to Guid.Empty rather than keeping the new one.
                System.Guid.TryParse(shape.Tag.ToString(), out id);
            }
            zoneXml.Identifier = id;

            // Link data
            zoneXml.LinkIds.AddRange(LinkIds);

            // Fill and Stroke are read through ToString, so a null brush throws here. A non-solid
            // brush produces a string that may not convert back in the constructor.
            zoneXml.FillColor = shape.Fill.ToString();
            zoneXml.Opacity = shape.Opacity;

            // Size
            zoneXml.RelativeWidth = shape.Width / panelWidth;
            // A zero panel size gives infinite or NaN relative values.
            zoneXml.RelativeHeight = shape.Height / panelHeight;

            // Position
            zoneXml.RelativeXPosition = TrackingZoneXml.ConvertToRelativePosition(Canvas.GetLeft(shape), shape.Width, panelWidth);
            zoneXml.RelativeYPosition = TrackingZoneXml.ConvertToRelativePosition(Canvas.GetTop(shape), shape.Height, panelHeight);

            // Border
            zoneXml.StrokeThickness = shape.StrokeThickness;
            zoneXml.StrokeColor = shape.Stroke.ToString();

            // Angle
            zoneXml.RenderTransformOrigin = shape.RenderTransformOrigin;
            RotateTransform rotateTransform = shape.RenderTransform as RotateTransform;
            if (rotateTransform != null)
            {
                // Keeps the angle within (-360, 360), e.g. 450 becomes 90 and -450 becomes -90.
                zoneXml.RotationAngle = rotateTransform.Angle % 360;
            }

            // Shape type
            if (shape is Rectangle)
            {
                zoneXml.ShapeType = TrackingZoneShapeType.Rectangle;
            }
            else if (shape is Ellipse)
            {
                zoneXml.ShapeType = TrackingZoneShapeType.Ellipse;
            }

            ZoneXml = zoneXml;
        }
        #endregion
    }
}
