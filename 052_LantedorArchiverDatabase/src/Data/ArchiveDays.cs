using System;
using System.Data;
using System.Data.SqlTypes;
using System.Runtime.Serialization;

namespace Lantedor.Archiver.Database.Data
{
    /// <summary>
    /// ArchiveDays represent a segment on recorded media
    /// </summary>
    [DataContract]
    public sealed class ArchiveDays : ArchiverData
    {
        /// <summary>
        /// Gets the endtime of the segment 
        /// </summary>
        [DataMember]
        public DateTime EndTime { get; private set; }

        /// <summary>
        /// Gets the path to the recorded media
        /// </summary>
        [DataMember]
        public string Path { get; private set; }

        /// <summary>
        /// Gets the source of the recorded media
        /// </summary>
        [DataMember]
        public UniqueSource Source { get; private set; }

        /// <summary>
        /// Gets the start time of this segment
        /// </summary>
        [DataMember]
        public DateTime StartTime { get; private set; }

        /// <summary>
        /// This should only be used by ArchiverData.Instantiate. It is required for generics
        /// </summary>
        [Obsolete("This should only be used by ArchiverData.Instantiate. It is required for generics", true)]
        public ArchiveDays()
        {
            // Fill replaces Source with one resolved from the provider, so this placeholder only
            // lasts until the row is read.
            Source = UniqueSource.InvalidInstance; //This is actually not used because we are directly setting an Uid
        }

        /// <summary>
        /// Initializes a new instance of ArchiveDays
        /// </summary>
        /// <param name="source"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="path"></param>
        public ArchiveDays(UniqueSource source, DateTime startTime, DateTime endTime, string path)
        {
            // Values are stored as given. IsValid is what checks the Source and the SQL datetime
            // range of both times.
            Source = source;
            StartTime = startTime;
            EndTime = endTime;
            Path = path;
        }

        #region Overrides of ArchiverData

        public override bool Equals(object obj) //Generic.Equals
        {
            return Equals(obj as ArchiveDays);
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="days">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="days"/> parameter; otherwise, false.
        /// </returns>
        public bool Equals(ArchiveDays days)
        {
            // Source must not be null here. Path is compared ordinally and case-sensitively. A 4
            // ms difference in either time still counts as equal.
            return days != null &&
                   Source.Equals(days.Source) &&
                   StartTime.Subtract(days.StartTime).Duration().TotalMilliseconds < 5 && // All time should be with millisecond precision for the DB.
                   EndTime.Subtract(days.EndTime).Duration().TotalMilliseconds < 5 &&     // All time should be with millisecond precision for the DB.
                   Path == days.Path;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = (hash * 29) + Source.GetHashCode();
            // The times are left out: Equals lets them differ by up to 4 ms, so segments it calls
            // equal could hash differently.
            // A null Path makes this throw.
            hash = (hash * 29) + Path.GetHashCode();

            return hash;
        }

        public override bool IsValid()
        {
            // Both times must fit the SQL datetime range. StartTime is not required to precede
            // EndTime.
            return Source.IsValid() && StartTime >= SqlDateTime.MinValue.Value && StartTime <= SqlDateTime.MaxValue.Value && EndTime >= SqlDateTime.MinValue.Value && EndTime <= SqlDateTime.MaxValue.Value;
        }

        /// <summary>
        /// Returns a human readable string with the information contained in this object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("No:{0} Source:{{{1}}} StartTime:{2} EndTime:{3} Path:{4} ", RowNo, Source, StartTime, EndTime, Path);
        }

        protected override void Fill(IDataRecord record, ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            // The provider is required to turn the integer uid in column 1 into a UniqueSource.
            Guard.ArgumentNotNull(uniqueSourceProvider, "uniqueSourceProvider");

            // Expects column order: Id, source uid, start, end, path.
            RowNo = record.GetInt32(0);
            var uid = record.GetInt32(1);
            Source = uniqueSourceProvider.GetUniqueSource(uid);
            StartTime = record.GetDateTime(2);
            EndTime = record.GetDateTime(3);
            Path = record.GetString(4);
        }
        #endregion
    }
}
