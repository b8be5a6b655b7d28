/*
 * Exception types for the gateway source layer: a missing session carries the id that was looked
 * up, while the transport, license and range failures carry at most a message.
 */
using System;
using Lantedor.Media.Gateway.Utility;

namespace Lantedor.Media.Gateway.Source
{
    public class SessionNotFoundException : Exception
    {
        /// <summary>
        /// Set only by the constructor and read-only to callers afterwards.
        /// </summary>
        public StringId<SessionId> SessionId { get; private set; }

        public SessionNotFoundException(StringId<SessionId> sessionId)
        {
            SessionId = sessionId;
        }
    }

    public class InvalidTransportException : Exception
    {
        public InvalidTransportException()
        {
        }
    }

    public class LicenseDeniedException : Exception
    {
        public LicenseDeniedException()
        {
        }
    }

    public class MissingRangeException : Exception
    {
        public MissingRangeException(string s) : base(s)
        {
        }
    }
}
