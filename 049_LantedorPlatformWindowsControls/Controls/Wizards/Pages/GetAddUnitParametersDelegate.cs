// Written from its caller in 039 (the add access-control unit wizard's GetAddParam, handed to the progress page).
using System;
using Lantedor.Synergis.Routables.Actions.Unit;

namespace Lantedor.Platform.Windows.Controls.Wizards.Pages
{
    /// <summary>Gives the role application, partition and area a unit is added to, and what identifies the unit.</summary>
    public delegate void GetAddUnitParametersDelegate(out Guid applicationGuid, out Guid partitionId, out Guid areaId, out AddUnitInfo addUnitInfo);
}
