using System;

namespace Lantedor.StreamManagement.Common
{
    /// <summary>
    /// RouteRequestErrorCode enumerates possible responses code that media router can answer to a stream consumer.
    /// To ensure backward compatibility, do not change value of codes. If a code is no longer in use, you can remove it
    /// and keep value of remaining code unchanged.
    /// </summary>
    [Flags]
    public enum RouteRequestErrorCode
    {
        /// <summary>
        /// No error
        /// </summary>
        Success = 0,

        /// <summary>
        /// Request failed.
        /// </summary>
        Failed = 1,

        /// <summary>
        /// Uri not found.
        /// </summary>
        UriNotFound = 2,

        /// <summary>
        /// Request doesn't have required permision.
        /// </summary>
        Unauthorized = 3,

        /// <summary>
        /// Service unavailable.
        /// </summary>
        ServiceUnavailable = 4,

        /// <summary>
        /// Route unavailable.
        /// </summary>
        RouteUnavailable = 5,

        /// <summary>
        /// Owner entity not found.
        /// </summary>
        OwnerNotFound = 6,

        /// <summary>
        /// Route request timed out.
        /// </summary>
        Timeout = 7,

        /// <summary>
        /// client redirected to local stream location, but requested insecure.
        /// </summary>
        EncryptedStreamNotSupported = 8,

        /// <summary>
        /// Security token invalid.
        /// </summary>
        InvalidSecurityToken = 9,

        /// <summary>
        /// Remote system is running in secure mode. Re-sent request with token and public certificate.
        /// </summary>
        RemoteSystemSecure = 10


        // Never change value associated with an error!
        // If you don't use anymore an error code, you can delete it (the remaining value must remain unchanged)
        // DO NOT insert a new code in the list, always add it at the end.
    }
}
