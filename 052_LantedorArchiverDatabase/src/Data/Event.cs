using System;
using Lantedor.Utils;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Lantedor.Archiver.Database.Data
{
    /// <summary>
    /// A row of an event table (Event0 to Event31, picked by the source number modulo 32, read
    /// together through View_Event): something that happened on a source at a time, with its
    /// type, value, notes and a free-form description (a bookmark, a recording start, a block).
    /// </summary>
    [Serializable]
    public sealed class Event : WritableArchiverData, IComparable<Event>
    {
        public Event()
        {
            Source = UniqueSource.InvalidInstance;
        }

        public Event(UniqueSource source, int type, DateTime time, int value, string notes, string description)
        {
            Source = source;
            Type = type;
            Time = time;
            Value = value;
            Notes = notes ?? string.Empty;
            Description = description ?? string.Empty;
        }

        public UniqueSource Source { get; private set; }
        public int Type { get; private set; }
        public DateTime Time { get; private set; }
        public int Value { get; set; }
        public string Notes { get; set; }
        public string Description { get; set; }

        /// <summary>The names 051's readers of events use for the time and the description.</summary>
        public DateTime Timestamp { get { return Time; } }
        public string XmlData { get { return Description; } }

        /// <summary>Moves the event to another time (051's sequence building clips a recording start to the search start).</summary>
        public void SetTimestamp(DateTime time)
        {
            Time = time;
        }

        public override bool IsValid()
        {
            return Source != null && Source.IsValid();
        }

        public int CompareTo(Event other)
        {
            return other == null ? 1 : Time.CompareTo(other.Time);
        }

        public override string ToString()
        {
            return string.Format("No:{0} Source:{{{1}}} Type:{2} Time:{3} Value:{4} Notes:{5}", RowNo, Source, Type, Time.ToLogTime(true), Value, Notes);
        }

        /// <summary>Columns No, SourceNo, DateTime, Type, Value, Notes, Description.</summary>
        protected override void Fill(IDataRecord record, ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            RowNo = Convert.ToInt32(record.GetValue(0));
            Source = uniqueSourceProvider.GetUniqueSource(Convert.ToInt32(record.GetValue(1)));
            Time = record.GetDateTime(2);
            Type = record.GetInt32(3);
            Value = record.GetInt32(4);
            Notes = record.IsDBNull(5) ? string.Empty : record.GetString(5);
            Description = record.FieldCount > 6 && !record.IsDBNull(6) ? record.GetString(6) : string.Empty;
        }

        protected override string BuildInsertCommand(ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            return null;
        }

        protected override string BuildUpdateCommand(ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            return null;
        }

        protected override SqlCommand BuildInsertCommandSQL(ICachedUniqueSourceProvider uniqueSourceProvider, int uniqueID)
        {
            var command = new SqlCommand(string.Format("exec [InsertEvent] @SourceNo{0}, @DateTime{0}, @Type{0}, @Value{0}, @Notes{0}, @Description{0}", uniqueID));
            command.Parameters.AddWithValue("@SourceNo" + uniqueID, uniqueSourceProvider.GetUniqueSourceId(Source));
            command.Parameters.AddWithValue("@DateTime" + uniqueID, Time);
            command.Parameters.AddWithValue("@Type" + uniqueID, Type);
            command.Parameters.AddWithValue("@Value" + uniqueID, Value);
            command.Parameters.AddWithValue("@Notes" + uniqueID, Notes ?? string.Empty);
            command.Parameters.AddWithValue("@Description" + uniqueID, Description ?? string.Empty);
            return command;
        }

        /// <summary>The notes and value of the event of this source, type and time.</summary>
        protected override SqlCommand BuildUpdateCommandSQL(ICachedUniqueSourceProvider uniqueSourceProvider, int uniqueID)
        {
            var command = new SqlCommand(string.Format("exec [UpdateEvent] @SourceNo{0}, @DateTime{0}, @Type{0}, @Value{0}, @Notes{0}", uniqueID));
            command.Parameters.AddWithValue("@SourceNo" + uniqueID, uniqueSourceProvider.GetUniqueSourceId(Source, false) ?? -1);
            command.Parameters.AddWithValue("@DateTime" + uniqueID, Time);
            command.Parameters.AddWithValue("@Type" + uniqueID, Type);
            command.Parameters.AddWithValue("@Value" + uniqueID, Value);
            command.Parameters.AddWithValue("@Notes" + uniqueID, Notes ?? string.Empty);
            return command;
        }

        /// <summary>Deletes each event by its source's table and its number, as parameters.</summary>
        protected override MultipleCommand BuildDeleteMultipleCommand(ICachedUniqueSourceProvider uniqueSourceProvider, bool doCascadingDelete, IEnumerable<IWritableArchiverData> items)
        {
            var events = items.OfType<Event>().Select(x => new { Source = uniqueSourceProvider.GetUniqueSourceId(x.Source, false), x.RowNo, x.Time, x.Type }).Where(x => x.Source != null).ToList();
            var command = new MultipleCommand { CommandText = "SELECT " + events.Count };
            command.PreQueryActions.Add(connection =>
            {
                foreach (var ev in events)
                {
                    // An event read from the database has its number; one built by a caller is found by source, time and type.
                    var sql = ev.RowNo != -1
                        ? "DELETE FROM [Event" + (ev.Source.Value % 32) + "] WHERE [No] = @No"
                        : "DELETE FROM [Event" + (ev.Source.Value % 32) + "] WHERE [SourceNo] = @SourceNo AND [DateTime] = @DateTime AND (@Type = 0 OR [Type] = @Type)";
                    ArchiverDatabase.Execute(connection, sql, "@No", ev.RowNo, "@SourceNo", ev.Source.Value, "@DateTime", ev.Time, "@Type", ev.Type);
                }
            });
            return command;
        }
    }
}
