/*
 * Reports developer alerts as warnings on an instance logger named "DeveloperWarning". The logger
 * is created per raiser and is disposed with it.
 */
using System;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.AccessControl.Common.Tools
{
	public class RaiseAttentionWithWarningLog : IAttentionRaiser, IDisposable
	{
		private readonly Lantedor.Diagnostics.Logging.ILogger m_logger;

		public RaiseAttentionWithWarningLog()
		{
			m_logger = Lantedor.Diagnostics.Logging.GlobalLogManager.CreateInstanceLogger(this, "DeveloperWarning");
		}

		public void Dispose()
		{
			((IDisposable)m_logger).Dispose();
		}

		public void Raise(object context, string message)
		{
			// An exception context is passed to the logger as an exception. Any other non-null
			// context is appended to the message after a colon.
			if (context is Exception exception)
			{
				m_logger.TraceWarning(exception, message);
				return;
			}

			if (context != null)
			{
				m_logger.TraceWarning(message + ": " + context);
				return;
			}

			m_logger.TraceWarning(message);
		}
	}
}
