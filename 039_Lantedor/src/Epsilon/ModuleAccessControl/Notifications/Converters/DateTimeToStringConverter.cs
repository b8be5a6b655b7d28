/*
 * Describes an expiration DateTime as text for one-way bindings by comparing it with midnight of
 * the current day; input that isn't a DateTime gives an empty string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lantedor.Epsilon.ModuleAccessControl.Notifications.Converters
{
    public class DateTimeToStringConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string retVal = string.Empty;

            if (value is DateTime)
            {
                DateTime input = (DateTime)value;

                // Set the tooltip and the icon
                if (input.CompareTo(DateTime.Today) > 0)
                {
                    // Any later time is reached here, including noon today, because the comparison
                    // includes the time of day; the printed date is then today's.
                    retVal = "Expires on " + input.ToString("yyyy-MM-dd");
                }
                else if (input.CompareTo(DateTime.Today) == 0)
                {
                    retVal = "Expires today";
                }
                else if (input.Ticks == 0)
                {
                    // Zero ticks is DateTime.MinValue, the popup's default ExpirationDate; being
                    // earlier than today, it fails both tests above and must be caught here before
                    // "Expired".
                    retVal = "Never expires";
                }
                else
                {
                    retVal = "Expired";
                }
            }

            return retVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
