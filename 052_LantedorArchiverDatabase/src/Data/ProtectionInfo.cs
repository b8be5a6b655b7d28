using System;
using System.Data;
using System.Runtime.Serialization;

namespace Lantedor.Archiver.Database.Data
{
    /// <summary>
    /// ProtectionInfo represent the state of the recording of a particular Drive.
    /// </summary>
    [DataContract]
    public sealed class ProtectionInfo : ArchiverData
    {
        /// <summary>
        /// Gets the name of the disk on which the spool is reports
        /// </summary>
        [DataMember]
        public string Disk { get; private set; }

        /// <summary>
        /// Gets the bytes that are currently unprotected
        /// </summary>
        [DataMember]
        public long Unprotected { get; private set; }

        /// <summary>
        /// Gets the results of the protect action on the last volume
        /// </summary>
        [DataMember]
        public long Protected { get; private set; }

        /// <summary>
        /// Gets the bytes currently pending unprotection.
        /// </summary>
        [DataMember]
        public long UnprotectionPending { get; private set; }

        /// <summary>
        /// This should only be used by ArchiverData.Instantiate. It is required for generics
        /// </summary>
        [Obsolete("This should only be used by ArchiverData.Instantiate. It is required for generics", true)]
        public ProtectionInfo() {}

        #region Overrides of ArchiverData

        /// <summary>
        /// UnprotectionPending is ignored, so two snapshots that differ only in pending bytes
        /// compare equal. GetHashCode ignores it as well.
        /// </summary>
        public bool Equals(ProtectionInfo pi)
        {
            return pi != null && pi.Disk == Disk && pi.Unprotected == Unprotected && pi.Protected == Protected;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ProtectionInfo);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            // A null Disk makes this throw. IsValid treats null or empty Disk as invalid.
            hash = (hash*29) + Disk.GetHashCode();
            hash = (hash*29) + Unprotected.GetHashCode();
            hash = (hash*29) + Protected.GetHashCode();

            return hash;
        }

        public override bool IsValid()
        {
            return !string.IsNullOrEmpty(Disk);
        }

        public override string ToString()
        {
            return string.Format("Drive:{0} Unprotected:{1} Protected:{2} UnprotectionPending:{3}", Disk, Unprotected, Protected, UnprotectionPending);
        }

        /// <summary>
        /// Instances are only built from query rows: disk name, then the unprotected, protected and
        /// pending byte counts as 64-bit values.
        /// </summary>
        protected override void Fill(IDataRecord record, ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            Disk = record.GetString(0);
            Unprotected = record.GetInt64(1);
            Protected = record.GetInt64(2);
            UnprotectionPending = record.GetInt64(3);
        }
        #endregion
    }
}
