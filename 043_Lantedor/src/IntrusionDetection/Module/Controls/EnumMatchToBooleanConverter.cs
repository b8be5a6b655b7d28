/*
 * Maps an enum-typed binding value to a radio button state by comparing its name,
 * case-insensitively, with the converter parameter. It also maps a checked state back to the enum
 * member that the parameter names. IsInverted flips the boolean in both directions.
 */
using System;
using System.Windows.Data;

namespace Lantedor.IntrusionDetection.Module.Controls
{
    /// <summary>
    /// Converts whether an enum value matches the parameter into the state of a radio button (True:checked or False:unchecked)
    /// </summary>
    public class EnumMatchToBooleanConverter : IValueConverter
    {
        public bool IsInverted { get; set; } = false;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isChecked = false;
            // The comparison uses ToString text, so the parameter may be a string naming the
            // member or the enum value itself. Null, empty or non-enum input yields unchecked
            // before inversion.
            if (value != null &&
                value is Enum &&
                parameter != null &&
                !string.IsNullOrEmpty(parameter.ToString()) &&
                value.ToString().Equals(parameter.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                isChecked = true;
            }

            return IsInverted ? !isChecked : isChecked;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool && parameter != null)
            {
                bool isChecked = IsInverted ? !(bool)value : (bool)value;
                if (isChecked)
                {
                    // Enum.Parse throws if the parameter text names no member of targetType.
                    return Enum.Parse(targetType, parameter.ToString(), true);
                }
            }
            // An unchecked button, a non-bool value or a null parameter leaves the source
            // untouched, so deselecting one button doesn't overwrite the value just set by the
            // newly selected one.
            return Binding.DoNothing;
        }
    }
}
