/*
 * Wraps an instance logger, named after the host machine, so callers can send informational
 * console output and warnings. Informational output is dropped unless EnableOutput is set;
 * warnings are forwarded whenever a logger exists. Disposal releases the logger and turns output
 * back off, and a second Dispose call does nothing.
 */
using Lantedor.Diagnostics.Logging;
using System;
using System.Net;

namespace Lantedor.Archiver
{
    internal class OmnicastArchiverConsole : IDisposable
    {
        #region Properties and variables
        private readonly ILogger m_logger;
        public bool EnableOutput { get; set; }

        private bool m_disposed;
        #endregion

        public OmnicastArchiverConsole()
        {
            // Output starts silenced, so OmnicastArchiverConsoleOutput writes nothing until a
            // caller sets EnableOutput to true.
            EnableOutput = false;
            m_logger = GlobalLogManager.CreateInstanceLogger(this, Dns.GetHostName());
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    m_logger?.Dispose();
                    EnableOutput = false;
                }
                // Indicate that the instance has been disposed.    
                m_disposed = true;
            }
        }

        #endregion

        /// <summary>
        /// Messages reach the logger only when EnableOutput is true and a logger exists; otherwise
        /// they are discarded without error.
        /// </summary>
        public void OmnicastArchiverConsoleOutput(string message)
        {
            if (EnableOutput && m_logger != null)
            {
                m_logger.TraceInformation(message);
            }
        }

        /// <summary>
        /// Unlike console output, warnings ignore EnableOutput.
        /// </summary>
        public void Warning(string warning)
        {
            if (m_logger != null)
            {
                m_logger.TraceWarning(warning);
            }
        }
    }
}
