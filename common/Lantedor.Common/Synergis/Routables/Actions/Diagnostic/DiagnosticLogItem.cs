/*
 * Holds one diagnosis line as a message, an outcome and optional details. Message and outcome are
 * fixed when built, while details can be set later.
 */
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions.Diagnostic
{
    /// <summary>One line of a diagnosis: a message, its outcome and details.</summary>
    public class DiagnosticLogItem
    {
        public DiagnosticLogItem(string message, Result result, string details = null)
        {
            Message = message;
            Result = result;
            Details = details;
        }

        public string Message { get; private set; }
        public Result Result { get; private set; }
        public string Details { get; set; }

        public override string ToString()
        {
            // Details shows in parentheses only when non-empty: Success, "Disk ok" and "80%" give
            // "Success: Disk ok (80%)".
            return string.IsNullOrEmpty(Details) ? Result + ": " + Message : Result + ": " + Message + " (" + Details + ")";
        }
    }
}
