/*
 * Formats a DateTime for archive transfer views by delegating to a DateTimeToStringConverter: it
 * picks the format name and replaces unusable dates with the Disabled text. EntityGuid, and the
 * time zone service set in Initialize, are passed on to that inner converter.
 */
using System;
using System.Globalization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data.Converters;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer.Converters
{
    internal sealed class TransferDateTimeToStringConverter : WorkspaceConverter
    {
        private readonly DateTimeToStringConverter m_dateTimeToStringConverter = new DateTimeToStringConverter();

        public Guid EntityGuid
        {
            get 
            { 
            	return m_dateTimeToStringConverter.EntityGuid; 
            }
            set
            { 
            	m_dateTimeToStringConverter.EntityGuid = value; 
            }
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dateTime = value as DateTime?;
            // Years 1 and 9999 are both rejected. DateTime.MinValue, DateTime.MaxValue and any
            // other date in those years, as well as null or non-DateTime values, show as Disabled.
            if (dateTime.HasValue && dateTime.Value.Year > DateTime.MinValue.Year && dateTime.Value.Year < DateTime.MaxValue.Year) // avoid year 1.
            {
                var formatType = "BothNoSeconds";

                // A non-empty string parameter, such as "TimeNoSeconds", overrides the default
                // format name.
                if (parameter is string && !string.IsNullOrEmpty((string)parameter))
                {
                    formatType = (string)parameter;
                }

                return m_dateTimeToStringConverter.Convert(dateTime.Value, targetType, formatType, culture);
            }
            
            return TLanguage.GetString(Tag.Disabled);
        }

        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);

            if (Workspace != null)
            {
                // Workspace is cast to the richer workspace interface so that its services can be
                // reached.
                m_dateTimeToStringConverter.TimeZoneService = ((Lantedor.Workspace.IWorkspace)Workspace).Services.Get<ITimeZoneService>();
            }
        }
    }
}
