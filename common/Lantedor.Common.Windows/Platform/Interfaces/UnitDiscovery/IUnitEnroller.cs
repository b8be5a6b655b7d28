using System;
using System.Collections.Generic;
using Lantedor.Platform.Interfaces.Unit;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Platform.UnitDiscovery;
using Lantedor.Synergis.Common.Interfaces.Unit;
using Lantedor.Synergis.Routables.Actions.Unit;

namespace Lantedor.Platform.Interfaces.UnitDiscovery
{
    /// <summary>
    /// Enrols the units of one kind: the ones discovery found, the ones the user adds by hand, and lists those the system
    /// holds. The module's assemblies hold one per kind; the enrolment tool finds them by this interface.
    /// </summary>
    public interface IUnitEnroller
    {
        bool IsAutoEnrollSupported { get; }
        UnitType UnitType { get; }
        event EventHandler<IList<IUnitAddStatus>> AddUnitStatusChanged;
        void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace);
        void AddUnit(DiscoveredUnit unit);
        void AddUnit(DiscoveredUnit unit, Guid roleGuid);
        void AddUnits(IEnumerable<DiscoveredUnit> units);
        void AddUnits(IEnumerable<DiscoveredUnit> units, Guid roleGuid);
        IUnitAddStatus BuildUnitAddStatus(AddUnitInfo addUnitInfo);
        IList<DiscoveredUnit> GetEnrolledUnits();
        void ManuallyAddUnit();
        void ManuallyAddUnit(AddUnitConfig addUnitConfig);
        void ManuallyAddUnit(DiscoveredUnit unit);
    }
}
