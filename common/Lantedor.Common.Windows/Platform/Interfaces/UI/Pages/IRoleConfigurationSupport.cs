using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Platform.Interfaces.UI.Pages
{
    /// <summary>What a role type adds to the Config Tool (named by the role's [RoleSupport] attribute).</summary>
    public interface IRoleConfigurationSupport
    {
        /// <summary>The page shown when a role of the type is added on the server; null for the Config Tool's own.</summary>
        IRoleSpecificCreationPage CreateSpecificCreationPage(IWorkspace workspace, Guid serverId);

        /// <summary>The role's own pages among its properties; null when the role is not found.</summary>
        List<IEntityConfigurationPage> CreateAdditionalConfigurationPages(IWorkspace workspace, Guid guidEntity);
    }
}
