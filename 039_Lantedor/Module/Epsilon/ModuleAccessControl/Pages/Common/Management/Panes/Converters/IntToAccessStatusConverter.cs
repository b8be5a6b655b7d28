using System;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management.Panes.Converters
{
    /// <summary>
    /// Reads a result row's access status column (its number) as the access status the result pane's row styles
    /// compare with; written from the pane that binds its triggers through it.
    /// </summary>
    public class IntToAccessStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value is DBNull)
                return null;
            return (AccessStatus)System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is AccessStatus ? (object)(int)(AccessStatus)value : null;
        }
    }
}
