using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using Lantedor.AccessControl.AccessManager.Controls;
using Lantedor.RoleManagement.Utilities;
using Lantedor.RoleManagement.Utilities.Controls;
using Lantedor.Sentinel.Common;
using Lantedor.Sentinel.Common.Interfaces.Role;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Constants;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Shared.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.Role;
using Lantedor.RoleManagement.Utilities.Controls.Wizards;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Platform.Interfaces.UI.Pages;

namespace Lantedor.AccessControl.AccessManager
{
    /// <summary>
    /// Wrapper on top of the component that support these Role. It's required to be able to add the site to the
    /// watchdog and to configure them.
    /// </summary>
    public class AccessManagerRoleSupport : IRoleConfigurationSupport, IRoleSpecificCreationPage
    {
        #region IRoleSupport Members

        /// <summary>Gets the Role XML configuration.</summary>
        /// <value>The Role XML configuration.</value>
        public string AgentXmlInfo { get; private set; }

        /// <summary>
        /// Gets the server XML configuration.
        /// </summary>
        /// <value>The server XML configuration.</value>
        public string AgentServerXmlInfo { get; private set; }

        /// <summary>Gets the role type</summary>
        public AgentType AgentType { get; private set; }

        /// <summary>
        /// Fixed for this support class; the creation wizard is built with the same system type.
        /// </summary>
        public ExternalSystemType ExternalSystemType
        {
            get { return ExternalSystemType.AccessManager; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has a configuration page.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance has configuration page; otherwise, <c>false</c>.
        /// </value>
        public bool HasConfigurationPage
        {
            // This role offers no general configuration page, which matches
            // CreateConfigurationPage returning null.
            get { return false; }
        }

        /// <summary>
        /// Gets the prefix associated with new Roles.
        /// </summary>
        public string NamePrefix
        {
            // New roles get no name or description prefix.
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets the description prefix associated with new Roles.
        /// </summary>
        public string DescriptionPrefix
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// A new empty list is returned on each read, so items added by a caller are never kept.
        /// </summary>
        public List<string> PreCreationDetails
        {
            get { return new List<string>(); }
        }

        private bool m_isValidState;

        public bool IsStateValid
        {
            get { return m_isValidState; }

            set
            {
                // The field is stored before listeners run, so a handler reading IsStateValid sees
                // the new value. Listeners fire on every set, even when the value is unchanged.
                m_isValidState = value;
                FireValidStateChanged();
            }
        }

        /// <summary>
        /// Gets the XML Serialized Configuration information.
        /// </summary>
        /// <value>The XML Serialized Configuration information.</value>
        public string XmlInfo { get { return String.Empty; } }

        public IDatabaseConfiguration DatabaseConfiguration
        {
            // Each read builds a new, empty database configuration object; changes to one result
            // do not carry over to the next read.
            get { return new DatabaseConfigurationXml { }; }
        }

        public event Action<bool> ValidStateChanged;

        #endregion

        #region Members

        // The list of configuration pages
        private List<IEntityConfigurationPage> m_pages;

        #endregion

        public AccessManagerRoleSupport()
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="serverId">The server id.</param>
        public void Initialize(IWorkspace workspace, Guid serverId)
        {
        }

        /// <summary>
        /// Nothing is done after the role is created.
        /// </summary>
        public void PostCreation(IBORole role)
        {
        }

        /// <summary>
        /// Creates the specific wizard that will be used to setup a role of this type.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="serverId">The server id.</param>
        /// <returns>
        /// A configuration wizard for this role type.
        /// </returns>
        public IRoleSpecificCreationPage CreateSpecificCreationPage(IWorkspace workspace, Guid serverId)
        {
            // The wizard is created lazily and kept; repeated calls return the same instance after
            // re-initializing it with the current workspace and server.
            if (m_wizard == null)
            {
                m_wizard = new DatabaseCreationWizard(ExternalSystemType.AccessManager, "AccessManager");
            }

            m_wizard.Initialize(workspace, serverId);

            return m_wizard;
        }

        /// <summary>
        /// Creates the additional configuration pages.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="guidEntity">The GUID entity.</param>
        /// <returns>
        /// A list of configuration panel pair.
        /// </returns>
        public List<IEntityConfigurationPage> CreateAdditionalConfigurationPages(IWorkspace workspace, Guid guidEntity)
        {
            // The role must already exist in the entity manager; an unknown or unresolvable GUID
            // stops page creation with an exception instead of building pages for nothing.
            IBORole role = workspace.Proxy.EntityManager.GetEntity<IBORole>(guidEntity);

            if (role == null)
            {
                throw new InvalidOperationException("Invalid Role Guid provided");
            }

            // Pages are built once per instance and reused, so later calls re-initialize the same
            // three page objects with the new workspace and role rather than adding duplicates.
            if (m_pages == null)
            {
                m_pages = new List<IEntityConfigurationPage>();

                m_propertiesPage = new PropertiesPage();
                m_pages.Add(m_propertiesPage);

                m_extensionsPage = new ExtensionsPage();
                m_pages.Add(m_extensionsPage);

                m_serverDatabasePage = new RoleServerDatabasePage();
                m_pages.Add(m_serverDatabasePage);
            }

            // Initialization runs on every call, even when the pages already existed, so each page
            // always reflects the role passed last.
            m_propertiesPage.Initialize(workspace, role);
            m_extensionsPage.Initialize(workspace, role);
            // Only the server database page is told which database type to manage.
            m_serverDatabasePage.Initialize(workspace, role, DatabaseTypes.AccessManager);

            return m_pages;
        }

        /// <summary>
        /// Creates the configuration pages to show in the general role configuration window.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="guidEntity">The GUID entity.</param>
        /// <returns>
        /// Always <c>null</c>; this role has no general configuration page.
        /// </returns>
        public IEntityConfigurationPage CreateConfigurationPage(IWorkspace workspace, Guid guidEntity)
        {
            return null;
        }

        private PropertiesPage m_propertiesPage;
        private RoleServerDatabasePage m_serverDatabasePage;
        private ExtensionsPage m_extensionsPage;
        private RoleDatabaseCreationWizard m_wizard;

        /// <summary>
        /// No icons are supplied; callers must handle null images.
        /// </summary>
        public Bitmap SmallImage
        {
            get { return null; }
        }

        public Bitmap LargeImage
        {
            get { return null; }
        }

        /// <summary>
        /// Fires the valid state changed.
        /// </summary>
        private void FireValidStateChanged()
        {
            // No listener may be attached; invoking a null event would throw.
            if (ValidStateChanged != null)
            {
                ValidStateChanged(m_isValidState);
            }
        }
    }
}
