// Written from its callers in 054 (the tailing panel's zones, saved in the camera's visual tracking configuration):
// a zone drawn over the video, in fractions of the panel it was drawn on, and the cameras it links to.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public class TrackingZoneXml
    {
        public Guid Identifier { get; set; }

        public TrackingZoneShapeType ShapeType { get; set; }

        /// <summary>The cameras the zone links to (tailing goes to them).</summary>
        public List<Guid> LinkIds { get; set; } = new List<Guid>();

        /// <summary>The size, in fractions of the panel's.</summary>
        public double RelativeWidth { get; set; }

        public double RelativeHeight { get; set; }

        /// <summary>The position of the zone's centre, in fractions of the panel's size (see ConvertToRelativePosition).</summary>
        public double RelativeXPosition { get; set; }

        public double RelativeYPosition { get; set; }

        public string FillColor { get; set; }

        public string StrokeColor { get; set; }

        public double StrokeThickness { get; set; }

        public double Opacity { get; set; } = 1;

        /// <summary>The angle the zone is turned by, about RenderTransformOrigin.</summary>
        public double RotationAngle { get; set; }

        /// <summary>The point of the zone it turns about, in fractions of its size: its centre.</summary>
        public Point RenderTransformOrigin { get; set; } = new Point(0.5, 0.5);

        /// <summary>
        /// The position of a zone's centre in fractions of the panel, from the position of its edge and its size (both in
        /// the panel's units), so that the zone keeps its centre on a panel of another size.
        /// </summary>
        public static double ConvertToRelativePosition(double position, double size, double panelSize)
        {
            return (position + size / 2) / panelSize;
        }

        /// <summary>The position of a zone's edge on a panel, from its relative centre and relative size (ConvertToRelativePosition's inverse).</summary>
        public static double ConvertFromRelativePosition(double relativePosition, double relativeSize, double panelSize)
        {
            return (relativePosition - relativeSize / 2) * panelSize;
        }
    }
}
