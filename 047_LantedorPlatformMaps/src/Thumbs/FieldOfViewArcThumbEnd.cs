using System.Windows;
using System.Windows.Controls.Primitives;
using Lantedor.Windows.Controls.SurfaceEditor.Thumbs;

namespace Lantedor.Platform.Maps.Thumbs
{
    /// <summary>
    /// Represents anchor point thumb for the end of the arc
    /// </summary>
    public class FieldOfViewArcThumbEnd : FieldOfViewArcThumbExtremity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FieldOfViewArcThumbEnd"/> class
        /// </summary>
        static FieldOfViewArcThumbEnd()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FieldOfViewArcThumbEnd), new FrameworkPropertyMetadata(typeof(FieldOfViewArcThumbEnd)));
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (Template.FindName("PART_AnchorPointThumbEnd", this) is AnchorPointThumb anchorPointThumb)
            {
                Style = anchorPointThumb.Style;
            }
        }

        /// <inheritdoc />
        public override double GetAngleOfView(double initialAngle, double rotate)
        {
            // initialAngle is half the view angle, so the arc changes by twice the rotation. For
            // example, a half angle of 45 with a rotation of 10 gives (45 + 10) * 2 = 110.
            var currentAngle = (initialAngle + rotate) * 2;

            // Shrinking to zero or below while turning back is shown as a full circle. For
            // example, a half angle of 45 with a rotation of -50 gives -10, which becomes 360.
            if (currentAngle <= 0 && rotate < initialAngle)
            {
                currentAngle = 360;
            }

            return currentAngle;
        }
    }
}
