// Written from its callers in 039, 043 and 054 (the enrollers and the enrolment tool; 054's statuses import this
// namespace only).
using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions.Unit;

namespace Lantedor.Platform.Interfaces.Unit
{
    /// <summary>Where one unit's enrolment stands, as the enrolment tool shows it.</summary>
    public interface IUnitAddStatus
    {
        Guid Guid { get; }
        EntityType Type { get; }
        string Name { get; }
        string Status { get; }
        ManualUnitEnrollmentState ProgressState { get; }
        bool IsFinished { get; }
        bool IsSuccess { get; }
        bool HasWarning { get; }
    }
}
