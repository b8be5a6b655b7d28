using System.Windows;

namespace Lantedor.Themes
{
    /// <summary>
    /// Behaviors a page sets on itself for all the controls it holds: IsReadOnly is inherited down the element
    /// tree, so a page made read-only (the user may not change the entity) reads read-only in each of its controls.
    /// </summary>
    public static class ControlBehavior
    {
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.RegisterAttached("IsReadOnly", typeof(bool), typeof(ControlBehavior),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static bool GetIsReadOnly(DependencyObject element)
        {
            return (bool)element.GetValue(IsReadOnlyProperty);
        }

        public static void SetIsReadOnly(DependencyObject element, bool value)
        {
            element.SetValue(IsReadOnlyProperty, value);
        }
    }
}
