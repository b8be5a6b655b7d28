using System;
using System.Data;
using System.Runtime.Serialization;

namespace Lantedor.Archiver.Database.Data
{
    /// <summary>
    /// EncoderStat are basic statistics about an Encoder/Collection
    /// </summary>
    /// <remarks>The statistics should be about a 24 hour period otherwise the clean up procedure could delete the information before it is pulled by SEE</remarks>
    [DataContract]
    public sealed class EncoderStat : ArchiverData
    {
        /// <summary>
        /// Gets the unique Source for which the information is being given
        /// </summary>
        [DataMember]
        public UniqueSource Source { get; private set; }

        /// <summary>
        /// Gets the starting time of the data contained in this EncoderStat
        /// </summary>
        [DataMember]
        public DateTime StartTime { get; private set; }

        /// <summary>
        /// Gets the ending time of the data contained in this EncoderStat
        /// </summary>
        [DataMember]
        public DateTime EndTime { get; private set; }

        /// <summary>
        /// This should only be used by ArchiverData.Instantiate. It is required for generics
        /// </summary>
        [Obsolete("This should only be used by ArchiverData.Instantiate. It is required for generics", true)]
        public EncoderStat() {}

        /// <summary>
        /// Initializes a new instance of EncoderStat
        /// </summary>
        /// <param name="source"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        public EncoderStat(UniqueSource source, DateTime startTime, DateTime endTime)
        {
            Source = source;
            StartTime = startTime;
            EndTime = endTime;
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type
        /// </summary>
        /// <param name="es">An object to compare with this object</param>
        /// <returns>
        /// True if the current object is equal to the <paramref name="es"/> parameter; otherwise, false.
        /// </returns>
        /// <remarks><see cref="StartTime"/> and <see cref="EndTime"/> are not taken into account to determine if two objects are equal</remarks>
        public bool Equals(EncoderStat es)
        {
            // Only Source is compared. An instance with a null Source is equal to nothing, not
            // even itself.
            return es != null && Source != null && Source.Equals(es.Source);
        }

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <returns>
		/// True if the specified object  is equal to the current object; otherwise, false.
		/// </returns>
		/// <param name="obj">The object to compare with the current object. </param>
		public override bool Equals(Object obj)
		{
		    return Equals(obj as EncoderStat);
		}

        /// <summary>
        /// Serves as a hash function for a particular type
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes only Source, matching Equals, so stats that differ only in times share a
            // hash.
            return Source != null ? Source.GetHashCode() : 0;
        }

        #region Overrides of ArchiverData

        public override bool IsValid()
        {
            // DateTime.MinValue start and DateTime.MaxValue end are treated as unset.
            return Source != null && Source.IsValid() && StartTime != DateTime.MinValue && EndTime != DateTime.MaxValue;
        }

        /// <summary>
        /// Returns a human readable string with the information contained in this object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("Source:{0} Start:{1} End:{2}", Source, StartTime, EndTime);
        }

        protected override void Fill(IDataRecord record, ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            Guard.ArgumentNotNull(uniqueSourceProvider, "uniqueSourceProvider");

            // The UniqueSource columns come first in the record; the two times follow them.
            Source = Instantiate<UniqueSource>(record, uniqueSourceProvider);
            StartTime = record.GetDateTime(8); // This is an output field then it will always have this index in the resulting record
            EndTime = record.GetDateTime(9);
            // SpecifyKind relabels the values as UTC without shifting them. DateTime comparison
            // ignores Kind, so this only affects later conversions.
            StartTime = DateTime.SpecifyKind(StartTime, DateTimeKind.Utc);
            EndTime = DateTime.SpecifyKind(EndTime, DateTimeKind.Utc);
            // Only EndTime is clamped to the current UTC time. A StartTime that is also in the
            // future is kept, so StartTime can end up later than EndTime.
            if (EndTime > DateTime.UtcNow)
            {
                EndTime = DateTime.UtcNow; // Some records arriving has been archived into the future. This hack ensure reports are not completly screwed up.
            }
        }
        #endregion
    }
}
