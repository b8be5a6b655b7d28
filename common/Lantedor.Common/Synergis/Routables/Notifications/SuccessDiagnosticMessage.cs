/*
 * A diagnostic log item whose outcome is always Result.Success and which starts with no details;
 * the inherited Details setter can still add some later.
 */
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions.Diagnostic;

namespace Lantedor.Synergis.Routables.Notifications
{
    /// <summary>A health item saying a component works.</summary>
    public class SuccessDiagnosticMessage : DiagnosticLogItem
    {
        public SuccessDiagnosticMessage(string message)
            : base(message, Result.Success)
        {
        }
    }
}
