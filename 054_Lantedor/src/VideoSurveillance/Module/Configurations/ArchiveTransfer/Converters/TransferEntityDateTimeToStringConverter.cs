/*
 * Multi-binding converter that takes a date and an entity Guid and formats the date through a
 * TransferDateTimeToStringConverter, using the Guid as that converter's EntityGuid.
 */
using System;
using System.Globalization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Windows.Data.Converters;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer.Converters
{
    internal sealed class TransferEntityDateTimeToStringConverter : MultiWorkspaceConverter
    {
        private readonly TransferDateTimeToStringConverter m_dateTimeToStringConverter = new TransferDateTimeToStringConverter();

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if(values.Length == 2)
            {
                var dateTime = values[0] as DateTime?;
                // Only DateTime.MinValue is filtered here. Other dates in year 1 or year 9999
                // reach the inner converter, which also turns them into the Disabled text.
                if(dateTime.HasValue && dateTime.Value != DateTime.MinValue)
                {
                    if(values[1] is Guid)
                    {
                        // The Guid is stored on the shared inner converter, so when values[1] is
                        // not a Guid, the Guid from an earlier call stays in effect.
                        m_dateTimeToStringConverter.EntityGuid = (Guid)values[1];
                    }
                    return m_dateTimeToStringConverter.Convert(dateTime.Value, targetType, parameter, culture);
                }
            }

            return TLanguage.GetString(Tag.Disabled);
        }

        public override void Initialize(IWorkspace workspace)
        {
            m_dateTimeToStringConverter.Initialize(workspace);
        }
    }
}
