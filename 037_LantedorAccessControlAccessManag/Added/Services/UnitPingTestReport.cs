/*
 * Defines the health report a unit's ping check files, with one verification item that carries the
 * address pinged and the error text.
 */
using Lantedor.AccessControl.Domain.Interfaces;

namespace Lantedor.AccessControl.AccessManager.Services
{
    /// <summary>The report of a unit's ping check: whether it answered at its address.</summary>
    internal class UnitPingTestReport : EntityHealthReport
    {
        public sealed class UnitCanBePinged : VerificationResultItem
        {
            private readonly string m_hostAddress;
            private readonly string m_error;

            /// <summary>
            /// The same error text serves as both warning and error details, so the reason shown is
            /// that text whichever result is set.
            /// </summary>
            public UnitCanBePinged(string hostAddress, string error, VerificationResult result)
            {
                m_hostAddress = hostAddress;
                m_error = error;
                Result = result;
            }

            public override VerificationResult Result { get; }
            public override object VerificationMessage => "Ping of the unit at " + m_hostAddress;
            public override object WarningDetails => m_error;
            public override object ErrorDetails => m_error;
        }
    }
}
