using System.Windows;
using System.Windows.Controls.Primitives;
using Lantedor.Windows.Controls.SurfaceEditor.Thumbs;

namespace Lantedor.Platform.Maps.Thumbs
{
    /// <summary>
    /// Represents anchor point thumb for the start of the arc
    /// </summary>
    public class FieldOfViewArcThumbStart : FieldOfViewArcThumbExtremity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FieldOfViewArcThumbStart"/> class
        /// </summary>
        static FieldOfViewArcThumbStart()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FieldOfViewArcThumbStart), new FrameworkPropertyMetadata(typeof(FieldOfViewArcThumbStart)));
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (Template.FindName("PART_AnchorPointThumbStart", this) is AnchorPointThumb anchorPointThumb)
            {
                Style = anchorPointThumb.Style;
            }
        }

        /// <inheritdoc />
        public override double GetAngleOfView(double initialAngle, double rotate)
        {
            var currentAngle = (initialAngle - rotate) * 2;

            if (currentAngle >= 360 && rotate < initialAngle)
            {
                currentAngle = 360;
            }

            return currentAngle;
        }
    }
}
