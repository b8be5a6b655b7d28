/*
 * A typed DataSet with one VideoEvents table of camera, event time and notes, whose overrides make
 * every row it creates a VideoEventsRow. Rows enter only through AddVideoEventsRow, which stores
 * null notes as DBNull. The row type exposes EventTime and Notes read-only and has no Camera
 * property, so the camera is read by column name.
 */
using System;
using System.Data;

namespace Lantedor.Sentinel.Common.DataSet
{
    /// <summary>The answer to a video event query (bookmarks): one row per event.</summary>
    public class VideoEventDataSet : System.Data.DataSet
    {
        public VideoEventDataSet()
        {
            VideoEvents = new VideoEventsDataTable();
            Tables.Add(VideoEvents);
        }

        public VideoEventsDataTable VideoEvents { get; private set; }

        public class VideoEventsDataTable : DataTable
        {
            public VideoEventsDataTable()
            {
                TableName = "VideoEvents";
                Columns.Add("Camera", typeof(Guid));
                Columns.Add("EventTime", typeof(DateTime));
                Columns.Add("Notes", typeof(string));
            }

            public VideoEventsRow AddVideoEventsRow(Guid camera, DateTime eventTime, string notes)
            {
                var row = (VideoEventsRow)NewRow();
                row["Camera"] = camera;
                row["EventTime"] = eventTime;
                row["Notes"] = (object)notes ?? DBNull.Value;
                Rows.Add(row);
                return row;
            }

            protected override Type GetRowType() => typeof(VideoEventsRow);

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new VideoEventsRow(builder);

            protected override DataTable CreateInstance() => new VideoEventsDataTable();
        }

        public class VideoEventsRow : DataRow
        {
            internal VideoEventsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public DateTime EventTime => (DateTime)this["EventTime"];

            /// <summary>
            /// Maps the DBNull that AddVideoEventsRow stores for null notes back to null instead of
            /// letting the string cast throw.
            /// </summary>
            public string Notes => IsNull("Notes") ? null : (string)this["Notes"];
        }
    }
}
