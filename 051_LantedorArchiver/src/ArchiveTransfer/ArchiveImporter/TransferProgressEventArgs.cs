using System;
using System.Runtime.Serialization;

namespace Lantedor.Archiver.ArchiveTransfer.ArchiveImporter
{
    /// <summary>
    /// Provides data for a transfer progress event.
    /// </summary>
    [DataContract]
    public class TransferProgressEventArgs : System.EventArgs
    {
        /// <summary>
        /// Gets the number of bytes that have been transferred so far.
        /// </summary>
        /// <value>
        /// The number of bytes that have been transferred so far.
        /// </value>
        [DataMember]
        public uint TotalBytesTransfered { get; private set; }

        /// <summary>
        /// Initializes a new instance of the TransferProgressEventArgs class.
        /// </summary>
        /// <param name="totalBytesTransfered">
        /// The total number of bytes transferred so far
        /// </param>
        public TransferProgressEventArgs(uint totalBytesTransfered)
        {
            // Stored as given, with no check against earlier reports. Being a uint, the count tops
            // out at 4,294,967,295 bytes (about 4 GiB). The private setter still lets the data
            // contract serializer restore the value.
            TotalBytesTransfered = totalBytesTransfered;
        }
    }
}
