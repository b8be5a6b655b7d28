/*
 * Supplies the configuration UI for the stream management role. It offers no main configuration
 * page. For an existing role entity it builds two additional pages, role properties followed by
 * the role database page. It also provides a database creation wizard that one instance creates
 * once and reuses across calls.
 */
using Lantedor.StreamManagement.Controls;
using Platform.Interfaces.UI.Pages;
using Lantedor.RoleManagement.Utilities.Controls;
using Lantedor.RoleManagement.Utilities.Controls.Wizards;
using Lantedor.Sentinel.Common.Interfaces.Role;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using System;
using System.Collections.Generic;

namespace Lantedor.StreamManagement
{
    /// <summary>
    /// Specific implementation for the stream management role.
    /// </summary>
    public sealed class StreamManagementRoleSupport : IRoleConfigurationSupport
    {
        #region Public
        public bool HasConfigurationPage
        {
            get
            {
                return false;
            }
        }

        public List<IEntityConfigurationPage> CreateAdditionalConfigurationPages(IWorkspace workspace, Guid guidEntity)
        {
            Guard.ArgumentNotNull(workspace, "workspace");

            IBORole role = workspace.Proxy.EntityManager.GetEntity<IBORole>(guidEntity);
            // An unknown guidEntity yields null rather than an empty list, so callers must handle
            // a null result.
            if (role == null)
            {
                return null;
            }

            // Pages are added in a fixed order, with role properties first and the database page
            // second, and callers receive them in that order.
            List<IEntityConfigurationPage> pages = new List<IEntityConfigurationPage>();

            StreamManagementPropertyPage roleProperty = new StreamManagementPropertyPage();
            roleProperty.Initialize(workspace, role);
            pages.Add(roleProperty);

            RoleServerDatabasePage roleDatabaseProperty = new RoleServerDatabasePage();
            // The database page is initialized for the role database type, not for another kind of
            // database.
            roleDatabaseProperty.Initialize(workspace, role, DatabaseTypes.RoleDB);
            pages.Add(roleDatabaseProperty);

            return pages;
        }

        public IEntityConfigurationPage CreateConfigurationPage(IWorkspace workspace, Guid guidEntity)
        {
            return null;
        }

        public IRoleSpecificCreationPage CreateSpecificCreationPage(IWorkspace workspace, Guid serverId)
        {
            //only create if new, since database creation state machine is non-reentrant
            if (m_wizard == null)
            {
                m_wizard = new DatabaseCreationWizard(Lantedor.Synergis.Common.Enumerations.ExternalSystemType.MediaRouter, "MediaRouter");
            }
            //initialize the wizard each time
            m_wizard.Initialize(workspace, serverId);
            // Every call returns the same wizard object, re-initialized with the latest workspace
            // and server id, so earlier callers see it change.
            return m_wizard;
        }
        #endregion

        #region Member Fields
        /// <summary>
        /// Null until the first CreateSpecificCreationPage call. It is declared as the base wizard
        /// type but holds a DatabaseCreationWizard.
        /// </summary>
        private Lantedor.RoleManagement.Utilities.Controls.Wizards.RoleDatabaseCreationWizard m_wizard;
        #endregion
    }
}
