using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Platform.Interfaces.UI.Pages;

namespace Lantedor.RoleManagement.Utilities.Controls.Wizards
{
    /// <summary>
    /// The page shown when a role that keeps a database is added: the role's kind, the prefix of its
    /// name and the server it is added on. The database choice is the Config Tool's view, which is
    /// not in the checkout.
    /// </summary>
    public class RoleDatabaseCreationWizard : IRoleSpecificCreationPage
    {
        public RoleDatabaseCreationWizard(ExternalSystemType externalSystemType, string namePrefix)
        {
            ExternalSystemType = externalSystemType;
            NamePrefix = namePrefix;
        }

        public ExternalSystemType ExternalSystemType { get; }
        public string NamePrefix { get; }
        public IWorkspace Workspace { get; private set; }
        public Guid ServerId { get; private set; }

        public void Initialize(IWorkspace workspace, Guid serverId)
        {
            Workspace = workspace;
            ServerId = serverId;
        }
    }
}
