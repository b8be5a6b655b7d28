using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Lantedor.Platform.Maps.Controls;
using Lantedor.Platform.Maps.Items;
using Lantedor.Windows.Controls.SurfaceEditor.Thumbs;

namespace Lantedor.Platform.Maps.Thumbs
{
    /// <summary>
    /// Represents anchor point thumb for the middle of the arc
    /// </summary>
    public class FieldOfViewArcThumbMiddle : FieldOfViewArcThumb
    {
        /// <summary>
        /// Middle handle. Dragging it turns the arc around the item's center and sets the adorner's
        /// length to the pointer's distance from that center. The view angle is unchanged.
        /// </summary>
        private FieldOfViewMapItem m_element;

        private Point m_centerPoint;

        private Canvas m_canvas;

        private Vector m_startVector;

        private FieldOfViewAdorner m_adorner;

        private double m_initialAngle;

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldOfViewArcThumbMiddle"/> class
        /// </summary>
        static FieldOfViewArcThumbMiddle()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FieldOfViewArcThumbMiddle), new FrameworkPropertyMetadata(typeof(FieldOfViewArcThumbMiddle)));
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public FieldOfViewArcThumbMiddle()
        {
            // Both handlers depend on SetFieldOfViewAdorner. Until it is called, m_element is null
            // and drags do nothing.
            DragDelta += OnThumbDragDelta;
            DragStarted += OnThumbDragStarted;
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (Template.FindName("PART_AnchorPointThumbMiddle", this) is AnchorPointThumb anchorPointThumb)
            {
                Style = anchorPointThumb.Style;
            }
        }

        /// <summary>
        /// Moves thumb and change the direction
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The event data</param>
        private void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            // m_adorner is used without a check, so SetFieldOfViewAdorner must supply it along
            // with the item.
            if (m_element != null && m_canvas != null)
            {
                // endPoint : current position of mouse in the canvas right now
                var endPoint = Mouse.GetPosition(m_canvas);

                // endVector : vector between current position of mouse and m_centerPoint   
                var endVector = Point.Subtract(endPoint, m_centerPoint);

                // rotate : angle between m_startVector and endVector
                var rotate = Vector.AngleBetween(m_startVector, endVector);

                // Avoids negative and +360 angles
                double rotateActual;
                // Rounds to whole degrees and maps negative values into [0, 360); for example,
                // -30.4 becomes 330.
                if (Math.Round(rotate, 0) < 0)
                {
                    rotateActual = 360 + Math.Round(rotate, 0);
                }
                else
                {
                    rotateActual = Math.Round(rotate, 0);
                }

                // Angle Rotation change
                m_adorner.SetLength(endVector.Length);
                // The new direction is the angle at drag start plus the rotation, wrapped at 360.
                // For example, 300 + 90 = 390 gives 30.
                m_adorner.ApplyNewOffset((m_initialAngle + rotateActual) % 360);
                m_adorner.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Method for changing the direction of the arc
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The event data</param>
        private void OnThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            // Same capture as the start and end handles, except that the starting angle is the
            // adorner's direction rather than the view angle.
            if (m_element != null)
            {
                m_canvas = FindParent<Canvas>(m_element);

                if (m_canvas != null)
                {
                    // m_centerPoint : translate in canvas the center point of m_element 
                    m_centerPoint = m_element.TranslatePoint(new Point(m_element.ActualWidth * m_element.RenderTransformOrigin.X, m_element.ActualHeight * m_element.RenderTransformOrigin.Y), m_canvas);

                    // startPoint : current position of mouse in the canvas
                    var startPoint = Mouse.GetPosition(m_canvas);

                    // m_startVector : vector between current position of mouse and m_centerPoint
                    m_startVector = Point.Subtract(startPoint, m_centerPoint);

                    // m_intialAngle : Angle
                    m_initialAngle = m_adorner.Angle;
                }
            }
        }

        /// <summary>
        /// Sets the field of view adorner and the adorned item
        /// </summary>
        /// <param name="fov">The adorner</param>
        /// <param name="fieldOfViewMapItem">The item</param>
        public void SetFieldOfViewAdorner(FieldOfViewAdorner fov, FieldOfViewMapItem fieldOfViewMapItem)
        {
            // The item supplies the pivot and the Canvas; the adorner receives the new direction
            // and length.
            m_element = fieldOfViewMapItem;
            m_adorner = fov;
        }
    }
}
