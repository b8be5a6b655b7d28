using System;
using System.Globalization;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors;
using Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS;

namespace Lantedor.Sentinel.DeviceExtension
{
    /// <summary>
    /// One event from a unit's event log, parsed from the alarm message that carries it:
    /// "1060;sequence;class;length;kind;flags;200;HH:mm:ss UTC MM/dd/yyyy;MAC;..." (class 1: a card at a
    /// reader, 10: a task started, 11: an interface board's status, 19: an input or output changed).
    /// </summary>
    public class EventLogMessage
    {
        protected EventLogMessage(string[] fields)
        {
            Fields = fields;
            int sequence;
            int.TryParse(fields.Length > 1 ? fields[1] : null, out sequence);
            Sequence = sequence;
            DateTime time;
            IsValid = fields.Length > 8 && fields[0] == "1060"
                      && DateTime.TryParseExact(fields[7], "HH:mm:ss 'UTC' MM'/'dd'/'yyyy", CultureInfo.InvariantCulture,
                          DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time);
            MessageTime = IsValid ? DateTime.SpecifyKind(DateTime.ParseExact(fields[7], "HH:mm:ss 'UTC' MM'/'dd'/'yyyy", CultureInfo.InvariantCulture), DateTimeKind.Utc) : DateTime.MinValue;
        }

        public string[] Fields { get; private set; }

        public int Sequence { get; private set; }

        /// <summary>When the unit logged the event (UTC).</summary>
        public DateTime MessageTime { get; private set; }

        public bool IsValid { get; private set; }

        /// <summary>Whether the event, found in the offline log, goes to the activity log.</summary>
        public virtual bool QualifiesAsOfflineLog => false;

        public string MacAddress => Fields.Length > 8 ? Fields[8] : null;

        /// <summary>The event the alarm carries, of the class its third field names.</summary>
        public static EventLogMessage Build(Alarm alarm, ReaderDescriptor[] readers)
        {
            var fields = alarm.Data.TrimEnd(';').Split(';');
            switch (fields.Length > 2 ? fields[2] : null)
            {
                case "19":
                    return new IOEventLogMessage(fields);
                case "1":
                    var reader = new ReaderEventLogMessage(fields);
                    reader.SetReaders(readers);
                    return reader;
                case "11":
                    return new InterfaceStatusEventLogMessage(fields);
                default:
                    return new EventLogMessage(fields);
            }
        }

        public override string ToString()
        {
            return string.Join(";", Fields);
        }
    }
}
