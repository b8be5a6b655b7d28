// Written from its callers in 045: the LPR report data set (reads, parking sessions, zone
// activities and occupancies), a typed DataSet with the columns the module fills and reads.
// A column left unset is null (IsXxxNull); reading it throws, as in a generated typed DataSet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Lantedor.Sentinel.Common.DataSet
{
    /// <summary>
    /// Holds four typed tables created once in the constructor; the DataSet name set there becomes
    /// the root element name when the set is written as XML.
    /// </summary>
    public class AutoVuDataSet : System.Data.DataSet
    {
        /// <summary>A table of typed rows, enumerable as those rows.</summary>
        public abstract class RowTable<TRow> : DataTable, IEnumerable<TRow> where TRow : DataRow
        {
            /// <summary>
            /// Counts every row in Rows, including rows marked deleted but not yet accepted.
            /// </summary>
            public int Count => Rows.Count;

            /// <summary>
            /// Casts each row to TRow as it goes, which holds because every subclass's
            /// NewRowFromBuilder creates TRow rows; a deleted row is still yielded, and reading its
            /// fields throws.
            /// </summary>
            public IEnumerator<TRow> GetEnumerator() => Rows.Cast<TRow>().GetEnumerator();

            /// <summary>
            /// The non-generic form returns the typed enumerator, so both yield the same rows.
            /// </summary>
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        public AutoVuDataSet()
        {
            DataSetName = "AutoVuDataSet";
            // Each table is assigned to its property and added in one step, and this order fixes
            // their positions in Tables: Reads 0, ParkingSessions 1, ParkingZoneActivities 2,
            // ParkingOccupancies 3.
            Tables.Add(Reads = new ReadsDataTable());
            Tables.Add(ParkingSessions = new ParkingSessionsDataTable());
            Tables.Add(ParkingZoneActivities = new ParkingZoneActivitiesDataTable());
            Tables.Add(ParkingOccupancies = new ParkingOccupanciesDataTable());
        }

        /// <summary>
        /// Private setters keep each property bound to the table added in the constructor for the
        /// life of the DataSet.
        /// </summary>
        public ReadsDataTable Reads { get; private set; }
        public ParkingSessionsDataTable ParkingSessions { get; private set; }
        public ParkingZoneActivitiesDataTable ParkingZoneActivities { get; private set; }
        public ParkingOccupanciesDataTable ParkingOccupancies { get; private set; }

        /// <summary>
        /// No column sets AllowDBNull to false, so a row added with nothing set is accepted and
        /// each of its Is...Null checks returns true.
        /// </summary>
        public class ReadsDataTable : RowTable<ReadsRow>
        {
            public ReadsDataTable()
            {
                TableName = "Reads";
                // These names must match the strings in ReadsRow's accessors exactly; a mismatch
                // shows up only at run time, when the row indexer throws ArgumentException.
                Columns.Add("ReadId", typeof(Guid));
                Columns.Add("LprCameraDeviceId", typeof(Guid));
                Columns.Add("UnitId", typeof(Guid));
                Columns.Add("Plate", typeof(string));
                Columns.Add("PlateState", typeof(string));
                // DateTime columns keep the value as set; nothing here converts a time to UTC
                // despite the column names.
                Columns.Add("TimestampUtc", typeof(DateTime));
                Columns.Add("TimestampUtcImported", typeof(DateTime));
                Columns.Add("ContextThumbnailImage", typeof(byte[]));
                Columns.Add("LprThumbnailImage", typeof(byte[]));
                // An unset IsProtected holds DBNull, not false.
                Columns.Add("IsProtected", typeof(bool));
            }

            /// <summary>
            /// Rows are made with the inherited NewRow and cast to ReadsRow; adding a row that
            /// already belongs to a table throws.
            /// </summary>
            public void AddReadsRow(ReadsRow row) => Rows.Add(row);

            /// <summary>
            /// Remove detaches the row outright, unlike Delete, which would leave it in Rows, Count
            /// and enumeration until AcceptChanges.
            /// </summary>
            public void RemoveReadsRow(ReadsRow row) => Rows.Remove(row);

            /// <summary>
            /// NewRow calls this, so every row the table creates is a ReadsRow and the RowTable
            /// casts hold.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new ReadsRow(builder);

            /// <summary>
            /// Arrays the table builds for rows, such as the result of Select, are made of this
            /// type, so they can be cast to ReadsRow[].
            /// </summary>
            protected override Type GetRowType() => typeof(ReadsRow);

            /// <summary>
            /// Clone and Copy call this, so the copy is again a ReadsDataTable rather than a plain
            /// DataTable.
            /// </summary>
            protected override DataTable CreateInstance() => new ReadsDataTable();
        }

        /// <summary>
        /// Each property casts the stored object straight to its type, so reading a DBNull column
        /// throws InvalidCastException; setters write the value through the row indexer.
        /// </summary>
        public class ReadsRow : DataRow
        {
            /// <summary>
            /// Internal, so outside this assembly a ReadsRow comes only from the table's NewRow.
            /// </summary>
            internal ReadsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public Guid ReadId
            {
                get => (Guid)this["ReadId"];
                set => this["ReadId"] = value;
            }

            /// <summary>
            /// Check before reading ReadId; the getter has no null handling.
            /// </summary>
            public bool IsReadIdNull() => IsNull("ReadId");

            public Guid LprCameraDeviceId
            {
                // Guid columns unbox directly, so an unset device id throws here.
                get => (Guid)this["LprCameraDeviceId"];
                set => this["LprCameraDeviceId"] = value;
            }

            public bool IsLprCameraDeviceIdNull() => IsNull("LprCameraDeviceId");

            public Guid UnitId
            {
                get => (Guid)this["UnitId"];
                set => this["UnitId"] = value;
            }

            public bool IsUnitIdNull() => IsNull("UnitId");

            public string Plate
            {
                // Unlike ThumbnailsRow and VideoEventsRow.Notes, this string getter does not map
                // DBNull to null, so an unset plate throws.
                get => (string)this["Plate"];
                set => this["Plate"] = value;
            }

            public bool IsPlateNull() => IsNull("Plate");

            public string PlateState
            {
                get => (string)this["PlateState"];
                set => this["PlateState"] = value;
            }

            public bool IsPlateStateNull() => IsNull("PlateState");

            public DateTime TimestampUtc
            {
                // The getter unboxes; the column's DateTime type makes any stored non-null value a
                // DateTime, so only DBNull makes it fail.
                get => (DateTime)this["TimestampUtc"];
                set => this["TimestampUtc"] = value;
            }

            public bool IsTimestampUtcNull() => IsNull("TimestampUtc");

            public DateTime TimestampUtcImported
            {
                // Kept in its own column; no check relates it to TimestampUtc.
                get => (DateTime)this["TimestampUtcImported"];
                set => this["TimestampUtcImported"] = value;
            }

            public bool IsTimestampUtcImportedNull() => IsNull("TimestampUtcImported");

            public byte[] ContextThumbnailImage
            {
                // Image bytes stored in the row; an unset image throws here, so check
                // IsContextThumbnailImageNull first.
                get => (byte[])this["ContextThumbnailImage"];
                set => this["ContextThumbnailImage"] = value;
            }

            public bool IsContextThumbnailImageNull() => IsNull("ContextThumbnailImage");

            public byte[] LprThumbnailImage
            {
                get => (byte[])this["LprThumbnailImage"];
                set => this["LprThumbnailImage"] = value;
            }

            public bool IsLprThumbnailImageNull() => IsNull("LprThumbnailImage");

            public bool IsProtected
            {
                get => (bool)this["IsProtected"];
                set => this["IsProtected"] = value;
            }

            /// <summary>
            /// Callers wanting false for an unset flag test this first, since the getter throws on
            /// DBNull.
            /// </summary>
            public bool IsIsProtectedNull() => IsNull("IsProtected");
        }

        /// <summary>
        /// Columns fall into ids, int codes, timestamps, durations, and two parallel groups of
        /// Entry and Exit read fields, all allowing DBNull.
        /// </summary>
        public class ParkingSessionsDataTable : RowTable<ParkingSessionsRow>
        {
            public ParkingSessionsDataTable()
            {
                TableName = "ParkingSessions";
                // No primary key is declared, so two rows with the same SessionId are both
                // accepted.
                Columns.Add("SessionId", typeof(Guid));
                Columns.Add("ParkingZoneId", typeof(Guid));
                Columns.Add("ParkingRuleId", typeof(Guid));
                // State and reason are plain ints; the column accepts any int, and any mapping to
                // named values happens in callers.
                Columns.Add("SessionState", typeof(int));
                Columns.Add("StateReason", typeof(int));
                // A time zone id kept as text beside the timestamps; nothing in this DataSet
                // applies it to them.
                Columns.Add("TimeZoneId", typeof(string));
                Columns.Add("StartTimestamp", typeof(DateTime));
                Columns.Add("ConvenienceTimeTimestamp", typeof(DateTime));
                Columns.Add("PaidTimestamp", typeof(DateTime));
                Columns.Add("GracePeriodTimestamp", typeof(DateTime));
                Columns.Add("ViolationTimestamp", typeof(DateTime));
                Columns.Add("EnforcedTimestamp", typeof(DateTime));
                Columns.Add("CompletedTimestamp", typeof(DateTime));
                // Each duration is its own column; nothing here derives TotalDuration from the
                // others, so a caller filling a row sets each one.
                Columns.Add("ConvenienceDuration", typeof(TimeSpan));
                Columns.Add("GracePeriodDuration", typeof(TimeSpan));
                Columns.Add("PaidDuration", typeof(TimeSpan));
                Columns.Add("EnforcedDuration", typeof(TimeSpan));
                Columns.Add("ViolationDuration", typeof(TimeSpan));
                Columns.Add("TotalDuration", typeof(TimeSpan));
                // The internal read id is a long and the read id a Guid; they are separate columns
                // and nothing here links them.
                Columns.Add("EntryReadInternalId", typeof(long));
                Columns.Add("EntryReadId", typeof(Guid));
                Columns.Add("EntryReadTimestamp", typeof(DateTime));
                Columns.Add("EntryContextImage", typeof(byte[]));
                Columns.Add("EntryLprImage", typeof(byte[]));
                Columns.Add("EntryPlateNumber", typeof(string));
                Columns.Add("EntryPlateState", typeof(string));
                Columns.Add("EntryReadSourceId", typeof(Guid));
                Columns.Add("EntryReadIsProtected", typeof(bool));
                // The Exit columns mirror the Entry columns name for name; any left unset stay
                // DBNull.
                Columns.Add("ExitReadInternalId", typeof(long));
                Columns.Add("ExitReadId", typeof(Guid));
                Columns.Add("ExitReadTimestamp", typeof(DateTime));
                Columns.Add("ExitContextImage", typeof(byte[]));
                Columns.Add("ExitLprImage", typeof(byte[]));
                Columns.Add("ExitPlateNumber", typeof(string));
                Columns.Add("ExitPlateState", typeof(string));
                Columns.Add("ExitReadSourceId", typeof(Guid));
                Columns.Add("ExitReadIsProtected", typeof(bool));
            }

            /// <summary>
            /// The row must come from this table's NewRow; a row already in a table is rejected.
            /// </summary>
            public void AddParkingSessionsRow(ParkingSessionsRow row) => Rows.Add(row);

            /// <summary>
            /// Detaches the row immediately rather than marking it deleted.
            /// </summary>
            public void RemoveParkingSessionsRow(ParkingSessionsRow row) => Rows.Remove(row);

            /// <summary>
            /// Makes every row of this table a ParkingSessionsRow, as RowTable's enumerator
            /// expects.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new ParkingSessionsRow(builder);

            protected override Type GetRowType() => typeof(ParkingSessionsRow);

            /// <summary>
            /// Lets Clone and Copy return a ParkingSessionsDataTable.
            /// </summary>
            protected override DataTable CreateInstance() => new ParkingSessionsDataTable();
        }

        /// <summary>
        /// Every property follows one pattern: the getter casts the stored object to the column
        /// type and throws on DBNull, the setter writes through the indexer, and an Is...Null
        /// method tests the column.
        /// </summary>
        public class ParkingSessionsRow : DataRow
        {
            internal ParkingSessionsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public Guid SessionId
            {
                get => (Guid)this["SessionId"];
                set => this["SessionId"] = value;
            }

            public bool IsSessionIdNull() => IsNull("SessionId");

            public Guid ParkingZoneId
            {
                get => (Guid)this["ParkingZoneId"];
                set => this["ParkingZoneId"] = value;
            }

            public bool IsParkingZoneIdNull() => IsNull("ParkingZoneId");

            public Guid ParkingRuleId
            {
                get => (Guid)this["ParkingRuleId"];
                set => this["ParkingRuleId"] = value;
            }

            public bool IsParkingRuleIdNull() => IsNull("ParkingRuleId");

            public int SessionState
            {
                // Reading an unset state throws, so check IsSessionStateNull first.
                get => (int)this["SessionState"];
                set => this["SessionState"] = value;
            }

            public bool IsSessionStateNull() => IsNull("SessionState");

            public int StateReason
            {
                get => (int)this["StateReason"];
                set => this["StateReason"] = value;
            }

            public bool IsStateReasonNull() => IsNull("StateReason");

            public string TimeZoneId
            {
                get => (string)this["TimeZoneId"];
                set => this["TimeZoneId"] = value;
            }

            public bool IsTimeZoneIdNull() => IsNull("TimeZoneId");

            public DateTime StartTimestamp
            {
                // An unset timestamp throws on read; IsStartTimestampNull tells whether it was
                // set.
                get => (DateTime)this["StartTimestamp"];
                set => this["StartTimestamp"] = value;
            }

            public bool IsStartTimestampNull() => IsNull("StartTimestamp");

            public DateTime ConvenienceTimeTimestamp
            {
                get => (DateTime)this["ConvenienceTimeTimestamp"];
                set => this["ConvenienceTimeTimestamp"] = value;
            }

            public bool IsConvenienceTimeTimestampNull() => IsNull("ConvenienceTimeTimestamp");

            public DateTime PaidTimestamp
            {
                get => (DateTime)this["PaidTimestamp"];
                set => this["PaidTimestamp"] = value;
            }

            public bool IsPaidTimestampNull() => IsNull("PaidTimestamp");

            public DateTime GracePeriodTimestamp
            {
                get => (DateTime)this["GracePeriodTimestamp"];
                set => this["GracePeriodTimestamp"] = value;
            }

            public bool IsGracePeriodTimestampNull() => IsNull("GracePeriodTimestamp");

            public DateTime ViolationTimestamp
            {
                get => (DateTime)this["ViolationTimestamp"];
                set => this["ViolationTimestamp"] = value;
            }

            public bool IsViolationTimestampNull() => IsNull("ViolationTimestamp");

            public DateTime EnforcedTimestamp
            {
                get => (DateTime)this["EnforcedTimestamp"];
                set => this["EnforcedTimestamp"] = value;
            }

            public bool IsEnforcedTimestampNull() => IsNull("EnforcedTimestamp");

            public DateTime CompletedTimestamp
            {
                get => (DateTime)this["CompletedTimestamp"];
                set => this["CompletedTimestamp"] = value;
            }

            public bool IsCompletedTimestampNull() => IsNull("CompletedTimestamp");

            public TimeSpan ConvenienceDuration
            {
                // Unboxes a TimeSpan; the column's TimeSpan type ensures any non-null stored value
                // is one.
                get => (TimeSpan)this["ConvenienceDuration"];
                set => this["ConvenienceDuration"] = value;
            }

            public bool IsConvenienceDurationNull() => IsNull("ConvenienceDuration");

            public TimeSpan GracePeriodDuration
            {
                get => (TimeSpan)this["GracePeriodDuration"];
                set => this["GracePeriodDuration"] = value;
            }

            public bool IsGracePeriodDurationNull() => IsNull("GracePeriodDuration");

            public TimeSpan PaidDuration
            {
                get => (TimeSpan)this["PaidDuration"];
                set => this["PaidDuration"] = value;
            }

            public bool IsPaidDurationNull() => IsNull("PaidDuration");

            public TimeSpan EnforcedDuration
            {
                get => (TimeSpan)this["EnforcedDuration"];
                set => this["EnforcedDuration"] = value;
            }

            public bool IsEnforcedDurationNull() => IsNull("EnforcedDuration");

            public TimeSpan ViolationDuration
            {
                get => (TimeSpan)this["ViolationDuration"];
                set => this["ViolationDuration"] = value;
            }

            public bool IsViolationDurationNull() => IsNull("ViolationDuration");

            public TimeSpan TotalDuration
            {
                get => (TimeSpan)this["TotalDuration"];
                set => this["TotalDuration"] = value;
            }

            public bool IsTotalDurationNull() => IsNull("TotalDuration");

            public long EntryReadInternalId
            {
                // Unboxes to long; the column converts a value set through it to long, so only
                // DBNull fails.
                get => (long)this["EntryReadInternalId"];
                set => this["EntryReadInternalId"] = value;
            }

            public bool IsEntryReadInternalIdNull() => IsNull("EntryReadInternalId");

            public Guid EntryReadId
            {
                get => (Guid)this["EntryReadId"];
                set => this["EntryReadId"] = value;
            }

            public bool IsEntryReadIdNull() => IsNull("EntryReadId");

            public DateTime EntryReadTimestamp
            {
                get => (DateTime)this["EntryReadTimestamp"];
                set => this["EntryReadTimestamp"] = value;
            }

            public bool IsEntryReadTimestampNull() => IsNull("EntryReadTimestamp");

            public byte[] EntryContextImage
            {
                // Entry images are byte arrays; a row without one set throws here, so check
                // IsEntryContextImageNull.
                get => (byte[])this["EntryContextImage"];
                set => this["EntryContextImage"] = value;
            }

            public bool IsEntryContextImageNull() => IsNull("EntryContextImage");

            public byte[] EntryLprImage
            {
                get => (byte[])this["EntryLprImage"];
                set => this["EntryLprImage"] = value;
            }

            public bool IsEntryLprImageNull() => IsNull("EntryLprImage");

            public string EntryPlateNumber
            {
                // Plate number and state are separate string columns; neither getter maps DBNull
                // to null.
                get => (string)this["EntryPlateNumber"];
                set => this["EntryPlateNumber"] = value;
            }

            public bool IsEntryPlateNumberNull() => IsNull("EntryPlateNumber");

            public string EntryPlateState
            {
                get => (string)this["EntryPlateState"];
                set => this["EntryPlateState"] = value;
            }

            public bool IsEntryPlateStateNull() => IsNull("EntryPlateState");

            public Guid EntryReadSourceId
            {
                get => (Guid)this["EntryReadSourceId"];
                set => this["EntryReadSourceId"] = value;
            }

            public bool IsEntryReadSourceIdNull() => IsNull("EntryReadSourceId");

            public bool EntryReadIsProtected
            {
                // An unset read throws rather than returning false; test
                // IsEntryReadIsProtectedNull.
                get => (bool)this["EntryReadIsProtected"];
                set => this["EntryReadIsProtected"] = value;
            }

            public bool IsEntryReadIsProtectedNull() => IsNull("EntryReadIsProtected");

            public long ExitReadInternalId
            {
                get => (long)this["ExitReadInternalId"];
                set => this["ExitReadInternalId"] = value;
            }

            public bool IsExitReadInternalIdNull() => IsNull("ExitReadInternalId");

            /// <summary>
            /// Same Guid rule as EntryReadId: unboxed directly, and throws when unset.
            /// </summary>
            public Guid ExitReadId
            {
                get => (Guid)this["ExitReadId"];
                set => this["ExitReadId"] = value;
            }

            public bool IsExitReadIdNull() => IsNull("ExitReadId");

            public DateTime ExitReadTimestamp
            {
                get => (DateTime)this["ExitReadTimestamp"];
                set => this["ExitReadTimestamp"] = value;
            }

            public bool IsExitReadTimestampNull() => IsNull("ExitReadTimestamp");

            public byte[] ExitContextImage
            {
                get => (byte[])this["ExitContextImage"];
                set => this["ExitContextImage"] = value;
            }

            public bool IsExitContextImageNull() => IsNull("ExitContextImage");

            public byte[] ExitLprImage
            {
                get => (byte[])this["ExitLprImage"];
                set => this["ExitLprImage"] = value;
            }

            public bool IsExitLprImageNull() => IsNull("ExitLprImage");

            public string ExitPlateNumber
            {
                get => (string)this["ExitPlateNumber"];
                set => this["ExitPlateNumber"] = value;
            }

            public bool IsExitPlateNumberNull() => IsNull("ExitPlateNumber");

            public string ExitPlateState
            {
                get => (string)this["ExitPlateState"];
                set => this["ExitPlateState"] = value;
            }

            public bool IsExitPlateStateNull() => IsNull("ExitPlateState");

            public Guid ExitReadSourceId
            {
                get => (Guid)this["ExitReadSourceId"];
                set => this["ExitReadSourceId"] = value;
            }

            public bool IsExitReadSourceIdNull() => IsNull("ExitReadSourceId");

            public bool ExitReadIsProtected
            {
                get => (bool)this["ExitReadIsProtected"];
                set => this["ExitReadIsProtected"] = value;
            }

            /// <summary>
            /// Last of the Exit checks; the Exit group has one per column, matching the Entry
            /// group.
            /// </summary>
            public bool IsExitReadIsProtectedNull() => IsNull("ExitReadIsProtected");
        }

        /// <summary>
        /// One row per zone event, with its read's fields flattened into the row; the Add, Remove
        /// and override pattern matches the other tables.
        /// </summary>
        public class ParkingZoneActivitiesDataTable : RowTable<ParkingZoneActivitiesRow>
        {
            public ParkingZoneActivitiesDataTable()
            {
                TableName = "ParkingZoneActivities";
                // No primary key is declared here either, so duplicate Id values are accepted.
                Columns.Add("Id", typeof(Guid));
                Columns.Add("ParkingZoneId", typeof(Guid));
                Columns.Add("SessionId", typeof(Guid));
                Columns.Add("EventTimestamp", typeof(DateTime));
                // Event type and subtype are plain int codes; this table assigns them no meaning.
                Columns.Add("EventType", typeof(int));
                Columns.Add("EventSubType", typeof(int));
                // Held as given; the column does not enforce the Utc in its name.
                Columns.Add("ExpirationUtc", typeof(DateTime));
                Columns.Add("InternalReadId", typeof(long));
                Columns.Add("TimeZoneId", typeof(string));
                // XML kept as a string; this table neither parses nor validates it.
                Columns.Add("AttributesXml", typeof(string));
                Columns.Add("ReadTimestamp", typeof(DateTime));
                Columns.Add("ReadId", typeof(Guid));
                Columns.Add("ContextImage", typeof(byte[]));
                Columns.Add("PlateImage", typeof(byte[]));
                Columns.Add("PlateRead", typeof(string));
                // Read columns use different names here than elsewhere, such as PlateRead and
                // LprPlateState versus Plate and PlateState in Reads, so code copying between
                // tables maps them by hand.
                Columns.Add("LprPlateState", typeof(string));
                Columns.Add("ReadSourceId", typeof(Guid));
                Columns.Add("IsProtected", typeof(bool));
            }

            /// <summary>
            /// Accepts only a row not yet in a table, normally one from this table's NewRow.
            /// </summary>
            public void AddParkingZoneActivitiesRow(ParkingZoneActivitiesRow row) => Rows.Add(row);

            /// <summary>
            /// Detaches the row at once instead of marking it deleted.
            /// </summary>
            public void RemoveParkingZoneActivitiesRow(ParkingZoneActivitiesRow row) => Rows.Remove(row);

            /// <summary>
            /// Ensures the RowTable enumerator's cast to ParkingZoneActivitiesRow holds.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new ParkingZoneActivitiesRow(builder);

            protected override Type GetRowType() => typeof(ParkingZoneActivitiesRow);

            protected override DataTable CreateInstance() => new ParkingZoneActivitiesDataTable();
        }

        /// <summary>
        /// Same accessor pattern as the other rows: direct casts that throw on DBNull, paired with
        /// Is...Null checks.
        /// </summary>
        public class ParkingZoneActivitiesRow : DataRow
        {
            internal ParkingZoneActivitiesRow(DataRowBuilder builder) : base(builder)
            {
            }

            public Guid Id
            {
                // Unboxed directly; an activity row added without an id throws here.
                get => (Guid)this["Id"];
                set => this["Id"] = value;
            }

            public bool IsIdNull() => IsNull("Id");

            public Guid ParkingZoneId
            {
                get => (Guid)this["ParkingZoneId"];
                set => this["ParkingZoneId"] = value;
            }

            public bool IsParkingZoneIdNull() => IsNull("ParkingZoneId");

            public Guid SessionId
            {
                get => (Guid)this["SessionId"];
                set => this["SessionId"] = value;
            }

            public bool IsSessionIdNull() => IsNull("SessionId");

            public DateTime EventTimestamp
            {
                get => (DateTime)this["EventTimestamp"];
                set => this["EventTimestamp"] = value;
            }

            public bool IsEventTimestampNull() => IsNull("EventTimestamp");

            public int EventType
            {
                // Returns the raw int code; test IsEventTypeNull before reading.
                get => (int)this["EventType"];
                set => this["EventType"] = value;
            }

            public bool IsEventTypeNull() => IsNull("EventType");

            public int EventSubType
            {
                get => (int)this["EventSubType"];
                set => this["EventSubType"] = value;
            }

            public bool IsEventSubTypeNull() => IsNull("EventSubType");

            public DateTime ExpirationUtc
            {
                get => (DateTime)this["ExpirationUtc"];
                set => this["ExpirationUtc"] = value;
            }

            public bool IsExpirationUtcNull() => IsNull("ExpirationUtc");

            public long InternalReadId
            {
                // A long like the sessions' internal read ids, unlike ReadId, which is a Guid.
                get => (long)this["InternalReadId"];
                set => this["InternalReadId"] = value;
            }

            public bool IsInternalReadIdNull() => IsNull("InternalReadId");

            public string TimeZoneId
            {
                get => (string)this["TimeZoneId"];
                set => this["TimeZoneId"] = value;
            }

            public bool IsTimeZoneIdNull() => IsNull("TimeZoneId");

            public string AttributesXml
            {
                // Returns the XML text untouched; an unset value throws instead of giving null.
                get => (string)this["AttributesXml"];
                set => this["AttributesXml"] = value;
            }

            public bool IsAttributesXmlNull() => IsNull("AttributesXml");

            public DateTime ReadTimestamp
            {
                get => (DateTime)this["ReadTimestamp"];
                set => this["ReadTimestamp"] = value;
            }

            public bool IsReadTimestampNull() => IsNull("ReadTimestamp");

            public Guid ReadId
            {
                get => (Guid)this["ReadId"];
                set => this["ReadId"] = value;
            }

            public bool IsReadIdNull() => IsNull("ReadId");

            public byte[] ContextImage
            {
                get => (byte[])this["ContextImage"];
                set => this["ContextImage"] = value;
            }

            public bool IsContextImageNull() => IsNull("ContextImage");

            public byte[] PlateImage
            {
                get => (byte[])this["PlateImage"];
                set => this["PlateImage"] = value;
            }

            public bool IsPlateImageNull() => IsNull("PlateImage");

            public string PlateRead
            {
                get => (string)this["PlateRead"];
                set => this["PlateRead"] = value;
            }

            public bool IsPlateReadNull() => IsNull("PlateRead");

            public string LprPlateState
            {
                // The string cast throws on DBNull; test IsLprPlateStateNull first.
                get => (string)this["LprPlateState"];
                set => this["LprPlateState"] = value;
            }

            public bool IsLprPlateStateNull() => IsNull("LprPlateState");

            public Guid ReadSourceId
            {
                get => (Guid)this["ReadSourceId"];
                set => this["ReadSourceId"] = value;
            }

            public bool IsReadSourceIdNull() => IsNull("ReadSourceId");

            public bool IsProtected
            {
                // An unset flag throws rather than reading as false.
                get => (bool)this["IsProtected"];
                set => this["IsProtected"] = value;
            }

            public bool IsIsProtectedNull() => IsNull("IsProtected");
        }

        /// <summary>
        /// Snapshots of a zone's counts, each with Timestamp, TimestampUtc and TimeZoneId columns;
        /// nothing here keeps the two timestamps consistent.
        /// </summary>
        public class ParkingOccupanciesDataTable : RowTable<ParkingOccupanciesRow>
        {
            public ParkingOccupanciesDataTable()
            {
                TableName = "ParkingOccupancies";
                // Named ZoneId here, whereas the other tables use ParkingZoneId.
                Columns.Add("ZoneId", typeof(Guid));
                Columns.Add("Timestamp", typeof(DateTime));
                Columns.Add("TimestampUtc", typeof(DateTime));
                Columns.Add("TimeZoneId", typeof(string));
                // Counts are ints with no check between them, so a row can hold 120 Vehicles
                // against a Capacity of 100.
                Columns.Add("Capacity", typeof(int));
                Columns.Add("Vehicles", typeof(int));
                Columns.Add("Violations", typeof(int));
                Columns.Add("ViolationsEnforced", typeof(int));
            }

            /// <summary>
            /// Accepts only a row not already in a table.
            /// </summary>
            public void AddParkingOccupanciesRow(ParkingOccupanciesRow row) => Rows.Add(row);

            /// <summary>
            /// Detaches the row at once.
            /// </summary>
            public void RemoveParkingOccupanciesRow(ParkingOccupanciesRow row) => Rows.Remove(row);

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new ParkingOccupanciesRow(builder);

            protected override Type GetRowType() => typeof(ParkingOccupanciesRow);

            /// <summary>
            /// Lets Clone and Copy return a ParkingOccupanciesDataTable.
            /// </summary>
            protected override DataTable CreateInstance() => new ParkingOccupanciesDataTable();
        }

        /// <summary>
        /// Typed view of one snapshot, with the same cast-and-check accessors as the other rows.
        /// </summary>
        public class ParkingOccupanciesRow : DataRow
        {
            internal ParkingOccupanciesRow(DataRowBuilder builder) : base(builder)
            {
            }

            public Guid ZoneId
            {
                get => (Guid)this["ZoneId"];
                set => this["ZoneId"] = value;
            }

            public bool IsZoneIdNull() => IsNull("ZoneId");

            public DateTime Timestamp
            {
                // Kept separate from TimestampUtc; setting one does not update the other.
                get => (DateTime)this["Timestamp"];
                set => this["Timestamp"] = value;
            }

            public bool IsTimestampNull() => IsNull("Timestamp");

            public DateTime TimestampUtc
            {
                get => (DateTime)this["TimestampUtc"];
                set => this["TimestampUtc"] = value;
            }

            public bool IsTimestampUtcNull() => IsNull("TimestampUtc");

            public string TimeZoneId
            {
                get => (string)this["TimeZoneId"];
                set => this["TimeZoneId"] = value;
            }

            public bool IsTimeZoneIdNull() => IsNull("TimeZoneId");

            public int Capacity
            {
                // Unboxes an int; an unset capacity throws, so check IsCapacityNull.
                get => (int)this["Capacity"];
                set => this["Capacity"] = value;
            }

            public bool IsCapacityNull() => IsNull("Capacity");

            public int Vehicles
            {
                get => (int)this["Vehicles"];
                set => this["Vehicles"] = value;
            }

            public bool IsVehiclesNull() => IsNull("Vehicles");

            public int Violations
            {
                // Violations and ViolationsEnforced are independent counts; nothing here checks
                // one against the other.
                get => (int)this["Violations"];
                set => this["Violations"] = value;
            }

            public bool IsViolationsNull() => IsNull("Violations");

            public int ViolationsEnforced
            {
                get => (int)this["ViolationsEnforced"];
                set => this["ViolationsEnforced"] = value;
            }

            /// <summary>
            /// Like every getter here, ViolationsEnforced throws on DBNull, so this check comes
            /// first.
            /// </summary>
            public bool IsViolationsEnforcedNull() => IsNull("ViolationsEnforced");
        }
    }
}
