// Written from its callers: 051 fills it (TransferStateHelper.ToDataSet, the archive transfer
// manager's state queries, TransferStateUpdatedEventArgs) and 054 reads it (ArchiveTransferService).
using System;
using System.Data;

namespace Lantedor.VideoSurveillance.DataModel.DataSet
{
    /// <summary>
    /// The state of an archiver's transfer groups and of their items (one camera stream each), and
    /// their progress, as an archiver answers a transfer state query.
    /// </summary>
    [Serializable]
    public class VideoTransferStateDataSet : System.Data.DataSet
    {
        /// <summary>
        /// The four tables are added in this fixed order. The names passed to their constructors
        /// match the property names, so Tables[name] returns the same instance as the property.
        /// </summary>
        public VideoTransferStateDataSet()
        {
            DataSetName = "VideoTransferStateDataSet";
            TransferGroupState = new TransferGroupStateDataTable();
            TransferGroupStateProgress = new TransferGroupStateProgressDataTable();
            TransferItemState = new TransferItemStateDataTable();
            TransferItemStateProgress = new TransferItemStateProgressDataTable();
            Tables.Add(TransferGroupState);
            Tables.Add(TransferGroupStateProgress);
            Tables.Add(TransferItemState);
            Tables.Add(TransferItemStateProgress);
        }

        /// <summary>
        /// The properties are set only by the constructor; the tables live for the whole DataSet.
        /// </summary>
        public TransferGroupStateDataTable TransferGroupState { get; private set; }
        public TransferGroupStateProgressDataTable TransferGroupStateProgress { get; private set; }
        public TransferItemStateDataTable TransferItemState { get; private set; }
        public TransferItemStateProgressDataTable TransferItemStateProgress { get; private set; }

        /// <summary>A table whose rows are of the type its subclass names.</summary>
        public abstract class StateTable<TRow> : DataTable where TRow : DataRow
        {
            /// <summary>
            /// Columns are added in the order given, and that order is the positional order in
            /// which AddRow's values must come.
            /// </summary>
            protected StateTable(string name, params Tuple<string, Type>[] columns) : base(name)
            {
                foreach (var column in columns)
                    Columns.Add(column.Item1, column.Item2);
            }

            /// <summary>
            /// This only names the row type; each subclass also overrides NewRowFromBuilder to
            /// construct TRow, and AddRow's cast needs both.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(TRow);
            }

            /// <summary>
            /// Rows.Add(object[]) builds a row through NewRowFromBuilder, fills it column by column
            /// from values and attaches it, so the returned row is already in the table and is a
            /// TRow.
            /// </summary>
            protected TRow AddRow(params object[] values)
            {
                return (TRow)Rows.Add(values);
            }
        }

        /// <summary>
        /// Pairs a column name with the CLR type T; the table constructors below use it to build
        /// their column lists.
        /// </summary>
        private static Tuple<string, Type> C<T>(string name)
        {
            return Tuple.Create(name, typeof(T));
        }

        public class TransferGroupStateDataTable : StateTable<TransferGroupStateRow>
        {
            /// <summary>
            /// Eleven columns. Type, Status and LastTransferStatus are plain ints, and the table
            /// takes any int for them.
            /// </summary>
            public TransferGroupStateDataTable()
                : base("TransferGroupState", C<Guid>("ArchiveSourceGuid"), C<Guid>("TransferGroupId"), C<string>("Name"), C<int>("Type"), C<int>("Status"),
                       C<DateTime>("LastTransferStart"), C<DateTime>("LastTransferEnd"), C<DateTime>("NextTransferStart"), C<int>("LastTransferStatus"),
                       C<string>("Details"), C<Guid>("RequestingUser"))
            {
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new TransferGroupStateRow(builder); }

            /// <summary>
            /// Arguments map one to one, in order, onto the constructor's columns. Details is
            /// stored, but TransferGroupStateRow has no getter for it, so readers use
            /// this["Details"].
            /// </summary>
            public TransferGroupStateRow AddTransferGroupStateRow(Guid archiveSourceGuid, Guid transferGroupId, string name, int type, int status,
                DateTime lastTransferStart, DateTime lastTransferEnd, DateTime nextTransferStart, int lastTransferStatus, string details, Guid requestingUser)
            {
                return AddRow(archiveSourceGuid, transferGroupId, name, type, status, lastTransferStart, lastTransferEnd, nextTransferStart, lastTransferStatus, details, requestingUser);
            }
        }

        public class TransferGroupStateProgressDataTable : StateTable<TransferGroupStateProgressRow>
        {
            /// <summary>
            /// No key or relation is declared. A reader ties a progress row to its group row by
            /// matching ArchiveSourceGuid and TransferGroupId itself.
            /// </summary>
            public TransferGroupStateProgressDataTable()
                : base("TransferGroupStateProgress", C<Guid>("ArchiveSourceGuid"), C<Guid>("TransferGroupId"), C<float>("Progression"), C<float>("Bitrate"), C<long>("TransferredDataSize"))
            {
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new TransferGroupStateProgressRow(builder); }

            /// <summary>
            /// Same positional mapping as the constructor's column list: source, group, then the
            /// three progress values.
            /// </summary>
            public TransferGroupStateProgressRow AddTransferGroupStateProgressRow(Guid archiveSourceGuid, Guid transferGroupId, float progression, float bitrate, long transferredDataSize)
            {
                return AddRow(archiveSourceGuid, transferGroupId, progression, bitrate, transferredDataSize);
            }
        }

        public class TransferItemStateDataTable : StateTable<TransferItemStateRow>
        {
            /// <summary>
            /// Fifteen columns. Each item row carries the TransferGroupId of its group, plus its
            /// own TransferItemId, Camera and TransferGuid.
            /// </summary>
            public TransferItemStateDataTable()
                : base("TransferItemState", C<Guid>("ArchiveSourceGuid"), C<Guid>("TransferGroupId"), C<Guid>("TransferItemId"), C<Guid>("Camera"), C<Guid>("TransferGuid"),
                       C<string>("CameraName"), C<string>("CurrentFile"), C<int>("Status"), C<DateTime>("LastTransferStart"), C<DateTime>("LastTransferEnd"),
                       C<int>("LastTransferStatus"), C<int>("ErrorCode"), C<string>("ErrorDetails"), C<string>("LastCreatedFiles"), C<string>("Details"))
            {
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new TransferItemStateRow(builder); }

            /// <summary>
            /// The fifteen arguments go positionally into the fifteen columns, so their order must
            /// follow the constructor's list.
            /// </summary>
            public TransferItemStateRow AddTransferItemStateRow(Guid archiveSourceGuid, Guid transferGroupId, Guid transferItemId, Guid camera, Guid transferGuid,
                string cameraName, string currentFile, int status, DateTime lastTransferStart, DateTime lastTransferEnd, int lastTransferStatus, int errorCode,
                string errorDetails, string lastCreatedFiles, string details)
            {
                return AddRow(archiveSourceGuid, transferGroupId, transferItemId, camera, transferGuid, cameraName, currentFile, status, lastTransferStart,
                    lastTransferEnd, lastTransferStatus, errorCode, errorDetails, lastCreatedFiles, details);
            }
        }

        public class TransferItemStateProgressDataTable : StateTable<TransferItemStateProgressRow>
        {
            /// <summary>
            /// There is no TransferItemId here, so a progress row is matched to its item by Camera
            /// and TransferGuid within the same group.
            /// </summary>
            public TransferItemStateProgressDataTable()
                : base("TransferItemStateProgress", C<Guid>("ArchiveSourceGuid"), C<Guid>("TransferGroupId"), C<Guid>("Camera"), C<Guid>("TransferGuid"),
                       C<float>("Progression"), C<float>("Bitrate"), C<long>("TransferredDataSize"))
            {
            }

            /// <summary>
            /// Makes Rows.Add create TransferItemStateProgressRow, so AddRow's cast holds.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new TransferItemStateProgressRow(builder); }

            public TransferItemStateProgressRow AddTransferItemStateProgressRow(Guid archiveSourceGuid, Guid transferGroupId, Guid camera, Guid transferGuid,
                float progression, float bitrate, long transferredDataSize)
            {
                return AddRow(archiveSourceGuid, transferGroupId, camera, transferGuid, progression, bitrate, transferredDataSize);
            }
        }

        /// <summary>
        /// The getters cast cells directly, so DBNull in any cell throws InvalidCastException when
        /// read.
        /// </summary>
        public class TransferGroupStateRow : DataRow
        {
            internal TransferGroupStateRow(DataRowBuilder builder) : base(builder) { }

            public Guid ArchiveSourceGuid { get { return (Guid)this["ArchiveSourceGuid"]; } }
            public Guid TransferGroupId { get { return (Guid)this["TransferGroupId"]; } }
            public string Name { get { return (string)this["Name"]; } }
            public int Type { get { return (int)this["Type"]; } }
            public int Status { get { return (int)this["Status"]; } }
            public DateTime LastTransferStart { get { return (DateTime)this["LastTransferStart"]; } }
            public DateTime LastTransferEnd { get { return (DateTime)this["LastTransferEnd"]; } }
            public DateTime NextTransferStart { get { return (DateTime)this["NextTransferStart"]; } }
            public int LastTransferStatus { get { return (int)this["LastTransferStatus"]; } }
            public Guid RequestingUser { get { return (Guid)this["RequestingUser"]; } }
        }

        public class TransferGroupStateProgressRow : DataRow
        {
            internal TransferGroupStateProgressRow(DataRowBuilder builder) : base(builder) { }

            public Guid ArchiveSourceGuid { get { return (Guid)this["ArchiveSourceGuid"]; } }
            public Guid TransferGroupId { get { return (Guid)this["TransferGroupId"]; } }
            public float Progression { get { return (float)this["Progression"]; } }
            public float Bitrate { get { return (float)this["Bitrate"]; } }
            public long TransferredDataSize { get { return (long)this["TransferredDataSize"]; } }
        }

        /// <summary>
        /// TransferItemId, CurrentFile, LastCreatedFiles and Details have no getters here; they are
        /// read by column name.
        /// </summary>
        public class TransferItemStateRow : DataRow
        {
            internal TransferItemStateRow(DataRowBuilder builder) : base(builder) { }

            public Guid ArchiveSourceGuid { get { return (Guid)this["ArchiveSourceGuid"]; } }
            public Guid TransferGroupId { get { return (Guid)this["TransferGroupId"]; } }
            public Guid Camera { get { return (Guid)this["Camera"]; } }
            public Guid TransferGuid { get { return (Guid)this["TransferGuid"]; } }
            public string CameraName { get { return (string)this["CameraName"]; } }
            public int Status { get { return (int)this["Status"]; } }
            public DateTime LastTransferStart { get { return (DateTime)this["LastTransferStart"]; } }
            public DateTime LastTransferEnd { get { return (DateTime)this["LastTransferEnd"]; } }
            public int LastTransferStatus { get { return (int)this["LastTransferStatus"]; } }
            public int ErrorCode { get { return (int)this["ErrorCode"]; } }
            public string ErrorDetails { get { return (string)this["ErrorDetails"]; } }
        }

        /// <summary>
        /// Holds the same Camera and TransferGuid pair as TransferItemStateRow, which is how the
        /// two are matched.
        /// </summary>
        public class TransferItemStateProgressRow : DataRow
        {
            internal TransferItemStateProgressRow(DataRowBuilder builder) : base(builder) { }

            public Guid ArchiveSourceGuid { get { return (Guid)this["ArchiveSourceGuid"]; } }
            public Guid TransferGroupId { get { return (Guid)this["TransferGroupId"]; } }
            public Guid Camera { get { return (Guid)this["Camera"]; } }
            public Guid TransferGuid { get { return (Guid)this["TransferGuid"]; } }
            public float Progression { get { return (float)this["Progression"]; } }
            public float Bitrate { get { return (float)this["Bitrate"]; } }
            public long TransferredDataSize { get { return (long)this["TransferredDataSize"]; } }
        }
    }
}
