/*
 * Multi-binding converter that shows a transfer group's next run time: values[0] is the DateTime
 * and values[1] flags whether that time is temporary. The date is formatted by an inner
 * DateTimeToStringConverter, which receives the workspace time zone service in Initialize and the
 * EntityGuid set on this class.
 */
using System;
using System.Globalization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data.Converters;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer.Converters
{
    internal sealed class TransferGroupItemToNextTransferTimeConverter : MultiWorkspaceConverter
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

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If either value has a different type, the result is the Disabled text.
            if (values[0] is DateTime && values[1] is bool)
            {
                DateTime nextRuntime = (DateTime) values[0];
                bool nextRuntimeIsTemporary = (bool) values[1];
                // Same year guard as the single-value converter: dates in year 1 or year 9999
                // display as Disabled.
                if (nextRuntime.Year > DateTime.MinValue.Year && nextRuntime.Year < DateTime.MaxValue.Year) // avoid year 1.
                {
                    var formatType = "BothNoSeconds";

                    // The format defaults to BothNoSeconds unless a non-empty string parameter
                    // names another format.
                    if (parameter is string && !string.IsNullOrEmpty((string)parameter))
                    {
                        formatType = (string)parameter;
                    }

                    var nextRuntimeString = (string)m_dateTimeToStringConverter.Convert(nextRuntime, targetType, formatType, culture);

                    // A temporary next run is marked by appending a space and an asterisk to the
                    // formatted time.
                    if (nextRuntimeIsTemporary)
                    {
                        nextRuntimeString += " *";
                    }

                    return nextRuntimeString;
                }
            }
            
            return TLanguage.GetString(Tag.Disabled);
        }

        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);

            if (Workspace != null)
            {
                m_dateTimeToStringConverter.TimeZoneService = ((Lantedor.Workspace.IWorkspace)Workspace).Services.Get<ITimeZoneService>();
            }
        }
    }
}
