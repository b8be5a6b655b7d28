/*
 * Decides whether an anti-passback exemption action may run. Only an AntipassbackExemptionAction
 * with a workspace proxy qualifies. Exempting everyone depends only on administrator rights, while
 * exempting one entity needs that entity to be visible and then goes to the base handler's check.
 */
using System;
using Lantedor.Epsilon.ModuleAccessControl.ActionHandlers;
using Lantedor.Epsilon.ModuleGeneral.ActionHandlers;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;
using Action = Lantedor.Synergis.Routables.Actions.Action;

namespace Lantedor.Epsilon.ModuleAccessControl.ActionHandlers
{
  /// <summary>
  /// Handles Anti-passback exemption actions.
  /// </summary>
  public sealed class AntiPassbackExemptionActionHandler : ActionHandler
  {
    #region Properties

    /// <inheritdoc />
    public override ActionType ActionType => ActionType.InitiateAntiPassbackExemption;

    #endregion

    #region Methods

    /// <inheritdoc />
    public override bool CanExecute(Action action)
    {
      if (action is AntipassbackExemptionAction antipassbackExemptionAction)
      {
        if (Workspace?.Proxy != null)
        {
          // Exempting everyone returns here, so base.CanExecute is never consulted for that case.
          if (antipassbackExemptionAction.ExemptEveryone)
          {
            return Workspace.Proxy.IsAdministrator;
          }
          else if (!IsEntityVisible(antipassbackExemptionAction.EntityToExempt))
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

      // Reached only for a single visible entity to exempt.
      return base.CanExecute(action);
    }

    #endregion
  }
}
