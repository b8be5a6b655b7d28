using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using System.Text;
using Lantedor.Data;
using Lantedor.Data.BulkTable;
using Lantedor.Utils;

namespace Lantedor.Archiver.Database.Data
{
    /// <summary>
    /// Class that represents a video file metadata information.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public sealed class VideoFile : WritableArchiverData, IArchivedFile
    {
        public const string DbViewName = "View_VideoFile";
        /// <summary>
        /// Text constants for VideoFile table columns name.
        /// </summary>
        public static class Columns
        {
            /// <summary>The Drive column name</summary>
            public const string Drive = "Drive";
            /// <summary>The Encrypted column name</summary>
            public const string Encrypted = "Encrypted";
            /// <summary>The EndDateTime column name</summary>
            public const string EndDateTime = "EndDateTime";
            /// <summary>The InfiniteProtection column name</summary>
            public const string InfiniteProtection = "InfiniteProtection";
            /// <summary>The LostDateTime column name</summary>
            public const string LostDateTime = "LostDateTime";
            /// <summary>The Path column name</summary>
            public const string Path = "Path";
            /// <summary>The ProtectionEndDateTime column name</summary>
            public const string ProtectionEndDateTime = "ProtectionEndDateTime";
            /// <summary>The ProtectionStatus column name</summary>
            public const string ProtectionStatus = "ProtectionStatus";
            /// <summary>The Size column name</summary>
            public const string Size = "Size";
            /// <summary>The SourceNumber column name</summary>
            public const string SourceNumber = "SourceNo";
            /// <summary>The StartDateTime column name</summary>
            public const string StartDateTime = "StartDateTime";
            /// <summary>The VideoFileId column name</summary>
            public const string VideoFileId = "No";
        }

        /// <summary>
        /// Selects which stored procedure BuildUpdateCommandSQL uses. StartDateTime has no case of
        /// its own there, so it gets the same full update as None.
        /// </summary>
        public enum UpdateTypeEnum
        {
            None = 0, // Full Update
            EndDateTimeAndSize = 1,
            Protection = 2,
            LostDateTime = 3,
            StartDateTime = 4,
        }

        /// <summary>
        /// An invalid instance.
        /// </summary>
        public static readonly VideoFile InvalidInstance = new VideoFile(UniqueSource.InvalidInstance, DateTime.MinValue, DateTime.MinValue, null, null);

        /// <summary>
        ///  If multiple files are returned from a query, the video file is still the actual first one.
        /// </summary>
        public int FirstNo { get; set; }



        /// <summary>
        /// Gets the drive.
        /// </summary>
        /// <value>
        /// The drive.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public string Drive { get; private set; }

        /// <summary>
        /// Gets the end time.
        /// </summary>
        /// <value>
        /// The end time.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public DateTime EndTime { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="VideoFile"/> is encrypted.
        /// </summary>
        /// <value>
        ///   <c>true</c> if encrypted; otherwise, <c>false</c>.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public bool Encrypted { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance has a protection that is valid forever
        /// A value of false does not mean that it is not infinitely protected. (Protection might be valid past now but not infinite) Please check ProtectionEndTime for that information.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has a protection that is valid forever; otherwise, <c>false</c>.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public bool IsInfiniteProtection { get; private set; }

        /// <summary>
        /// Gets the lost date time.
        /// </summary>
        /// <value>
        /// The lost date time.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public DateTime? LostDateTime { get; private set; }

        /// <summary>
        /// Gets the video file NTFS path.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public string Path { get; private set; }

        /// <summary>
        /// Gets the protection end time.
        /// </summary>
        /// <value>
        /// The protection end time.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public DateTime? ProtectionEndTime { get; private set; }

        /// <summary>
        /// Gets the protection status.
        /// </summary>
        /// <value>
        /// The protection status.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public int ProtectionStatus { get; private set; }

        /// <summary>
        /// Gets the size of the video file in bytes.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public long Size { get; private set; }

        /// <summary>
        /// Gets the unique ID of the source.
        /// </summary>
        /// <value>
        /// The source.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public UniqueSource Source { get; private set; }

        /// <summary>
        /// Gets the start time.
        /// </summary>
        /// <value>
        /// The start time.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public DateTime StartTime { get; private set; }

        /// <summary>
        /// Gets the type of the update.
        /// </summary>
        /// <value>
        /// The type of the update.
        /// </value>
        private UpdateTypeEnum UpdateType { get; set; }

        /// <summary>
        /// Records the kind of change an Update method made. A change of another kind than one
        /// already recorded needs every column written, which StartDateTime selects, so the save
        /// leaves out none of the changed fields. A save does not reset it, so from then on every
        /// update of this object writes every column.
        /// </summary>
        private void SetUpdateType(UpdateTypeEnum updateType)
        {
            UpdateType = UpdateType == UpdateTypeEnum.None || UpdateType == updateType ? updateType : UpdateTypeEnum.StartDateTime;
        }

        /// <summary>
        /// This should only be used by <see cref="ArchiverData.Instantiate{t}"/>. It is required for generics
        /// </summary>
        [Obsolete("This should only be used by ArchiverData.Instantiate. It is required for generics", true)]
        public VideoFile()
        {
            // Keeps Source non-null before Fill runs, so IsValid, Equals and GetHashCode can call
            // into Source without a null check.
            Source = UniqueSource.InvalidInstance;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoFile"/> class.
        /// </summary>
        /// <param name="source">The Unique ID of the source.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="path">The path.</param>
        /// <param name="drive"></param>
        /// <param name="protectionStatus">The protection status.</param>
        /// <param name="protectionDateTime">The protection time.</param>
        /// <param name="fInfProtect">if set to <c>true</c> [f inf protect].</param>
        /// <param name="size">The size.</param>
        /// <param name="lostDateTime"></param>
        public VideoFile(
            UniqueSource source,
            DateTime startTime,
            DateTime endTime,
            string path,
            string drive,
            int protectionStatus = 1,
            DateTime? protectionDateTime = null,
            bool fInfProtect = false,
            long size = 0,
            DateTime? lostDateTime = null,
            bool encrypted = false
            )
        {
            Source = source;
            StartTime = startTime;
            EndTime = endTime;
            Path = path;
            // The default status 1 is one of the values IsUnprotected accepts, so a file built
            // with defaults starts unprotected.
            ProtectionStatus = protectionStatus;
            ProtectionEndTime = protectionDateTime;
            IsInfiniteProtection = fInfProtect;
            Drive = drive;
            Size = size;
            LostDateTime = lostDateTime;
            Encrypted = encrypted;
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as VideoFile);
        }

        /// <summary>
        /// Equalses the specified videofile.
        /// </summary>
        /// <param name="videofile">The videofile.</param>
        /// <returns></returns>
        public bool Equals(VideoFile videofile)
        {
            if (videofile != null)
            {
                // Times match within 5 ms rather than exactly. For example, start times
                // 10:00:00.000 and 10:00:00.004 are equal, but .000 and .005 are not.
                // ProtectionEndTime must be null on both sides, or set on both within the same 5
                // ms. RowNo, LostDateTime and IsInfiniteProtection are not compared.
                if (Source.Equals(videofile.Source) &&
                    (StartTime.Subtract(videofile.StartTime).Duration().TotalMilliseconds < 5) &&
                    (EndTime.Subtract(videofile.EndTime).Duration().TotalMilliseconds < 5) &&
                    Path == videofile.Path &&
                    Drive == videofile.Drive &&
                    Size == videofile.Size &&
                    ProtectionStatus == videofile.ProtectionStatus &&
                    (!(ProtectionEndTime.HasValue || videofile.ProtectionEndTime.HasValue) ||
                     (ProtectionEndTime.HasValue && videofile.ProtectionEndTime.HasValue &&
                      (ProtectionEndTime.Value.Subtract(videofile.ProtectionEndTime.Value).Duration().TotalMilliseconds < 5)))
                    && Encrypted == videofile.Encrypted
                )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            return ((((((unchecked (17 * 29) + Source.GetHashCode()) * 29 +
                          Drive.GetHashCode()) * 29 + Path.GetHashCode()) * 29 + Size.GetHashCode()) * 29 + ProtectionStatus.GetHashCode()) * 29 +
                        ProtectionEndTime.HasValue.GetHashCode()) * 29 + Encrypted.GetHashCode();
        }

        /// <summary>
        /// Determines whether this instance is longer protection.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is longer protection; otherwise, <c>false</c>.
        /// </returns>
        public bool IsLongerProtection(DateTime protectionEnd, bool infinite)
        {
            // True when the file is unprotected now. Also true when it is not already infinitely
            // protected and either an unprotection is pending, the request is infinite, or the
            // requested end is later. Example: status 2 with end 10:00 and a request for 11:00
            // gives true. With IsInfiniteProtection set and status 2 the result is always false.
            // If ProtectionEndTime is null, the lifted comparison yields false.
            return IsUnprotected() ||
                (!IsInfiniteProtection &&
                (IsUnprotectionPending() || infinite || (protectionEnd > ProtectionEndTime)));
        }

        /// <summary>
        /// Determines whether this instance is protected.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is protected; otherwise, <c>false</c>.
        /// </returns>
        public bool IsProtected()
        {
            // Statuses 2 and 3 count as protected.
            return (ProtectionStatus == 2)
                       || (ProtectionStatus == 3);
        }

        /// <summary>
        /// Determines whether this instance is unprotected.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is unprotected; otherwise, <c>false</c>.
        /// </returns>
        public bool IsUnprotected()
        {
            // Statuses 0, 1 and 5 count as unprotected. Status 0 also satisfies
            // IsUnprotectionPending, so a file can be both at once.
            return (ProtectionStatus == 0) ||
                   (ProtectionStatus == 1) ||
                   (ProtectionStatus == 5);
        }

        /// <summary>
        /// Determines whether this instance is unprotected with an expiration marking to clean.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is unprotected with an expiration marking to clean; otherwise, <c>false</c>.
        /// </returns>
        public bool WasUnprotectedOutsideRetention()
        {
            // Status 5 only, which is a subset of IsUnprotected.
            return (ProtectionStatus == 5);
        }

        /// <summary>
        /// Determines whether [is unprotection pending].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is unprotection pending]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsUnprotectionPending()
        {
            // Statuses 0 and 4. Status 4 passes neither IsProtected nor IsUnprotected.
            return (ProtectionStatus == 0) ||
                   (ProtectionStatus == 4);
        }

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the specified instance is valid; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsValid()
        {
            // Times must fit the SQL Server datetime range, 1753-01-01 to 9999-12-31, which is
            // narrower than DateTime. ProtectionEndTime and LostDateTime are not checked here.
            return Source.IsValid() &&
                StartTime >= SqlDateTime.MinValue.Value &&
                StartTime <= SqlDateTime.MaxValue.Value &&
                EndTime >= SqlDateTime.MinValue.Value &&
                EndTime <= SqlDateTime.MaxValue.Value &&
                !string.IsNullOrEmpty(Drive) &&
                !string.IsNullOrEmpty(Path);
        }

        /// <summary>
        /// Determines whether the current object can be insert sql.
        /// </summary>
        /// <returns></returns>
        private bool IsInsertValid()
        {
            // Checked before inserting. It rejects only the DateTime.MinValue and
            // DateTime.MaxValue sentinels rather than the SQL datetime range. It also checks
            // ProtectionEndTime when that is set.
            return Source.IsValid() &&
                StartTime != DateTime.MinValue &&
                StartTime != DateTime.MaxValue &&
                EndTime != DateTime.MinValue &&
                EndTime != DateTime.MaxValue &&
                !string.IsNullOrEmpty(Path) &&
                (ProtectionEndTime == null || (ProtectionEndTime != DateTime.MinValue && ProtectionEndTime != DateTime.MaxValue)) &&
                !string.IsNullOrEmpty(Drive);
        }

        /// <summary>
        /// Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="string" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The doubled braces print literal braces around the source text.
            return string.Format("No:{0} Source:{{{1}}} StartTime:{2} EndTime:{3} Path:{4} Size:{5} ProtectionStatus:{6} ProtectionEndTime:{7} InfProtect:{8} Drive:{9} Lost:{10}, Encrypted:{11}",
                RowNo, Source, StartTime.ToLogTime(true), EndTime.ToLogTime(true), Path, Size, ProtectionStatus, ProtectionEndTime, IsInfiniteProtection, Drive, LostDateTime, Encrypted);
        }

        /// <summary>
        /// Method to update the StartTime
        /// </summary>
        public void UpdateStartTime(DateTime startTimeNew)
        {
            // StartDateTime has no dedicated procedure, so this change is written through a full
            // update of every column.
            SetUpdateType(UpdateTypeEnum.StartDateTime);
            StartTime = startTimeNew;
        }

        /// <summary>
        /// Method to update the EndTime and Size
        /// </summary>
        public void UpdateEndTimeAndSize(DateTime endTimeNew, long sizeNew)
        {
            // Calling this and then UpdateProtection makes BuildUpdateCommandSQL send every column,
            // so the new end time and size are written with the protection.
            SetUpdateType(UpdateTypeEnum.EndDateTimeAndSize);
            EndTime = endTimeNew;
            Size = sizeNew;
        }

        /// <summary>
        /// Method to update the LostDateTime
        /// </summary>
        public void UpdateLostDateTime(DateTime? lostTimeNew)
        {
            SetUpdateType(UpdateTypeEnum.LostDateTime);
            LostDateTime = lostTimeNew;
        }

        /// <summary>
        /// Method to update the protection
        /// </summary>
        public void UpdateProtection(DateTime? protectEndTimeNew, int protectStatusNew, bool fInfiniteProtection)
        {
            // Status, end time and the infinite flag are replaced together. A null end time is
            // later written as SQL NULL.
            SetUpdateType(UpdateTypeEnum.Protection);
            ProtectionEndTime = protectEndTimeNew;
            ProtectionStatus = protectStatusNew;
            IsInfiniteProtection = fInfiniteProtection;
        }

        protected override MultipleCommand BuildDeleteMultipleCommand(ICachedUniqueSourceProvider uniqueSourceProvider, bool doCascadingDelete, IEnumerable<IWritableArchiverData> items)
        {
            MultipleCommand multipleCommand = new MultipleCommand();
            // Items that are not VideoFile are dropped, and the rest are grouped by their source
            // id.
            var sourceGroups = items.OfType<VideoFile>().ToLookup(x => uniqueSourceProvider.GetUniqueSourceId(x.Source, false));
            var deleteStatement = new StringBuilder();
            foreach (var group in sourceGroups)
            {
                // Sources that resolve to no id produce no DELETE, so their rows stay in place.
                if (group.Key != null)
                {
                    // Rows are spread over 32 tables by source id. For example, source 37 goes to
                    // VideoFile5 and source 32 to VideoFile0.
                    int tableSuffix = group.Key.Value % 32;
                    // Below 250 rows the ids are placed inline in an IN list. From 250 up they are
                    // loaded into a bulk temp table, so the statement text does not grow with the
                    // row count.
                    if (group.Count() < 250)
                    {
                        deleteStatement.AppendLine(string.Format("DELETE FROM VideoFile{0} WHERE [No] In ({1})", tableSuffix, string.Join(",", group.Select(x => x.RowNo))));
                    }
                    else
                    {
                        string tableName = BulkTableCreator.GetUniqueName("#Temp");
                        BulkTableInt32DataReader bulkReader = new BulkTableInt32DataReader(group.Select(x => x.RowNo));
                        BulkTableInt32DataProvider dataProvider = new BulkTableInt32DataProvider(bulkReader, tableName);
                        // The temp table must exist before the DELETE runs, so it is created in a
                        // pre-query action on the same connection.
                        multipleCommand.PreQueryActions.Add(sqlConnection => BulkTableCreator.CreateBulkTable(dataProvider, sqlConnection));
                        deleteStatement.AppendLine(string.Format("DELETE FROM VideoFile{0} WHERE [No] In (SELECT*FROM {1})", tableSuffix, tableName));
                        // The table is dropped after the query, and only then is the reader that
                        // fed it disposed.
                        multipleCommand.PostQueryActions.Add(sqlConnection => BulkTableCreator.DropBulkTable(dataProvider, sqlConnection));
                        multipleCommand.PostQueryActions.Add(sqlConnection => bulkReader.Dispose());
                    }
                }
            }
            // With no items, or only sources without ids, the command text is empty.
            multipleCommand.CommandText = deleteStatement.ToString();
            return multipleCommand;
        }

        /// <summary>
        /// Builds the insert command.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.IO.InvalidDataException">Cannot build Insert command (invalid data) :</exception>
        protected override string BuildInsertCommand(ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            if (IsInsertValid())
            {
                var sourceID = uniqueSourceProvider.GetUniqueSourceId(Source);

                // Single quotes in Path and Drive are doubled so they stay inside their SQL
                // literals, and N'' keeps Path as Unicode. The empty literal fills the metadata
                // path argument. Null dates become the NULL keyword.
                return string.Format("exec [InsertVideoFile] {0}, '{1}', '{2}', N'{3}', {4}, '', {5}, {6}, {7}, '{8}', {9}, {10}",
                          sourceID,
                          StartTime.ToStringSql(),
                          EndTime.ToStringSql(),
                          Path.Replace("'", "''"),
                          Size,
                          ProtectionStatus,
                          ProtectionEndTime.HasValue ? "'" + ProtectionEndTime.Value.ToStringSql() + "'" : "NULL",
                          IsInfiniteProtection ? "1" : "0",
                          Drive.Replace("'", "''"),
                          LostDateTime.HasValue ? "'" + LostDateTime.Value.ToStringSql() + "'" : "NULL",
                          Encrypted ? "1" : "0");
            }
            // Invalid data throws here, while BuildInsertCommandSQL returns null in the same case.
            throw new System.IO.InvalidDataException("Cannot build Insert command (invalid data) :" + ToString());
        }

        /// <summary>
        ///  Builds an SQL statement that updates the database.
        /// </summary>
        /// <param name="uniqueSourceProvider">The unique source provider.</param>
        /// <param name="uniqueID">The unique ID to append to all field to allow multiple insert or update.</param>
        /// <returns></returns>
        protected override SqlCommand BuildInsertCommandSQL(ICachedUniqueSourceProvider uniqueSourceProvider, int uniqueID)
        {
            if (IsInsertValid())
            {
                var sourceId = uniqueSourceProvider.GetUniqueSourceId(Source);

                // Every parameter name ends with uniqueID, for example @SourceNo3 when it is 3.
                // This lets several commands share one batch without name clashes.
                var command = new SqlCommand(string.Format(
                    "exec [InsertVideoFile] @SourceNo{0}, @StartDateTime{0}, @EndDateTime{0}, @Path{0}, @Size{0}, @MetadataPath{0}, @ProtectionStatus{0}, @ProtectionEndDateTime{0}, @InfiniteProtection{0}, @Drive{0}, @LostDateTime{0}, @Encrypted{0}",
                    uniqueID))
                {
                    CommandType = CommandType.StoredProcedure
                };
                var sourcePath = new SqlParameter("@Path" + uniqueID, SqlDbType.NVarChar) { Value = Path };
                command.Parameters.Add(new SqlParameter("@SourceNo" + uniqueID, sourceId));
                command.Parameters.Add(new SqlParameter("@StartDateTime" + uniqueID, StartTime));
                command.Parameters.Add(new SqlParameter("@EndDateTime" + uniqueID, EndTime));
                command.Parameters.Add(sourcePath);
                command.Parameters.Add(new SqlParameter("@Size" + uniqueID, Size));
                command.Parameters.Add(new SqlParameter("@MetadataPath" + uniqueID, ""));
                command.Parameters.Add(new SqlParameter("@ProtectionStatus" + uniqueID, ProtectionStatus));
                // A missing end time is sent as SqlDateTime.Null, so the column receives NULL.
                command.Parameters.Add(new SqlParameter("@ProtectionEndDateTime" + uniqueID, ProtectionEndTime.HasValue ? ProtectionEndTime.Value : SqlDateTime.Null));
                // Flags are sent as the strings "1" and "0".
                command.Parameters.Add(new SqlParameter("@InfiniteProtection" + uniqueID, IsInfiniteProtection ? "1" : "0"));
                command.Parameters.Add(new SqlParameter("@Drive" + uniqueID, Drive));
                command.Parameters.Add(new SqlParameter("@LostDateTime" + uniqueID, LostDateTime.HasValue ? LostDateTime.Value : SqlDateTime.Null));
                command.Parameters.Add(new SqlParameter("@Encrypted" + uniqueID, Encrypted ? "1" : "0"));
                // After an insert the object counts as fully written, so a later update with no
                // Update call sends every column.
                UpdateType = UpdateTypeEnum.None;

                return command;
            }

            return null;
        }

        /// <summary>
        /// Builds the update command.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.IO.InvalidDataException">Cannot build Update command (invalid data) :</exception>
        protected override string BuildUpdateCommand(ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            // Invalid data throws. A valid file whose source has no id yields null and no command.
            if (IsValid() && Source.IsValid())
            {
                var sourceID = uniqueSourceProvider.GetUniqueSourceId(Source, false);

                if (sourceID != null)
                {
                    // This text form always writes every column, whatever UpdateType holds.
                    return string.Format("exec [UpdateVideoFile] {0}, {1}, '{2}', '{3}', N'{4}', {5}, '', {6}, {7}, {8}, '{9}', {10}, {11}",
                                         RowNo,
                                         sourceID,
                                         StartTime.ToStringSql(),
                                         EndTime.ToStringSql(),
                                         Path.Replace("'", "''"),
                                         Size,
                                         ProtectionStatus,
                                         ProtectionEndTime.HasValue ? "'" + ProtectionEndTime.Value.ToStringSql() + "'" : "NULL",
                                         IsInfiniteProtection ? "1" : "0",
                                         Drive.Replace("'", "''"),
                                         LostDateTime.HasValue ? "'" + LostDateTime.Value.ToStringSql() + "'" : "NULL",
                                         Encrypted ? "1" : "0");
                }
                return null;
            }
            throw new System.IO.InvalidDataException("Cannot build Update command (invalid data) :" + ToString());
        }

        /// <summary>
        /// Returns an SQL Query to update itself in the database.
        /// </summary>
        /// <param name="uniqueSourceProvider">The unique source provider.</param>
        /// <param name="uniqueID">The unique ID to append to all field to allow multiple insert or update.</param>
        /// <returns></returns>
        protected override SqlCommand BuildUpdateCommandSQL(ICachedUniqueSourceProvider uniqueSourceProvider, int uniqueID)
        {
            if (IsValid() && Source.IsValid())
            {
                var sourceId = uniqueSourceProvider.GetUniqueSourceId(Source, false);

                if (sourceId != null)
                {
                    SqlCommand command;
                    // UpdateType is not reset here, so building the command again repeats the same
                    // partial update.
                    switch (UpdateType)
                    {
                        case UpdateTypeEnum.EndDateTimeAndSize:
                            command = new SqlCommand(string.Format(
                                "exec [UpdateVideoFileRecordingInfo] @TableNo{0}, @No{0}, @EndDateTime{0}, @Size{0}",
                                uniqueID)) { CommandType = CommandType.StoredProcedure };
                            // Uses the same 32-way split as the delete path. The procedure
                            // receives the table number (source 37 gives 5) and the row number
                            // within that table.
                            command.Parameters.Add(new SqlParameter("@TableNo" + uniqueID, sourceId % 32));
                            command.Parameters.Add(new SqlParameter("@No" + uniqueID, RowNo));
                            command.Parameters.Add(new SqlParameter("@EndDateTime" + uniqueID, EndTime));
                            command.Parameters.Add(new SqlParameter("@Size" + uniqueID, Size));
                            break;
                        case UpdateTypeEnum.LostDateTime:
                            command = new SqlCommand(string.Format("exec [UpdateVideoFileLostInfo] @TableNo{0}, @No{0}, @LostDateTime{0}", uniqueID))
                            { CommandType = CommandType.StoredProcedure };
                            command.Parameters.Add(new SqlParameter("@TableNo" + uniqueID, sourceId % 32));
                            command.Parameters.Add(new SqlParameter("@No" + uniqueID, RowNo));
                            command.Parameters.Add(new SqlParameter("@LostDateTime" + uniqueID, LostDateTime.HasValue ? LostDateTime.Value : SqlDateTime.Null));
                            break;
                        case UpdateTypeEnum.Protection:
                            command = new SqlCommand(string.Format(
                                "exec [UpdateVideoFileProtectionInfo] @TableNo{0}, @No{0}, @ProtectionStatus{0}, @ProtectionEndDateTime{0}, @InfiniteProtection{0}",
                                uniqueID)) { CommandType = CommandType.StoredProcedure };
                            command.Parameters.Add(new SqlParameter("@TableNo" + uniqueID, sourceId % 32));
                            command.Parameters.Add(new SqlParameter("@No" + uniqueID, RowNo));
                            command.Parameters.Add(new SqlParameter("@ProtectionStatus" + uniqueID, ProtectionStatus));
                            command.Parameters.Add(new SqlParameter("@ProtectionEndDateTime" + uniqueID, ProtectionEndTime.HasValue ? ProtectionEndTime.Value : SqlDateTime.Null));
                            command.Parameters.Add(new SqlParameter("@InfiniteProtection" + uniqueID, IsInfiniteProtection ? "1" : "0"));
                            break;
                        // None and StartDateTime land here and write every column.
                        default:
                            command = new SqlCommand(string.Format(
                                "exec [UpdateVideoFile] @No{0}, @SourceNo{0}, @StartDateTime{0}, @EndDateTime{0}, @Path{0}, @Size{0}, @MetadataPath{0}, @ProtectionStatus{0}, @ProtectionEndDateTime{0}, @InfiniteProtection{0}, @Drive{0}, @LostDateTime{0}, @Encrypted{0}",
                                uniqueID)) { CommandType = CommandType.StoredProcedure };
                            var sourcePath = new SqlParameter("@Path" + uniqueID, SqlDbType.NVarChar) { Value = Path };
                            command.Parameters.Add(new SqlParameter("@No" + uniqueID, RowNo));
                            command.Parameters.Add(new SqlParameter("@SourceNo" + uniqueID, sourceId));
                            command.Parameters.Add(new SqlParameter("@StartDateTime" + uniqueID, StartTime));
                            command.Parameters.Add(new SqlParameter("@EndDateTime" + uniqueID, EndTime));
                            command.Parameters.Add(sourcePath);
                            command.Parameters.Add(new SqlParameter("@Size" + uniqueID, Size));
                            command.Parameters.Add(new SqlParameter("@MetadataPath" + uniqueID, ""));
                            command.Parameters.Add(new SqlParameter("@ProtectionStatus" + uniqueID, ProtectionStatus));
                            command.Parameters.Add(new SqlParameter("@ProtectionEndDateTime" + uniqueID, ProtectionEndTime.HasValue ? ProtectionEndTime.Value : SqlDateTime.Null));
                            command.Parameters.Add(new SqlParameter("@InfiniteProtection" + uniqueID, IsInfiniteProtection ? "1" : "0"));
                            command.Parameters.Add(new SqlParameter("@Drive" + uniqueID, Drive));
                            command.Parameters.Add(new SqlParameter("@LostDateTime" + uniqueID, LostDateTime.HasValue ? LostDateTime.Value : SqlDateTime.Null));
                            command.Parameters.Add(new SqlParameter("@Encrypted" + uniqueID, Encrypted ? "1" : "0"));
                            break;
                    }

                    return command;
                }
            }

            // Returns null both for invalid data and for a source that has no id.
            return null;
        }

        /// <summary>
        ///  Fills <see cref="VideoFile"/> object with data from a SQL record
        /// </summary>
        /// <param name="record">The data record.</param>
        /// <param name="uniqueSourceProvider">The unique source provider.</param>
        /// <exception cref="System.ArgumentNullException">reader or uniqueSourceProvider</exception>
        protected override void Fill(IDataRecord record, ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            Guard.ArgumentNotNull(uniqueSourceProvider, "uniqueSourceProvider");
            // Three layouts are told apart by column count. Up to 13 columns, RowNo is in column 0
            // and the source id in column 1. With exactly 14, an extra FirstNo in column 0 shifts
            // every field by one. With more than 14, the source columns come first and every field
            // shifts by 7. Example: StartTime is read from column 2, 3 or 9 in the three layouts.
            int orderOffset = 0;
            if (record.FieldCount > 13)
            {
                if (record.FieldCount == 14)
                {
                    // FirstNo is set only in this layout; the other layouts leave it unchanged.
                    FirstNo = record.GetInt32(0);
                    orderOffset = 1;
                    Source = uniqueSourceProvider.GetUniqueSource(record.GetInt32(1 + orderOffset));
                }
                else
                {
                    // The embedded source is read from the same record before the file fields.
                    Source = Instantiate<UniqueSource>(record, uniqueSourceProvider);
                    orderOffset = 7;
                }
            }
            else
            {
                Source = uniqueSourceProvider.GetUniqueSource(record.GetInt32(1));
            }
            RowNo = record.GetInt32(orderOffset);
            StartTime = record.GetDateTime(2 + orderOffset);
            EndTime = record.GetDateTime(3 + orderOffset);
            Path = record.GetString(4 + orderOffset);
            Size = record.GetInt64(5 + orderOffset);
            // Column 6 plus the offset is skipped and never read. In the 14-column layout that is
            // column 7.
            ProtectionStatus = record.GetInt32(7 + orderOffset);
            ProtectionEndTime = !record.IsDBNull(8 + orderOffset) ? record.GetDateTime(8 + orderOffset) : (DateTime?)null;
            IsInfiniteProtection = record.GetBoolean(9 + orderOffset);
            Drive = record.GetString(10 + orderOffset);
            LostDateTime = !record.IsDBNull(11 + orderOffset) ? record.GetDateTime(11 + orderOffset) : (DateTime?)null;
            Encrypted = record.GetBoolean(12 + orderOffset);
        }
    }
}
