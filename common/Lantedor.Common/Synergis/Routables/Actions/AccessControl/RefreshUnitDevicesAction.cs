using System;

namespace Lantedor.Synergis.Routables.Actions.AccessControl
{
    /// <summary>A client's request that the role read a unit's devices again.</summary>
    public class RefreshUnitDevicesAction
    {
        public Guid UnitGuid { get; set; }
    }
}
