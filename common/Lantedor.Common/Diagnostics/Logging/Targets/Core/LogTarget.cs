using System;
namespace Lantedor.Diagnostics.Logging.Targets.Core
{
    /// <summary>A destination of log entries: it is initialized, receives the entries and is disposed.</summary>
    public abstract class LogTarget : IDisposable
    {
        private bool m_initialized;
        private bool m_disposed;

        public void Initialize()
        {
            if (m_initialized)
                return;
            m_initialized = true;
            OnInitialize();
        }

        /// <summary>Hands the entry to the target once it is initialized and until it is disposed.</summary>
        public void Receive(LogEntry logEntry)
        {
            if (m_initialized && !m_disposed && logEntry != null)
                OnLogReceived(logEntry);
        }

        public void Dispose()
        {
            if (m_disposed)
                return;
            m_disposed = true;
            OnDispose();
        }

        protected virtual void OnInitialize()
        {
        }

        protected abstract void OnLogReceived(LogEntry logEntry);

        protected virtual void OnDispose()
        {
        }
    }
}
