// Written from its callers in 054 (the camera timeline's recorded sequences).
using System;
using System.Data;

namespace Lantedor.Sentinel.Common.DataSet
{
    public partial class VideoSequenceDataSet : System.Data.DataSet
    {
        public partial class SequencesDataTable : System.Data.DataTable
        {
            /// <summary>
            /// Column names are repeated as strings in AddSequencesRow and SequencesRow, so
            /// renaming one here means changing them there too.
            /// </summary>
            public SequencesDataTable()
            {
                TableName = "Sequences";
                Columns.Add("Camera", typeof(Guid));
                Columns.Add("StartTime", typeof(DateTime));
                Columns.Add("EndTime", typeof(DateTime));
            }

            /// <summary>
            /// Stores both times as given with no check that startTime precedes endTime, then adds
            /// the row to the table at once.
            /// </summary>
            public SequencesRow AddSequencesRow(Guid camera, DateTime startTime, DateTime endTime)
            {
                var row = (SequencesRow)NewRow();
                row["Camera"] = camera;
                row["StartTime"] = startTime;
                row["EndTime"] = endTime;
                Rows.Add(row);
                return row;
            }

            protected override Type GetRowType() => typeof(SequencesRow);

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new SequencesRow(builder);

            /// <summary>
            /// Together with GetRowType and NewRowFromBuilder, makes NewRow and Clone yield
            /// SequencesRow objects, which the cast in AddSequencesRow needs.
            /// </summary>
            protected override DataTable CreateInstance() => new SequencesDataTable();
        }

        /// <summary>One recorded sequence of a camera.</summary>
        public class SequencesRow : DataRow
        {
            internal SequencesRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Casts directly, so an unset column throws InvalidCastException; rows from
            /// AddSequencesRow always have both times.
            /// </summary>
            public DateTime StartTime => (DateTime)this["StartTime"];

            public DateTime EndTime => (DateTime)this["EndTime"];
        }
    }
}
