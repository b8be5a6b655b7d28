/*
 * Picks a brush from several bound values by comparing them against the first GUID found. It scans
 * in order and stops at the first value that decides the result, so an earlier mismatch wins over
 * a later non-GUID. An empty array gives white.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Media;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class GuidMatchToColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var matchingGuid = Guid.Empty;

            foreach (var value in values)
            {
                // Any non-GUID value, such as an unset binding, gives white at once.
                if (value is Guid == false)
                {
                    return Brushes.White;
                }
                var guid = (Guid)value;
                if (matchingGuid == Guid.Empty)
                {
                    matchingGuid = guid;
                }
                // An empty first GUID stays empty after the assignment above, so it always gives
                // red.
                if (matchingGuid == Guid.Empty)
                {
                    return Brushes.Red;
                }
                if (matchingGuid != guid)
                {
                    return Brushes.Red;
                }
            }
            return Brushes.White;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
