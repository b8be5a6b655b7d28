using System.Windows;
using System.Windows.Controls;
using Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser.Cardholder;
using Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser.Door;
using Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser.Unit;

namespace Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser
{
    /// <summary>
    /// Selects the header template matching the type of the entity config item.
    /// </summary>
    internal sealed class HeaderItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// When overridden in a derived class, returns a <see cref="T:System.Windows.DataTemplate"/> based on custom logic.
        /// </summary>
        /// <param name="item">The data object for which to select the template.</param>
        /// <param name="container">The data-bound object.</param>
        /// <returns>
        /// Returns a <see cref="T:System.Windows.DataTemplate"/> or null. The default value is null.
        /// </returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A new template is always returned, never null. An item of no known type gets a
            // template with no visual tree, so its header shows nothing.
            var template = new DataTemplate();

            // These checks are independent, not else-if. An item matching several types gets the
            // last match: cardholder, then door, then unit.
            if (item is UnitItem)
            {
                // The factory creates a new header control for each item, and that control takes
                // the item as its data context.
                template.VisualTree = new FrameworkElementFactory(typeof(UnitConfigHeader));
            }
            if (item is DoorItem)
            {
                template.VisualTree = new FrameworkElementFactory(typeof(DoorConfigHeader));
            }
            if (item is CardholderItem)
            {
                template.VisualTree = new FrameworkElementFactory(typeof(CardholderConfigHeader));
            }

            return template;
        }
    }
}
