using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Platform.Maps.Common;
using Lantedor.Windows.Controls.SurfaceEditor.Thumbs;

namespace Lantedor.Platform.Maps.Thumbs
{
    /// <summary>
    /// Methods for FieldOfViewArcThumb object
    /// </summary>
    public abstract class FieldOfViewArcThumb : AnchorPointThumb
    {
        /// <summary>
        /// Gets or sets the variable for marking the mouse as down
        /// </summary>
        public bool IsMouseDown { get; set; }

        /// <summary>
        /// Gets or sets the helper variable for checking previous delta position
        /// </summary>
        public double PreviousHorizontalDeltaChange { get; set; }

        /// <summary>
        /// Gets or sets the helper variable for checking previous delta position
        /// </summary>
        public double PreviousVerticalDeltaChange { get; set; }

        /// <summary>
        /// Gets or sets the relative location of a thumb to the field of view circle
        /// </summary>
        public ArcPointLocation ThumbLocation { get; set; }

        /// <summary>
        /// Initializes static members of the <see cref="FieldOfViewArcThumb"/> class
        /// </summary>
        static FieldOfViewArcThumb()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FieldOfViewArcThumb), new FrameworkPropertyMetadata(typeof(FieldOfViewArcThumb)));
        }

        /// <summary>
        /// Find the parent of the child used in this class to find the canvas
        /// </summary>
        /// <typeparam name="T">Generic type</typeparam>
        /// <param name="child">Dependency object</param>
        /// <returns>Returns the parent</returns>
        public static T FindParent<T>(DependencyObject child) where T : class
        {
            // Get parent item
            var parentObject = System.Windows.Media.VisualTreeHelper.GetParent(child);

            // We've reached the end of the tree
            if (parentObject == null)
            {
                return null;
            }

            // Check if the parent matches the type we're looking for
            return parentObject is T parent ? parent : FindParent<T>(parentObject);
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Takes the style of the template part when one exists. Subclasses call this first and
            // then look up their own part, so a match on their part wins.
            if (Template.FindName("PART_AnchorPointThumb", this) is AnchorPointThumb anchorPointThumb)
            {
                Style = anchorPointThumb.Style;
            }
        }

        /// <inheritdoc />
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            // Preview events set the flag before the thumb handles the press.
            IsMouseDown = true;
        }

        /// <inheritdoc />
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            // Releasing clears the stored deltas so that the next press starts from zero.
            base.OnPreviewMouseUp(e);
            IsMouseDown = false;
            PreviousHorizontalDeltaChange = 0;
            PreviousVerticalDeltaChange = 0;
        }
    }
}
