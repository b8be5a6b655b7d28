using System;
using System.IO;

namespace SunapiCommon
{
    /// <summary>
    /// Represents the state of the async read operation
    /// </summary>
    internal class SunapiEventState
    {
        /// <summary>
        /// Gets or sets the stream
        /// </summary>
        public Stream Stream { get; set; }

        /// <summary>
        /// Gets or sets the buffer
        /// </summary>
        public byte[] Buffer { get; set; }

        /// <summary>
        /// Gets or sets the web client whose stream is read
        /// </summary>
        public SunapiWebClient Client { get; set; }
    }
}
