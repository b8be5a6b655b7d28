using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.IntrusionDetection.Module.Controls
{
    /// <summary>
    /// Converts an object to true or false depending on whether the object matches the one given.
    /// For tristate purposes, can also give a third value to be matched (see UnknownValue).
    /// </summary>
    public class ObjectMatchToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Gets/sets the value that converts to true.
        /// </summary>
        public object TrueValue { get; set; }

        /// <summary>
        /// Gets/sets the value that converts to false.
        /// </summary>
        public object FalseValue { get; set; }

        /// <summary>
        /// Gets/sets the value returned when the value matches neither the true nor the false value.
        /// </summary>
        public object UnknownValue { get; set; }

        /// <summary>
        /// Converts the target value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
        CultureInfo culture)
        {
            // Only enum values can match; any other type, including null, falls through to
            // UnknownValue or DoNothing.
            if (value != null && value is Enum)
            {
                if (object.Equals(value, TrueValue))
                {
                    return true;
                }

                if (object.Equals(value, FalseValue))
                {
                    return false;
                }
            }

            // Without an UnknownValue, a non-match leaves the target unchanged: a radio button
            // keeps its last checked state instead of being cleared.
            return UnknownValue ?? Binding.DoNothing;
        }

        /// <summary>
        /// Converts the target value.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
        CultureInfo culture)
        {
            // An unchecked radio button maps to FalseValue; when FalseValue is unset that is null,
            // which the enum-typed source property cannot take.
            return value is bool ? (bool)value ? TrueValue : FalseValue : (object)Binding.DoNothing;
        }
    }
}
