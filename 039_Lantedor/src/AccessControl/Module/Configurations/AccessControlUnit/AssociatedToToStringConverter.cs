using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

using Lantedor.Platform.Windows.Controls;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.AccessControl.Module.Configurations.AccessControlUnit
{
    /// <summary>
    /// This class is a helper class used to get a collection of <see cref="EntityItem"/> object.
    /// <para>
    /// Instead of getting the ToString() value of the objects that are within the collection,
    /// it returns the Name of all the <see cref="EntityItem"/>, separated by commas. 
    /// </para>
    /// </summary>
    internal sealed class AssociatedToToStringConverter : OneWayValueConverter
    {
        /// <summary>
        /// Returns a formated string from the collection of <see cref="EntityItem"/> object. See class description for how the string is being formated.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only an ObservableCollection of EntityItem is joined, e.g. items named "Door 1" and
            // "Link A" give "Door 1, Link A"; an empty collection gives an empty string. Any other
            // value, null included, passes through unchanged.
            if (value is ObservableCollection<EntityItem> result) return string.Join(", ", result.Select(c => c.Name));
            return value;
        }
    }
}
