/*
 * Describes one file to import: the encoder it belongs to, the target collection, time-zone
 * handling and whether to delete the file after success.
 */
using System;

namespace Lantedor.Archiver
{
    public class ImportFileEventArgs : EventArgs
    {
        public bool AssumeDatesAsLocal { get; set; }
        public string CollectionName { get; set; }
        public Guid EncoderGuid { get; set; }
        public string FilePath { get; set; }
        public bool IsDeleteFileOnSuccess { get; set; }
        public string TimeZoneIndex { get; set; }

        /// <summary>
        /// The parameter order differs from the property order, so positional callers must follow
        /// this signature.
        /// </summary>
        public ImportFileEventArgs(Guid encoderGuid, string filePath, bool isDeleteFileOnSuccess,
            string collectionName, string timeZoneIndex, bool assumeDatesAsLocal)
        {
            EncoderGuid = encoderGuid;
            FilePath = filePath;
            IsDeleteFileOnSuccess = isDeleteFileOnSuccess;
            CollectionName = collectionName;
            TimeZoneIndex = timeZoneIndex;
            AssumeDatesAsLocal = assumeDatesAsLocal;
        }
    }
}
