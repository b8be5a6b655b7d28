using System;
using System.Net;
using System.Windows.Media;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Actions.Unit;

namespace Lantedor.Platform.Interfaces.Services.UnitEnrollment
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
