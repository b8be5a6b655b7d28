using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Actions;

namespace Lantedor.Sentinel.Common.Interfaces.Services
{
    /// <summary>The workspace service that knows the action types and the controls that configure them.</summary>
    public interface IActionService
    {
        /// <summary>The action types that may be chosen for the usage.</summary>
        IEnumerable<ActionType> GetActionTypes(ActionUsage actionUsage);

        /// <summary>A new configuration control for the type, or null when the type has none.</summary>
        IActionConfigCtl CreateControl(ActionType actionType);
    }
}
