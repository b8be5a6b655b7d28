using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions.Diagnostic;

namespace Lantedor.Synergis.Routables.Notifications
{
    /// <summary>A health error: its message, with the exception's message as details when one caused it.</summary>
    public class ErrorDiagnosticMessage : DiagnosticLogItem
    {
        public ErrorDiagnosticMessage(string message, Exception exception)
            : base(message, Result.Error, exception != null ? exception.Message : null)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
