using Lantedor.Epsilon.Common.Interfaces.DatastoreProxy;
using Lantedor.Epsilon.Common.Interfaces.UI;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Media.Gateway.Controls;
using Lantedor.RoleManagement.Utilities.Controls;
using Lantedor.Sentinel.Common.Interfaces.Role;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Platform.Interfaces.UI.Pages;
using System;
using System.Collections.Generic;

namespace Lantedor.Media.Gateway.Role
{
    /// <summary>
    /// The Media Gateway Role supporting classes implementation
    /// </summary>
    public class RoleSupport : IRoleConfigurationSupport
    {
        /// <summary>
        /// Creates a role/entity specific page to be used when a role is added, instead of the default page.
        /// </summary>
        /// <param name="workspace">The app workspace.</param>
        /// <param name="serverId">The server Id.</param>
        /// <returns>A specific page to be used when a role is added.  Returns null to use default page.</returns>
        public IRoleSpecificCreationPage CreateSpecificCreationPage(IWorkspace workspace, Guid serverId)
        {
            return null;
        }

        /// <summary>
        /// Creates a role specific configuration page to be included in the Role property dialog.  These page
        /// should host controls specific to a role.
        /// </summary>
        /// <param name="workspace">The app workspace.</param>
        /// <param name="guidEntity">The role entity Guid.</param>
        /// <returns>A collection of pages to be included in the config tool. Returns null if the entity wasn't found inside the db.</returns>
        public List<IEntityConfigurationPage> CreateAdditionalConfigurationPages(IWorkspace workspace, Guid guidEntity)
        {
            Guard.ArgumentNotNull(workspace, nameof(workspace));

            // Loads the role by id; a missing entity yields null so the caller shows no extra
            // pages.
            var role = workspace.Proxy.EntityManager.GetEntity<IBORole>(guidEntity);
            if (role == null)
            {
                return null;
            }

            var pages = new List<IEntityConfigurationPage>();

            // The property page is added before the database page, which sets the order in the
            // dialog.
            var mediaGatewayPage = new MediaGatewayPropertyPage();
            mediaGatewayPage.Initialize(workspace, role);
            pages.Add(mediaGatewayPage);

            //Create Database page
            var serverDatabasePage = new RoleServerDatabasePage();
            // DatabaseTypes.None is passed for this role.
            serverDatabasePage.Initialize(workspace, role, DatabaseTypes.None);
            pages.Add(serverDatabasePage);

            return pages;
        }
    }
}
