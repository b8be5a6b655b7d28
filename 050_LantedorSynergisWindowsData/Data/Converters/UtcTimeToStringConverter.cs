// Written from its callers (040's reports print their time columns with it): a field holding a UTC time, shown as
// the local time.
using System;
using System.Globalization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    public class UtcTimeToStringConverter : FieldConverter
    {
        public UtcTimeToStringConverter(IWorkspace workspace, string fieldName)
            : base(fieldName)
        {
            Workspace = workspace;
        }

        public IWorkspace Workspace { get; private set; }

        protected override object ConvertValue(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime))
            {
                return string.Empty;
            }

            var time = (DateTime)value;
            return DateTime.SpecifyKind(time, DateTimeKind.Utc).ToLocalTime().ToString(culture);
        }
    }
}
