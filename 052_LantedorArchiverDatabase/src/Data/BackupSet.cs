/*
 * Holds one row of the BackupSets table as an archiver data object. The full constructor turns
 * null strings into empty ones, and IsValid requires a collection and a path. Fill reads the
 * columns by position, and the insert builds a parameterised command whose names carry the
 * caller's suffix. Updating is not built here. Deleting removes rows one path at a time in a
 * pre-query action and leaves a SELECT of the count as command text, so the delete still reports
 * how many sets it was given.
 */
using System;
using Lantedor.Utils;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Lantedor.Archiver.Database.Data
{
    /// <summary>
    /// A row of the BackupSets table: a backup file of one camera (collection) found on disk, its
    /// time range, creation time, size, path, time zone and whether it lies in a custom location.
    /// </summary>
    [Serializable]
    public sealed class BackupSet : WritableArchiverData
    {
        public BackupSet()
        {
        }

        /// <summary>
        /// Null names, paths and time zones become empty strings, so the properties are never null
        /// after this constructor.
        /// </summary>
        public BackupSet(Guid collectionId, string collectionName, DateTime startTime, DateTime endTime, DateTime createdTime, long size, string path, string timeZoneId, bool customLocation)
        {
            CollectionId = collectionId;
            CollectionName = collectionName ?? string.Empty;
            StartTime = startTime;
            EndTime = endTime;
            CreatedTime = createdTime;
            Size = size;
            Path = path ?? string.Empty;
            TimeZoneId = timeZoneId ?? string.Empty;
            CustomLocation = customLocation;
        }

        public Guid CollectionId { get; private set; }
        public string CollectionName { get; private set; }
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }
        public DateTime CreatedTime { get; private set; }
        public long Size { get; private set; }
        public string Path { get; private set; }
        public string TimeZoneId { get; private set; }
        public bool CustomLocation { get; private set; }

        public override bool IsValid()
        {
            // A set needs a collection and a non-empty path; the path is also what deletion
            // matches on.
            return CollectionId != Guid.Empty && !string.IsNullOrEmpty(Path);
        }

        public override string ToString()
        {
            return string.Format("No:{0} Coll:{1} ({2}) {3} -> {4} Created:{5} Size:{6} Path:{7}", RowNo, CollectionId, CollectionName, StartTime.ToLogTime(true), EndTime.ToLogTime(true), CreatedTime.ToLogTime(true), Size, Path);
        }

        /// <summary>Columns No, Collection, CollectionName, StartTime, EndTime, CreatedTime, Size, Path, TimeZoneId, CustomLoc.</summary>
        protected override void Fill(IDataRecord record, ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            // Columns are read by position, so the select must return them in the listed order;
            // only CollectionName and TimeZoneId may be NULL, which become empty strings.
            RowNo = Convert.ToInt32(record.GetValue(0));
            CollectionId = record.GetGuid(1);
            CollectionName = record.IsDBNull(2) ? string.Empty : record.GetString(2);
            StartTime = record.GetDateTime(3);
            EndTime = record.GetDateTime(4);
            CreatedTime = record.GetDateTime(5);
            Size = record.GetInt64(6);
            Path = record.GetString(7);
            TimeZoneId = record.IsDBNull(8) ? string.Empty : record.GetString(8);
            CustomLocation = record.GetBoolean(9);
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
            var command = new SqlCommand(string.Format(
                "INSERT INTO [BackupSets] ([Collection], [CollectionName], [StartTime], [EndTime], [CreatedTime], [Size], [Path], [TimeZoneId], [CustomLoc]) " +
                "VALUES (@Collection{0}, @CollectionName{0}, @StartTime{0}, @EndTime{0}, @CreatedTime{0}, @Size{0}, @Path{0}, @TimeZoneId{0}, @CustomLoc{0})", uniqueID));
            command.Parameters.AddWithValue("@Collection" + uniqueID, CollectionId);
            command.Parameters.AddWithValue("@CollectionName" + uniqueID, CollectionName);
            command.Parameters.AddWithValue("@StartTime" + uniqueID, StartTime);
            command.Parameters.AddWithValue("@EndTime" + uniqueID, EndTime);
            command.Parameters.AddWithValue("@CreatedTime" + uniqueID, CreatedTime);
            command.Parameters.AddWithValue("@Size" + uniqueID, Size);
            command.Parameters.AddWithValue("@Path" + uniqueID, Path);
            command.Parameters.AddWithValue("@TimeZoneId" + uniqueID, TimeZoneId);
            command.Parameters.AddWithValue("@CustomLoc" + uniqueID, CustomLocation);
            return command;
        }

        protected override SqlCommand BuildUpdateCommandSQL(ICachedUniqueSourceProvider uniqueSourceProvider, int uniqueID)
        {
            return null;
        }

        /// <summary>Deletes the sets by path, the key a backup file has on disk.</summary>
        protected override MultipleCommand BuildDeleteMultipleCommand(ICachedUniqueSourceProvider uniqueSourceProvider, bool doCascadingDelete, IEnumerable<IWritableArchiverData> items)
        {
            // The paths are copied when the command is built; each becomes its own DELETE on the
            // delete call's connection, and a shared path is matched by every one of its rows.
            var paths = items.OfType<BackupSet>().Select(x => x.Path).ToList();
            // The command text only selects the number of sets. Example: three sets give "SELECT
            // 3", for which no row count comes back, so the delete counts the three sets of the
            // group.
            var command = new MultipleCommand { CommandText = "SELECT " + paths.Count };
            command.PreQueryActions.Add(connection =>
            {
                foreach (var path in paths)
                    ArchiverDatabase.Execute(connection, "DELETE FROM [BackupSets] WHERE [Path] = @Path", "@Path", path);
            });
            return command;
        }
    }
}
