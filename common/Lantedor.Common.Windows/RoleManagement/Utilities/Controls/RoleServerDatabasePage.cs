using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Platform.Interfaces.UI.Pages;

namespace Lantedor.RoleManagement.Utilities.Controls
{
    /// <summary>
    /// The Config Tool page of a role's servers and database. Its view is the Config Tool's, which
    /// is not in the checkout; the page keeps what it shows.
    /// </summary>
    public class RoleServerDatabasePage : IEntityConfigurationPage
    {
        public IWorkspace Workspace { get; private set; }
        public IBORole Role { get; private set; }
        /// <summary>The kind of database the role keeps; None for a role without one.</summary>
        public DatabaseTypes DatabaseType { get; private set; }

        public void Initialize(IWorkspace workspace, IBORole role, DatabaseTypes databaseType)
        {
            Workspace = workspace;
            Role = role;
            DatabaseType = databaseType;
        }
    }
}
