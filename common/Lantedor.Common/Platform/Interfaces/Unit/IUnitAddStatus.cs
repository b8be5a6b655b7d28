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
        /// <summary>The id the unit gave (054 compares statuses by it).</summary>
        Guid UnitId { get; }
        /// <summary>Where the unit is reached: its address and port.</summary>
        string UnitAddress { get; }
        ushort UnitPort { get; }
    }
}
