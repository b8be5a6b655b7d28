/*
 * Writes each line received by the syslog server to an instance logger named "Syslog", prefixed
 * with the sender's IP address.
 */
using Lantedor.AccessControl.AccessManager.Services;
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using System;
using System.Net;

namespace Lantedor.AccessControl.AccessManager.Tools
{
    internal class LoggerSyslogObsever : IObserver<SimpleSyslogServer.SyslogLine>
    {
        public readonly ILogger m_logger;

        public LoggerSyslogObsever()
        {
            m_logger = this.CreateInstanceLogger("Syslog");
        }

        #region IObserver<SyslogLine> Members

        /// <summary>
        /// Completion and errors of the syslog stream are ignored; only received lines reach the
        /// log.
        /// </summary>
        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }

        public void OnNext(SimpleSyslogServer.SyslogLine value)
        {
            IPAddress from = value.Source;
            string line = value.Line;

            m_logger.TraceInformation("{0}: {1}", from, line);
        }
        #endregion


    }
}
