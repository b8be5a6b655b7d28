using Lantedor.Platform.UI;
using Lantedor.Platform.UI.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
  /// <summary>
  /// Possible states of the startup wizard's credential assignment page
  /// </summary>
  public enum CredentialAssignState
  {
    /// <summary>
    /// State is None
    /// </summary>
    None,
    /// <summary>
    /// State is Waiting
    /// </summary>
    Waiting,
    /// <summary>
    /// State is Assigned
    /// </summary>
    Assigned
  }
}
