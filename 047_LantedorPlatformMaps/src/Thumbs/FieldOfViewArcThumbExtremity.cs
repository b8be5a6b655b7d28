using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Lantedor.Platform.Maps.Items;

namespace Lantedor.Platform.Maps.Thumbs
{
    /// <summary>
    /// Represents base class for the arc end points (start/end)
    /// </summary>
    public abstract class FieldOfViewArcThumbExtremity : FieldOfViewArcThumb
    {
        /// <summary>
        /// Shared drag logic for the start and end handles. The pointer's angle around the item's
        /// center changes AngleOfView, and each subclass decides how.
        /// </summary>
        protected FieldOfViewMapItem m_element;

        protected Point m_centerPoint;

        protected Canvas m_canvas;

        protected Vector m_startVector;

        protected double m_initialAngle;

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldOfViewArcThumbExtremity"/> class
        /// </summary>
        protected FieldOfViewArcThumbExtremity()
        {
            // Handlers are wired here so that both subclasses drag the same way.
            DragDelta += OnThumbDragDelta;
            DragStarted += OnThumbDragStarted;
        }

        /// <summary>
        /// Sets the adorned element
        /// </summary>
        /// <param name="fieldOfViewMapItem">The item</param>
        public void SetAdornedElement(FieldOfViewMapItem fieldOfViewMapItem)
        {
            m_element = fieldOfViewMapItem;
        }

        /// <summary>
        /// Calculate the angle of view
        /// </summary>
        /// <param name="initialAngle">Initial Angle</param>
        /// <param name="rotate">Rotate angle</param>
        /// <returns>The angle of view</returns>
        public abstract double GetAngleOfView(double initialAngle, double rotate);

        /// <summary>
        /// Initial angle of view of choose element
        /// </summary>
        /// <returns>Return the angle of view</returns>
        protected double GetInitialAngle()
        {
            // Half the current view angle, rounded to whole degrees and kept in [0, 360). It is 0
            // when no item is set. For example, a view angle of 90 gives 45.
            double initialAngle = 0;

            if (m_element != null)
            {
                double angle360Be4Round = m_element.AngleOfView / 2;

                // A negative half angle is brought into range; for example, a view angle of -30
                // gives -15, which becomes 345.
                if (Math.Round(angle360Be4Round, 0) < 0)
                {
                    initialAngle = 360 + Math.Round(angle360Be4Round, 0);
                }
                else
                {
                    initialAngle = Math.Round(angle360Be4Round, 0);
                }
            }
            return initialAngle % 360;
        }

        /// <summary>
        /// Get initial point when click on the thumb
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The event data</param>
        private void OnThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            // m_canvas receives the search result even when it is null, so later deltas are
            // ignored until a Canvas ancestor exists.
            if (m_element != null)
            {
                m_canvas = FindParent<Canvas>(m_element);

                if (m_canvas != null)
                {
                    // m_centerPoint : translate in canvas the center point of m_element 
                    m_centerPoint = m_element.TranslatePoint(new Point(m_element.ActualWidth * m_element.RenderTransformOrigin.X, m_element.ActualHeight * m_element.RenderTransformOrigin.Y), m_canvas);

                    // startPoint : current position of mouse in the canvas
                    Point startPoint = Mouse.GetPosition(m_canvas);

                    // m_startVector : vector between current position of mouse and m_centerPoint
                    m_startVector = Point.Subtract(startPoint, m_centerPoint);

                    // m_initialAngle : initial angle view of choose element
                    m_initialAngle = GetInitialAngle();
                }
            }
        }

        /// <summary>
        /// Move thumb and change the angle of view
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The event data</param>
        private void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            // Mouse positions are used instead of the drag delta, so rotation is always measured
            // from the point where the drag began.
            if (m_element != null && m_canvas != null)
            {
                // endPoint : current position of mouse in the canvas right now
                Point endPoint = Mouse.GetPosition(m_canvas);

                // endVector : vector between current position of mouse and m_centerPoint   
                Vector endVector = Point.Subtract(endPoint, m_centerPoint);

                // rotate : angle between m_startVector and endVector
                double rotate = Vector.AngleBetween(m_startVector, endVector);

                // Angle view change
                m_element.AngleOfView = GetAngleOfView(m_initialAngle, rotate);

                // Mesure the angle
                m_element.InvalidateMeasure();
            }
        }
    }
}
