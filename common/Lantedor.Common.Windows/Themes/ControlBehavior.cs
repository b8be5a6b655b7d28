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

        /// <summary>The same for a page its callers hold by an interface (039's tabs pass their view): a view that is no element is left alone.</summary>
        public static void SetIsReadOnly(object element, bool value)
        {
            var dependencyObject = element as DependencyObject;
            if (dependencyObject != null)
                SetIsReadOnly(dependencyObject, value);
        }
    }
}
