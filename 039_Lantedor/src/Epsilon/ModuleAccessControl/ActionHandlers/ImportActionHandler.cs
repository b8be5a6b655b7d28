using Lantedor.Epsilon.ModuleGeneral.ActionHandlers;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;
using System;
using Lantedor.Synergis.Windows.Data;
using Action = Lantedor.Synergis.Routables.Actions.Action;

namespace Lantedor.Epsilon.ModuleAccessControl.ActionHandlers
{
  /// <summary>
  /// Class that handles the import action.
  /// </summary>
  public sealed class ImportActionHandler : ActionHandler
  {
    #region Constants

    private const string ImportFeatureGuid = "17D35945-6AD7-48B1-9F35-FDC7918773FF";

    #endregion

    #region Properties

    /// <inheritdoc />
    public override ActionType ActionType => ActionType.Import;

    #endregion

    #region Methods

    /// <summary>
    /// Check whether the action can be executed.
    /// The user must be an administrator and the import feature must be available.
    /// </summary>
    /// <param name="action">Action that will be executed.</param>
    /// <returns><c>true</c> if the import feature is available and the user is an administrator, <c>false</c> otherwise.</returns>
    public override bool CanExecute(Action action)
    {
      // With a proxy both administrator rights and the import feature are required, and the base
      // check is never consulted.
      if (Workspace?.Proxy != null)
      {
        return Workspace.Proxy.IsAdministrator && FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable(ImportFeatureGuid);
      }
      else
      {
        // Without a proxy the decision falls back to the base handler.
        return base.CanExecute(action);
      }
    }

    #endregion
  }
}
