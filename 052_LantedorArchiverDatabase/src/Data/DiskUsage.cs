using System;
using System.Data;
using System.Runtime.Serialization;

namespace Lantedor.Archiver.Database.Data
{
    /// <summary>
    /// Class that represents DiskUsage information.
    /// </summary>
    [DataContract]
    public sealed class DiskUsage : ArchiverData
    {
        /// <summary>
        /// The Name of the Drive.
        /// </summary>
        [DataMember]
        public string Drive { get; private set; }

        /// <summary>
        /// The size of the disk.
        /// </summary>
        [DataMember]
        public long TotalSize { get; private set; }

        /// <summary>
        /// This should only be used by <see cref="ArchiverData.Instantiate{t}"/>. It is required for generics
        /// </summary>
        [Obsolete("This should only be used by ArchiverData.Instantiate. It is required for generics", true)]
        public DiskUsage()
        {
        }

        /// <summary>
        /// Equals the specified du.
        /// </summary>
        /// <param name="du">The du.</param>
        /// <returns></returns>
        public bool Equals(DiskUsage du)
        {
            // Equal only when both the drive name and the total size match exactly. A null
            // argument gives false instead of throwing.
            return du != null && du.Drive == Drive && du.TotalSize == TotalSize;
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
            return Equals(obj as DiskUsage);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes the same two fields that Equals compares, so equal instances hash alike. The
            // seed 17 * 29 is folded to 493 at compile time. Drive must be set before hashing.
            return (unchecked (17 * 29) + Drive.GetHashCode()) * 29 + TotalSize.GetHashCode();
        }

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the specified instance is valid; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsValid()
        {
            // Only the drive name is checked, so a total size of zero or below still counts as
            // valid.
            return !string.IsNullOrEmpty(Drive);
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="string"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("Drive:{0} TotalSize:{1}", Drive, TotalSize);
        }

        /// <summary>
        /// Fills the specified data reader.
        /// </summary>
        /// <param name="record">The data reader.</param>
        /// <param name="uniqueSourceProvider">The unique source provider.</param>
        protected override void Fill(IDataRecord record, ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            // Column 0 holds the drive name and column 1 the total size. A NULL in either column
            // makes the typed getter throw.
            Drive = record.GetString(0);
            TotalSize = record.GetInt64(1);
        }
    }
}
