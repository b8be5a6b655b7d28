/*
 * Supplies the Access Manager page used when a role is created. It reports fixed metadata, a
 * default XML configuration, database settings and "no agent". Initialize must be called with a
 * workspace and server id so the embedded database control is set up for that server. The database
 * name and instance are dependency properties, so XAML bindings can change them before
 * DatabaseConfiguration is read. The page always reports its state as valid.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Interfaces.Role;
using Lantedor.Sentinel.Common.XmlBusinessObjects;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem;
using Lantedor.Synergis.Common.XmlBusinessObjects.Role;
using Platform.Interfaces.UI.Pages;

namespace Lantedor.AccessControl.AccessManager.Controls
{
    /// <summary>
    /// Interaction logic for AccessManagerCreationWizard.xaml
    /// </summary>
    public partial class AccessManagerCreationWizard : UserControl, IRoleSpecificCreationPage
    {
        /// <summary>
        /// Until bound or set, the database name is "AccessManager" and the instance is the literal
        /// on the next line; DatabaseConfiguration reads both properties each time it is accessed.
        /// </summary>
        public static readonly DependencyProperty DatabaseProperty = DependencyProperty.Register("Database", typeof(string), typeof(AccessManagerCreationWizard), new PropertyMetadata("AccessManager"));
        public static readonly DependencyProperty DatabaseServerProperty = DependencyProperty.Register("DataServer", typeof(string), typeof(AccessManagerCreationWizard), new PropertyMetadata(@"(local)\sql2008"));

        public Bitmap SmallImage
        {
            get
            {
                return null;
            }
        }

        public Bitmap LargeImage
        {
            get
            {
                return null;
            }
        }

        public string Database
        {
            get { return (string)GetValue(DatabaseProperty); }
            set { SetValue(DatabaseProperty, value); }
        }

        public string DatabaseServer
        {
            get { return (string)GetValue(DatabaseServerProperty); }
            set { SetValue(DatabaseServerProperty, value); }
        }

        public AccessManagerCreationWizard()
        {
            InitializeComponent();
            // Agent values start empty with no agent type; their setters are private and no shown
            // code changes them, so callers see these values.
            AgentXmlInfo        = string.Empty;
            AgentServerXmlInfo  = string.Empty;
            AgentType           = AgentType.NoAgent;
        }

        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, Guid serverId)
        {
            // If the id resolves to no server, the database control is left uninitialized and no
            // error is raised.
            var server = workspace.Proxy.EntityManager.GetEntity<IBOServer>(serverId);
            if (server != null)
            {
                // The control is set up for the IdentitySource database type on the resolved
                // server.
                m_database.Initialize(server, DatabaseTypes.IdentitySource);
            }
        }

        public void PostCreation(IBORole role)
        {
        }


        public event Action<bool> ValidStateChanged;
        public ExternalSystemType ExternalSystemType
        {
            get { return ExternalSystemType.AccessManager; }
        }

        public string NamePrefix
        {
            get { return "AccessManager"; }
        }

        public string DescriptionPrefix
        {
            get { return string.Empty; }
        }

        public System.Collections.Generic.List<string> PreCreationDetails
        {
            // A new empty list is returned on each read, so any changes a caller makes to it are
            // not kept.
            get { return new System.Collections.Generic.List<string>(); }
        }

        public bool IsStateValid
        {
            get { return true; }
        }

        public string XmlInfo
        {
            get 
            {
                // Each read serializes a freshly built default XmlAccessManager, so the XML holds
                // no input from this page.
                XmlAccessManager xmlAccessManager = CreateDefaultConfiguration();
                return xmlAccessManager.Serialize();
            }
        }

        public IDatabaseConfiguration DatabaseConfiguration
        {
            get 
            {
                // Built fresh on each read from the current Database and DatabaseServer values, so
                // later binding changes are picked up.
                return new Lantedor.Synergis.Common.XmlBusinessObjects.Role.DatabaseConfigurationXml()
                {
                    DatabaseInstance = DatabaseServer,
                    DatabaseName = this.Database
                };
            }
        }

        public string AgentXmlInfo { get; private set; }

        public string AgentServerXmlInfo { get; private set; }

        public AgentType AgentType { get; private set; }

        private XmlAccessManager CreateDefaultConfiguration()
        {
            return new XmlAccessManager();
        }

    }
}
