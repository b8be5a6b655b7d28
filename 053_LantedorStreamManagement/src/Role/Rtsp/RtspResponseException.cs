#region Imports

using System;
using Lantedor.Net.Streaming.Rtsp;

#endregion

namespace Lantedor.StreamManagement.Role.Rtsp
{
    /// <summary>
    /// Represents a RTSP response error
    /// </summary>
    internal class RtspResponseException : Exception
    {
        /// <summary>
        /// The status code sent back to the client; settable so a handler can change it after the
        /// throw.
        /// </summary>
        public RtspResponseStatusCodes ErrorCode { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">The error message</param>
        /// <param name="errorCode">The error code to return to the client</param>
        /// <param name="innerException">The original error</param>
        public RtspResponseException(string message, RtspResponseStatusCodes errorCode, Exception innerException)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
        }

        public RtspResponseException(string message, RtspResponseStatusCodes errorCode)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public override string ToString()
        {
            // Puts the error code ahead of the base text, which already holds the message, stack
            // and inner exception.
            return string.Format("RtspResponseException -> ErrorCode='{0}'\r\n{1}", ErrorCode, base.ToString());
        }
    }
}
