/*
 * Maps an AccessStatus to the brush used to color it in one-way WPF bindings. A value that isn't
 * an AccessStatus, or a status the switch doesn't list, keeps the gray default brush. For example,
 * Requested gives Goldenrod, while both Stolen and Expired give red. A new brush is created on
 * every call.
 */
using Lantedor.Synergis.Common.Enumerations;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Lantedor.Epsilon.ModuleAccessControl.Notifications.Converters
{
    public class AccessStatusToColorConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            SolidColorBrush retVal = new SolidColorBrush(Colors.Gray);

            if (value is AccessStatus)
            {
                AccessStatus input = (AccessStatus)value;

                switch (input)
                {
                    case AccessStatus.Active:
                        retVal = new SolidColorBrush(Colors.LimeGreen);
                        break;
                    case AccessStatus.Inactive:
                    case AccessStatus.Lost:
                        retVal = new SolidColorBrush(Colors.Gray);
                        break;
                    case AccessStatus.Requested:
                        retVal = new SolidColorBrush(Colors.Goldenrod);
                        break;
                    case AccessStatus.Stolen:
                    case AccessStatus.Expired:
                        retVal = new SolidColorBrush(Colors.Red);
                        break;
                }
            }

            return retVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // UnsetValue tells the binding that no value can be produced, so only source-to-target
            // bindings work.
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
