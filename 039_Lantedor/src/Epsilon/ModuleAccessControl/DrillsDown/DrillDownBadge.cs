using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.DrillsDown;

namespace Lantedor.Epsilon.ModuleAccessControl.DrillsDown
{
    /// <summary>
    /// Drill down implementation for the badge
    /// </summary>
    [EntityDrillDown(EntityType.Badge)]
    public sealed class DrillDownBadge : Lantedor.Synergis.Windows.Data.DrillsDown.DrillDownBase
    {
        
    }
}
