/*
 * Turns lens and focus settings bound from a WPF view into display values: a lens type's
 * manufacturer text, a warning brush, a visibility and a localized status string. The three
 * multi-value converters apply the same test to six boundary values and a focal length, so the
 * brush, the visibility and the message agree on which inputs count as set. Changing a threshold
 * in one converter without the others would make them disagree. Every ConvertBack throws, so these
 * converters suit one-way bindings only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.XmlBusinessObjects;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    public class LensTypeToDescriptionConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a LensType, null included, yields an empty string, so the
            // bound text shows blank rather than failing.
            var converted = value as Lantedor.Synergis.Common.XmlBusinessObjects.LensType;

            if (converted is not null)
            {
                return converted.Manufacturer;
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }

    public class CustomValuesToRedBackgroundConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The bindings must supply exactly eight values in this order with these runtime
            // types. Any mismatch falls through to null.
            if (values.Length == 8 &&
                values[0] is bool isCustomFocus &&
                values[1] is double cameraFocalLength &&
                values[2] is double boundary1X &&
                values[3] is double boundary1Y &&
                values[4] is double boundary2X &&
                values[5] is double boundary2Y &&
                values[6] is double boundary3X &&
                values[7] is double boundary3Y)
            {
                // Boundaries count as set when the first pair is positive and each of the other
                // two pairs differs by more than 0.01. For example, 10 and 10.005 differ by 0.005,
                // so that pair fails.
                var areBoundariesSet = boundary1X > 0 && boundary1Y > 0 &&
                                       Math.Abs(boundary2Y - boundary2X) > 0.01 &&
                                       Math.Abs(boundary3Y - boundary3X) > 0.01;

                var everythingValid = boundary1X > 0 && boundary1Y > 0 &&
                                      Math.Abs(boundary2Y - boundary2X) > 0.01 &&
                                      Math.Abs(boundary3Y - boundary3X) > 0.01 &&
                                      cameraFocalLength > 1;

                var isLensTypeSet = cameraFocalLength > 1;

                // Because everythingValid already requires both other flags, this reduces to
                // custom focus being on with neither the boundaries nor a focal length above 1
                // set.
                if (isCustomFocus && !everythingValid && !areBoundariesSet && !isLensTypeSet)
                {
                    return new SolidColorBrush(Colors.DarkRed);
                }
            }

            // Null gives the target no brush from this converter, so the red highlight only
            // appears in the case above.
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }

    public class CustomMultiValueToVisibilityConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Flips the final result, including the Collapsed default used when the values are
        /// malformed. Such input then becomes Visible.
        /// </summary>
        public bool Inverted { get; set; }
        
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var result = Visibility.Collapsed;

            if (values.Length == 8 &&
                values[0] is bool isCustomFocus &&
                values[1] is double cameraFocalLength &&
                values[2] is double boundary1X &&
                values[3] is double boundary1Y &&
                values[4] is double boundary2X &&
                values[5] is double boundary2Y &&
                values[6] is double boundary3X &&
                values[7] is double boundary3Y)
            {
                var areBoundariesSet = boundary1X > 0 && boundary1Y > 0 &&
                                       Math.Abs(boundary2Y - boundary2X) > 0.01 &&
                                       Math.Abs(boundary3Y - boundary3X) > 0.01;

                var everythingValid = boundary1X > 0 && boundary1Y > 0 &&
                                      Math.Abs(boundary2Y - boundary2X) > 0.01 &&
                                      Math.Abs(boundary3Y - boundary3X) > 0.01 &&
                                      cameraFocalLength > 1;

                var isLensTypeSet = cameraFocalLength > 1;

                // This is the exact complement of the red-background rule for well-formed input.
                // For example, custom focus with focal length 0.5 and unset boundaries stays
                // Collapsed.
                if (isCustomFocus && (everythingValid || areBoundariesSet || isLensTypeSet))
                {
                    result = Visibility.Visible;
                }
            }

            if (Inverted)
            {
                result = result == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }

    public class CustomMultiValueToContentConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Same layout as the other converters plus a ninth bool flag. The flag alone makes
            // both areBoundaries and isLensType true.
            if (values.Length == 9 &&
                values[0] is bool isCustomFocus &&
                values[1] is double cameraFocalLength &&
                values[2] is double boundary1X &&
                values[3] is double boundary1Y &&
                values[4] is double boundary2X &&
                values[5] is double boundary2Y &&
                values[6] is double boundary3X &&
                values[7] is double boundary3Y &&
                values[8] is bool isFieldOfView)
            {
                var areBoundaries = (boundary1X > 0 && boundary1Y > 0 &&
                                     Math.Abs(boundary2Y - boundary2X) > 0.01 &&
                                     Math.Abs(boundary3Y - boundary3X) > 0.01 &&
                                     cameraFocalLength > 1) || isFieldOfView;

                var isLensType = ((boundary1X > 0 && boundary1Y > 0 &&
                                   Math.Abs(boundary2Y - boundary2X) > 0.01 &&
                                   Math.Abs(boundary3Y - boundary3X) > 0.01)) || isFieldOfView;

                var isFieldOfViewParameters = cameraFocalLength > 1;

                if (isCustomFocus)
                {
                    // Matches a focal length above 1 with the boundaries unset and the flag false.
                    if (isFieldOfViewParameters && !areBoundaries && !isLensType)
                    {
                        return TLanguage.GetString(8842);
                    }
                    // Matches a focal length of at most 1 with the boundaries set or the flag
                    // true.
                    if (isLensType && !isFieldOfViewParameters)
                    {
                        return TLanguage.GetString(8843);
                    }
                    // With a focal length above 1, areBoundaries equals isLensType, so this
                    // matches whenever the boundaries are set or the flag is true.
                    if (isFieldOfViewParameters && areBoundaries && isLensType)
                    {
                        return TLanguage.GetString(8844);
                    }
                    // Reached only with a focal length of at most 1 and neither the boundaries set
                    // nor the flag true.
                    return TLanguage.GetString(8845);
                }
            }

            // Returned when custom focus is off or the values do not match the expected count and
            // types.
            return "";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
