/*
 * Defines a verification item for a unit discoverability health report. Its message is a fixed
 * numeric value, and its details hold the reason discovery failed, which is exposed as both the
 * error and the warning details.
 */
using Lantedor.AccessControl.Domain.Interfaces;

namespace Lantedor.AccessControl.AccessManager.Services
{
    abstract class ExternalTestVerification : VerificationResultItem
    {
        protected object Message { get; set; }
        protected object Details { get; set; }
        public override object ErrorDetails { get { return Details; } }
        public override object WarningDetails { get { return Details; } }
        public override object VerificationMessage { get { return Message; } }
    }

    internal class UnitDiscoverabilityTestReport : EntityHealthReport
    {
        public sealed class UnitIsDiscoverable : ExternalTestVerification
        {
            public override VerificationResult Result { get; }

            /// <summary>
            /// The caller passes in the result, so the same item can report success or a warning;
            /// the reason string becomes the details in either case.
            /// </summary>
            public UnitIsDiscoverable(string unableToDiscoverReason, VerificationResult Result)
            {
                this.Result = Result;
                Message = 67108957;
                Details = unableToDiscoverReason;
            }
        }
    }
}
