/*
 * Builds an expander header from a bool in the same form as the event variant, but with its own
 * localized title: the title, then one of two localized state strings in parentheses, picked by
 * the bool.
 */
using Lantedor.Sentinel.Resources;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    public class BoostManualToExpanderNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                string state = (bool)value ? TLanguage.GetString(2472) : TLanguage.GetString(2473);
                return TLanguage.GetString(5624) + " (" + state + ")";
            }
            // Null or any non-bool value yields an empty string, so the header is blank rather
            // than throwing.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Not supported - ConvertBack should never be called in a OneWay Binding.");
        }
    }
}
