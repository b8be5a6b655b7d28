// Written from its callers: the field converters of 040's reports (ConvertForPrinting), which print a column's value.
using System.Globalization;

namespace Lantedor.Synergis.Windows.Data.Fields
{
    /// <summary>How a column's values are turned into text when a report is printed or exported.</summary>
    public class FieldConversionSettings
    {
        public FieldConversionSettings()
        {
            Culture = CultureInfo.CurrentCulture;
        }

        /// <summary>The culture the values are written in.</summary>
        public CultureInfo Culture { get; set; }
    }
}
