using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Platform.Interfaces.UI.Pages;

namespace Lantedor.RoleManagement.Utilities.Controls
{
    /// <summary>
    /// The Config Tool page of a role's general properties. Its view is the Config Tool's, which is
    /// not in the checkout; the page keeps the role it shows.
    /// </summary>
    public class PropertiesPage : IEntityConfigurationPage
    {
        public IWorkspace Workspace { get; private set; }
        public IBORole Role { get; private set; }

        public void Initialize(IWorkspace workspace, IBORole role)
        {
            Workspace = workspace;
            Role = role;
        }
    }
}
