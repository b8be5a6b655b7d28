// A plain stand-in for the platform's e-mail logger (traces mailed to the administrators, which
// is not here): it writes the traces it is given to the log.
using Lantedor.Diagnostics.Logging;

namespace Lantedor.Sentinel.Common.Config.Diagnostic
{
    public sealed class EmailLogger
    {
        public static readonly EmailLogger Instance = new EmailLogger();
        private readonly ILogger m_logger = GlobalLogManager.GetClassLogger(typeof(EmailLogger));

        private EmailLogger()
        {
        }

        public void TraceError(TraceEntry entry)
        {
            m_logger.TraceError(entry);
        }

        public void TraceWarning(string format, params object[] args)
        {
            m_logger.TraceWarning(format, args);
        }

        public void TraceFatal(string format, params object[] args)
        {
            m_logger.TraceFatal(format, args);
        }
    }
}
