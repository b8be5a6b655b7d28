/*
 * Defines a serializable exception that signals a blocked stream, with the usual Exception
 * constructors for no details, a message, or a message plus the inner exception that caused it.
 */
using System;
using System.Runtime.Serialization;

namespace Lantedor.Media.Gateway.Source
{
    /// <summary>
    /// Occurs when a stream is blocked
    /// </summary>
    /// <seealso cref="System.Exception" />
    [Serializable]
    public class StreamBlockedException : Exception
    {
        public StreamBlockedException()
        {
        }   

        public StreamBlockedException(string message) : base(message)
        {
        }

        public StreamBlockedException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Runtime serialization calls this to rebuild the exception, restoring its base fields
        /// from the stored data.
        /// </summary>
        protected StreamBlockedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
