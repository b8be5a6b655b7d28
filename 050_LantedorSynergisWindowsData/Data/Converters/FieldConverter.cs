// Written from its callers: the column converters of 040's reports (weekday, total time, attendance date), which
// show one field of the row they are bound to, and print it.
using System;
using System.Data;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Synergis.Windows.Data.Fields;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>Shows the value of one field of the bound row (a <see cref="DataRowView"/>) as its derived class converts it.</summary>
    public abstract class FieldConverter : IValueConverter
    {
        protected FieldConverter(string fieldName)
        {
            FieldName = fieldName;
        }

        /// <summary>A converter of the bound value itself (054's converters, which override Convert).</summary>
        protected FieldConverter()
        {
        }

        /// <summary>The column whose value is converted.</summary>
        public string FieldName { get; private set; }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var row = value as DataRowView;
            if (row != null && FieldName != null)
            {
                value = row.Row.Table.Columns.Contains(FieldName) ? row[FieldName] : null;
            }

            return ConvertValue(value == DBNull.Value ? null : value, targetType, parameter, culture);
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>Gives the converter the workspace (the converters that show an entity read it through it); nothing by default.</summary>
        public virtual void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
        }

        /// <summary>The value as text for printing; by default as it is shown.</summary>
        public virtual object ConvertForPrinting(object value, DataRow row, FieldConversionSettings settings)
        {
            return ConvertValue(value, typeof(string), null, settings != null ? settings.Culture : CultureInfo.CurrentCulture);
        }

        /// <summary>Converts the field's value (null for no value); by default as Convert converts it.</summary>
        protected virtual object ConvertValue(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
