namespace Lantedor.Platform.Windows.Controls
{
    #region

    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Lantedor.Synergis.Common.Interfaces.EntityBrowser;

    #endregion

    /// <summary>
    /// Binds a checkable sort menu item to an entity browser's Sorting: the item is checked while the browser sorts
    /// by the item's own EntityBrowserSorting (the converter parameter), and checking it selects that sorting.
    /// Written from its caller in 049 (EntityBrowserDefaultMenuProvider).
    /// </summary>
    public class SortingConverter : IValueConverter
    {
        /// <summary>
        /// True when the browser's sorting is the parameter's.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is EntityBrowserSorting && parameter is EntityBrowserSorting && (EntityBrowserSorting)value == (EntityBrowserSorting)parameter;
        }

        /// <summary>
        /// Checking the item selects the parameter's sorting; unchecking it leaves the sorting as it is, since one
        /// sorting is always active.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && (bool)value && parameter is EntityBrowserSorting)
            {
                return parameter;
            }

            return Binding.DoNothing;
        }
    }
}
