/*
 * Allows a reset people count action only when it is a ResetPeopleCountAction, a workspace proxy
 * exists and its area is visible, then leaves the final answer to the base handler's check.
 */
using Lantedor.Epsilon.ModuleAccessControl.ActionHandlers;
using Lantedor.Epsilon.ModuleGeneral.ActionHandlers;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;
using System;
using Action = Lantedor.Synergis.Routables.Actions.Action;

namespace Lantedor.Epsilon.ModuleAccessControl.ActionHandlers
{
  /// <summary>
  /// Class that handles the reset people count action.
  /// </summary>
  public sealed class PeopleCountResetActionHandler : ActionHandler
  {
    #region Properties

    /// <inheritdoc />
    public override ActionType ActionType => ActionType.ResetPeopleCount;

    #endregion

    #region Methods

    /// <inheritdoc />
    public override bool CanExecute(Action action)
    {
      if (action is ResetPeopleCountAction resetPeopleCountAction)
      {
        // Without a proxy the action is refused outright rather than passed to the base check.
        if (Workspace?.Proxy != null)
        {
          if (!IsEntityVisible(resetPeopleCountAction.Area))
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }

      // Reached only when every earlier guard has passed.
      return base.CanExecute(action);
    }

    #endregion
  }
}
