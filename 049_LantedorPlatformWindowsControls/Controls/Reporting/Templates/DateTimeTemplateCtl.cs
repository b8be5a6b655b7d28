// Written from its callers (040's reports show their time columns with it).
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Synergis.Reporting.Templates
{
    /// <summary>Shows the UTC time the bound row holds in the field its Tag names, as the local time.</summary>
    public class DateTimeTemplateCtl : TextBlock
    {
        public DateTimeTemplateCtl()
        {
            DataContextChanged += (sender, e) => Refresh();
        }

        private void Refresh()
        {
            var row = DataContext as DataRowView;
            var field = Tag as string;
            object value = row != null && field != null && row.Row.Table.Columns.Contains(field) ? row[field] : null;
            Text = value is DateTime ? DateTime.SpecifyKind((DateTime)value, DateTimeKind.Utc).ToLocalTime().ToString() : string.Empty;
        }
    }
}
