// Written from its callers in 039 (the access-control unit wizard): what a manual enrolment control gathered.
using Lantedor.Synergis.Routables.Actions.Unit;

namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    public abstract class ManualEnrollmentInfoBase
    {
        /// <summary>The unit's enrolment information the add-unit action carries to the role.</summary>
        public abstract AddUnitInfo EnrollmentInfo { get; }
    }
}
