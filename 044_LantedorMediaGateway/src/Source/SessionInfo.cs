using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Gateway.Controllers.Api;
using Lantedor.Media.Gateway.Role;
using Lantedor.Media.Gateway.Source.Writers;
using Lantedor.Media.Gateway.Utility;
using System;
using System.Collections.Generic;

namespace Lantedor.Media.Gateway.Source
{
    /// <summary>
    /// Client session information, such as parameters, streams, push server and status.
    /// </summary>
    internal class SessionInfo : Loggable
    {
        #region Current member's fields

        /// <summary>
        /// Guarded by m_sessionLock; read and written only inside lock blocks.
        /// </summary>
        private bool m_isLocked;
        private readonly object m_sessionLock = new object();

        #endregion

        #region SessionLock

        /// <summary>
        /// Handle returned by TryLock; disposing it clears the lock flag.
        /// </summary>
        private class SessionLock : IDisposable
        {
            private readonly SessionInfo m_sessionInfo;
            public SessionLock(SessionInfo sessionInfo)
            {
                m_sessionInfo = sessionInfo;
            }
            public void Dispose()
            {
                // There is no check that this handle still owns the lock, so disposing it twice,
                // or after another caller locked the session, clears that caller's lock.
                m_sessionInfo.ReleaseLock();
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Get or Set the name of function performing a call.
        /// </summary>
        public string CurrentFunctionName { get; private set; }

        /// <summary>
        /// Gets or Set the stream SupportedVideoFormat
        /// </summary>
        public SupportedVideoFormat? VideoFormat { get; set; }

        /// <summary>
        /// OutputSession stream writer: manage the content from producer to reader
        /// </summary>
        public IStreamWriter StreamWriter { get; }

        /// <summary>
        /// Gets the license used to process this session
        /// </summary>
        public LicenseKind LicenseKind { get; }

        /// <summary>
        /// Custom application state to attach to the session, to be discarded when the session is destroyed.
        /// </summary>
        public Dictionary<string, object> CustomState { get; }

        /// <summary>
        /// Gets this session's id. Redundant with a key from the repository containing it, but kept for easy access.
        /// </summary>
        public StringId<SessionId> Id { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initialize a new instance of <see cref="SessionInfo"/> class.
        /// </summary>
        public SessionInfo(StringId<SessionId> id, IStreamWriter streamWriter, LicenseKind licenseKind)
            : base(id.ToString())
        {
            StreamWriter = streamWriter;
            LicenseKind = licenseKind;
            Id = id;
            CustomState = new Dictionary<string, object>();
        }

        #endregion

        /// <summary>
        /// Attempt to lock and use the session information
        /// </summary>
        /// <returns>
        /// A handle releasing the lock when disposed, or null if the session is already locked.
        /// </returns>
        public IDisposable TryLock(string functionName)
        {
            // Non-blocking try-lock: a busy session returns null at once instead of waiting.
            lock (m_sessionLock)
            {
                // Disposed sessions throw rather than returning null, so callers can tell a closed
                // session from a busy one.
                if (IsDisposed)
                    throw new ObjectDisposedException(nameof(SessionInfo));

                if (m_isLocked) return null;

                m_isLocked = true;
                // The holding function name is kept for the release trace and for diagnostics.
                CurrentFunctionName = functionName;
                Logger.Performance?.Trace($"Acquired session lock for '{functionName}'");
                return new SessionLock(this);
            }
        }

        /// <summary>
        /// Releases the lock.
        /// </summary>
        private void ReleaseLock()
        {
            lock (m_sessionLock)
            {
                Logger.Performance?.Trace($"Releasing session lock for '{CurrentFunctionName}'");
                m_isLocked = false;
                CurrentFunctionName = null;
            }
        }

        public override string ToString()
        {
            return $"Session {Id}/{VideoFormat}/{LicenseKind}";
        }

        public static class CustomStateKeys
        {
            /// <summary>
            /// Key under which SignalR state is stored in CustomState.
            /// </summary>
            public const string SignalRKey = "SignalR";
        }
    }
}
