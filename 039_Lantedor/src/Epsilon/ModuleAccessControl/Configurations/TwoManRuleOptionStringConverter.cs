namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Converts a two-man rule option to and from a selected index.
    /// </summary>
    public class TwoManRuleOptionStringConverter : IValueConverter
    {
        /// <summary>
        /// Converts a <see cref="TwoManRuleOptionAppliesTo"/> to an index.
        /// </summary>
        /// <param name="value">Value to convert. Must be a <see cref="TwoManRuleOptionAppliesTo"/>.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Index of option selected by the user.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-enum value selects the first entry, the same index used for Both.
            if (!(value is TwoManRuleOptionAppliesTo))
            {
                return 0;
            }

            // Indexes follow the order of the choices in the list: 0 Both, 1 side A only, 2 side B
            // only. ConvertBack relies on the same order.
            switch ((TwoManRuleOptionAppliesTo)value)
            {
                case TwoManRuleOptionAppliesTo.Both:
                    return 0;
                case TwoManRuleOptionAppliesTo.SideAOnly:
                    return 1;
                case TwoManRuleOptionAppliesTo.SideBOnly:
                    return 2;
                default:
                    // An unmapped enum value returns a string, not an int, so the bound index
                    // receives a value of a different type.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Converts an index to <see cref="TwoManRuleOptionAppliesTo"/>.
        /// </summary>
        /// <param name="value">Index to convert.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="culture">Culture.</param>
        /// <returns>The two-man rule option.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is int))
            {
                return TwoManRuleOptionAppliesTo.Both;
            }
            
            // The value is already known to be an int here, so the nullable is never null and the
            // comparisons act as plain int checks.
            int? selectedIndex = value as int?;
            if (selectedIndex == 0)
            {
                return TwoManRuleOptionAppliesTo.Both;
            }
            
            if (selectedIndex == 1)
            {
                return TwoManRuleOptionAppliesTo.SideAOnly;
            }
            
            if (selectedIndex == 2)
            {
                return TwoManRuleOptionAppliesTo.SideBOnly;
            }
            
            // Any index outside 0 to 2, such as -1 when nothing is selected, is stored as Both.
            return TwoManRuleOptionAppliesTo.Both; // Default
        }
    }
}
