/*
 * A typed DataSet holding one Thumbnails table whose rows read and write the five columns through
 * typed properties. The table overrides GetRowType, NewRowFromBuilder and CreateInstance so that
 * NewRow, Select and Clone deal in ThumbnailsRow objects, which the casts in NewThumbnailsRow and
 * AddThumbnailsRow rely on. Callers either take a row from NewThumbnailsRow, fill it and pass it
 * to the one-argument AddThumbnailsRow, or use the three-argument overload, which sets only
 * camera, time and picture.
 */
using System;
using System.Data;

namespace Lantedor.Sentinel.Common.DataSet
{
    /// <summary>The answer to a thumbnail query: one row per picture (camera, time, JPEG).</summary>
    public class ThumbnailDataSet : System.Data.DataSet
    {
        public ThumbnailDataSet()
        {
            Thumbnails = new ThumbnailsDataTable();
            Tables.Add(Thumbnails);
        }

        public ThumbnailsDataTable Thumbnails { get; private set; }

        public class ThumbnailsDataTable : DataTable
        {
            public ThumbnailsDataTable()
            {
                TableName = "Thumbnails";
                Columns.Add("Camera", typeof(Guid));
                Columns.Add("Timestamp", typeof(DateTime));
                Columns.Add("Thumbnail", typeof(byte[]));
                Columns.Add("Context", typeof(Guid));
                Columns.Add("LatestFrame", typeof(DateTime));
            }

            /// <summary>
            /// Counts every row in Rows, including rows marked deleted but not yet accepted.
            /// </summary>
            public int Count => Rows.Count;

            public ThumbnailsRow NewThumbnailsRow() => (ThumbnailsRow)NewRow();

            public void AddThumbnailsRow(ThumbnailsRow row) => Rows.Add(row);

            /// <summary>
            /// Leaves Context and LatestFrame as DBNull, so their getters throw
            /// InvalidCastException on this row until a caller sets them; a null thumbnail also
            /// stays DBNull.
            /// </summary>
            public ThumbnailsRow AddThumbnailsRow(Guid camera, DateTime timestamp, byte[] thumbnail)
            {
                var row = (ThumbnailsRow)NewRow();
                row.Camera = camera;
                row.Timestamp = timestamp;
                if (thumbnail != null)
                    row.Thumbnail = thumbnail;
                Rows.Add(row);
                return row;
            }

            protected override Type GetRowType() => typeof(ThumbnailsRow);

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new ThumbnailsRow(builder);

            protected override DataTable CreateInstance() => new ThumbnailsDataTable();
        }

        public class ThumbnailsRow : DataRow
        {
            internal ThumbnailsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public Guid Camera
            {
                get { return (Guid)this["Camera"]; }
                set { this["Camera"] = value; }
            }

            public DateTime Timestamp
            {
                get { return (DateTime)this["Timestamp"]; }
                set { this["Timestamp"] = value; }
            }

            public byte[] Thumbnail
            {
                get { return (byte[])this["Thumbnail"]; }
                // Null is written as DBNull, and the getter's cast then throws, so callers check
                // IsThumbnailNull before reading.
                set { this["Thumbnail"] = (object)value ?? DBNull.Value; }
            }

            /// <summary>The query item's tag this picture answers.</summary>
            public Guid Context
            {
                get { return (Guid)this["Context"]; }
                set { this["Context"] = value; }
            }

            /// <summary>The time of the camera's latest recorded frame when the picture was taken.</summary>
            public DateTime LatestFrame
            {
                get { return (DateTime)this["LatestFrame"]; }
                set { this["LatestFrame"] = value; }
            }

            public bool IsThumbnailNull() => IsNull("Thumbnail");
        }
    }
}
