/*
 * A horizontal StackPanel whose HorizontalDialogButtonsAlignment is copied into its own
 * HorizontalAlignment by the property's change callback. That callback runs only when the value
 * changes, so until it is set to something other than Right, the panel keeps the
 * HorizontalAlignment it already had.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>A row of a form's dialog buttons, aligned as <see cref="HorizontalDialogButtonsAlignment"/> says.</summary>
    public class FormControlGroup : StackPanel
    {
        public static readonly DependencyProperty HorizontalDialogButtonsAlignmentProperty =
            DependencyProperty.Register(nameof(HorizontalDialogButtonsAlignment), typeof(HorizontalAlignment), typeof(FormControlGroup),
                new PropertyMetadata(HorizontalAlignment.Right, (d, e) => ((FormControlGroup)d).HorizontalAlignment = (HorizontalAlignment)e.NewValue));

        public FormControlGroup()
        {
            Orientation = Orientation.Horizontal;
        }

        public HorizontalAlignment HorizontalDialogButtonsAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalDialogButtonsAlignmentProperty); }
            set { SetValue(HorizontalDialogButtonsAlignmentProperty, value); }
        }
    }
}
