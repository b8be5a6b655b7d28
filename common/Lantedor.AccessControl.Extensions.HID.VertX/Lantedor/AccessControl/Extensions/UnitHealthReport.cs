/*
 * Holds a list of check results, each with a severity, a message, details and a context object of
 * any type; the list starts empty and can be replaced through its public setter.
 */
using System.Collections.Generic;

namespace Lantedor.AccessControl.Extensions
{
    /// <summary>The checks of a unit's health that the configuration tool lists.</summary>
    public class UnitHealthReport
    {
        public class VerificationResultItem
        {
            /// <summary>
            /// The members keep their default numbering from Success up to Error, so comparing
            /// values ranks them by severity.
            /// </summary>
            public enum VerificationResult
            {
                Success,
                Warning,
                Error,
            }

            public VerificationResultItem(VerificationResult result, string message, string details, object context)
            {
                Result = result;
                Message = message;
                Details = details;
                Context = context;
            }

            public VerificationResult Result { get; private set; }

            public string Message { get; private set; }

            public string Details { get; private set; }

            public object Context { get; private set; }
        }

        public UnitHealthReport()
        {
            VerificationResults = new List<VerificationResultItem>();
        }

        public IList<VerificationResultItem> VerificationResults { get; set; }
    }
}
