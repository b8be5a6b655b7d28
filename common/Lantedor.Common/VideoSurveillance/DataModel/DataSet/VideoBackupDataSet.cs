// Written from its callers in 051 (the backup query fills it, the agent's debug command reads it):
// the backup sets an archiver holds, one row per set.
using System;
using System.Data;

namespace Lantedor.VideoSurveillance.DataModel.DataSet
{
    /// <summary>
    /// Serializable DataSet with a single table of the same name; the constructor builds that table
    /// and adds it to Tables, so the property below and Tables["VideoBackupDataSet"] are one
    /// instance.
    /// </summary>
    [Serializable]
    public class VideoBackupDataSet : System.Data.DataSet
    {
        public VideoBackupDataSet()
        {
            DataSetName = "VideoBackupDataSet";
            _VideoBackupDataSet = new VideoBackupDataSetDataTable();
            Tables.Add(_VideoBackupDataSet);
        }

        public VideoBackupDataSetDataTable _VideoBackupDataSet { get; private set; }

        public class VideoBackupDataSetDataTable : DataTable
        {
            public VideoBackupDataSetDataTable() : base("VideoBackupDataSet")
            {
                // Column order is positional. AddVideoBackupDataSetRow's ItemArray fills the first
                // nine columns in this order, so moving a column here shifts every value after it
                // into the wrong column.
                Columns.Add("CameraGuid", typeof(Guid));
                Columns.Add("StreamGuid", typeof(Guid));
                Columns.Add("StartTime", typeof(DateTime));
                Columns.Add("EndTime", typeof(DateTime));
                Columns.Add("Timezone", typeof(string));
                Columns.Add("ArchiverGuid", typeof(Guid));
                Columns.Add("Path", typeof(string));
                Columns.Add("RowNo", typeof(int));
                Columns.Add("CollectionName", typeof(string));
                // Read by 054's restore: the archive source (role) the agent backs up for; the agents here leave it empty.
                Columns.Add("ArchiveSourceGuid", typeof(Guid)).DefaultValue = Guid.Empty;
            }

            /// <summary>
            /// Its array holds nine values for ten columns, so ArchiveSourceGuid keeps the
            /// Guid.Empty default set above on every row added here.
            /// </summary>
            public VideoBackupDataSetRow AddVideoBackupDataSetRow(Guid cameraGuid, Guid streamGuid, DateTime startTime, DateTime endTime, object timezone,
                Guid archiverGuid, string path, int rowNo, string collectionName)
            {
                var row = (VideoBackupDataSetRow)NewRow();
                // A null timezone is stored as an empty string and anything else as its
                // ToString(), so rows added here always hold a string that the Timezone getter can
                // cast.
                row.ItemArray = new object[] { cameraGuid, streamGuid, startTime, endTime, timezone == null ? string.Empty : timezone.ToString(), archiverGuid, path, rowNo, collectionName };
                // NewRow only builds a detached row; without Rows.Add the row would never appear
                // in the table.
                Rows.Add(row);
                return row;
            }

            /// <summary>
            /// This override and NewRowFromBuilder make NewRow return VideoBackupDataSetRow, which
            /// the cast in AddVideoBackupDataSetRow relies on.
            /// </summary>
            protected override Type GetRowType() => typeof(VideoBackupDataSetRow);

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new VideoBackupDataSetRow(builder);
        }

        public class VideoBackupDataSetRow : DataRow
        {
            internal VideoBackupDataSetRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Each getter casts the cell directly, so a cell holding DBNull throws
            /// InvalidCastException.
            /// </summary>
            public Guid CameraGuid => (Guid)this["CameraGuid"];
            public Guid StreamGuid => (Guid)this["StreamGuid"];
            public DateTime StartTime => (DateTime)this["StartTime"];
            public DateTime EndTime => (DateTime)this["EndTime"];
            public string Timezone => (string)this["Timezone"];
            public Guid ArchiverGuid => (Guid)this["ArchiverGuid"];
            public string Path => (string)this["Path"];
            public int RowNo => (int)this["RowNo"];
            public string CollectionName => (string)this["CollectionName"];
            // The names 054's restore reads them under.
            public string TimeZone => Timezone;
            public Guid ArchiverAgentGuid => ArchiverGuid;
            /// <summary>
            /// The add method never sets this column, so it reads Guid.Empty unless a caller writes
            /// the cell itself.
            /// </summary>
            public Guid ArchiveSourceGuid => (Guid)this["ArchiveSourceGuid"];
        }
    }
}
