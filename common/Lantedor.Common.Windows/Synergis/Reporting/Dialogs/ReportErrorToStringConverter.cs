// Written from its callers (039's troubleshooter pages): the text of the error a report query ended with; each role
// that did not answer is named with its own error. The texts are read by name (no text of the product's is here).
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Reporting.Dialogs
{
    public class ReportErrorToStringConverter : IValueConverter
    {
        private IDatastoreProxy m_proxy;

        /// <summary>The Directory the roles' names are read from.</summary>
        public void Initialize(IDatastoreProxy proxy)
        {
            m_proxy = proxy;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var error = value as ReportQueryError;
            if (error == null)
                return null;
            var text = TLanguage.GetString(error.Error.ToString());
            if (error.SubResults == null)
                return text;
            var failed = error.SubResults.Where(result => !result.Successful)
                .Select(result => SourceName(result.Source) + ": " + TLanguage.GetString(result.Error.ToString()));
            return string.Join(Environment.NewLine, new[] { text }.Concat(failed));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private string SourceName(Guid source)
        {
            var entity = m_proxy == null ? null : m_proxy.EntityManager.GetEntity<IBOEntity>(source);
            return entity != null ? entity.Name : source.ToString();
        }
    }
}
