// Written from its callers (ArchiverSqlManager's sequence query, MotionQueryCompletedEventArgs):
// the recorded sequences an archiver answers a sequence or motion query with.
using System;
using System.Data;

namespace Lantedor.Archiver.DataSets
{
    /// <summary>One row a recorded sequence: its source (archiver, camera and the unique source's ids), its times and whether it is encrypted.</summary>
    [Serializable]
    public class SequenceDataSet : DataSet
    {
        /// <summary>
        /// Creates the single table and registers it in Tables, so it travels with the dataset;
        /// DataSetName is the root element name when the dataset is written as XML.
        /// </summary>
        public SequenceDataSet()
        {
            DataSetName = "SequenceDataSet";
            Sequences = new SequencesDataTable();
            Tables.Add(Sequences);
        }

        /// <summary>
        /// The same instance as Tables["Sequences"]; it cannot be replaced from outside.
        /// </summary>
        public SequencesDataTable Sequences { get; private set; }

        /// <summary>
        /// The columns are made in the constructor with the default AllowDBNull of true, so a new
        /// row holds DBNull in every column until that column is set.
        /// </summary>
        public class SequencesDataTable : DataTable
        {
            public SequencesDataTable() : base("Sequences")
            {
                Columns.Add("ArchiverGuid", typeof(Guid));
                Columns.Add("SourceGuid", typeof(Guid));
                Columns.Add("Capabilities", typeof(uint));
                Columns.Add("StartTime", typeof(DateTime));
                Columns.Add("EndTime", typeof(DateTime));
                Columns.Add("EncoderGuid", typeof(Guid));
                Columns.Add("OriginGuid", typeof(Guid));
                Columns.Add("OriginType", typeof(int));
                Columns.Add("UsageGuid", typeof(Guid));
                Columns.Add("MediaTypeGuid", typeof(Guid));
                Columns.Add("Encrypted", typeof(bool));
            }

            /// <summary>
            /// The cast holds because NewRowFromBuilder makes every row of this table a
            /// SequencesRow. The returned row is detached until it is passed to Rows.Add.
            /// </summary>
            public SequencesRow NewSequencesRow()
            {
                return (SequencesRow)NewRow();
            }

            /// <summary>
            /// Tells DataTable which row type to use when it creates arrays of rows, matching what
            /// NewRowFromBuilder builds.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(SequencesRow);
            }

            /// <summary>
            /// Every row this table creates, through NewRow, loading or merging, comes from here,
            /// so it is always a SequencesRow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SequencesRow(builder);
            }
        }

        public class SequencesRow : DataRow
        {
            /// <summary>
            /// Internal, so rows are made only by the table, through NewSequencesRow.
            /// </summary>
            internal SequencesRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Each getter casts the stored object, so reading a column that was never set (still
            /// DBNull) throws InvalidCastException. Set every column before reading it back.
            /// </summary>
            public Guid ArchiverGuid { get { return (Guid)this["ArchiverGuid"]; } set { this["ArchiverGuid"] = value; } }
            public Guid SourceGuid { get { return (Guid)this["SourceGuid"]; } set { this["SourceGuid"] = value; } }
            public uint Capabilities { get { return (uint)this["Capabilities"]; } set { this["Capabilities"] = value; } }
            public DateTime StartTime { get { return (DateTime)this["StartTime"]; } set { this["StartTime"] = value; } }
            public DateTime EndTime { get { return (DateTime)this["EndTime"]; } set { this["EndTime"] = value; } }
            public Guid EncoderGuid { get { return (Guid)this["EncoderGuid"]; } set { this["EncoderGuid"] = value; } }
            public Guid OriginGuid { get { return (Guid)this["OriginGuid"]; } set { this["OriginGuid"] = value; } }
            public int OriginType { get { return (int)this["OriginType"]; } set { this["OriginType"] = value; } }
            public Guid UsageGuid { get { return (Guid)this["UsageGuid"]; } set { this["UsageGuid"] = value; } }
            public Guid MediaTypeGuid { get { return (Guid)this["MediaTypeGuid"]; } set { this["MediaTypeGuid"] = value; } }
            public bool Encrypted { get { return (bool)this["Encrypted"]; } set { this["Encrypted"] = value; } }
        }
    }
}
