// Written from its implementers in 037 (the Access Manager's strategies, which its unit management consults).
using Lantedor.Synergis.Routables.Actions.Unit;

namespace Lantedor.AccessControl.UnitManagement.UnitConnection
{
    /// <summary>Whether a new unit is accepted and, when not, why (with an error code for the enrolment's requester).</summary>
    public class ConnectionAcceptResult
    {
        public bool Accept { get; set; }

        public int ErrorCode { get; set; }

        public ManualUnitEnrollmentState State { get; set; }

        public string NotAcceptedReason { get; set; }
    }
}
